/*
 * Tests BrilaTo's licence checks and the timer job's archive, retire and deactivate steps against
 * a TestFarm that each test builds fresh, with a web application, a document library, a tracking
 * list and an S3 bucket. The archive and retire steps are run one at a time through TestFarm.Call
 * by method name, with the farm's web and farm.Aws(). Their effects are read back from the
 * tracking list, the library items and the bucket through S3Tests.Read. No test here sets a
 * licence.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using BririMex.BrilaTo;
using BririMex.FrameWork;
using Microsoft.SharePoint;
using Xunit;

namespace BririMex.Tests
{
    public class BrilaToJobTests
    {
        [Fact]
        public void WithoutALicenceTheChecksRefuseWithTheirReasons()
        {
            TestFarm farm = new TestFarm();
            string msg;
            Assert.False(BrilaToUtils.IsLicensed(farm.App, out msg));
            // With no licence stored for the web application, IsLicensed gives false, and the
            // message is the invalid-licence text filled with exactly this reason.
            Assert.Equal(string.Format(GTAS3Constants.stInvalidLicense, "License is not set for this web application, Please ask the Administrator to set the license."), msg);
            Assert.Null(BrilaToUtils.GetLicense(farm.App));
            // The expected product name is the empty string, so setting ProductID to it below is
            // what gets past the product check.
            Assert.Equal(string.Empty, GTAS3Constants.Product.ApplicationName);

            License lic = new License();
            lic.Product.ProductID = "Another Product";
            // Each later step clears the refusal reported just before it, so the assertions also
            // pin down which check reports first: product, then dates, then the OS serial.
            Assert.False(BrilaToUtils.CheckLicnese(lic, farm.App.Id.ToString(), out msg));
            Assert.Contains("License is not for this application", msg);

            lic.Product.ProductID = GTAS3Constants.Product.ApplicationName;
            // Both dates lie in the past (started 20 days ago, ended 10 days ago), so the expiry
            // wording is expected.
            lic.Limits.StartDate = DateTime.Now.AddDays(-20);
            lic.Limits.EndDate = DateTime.Now.AddDays(-10);
            Assert.False(BrilaToUtils.CheckLicnese(lic, farm.App.Id.ToString(), out msg));
            Assert.Contains("and expires on:", msg);

            lic.Limits.EndDate = DateTime.Now.AddDays(10);
            // A fresh GUID as the OS serial number matches nothing, so with product and dates now
            // acceptable the refusal names the web application; the last assertion checks that the
            // format slot in that message was filled.
            lic.User.OSSerialNumber = Guid.NewGuid().ToString();
            Assert.False(BrilaToUtils.CheckLicnese(lic, farm.App.Id.ToString(), out msg));
            Assert.Contains("License is not for this web application", msg);
            Assert.DoesNotContain("{0}", msg);
        }

        [Fact]
        public void TheTimerJobArchivesNothingWithoutALicence()
        {
            TestFarm farm = new TestFarm();
            SPListItem item = farm.AddDocument("report.docx", "report", 0);
            // Execute is given an arbitrary Guid; without a licence it neither tracks the document
            // nor adds the archived-on field to the library.
            new BrilaToJob(farm.App).Execute(Guid.NewGuid());
            Assert.Empty(farm.Tracking.Items);
            Assert.False(farm.Library.Fields.ContainsField(GTAS3Constants.stDsArchivedOn));
        }

        [Fact]
        public void ArchivingStoresListedNewAndOldDocumentsPastOneWithoutExtension()
        {
            TestFarm farm = new TestFarm();
            BrilaToJob job = new BrilaToJob(farm.App);
            // Five documents cover the cases: a listed type, old.docx with 100 as its third
            // argument, a name without extension, an unlisted type, and a listed type added after
            // the name without extension.
            SPListItem report = farm.AddDocument("report.docx", "report v1", 0);
            farm.AddDocument("old.docx", "old", 100);
            farm.AddDocument("notes", "no extension", 0);
            farm.AddDocument("image.png", "not listed", 0);
            farm.AddDocument("later.txt", "after the one without extension", 0);

            TestFarm.Call(job, "PerformArchiving", farm.Web, farm.Aws());

            // Names are sorted before comparing, so tracking order doesn't matter here; notes and
            // image.png are absent, while later.txt shows that the document without extension did
            // not end the run.
            Assert.Equal(new[] { "later.txt", "old.docx", "report.docx" }, farm.Tracking.Items.Select(i => BrilaToUtils.GetProperty(i, GTAS3Constants.stDsDocumentName)).OrderBy(n => n));
            SPListItem entry = TestFarm.Item(farm.Tracking, "report.docx");
            // The tracking entry keeps the S3 key, and the object stored under that key holds the
            // file's content.
            Assert.Equal("report v1", Encoding.UTF8.GetString(S3Tests.Read(farm.Bucket, (string)entry[GTAS3Constants.stDsAWsObjectID])));
            Assert.NotNull(report[GTAS3Constants.stDsArchivedOn]);
            // old.docx is tracked but no longer in the library, while the skipped documents never
            // get an archived-on date.
            Assert.Null(TestFarm.Item(farm.Library, "old.docx"));
            Assert.Null(TestFarm.Item(farm.Library, "notes")[GTAS3Constants.stDsArchivedOn]);
            Assert.Null(TestFarm.Item(farm.Library, "image.png")[GTAS3Constants.stDsArchivedOn]);

            // Marking report.docx as archived an hour ago and then overwriting it with new content
            // makes it a candidate again on the second run.
            report[GTAS3Constants.stDsArchivedOn] = DateTime.Now.AddHours(-1);
            report.UpdateOverwriteVersion();
            farm.Library.RootFolder.Files.Add(farm.Web.Url + "/Shared Documents/report.docx", new System.IO.MemoryStream(Encoding.UTF8.GetBytes("report v2")), true);
            TestFarm.Call(job, "PerformArchiving", farm.Web, farm.Aws());

            SPListItem[] reports = farm.Tracking.Items.Where(i => BrilaToUtils.GetProperty(i, GTAS3Constants.stDsDocumentName) == "report.docx").ToArray();
            // reports[1] is taken to be the newer entry, so this relies on tracking items coming
            // back in the order they were added; four entries in all means no other document was
            // archived twice.
            Assert.Equal(2, reports.Length);
            Assert.Equal("report v2", Encoding.UTF8.GetString(S3Tests.Read(farm.Bucket, (string)reports[1][GTAS3Constants.stDsAWsObjectID])));
            Assert.Equal(4, farm.Tracking.Items.Count());
        }

        [Fact]
        public void RetiringDeletesOldArchivesFromS3AndTheList()
        {
            TestFarm farm = new TestFarm();
            BrilaToJob job = new BrilaToJob(farm.App);
            farm.AddDocument("a.docx", "a", 0);
            farm.AddDocument("b.docx", "b", 0);
            TestFarm.Call(job, "PerformArchiving", farm.Web, farm.Aws());
            SPListItem old = TestFarm.Item(farm.Tracking, "a.docx");
            string oldKey = (string)old[GTAS3Constants.stDsAWsObjectID];
            // Backdating a.docx's archive date by 61 days makes it old enough to retire, while
            // b.docx, archived just now, is kept.
            old[GTAS3Constants.stDsArchivedOn] = DateTime.Now.AddDays(-61);
            old.Update();

            TestFarm.Call(job, "PerformRetiring", farm.Web, farm.Aws());

            Assert.Null(TestFarm.Item(farm.Tracking, "a.docx"));
            // Reading the removed key fails with a WebException whose response status is 404.
            WebException missing = Assert.Throws<WebException>(() => S3Tests.Read(farm.Bucket, oldKey));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
            SPListItem kept = TestFarm.Item(farm.Tracking, "b.docx");
            Assert.Equal("b", Encoding.UTF8.GetString(S3Tests.Read(farm.Bucket, (string)kept[GTAS3Constants.stDsAWsObjectID])));
        }

        [Fact]
        public void DeactivationRemovesTheTrackingListAndTheDiagnosticsManagerIsFound()
        {
            TestFarm farm = new TestFarm();
            ArchiverFeatureReceiver receiver = new ArchiverFeatureReceiver();
            SPFeatureReceiverProperties properties = new SPFeatureReceiverProperties { Feature = farm.Web.Features[GTAS3Constants.GTArchiverFeatureID] };
            // Deactivating removes the tracking list; the second call checks that deactivating
            // again, with the list already gone, does not throw.
            receiver.FeatureDeactivating(properties);
            Assert.DoesNotContain(farm.Web.Lists, l => l.Title == GTAS3Constants.stListName);
            receiver.FeatureDeactivating(properties);

            // After Update on a new manager, GetLocal on the local farm returns one whose
            // categories are these four, in this order.
            new BrilaToDiagnosticsManager().Update();
            BrilaToDiagnosticsManager manager = BrilaToDiagnosticsManager.GetLocal(Microsoft.SharePoint.Administration.SPFarm.Local);
            Assert.Equal(new[] { "Verbose", "Info", "Warning", "BrilaTo" }, manager.Categories);
        }
    }
}
