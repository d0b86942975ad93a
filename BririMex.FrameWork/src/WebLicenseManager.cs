using System;
using BririMex.FrameWork.Cryptography;

namespace BririMex.FrameWork
{
    /// <summary>
    /// Licences of server products, which keep them as strings in their own settings rather than
    /// in the registry.
    /// </summary>
    public class WebLicenseManager
    {
        /// <summary>
        /// Reads a licence stored in the SecureMessage form; null when the string holds none.
        /// </summary>
        public static License DecLicense(string licenseData)
        {
            SecureMessage sm = SecureMessage.Deserialize(licenseData);
            return sm == null ? null : License.Deserialize(sm.Data);
        }
    }
}
