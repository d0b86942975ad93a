/*
 * Describes an application by name, version, licensing type and app type, and reads it from text
 * through the secure deserialization inherited from BaseSecureObject. That form expects the XML
 * nested inside a SecureMessage. GetApplication is the tolerant entry point, giving a default
 * instance on any failure, while HelperMethods.Initialize reads the same form and passes the name
 * and version to RegistryManager.
 */
using System;
using BririMex.FrameWork;
using DExceptionManager = BririMex.FrameWork.ExceptionManagement;
using System.Xml.Serialization;


namespace BririMex.FrameWork
{
    /// <summary>
    /// The namespace on both the type and the root must match the one in the incoming XML, or the
    /// inner read fails and yields null.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.BririMex.example/GTBaseApplication.xsd")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.BririMex.example/GTBaseApplication.xsd", IsNullable=false)]
    [Serializable()]
    public class GTBaseApplication : BaseSecureObject<GTBaseApplication>
    {
        private string applicationName = string.Empty;
        private string applicationVersion = string.Empty;
        private LicensingType licensing;
        private AppType app;
        

        public GTBaseApplication(): base()
        { }

        /// <summary>
        /// Reads an application string in the SecureMessage form. One that cannot be read gives an
        /// application with empty names rather than an exception.
        /// </summary>
        public static GTBaseApplication GetApplication(string app)
        {
            GTBaseApplication application = null;
            try
            {
                application = new GTBaseApplication().Deserialize(app);
            }
            catch (Exception)
            {
            }
            // A thrown exception and a null result both end here as a new instance with empty name
            // and version. A null result comes from FromXMLString swallowing errors, or from
            // BaseSecureObject when the SecureMessage is null.
            return application ?? new GTBaseApplication();
        }
        
        public string ApplicationName
        {
            get { return this.applicationName; }
            set { this.applicationName = value; }
        }

        public string ApplicationVersion
        {
            get { return this.applicationVersion; }
            set { this.applicationVersion = value; }
        }
        public LicensingType Licensing
        {
            get { return this.licensing; }
            set { this.licensing = value; }
        }
        public AppType App
        {
            get { return this.app; }
            set { this.app = value; }
        }
    }
   
}
