/*
 * Builds the example farm inside an ASP.NET host, prints the page addresses and the timer job's
 * result, then serves requests through HttpListener, one at a time, in a loop that ends only with
 * the process. Each request's path and query go to PageHost.Render in the host's domain, and the
 * rendered HTML goes back as UTF-8.
 */
using System;
using System.Net;
using System.Text;

namespace BririMex.BrilaTo.Example
{
    /// <summary>
    /// Does SharePoint's part for BrilaTo: builds a small farm, serves the four layouts pages on
    /// 127.0.0.1 (port BRILATO_EXAMPLE_PORT, 8090 by default) and runs the timer job once.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            string port = Environment.GetEnvironmentVariable("BRILATO_EXAMPLE_PORT") ?? "8090";
            string url = "http://127.0.0.1:" + port;
            PageHost host = PageHost.Create();
            Console.WriteLine("BrilaTo's pages:");
            foreach (string address in host.BuildFarm(url))
            {
                Console.WriteLine("  " + address);
            }
            Console.WriteLine(host.RunTimerJob());

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            Console.WriteLine("Serving on {0}/ (Ctrl+C ends)", url);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                // Render adds the leading "/" itself, and SimpleWorkerRequest takes the query
                // without "?", so both are stripped. For example,
                // /_layouts/BrilaTo/BrilaToSettings.aspx?x=1 becomes the page
                // "_layouts/BrilaTo/BrilaToSettings.aspx" and the query "x=1".
                string html = host.Render(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'));
                byte[] body = Encoding.UTF8.GetBytes(html);
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
