// Stand-in for WMI (System.Management): Mono's own throws NotImplementedException.
// It answers only "select * from Win32_OperatingSystem", with this machine's id
// (/etc/machine-id) as the SerialNumber.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                // A property name the object does not have gives null in this stub, while
                // System.Management throws a ManagementException for it.
                properties.TryGetValue(propertyName, out value);
                return value;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementObject> found = new List<ManagementObject>();
            // Any other query gives an empty collection here instead of being run through WMI.
            if (query.Trim().EndsWith(" from Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                Dictionary<string, object> os = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                os["SerialNumber"] = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : null;
                found.Add(new ManagementObject(os));
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }
}
