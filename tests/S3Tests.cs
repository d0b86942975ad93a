/*
 * Runs BrilaToUtils' bucket, archive, delete and trace-log calls against a local s3rver. NewBucket
 * and Read are also used by TestFarm and PageTests to create buckets and to fetch objects straight
 * from the store.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using BririMex.AWS.AS3;
using BririMex.AWS.AS3.Model;
using BririMex.AWS.AS3.Utilities;
using BririMex.BrilaTo;
using Xunit;

namespace BririMex.Tests
{
    /// <summary>
    /// Against the s3rver the test command starts (AS3_SERVICE_URL), with its default credentials.
    /// </summary>
    public class S3Tests
    {
        public const string Key = "S3RVER";
        public const string Secret = "S3RVER";

        public static string NewBucket(string location)
        {
            // Twelve hex characters from a new GUID give each bucket a unique name.
            string bucket = "bucket-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // The name is passed upper-cased and space-padded, so " BUCKET-ABC… " is sent for
            // "bucket-abc…". Callers use the plain lower-case name, which only works if the check
            // trims and lower-cases before creating.
            Assert.True(BrilaToUtils.CheckAWSAccessAndBucket(Key, Secret, " " + bucket.ToUpper() + " ", location));
            return bucket;
        }

        /// <summary>
        /// Fetches an object with a fresh client. A missing key surfaces as a WebException, which
        /// callers use to prove a delete happened.
        /// </summary>
        public static byte[] Read(string bucket, string key)
        {
            IAS3 s3 = new AS3Query(new AS3Config { AwsAccessKeyID = Key, AwsSecretAccessKey = Secret });
            using (ObjectGetRequest request = new ObjectGetRequest(bucket, key))
            using (ObjectGetResponse response = s3.ObjectGet(request))
            {
                MemoryStream content = new MemoryStream();
                // The response body is copied into memory before the request and response are
                // disposed.
                response.StreamResponseToStream(content);
                return content.ToArray();
            }
        }

        [Fact]
        public void ADocumentIsArchivedReadBackAndDeleted()
        {
            string bucket = NewBucket("US");
            byte[] document = Encoding.UTF8.GetBytes("the quarterly report");
            Assert.True(BrilaToUtils.ArchiveDocument("doc-1", new MemoryStream(document), "application/msword", document.Length, Key, Secret, bucket, false, string.Empty));
            Assert.Equal(document, Read(bucket, "doc-1"));

            Assert.True(BrilaToUtils.DeleteDocumentFromArchive("doc-1", Key, Secret, bucket));
            // After the delete, the read fails with a 404 from the service.
            WebException missing = Assert.Throws<WebException>(() => Read(bucket, "doc-1"));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
        }

        [Fact]
        public void ABucketIsCreatedWithALocation()
        {
            string bucket = NewBucket("EU");
            Assert.True(BrilaToUtils.ArchiveDocument("doc-2", new MemoryStream(new byte[] { 1, 2, 3 }), "application/msword", 3, Key, Secret, bucket, false, string.Empty));
            Assert.Equal(new byte[] { 1, 2, 3 }, Read(bucket, "doc-2"));
        }

        [Fact]
        public void AWrongSecretIsRefused()
        {
            // With a wrong secret the check throws instead of returning false. The service answers
            // 403 with SignatureDoesNotMatch in the message.
            WebException refused = Assert.Throws<WebException>(() => BrilaToUtils.CheckAWSAccessAndBucket(Key, "wrong", "refused-bucket", "US"));
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)refused.Response).StatusCode);
            Assert.Contains("SignatureDoesNotMatch", refused.Message);
        }

        [Fact]
        public void LogTraceWritesALineToTheTraceLog()
        {
            string marker = "trace " + Guid.NewGuid();
            BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.Medium, marker, "Info");
            // Array.Find returns null when no line holds the marker. The tab-separated fields then
            // name the area, category and severity.
            string line = Array.Find(File.ReadAllLines(TraceProvider.LogFile), l => l.Contains(marker));
            Assert.Contains("\tBrilaTo\t", line);
            Assert.Contains("\tInfo\tMedium\t", line);
        }
    }
}
