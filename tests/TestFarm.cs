/*
 * Builds a small farm in memory for the page tests. The constructor creates a web application, a
 * root site collection with a document library and the tracking list, activates the archiver
 * feature, enables the site in saved job settings, creates a new s3rver bucket and writes per-site
 * settings into the web's property bag. Because it ends by pointing SPContext.Current at its web,
 * the most recently built farm is the one that pages act on. The static Call and Set helpers reach
 * non-public members by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using BririMex.BrilaTo;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace BririMex.Tests
{
    /// <summary>
    /// A small farm in the SharePoint stand-in: a web application with one site collection whose
    /// web has a document library, the tracking list and the archiver feature, per-site settings
    /// pointing at a new s3rver bucket, and the site collection enabled in the job settings.
    /// </summary>
    class TestFarm
    {
        public readonly SPWebApplication App;
        public readonly SPSite Site;
        public readonly SPWeb Web;
        public readonly SPDocumentLibrary Library;
        public readonly SPList Tracking;
        public readonly BrilaToJobSettings Settings;
        public readonly string Bucket;

        public TestFarm()
        {
            // Random.Next gives a port between 10000 and 59999, so each farm has its own URL.
            App = new SPWebApplication("http://127.0.0.1:" + new Random().Next(10000, 60000));
            Site = App.Sites.Add("/", "owner", "owner@example.com");
            Web = Site.RootWeb;
            // Lists.Add returns the new list's ID, which is then used as the indexer key.
            Library = (SPDocumentLibrary)Web.Lists[Web.Lists.Add("Shared Documents", "documents", SPListTemplateType.DocumentLibrary)];
            Tracking = Web.Lists[Web.Lists.Add(GTAS3Constants.stListName, GTAS3Constants.stListDescr, SPListTemplateType.GenericList)];
            Web.Features.Add(GTAS3Constants.GTArchiverFeatureID);
            // Update persists the job settings with this site collection in
            // SiteCollectionsEnabled.
            Settings = new BrilaToJobSettings(GTAS3Constants.JobSettingsId, App, Guid.NewGuid());
            Settings.SiteCollectionsEnabled.Add(Site.ID);
            Settings.Update();
            Bucket = S3Tests.NewBucket("US");
            Web.Properties[GTAS3Constants.stAWSKeyPropName] = S3Tests.Key;
            Web.Properties[GTAS3Constants.stAWSSecretPropName] = S3Tests.Secret;
            Web.Properties[GTAS3Constants.stAWSBucketPropName] = Bucket;
            Web.Properties[GTAS3Constants.stAWSStorageLocation] = "US";
            // Flags and numbers are stored as strings, such as "True" and "30", as property-bag
            // values.
            Web.Properties[GTAS3Constants.stAutoArchiveExtensions] = "*.docx,*.txt";
            Web.Properties[GTAS3Constants.stAutoArchiveNewDocs] = "True";
            Web.Properties[GTAS3Constants.stAutoArchiveOldDocs] = "True";
            Web.Properties[GTAS3Constants.stAutoArchiveRetireDocs] = "True";
            Web.Properties[GTAS3Constants.stAutoArchiveDays] = "30";
            Web.Properties[GTAS3Constants.stRetireArchivedDocumentsOlderThan] = "60";
            // Pages and helpers that read SPContext.Current see this web until another farm is
            // built.
            SPContext.Current = SPContext.GetContext(Web);
        }

        public SPListItem AddDocument(string name, string text, int daysOld)
        {
            // Both the created and modified times are set to daysOld days ago.
            DateTime modified = DateTime.Now.AddDays(-daysOld);
            Library.RootFolder.Files.Add(name, Encoding.UTF8.GetBytes(text), null, null, modified, modified);
            return Item(Library, name);
        }

        public static SPListItem Item(SPList list, string name)
        {
            foreach (SPListItem item in list.Items)
            {
                // Matching on either the file name or the stored document-name property lets one
                // lookup serve the library and the tracking list. The first match wins, and null
                // is returned when nothing matches.
                if (item.Name == name || BrilaToUtils.GetProperty(item, GTAS3Constants.stDsDocumentName) == name)
                {
                    return item;
                }
            }
            return null;
        }

        public AWSSettings Aws()
        {
            AWSSettings aws;
            // The boolean result is ignored, so when settings are missing the method returns
            // whatever the out parameter holds.
            BrilaToUtils.GetAWSSettings(Web, out aws);
            return aws;
        }

        /// <summary>
        /// Calls a method that is not public, as the program's own callers do from inside.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                // Only instance methods are searched, both public and non-public. An overloaded
                // name would make GetMethod throw AmbiguousMatchException.
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the inner exception with its original stack. The throw after it is
                // never reached, but C# needs every path to return or throw.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Sets a control of a page, as its markup would.
        /// </summary>
        public static T Set<T>(object page, string field, T control)
        {
            // Only non-public instance fields are found. The control is returned so the caller can
            // keep configuring it.
            page.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, control);
            return control;
        }
    }
}
