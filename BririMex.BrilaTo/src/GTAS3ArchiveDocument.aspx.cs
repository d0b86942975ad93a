/*
 * Shows details of one list item on a layouts page and, when the button is clicked, uploads the
 * item's file to the archive store and records it in the archive list. OnLoad reads the ListId and
 * ItemId query strings and fills the labels. btnArchive_Click reads the same query strings again
 * inside a long operation, calls ArchiveVersion, and then, depending on the checked option,
 * deletes the item, deletes its older versions, or only updates it. ArchiveVersion collects the
 * file's metadata, loads the AWS settings, uploads the file stream, and adds an archive-list entry
 * only when the upload succeeds. A failure on load switches to the error view; a failure on click
 * is logged and reported to the user.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace BririMex.BrilaTo
{
    /// <summary>
    /// mvMainInfo and lblErrorMsg are used here but not declared in this class; view index 0 shows
    /// the document details and index 1 shows the error text.
    /// </summary>
    public class GTAS3ArchiveDocument : GTWSSLayoutsPageBase
    {
        protected Label lblDocumentID;
        protected Label lblDocumentName;
        protected Label lblDocumentUrl;
        protected Label lblFileAuthor;
        protected Label lblFileSize;
        protected Label lblFileLastModified;
        protected Label lblFileCheckOutStatus;
        /// <summary>
        /// The click handler reads only rbArchiveDocCurVerDel and rbArchiveDocCurVerDelold, so any
        /// other checked option takes the archive-only branch.
        /// </summary>
        protected RadioButton rbArchiveDocCurVerDel;
        protected RadioButton rbArchiveDocCurVerDelold;
        protected RadioButton rbArchiveDocDel;
        protected RadioButton rbArchiveDocOldrVer;
        protected RadioButton rbArchiveDocCur;
        protected Button btnArchive;
        /// <summary>
        /// Its text is saved as the Tags of the archive entry.
        /// </summary>
        protected TextBox tbTags;

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                BrilaToUtils.GTInit();

                // When CanProceed returns false, no label is filled and the active view is left
                // unchanged.
                if (CanProceed())
                {
                    mvMainInfo.ActiveViewIndex = 0;
                    SPWeb web= SPContext.Current.Web;
                    string ListId = Request.QueryString["ListId"];
                    // A missing or malformed ListId makes new Guid throw, which is caught below
                    // and switches the page to the error view.
                    SPList list = web.Lists[new Guid(ListId)];
                    string ItemId = Request.QueryString["ItemId"];
                    lblDocumentID.Text = ItemId;
                    SPListItem item = list.Items.GetItemById(Convert.ToInt32(ItemId));
                    lblDocumentName.Text = item.Name;
                    lblDocumentUrl.Text = item.Url;

                    // A library without versioning has no older versions to delete, so that option
                    // is disabled.
                    if (!list.EnableVersioning)
                    {
                        rbArchiveDocCurVerDelold.Enabled = false;
                    }

                    // Size, author, modification and check-out details are read only for document
                    // libraries; for other lists those labels keep their defaults.
                    if (list is SPDocumentLibrary)
                    {
                        SPFile file = web.GetFile(item.Url);
                        lblFileSize.Text = GetDocSize(file.TotalLength);

                        if (file.Author != null)
                        {
                            lblFileAuthor.Text = file.Author.Name;
                        }
                        else
                        {
                            lblFileAuthor.Text = GTAS3Constants.stDataNotAvailable;
                        }
                        lblFileLastModified.Text = "By " + file.ModifiedBy.Name + " on " + file.TimeLastModified.ToLocalTime().ToString();
                        lblFileCheckOutStatus.Text = file.CheckOutStatus.ToString();
                    }
                }
            }
            catch (Exception e2)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, e2.ToString(), "Severe");
                // The message is appended rather than assigned, so several failures on one request
                // add up in the label.
                this.lblErrorMsg.Text += e2.Message;
                mvMainInfo.ActiveViewIndex = 1;
            }
        }
        protected string GetDocSize(long bytelen)
        {
            // The division is integer division before the conversion to double, so the size is
            // whole kilobytes rounded down. For example, 1536 bytes shows "1 KB" and 1023 bytes shows "0 KB".
            double dlen = bytelen / 1024;
            return dlen.ToString("G") + " KB";
        }
        protected void btnArchive_Click(object sender, EventArgs e)
        {
            // End redirects the browser, and that redirect raises the ThreadAbortException that
            // the first catch swallows.
            using (SPLongOperation lobject = new SPLongOperation(this.Page))
            {
                try
                {
                    SPWeb web= SPContext.Current.Web;
                    // The click arrives on a postback, so the list and item are looked up again
                    // from the query string instead of reusing anything from OnLoad.
                    string ListId = Request.QueryString["ListId"];
                    SPList list = web.Lists[new Guid(ListId)];
                    string ItemId = Request.QueryString["ItemId"];
                    SPListItem item = list.Items.GetItemById(Convert.ToInt32(ItemId));
                    // The indexer throws when the archive list does not exist, before any
                    // archiving starts.
                    SPList alist = web.Lists[GTAS3Constants.stListName];

                    // For a list that is not a document library, nothing is archived and no long
                    // operation is started.
                    if (list is SPDocumentLibrary)
                    {
                        lobject.LeadingHTML = GTAS3Constants.stArchivingTitle;
                        lobject.TrailingHTML = string.Format(GTAS3Constants.stArchivinginfo, HttpUtility.HtmlEncode(item.Title));
                        lobject.Begin();

                        // The archived-on date column is added to the source library the first
                        // time one of its documents is archived.
                        if (!(list.Fields.ContainsField(GTAS3Constants.stDsArchivedOn)))
                        {
                            list.Fields.Add(GTAS3Constants.stDsArchivedOn, SPFieldType.DateTime, false);
                        }

                        SPFile file = web.GetFile(item.Url);
                        // ArchiveVersion throws on failure, so none of the delete or update
                        // steps below run when archiving fails.
                        if (rbArchiveDocCurVerDel.Checked)
                        {
                            ArchiveVersion(list, item, file, alist, ListId, ItemId);
                            // Once the item is deleted, UpdateLibraryArchivedOn is not called for
                            // it.
                            item.Delete();
                        }
                        else if (rbArchiveDocCurVerDelold.Checked)
                        {
                            ArchiveVersion(list, item, file, alist, ListId, ItemId);
                            // Removes every earlier version, leaving only the current file in the
                            // library.
                            file.Versions.DeleteAll();

                            BrilaToUtils.UpdateLibraryArchivedOn(item, list, file);
                        }
                        else
                        {
                            ArchiveVersion(list, item, file, alist, ListId, ItemId);
                            BrilaToUtils.UpdateLibraryArchivedOn(item, list, file);
                        }

                        list.Update();
                        // Ends the progress page and redirects to the archive list's default view.
                        lobject.End(alist.DefaultViewUrl);
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    //normal behavior
                }
                catch (Exception e2)
                {
                    BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, e2.ToString(), "Severe");
                    BrilaToUtils.ReportErrorToUser(e2.Message);
                }
            }
        }
        /// <summary>
        /// Archives only the file's current version: every version field comes from the SPFile
        /// itself, not from its version history.
        /// </summary>
        void ArchiveVersion(SPList list, SPListItem item, SPFile file,SPList alist,string ListId, string ItemId)
        {
            try
            {
                GTAS3ArcDocInfo ArcDocInfo = new GTAS3ArcDocInfo();
                ArcDocInfo.DocumentName = file.Name;
                // Author can be null on a file, as on load; the author then stays empty.
                if (file.Author != null)
                {
                    ArcDocInfo.DocAuthor = file.Author.Name;
                }
                ArcDocInfo.DocID = ItemId;
                ArcDocInfo.DocLibID = ListId;
                ArcDocInfo.DocLibTitle = list.Title;
                ArcDocInfo.DocRootFolderUrl = list.RootFolder.Url;
                ArcDocInfo.DocUrl = item.Url;
                // For example, MajorVersion 3 and MinorVersion 1 give "3.1".
                ArcDocInfo.VersionNo = string.Format(GTAS3Constants.stDocVersionFormat, file.MajorVersion, file.MinorVersion);
                ArcDocInfo.VersionLevel = file.Level.ToString();
                ArcDocInfo.VersionLabel = file.UIVersionLabel;
                ArcDocInfo.VersionCreatedBy = file.ModifiedBy.Name;
                ArcDocInfo.VersionCreateDate = file.TimeLastModified;
                ArcDocInfo.Tags = this.tbTags.Text;

                AWSSettings awsSettings;
                // Settings are read for this.Web, the same web used below to add the archive
                // entry.
                BrilaToUtils.GetAWSSettings(this.Web, out awsSettings);

                // The content type follows the file's extension.
                string contenttype = MimeMapping.GetMimeMapping(file.Name);
                // AWsObjectID is not assigned in this method, so the key the stream is stored
                // under is whatever GTAS3ArcDocInfo holds after construction.
                if (BrilaToUtils.ArchiveDocument(ArcDocInfo.AWsObjectID, file.OpenBinaryStream(), contenttype, file.Length, awsSettings.awsKey, awsSettings.awsSecret, awsSettings.awsBucket, awsSettings.EncryptionEnabled, awsSettings.CertThumbprint))
                {
                    BrilaToUtils.AddEntryToArchiveList(this.Web, ArcDocInfo, item);
                }
                else
                {
                    // An upload that was not stored must stop the click handler like an exception.
                    throw new ApplicationException("The document was not stored in the archive.");
                }

            }
            catch (Exception e2)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, e2.ToString(), "Severe");
                BririMex.FrameWork.ExceptionManagement.ExceptionManager.Publish(e2);
                BrilaToUtils.ReportErrorToUser("Error When Archiving the document:" + e2.Message);
                // Rethrowing stops the click handler before anything is deleted; the handler's own
                // catch then logs and reports the error a second time.
                throw e2;
            }
        }
    }
}
