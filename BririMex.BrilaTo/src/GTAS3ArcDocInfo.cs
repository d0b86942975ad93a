/*
 * Holds the metadata recorded for one archived document version: the document and its library, its
 * author, version number, level and label, who last changed it and when, plus caller-supplied
 * tags. The four-argument constructor fills these from a SharePoint list, list item and file, then
 * writes an information trace entry. The parameterless constructor leaves every field at its
 * default. Each property is a plain get/set over its backing field, with no checks.
 */
using System;
using Microsoft.SharePoint;


namespace BririMex.BrilaTo
{
    class GTAS3ArcDocInfo
    {
       string documentName =  string.Empty;
         /// <summary>
         /// ArchivedOn and VersionCreateDate default to the local time at construction; the full
         /// constructor replaces only VersionCreateDate.
         /// </summary>
         DateTime  archivedOn = DateTime.Now;
        /// <summary>
        /// Each instance gets a new GUID string as its object ID unless a caller sets AWsObjectID,
        /// so two objects built for the same document do not share one by default.
        /// </summary>
        string aWsObjectID = Guid.NewGuid().ToString();
        string  docLibTitle = string.Empty;
        string docLibID = string.Empty;
        string  docRootFolderUrl= string.Empty;
        string  docID= string.Empty;
        string docUrl = string.Empty;
        string  docAuthor = string.Empty;
        DateTime  versionCreateDate = DateTime.Now;
        string  versionCreatedBy = string.Empty;
        string  versionNo = string.Empty;
        string  versionLevel = string.Empty;
        string  versionID = string.Empty;
        string  versionLabel = string.Empty;
        string tags = string.Empty;

        /// <summary>
        /// Leaves every value at its default, for callers that set the properties themselves.
        /// </summary>
        public GTAS3ArcDocInfo()
        {
            
        }
        public GTAS3ArcDocInfo(SPList list,SPListItem item, SPFile file,string tags)
        {

            
            
            DocumentName = file.Name; 

            // Author and ModifiedBy may be null; in that case DocAuthor and VersionCreatedBy stay
            // empty strings.
            if (file.Author != null)
            {
                DocAuthor = file.Author.Name;
            }
            // The item and list IDs are kept as their ToString forms.
            DocID = item.ID.ToString();
            DocLibID = list.ID.ToString();
            DocLibTitle = list.Title;
            DocRootFolderUrl = list.RootFolder.Url;
            DocUrl = item.Url;
            
            // VersionNo is built from the major and minor numbers through the shared format
            // constant; VersionID is not set here and keeps its empty default.
            VersionNo = string.Format(GTAS3Constants.stDocVersionFormat, file.MajorVersion, file.MinorVersion);
            VersionLevel = file.Level.ToString();
            VersionLabel = file.UIVersionLabel;
            if (file.ModifiedBy != null)
            {
                VersionCreatedBy = file.ModifiedBy.Name;
            }
            // The file's last-modified time serves as the version's creation time.
            VersionCreateDate = file.TimeLastModified;
            Tags = tags;
            // The trace reads the backing field docLibTitle, which holds the same value as
            // DocLibTitle.
            BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.InformationEvent,
                                        "GTAS3ArcDocInfo for Doc= " + DocumentName + " Lib=" + docLibTitle,
                                        "Info");
        }

        public string DocumentName
        {
            get { return documentName; }
            set { documentName = value; }
        }
         public DateTime  ArchivedOn
        {
            get { return archivedOn; }
            set { archivedOn = value; }
        }
        public string AWsObjectID
        {
            get { return aWsObjectID; }
            set { aWsObjectID = value; }
        }
        public string DocLibTitle
        {
            get { return docLibTitle; }
            set { docLibTitle = value; }
        }
        public string DocLibID
        {
            get { return docLibID; }
            set { docLibID = value; }
        }
        public string DocRootFolderUrl
        {
            get { return docRootFolderUrl; }
            set { docRootFolderUrl = value; }
        }
        public string DocID
        {
            get { return docID; }
            set { docID = value; }
        }
        public string DocUrl
        {
            get { return docUrl; }
            set { docUrl = value; }
        }
        public string DocAuthor
        {
            get { return docAuthor; }
            set { docAuthor = value; }
        }
        public DateTime  VersionCreateDate
        {
            get { return versionCreateDate; }
            set { versionCreateDate = value; }
        }
        public string VersionCreatedBy
        {
            get { return versionCreatedBy; }
            set { versionCreatedBy = value; }
        }
        public string VersionNo
        {
            get { return versionNo; }
            set { versionNo = value; }
        }
        public string VersionLevel
        {
            get { return versionLevel; }
            set { versionLevel = value; }
        }
        public string VersionID
        {
            get { return versionID; }
            set { versionID = value; }
        }
        public string VersionLabel
        {
            get { return versionLabel; }
            set { versionLabel = value; }
        }
        public string Tags
        {
            get { return tags; }
            set { tags = value; }
        }
    }
}
