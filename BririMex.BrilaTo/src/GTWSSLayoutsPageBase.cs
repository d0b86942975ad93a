/*
 * Base class for layouts pages that adds a shared error view and gates for licence and
 * configuration. IsLicensed and IsConfigured each ask BrilaToUtils and, on failure, switch
 * mvMainInfo to view 1 with a message in lblErrorMsg. Derived pages rely on the error view being
 * index 1 and use view 0 for their own content.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;


namespace BririMex.BrilaTo
{
    public class GTWSSLayoutsPageBase : Microsoft.SharePoint.WebControls.LayoutsPageBase
    {
        protected MultiView mvMainInfo;
        protected View vErrors;
        protected Label lblErrorMsg;

        /// <summary>
        /// The &amp;&amp; short-circuits: when the page is unlicensed, IsConfigured is not called,
        /// so the licence message is the one left on screen.
        /// </summary>
        protected bool CanProceed()
        {
            return IsLicensed() && IsConfigured();
        }

       
        protected bool IsLicensed()
        {
            // Check if the API has been Licensed to use
            string tmpErrorMsg = string.Empty;
            // The error text returned here is already the licence message with its reason.
            bool bIsLicensed = BrilaToUtils.IsLicensed(Web.Site.WebApplication, out tmpErrorMsg);
            if (!bIsLicensed)
            {
                mvMainInfo.ActiveViewIndex = 1;
                lblErrorMsg.Text = tmpErrorMsg;
            }
            

            return bIsLicensed;
        }
        protected bool IsConfigured()
        {

            bool bIsConfigured = BrilaToUtils.IsConfigured(Web);

            if (!bIsConfigured)
            {
                mvMainInfo.ActiveViewIndex = 1;
                lblErrorMsg.Text = GTAS3Constants.stUnconfiguredErrorMsg;
                
            }

            return bIsConfigured;
        }
        /// <summary>
        /// Passes straight through to BrilaToUtils.GetProperty.
        /// </summary>
        protected string GetProperty(SPListItem item, string propName)
        {
            return BrilaToUtils.GetProperty(item, propName);
            
        }

    }
}
