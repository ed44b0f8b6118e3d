// Stand-in for WMI (System.Management), which is a Windows service: Mono's System.Management
// compiles but throws NotImplementedException from Get(). This one answers the single query that
// the uninstaller makes, Win32_ComputerSystem's Manufacturer, from the SMBIOS system vendor that
// Linux shows in sys_vendor, the same field that WMI reports on Windows. It holds only the members
// that the uninstaller calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// Runs a WMI query of the form "Select ... from Win32_ComputerSystem".
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        /// <summary>
        /// the folder that holds sys_vendor; a test may point it elsewhere
        /// </summary>
        public static string DmiFolder = "/sys/class/dmi/id";

        private string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// returns one object for Win32_ComputerSystem when the system vendor is known, else none
        /// </summary>
        public ManagementObject[] Get()
        {
            string[] words = queryString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, word => string.Compare(word, "from", true) == 0);
            string vendorFile = Path.Combine(DmiFolder, "sys_vendor");
            if (from < 0 || from + 1 >= words.Length
                || string.Compare(words[from + 1], "Win32_ComputerSystem", true) != 0
                || !File.Exists(vendorFile))
            {
                return new ManagementObject[0];
            }

            ManagementObject computerSystem = new ManagementObject();
            computerSystem.properties["Manufacturer"] = File.ReadAllText(vendorFile).Trim();
            return new ManagementObject[] { computerSystem };
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One WMI object, whose properties are read by name.
    /// </summary>
    public class ManagementObject
    {
        internal Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get
            {
                return properties[propertyName];
            }
        }
    }
}
