// Stand-in for SharePoint's page classes and utilities (Microsoft.SharePoint.WebControls,
// Microsoft.SharePoint.Utilities) on top of ASP.NET.
using System;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>
    /// A page under /_layouts/, working on the web of the current context.
    /// </summary>
    public class LayoutsPageBase : Page
    {
        public SPWeb Web
        {
            get { return SPContext.Current.Web; }
        }
    }

    /// <summary>
    /// Shows a wait page while a long operation runs; End sends the browser on to a URL.
    /// </summary>
    public class SPLongOperation : IDisposable
    {
        private readonly Page page;

        public SPLongOperation(Page page)
        {
            this.page = page;
        }

        public string LeadingHTML { get; set; }
        public string TrailingHTML { get; set; }

        public void Begin()
        {
        }

        /// <summary>
        /// Redirects, which ends the request by aborting its thread; outside a request it does nothing.
        /// </summary>
        public void End(string strRedirectPage)
        {
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Response.Redirect(strRedirectPage, true);
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        /// <summary>
        /// Ends the request with an error page showing the message. Outside a request the message
        /// is thrown, so code after the call does not run either way.
        /// </summary>
        public static void TransferToErrorPage(string message)
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                throw new InvalidOperationException(message);
            }
            context.Response.Clear();
            context.Response.Write("<html><body><h1>Error</h1><p>" + HttpUtility.HtmlEncode(message) + "</p></body></html>");
            context.Response.End();
        }
    }
}
