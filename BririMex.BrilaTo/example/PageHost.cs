using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace BririMex.BrilaTo.Example
{
    /// <summary>
    /// The host's part, in the ASP.NET application domain that serves the layouts pages from the
    /// "site" folder: a small farm in the SharePoint stand-in, the pages, and the timer job.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        private SPWebApplication application;

        /// <summary>
        /// Starts ASP.NET on the "site" folder beside this program, with this program's assemblies
        /// in its bin folder, and returns the host living there.
        /// </summary>
        public static PageHost Create()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            string site = Path.Combine(here, "site");
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (string file in Directory.GetFiles(here).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
            {
                File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)), true);
            }
            return (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", site);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Builds the farm: a web application at the address, one site collection whose web has a
        /// document library with a few documents, the tracking list with one earlier archive, the
        /// archiver feature and per-site S3 settings; the job settings enable the site collection
        /// and hold no licence. Returns the pages' addresses.
        /// </summary>
        public string[] BuildFarm(string url)
        {
            application = new SPWebApplication(url);
            SPSite site = application.Sites.Add("/", "administrator", "administrator@example.com");
            SPWeb web = site.RootWeb;
            web.Title = "Team Site";
            SPDocumentLibrary library = (SPDocumentLibrary)web.Lists[web.Lists.Add("Shared Documents", "Documents of the team", SPListTemplateType.DocumentLibrary)];
            library.RootFolder.Files.Add("Budget.xlsx", new byte[] { 1, 2, 3 });
            library.RootFolder.Files.Add("Minutes.docx", new byte[] { 4, 5, 6 });
            SPList tracking = web.Lists[web.Lists.Add(GTAS3Constants.stListName, GTAS3Constants.stListDescr, SPListTemplateType.GenericList)];
            web.Features.Add(GTAS3Constants.GTArchiverFeatureID);
            web.Properties[GTAS3Constants.stAWSKeyPropName] = "S3RVER";
            web.Properties[GTAS3Constants.stAWSSecretPropName] = "S3RVER";
            web.Properties[GTAS3Constants.stAWSBucketPropName] = "team-site";

            BrilaToJobSettings settings = new BrilaToJobSettings(GTAS3Constants.JobSettingsId, application, Guid.NewGuid());
            settings.SiteCollectionsEnabled.Add(site.ID);
            settings.Update();

            SPListItem minutes = library.Items.First(i => i.Name == "Minutes.docx");
            BrilaToUtils.AddEntryToArchiveList(web, new GTAS3ArcDocInfo(library, minutes, minutes.File, "Meetings"), minutes);
            SPListItem archive = tracking.Items.First();
            SPContext.Current = SPContext.GetContext(web);

            string layouts = url + "/_layouts/BrilaTo/";
            return new[]
            {
                layouts + "BrilaToSettings.aspx",
                layouts + "GTAS3ArchiveDocument.aspx?ListId=" + library.ID + "&ItemId=" + minutes.ID,
                layouts + "GTAS3RetrieveDocument.aspx?ListId=" + tracking.ID + "&ItemId=" + archive.ID,
                layouts + "GTAS3DeleteArchive.aspx?ListId=" + tracking.ID + "&ItemId=" + archive.ID
            };
        }

        /// <summary>
        /// Runs the archiver job once, as the timer service would, and tells what it archived.
        /// </summary>
        public string RunTimerJob()
        {
            SPList tracking = application.Sites.First().RootWeb.Lists[GTAS3Constants.stListName];
            int before = tracking.Items.Count();
            new BrilaToJob(application).Execute(Guid.NewGuid());
            return string.Format("The timer job ran and archived {0} document(s); its log is {1}", tracking.Items.Count() - before, TraceProvider.LogFile);
        }

        /// <summary>
        /// Renders a page, such as "_layouts/BrilaTo/BrilaToSettings.aspx", for a query string.
        /// </summary>
        public string Render(string page, string query)
        {
            StringWriter output = new StringWriter();
            PageRequest request = new PageRequest(page, query, output);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne();
            return output.ToString();
        }

        /// <summary>
        /// A request for a page in a subfolder: Mono's SimpleWorkerRequest takes all after the
        /// first folder as path info, so the paths are given here whole.
        /// </summary>
        private class PageRequest : SimpleWorkerRequest
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            private readonly string page;

            public PageRequest(string page, string query, TextWriter output) : base(page, query, output)
            {
                this.page = page;
            }

            public override string GetUriPath()
            {
                return "/" + page;
            }

            public override string GetFilePath()
            {
                return "/" + page;
            }

            public override string GetPathInfo()
            {
                return string.Empty;
            }

            public override string GetFilePathTranslated()
            {
                return Path.Combine(HttpRuntime.AppDomainAppPath, page);
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                Done.Set();
            }
        }
    }
}
