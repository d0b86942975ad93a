using System;
using System.Xml.Serialization;

namespace BririMex.FrameWork
{
    /// <summary>
    /// A product licence, or the request for one. Its validity follows its type and its limits:
    /// a request is never valid, an unlimited licence always is, and a limited or trial licence
    /// is valid between its start and end dates.
    /// </summary>
    [XmlType(Namespace = "http://www.licenses.example/LicenseSchema.xsd")]
    [XmlRoot(Namespace = "http://www.licenses.example/LicenseSchema.xsd", IsNullable = false)]
    public class License
    {
        public class LicenseUser
        {
            public string EmailAddress = string.Empty;
            public string Organization = string.Empty;
            public string TelNo = string.Empty;
            public string LoginID = string.Empty;
            public string OSSerialNumber = string.Empty;
        }

        public class LicenseProduct
        {
            public string ProductID = string.Empty;
            public string Version = string.Empty;
        }

        public class LicenseLimits
        {
            public DateTime StartDate;
            public DateTime EndDate;
            /// <summary>
            /// How often the product was used under this licence.
            /// </summary>
            public long Milage;
        }

        private static readonly ObjectXMLSerializer<License> serializer = new ObjectXMLSerializer<License>();

        public string ID = string.Empty;
        public LicenseType Type = LicenseType.Request;
        public LicenseUser User = new LicenseUser();
        public LicenseProduct Product = new LicenseProduct();
        public LicenseLimits Limits = new LicenseLimits();
        [XmlArrayItem("Feature")]
        public string[] Features = new string[0];

        public static string Serialize(License lic)
        {
            return serializer.ToXMLString(lic);
        }

        /// <summary>
        /// Returns null when the string is not a licence.
        /// </summary>
        public static License Deserialize(string xml)
        {
            return serializer.FromXMLString(xml);
        }

        /// <summary>
        /// A request for a licence of the current product on this machine, for the current user.
        /// </summary>
        public static License CreateRequestLicense()
        {
            License lic = new License();
            lic.ID = Guid.NewGuid().ToString();
            lic.Type = LicenseType.Request;
            lic.User.LoginID = HelperMethods.GetLoginID();
            lic.User.OSSerialNumber = HelperMethods.GetOSSerial();
            lic.Product.ProductID = HelperMethods.GetProductID();
            lic.Product.Version = HelperMethods.GetProductVersion();
            lic.Limits.StartDate = DateTime.Today;
            lic.Limits.EndDate = DateTime.Today;
            return lic;
        }

        [XmlIgnore]
        public string User_Email
        {
            get { return User.EmailAddress; }
            set { User.EmailAddress = value; }
        }

        [XmlIgnore]
        public string User_Organization
        {
            get { return User.Organization; }
            set { User.Organization = value; }
        }

        [XmlIgnore]
        public string User_TelephoneNo
        {
            get { return User.TelNo; }
            set { User.TelNo = value; }
        }

        public void IncMilage()
        {
            Limits.Milage++;
        }

        /// <summary>
        /// Why the licence is not valid; empty when it is.
        /// </summary>
        [XmlIgnore]
        public string ValidationErrors
        {
            get
            {
                switch (Type)
                {
                    case LicenseType.Unlimited:
                        return string.Empty;
                    case LicenseType.Limited:
                    case LicenseType.Trial:
                        if (DateTime.Now < Limits.StartDate)
                        {
                            return string.Format("The license \"{0}\" starts on {1:d}.", ID, Limits.StartDate);
                        }
                        if (DateTime.Now > Limits.EndDate)
                        {
                            return string.Format("The license \"{0}\" expired on {1:d}.", ID, Limits.EndDate);
                        }
                        return string.Empty;
                    case LicenseType.Request:
                        return string.Format("\"{0}\" is a license request, not a license.", ID);
                    default:
                        return string.Format("The license \"{0}\" is of an unknown type.", ID);
                }
            }
        }

        public bool IsValid()
        {
            return ValidationErrors.Length == 0;
        }

        public bool IsFeatureEnabled(string feature)
        {
            return IsValid() && Array.IndexOf(Features, feature) >= 0;
        }

        /// <summary>
        /// Whole days from today to the end date; zero or less once it has passed.
        /// </summary>
        public int RemainingDays()
        {
            return (Limits.EndDate.Date - DateTime.Today).Days;
        }
    }
}
