/*
 * Holds the fixed strings shared across the archiver: setting names for AWS and auto-archive
 * options, the archive list title and its column names, timer job identifiers, progress and error
 * messages, trace severity ids, and the feature id. Every member is static or const, and the
 * private constructor stops instances from being made. Several messages are composite format
 * strings whose {n} placeholders must be filled by string.Format with at least as many arguments.
 */
using System;
using System.Collections.Generic;
using BririMex.FrameWork;


namespace BririMex.BrilaTo
{
    class GTAS3Constants
    {
        private GTAS3Constants() { }

        /// <summary>
        /// Setting names; changing one means values saved under the old name are no longer found.
        /// </summary>
        public static readonly string stAWSKeyPropName = "GTAS3_AWSKeyName";
        public static readonly string stAWSSecretPropName = "GTAS3_AWSSecret";
        public static readonly string stAWSBucketPropName = "GTAS3_AWSBucket";
        public static readonly string stAutoArchiveDays = "AutoArchiveDays";
        public static readonly string stAutoArchiveNewDocs = "AutoArchiveNewDocs";
        public static readonly string stAutoArchiveOldDocs = "AutoArchiveOldDocs";
        public static readonly string stAutoArchiveRetireDocs = "AutoArchiveRetireDocs";
        public static readonly string stAWSStorageLocation = "GTAS3_AWSLocation";
        public static readonly string stAutoArchiveExtensions = "GTAS3_AutoArchExtensions";
        public static readonly string stArchiveEnc = "stArchiveEnc";
        public static readonly string stArchiveKey = "stArchiveKey";
        public static readonly string stArchiveIV = "stArchiveIV";
        public static readonly string stRetireArchivedDocumentsOlderThan = "RetireArchivedDocumentOlderThan";

        /// <summary>
        /// {0} is filled with a site name by string.Format.
        /// </summary>
        public static readonly string stSettingInstructions = "Please enter your Amazon Storage S3 information to archive site \"{0}\" documents to.";

        /// <summary>
        /// Takes two format arguments.
        /// </summary>
        public static readonly string stListDeactivate = "{0} Deactivated on {1}";
        /// <summary>
        /// Title used to find the archive list in web.Lists; the archive page writes entries to it,
        /// and the feature receiver deletes the list on deactivation.
        /// </summary>
        public static readonly string stListName = "GT-Archiver";
        public static readonly string stListDescr = "GT AS3 Archived Dcouments List";
        /// <summary>
        /// Column display names of the archive list; stDsArchivedOn is also added as a DateTime
        /// column to source libraries by the archive page.
        /// </summary>
        public static readonly string stDsDocumentTitle = "Title";
        public static readonly string stDsDocumentName = "GTAS3 Document Name";
        public static readonly string stDsAuthor = "GTAS3 Author";
        public static readonly string stDsArchivedOn = "GTAS3 Archived On";
        public static readonly string stDsAWsObjectID = "GTAS3 AWS Object ID";
        public static readonly string stDsDocLibTitle = "GTAS3 Document Library Title";
        public static readonly string stDsDocLibID = "GTAS3 Document Library ID";
        public static readonly string stDsDocRootFolderUrl = "GTAS3 Root Folder URL";
        public static readonly string stDsDocID = "GTAS3 Document ID";
        public static readonly string stDsDocUrl = "GTAS3 Document URL";
        public static readonly string stDsVersionCreateDate = "GTAS3 Version-createddate";
        public static readonly string stDsVersionCreatedBy = "GTAS3 Version-CreatedBy";
        public static readonly string stDsVersionNo = "GTAS3 VersionNo";
        public static readonly string stDsVersionLevel = "GTAS3 VersionLevel";
        public static readonly string stDsVersionID = "GTAS3 VersionID";
        public static readonly string stDsVersionLabel = "GTAS3 VersionLable";
        public static readonly string stDsTags = "GTAS3 Tags";

        /// <summary>
        /// Identifiers for the timer job and its settings.
        /// </summary>
        public static readonly string JobName = "GT AS3 Archiver Job";
        public static readonly string JobSettingsId = "SharePointBrilaToJobs";

