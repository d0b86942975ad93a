/*
 * Tests product registration, licence checks, licence files, the online requests, the activation
 * dialogs and SecureMessage for TestProduct. The constructor registers TestProduct, and xUnit
 * builds a new class instance for each test, so every test starts with it registered.
 * LicenseManager.Instance is one shared object whose ProductLicense the tests read and change;
 * none of them installs a licence, so it is still a request after the refused activation. The
 * dialog tests build WinForms dialogs and find their controls by name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BririMex.FrameWork;
using BririMex.FrameWork.Cryptography;
using BririMex.FrameWork.ExceptionManagement;
using BririMex.FrameWork.UIControls;
using Microsoft.Win32;
using Xunit;

namespace BririMex.Tests
{
    public class LicensingTests
    {
        public LicensingTests()
        {
            TestProduct.Register();
        }

        [Fact]
        public void InitializeRegistersTheProductUnderLocalMachineForAModule()
        {
            // Initialize takes the application string and sets what GetProductID,
            // GetProductVersion and LicensingType report afterwards.
            HelperMethods.Initialize(TestProduct.ApplicationString());
            Assert.Equal(TestProduct.Name, HelperMethods.GetProductID());
            Assert.Equal(TestProduct.Version, HelperMethods.GetProductVersion());
            Assert.Equal(LicensingType.PerServer, HelperMethods.LicensingType());

            // RegSave writes under LocalMachine Software\name\version\section, as the direct
            // registry read below confirms; RegRead gives the supplied default for a value that is
            // missing.
            HelperMethods.RegSave("Settings", "Colour", "blue");
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + TestProduct.Name + @"\" + TestProduct.Version + @"\Settings"))
            {
                Assert.Equal("blue", key.GetValue("Colour"));
            }
            Assert.Equal("blue", HelperMethods.RegRead("Settings", "Colour", "none"));
            Assert.Equal("none", HelperMethods.RegRead("Settings", "Missing", "none"));
        }

        [Fact]
        public void WithoutALicenceTheChecksRefuse()
        {
            // Without a licence, IsValidModule throws a GTException carrying the expired-trial
            // text, and each of the four LicenseManager checks gives false.
            GTException ex = Assert.Throws<GTException>(() => HelperMethods.IsValidModule(TestProduct.ApplicationString()));
            Assert.Equal(Constants.TrialLicenseExpired, ex.Message);
            Assert.False(LicenseManager.Instance.IsValidLicense());
            Assert.False(LicenseManager.Instance.IsLicensed());
            Assert.False(LicenseManager.Instance.IsTrial());
            Assert.False(LicenseManager.Instance.IsFeatureLicensed("Archive"));
        }

        [Fact]
        public void ASavedRequestLoadsBackAsRefusedAndOtherFilesAreInvalid()
        {
            string path = Path.GetTempFileName();
            // The saved request is encrypted, so the product name is not in the file;
            // SecureMessage.FileDeserialize decrypts it, and License.Deserialize reads the licence
            // from its Data.
            LicenseManager.Instance.SaveLicnese(path);
            Assert.DoesNotContain(TestProduct.Name, File.ReadAllText(path));
            License request = License.Deserialize(SecureMessage.FileDeserialize(path).Data);
            Assert.Equal(LicenseType.Request, request.Type);
            Assert.Equal(TestProduct.Name, request.Product.ProductID);
            // The request carries this machine's OS serial number as HelperMethods.GetOSSerial
            // reports it.
            Assert.Equal(HelperMethods.GetOSSerial(), request.User.OSSerialNumber);

            // Loading a request file back doesn't make it a licence: LoadLicense returns the
            // request's own validation errors, which mention that it is a request.
            Assert.Equal(request.ValidationErrors, LicenseManager.Instance.LoadLicense(path));
            Assert.Contains("request", request.ValidationErrors);

            File.WriteAllText(path, "<Something/>");
            // Readable XML that is not a licence file and a path that doesn't exist both give the
            // invalid-licence-file message.
            Assert.Equal(Constants.ErrorInvalidLicenseFile, LicenseManager.Instance.LoadLicense(path));
            Assert.Equal(Constants.ErrorInvalidLicenseFile, LicenseManager.Instance.LoadLicense(path + ".missing"));
            File.Delete(path);
        }

        [Fact]
        public void TheLicenceServerRefusesTrialAndActivation()
        {
            // The ID is read first so the test can check that neither refused request changes it.
            string id = LicenseManager.Instance.ProductLicense.ID;
            LicenseManager.Instance.ProductLicense.User_Email = "user@example.com";
            // The refusal text names the request kind, quotes the product name with its version,
            // and quotes the licence ID.
            string trial = LicenseManager.Instance.RequestTrial();
            Assert.Contains("refused the TrialRequest for \"" + TestProduct.Name + " " + TestProduct.Version + "\"", trial);
            Assert.Contains("\"" + id + "\"", trial);

            // Activation with a key and a null second argument is refused too, with the key quoted
            // in the message.
            string activation = LicenseManager.Instance.ActivateOnline("KEY-1234", null);
            Assert.Contains("refused the ActivationRequest for \"" + TestProduct.Name, activation);
            Assert.Contains("\"KEY-1234\"", activation);

            Assert.Equal(LicenseType.Request, LicenseManager.Instance.ProductLicense.Type);
            Assert.Equal(id, LicenseManager.Instance.ProductLicense.ID);
            Assert.False(LicenseManager.Instance.IsLicensed());
        }

        [Fact]
        public void ActivateDialogShowsProductLoginSerialAndLicenceMessage()
        {
            using (ActivateDialog dlg = new ActivateDialog())
            {
                dlg.Show();
                // DoEvents lets the shown dialog process its pending window messages before its
                // labels are read.
                Application.DoEvents();
                Assert.Equal(string.Format(Constants.ProductID, TestProduct.Name, TestProduct.Version), dlg.Controls["lblProduct"].Text);
                Assert.Equal(string.Format(Constants.LoginID, HelperMethods.GetLoginID()), dlg.Controls["lblLogin"].Text);
                // The OS serial shown is the trimmed /etc/machine-id, the same value the
                // System.Management stub gives as SerialNumber.
                Assert.Equal(string.Format(Constants.OSSerial, File.ReadAllText("/etc/machine-id").Trim()), dlg.Controls["lbOSSerial"].Text);
                Assert.Equal(Constants.InvalidLicenseInfo, dlg.Controls["lblMessage"].Text);
                Assert.NotNull(dlg.Icon);
                dlg.Close();
            }
        }

        [Fact]
        public void ConfirmDialogShowsProxyFieldsAndReturnsItsChoice()
        {
            using (ActivateConfirmDialog dlg = new ActivateConfirmDialog())
            {
                dlg.Show();
                // The proxy address, port, login, password and domain fields, with their labels,
                // stay hidden until cbUseProxy is checked and hide again when it is cleared.
                Assert.False(dlg.tbProxy.Visible);
                dlg.cbUseProxy.Checked = true;
                Assert.True(dlg.tbProxy.Visible && dlg.tbPort.Visible && dlg.tbLgnId.Visible && dlg.tbPassword.Visible && dlg.tbDomain.Visible && dlg.Controls["lblDomain"].Visible);
                dlg.cbUseProxy.Checked = false;
                Assert.False(dlg.tbDomain.Visible || dlg.Controls["lblPort"].Visible);
                ((Button)dlg.Controls["btnActivate"]).PerformClick();
                // Clicking Activate sets DialogResult to OK; a second, fresh dialog checks that
                // Cancel sets it to Cancel.
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
            using (ActivateConfirmDialog dlg = new ActivateConfirmDialog())
            {
                dlg.Show();
                ((Button)dlg.Controls["btnCancel"]).PerformClick();
                Assert.Equal(DialogResult.Cancel, dlg.DialogResult);
            }
        }

        [Fact]
        public void ValidityFollowsTypeAndDates()
        {
            // A new request licence is not valid on its own.
            License lic = License.CreateRequestLicense();
            Assert.False(lic.IsValid());

            // A trial that ended yesterday fails as expired, and its remaining days come to zero
            // or fewer.
            lic.Type = LicenseType.Trial;
            lic.Limits.StartDate = DateTime.Today.AddDays(-30);
            lic.Limits.EndDate = DateTime.Today.AddDays(-1);
            Assert.False(lic.IsValid());
            Assert.Contains("expired", lic.ValidationErrors);
            Assert.True(lic.RemainingDays() <= 0);

            // A limited licence whose start date is tomorrow fails because it has not started yet.
            lic.Type = LicenseType.Limited;
            lic.Limits.StartDate = DateTime.Today.AddDays(1);
            lic.Limits.EndDate = DateTime.Today.AddDays(30);
            Assert.False(lic.IsValid());
            Assert.Contains("starts", lic.ValidationErrors);

            // With the type set to MaxType the licence is not valid and enables no feature.
            lic.Type = LicenseType.MaxType;
            Assert.False(lic.IsValid());
            Assert.False(lic.IsFeatureEnabled("Archive"));
        }

        [Fact]
        public void AWrongOrMissingSecureMessageIsNotRead()
        {
            SecureMessage sm = new SecureMessage();
            sm.Data = "secret text";
            // Serialize hides Data in its output, and Deserialize gives it back.
            string xml = SecureMessage.Serialize(sm);
            Assert.DoesNotContain("secret text", xml);
            Assert.Equal("secret text", SecureMessage.Deserialize(xml).Data);

            // Cutting the four characters just before </Data> damages the encrypted data, and
            // Deserialize then gives null, as it does for text that is not XML.
            int end = xml.IndexOf("</Data>");
            string tampered = xml.Substring(0, end - 4) + xml.Substring(end);
            Assert.Null(SecureMessage.Deserialize(tampered));
            Assert.Null(SecureMessage.Deserialize("not xml"));
            // An empty string passed to DecLicense gives null.
            Assert.Null(WebLicenseManager.DecLicense(string.Empty));

            // GetApplication given this string yields an application whose ApplicationName is
            // empty.
            GTBaseApplication app = GTBaseApplication.GetApplication("PRODUCT_LICENSE_DATA_PLACEHOLDER");
            Assert.Equal(string.Empty, app.ApplicationName);
        }
    }
}
