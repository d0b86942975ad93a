/*
 * Renders each page that PageHost.BuildFarm lists for a farm at a local address, splitting the
 * address into page path and query string, with an empty query when there is no "?". Since no
 * licence is set, every page is expected to show the invalid-licence message in lblErrorMsg, and
 * the timer job run reports no archived documents.
 */
using BririMex.BrilaTo;
using BririMex.BrilaTo.Example;
using Xunit;

namespace BririMex.Tests
{
    public class LayoutsPagesTests
    {
        [Fact]
        public void EachPageRendersThroughTheHostAndShowsTheLicenceMessage()
        {
            PageHost host = PageHost.Create();
            string message = string.Format(GTAS3Constants.stInvalidLicense, "License is not set for this web application, Please ask the Administrator to set the license.");
            foreach (string address in host.BuildFarm("http://127.0.0.1:8091"))
            {
                string[] parts = address.Substring("http://127.0.0.1:8091/".Length).Split('?');
                string html = host.Render(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
                Assert.Contains("<span id=\"lblErrorMsg\">" + message + "</span>", html);
            }
            Assert.StartsWith("The timer job ran and archived 0 document(s)", host.RunTimerJob());
        }
    }
}
