using System;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Diagnostics;
using BririMex.FrameWork;
using BririMex.FrameWork.ExceptionManagement;
using BririMex.AWS.AS3;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Microsoft.SharePoint.Utilities;

namespace BririMex.BrilaTo
{
    static class BrilaToUtils
    {
        /// <summary>
        /// Configure GT-FrameWork.ExceptionManagement for Enterprise Logging
        /// </summary>
        public static void GTInit()
        {
            // Must run before ExceptionManager publishes anything, so that entries go to the
            // Application event log under source "BrilaTo".
            ExceptionManager.SetPublisher(new DefaultPublisher("Application", "BrilaTo"));
        }

        /// <summary>
        /// Reports Error to page
        /// </summary>
        /// <param name="message">error message</param>
        public static void ReportErrorToUser(string message)
        {
            // Transfers to the SharePoint error page, so code after this call does not run for the
            // current request.
            SPUtility.TransferToErrorPage(message);
        }

        /// <summary>
        /// Write info event to GT-ArchiverTracer
        /// </summary>
        /// <param name="msg">message</param>
        public static void LogInfoTrace(string msg)
        {
            BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.InformationEvent, msg, "Info");
        }

        /// <summary>
        /// Logs trace event to GT-ArchiverTracerA
        /// </summary>
        /// <param name="sev">Serverity of the message</param>
        /// <param name="msg">message</param>
        /// <param name="category">Category of the message</param>
        public static void LogTrace(TraceProvider.TraceSeverity sev, string msg, string category)
        {
            string ProductName = GTAS3Constants.Product.ApplicationName;
            string ExeName = "BrilaTo";
            // The timestamp uses local server time in the long time format, with no date.
            string traceMessage = "Time{" + DateTime.Now.ToLongTimeString() + "} :: Message{" + msg + "}";
            // A fresh Guid per call means trace entries are not correlated with one another.
            Guid g = Guid.NewGuid();
            Trace.WriteLine(traceMessage);
            // Writing to the trace provider needs elevated rights. The plain Trace.WriteLine above
            // runs without them.
            SPSecurity.RunWithElevatedPrivileges(delegate()
             {
                 // The provider is registered and unregistered around every single write, so no
                 // registration outlives the call.
                 TraceProvider.RegisterTraceProvider();
                 TraceProvider.WriteTrace(0, sev, g, ExeName, ProductName, category, traceMessage);
                 TraceProvider.UnregisterTraceProvider();

             });

        }

