/*
 * Holds the web application's archiving options as an SPPersistedObject, so each [Persisted] field
 * is stored in the farm configuration. The job reads them back through WebApplication.GetChild.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

namespace BririMex.BrilaTo
{
    public class BrilaToJobSettings : SPPersistedObject
    {
        [Persisted]
        public bool AutoArchiveNewVersions = false;
        [Persisted]
        public bool AutoArchiveOldDocuments = false;
        [Persisted]
        public bool AutoRetireOldDocuments = false;

        [Persisted]
        public bool EncryptionEnabled = false;
        [Persisted]
        public bool AS3EnablePerSiteSettings = true;
        [Persisted]
        public bool AWSEnablePerSitetorageLocation = false;

        /// <summary>
        /// IDs of the site collections the job archives. An empty list means none are processed.
        /// </summary>
        [Persisted]
        public List<Guid> SiteCollectionsEnabled = new List<Guid>();

        [Persisted]
        public string AWSKey = String.Empty;
        [Persisted]
        public string AWSSecret = String.Empty;
        [Persisted]
        public string AWSBucket = String.Empty;
        [Persisted]
        public int OldDocumentsDays = 90;
        [Persisted]
        public int RetireArchiveDays = 90;
        [Persisted]
        public string CertThumbprint = String.Empty;
        [Persisted]
        public string AutoArchiveExtensions = "*.doc,*.docx,*.xls,*.xlsx,*.ppt,*.pptx";
        [Persisted]
        public string License = String.Empty;
        [Persisted]
        public String AWSStorageLocation = "US";

        /// <summary>
        /// The parameterless constructor is required to deserialize the persisted object.
        /// </summary>
        public BrilaToJobSettings() : base() { }
        public BrilaToJobSettings(string name, SPPersistedObject parent, Guid id)
            : base(name, parent, id)
        { }
    }
}
