using System;
using System.Net;
using BririMex.FrameWork.PLSProxy;

namespace BririMex.FrameWork.WebServices
{
    /// <summary>
    /// Sends commands to the product licence server through its generated SOAP proxy.
    /// </summary>
    public class WSClient
    {
        private string url;

        public WSClient(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// The proxy to reach the server through; null goes direct.
        /// </summary>
        public IWebProxy Proxy { get; set; }

        public string ExecCommand(string command)
        {
            using (ProductLicenseServer server = new ProductLicenseServer())
            {
                server.Url = url;
                if (Proxy != null)
                {
                    server.Proxy = Proxy;
                }
                return server.Process(command);
            }
        }
    }
}
