/*
 * A SharePoint timer job that uploads qualifying documents to an S3 bucket through BrilaToUtils,
 * for each site collection enabled in the web application's job settings. Execute loads the shared
 * BrilaToJobSettings once, ExecuteArchiver visits every web, and ArchiveSite decides from
 * configuration, licence and the per-web AWSSettings whether PerformArchiving and then
 * PerformRetiring run. PerformArchiving records each upload in an archive list and then either
 * stamps the library item's ArchivedOn column or deletes the item. PerformRetiring later removes
 * old entries from both the bucket and that list. Exceptions inside archiving and retiring are
 * logged rather than ending the run.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace BririMex.BrilaTo
{
    public class BrilaToJob : SPJobDefinition
    {
        /// <summary>
        /// The timer service needs a parameterless constructor to rebuild the persisted job
        /// definition.
        /// </summary>
        public BrilaToJob() : base()
        {
        }

        /// <summary>
        /// SPJobLockType.Job makes only one server in the farm run each scheduled execution. The
        /// job is bound to webApp with no server.
        /// </summary>
        public BrilaToJob(SPWebApplication webApp)
            : base(GTAS3Constants.JobName, webApp, null, SPJobLockType.Job)
        {
            this.Title = GTAS3Constants.JobName;
        }

        public override void Execute(Guid targetInstanceId)
        {
            BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.InformationEvent, "BrilaToJob:Exectute Method Start", "Info");

            // The settings are a persisted child of the web application stored under
            // GTAS3Constants.JobSettingsId. Its SiteCollectionsEnabled list picks the site
            // collections to process.
            BrilaToJobSettings settings = WebApplication.GetChild<BrilaToJobSettings>(GTAS3Constants.JobSettingsId);

            foreach (SPSite site in WebApplication.Sites)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.InformationEvent, "Site Collection Portal: " + site, "Info");
                if (settings.SiteCollectionsEnabled.Contains(site.ID))
                {
                    ExecuteArchiver(site);
                }

                // RootWeb and the site from the Sites enumeration are released whether or not the
                // site was archived.
                site.RootWeb.Dispose();
                site.Dispose();
            }
            BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.InformationEvent, "BrilaToJob:Exectute Method End", "Info");
        }

        void ExecuteArchiver(SPSite site)
        {
            // Each web from AllWebs is opened for this loop, so it is disposed after it is archived.
            foreach (SPWeb web in site.AllWebs)
            {
                ArchiveSite(web);
                web.Dispose();
            }
        }

        /// <summary>
        /// A web is archived only when it is configured, the web application is licensed and
        /// GetAWSSettings yields settings. Retiring runs after archiving and only when
        /// bRetireOldArchives is set.
        /// </summary>
        void ArchiveSite(SPWeb site)
        {
            if (BrilaToUtils.IsConfigured(site) && BrilaToUtils.IsLicensed(site.Site.WebApplication))
            {
                BrilaToUtils.LogInfoTrace("Archiving Site:" + site.Name);
                AWSSettings aws;
                if (BrilaToUtils.GetAWSSettings(site, out aws))
                {
                    PerformArchiving(site, aws);
                    if (aws.bRetireOldArchives)
                        PerformRetiring(site, aws);
                }
            }
        }

        /// <summary>
        /// A single try covers all libraries, so an exception ends this web's archiving at that
        /// point but PerformRetiring still runs. Extensions, day counts and credentials come from
        /// aws, and encryption comes from the web application settings.
        /// </summary>
        void PerformArchiving(SPWeb site, AWSSettings aws)
        {
            BrilaToUtils.LogInfoTrace("Perform Archiving Start for Site:" + site.Name);
            BrilaToJobSettings settings = BrilaToUtils.GetJobSettings(site.Site.WebApplication);
            try
            {
                // The cut-off is now minus iArchiveOldDays, converted from the web's time zone to
                // UTC. With 90 days, a file last modified more than 90 days ago falls on or before
                // it.
                DateTime dateTodelete = site.RegionalSettings.TimeZone.LocalTimeToUTC(DateTime.Now.Subtract(new TimeSpan(aws.iArchiveOldDays, 0, 0, 0)));
                BrilaToUtils.LogInfoTrace("Date To Delete:" + dateTodelete);

                for (int docLibIdx = 0; docLibIdx < site.Lists.Count; docLibIdx++)
                {
                    SPList oList = site.Lists[docLibIdx];
                    if (oList is SPDocumentLibrary)
                    {
                        BrilaToUtils.LogInfoTrace("Perform Archiving for List:" + oList.Title);
                        // The optional ArchivedOn column is created on first use so that every
                        // item below can be read and stamped with it.
                        if (!oList.Fields.ContainsField(GTAS3Constants.stDsArchivedOn))
                        {
                            oList.Fields.Add(GTAS3Constants.stDsArchivedOn, SPFieldType.DateTime, false);
                        }

                        // Deletions are collected and run after the item loop, because deleting
                        // inside the foreach would change oList.Items while it is enumerated.
                        List<SPListItem> deleteItemList = new List<SPListItem>();

                        foreach (SPListItem docListItem in oList.Items)
                        {
                            BrilaToUtils.LogInfoTrace("Check Item:" + docListItem.Title);
                            bool bArchive = false;
                            bool bDelete = false;
                            // get the file information                   
                            SPFile currentFile = site.GetFile(docListItem.Url);

                            // A name without a dot has no extension, so only a "*.*" entry
                            // matches it.
                            int idxDot = currentFile.Name.LastIndexOf('.');
                            // For "report.docx", LastIndexOf returns 6 and Substring yields
                            // ".docx", dot included, which is the form checked against
                            // AutoArchiveExtensions.
                            String strFileExtension = idxDot < 0 ? GTAS3Constants.AllFilesExtensions : currentFile.Name.Substring(idxDot);

                            BrilaToUtils.LogInfoTrace("Item " + docListItem.Title + " has extension" + strFileExtension);

                            if (aws.AutoArchiveExtensions.Contains(strFileExtension) || aws.AutoArchiveExtensions.Contains(GTAS3Constants.AllFilesExtensions))
                            {
                                // An item never archived is always archived. An item already
                                // archived is archived again only when bArchiveNewVersions is set
                                // and the file changed more than 15 minutes after the stamp.
                                if (docListItem[GTAS3Constants.stDsArchivedOn] != null)
                                {
                                    DateTime archivedOn = (DateTime)docListItem[GTAS3Constants.stDsArchivedOn];
                                    BrilaToUtils.LogInfoTrace("Item " + docListItem.Title + " has been archived on: " + archivedOn);
                                    // Example: stamped at 10:00 local, a file modified at 10:10 is
                                    // skipped and one modified at 10:20 is uploaded again. The
                                    // stamp is converted to UTC before the comparison.
                                    DateTime archivedTime = site.RegionalSettings.TimeZone.LocalTimeToUTC(archivedOn.AddMinutes(15));
                                    if (aws.bArchiveNewVersions && currentFile.TimeLastModified > archivedTime)
                                        bArchive = true;
                                }
                                else
                                {
                                    bArchive = true;
                                }

                                // Old documents are uploaded even if already archived and are then
                                // marked for deletion, so bDelete always comes with bArchive.
                                if (aws.bArchiveOldDocuments && currentFile.TimeLastModified <= dateTodelete)
                                {
                                    BrilaToUtils.LogInfoTrace("Item " + docListItem.Title + " would be archived and deleted ");
                                    bDelete = true;
                                    bArchive = true;
                                }
                            }

                            // When ArchiveDocument returns false nothing is recorded, so the item
                            // keeps its old ArchivedOn value and is considered again on the next
                            // run.
                            if (bArchive)
                            {
                                GTAS3ArcDocInfo arcDocinfo = new GTAS3ArcDocInfo(oList, docListItem, currentFile, string.Empty);
                                BrilaToUtils.LogInfoTrace("Archive Doc:" + arcDocinfo.DocumentName);
                                string strMimeType = System.Web.MimeMapping.GetMimeMapping(currentFile.Name);
                                // The MIME type follows the file's extension. Encryption and
                                // the certificate come from the web application's job settings,
                                // not from the per-site settings.
                                if (BrilaToUtils.ArchiveDocument(arcDocinfo.AWsObjectID, currentFile.OpenBinaryStream(), strMimeType, currentFile.Length, aws.awsKey, aws.awsSecret, aws.awsBucket, settings.EncryptionEnabled, settings.CertThumbprint))
                                {
                                    BrilaToUtils.LogInfoTrace("Add Entry to list for Doc:" + arcDocinfo.DocumentName);
                                    BrilaToUtils.AddEntryToArchiveList(site, arcDocinfo, docListItem);
                                    if (bDelete)
                                    {
                                        BrilaToUtils.LogInfoTrace("Delete Doc:" + arcDocinfo.DocumentName);
                                        deleteItemList.Add(docListItem);
                                    }
                                    else
                                    {
                                        BrilaToUtils.UpdateLibraryArchivedOn(docListItem, oList, currentFile);
                                    }
                                }
                            }
                        }

                        foreach (SPListItem itemToDeleteFromDocLibrary in deleteItemList)
                        {
                            BrilaToUtils.LogInfoTrace("Delete Doc:" + itemToDeleteFromDocLibrary.Title);
                            // In libraries that require checkout, a checked-out file has its
                            // checkout undone before the item is deleted.
                            if (oList.ForceCheckout)
                            {
                                SPFile spFile = site.GetFile(itemToDeleteFromDocLibrary.Url);
                                if (spFile.CheckedOutBy != null)
                                    spFile.UndoCheckOut();
                            }
                            itemToDeleteFromDocLibrary.Delete();
                        }

                        oList.Update();
                    }
                }
            }
            catch (Exception ex)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.Exception, "BrilaToJob:ArchiveSite site:" + site.Name + " Error: " + ex.ToString(), "Info");
            }
            BrilaToUtils.LogInfoTrace("Perform Archiving End for Site:" + site.Name);
        }

        /// <summary>
        /// Retires archive entries from the list named GTAS3Constants.stListName. Each entry's
        /// bucket object is deleted first, then its list entry.
        /// </summary>
        void PerformRetiring(SPWeb site, AWSSettings aws)
        {
            BrilaToUtils.LogInfoTrace("Perform Retiring Start for Site:" + site.Name);
            try
            {
                SPList archList = site.Lists[GTAS3Constants.stListName];

                // This date stays in server local time and is compared directly with each entry's
                // ArchivedOn. With 90 days, an entry archived 100 days ago is retired.
                DateTime dateRetire = DateTime.Now.Subtract(new TimeSpan(aws.iRetireOldDays, 0, 0, 0));
                List<SPListItem> deleteItemList = new List<SPListItem>();

                foreach (SPListItem archItem in archList.Items)
                {
                    // An entry without an ArchivedOn value makes this cast throw, and the outer
                    // catch then ends retiring for this web.
                    var archivedDate = (DateTime)archItem[GTAS3Constants.stDsArchivedOn];
                    if (archivedDate <= dateRetire)
                    {
                        BrilaToUtils.LogInfoTrace("RetireDoc:" + archItem.Title);
                        // When the bucket delete fails, the entry is not queued, so it stays in
                        // the list and is tried again next run.
                        try
                        {
                            BrilaToUtils.DeleteDocumentFromArchive(archItem[GTAS3Constants.stDsAWsObjectID] as string, aws.awsKey, aws.awsSecret, aws.awsBucket);
                            deleteItemList.Add(archItem);
                            BrilaToUtils.LogInfoTrace("RetiredDoc:" + archItem.Title);
                        }
                        catch (System.Exception exAWSDel)
                        {
                            BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, "Error Removing: " + archItem[GTAS3Constants.stDsDocumentTitle] + "from AWS :" + exAWSDel.ToString(), "Info");
                        }
                    }
                }

                // Entries are deleted after enumeration, and each failure is logged without
                // stopping the rest.
                foreach (SPListItem itemToDelete in deleteItemList)
                {
                    try
                    {
                        BrilaToUtils.LogInfoTrace("Removing Doc:" + itemToDelete.Title + " from GT-Archive List");
                        itemToDelete.Delete();
                    }
                    catch (System.Exception exAWSDel)
                    {
                        BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, "Error Removing: " + itemToDelete[GTAS3Constants.stDsDocumentTitle] + " from GT-Archiver List: " + exAWSDel.ToString(), "Info");
                    }
                }

                archList.Update();
            }
            catch (Exception ex)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, "Error in Retireing documents from GT-Archiver List: " + ex.ToString(), "Info");
            }

            BrilaToUtils.LogInfoTrace("Perform Archiving End for Site:" + site.Name);
        }
    }
}
