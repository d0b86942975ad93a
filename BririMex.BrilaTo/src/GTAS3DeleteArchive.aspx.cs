/*
 * A layouts page that shows one archive list entry, found from the ListId and ItemId query-string
 * values, and lets the user delete it. OnLoad fills the labels, and a bad ID or a missing item
 * switches to the error view. btnDelete_Click runs inside an SPLongOperation. It removes the
 * stored object from the S3 bucket with DeleteArchiveDocument, and only then deletes the list
 * entry and redirects to the list's default view.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Security.Cryptography.X509Certificates;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using BririMex.AWS.AS3;
using BririMex.AWS.AS3.Utilities;
using BririMex.AWS.AS3.Model;

namespace BririMex.BrilaTo
{
    public class GTAS3DeleteArchive : GTWSSLayoutsPageBase
    {
        protected System.Web.UI.WebControls.View vRerieveDoc;
        protected Label lblTitle;
        protected Label lblDocAuthor;
        protected Label lblDocumentName;
        protected Label lblDocumentUrl;
        protected Label lblTags;
        protected Label lblArchivedOn;
        protected Label lblLibrary;
        protected Label lblVersion;
        protected Button btnDelete;

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                BrilaToUtils.GTInit();
                if (!CanProceed())
                    return;

                mvMainInfo.ActiveViewIndex = 0;

                {
                    // There is no IsPostBack check, so the labels are filled again on postbacks as
                    // well.
                    SPWeb currentWeb = base.Web;
                    string strListId = Request.QueryString["ListId"];
                    SPList list = currentWeb.Lists[new Guid(strListId)];

                    string strItemId = Request.QueryString["ItemId"];

                    SPListItem currentItem = list.Items.GetItemById(Convert.ToInt32(strItemId));

                    lblTitle.Text = GetProperty(currentItem, GTAS3Constants.stDsDocumentTitle);
                    lblArchivedOn.Text = GetProperty(currentItem, GTAS3Constants.stDsArchivedOn);
                    lblDocAuthor.Text = GetProperty(currentItem, GTAS3Constants.stDsAuthor);
                    lblDocumentName.Text = GetProperty(currentItem, GTAS3Constants.stDsDocumentName);
                    lblDocumentUrl.Text = GetProperty(currentItem, GTAS3Constants.stDsDocRootFolderUrl);
                    lblLibrary.Text = GetProperty(currentItem, GTAS3Constants.stDsDocLibTitle);
                    lblTags.Text = GetProperty(currentItem, GTAS3Constants.stDsTags);
                    lblVersion.Text = GetProperty(currentItem, GTAS3Constants.stDsVersionNo);
                }
            }
            catch (System.Exception ex)
            {
                // Failures here, such as a ListId that is not a GUID or an ItemId that is not a
                // number or does not exist, are logged and shown in view 1.
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, ex.ToString(), "Severe");
                lblErrorMsg.Text += ex.Message;
                mvMainInfo.ActiveViewIndex = 1;
            }
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            // SPLongOperation shows a progress page while the delete runs. End redirects, and the
            // ThreadAbortException that redirect raises is caught and ignored below.
            using (SPLongOperation operationObj = new SPLongOperation(this.Page))
            {
                try
                {
                    SPWeb currentWeb = base.Web;
                    string strListId = Request.QueryString["ListId"];
                    SPList list = currentWeb.Lists[new Guid(strListId)];

                    string strItemId = Request.QueryString["ItemId"];

                    SPListItem currentItem = list.Items.GetItemById(Convert.ToInt32(strItemId));

                    operationObj.LeadingHTML = GTAS3Constants.stDelArchiveTitle;
                    operationObj.TrailingHTML = string.Format(GTAS3Constants.stDelArchiveinfo, System.Web.HttpUtility.HtmlEncode(currentItem.Title));
                    operationObj.Begin();

                    // The bucket object goes first, so a failed S3 delete leaves the list entry in
                    // place. A missing AWsObjectID value makes ToString throw, and that is
                    // reported like any other error.
                    DeleteArchiveDocument((currentItem[GTAS3Constants.stDsAWsObjectID]).ToString());

                    list.Items.DeleteItemById(Convert.ToInt32(strItemId));
                    list.Update();

                    operationObj.End(list.DefaultViewUrl);
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (System.Exception ex)
                {
                    BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, ex.ToString(), "Severe");
                    BrilaToUtils.ReportErrorToUser("Error while trying to delete document from archive: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the object named key from the bucket in the web's AWS settings. It returns true
        /// when no exception is thrown.
        /// </summary>
        protected bool DeleteArchiveDocument(String key)
        {
            bool success = true;

            SPWeb web = base.Web;

            AWSSettings aws;
            BrilaToUtils.GetAWSSettings(web, out aws);

            AS3Config config = new AS3Config();
            config.AwsAccessKeyID = aws.awsKey;
            config.AwsSecretAccessKey = aws.awsSecret;

            // Example: " My Bucket" becomes "my_bucket" (lower-cased, trimmed, spaces turned into
            // underscores).
            String bucket = aws.awsBucket.ToLower().Trim().Replace(' ', '_');

            IAS3 as3 = new BririMex.AWS.AS3.Utilities.AS3Query(config);

            string redirectUrl = null;
            // A HEAD request on the bucket detects a bucket in another region. On a 307 response,
            // the Location header plus the key becomes the delete's redirect URL; otherwise it
            // stays null.
            using (BucketListRequest bucketRequest = new BucketListRequest(bucket))
            {
                bucketRequest.Method = "HEAD";
                using (BucketListResponse bucketResponse = as3.BucketList(bucketRequest))
                {
                    if (bucketResponse.StatusCode == HttpStatusCode.TemporaryRedirect)
                    {
                        redirectUrl = bucketResponse.Headers["Location"].ToString() + key;
                    }
                    bucketResponse.Close();
                }
            }

            using (ObjectDeleteRequest request = new ObjectDeleteRequest(bucket, key))
            {
                request.RedirectUrl = redirectUrl;
                using (ObjectDeleteResponse response = as3.ObjectDelete(request))
                {
                    response.Close();
                    BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.Verbose, "Removed object " + key + " From AWS S3", "Severe");
                }
            }

            return success;
        }

    }
}