        /// <summary>
        /// Gets The Current License  from Job settings
        /// </summary>
        /// <param name="app">The web application to get the job from.</param>
        /// <returns>the current license decoded from the job settings, or null if it could not be read</returns>
        public static License GetLicense(SPWebApplication app)
        {
            License lic = null;
            try
            {
                // If GetJobSettings returns null, the property access throws here and is caught,
                // so the method returns null. A decoding failure gives null the same way.
                String thisLic = BrilaToUtils.GetJobSettings(app).License;
                lic = WebLicenseManager.DecLicense(thisLic);
            }
            catch (Exception exc)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, exc.ToString(), "BrilaTo");
            }

            return lic;
        }

        /// <summary>
        /// check if the site is configured 
        /// </summary>
        /// <param name="site">The site to to be checked</param>
        /// <returns>True if configured, false otherwise</returns>
        public static bool IsConfigured(SPWeb site)
        {
            bool retval = false;
            try
            {
                BrilaToJobSettings jobSettings = BrilaToUtils.GetJobSettings(site.Site.WebApplication);
                // If GetJobSettings returned null, this access throws, and the catch makes the
                // method return false.
                if (jobSettings.AS3EnablePerSiteSettings)
                {
                    // All three per-site values (key, secret and bucket) must be non-empty. A
                    // missing property counts as empty.
                    if (!String.IsNullOrEmpty(site.Properties[GTAS3Constants.stAWSKeyPropName]) && !String.IsNullOrEmpty(site.Properties[GTAS3Constants.stAWSSecretPropName]) &&
                                  !String.IsNullOrEmpty(site.Properties[GTAS3Constants.stAWSBucketPropName]))
                    {
                        retval = true;
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(jobSettings.AWSKey) && !String.IsNullOrEmpty(jobSettings.AWSSecret) && !String.IsNullOrEmpty(jobSettings.AWSBucket))
                    {
                        retval = true;
                    }
                }
            }
            catch (Exception exc)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, exc.ToString(), "BrilaTo");
            }

            return retval;
        }


        /// <summary>
        /// Get's the GT-Archiver Settings from the web application level,
        /// If for some reason it could not get them, null is returned
        /// </summary>
        /// <param name="app">The web application to retrive the settings from</param>
        /// <returns>The AWS Configuration </returns>
        public static BrilaToJobSettings GetJobSettings(SPWebApplication app)
        {
            BrilaToJobSettings archiverJob = null;
            try
            {
                // Returns null when the child object cannot be read. Every caller that
                // dereferences the result relies on its own catch.
                archiverJob = app.GetChild<BrilaToJobSettings>(GTAS3Constants.JobSettingsId);
            }
            catch (Exception exc)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, exc.ToString(), "BrilaTo");
            }

            return archiverJob;
        }


        /// <summary>
        /// Check that the license that was passed is valid, and work for the current Web Application
        /// </summary>
        /// <param name="lic">The license to be checked</param>
        /// <param name="appId">The application ID of the current web application</param>
        /// <param name="msg">if the license is not valid, this will hold the reason</param>
        /// <returns>True if licensed, false if not</returns>
        public static bool CheckLicnese(License lic, string appId, out string msg)
        {
            bool retval = false;
            msg = string.Empty;
            // Product name and version must both match exactly. Otherwise no date or application
            // check is made.
            if (lic.Product.ProductID == GTAS3Constants.Product.ApplicationName &&
                lic.Product.Version == GTAS3Constants.Product.ApplicationVersion)
            {
                // Both bounds are inclusive and compared against local time.
                if (lic.Limits.StartDate <= DateTime.Now && lic.Limits.EndDate >= DateTime.Now)
                {
                    if (lic.User.OSSerialNumber == appId)
                    {
                        retval = true;
                    }
                    else
                    {
                        msg = string.Format(GTAS3Constants.stInvalidLicense, "License is not for this web application, the license is for Application : "
                                        + lic.User.OSSerialNumber + " This application ID :" + appId);
                    }
                }
                else
                {

                    msg = string.Format(GTAS3Constants.stInvalidLicense, "License starts on:" + lic.Limits.StartDate +
                                        " and expires on:" + lic.Limits.EndDate);
                }

            }
            else
            {

                msg = string.Format(GTAS3Constants.stInvalidLicense, "License is not for this application");
            }
            return retval;
        }

        /// <summary>
        /// To check if a application is licensed or not.
        /// </summary>
        /// <param name="app">The web application that to be checked</param>
        /// <returns>is the application licensed or not.</returns>
        public static bool IsLicensed(SPWebApplication app, out string msg)
        {

            License lic = GetLicense(app);
            msg = string.Empty;
            bool retval = false;
            if (lic != null)
            {

                // The licence is bound to the web application Guid in its default string form
                // (lowercase and hyphenated). The comparison is exact and case-sensitive, so the
                // OSSerialNumber must be stored in that form.
                retval = BrilaToUtils.CheckLicnese(lic, app.Id.ToString(), out msg);
            }
            else
            {

                // Reached when there are no job settings, no licence string, or the licence could
                // not be decoded.
                msg = string.Format(GTAS3Constants.stInvalidLicense, "License is not set for this web application, Please ask the Administrator to set the license.");
            }

            return retval;
        }

        /// <summary>
        /// To check if a application is licensed or not.
        /// </summary>
        /// <param name="app">The web application that to be checked</param>
        /// <returns>is the application licensed or not.</returns>
        public static bool IsLicensed(SPWebApplication app)
        {
            string msg = string.Empty;
            // Convenience overload that discards the reason text.
            return IsLicensed(app, out msg);
        }


        /// <summary>
        /// Gets the propert value out of SPItem WITHOUT causeing exception if the property is not part of the list, or listitem
        /// </summary>
        /// <param name="item">The item to be checked</param>
        /// <param name="propName">The property name to retieve</param>
        /// <returns>The propery value as string</returns>
        public static string GetProperty(SPListItem item, string propName)
        {
            string retval = string.Empty;
            try
            {
                // A field missing from the list makes the indexer throw, and the catch returns an
                // empty string. A missing field, a null value and an empty value are therefore
                // indistinguishable to callers.
                if (item[propName] != null)
                {
                    retval = item[propName].ToString();
                }
            }
            catch (Exception exc)
            {
                LogTrace(TraceProvider.TraceSeverity.CriticalEvent, exc.ToString(), "Severe");
            }
            return retval;
        }

        /// <summary>
        /// Adds an SharePoint entry to the GT-AS3 Archive list
        /// </summary>
        /// <param name="site"> The site to get the list from</param>
        /// <param name="doc">The document that was archived</param>
        /// <param name="item">the source SPListItem for that archive</param>
        /// <returns>true on sucess false otherwise</returns>
        public static bool AddEntryToArchiveList(SPWeb site, GTAS3ArcDocInfo doc, SPListItem item)
        {
            bool retval = true;

            try
            {
                LogInfoTrace("AddEntryToArchiveList for site: " + site.Name + " doc=" + doc.DocumentName);
                // Throws if the tracking list does not exist on this web. The catch then returns
                // false.
                SPList associatedList = site.Lists[GTAS3Constants.stListName];
                SPListItem ArchiveRecord = associatedList.Items.Add();
                // The format receives the item title, version number and archive date as arguments
                // 0, 1 and 2.
                ArchiveRecord[GTAS3Constants.stDsDocumentTitle] = string.Format(GTAS3Constants.stDocArchiveTitleFormat, item.Title, doc.VersionNo, doc.ArchivedOn);

                ArchiveRecord[GTAS3Constants.stDsDocumentName] = doc.DocumentName;
                ArchiveRecord[GTAS3Constants.stDsAuthor] = doc.DocAuthor;
                ArchiveRecord[GTAS3Constants.stDsArchivedOn] = doc.ArchivedOn;
                ArchiveRecord[GTAS3Constants.stDsAWsObjectID] = doc.AWsObjectID;
                ArchiveRecord[GTAS3Constants.stDsDocLibTitle] = doc.DocLibTitle;
                ArchiveRecord[GTAS3Constants.stDsDocLibID] = doc.DocLibID;
                ArchiveRecord[GTAS3Constants.stDsDocRootFolderUrl] = doc.DocRootFolderUrl;
                ArchiveRecord[GTAS3Constants.stDsDocID] = doc.DocID;
                ArchiveRecord[GTAS3Constants.stDsDocUrl] = doc.DocUrl;
                ArchiveRecord[GTAS3Constants.stDsVersionCreateDate] = doc.VersionCreateDate;
                ArchiveRecord[GTAS3Constants.stDsVersionCreatedBy] = doc.VersionCreatedBy;
                ArchiveRecord[GTAS3Constants.stDsVersionNo] = doc.VersionNo;
                ArchiveRecord[GTAS3Constants.stDsVersionLevel] = doc.VersionLevel;
                ArchiveRecord[GTAS3Constants.stDsVersionID] = doc.VersionID;
                ArchiveRecord[GTAS3Constants.stDsVersionLabel] = doc.VersionLabel;
                ArchiveRecord[GTAS3Constants.stDsTags] = doc.Tags;
                // The item is committed first, then the list, so the record exists before the list
                // update.
                ArchiveRecord.Update();
                associatedList.Update();
                LogInfoTrace("AddEntryToArchiveList for: " + site.Name + " doc=" + doc.DocumentName + " done!");
            }
            catch (Exception exc)
            {
                retval = false;
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, exc.ToString(), "Severe");
            }
            return retval;
        }
        /// <summary>
        /// Deletes a object from the Archive
        /// </summary>
        /// <param name="key">The key that represents the object</param>
        public static bool DeleteDocumentFromArchive(string key, String awsKey, String awsSecret, String bucketName)
        {
            LogInfoTrace("GTAS3ArchiveUtil:DeleteDocumentFromArchive start for ObjectID= " + key);

            // The method contains no catch, so it either returns true or lets a service exception
            // propagate.
            bool retVal = true;

            // A new service client is created per call with the given key and secret. Nothing is
            // cached between calls.
            IAS3 webRepositorySvc = new BririMex.AWS.AS3.Utilities.AS3Query(new AS3Config()
                                                                                                {
                                                                                                    AwsAccessKeyID = awsKey,
                                                                                                    AwsSecretAccessKey = awsSecret
                                                                                                });

            // The bucket name is lowercased, trimmed and has spaces replaced by underscores, for
            // example " My Docs " becomes "my_docs". ArchiveDocument and CheckAWSAccessAndBucket
            // normalise it the same way, so all three address the same bucket for a given setting.
            String bucket = bucketName.ToLower().Trim().Replace(' ', '_');

            // check for bucket existence (and find its location)
            string redirectServiceUrl = null;
            using (BririMex.AWS.AS3.Model.BucketListRequest listRequest = new BririMex.AWS.AS3.Model.BucketListRequest(bucket))
            {
                // need to use a HEAD method query for TempRedirect, which does not attempt to find the object
                listRequest.Method = "HEAD";

                using (BririMex.AWS.AS3.Model.BucketListResponse listResult = webRepositorySvc.BucketList(listRequest))
                {
                    if (listResult.StatusCode == HttpStatusCode.TemporaryRedirect)
                    {
                        // determine the redirect url for the object
                        redirectServiceUrl = listResult.Headers["Location"].ToString() + key;
                    }
                    listResult.Close();
                }
            }

            // delete the object
            using (BririMex.AWS.AS3.Model.ObjectDeleteRequest deleteRequest = new BririMex.AWS.AS3.Model.ObjectDeleteRequest(bucket, key))
            {
                // use redirect url if present
                deleteRequest.RedirectUrl = redirectServiceUrl;
                // invoke request
                using (BririMex.AWS.AS3.Model.ObjectDeleteResponse deleteResult = webRepositorySvc.ObjectDelete(deleteRequest))
                {
                    // if delete is successful code jumps to here
                    BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.Verbose, "Removed object " + key + " From AWS S3", "Severe");
                    deleteResult.Close();
                }
            }

            LogInfoTrace("GTAS3ArchiveUtil:DeleteDocumentFromArchive End" + key);

            return retVal;
        }

        /// <summary>
        /// Commits a object to the AWS S3 Data base
        /// </summary>
        /// <param name="key">The key of the object to be saved</param>
        /// <param name="data">The stream holding the object</param>
        /// <returns>true when the object was stored</returns>
        public static bool ArchiveDocument(string key, Stream data, string conttype, long length, String awsKey, String awsSecret,
                                            String awsBucketName, bool encrypt, string thumbprint)
        {
            LogInfoTrace("GTAS3ArchiveUtil:ArchiveDocument start");

            // The method contains no catch, so it either returns true or lets the service or
            // certificate exception propagate to the caller.
            bool retVal = true;

            IAS3 webRepositorySvc = new BririMex.AWS.AS3.Utilities.AS3Query(new AS3Config()
                                               {
                                                   AwsAccessKeyID = awsKey,
                                                   AwsSecretAccessKey = awsSecret
                                               });


            String bucket = awsBucketName.ToLower().Trim().Replace(' ', '_');
            // check for bucket existence (and find its location)
            string redirectServiceUrl = null;
            using (BririMex.AWS.AS3.Model.BucketListRequest listRequest = new BririMex.AWS.AS3.Model.BucketListRequest(bucket))
            {
                // need to use a HEAD method query for TempRedirect, which does not attempt to find the object
                listRequest.Method = "HEAD";

                using (BririMex.AWS.AS3.Model.BucketListResponse listResult = webRepositorySvc.BucketList(listRequest))
                {
                    // S3 answers the HEAD request with 307 Temporary Redirect when the bucket is
                    // served from another endpoint. The Location header plus the key then becomes
                    // the upload target.
                    if (listResult.StatusCode == HttpStatusCode.TemporaryRedirect)
                    {
                        // determine the redirect url for the object
                        redirectServiceUrl = listResult.Headers["Location"].ToString() + key;
                    }
                    listResult.Close();
                }
            }


            // The upload sends the stream's own Length as the content length.
            using (BririMex.AWS.AS3.Model.ObjectAddRequest addRequest = new BririMex.AWS.AS3.Model.ObjectAddRequest(bucket, key))
            {
                // define content headers (for access through browser)
                addRequest.Headers.Add("x-amz-acl", "private");

                // define content
                addRequest.LoadStreamWithStream(data, conttype, data.Length);

                // Encryption applies only when requested and the thumbprint is not the empty
                // string.
                if (encrypt && thumbprint != String.Empty)
                {
                    X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                    // OpenExistingOnly makes this throw if the LocalMachine personal store does
                    // not exist, rather than creating it.
                    store.Open(OpenFlags.OpenExistingOnly);
                    X509Certificate2Collection coll = store.Certificates;
                    // The search passes validOnly false, so an expired or untrusted certificate
                    // with a matching thumbprint is still used. Only the first match is used, and
                    // if nothing matches, nothing is uploaded and the error is thrown.
                    X509Certificate2Collection Allcertificates = coll.Find(X509FindType.FindByThumbprint, thumbprint, false);
                    if (Allcertificates.Count > 0)
                    {

                        X509Certificate2 CertificateToEncryptFor = Allcertificates[0];
                        if (CertificateToEncryptFor != null)
                        {
                            addRequest.EncryptStream(CertificateToEncryptFor);
                        }
                    }
                    else
                    {
                        throw new System.Security.Cryptography.CryptographicException("The certificate " + thumbprint + " to encrypt the document is not in the store.");
                    }
                }
                // use redirect url if present
                if (redirectServiceUrl != null)
                {
                    addRequest.RedirectUrl = redirectServiceUrl;
                }

                // invoke request
                using (BririMex.AWS.AS3.Model.ObjectAddResponse addResult = webRepositorySvc.ObjectAdd(addRequest))
                {
                    // if add is successful code jumps to here
                    addResult.Close();
                }
            }

            LogInfoTrace("GTAS3ArchiveUtil:ArchiveDocument end");
            return retVal;
        }

        /// <summary>
        /// NOTES:1. For preveligied users, want to do a CreateBucket with the applicaiton web app ID, and a StorageLocation, then add object  
        ///       2. for Limited Rights on S3 Bucket User make sure the logged in user have access to Bucket on S3
        /// </summary>
        /// <param name="aWSKey">The AWSKey</param>
        /// <param name="aWSSecret">The AWSSecret</param>
        /// <param name="bucket">the Bucket name (AWS unique)</param>
        /// <param name="storageLocation">The storage location</param>
        /// <returns>true on success false on fauilure</returns>
        public static bool CheckAWSAccessAndBucket(string aWSKey, string aWSSecret, string bucket, string storageLocation)
        {
            bool retVal = false;

            IAS3 webRepositorySvc = new BririMex.AWS.AS3.Utilities.AS3Query(new AS3Config()
                                                 {
                                                     AwsAccessKeyID = aWSKey,
                                                     AwsSecretAccessKey = aWSSecret
                                                 });

            try
            {
                // Uses the same bucket-name normalisation as ArchiveDocument and
                // DeleteDocumentFromArchive.
                using (BririMex.AWS.AS3.Model.BucketAddRequest addRequest = new BririMex.AWS.AS3.Model.BucketAddRequest(bucket.ToLower().Trim().Replace(' ', '_')))
                {

                   
                    // "US" sends no request body, which creates the bucket in the default region.
                    // Any other value is sent as a LocationConstraint in a
                    // CreateBucketConfiguration body.
                    if (storageLocation != "US")
                    {
                        StringBuilder Content = new StringBuilder();
                        Content.AppendLine("<CreateBucketConfiguration>");
                        Content.AppendLine("<LocationConstraint>" + storageLocation + "</LocationConstraint>");
                        Content.AppendLine("</CreateBucketConfiguration>");
                        addRequest.LoadStreamWithString(Content.ToString());

                    }

                    using (BririMex.AWS.AS3.Model.BucketAddResponse addResult = webRepositorySvc.BucketAdd(addRequest))
                    {
                        // if add is successful code jumps to here
                    }
                    // Reached only if BucketAdd did not throw.
                    retVal = true;
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and rethrown, so callers see either true or an exception,
                // never false.
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, exc.ToString(), "Severe");
                throw exc;
            }

            return retVal;
        }

        /// <summary>
        /// Get the Site AWS Setting
        /// </summary>
        /// <param name="site">The site to get the Archiver settings from</param>
        /// <param name="aws">The AWS settings, used out side the function</param>
        /// <returns>true on success false on failure</returns>
        public static bool GetAWSSettings(SPWeb site, out AWSSettings aws)
        {


            BrilaToUtils.LogInfoTrace("GTAS3ArchiveUtil:GetAWSSettings: " + site.Url);
            try
            {
                // The out parameter must be fully assigned before returning, so every field is set
                // here even though the method reports failure.
                if (site.Features[GTAS3Constants.GTArchiverFeatureID] == null)
                {
                    aws.bArchiveNewVersions = false;
                    aws.bArchiveOldDocuments = false;
                    aws.bRetireOldArchives = false;
                    aws.iArchiveOldDays = 0;
                    aws.iRetireOldDays = 0;
                    aws.awsKey = string.Empty;
                    aws.awsSecret = string.Empty;
                    aws.awsBucket = string.Empty;
                    aws.StorageLocation = string.Empty;
                    aws.EncryptionEnabled = false;
                    aws.CertThumbprint = string.Empty;
                    aws.AutoArchiveExtensions = string.Empty;
                    BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.Medium, "GetAWSSettings GT-Archiver is not enabled for site: " + site.Name + " ", "Info");
                    return false;
                }

                BrilaToJobSettings jobSettings = BrilaToUtils.GetJobSettings(site.Site.WebApplication);
                if (jobSettings.AS3EnablePerSiteSettings)
                {
                    BrilaToUtils.LogInfoTrace("GTAS3ArchiveUtil:GetAWSSettings Per Site Settings: " + site.Url);
                    // Boolean.Parse and int.Parse throw on a missing or malformed site property.
                    // The catch below then turns that into a false return with default settings.
                    aws.bArchiveNewVersions = Boolean.Parse(site.Properties[GTAS3Constants.stAutoArchiveNewDocs]);
                    aws.bArchiveOldDocuments = Boolean.Parse(site.Properties[GTAS3Constants.stAutoArchiveOldDocs]);
                    aws.bRetireOldArchives = Boolean.Parse(site.Properties[GTAS3Constants.stAutoArchiveRetireDocs]);
                    aws.iArchiveOldDays = int.Parse(site.Properties[GTAS3Constants.stAutoArchiveDays]);
                    aws.iRetireOldDays = int.Parse(site.Properties[GTAS3Constants.stRetireArchivedDocumentsOlderThan]);
                    aws.awsKey = site.Properties[GTAS3Constants.stAWSKeyPropName];
                    aws.awsSecret = site.Properties[GTAS3Constants.stAWSSecretPropName];
                    aws.awsBucket = site.Properties[GTAS3Constants.stAWSBucketPropName];
                    aws.StorageLocation = site.Properties[GTAS3Constants.stAWSStorageLocation];
                    aws.AutoArchiveExtensions = site.Properties[GTAS3Constants.stAutoArchiveExtensions];
                }
                else
                {
                    aws.bArchiveNewVersions = jobSettings.AutoArchiveNewVersions;
                    aws.bArchiveOldDocuments = jobSettings.AutoArchiveOldDocuments;
                    aws.bRetireOldArchives = jobSettings.AutoRetireOldDocuments;
                    aws.iArchiveOldDays = jobSettings.OldDocumentsDays;
                    aws.iRetireOldDays = jobSettings.RetireArchiveDays;
                    aws.awsKey = jobSettings.AWSKey;
                    aws.awsSecret = jobSettings.AWSSecret;
                    aws.awsBucket = jobSettings.AWSBucket;
                    aws.StorageLocation = jobSettings.AWSStorageLocation;
                    aws.AutoArchiveExtensions = jobSettings.AutoArchiveExtensions;

                }
                // Encryption settings always come from the web application, even when per-site
                // settings are enabled.
                aws.EncryptionEnabled = jobSettings.EncryptionEnabled;
                aws.CertThumbprint = jobSettings.CertThumbprint;


            }
            catch (Exception)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, "BrilaToJob:GetAWSSettings No Settings for site: " + site.Url + " ", "Info");
                // Resets every field to its default: false, 0 and null strings. This differs from
                // the feature-off branch, which leaves the strings empty.
                aws = new AWSSettings();

                return false;
            }

            BrilaToUtils.LogInfoTrace("GTAS3ArchiveUtil:GetAWSSettings: " + site.Url + " Settings =" + aws.ToString());
            return true;
        }

        /// <summary>
        /// Update the Library item LibArchivedOn propety
        /// </summary>
        /// <param name="item">The item to update</param>
        /// <param name="list">The item's list</param>
        /// <param name="file">The item's file</param>
        public static void UpdateLibraryArchivedOn(SPListItem item, SPList list, SPFile file)
        {
            BrilaToUtils.LogInfoTrace("UpdateLibaryArchivedOn  start");
            // The value is only held on the item until UpdateOverwriteVersion saves it below.
            item[GTAS3Constants.stDsArchivedOn] = DateTime.Now;

            if (list.ForceCheckout)
            {
                // if someone has file checked out undo it first
                if (file.CheckedOutBy != null)
                {
                    file.UndoCheckOut();
                }
                // checkout file and ensure is checked in with a certain version
                file.CheckOut();
                // Saves the ArchivedOn value set above into the current version instead of
                // creating a new one. The file is checked in afterwards as a minor version.
                item.UpdateOverwriteVersion();
                file.CheckIn(GTAS3Constants.ArchivedVersion, SPCheckinType.MinorCheckIn);
            }
            else
            {

                // Without forced checkout the item is saved in place with no new version.
                item.UpdateOverwriteVersion();
            }
            BrilaToUtils.LogInfoTrace("UpdateLibaryArchivedOn  end");
        }

    }

    /// <summary>
    /// Value type filled through the out parameter of GetAWSSettings. A default instance has false
    /// flags, zero day counts and null strings.
    /// </summary>
    public struct AWSSettings
    {
        public bool bArchiveNewVersions;
        public bool bArchiveOldDocuments;
        public bool bRetireOldArchives;
        public int iArchiveOldDays;
        public int iRetireOldDays;
        public string awsKey;
        public string awsSecret;
        public string awsBucket;
        public bool EncryptionEnabled;
        public string CertThumbprint;
        public string StorageLocation;
        public string AutoArchiveExtensions;
        /// <summary>
        /// Leaves out the key, secret, bucket, storage location and certificate fields, so
        /// GetAWSSettings can write the result to the trace log.
        /// </summary>
        public override string ToString()
        {
            return string.Format("AWS Setting Archive NewVersions: {0}, OldDcouments: {1}, RetireOldArchives: {2}, ArchiveOldDays: {3}, RetireOldDays: {4}, ArchiveExtensions: {5}", bArchiveNewVersions, bArchiveOldDocuments, bRetireOldArchives, iArchiveOldDays, iRetireOldDays, AutoArchiveExtensions);


        }
    }
}
