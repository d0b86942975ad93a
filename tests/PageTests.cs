/*
 * Drives the pages' non-public handlers and helpers directly against a TestFarm and the s3rver
 * bucket it creates, then checks the results in the web's property bag, the tracking list, the
 * document library and the object store. Each test builds a page, places controls (and, for
 * retrieval, the HTTP request) into its private fields by reflection, and invokes a handler
 * through TestFarm.Call, which surfaces the handler's own exception type. The tests share
 * process-wide state, namely SPContext.Current, which each new TestFarm points at its web, and the
 * AS3_SERVICE_URL variable, and TestProduct turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.UI.WebControls;
using BririMex.BrilaTo;
using Microsoft.SharePoint;
using Xunit;

namespace BririMex.Tests
{
    /// <summary>
    /// The pages' own work, behind their licence checks, on the stand-in farm.
    /// </summary>
    public class PageTests
    {
        [Fact]
        public void SettingsAreSavedTheBucketCreatedAndReadBack()
        {
            BrilaToSettings page = new BrilaToSettings();
            TestFarm farm = new TestFarm();
            // Eight random hex characters keep the name unique per run. The space inside the name
            // and the padding added in the tbBucket box let the test check how the page normalizes
            // the name before saving it.
            string bucket = "Settings " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // No markup is parsed here, so each control the page reads is assigned into its
            // non-public field by hand.
            TestFarm.Set(page, "tbAccessKey", new TextBox { Text = S3Tests.Key });
            TestFarm.Set(page, "tbSecretKey", new TextBox { Text = S3Tests.Secret });
            TestFarm.Set(page, "tbBucket", new TextBox { Text = " " + bucket + " " });
            TestFarm.Set(page, "tbExtensions", new TextBox { Text = "*.pdf" });
            TestFarm.Set(page, "tbRetireDays", new TextBox { Text = "5" });
            TestFarm.Set(page, "tbArchiveDays", new TextBox { Text = "7" });
            TestFarm.Set(page, "cbArchiveNewVersions", new CheckBox { Checked = true });
            TestFarm.Set(page, "cbArchiveAndDelete", new CheckBox());
            TestFarm.Set(page, "cbRemoveOldArhived", new CheckBox());
            TestFarm.Set(page, "lblSettingStatus", new Label());
            // Set returns the control so that its items can be filled. Selecting index 1 picks
            // "EU", which must come back as the saved storage location.
            DropDownList location = TestFarm.Set(page, "dplLocation", new DropDownList());
            location.Items.Add("US");
            location.Items.Add("EU");
            location.SelectedIndex = 1;
            // ASP.NET throws if Page.IsValid is read before validation, so Validate runs before
            // the click in case the handler consults it.
            page.Validate();

            TestFarm.Call(page, "btnSubmit_Click", page, EventArgs.Empty);

            // For example, "Settings 1a2b3c4d" becomes "settings_1a2b3c4d". The surrounding spaces
            // from the box must also have been trimmed, or the equality below fails.
            string saved = bucket.ToLower().Replace(' ', '_');
            Assert.Equal(saved, farm.Web.Properties[GTAS3Constants.stAWSBucketPropName]);
            Assert.Equal("EU", farm.Web.Properties[GTAS3Constants.stAWSStorageLocation]);
            // The status label is a private field, so it is read back by reflection. The expected
            // text is the success message formatted with the web's title.
            Assert.Equal(string.Format(GTAS3Constants.SettingsSavedSuccessfully, farm.Web.Title), ((Label)page.GetType().GetField("lblSettingStatus", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page)).Text);
            // GetAWSSettings reads the saved values the way the archiver sees them. The expected
            // archive days are 7, from tbArchiveDays, not the 5 in tbRetireDays.
            AWSSettings aws = farm.Aws();
            Assert.Equal(saved, aws.awsBucket);
            Assert.True(aws.bArchiveNewVersions);
            Assert.Equal(7, aws.iArchiveOldDays);
            // Archiving a one-byte object into the saved name proves the bucket was really created
            // and not just recorded.
            Assert.True(BrilaToUtils.ArchiveDocument("k", new MemoryStream(new byte[] { 9 }), "application/msword", 1, S3Tests.Key, S3Tests.Secret, saved, false, string.Empty));

            // With per-site settings off, GetAWSSettings reports the bucket held in the job
            // settings instead of the web's property.
            farm.Settings.AS3EnablePerSiteSettings = false;
            farm.Settings.AWSBucket = "application-bucket";
            Assert.Equal("application-bucket", farm.Aws().awsBucket);

            // This second site collection was never added to SiteCollectionsEnabled and has no
            // properties of its own, so GetAWSSettings returns false for it.
            SPWeb other = farm.App.Sites.Add("/sites/other", "owner", "owner@example.com").RootWeb;
            AWSSettings none;
            Assert.False(BrilaToUtils.GetAWSSettings(other, out none));
        }

        [Fact]
        public void TheArchivePageStoresTheCurrentVersionWithItsTags()
        {
            GTAS3ArchiveDocument page = new GTAS3ArchiveDocument();
            TestFarm farm = new TestFarm();
            // A document zero days old, whose text "the plan" is the content the bucket must end
            // up holding.
            SPListItem item = farm.AddDocument("plan.docx", "the plan", 0);
            TestFarm.Set(page, "tbTags", new TextBox { Text = "Finance" });

            // The ids are passed as strings. The SPFile is fetched through the item's URL.
            TestFarm.Call(page, "ArchiveVersion", farm.Library, item, farm.Web.GetFile(item.Url), farm.Tracking, farm.Library.ID.ToString(), item.ID.ToString());

            // TestFarm.Item also matches on the document-name field, which is how the tracking
            // entry is found. Its object-id field is the key that is read back from the bucket.
            SPListItem entry = TestFarm.Item(farm.Tracking, "plan.docx");
            Assert.Equal("Finance", entry[GTAS3Constants.stDsTags]);
            Assert.Equal("1.0", entry[GTAS3Constants.stDsVersionNo]);
            Assert.Equal("the plan", Encoding.UTF8.GetString(S3Tests.Read(farm.Bucket, (string)entry[GTAS3Constants.stDsAWsObjectID])));
        }

        [Fact]
        public void RetrieveAndDeletePutsTheArchiveIntoTheChosenLibrary()
        {
            GTAS3RetrieveDocument page = new GTAS3RetrieveDocument();
            TestFarm farm = new TestFarm();
            byte[] document = Encoding.UTF8.GetBytes("back in the library");
            // The object is put straight into the bucket, and a tracking entry pointing at its key
            // is made by hand, so the page retrieves an archive it did not create.
            Assert.True(BrilaToUtils.ArchiveDocument("to-restore", new MemoryStream(document), "application/msword", document.Length, S3Tests.Key, S3Tests.Secret, farm.Bucket, false, string.Empty));
            SPListItem entry = farm.Tracking.Items.Add();
            entry["Title"] = "restore";
            entry[GTAS3Constants.stDsAWsObjectID] = "to-restore";
            entry.Update();
            // The list item's value is the library's ID, which is how the page identifies the
            // target library.
            DropDownList libraries = TestFarm.Set(page, "lstTargetLibrary", new DropDownList());
            libraries.Items.Add(new ListItem(farm.Library.Title, farm.Library.ID.ToString()));
            TestFarm.Set(page, "tbTgtDocName", new TextBox { Text = "restored.docx" });
            TestFarm.Set(page, "rbRetDel", new RadioButton { Checked = true });
            // The request the click comes in, as ASP.NET hands it to the page (Mono keeps it in _request).
            System.Web.HttpRequest request = new System.Web.HttpRequest("GTAS3RetrieveDocument.aspx", farm.Web.Url + "/_layouts/BrilaTo/GTAS3RetrieveDocument.aspx", "ListId=" + farm.Tracking.ID + "&ItemId=" + entry.ID);
            // The query string's ListId and ItemId name the tracking list and the entry made
            // above.
            typeof(System.Web.UI.Page).GetField("_request", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(page, request);

            // Encryption is on but its certificate is missing: nothing is saved and nothing deleted.
            farm.Settings.EncryptionEnabled = true;
            farm.Settings.CertThumbprint = "0000000000000000000000000000000000000000";
            // Call unwraps the reflection exception, so the handler's own
            // InvalidOperationException is the one asserted. The three checks after it show that
            // the library, the bucket and the tracking list are unchanged.
            Assert.Throws<InvalidOperationException>(() => TestFarm.Call(page, "btnRetreive_Click", page, EventArgs.Empty));
            Assert.Throws<FileNotFoundException>(() => farm.Web.GetFile("Shared Documents/restored.docx"));
            Assert.Equal(document, S3Tests.Read(farm.Bucket, "to-restore"));
            Assert.Single(farm.Tracking.Items);

            farm.Settings.EncryptionEnabled = false;
            // With encryption off, the same click writes the file under the name from
            // tbTgtDocName, deletes the object (Read then throws) and removes the tracking entry.
            TestFarm.Call(page, "btnRetreive_Click", page, EventArgs.Empty);
            // The document is 19 bytes, so ReadBytes(1000) returns all of it.
            Assert.Equal(document, new BinaryReader(farm.Web.GetFile("Shared Documents/restored.docx").OpenBinaryStream()).ReadBytes(1000));
            Assert.Throws<WebException>(() => S3Tests.Read(farm.Bucket, "to-restore"));
            Assert.Empty(farm.Tracking.Items);
        }

        [Fact]
        public void TheDeletePageRemovesTheArchive()
        {
            GTAS3DeleteArchive page = new GTAS3DeleteArchive();
            TestFarm farm = new TestFarm();
            Assert.True(BrilaToUtils.ArchiveDocument("to-delete", new MemoryStream(new byte[] { 1 }), "application/msword", 1, S3Tests.Key, S3Tests.Secret, farm.Bucket, false, string.Empty));
            // Call returns object, so the cast exposes DeleteArchiveDocument's success flag.
            Assert.True((bool)TestFarm.Call(page, "DeleteArchiveDocument", "to-delete"));
            Assert.Throws<WebException>(() => S3Tests.Read(farm.Bucket, "to-delete"));

            // A service that redirects the bucket to another endpoint: the delete goes there.
            Assert.True(BrilaToUtils.ArchiveDocument("moved", new MemoryStream(new byte[] { 2 }), "application/msword", 1, S3Tests.Key, S3Tests.Secret, farm.Bucket, false, string.Empty));
            // The real service URL is kept so that the finally block can restore it, because other
            // tests and the farm read this variable.
            string service = Environment.GetEnvironmentVariable("AS3_SERVICE_URL");
            HttpListener redirector = new HttpListener();
            // Random.Next excludes its upper bound, so the port falls between 20000 and 59999.
            string redirectorUrl = "http://127.0.0.1:" + new Random().Next(20000, 60000) + "/";
            redirector.Prefixes.Add(redirectorUrl);
            redirector.Start();
            // The background loop answers every request with a 307 pointing at the real service's
            // path-style bucket URL. GetContext blocks until a request arrives, and after Close,
            // IsListening is false.
            System.Threading.Tasks.Task.Run(() =>
            {
                while (redirector.IsListening)
                {
                    HttpListenerContext context = redirector.GetContext();
                    context.Response.StatusCode = (int)HttpStatusCode.TemporaryRedirect;
                    context.Response.RedirectLocation = service + "/" + farm.Bucket + "/";
                    context.Response.Close();
                }
            });
            // With the variable pointing at the redirector, the delete's first request lands there
            // and has to follow the redirect to reach the object.
            Environment.SetEnvironmentVariable("AS3_SERVICE_URL", redirectorUrl);
            try
            {
                TestFarm.Call(page, "DeleteArchiveDocument", "moved");
            }
            finally
            {
                // Runs even if the delete throws, so later tests talk to the real service again.
                Environment.SetEnvironmentVariable("AS3_SERVICE_URL", service);
                redirector.Close();
            }
            // The object is gone only if the delete reached the endpoint the redirect named.
            Assert.Throws<WebException>(() => S3Tests.Read(farm.Bucket, "moved"));
        }

        [Fact]
        public void WithEncryptionTheArchiveIsSealedAndRetrieveOpensIt()
        {
            GTAS3RetrieveDocument page = new GTAS3RetrieveDocument();
            TestFarm farm = new TestFarm();
            // A self-signed certificate with its key in LocalMachine/My. Mono's store finds a
            // certificate's private key in the machine key container named after its hash.
            RSA key = new RSACryptoServiceProvider(2048);
            Mono.Security.X509.X509CertificateBuilder builder = new Mono.Security.X509.X509CertificateBuilder(3);
            builder.SerialNumber = Guid.NewGuid().ToByteArray();
            builder.IssuerName = builder.SubjectName = "CN=BrilaTo Tests";
            builder.NotBefore = DateTime.UtcNow.AddDays(-1);
            builder.NotAfter = DateTime.UtcNow.AddDays(1);
            builder.SubjectPublicKey = key;
            builder.Hash = "SHA256";
            byte[] raw = builder.Sign(key);
            // The hex of the certificate hash with its dashes removed, so bytes 0A-1B give "0A1B".
            string container = BitConverter.ToString(new Mono.Security.X509.X509Certificate(raw).Hash).Replace("-", "");
            // ToXmlString(true) includes the private parameters, so the full key is saved to the
            // machine key store under that container.
            new Mono.Security.Cryptography.KeyPairPersistence(new CspParameters { KeyContainerName = container, Flags = CspProviderFlags.UseMachineKeyStore }, key.ToXmlString(true)).Save();
            // Built from raw bytes alone, this object holds no private key. The key is found
            // through the container once the store returns the certificate.
            X509Certificate2 certificate = new X509Certificate2(raw);
            // The store is opened ReadWrite because Add needs write access.
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
            farm.Settings.EncryptionEnabled = true;
            // The archive and retrieve steps find the certificate by this thumbprint.
            farm.Settings.CertThumbprint = certificate.Thumbprint;
            TestFarm.Set(page, "rbRetDel", new RadioButton());
            byte[] document = Encoding.UTF8.GetBytes("a confidential document");

            // Archiving with encryption on and the same thumbprint.
            Assert.True(BrilaToUtils.ArchiveDocument("sealed", new MemoryStream(document), "application/msword", document.Length, S3Tests.Key, S3Tests.Secret, farm.Bucket, true, certificate.Thumbprint));
            byte[] stored = S3Tests.Read(farm.Bucket, "sealed");
            // The plaintext word is absent from the stored bytes, so what was stored is not the
            // raw document.
            Assert.DoesNotContain("confidential", Encoding.UTF8.GetString(stored));

            MemoryStream retrieved = new MemoryStream();
            // The decrypted content is written into the given stream, which must equal the
            // original bytes.
            TestFarm.Call(page, "RetrieveArchivedDocument", "sealed", retrieved);
            Assert.Equal(document, retrieved.ToArray());
        }
    }
}
