/*
 * A layouts page that restores an archived document from the S3 bucket into a document library the
 * user chooses, and can remove it from the archive as well. On first load, OnLoad shows the
 * archive entry named by ListId and ItemId, suggests a target name and lists the visible libraries
 * where the user may add items. btnRetreive_Click downloads the object into memory through
 * RetrieveArchivedDocument and adds it to the target library. When rbRetDel is checked, it also
 * deletes the bucket object and the archive entry. Errors are logged and reported to the user, and
 * on success the long operation redirects to the target library's default view.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.UI;
using System.Web.UI.WebControls;
using BririMex.AWS.AS3;
using BririMex.AWS.AS3.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace BririMex.BrilaTo
{
    public class GTAS3RetrieveDocument : GTWSSLayoutsPageBase
    {
        /// <summary>
        /// Set from the drop-down. The click handler reads SelectedValue again, so it does not
        /// depend on SelectedIndexChanged having fired.
        /// </summary>
        string selectedLibID = String.Empty;
        protected System.Web.UI.WebControls.View vRerieveDoc;
        protected Label lblTitle;
        protected Label lblDocAuthor;
        protected Label lblDocumentName;
        protected Label lblDocumentUrl;
        protected Label lblTags;
        protected Label lblArchivedOn;
        protected Label lblLibrary;
        protected Label lblVersion;
        protected TextBox tbTgtDocName;
        protected RadioButton rbRet;
        protected RadioButton rbRetDel;
        protected Button btnRetreive;
        protected DropDownList lstTargetLibrary;

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                BrilaToUtils.GTInit();
                if (!CanProceed())
                    return;

                mvMainInfo.ActiveViewIndex = 0;
                // Labels and the library list are built only on the first request. On postback
                // they keep the values restored by view state, which the click handler then reads.
                if (!IsPostBack)
                {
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

                    // The suggested name is stDocRetrieveFormat applied to the stored document
                    // name, and the user may edit it.
                    tbTgtDocName.Text = string.Format(GTAS3Constants.stDocRetrieveFormat, lblDocumentName.Text);

                    lstTargetLibrary.Items.Clear();
                    foreach (SPList oList in currentWeb.Lists)
                    {
                        // Only visible document libraries where the current user may add items are
                        // offered. Each shows its title, with the library ID as its value.
                        if (oList is SPDocumentLibrary && !oList.Hidden && oList.DoesUserHavePermissions(SPBasePermissions.AddListItems))
                        {
                            SPDocumentLibrary docLib = (SPDocumentLibrary)oList;
                            lstTargetLibrary.Items.Add(new ListItem(docLib.Title, docLib.ID.ToString()));
                        }
                    }
                    lstTargetLibrary.SelectedIndex = 0;
                }
            }
            catch (System.Exception ex)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, ex.ToString(), "Severe");
                lblErrorMsg.Text += ex.Message;
                mvMainInfo.ActiveViewIndex = 1;
            }
        }

        protected void lstTargetLibrary_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectedLibID = lstTargetLibrary.SelectedValue;
        }

        protected void btnRetreive_Click(object sender, EventArgs e)
        {
            // End redirects to the target library, and the empty catch below absorbs the
            // ThreadAbortException from that redirect. Other errors are logged and reported.
            using (SPLongOperation operationObj = new SPLongOperation(this.Page))
            {
                try
                {
                    SPSite site = SPContext.Current.Site;
                    SPWeb currentWeb = base.Web;
                    string strListId = Request.QueryString["ListId"];
                    SPList list = currentWeb.Lists[new Guid(strListId)];

                    string strItemId = Request.QueryString["ItemId"];

                    SPListItem currentItem = list.Items.GetItemById(Convert.ToInt32(strItemId));

                    selectedLibID = lstTargetLibrary.SelectedValue;
                    Guid gTargetLib = new Guid(selectedLibID);
                    String strTargetDocName = tbTgtDocName.Text.Trim();
                    SPDocumentLibrary targetDocLib = (SPDocumentLibrary)currentWeb.Lists[gTargetLib];

                    operationObj.LeadingHTML = GTAS3Constants.stRetArchiveTitle;
                    operationObj.TrailingHTML = string.Format(GTAS3Constants.stRetArchiveinfo, System.Web.HttpUtility.HtmlEncode(currentItem.Title), System.Web.HttpUtility.HtmlEncode(targetDocLib.Title));

                    String fileServerRelURL = targetDocLib.RootFolder.ServerRelativeUrl;
                    String fileServerURL = site.MakeFullUrl(fileServerRelURL);

                    // The library root folder's server-relative URL is made absolute and then
                    // joined with "/" and the name. For example, root folder "/sites/a/Docs" and
                    // name "x.docx" give a URL ending in "/sites/a/Docs/x.docx".
                    string fileUrl = fileServerURL + "/" + strTargetDocName;
                    operationObj.Begin();

                    // The whole document is held in memory before it is added to the library.
                    System.IO.Stream loaddocStream = new System.IO.MemoryStream();

                    // A missing AWsObjectID value makes ToString throw before anything is
                    // downloaded.
                    string key = (currentItem[GTAS3Constants.stDsAWsObjectID]).ToString();
                    RetrieveArchivedDocument(key, loaddocStream);

                    // RetrieveArchivedDocument leaves the position at the end of what it wrote, so
                    // the stream is rewound before it is handed over.
                    loaddocStream.Position = 0;
                    // Overwrite is true, so an existing file with the same name in the target
                    // library is replaced.
                    currentWeb.Files.Add(fileUrl, loaddocStream, true);

                    // The stored object and the archive list entry are removed only after the file
                    // has been added to the library. A failure earlier leaves both in place.
                    if (rbRetDel.Checked)
                    {
                        // Credentials are read again from the web's settings for the delete, which
                        // uses the same key that was just downloaded.
                        AWSSettings aws;
                        BrilaToUtils.GetAWSSettings(currentWeb, out aws);
                        BrilaToUtils.DeleteDocumentFromArchive(key, aws.awsKey, aws.awsSecret, aws.awsBucket);
                        // The entry is removed after the bucket object, so a failed bucket delete
                        // keeps the entry while the restored file stays in the library.
                        list.Items.DeleteItemById(Convert.ToInt32(strItemId));
                        list.Update();
                    }

                    operationObj.End(site.MakeFullUrl(targetDocLib.DefaultViewUrl));
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (System.Exception ex)
                {
                    BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, ex.ToString(), "Severe");
                    BrilaToUtils.ReportErrorToUser("Error while trying to retrieve or delete document from archive: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Downloads the object named by key into documentStream, decrypting it when encryption is
        /// configured. It returns true once the stream has been written, and failures come out as
        /// exceptions.
        /// </summary>
        protected bool RetrieveArchivedDocument(String key, System.IO.Stream documentStream)
        {
            bool success = false;

            SPWeb web = base.Web;

            AWSSettings aws;
            BrilaToUtils.GetAWSSettings(web, out aws);

            AS3Config config = new AS3Config();
            config.AwsAccessKeyID = aws.awsKey;
            config.AwsSecretAccessKey = aws.awsSecret;

            // The bucket name is normalised as on the delete page, so " My Bucket" becomes
            // "my_bucket".
            String bucket = aws.awsBucket.ToLower().Trim().Replace(' ', '_');

            IAS3 as3 = new BririMex.AWS.AS3.Utilities.AS3Query(config);

            string redirectUrl = null;

            // A HEAD request on the bucket reveals a 307 response when the bucket is in another
            // region.
            using (BucketListRequest request = new BucketListRequest(bucket))
            {
                request.Method = "HEAD";
                using (BucketListResponse response = as3.BucketList(request))
                {
                    if (response.StatusCode == HttpStatusCode.TemporaryRedirect)
                    {
                        //The bucket is in a different region, so re-sign the request with the temporary redirect Url from the response
                        redirectUrl = response.Headers["Location"].ToString() + key;
                    }
                }
            }

            // The object is fetched through the redirect URL when one was found.
            using (ObjectGetRequest request = new ObjectGetRequest(bucket, key))
            {
                request.RedirectUrl = redirectUrl;
                using (ObjectGetResponse response = as3.ObjectGet(request))
                {
                    // Decryption is only tried when a thumbprint is set. If no matching
                    // certificate is found in the local machine's personal store, nothing is
                    // streamed and the error is thrown.
                    if (aws.EncryptionEnabled && aws.CertThumbprint != string.Empty)
                    {
                        // The certificate is looked up by thumbprint in LocalMachine\My, opened
                        // read-only. OpenExistingOnly makes Open fail if that store does not
                        // exist, and the false argument to Find also matches certificates that are
                        // not valid.
                        X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                        certStore.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);

                        X509Certificate2Collection certCol = certStore.Certificates;
                        X509Certificate2Collection foundCert = certCol.Find(X509FindType.FindByThumbprint, aws.CertThumbprint, false);
                        if (foundCert.Count > 0)
                        {
                            // The first match decrypts the response before anything is streamed.
                            X509Certificate2 cert2use = foundCert[0];
                            if (cert2use != null)
                            {
                                response.DecryptStream(cert2use);
                            }
                        }
                        else
                        {
                            throw new CryptographicException("The certificate " + aws.CertThumbprint + " to decrypt the document is not in the store.");
                        }
                    }

                    // Copies the response body into documentStream, decrypted when DecryptStream
                    // was called.
                    response.StreamResponseToStream(documentStream);
                    success = true;
                }
            }

            return success;
        }
    }
}
