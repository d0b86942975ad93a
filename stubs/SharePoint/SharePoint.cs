// Stand-in for SharePoint's content object model (Microsoft.SharePoint): site collections, webs,
// lists, items, files and features, held in memory. Only what BrilaTo calls, plus the Add calls a
// host needs to build a farm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101 }
    public enum SPFieldType { Text = 2, DateTime = 4 }
    public enum SPCheckinType { MinorCheckIn = 0, MajorCheckIn = 1 }
    public enum SPFileLevel { Published = 1, Draft = 2, Checkout = 255 }
    [Flags]
    public enum SPBasePermissions : long { AddListItems = 2 }

    public class SPUser
    {
        internal SPUser(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// The site collection and web of the current request, as the host sets them (one for the
    /// whole process: the stand-in's host serves one web).
    /// </summary>
    public class SPContext
    {
        private static SPContext current;

        private SPContext(SPWeb web)
        {
            Web = web;
        }

        public static SPContext GetContext(SPWeb web)
        {
            return new SPContext(web);
        }

        /// <summary>
        /// Current is a settable process-wide static here, null until a host sets it; SharePoint's
        /// SPContext.Current is read-only and comes from the current HTTP request.
        /// </summary>
        public static SPContext Current
        {
            get { return current; }
            set { current = value; }
        }

        public SPWeb Web { get; private set; }
        public SPSite Site { get { return Web.Site; } }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>
        /// The delegate runs directly under the caller's identity here; SharePoint runs it as the
        /// application pool account.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    public class SPSiteCollection : IEnumerable<SPSite>
    {
        private readonly List<SPSite> sites = new List<SPSite>();
        private readonly SPWebApplication application;

        internal SPSiteCollection(SPWebApplication application)
        {
            this.application = application;
        }

        /// <summary>
        /// Creates a site collection at the server-relative URL, such as "/" or "/sites/docs".
        /// </summary>
        public SPSite Add(string siteUrl, string ownerLogin, string ownerEmail)
        {
            SPSite site = new SPSite(application, siteUrl, new SPUser(ownerLogin));
            sites.Add(site);
            return site;
        }

        public IEnumerator<SPSite> GetEnumerator() { return sites.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SPSite : IDisposable
    {
        internal SPSite(SPWebApplication application, string serverRelativeUrl, SPUser owner)
        {
            ID = Guid.NewGuid();
            WebApplication = application;
            ServerRelativeUrl = "/" + serverRelativeUrl.Trim('/');
            Owner = owner;
            RootWeb = new SPWeb(this, ServerRelativeUrl);
        }

        public Guid ID { get; private set; }
        public SPWebApplication WebApplication { get; private set; }
        public string ServerRelativeUrl { get; private set; }
        internal SPUser Owner { get; private set; }
        public SPWeb RootWeb { get; private set; }
        public string Url { get { return MakeFullUrl(ServerRelativeUrl); } }

        public IEnumerable<SPWeb> AllWebs
        {
            get { return new[] { RootWeb }; }
        }

        public string MakeFullUrl(string strUrl)
        {
            return WebApplication.Url + "/" + strUrl.TrimStart('/');
        }

        public override string ToString()
        {
            return Url;
        }

        /// <summary>
        /// Dispose does nothing here, as in SPWeb.Dispose; SharePoint's SPSite and SPWeb free
        /// unmanaged resources on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPTimeZone
    {
        /// <summary>
        /// Converts with the machine's local time zone through DateTime.ToUniversalTime; SharePoint
        /// converts with the web's regional time zone.
        /// </summary>
        public DateTime LocalTimeToUTC(DateTime date)
        {
            return date.ToUniversalTime();
        }
    }

    public class SPRegionalSettings
    {
        private readonly SPTimeZone timeZone = new SPTimeZone();

        public SPTimeZone TimeZone { get { return timeZone; } }
    }

    public class SPPropertyBag : StringDictionary
    {
        /// <summary>
        /// Update does nothing here, as the bag is only held in memory; SharePoint's
        /// SPPropertyBag.Update saves the properties to the content database.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly SPPropertyBag properties = new SPPropertyBag();
        private readonly SPRegionalSettings regionalSettings = new SPRegionalSettings();

        internal SPWeb(SPSite site, string serverRelativeUrl)
        {
            Site = site;
            ServerRelativeUrl = serverRelativeUrl;
            Name = serverRelativeUrl.Substring(serverRelativeUrl.LastIndexOf('/') + 1);
            Title = Name;
            Lists = new SPListCollection(this);
            Features = new SPFeatureCollection(this);
            Files = new SPFileCollection(this, null);
        }

        public SPSite Site { get; private set; }
        public string Name { get; private set; }
        public string Title { get; set; }
        public string ServerRelativeUrl { get; private set; }
        public string Url { get { return Site.MakeFullUrl(ServerRelativeUrl); } }
        public SPListCollection Lists { get; private set; }
        public SPFeatureCollection Features { get; private set; }
        public SPFileCollection Files { get; private set; }
        public SPPropertyBag Properties { get { return properties; } }
        public SPRegionalSettings RegionalSettings { get { return regionalSettings; } }

        /// <summary>
        /// The file at a URL relative to this web, such as "Shared Documents/a.docx".
        /// </summary>
        public SPFile GetFile(string strUrl)
        {
            foreach (SPList list in Lists)
            {
                SPListItem item = list.ItemsList.FirstOrDefault(i => i.File != null && string.Equals(i.Url, strUrl, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                {
                    return item.File;
                }
            }
            // A missing file throws FileNotFoundException here; SharePoint's GetFile returns an
            // SPFile whose Exists is false.
            throw new FileNotFoundException(strUrl);
        }

        /// <summary>
        /// Update does nothing here, as SPList.Update also does, since changes take effect in
        /// memory at once; in SharePoint they are saved only on Update.
        /// </summary>
        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }

    public class SPFeature
    {
        internal SPFeature(object parent)
        {
            Parent = parent;
        }

        public object Parent { get; private set; }
    }

    public class SPFeatureCollection
    {
        private readonly Dictionary<Guid, SPFeature> features = new Dictionary<Guid, SPFeature>();
        private readonly SPWeb web;

        internal SPFeatureCollection(SPWeb web)
        {
            this.web = web;
        }

        /// <summary>
        /// The activated feature, or null when it is not activated.
        /// </summary>
        public SPFeature this[Guid featureId]
        {
            get
            {
                SPFeature feature;
                features.TryGetValue(featureId, out feature);
                return feature;
            }
        }

        /// <summary>
        /// Add only records the feature against its Guid here; SharePoint's Add activates it and
        /// runs its feature receiver's FeatureActivated.
        /// </summary>
        public SPFeature Add(Guid featureId)
        {
            SPFeature feature = new SPFeature(web);
            features[featureId] = feature;
            return feature;
        }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }

    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureInstalled(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureUninstalling(SPFeatureReceiverProperties properties) { }
    }

    public class SPListCollection : IEnumerable<SPList>
    {
        private readonly List<SPList> lists = new List<SPList>();
        private readonly SPWeb web;

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        public int Count { get { return lists.Count; } }

        public SPList this[int index] { get { return lists[index]; } }

        public SPList this[string strListName]
        {
            get
            {
                SPList list = lists.FirstOrDefault(l => string.Equals(l.Title, strListName, StringComparison.OrdinalIgnoreCase));
                if (list == null)
                {
                    throw new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + web.Url + "'.");
                }
                return list;
            }
        }

        public SPList this[Guid uniqueID]
        {
            get
            {
                SPList list = lists.FirstOrDefault(l => l.ID == uniqueID);
                if (list == null)
                {
                    throw new ArgumentException("List does not exist: " + uniqueID);
                }
                return list;
            }
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            SPList list = templateType == SPListTemplateType.DocumentLibrary
                ? new SPDocumentLibrary(web, title, title)
                : new SPList(web, title, "Lists/" + title);
            lists.Add(list);
            return list.ID;
        }

        internal void Remove(SPList list)
        {
            lists.Remove(list);
        }

        public IEnumerator<SPList> GetEnumerator() { return lists.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SPFieldCollection
    {
        /// <summary>
        /// Only Title and Name exist until a value is written; SharePoint lists also carry built-in
        /// fields such as ID, Created and Modified, which throw on reading here.
        /// </summary>
        private readonly List<string> fields = new List<string> { "Title", "Name" };

        public bool ContainsField(string fieldName)
        {
            return fields.Contains(fieldName);
        }

        /// <summary>
        /// type and bRequired are ignored here; SharePoint creates a field of that type and
        /// requiredness.
        /// </summary>
        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            if (!ContainsField(strDisplayName))
            {
                fields.Add(strDisplayName);
            }
            return strDisplayName;
        }
    }

    public class SPList
    {
        internal readonly List<SPListItem> ItemsList = new List<SPListItem>();
        private int lastId = 0;

        internal SPList(SPWeb web, string title, string url)
        {
            ID = Guid.NewGuid();
            ParentWeb = web;
            Title = title;
            Fields = new SPFieldCollection();
            Items = new SPListItemCollection(this);
            RootFolder = new SPFolder(this, url);
        }

        public Guid ID { get; private set; }
        public SPWeb ParentWeb { get; private set; }
        public string Title { get; set; }
        public bool Hidden { get; set; }
        public bool ForceCheckout { get; set; }
        public bool EnableVersioning { get; set; }
        public bool AllowDeletion { get; set; }
        public SPFieldCollection Fields { get; private set; }
        public SPListItemCollection Items { get; private set; }
        public SPFolder RootFolder { get; private set; }
        public string DefaultViewUrl { get { return RootFolder.ServerRelativeUrl + "/AllItems.aspx"; } }

        /// <summary>
        /// Always true here; SharePoint checks the mask against the current user's rights on the
        /// list.
        /// </summary>
        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            return true;
        }

        public void Delete()
        {
            if (!AllowDeletion)
            {
                throw new InvalidOperationException("The list '" + Title + "' cannot be deleted.");
            }
            ParentWeb.Lists.Remove(this);
        }

        public void Update()
        {
        }

        internal void Store(SPListItem item)
        {
            if (!ItemsList.Contains(item))
            {
                item.ID = ++lastId;
                ItemsList.Add(item);
            }
        }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, string title, string url) : base(web, title, url)
        {
        }
    }

    public class SPFolder
    {
        internal SPFolder(SPList list, string url)
        {
            Url = url;
            ServerRelativeUrl = list.ParentWeb.ServerRelativeUrl.TrimEnd('/') + "/" + url;
            Files = new SPFileCollection(list.ParentWeb, list);
        }

        public string Url { get; private set; }
        public string ServerRelativeUrl { get; private set; }
        public SPFileCollection Files { get; private set; }
    }

    public class SPListItemCollection : IEnumerable<SPListItem>
    {
        private readonly SPList list;

        internal SPListItemCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>
        /// A new item, stored in the list when it is updated.
        /// </summary>
        public SPListItem Add()
        {
            return new SPListItem(list, null);
        }

        public SPListItem GetItemById(int id)
        {
            SPListItem item = list.ItemsList.FirstOrDefault(i => i.ID == id);
            if (item == null)
            {
                throw new ArgumentException("Item does not exist: " + id);
            }
            return item;
        }

        public void DeleteItemById(int id)
        {
            GetItemById(id).Delete();
        }

        public IEnumerator<SPListItem> GetEnumerator() { return list.ItemsList.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SPListItem
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly SPList list;

        internal SPListItem(SPList list, SPFile file)
        {
            this.list = list;
            File = file;
        }

        public int ID { get; internal set; }
        public SPFile File { get; private set; }
        public string Name { get { return File != null ? File.Name : ID + "_.000"; } }
        public string Title { get { return this["Title"] as string; } }
        public string Url { get { return list.RootFolder.Url + "/" + Name; } }

        /// <summary>
        /// A field the list lacks throws on reading; writing one adds it to the list.
        /// </summary>
        public object this[string fieldName]
        {
            get
            {
                if (!list.Fields.ContainsField(fieldName))
                {
                    throw new ArgumentException("Value does not fall within the expected range: " + fieldName);
                }
                object value;
                values.TryGetValue(fieldName, out value);
                return value;
            }
            // Writing an unknown field adds it to the list here; SharePoint throws
            // ArgumentException for a field the list lacks.
            set
            {
                list.Fields.Add(fieldName, SPFieldType.Text, false);
                values[fieldName] = value;
            }
        }

        /// <summary>
        /// Stores the item; the file, if any, gets a new minor version modified now.
        /// </summary>
        public void Update()
        {
            if (File != null)
            {
                File.NewVersion(File.Content, false);
            }
            list.Store(this);
        }

        /// <summary>
        /// Stores the item without a new version.
        /// </summary>
        public void UpdateOverwriteVersion()
        {
            list.Store(this);
        }

        public void Delete()
        {
            list.ItemsList.Remove(this);
        }
    }

    public class SPFileVersionCollection
    {
        private readonly List<byte[]> versions = new List<byte[]>();

        internal void Add(byte[] content)
        {
            versions.Add(content);
        }

        public void DeleteAll()
        {
            versions.Clear();
        }
    }

    public class SPFile
    {
        public enum SPCheckOutStatus { None, ShortTerm, LongTerm }

        private readonly SPFileVersionCollection versions = new SPFileVersionCollection();

        internal SPFile(string name, byte[] content, SPUser author, DateTime timeLastModified)
        {
            Name = name;
            Content = content;
            Author = author;
            ModifiedBy = author;
            MajorVersion = 1;
            TimeLastModified = timeLastModified.ToUniversalTime();
        }

        internal byte[] Content { get; private set; }
        public string Name { get; private set; }
        public SPUser Author { get; private set; }
        public SPUser ModifiedBy { get; private set; }
        public SPUser CheckedOutBy { get; private set; }
        public int MajorVersion { get; private set; }
        public int MinorVersion { get; private set; }
        public SPFileLevel Level { get { return CheckedOutBy != null ? SPFileLevel.Checkout : MinorVersion == 0 ? SPFileLevel.Published : SPFileLevel.Draft; } }
        public string UIVersionLabel { get { return MajorVersion + "." + MinorVersion; } }
        /// <summary>
        /// In UTC.
        /// </summary>
        public DateTime TimeLastModified { get; private set; }
        public long Length { get { return Content.Length; } }
        public long TotalLength { get { return Content.Length; } }
        public SPCheckOutStatus CheckOutStatus { get { return CheckedOutBy != null ? SPCheckOutStatus.ShortTerm : SPCheckOutStatus.None; } }
        public SPFileVersionCollection Versions { get { return versions; } }

        public Stream OpenBinaryStream()
        {
            return new MemoryStream(Content, false);
        }

        public void CheckOut()
        {
            // The file is checked out to its last modifier here, not to the current user as in
            // SharePoint.
            CheckedOutBy = ModifiedBy;
        }

        public void UndoCheckOut()
        {
            CheckedOutBy = null;
        }

        /// <summary>
        /// comment is ignored here; SharePoint keeps it as the file's CheckInComment.
        /// </summary>
        public void CheckIn(string comment, SPCheckinType checkinType)
        {
            CheckedOutBy = null;
            NewVersion(Content, checkinType == SPCheckinType.MajorCheckIn);
        }

        internal void NewVersion(byte[] content, bool major)
        {
            versions.Add(Content);
            Content = content;
            if (major)
            {
                MajorVersion++;
                MinorVersion = 0;
            }
            else
            {
                MinorVersion++;
            }
            TimeLastModified = DateTime.UtcNow;
        }
    }

    public class SPFileCollection
    {
        private readonly SPWeb web;
        private readonly SPList list;

        internal SPFileCollection(SPWeb web, SPList list)
        {
            this.web = web;
            this.list = list;
        }

        public SPFile Add(string urlOfFile, byte[] file)
        {
            return Add(urlOfFile, file, null, null, DateTime.Now, DateTime.Now);
        }

        public SPFile Add(string urlOfFile, Stream file, bool overwrite)
        {
            MemoryStream content = new MemoryStream();
            file.CopyTo(content);
            SPList target = list ?? web.Lists.First(l => l is SPDocumentLibrary && urlOfFile.StartsWith(web.Site.MakeFullUrl(l.RootFolder.ServerRelativeUrl) + "/", StringComparison.OrdinalIgnoreCase));
            string name = urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1);
            SPListItem existing = target.ItemsList.FirstOrDefault(i => i.File != null && string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                if (!overwrite)
                {
                    throw new IOException("A file with the name " + name + " already exists.");
                }
                existing.File.NewVersion(content.ToArray(), true);
                return existing.File;
            }
            return target.RootFolder.Files.Add(name, content.ToArray());
        }

        /// <summary>
        /// Adds a file to the library; urlOfFile is its name or a URL ending in it.
        /// </summary>
        public SPFile Add(string urlOfFile, byte[] file, SPUser createdBy, SPUser modifiedBy, DateTime timeCreated, DateTime timeLastModified)
        {
            if (list == null)
            {
                return Add(urlOfFile, new MemoryStream(file), false);
            }
            string name = urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1);
            // modifiedBy and timeCreated are ignored here: ModifiedBy becomes the author, and a
            // null createdBy gives the site owner; SharePoint records both users and the creation
            // time.
            SPFile spFile = new SPFile(name, file, createdBy ?? web.Site.Owner, timeLastModified);
            SPListItem item = new SPListItem(list, spFile);
            item["Title"] = name.Contains(".") ? name.Substring(0, name.LastIndexOf('.')) : name;
            list.Store(item);
            return spFile;
        }
    }
}