        /// <summary>
        /// Leading and trailing HTML for the long-operation page; the archive page fills
        /// stArchivinginfo's {0} with the HTML-encoded item title.
        /// </summary>
        public static readonly string stArchivingTitle = "Archiving Document";
        public static readonly string stArchivinginfo = "Please wait while the system archive {0} to AS3";
        public static readonly string stDelArchiveTitle = "Deleting Archived Document";
        public static readonly string stDelArchiveinfo = "Please wait while the system deletes {0} from AS3";
        public static readonly string stRetArchiveTitle = "Retreiving Archived Document";
        public static readonly string stRetArchiveinfo = "Please wait while the system retreives {0} from AS3 to {1}";
        /// <summary>
        /// Joins two values with a colon.
        /// </summary>
        public static readonly string stCertificates = "{0}:{1}";

        /// <summary>
        /// Unlike the static readonly strings, these const values are copied into calling code at
        /// compile time; "Severe" matches the literal passed to LogTrace by the archive page.
        /// </summary>
        public const string ServiceId = "BrilaTo";
        public const string VerboseId = "Verbose";
        public const string InfoId = "Info";
        public const string WarningId = "Warning";
        public const string SevereId = "Severe";


        /// <summary>
        /// Shown when a file has no author.
        /// </summary>
        public static readonly string stDataNotAvailable = "Data Not Available";
        /// <summary>
        /// Three values joined by " - ".
        /// </summary>
        public static readonly string stDocArchiveTitleFormat = "{0} - {1} - {2}";
        /// <summary>
        /// Takes the major and minor version numbers, in that order.
        /// </summary>
        public static readonly string stDocVersionFormat = "{0}.{1}";
        public static readonly string stDsAWsObjectIDErrorMsg = "Error! Amazon Web Service Object ID is missing. You can not add or edit items manully";
        /// <summary>
        /// Contains bold HTML markup, so it is meant to be rendered as HTML.
        /// </summary>
        public static readonly string stUnconfiguredErrorMsg = "<b>GT-Archiver is not configured. Please ask the site administrator to configure GT AS3 Archive feature for this site by going to \"Site Actions ->BrilaTo\" Settings. </b>";
        /// <summary>
        /// A single placeholder follows the fixed prefix.
        /// </summary>
        public static readonly string stDocRetrieveFormat = "AS3 Ret{0}";

        public const string ArchivedVersion = "GT-Archiver Archived this version";
        public const string AllFilesExtensions = "*.*";

        public static readonly string SettingsSavedSuccessfully = "The settings for site \"{0}\" have been saved successfully";
        public static readonly string stStorageLocationError = "A new storage location had to be created. Please go back to the Application Management page and come back in before doing any work.";
        public static readonly string stAWSSettingsError = "AWS Settings are not valid. Please enter valid Amazon Storage S3 Key, Secret and Bucket";
        public static readonly string stEncryptCertError = "To enable encryption you have to select a sertificate to use";

        /// <summary>
        /// {0} takes extra license detail placed before the request to obtain a license.
        /// </summary>
        public static readonly string stInvalidLicense = "GT-Archiver Invalid License. {0} Please optain a license for this product or contact services@archiver-vendor.example.";

        public static readonly string stNoPerSiteSettings = "GT-Archiver per site settings are not enabled. This site will use the settings that are set by your administrator for the parent web application.";

        /// <summary>
        /// Initialized with the other static fields, so an exception from GetApplication surfaces
        /// as a TypeInitializationException on the first access to any static field of this class.
        /// </summary>
        public static GTBaseApplication Product = GTBaseApplication.GetApplication("PRODUCT_LICENSE_DATA_PLACEHOLDER");
        /// <summary>
        /// Parsed once from a fixed string when the class initializes.
        /// </summary>
        public static readonly Guid GTArchiverFeatureID = new Guid("520CA42C-E470-406d-9114-4743C4B8A40C");

    }
}
