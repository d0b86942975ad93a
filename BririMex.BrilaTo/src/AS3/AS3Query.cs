/*
 * Turns each typed S3 request into one signed HTTP call and wraps the raw answer in the matching
 * response type. Every operation goes through Send. Send builds the path-style URL, copies the
 * request's headers, adds x-amz-date, signs the method, the content type, the x-amz- headers and
 * the resource, writes any content, and turns an HTTP error status into a WebException carrying
 * S3's error body.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using BririMex.AWS.AS3.Model;

namespace BririMex.AWS.AS3.Utilities
{
    /// <summary>
    /// Calls the S3 REST interface over HTTP with path-style URLs (service/bucket/key), signing
    /// each request with AWS signature version 2. The time goes in x-amz-date, so the Date line of
    /// the string to sign stays empty.
    /// </summary>
    public class AS3Query : IAS3
    {
        private readonly AS3Config config;

        public AS3Query(AS3Config config)
        {
            this.config = config;
        }

        public BucketListResponse BucketList(BucketListRequest request)
        {
            return new BucketListResponse(Send(request));
        }

        public BucketAddResponse BucketAdd(BucketAddRequest request)
        {
            return new BucketAddResponse(Send(request));
        }

        public ObjectAddResponse ObjectAdd(ObjectAddRequest request)
        {
            return new ObjectAddResponse(Send(request));
        }

        public ObjectGetResponse ObjectGet(ObjectGetRequest request)
        {
            return new ObjectGetResponse(Send(request));
        }

        public ObjectDeleteResponse ObjectDelete(ObjectDeleteRequest request)
        {
            return new ObjectDeleteResponse(Send(request));
        }

        private HttpWebResponse Send(AS3Request request)
        {
            // The key is escaped but the bucket is not. The same string is both the URL path and
            // the last signed line, so a bucket-only request signs "/bucket".
            string resource = "/" + request.BucketName + (request.Key == null ? string.Empty : "/" + Uri.EscapeDataString(request.Key));
            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(request.RedirectUrl ?? config.ServiceUrl.TrimEnd('/') + resource);
            web.Method = request.Method;
            // A redirect comes back as a response instead of being followed, as IAS3 promises.
            web.AllowAutoRedirect = false;
            web.Headers.Add(request.Headers);
            web.Headers.Add("x-amz-date", DateTime.UtcNow.ToString("r"));
            if (request.ContentType != null)
            {
                web.ContentType = request.ContentType;
            }

            StringBuilder toSign = new StringBuilder();
            // The lines are the method, an empty Content-MD5, the content type (empty when null)
            // and an empty Date. A text/xml PUT, for example, begins "PUT\n\ntext/xml\n\n".
            toSign.Append(web.Method).Append("\n\n").Append(request.ContentType).Append("\n\n");
            // The names are lowercased and sorted ordinally for the signature. Looking them up by
            // the lowercased name still works, because header lookup ignores case.
            foreach (string name in web.Headers.AllKeys.Select(k => k.ToLowerInvariant()).Where(k => k.StartsWith("x-amz-")).OrderBy(k => k, StringComparer.Ordinal))
            {
                toSign.Append(name).Append(':').Append(web.Headers[name].Trim()).Append('\n');
            }
            toSign.Append(resource);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(config.AwsSecretAccessKey)))
            {
                web.Headers.Add("Authorization", "AWS " + config.AwsAccessKeyID + ":" +
                    Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign.ToString()))));
            }

            if (request.Content != null)
            {
                // The length counts from the stream's current position; every content stream
                // AS3Request builds starts at 0.
                web.ContentLength = request.Content.Length - request.Content.Position;
                using (Stream body = web.GetRequestStream())
                {
                    request.Content.CopyTo(body);
                }
            }
            else if (web.Method == "PUT")
            {
                // A PUT without content, such as a bucket add, still declares a zero length.
                web.ContentLength = 0;
            }

            try
            {
                return (HttpWebResponse)web.GetResponse();
            }
            catch (WebException ex)
            {
                // When there is no HTTP answer, such as after a connection failure, the original
                // exception is rethrown unchanged.
                HttpWebResponse error = ex.Response as HttpWebResponse;
                if (error == null)
                {
                    throw;
                }
                string detail;
                using (StreamReader reader = new StreamReader(error.GetResponseStream()))
                {
                    detail = reader.ReadToEnd();
                }
                // The new exception keeps the status and the error response, so callers can still
                // read the status code.
                throw new WebException(string.Format("S3 answered {0} {1} to {2} {3}: {4}", (int)error.StatusCode, error.StatusCode, web.Method, resource, detail), ex, ex.Status, error);
            }
        }
    }
}
