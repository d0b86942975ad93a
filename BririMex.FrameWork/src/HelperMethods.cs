/*
 * Static helpers shared across the framework: machine and user identity through WMI and Windows
 * Forms, registry access under a per-product root, license checks, SecureMessage wrapping of
 * WebMessage, and an in-memory trace buffer. Initialize must run first. It replaces the shared
 * application description, picks the registry hive, and builds ApplicationRegistry from the
 * product name and version. Before that, GetProductID returns an empty string and RegSave and
 * RegRead hand a null ApplicationRegistry to RegistryManager. All state is static, so every caller
 * in the process shares it.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using GT = BririMex.FrameWork.ExceptionManagement;
using System.Diagnostics;
using BririMex.FrameWork.Cryptography;
using BririMex.FrameWork.WebServices;

namespace BririMex.FrameWork
{
    public class HelperMethods
    {
        /// <summary>
        /// Starts as an empty description so the getters return empty strings before Initialize
        /// runs.
        /// </summary>
        internal static GTBaseApplication application = new GTBaseApplication();
        /// <summary>
        /// Defaults to the current user's hive; Initialize switches it to the local machine for
        /// modules.
        /// </summary>
        private static RegistryKey mainKey = Registry.CurrentUser;
        static RegistryManager ApplicationRegistry = null;
        /// <summary>
        /// Trace text accumulates here; 102,400 characters is only the starting capacity, and the
        /// builder grows past it.
        /// </summary>
        private static StringBuilder tracedata= new StringBuilder(1024 * 100);

        public static string OSSerialNumber()
        {

            string win32os = null;

            using (System.Management.ManagementObjectSearcher mos = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
            using (ManagementObjectCollection moc = mos.Get())
            {
                // If WMI returns several instances, the last one with a serial number wins; with
                // none, the result stays null.
                foreach (ManagementObject mo in moc)
                {
                    if (mo["SerialNumber"] != null)
                    {
                        win32os = mo["SerialNumber"].ToString();
                    }
                }
            }
            return win32os;

        }

        public static byte[] GetPublicKey()
        {
            Assembly a = typeof(HelperMethods).Assembly;
            AssemblyName an = a.GetName();

            return an.GetPublicKey();
        }
        /// <summary>
        /// Unlike OSSerialNumber, this starts from an empty string, uses an as cast so a non-string
        /// value becomes null, and wraps any WMI failure in a GTException.
        /// </summary>
        public static string GetOSSerial()
        {
            string OSNumber = string.Empty;
            try
            {
                System.Management.ManagementObjectSearcher mos = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                foreach (ManagementObject mo in mos.Get())
                {
                    if (mo["SerialNumber"] != null)
                    {
                        OSNumber = mo["SerialNumber"] as string;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new GT.GTException(GT.ESeverity.Sever, string.Empty, ex);
            }
            return OSNumber;
        }
        
        public static string GetLoginID()
        {
            return SystemInformation.UserName;
        }

        internal static RegistryKey MainKey { get { return HelperMethods.mainKey; } } 

        //these two methods will be used to read and write the Registry with section name;Version;

        public static void RegSave(String section, String key, string message)
        {
            try
            {
                // A new RegistryManager for the section is built on every call, beneath the
                // ApplicationRegistry set by Initialize.
                RegistryManager Section = new RegistryManager(ApplicationRegistry, section);
                Section.SetValue(key, message);
            }
            catch (Exception ex)
            {

                throw new GT.GTException(GT.ESeverity.Sever, string.Format("Regsave failed :{0} - {1}", section, key), ex);
            }
        }

        public static String RegRead(String section, String key, String defvalue)
        {
            String output = null;
            try
            {
                RegistryManager Section = new RegistryManager(ApplicationRegistry, section);
                output = Section.GetValue(key, defvalue) as String;
                // A value that is not a string becomes null through the as cast and is replaced by
                // defvalue here.
                if (output == null)
                {
                    output = defvalue;
                }
            }
            catch (Exception ex)
            {
                throw new GT.GTException(GT.ESeverity.Sever, string.Empty, ex);
            }

            return output;
        }

        public static void Initialize(string app)
        {

            // The app string must be a readable SecureMessage-wrapped description; if it yields
            // null, reading App on the next line throws a NullReferenceException.
            application = application.Deserialize(app);
            // Module applications keep their settings under the local machine hive rather than the
            // current user's.
            if (application.App == AppType.Module)
            {
                mainKey = Registry.LocalMachine;
            }
            // This must follow the Deserialize call, because the registry root is built from the
            // name and version it just read.
            ApplicationRegistry = new RegistryManager(GetProductID(), GetProductVersion());
            InitMemoryTracer();
        }
        public static void End()
        {
            LicenseManager.Instance.StopNagThread();
        }
        public static void IsValidLic()
        {
            // A missing license manager is treated like an invalid license: both throw with the
            // trial-expired message.
            if ((LicenseManager.Instance == null) || (!LicenseManager.Instance.IsValidLicense()))
            {
                throw new GT.GTException(GT.ESeverity.Sever, Constants.TrialLicenseExpired, null);
            }
        }
        public static void IsValidModule(string app)
        {
            // Initialize runs before the license check, so every call re-reads app and rebuilds
            // the registry root.
            Initialize(app);
            IsValidLic();
        }
      
        public static string GetProductID()
        {
            return application.ApplicationName;
        }
        public static string GetProductVersion()
        {
            return application.ApplicationVersion;
        }
        public static LicensingType LicensingType()
        {
            return application.Licensing;
        }
        public static string FixXML(string header, string xml, string footer)
        {
            // The builder is sized to the exact total, and any null argument throws on Length. For
            // example, "<r>", "<a/>" and "</r>" give "<r><a/></r>".
            StringBuilder sb = new StringBuilder(header.Length + xml.Length + footer.Length);
            sb.AppendFormat("{0}{1}{2}", header, xml, footer);
            return sb.ToString();
        }
        internal static WebMessage Unwrap(string data)
        {
            // The outer text is a SecureMessage whose Data holds a serialized WebMessage; Wrap
            // builds the same nesting in the opposite order.
            SecureMessage sm = SecureMessage.Deserialize(data);
            return WebMessage.Deserialize(sm.Data);
        }
        internal static string Wrap(WebMessage wm)
        {
            SecureMessage sm = new SecureMessage();
            sm.Data = WebMessage.Serialize(wm);
            return SecureMessage.Serialize(sm);

        }

        //Start Memory Manager

        public static void InitMemoryTracer()
        {
            
        }

        public static void Trace(string str)
        {
            // Each call adds one line, and nothing in this class clears the buffer, so GetTrace
            // returns every line traced since startup.
            tracedata.AppendLine(str);
        }
        public static string GetTrace()
        {
            return tracedata.ToString();
        }

        //End Memory Manager

        
    }

    
}
