using System;
using Microsoft.Win32;

namespace BririMex.FrameWork
{
    /// <summary>
    /// A registry key of the product, "Software\product\version" under HelperMethods.MainKey, or a
    /// section below such a key. Keys are created when they are missing.
    /// </summary>
    public class RegistryManager
    {
        private RegistryKey key;

        public RegistryManager(string productId, string version)
        {
            key = HelperMethods.MainKey.CreateSubKey(string.Format(@"Software\{0}\{1}", productId, version));
        }

        public RegistryManager(RegistryManager parent, string section)
        {
            key = parent.key.CreateSubKey(section);
        }

        public object GetValue(string name, object defaultValue)
        {
            return key.GetValue(name, defaultValue);
        }

        public void SetValue(string name, object value)
        {
            key.SetValue(name, value);
            key.Flush();
        }
    }
}
