using System;

namespace BririMex.AWS.AS3
{
    /// <summary>
    /// The credentials and the endpoint of the S3 service. The endpoint defaults to the
    /// AS3_SERVICE_URL setting (an environment variable), and to Amazon's when that is not set.
    /// </summary>
    public class AS3Config
    {
        public AS3Config()
        {
            ServiceUrl = Environment.GetEnvironmentVariable("AS3_SERVICE_URL") ?? "https://s3.amazonaws.com";
        }

        public string AwsAccessKeyID { get; set; }
        public string AwsSecretAccessKey { get; set; }
        public string ServiceUrl { get; set; }
    }
}
