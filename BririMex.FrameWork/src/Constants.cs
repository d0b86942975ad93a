using System;

namespace BririMex.FrameWork
{
    /// <summary>
    /// The texts, registry names and addresses that the licensing code and its dialogs use.
    /// </summary>
    public class Constants
    {
        #region Registry
        public const string LicRegFolder = "License";
        public const string LicRegData = "Data";
        #endregion

        #region Addresses
        public const string GTWebAddress = "http://www.BririMex.example";
        /// <summary>
        /// The product licence server. The environment variable PRODUCT_LICENSE_SERVER_URL points it
        /// elsewhere; it is read once, before the licence manager starts.
        /// </summary>
        public static readonly string ProductLicenseServerUrl =
            Environment.GetEnvironmentVariable("PRODUCT_LICENSE_SERVER_URL") ??
            "http://www.BririMex.example/ProductLicenseService/ProductLicenseServer.asmx";
        #endregion

        #region Dialog texts
        /// <summary>{0} is the product name and {1} its version.</summary>
        public const string ProductID = "Product: {0}  Version: {1}";
        /// <summary>{0} is the login name.</summary>
        public const string LoginID = "Login Name: {0}";
        /// <summary>{0} is the operating system's serial number.</summary>
        public const string OSSerial = "OS Serial Number: {0}";
        /// <summary>{0} is the number of days left.</summary>
        public const string TrialLicenseDays = "You have {0} days left for your trial.";
        public const string TrialLicenseExpired = "Your license is not valid or your trial has expired. Please buy a license or request a trial license.";
        public const string InvalidLicenseInfo = "This product has no license yet. Request a trial license online, or save a license request to a file and send it to us, then load the license you receive.";
        /// <summary>{0} is the licence ID.</summary>
        public const string MsgLicenseLoaded = "The license \"{0}\" was loaded successfully.";
        public const string LicenseLoadedCaption = "License loaded";
        public const string LicenseCoundLoadCaption = "License could not be loaded";
        public const string ErrorInvalidLicenseFile = "The file is not a valid license file.";
        public const string ErrorInvalidLicesneEnding = " Please contact us to obtain a valid license.";
        public const string ErrorLicenseIsAlreadyUsed = "This license is already in use.";
        /// <summary>{0} is the name of the file the request was saved to.</summary>
        public const string RequestTrialLicenseInfo = "Your license request was saved to \"{0}\". Send this file to us to receive your license.";
        public const string RequestTrialInstructions = "License request saved";
        public const string ErrorEmailInfoRequired = "Please enter your email address.";
        public const string MissingInfo = "Missing information";
        public const string Error = "Error";
        #endregion
    }
}
