// Stand-in for the product licence server (the SOAP service behind PLSProxy.ProductLicenseServer).
// It listens on 127.0.0.1, reads each Process request and answers every one with a refusal,
// a WebMessage of the Message kind in the SecureMessage form. It never issues a licence.
// Usage: LicenseServer.exe [port]   (default 8733)
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Xml;
using BririMex.FrameWork;
using BririMex.FrameWork.Cryptography;
using BririMex.FrameWork.WebServices;

namespace BririMex.Stubs.LicenseServer
{
    class Program
    {
        static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8733";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Licence server stand-in listening on http://127.0.0.1:{0}/", port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
            }
        }

        static void Answer(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("t", "http://tempuri.org/");
            XmlNode node = request.SelectSingleNode("//t:Process/t:request", ns);

            WebMessage refusal = new WebMessage();
            refusal.ContType = WebMessage.EMessageContents.Message;
            refusal.Data = Refusal(node == null ? null : node.InnerText);

            SecureMessage sm = new SecureMessage();
            sm.Data = WebMessage.Serialize(refusal);
            string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<ProcessResponse xmlns=\"http://tempuri.org/\"><ProcessResult>" +
                SecurityElement.Escape(SecureMessage.Serialize(sm)) +
                "</ProcessResult></ProcessResponse></soap:Body></soap:Envelope>";
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
            {
                writer.Write(body);
            }
            Console.WriteLine("Refused: {0}", refusal.Data);
        }

        static string Refusal(string wrapped)
        {
            SecureMessage sm = wrapped == null ? null : SecureMessage.Deserialize(wrapped);
            WebMessage wm = sm == null ? null : WebMessage.Deserialize(sm.Data);
            if (wm == null)
            {
                return "The license server could not read the request.";
            }
            License lic = License.Deserialize(wm.Data);
            return string.Format("The license server refused the {0} for \"{1} {2}\" (license \"{3}\"): no license is issued.",
                wm.ContType, lic == null ? string.Empty : lic.Product.ProductID, lic == null ? string.Empty : lic.Product.Version, lic == null ? string.Empty : lic.ID);
        }
    }
}
