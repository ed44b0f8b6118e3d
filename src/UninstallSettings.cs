using System;
using System.Xml.XPath;
using System.Xml;
using System.Reflection;
using System.IO;

namespace UninstallHPSA9
{
    class UninstallSettings
    {
        //this is used so that we don't advertise the selected language in the Uninstall Localize resources file.
        private string _language = String.Empty;
        XmlDocument document;
        static string m_str64RegPath;
        string m_progFilesPath;

        /// <summary>
        /// Checks for the existence of the wow64 system folder
        /// </summary>
        internal static bool is64Bit
        {
            get
            {
                // check for existence of wow64 system folder
                string sysDrive = Path.GetPathRoot(Environment.SystemDirectory);
                // A 64-bit OS is detected by the presence of syswow64\notepad.exe under the system
                // drive root. This assumes Windows is installed in a folder named "Windows" on
                // that drive.
                return File.Exists(sysDrive + "Windows\\syswow64\\notepad.exe");
            }
        }

        /// <summary>
        /// Returns "Wow6432Node\\" for 64bit OS or the empty string otherwise.
        /// </summary>
        internal static string str64RegPath
        {
            get
            {
                if (m_str64RegPath == null)
                {
                    // The result is cached, so the file check runs only once per process. "" is a
                    // valid cached value because only null triggers the check.
                    m_str64RegPath = is64Bit ? "Wow6432Node\\" : "";
                }
                return m_str64RegPath;
            }
        }

        /// <summary>
        /// returns Windows special folder &quot;ProgramFiles&quot; for 32bit OS,
        /// or Windows special folder &quot;ProgramFiles&quot; appended by " (x86)" for 
        /// 64bit OS 
        /// </summary>
        internal string progFilesPath
        {
            get
            {
                if (m_progFilesPath == null)
                {
                    string pfolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    if (is64Bit)
                    {
                        // A 32-bit process on a 64-bit OS already gets "Program Files (x86)" from
                        // GetFolderPath, so " (x86)" is appended only when it is missing. For
                        // example "C:\Program Files" becomes "C:\Program Files (x86)".
                        if (pfolder.EndsWith("(x86)"))
                        {
                            m_progFilesPath = pfolder;
                        }
                        else
                        {
                            m_progFilesPath = pfolder + " (x86)";
                        }

                    }
                    else
                    {
                        m_progFilesPath = pfolder;
                    }
                }
                return m_progFilesPath;
            }
        }

        /// <summary>
        /// returns the path of HPActive Support installation
        /// </summary>
        /// <returns>main install path of HPSA</returns>
        internal string getMainAppPath()
        {
            return progFilesPath + "\\IXVEVO\\IXVEVO Support Framework\\";
        }

        /// <summary>
        /// returns the resource path of HPActive Support installation
        /// </summary>
        /// <returns>resource path of HPSA</returns>
        internal string getResourcesPath()
        {
            return getMainAppPath() + "Resources";
        }

        /// <summary>
        /// returns the health check installation path
        /// </summary>
        /// <returns>the install path of IXVEVO Health Check</returns>
        internal string getHCAppPath()
        {
            return progFilesPath + "\\IXVEVO\\IXVEVO Health Check\\";
        }

        /// <summary>
        /// returns the feedback collection installation path
        /// </summary>
        /// <returns>the installpath of the IXVEVO Feedback AddIn</returns>
        internal string getCustomerFeedbackPath()
        {
            return progFilesPath + "\\IXVEVO\\IXVEVO Customer Feedback\\";
        }

        /// <summary>
        /// returns the shared component path
        /// </summary>
        /// <returns>shared component path</returns>
        internal string getSharedAppPath()
        {
            return progFilesPath + "\\IXVEVO\\Shared\\";
        }

        /// <summary>
        /// returns the version of the installed HPSA
        /// </summary>
        /// <returns></returns>
        internal string getAppVersion()
        {
            try
            {
                return (string)Microsoft.Win32.Registry.LocalMachine.
                    OpenSubKey("Software\\" + str64RegPath + @"IXVEVO\HPActiveSupport").GetValue("Version", "0.0.0.0");
            }
            catch
            {
                //return oldest version
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// retrives a locale specific translation from the xml file
        /// </summary>
        /// <param name="strKey">key to look for in the xml file</param>
        /// <returns>the localized value</returns>
        internal string getResourceTranslation(string strKey)
        {

            try
            {
                // A new document is created on every call, so ChildNodes is always empty and the
                // embedded XML is reparsed on every lookup.
                document = new XmlDocument();
                //check to see if the file is already loaded
                if (document.ChildNodes.Count < 1)
                {
                    using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().
                    GetManifestResourceStream(
                    "UninstallHPSA9.Uninstall_Localize.xml")) {
                    
                    document.LoadXml(new StreamReader(stream).ReadToEnd());
                    }
                }
                // The XPath is evaluated relative to the root element, so the XML needs a child
                // element named for the language that holds an element named strKey. A missing
                // node throws a NullReferenceException, which returns "".
                string strSelector = Language + "/" + strKey;
                return document.DocumentElement.SelectSingleNode(strSelector).InnerText;

            }
            catch
            {
                //we don't want to catch exceptions up the stack for failures here
                return "";
            }//end catch;
        }

        internal string Language
        {
            get
            {
                // An empty result from getAslLanguage is not cached, so it is requested again on
                // the next read.
                if (String.IsNullOrEmpty(_language))
                {
                    _language = UninstallTasks.getAslLanguage();
                }
                return _language;
            }
        }

        /// <summary>
        /// returns true if the input string is in Guid format, false if otherwise
        /// </summary>
        /// <param name="guidString"></param>
        /// <returns></returns>
        internal bool isValidGuid(string guidString)
        {
            try
            {
                new Guid(guidString);
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal bool IsNetworkAvailable
        {
            get
            {

              // If GetIsNetworkAvailable reports no network, the result is false without checking
              // the adapters.
              if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
              {
                // only recognizes changes related to Internet adapters
                return false;
              }
 
              // however, this will include all adapters
              foreach (System.Net.NetworkInformation.NetworkInterface face in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
              {
                // filter so we see only Internet adapters
                if ((face.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up) &&
                  (face.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback) &&
                  (face.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel) &&
                  (!face.Description.ToLower().Contains("virtual")) &&
                  (!face.Name.ToLower().Contains("virtual")) &&
                  (!face.Description.ToLower().Contains("bluetooth")))
                {
                  // True as soon as any adapter is up and is not loopback, tunnel, "virtual" (by
                  // name or description) or Bluetooth (by description).
                  return true;
                }
              }
              return false;
            }
        }

        static bool? _isHPMachine;
        public static bool IsHPMachine 
        { 
            get 
            {
                // The result is cached in a static field, so the registry and WMI are only read
                // the first time in a process.
                if (_isHPMachine == null )
                {
                  //check for the test key
                  Microsoft.Win32.RegistryKey HPTestReg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + str64RegPath + @"IXVEVO\HPSATest");
                  // A registry value "IsHPPC" equal to "false", compared without regard to case,
                  // forces the result to false and skips the WMI query.
                  if (HPTestReg != null && HPTestReg.GetValue("IsHPPC") != null &&
                      (string.Compare(HPTestReg.GetValue("IsHPPC").ToString(), "false", true) == 0))
                  {
                    //we are testing in a non-IXVEVO machine...
                    _isHPMachine = false;
                    return false;
                  }

                    // The flag is set to false before the WMI query, so a failed or empty query
                    // caches "not a vendor machine" for the rest of the process.
                    _isHPMachine = false;
                    string manufacturer = GetManufacturer();
                    if (!String.IsNullOrEmpty(manufacturer))
                    {
                        //the usual check is to see if the string contains 'hp', but we will also look for common things like Velvito
                        string lowerManufacturer = manufacturer.ToLower();
                        // IndexOf(" hp ") > 0 needs at least one character before the space, so a
                        // leading " hp " is not matched here. StartsWith("hp") handles text that
                        // begins with "hp".
                        if (lowerManufacturer.IndexOf(" hp ", 0, lowerManufacturer.Length) > 0
                            || lowerManufacturer.IndexOf("velvito-calmelix") > -1
                            || lowerManufacturer.IndexOf("velvito calmelix") > -1
                            || lowerManufacturer.StartsWith("hp")
                            || lowerManufacturer.IndexOf("solvorix") > -1
                            )
                        
                        {
                            _isHPMachine = true;
                        }

                    }
                  }
                return _isHPMachine.Value; 
            } 
        }

        static internal string GetManufacturer()
        {
            System.Management.ManagementObjectSearcher searcher =
              new System.Management.ManagementObjectSearcher("Select Manufacturer from Win32_ComputerSystem");

            string manufacturer = string.Empty;

            try
            {
                foreach (System.Management.ManagementObject mObject in searcher.Get())
                {
                    // Only the first Win32_ComputerSystem row is used. A null Manufacturer value
                    // makes the result null, and the caller treats null like empty.
                    manufacturer = (string)mObject["Manufacturer"];
                    break;
                }
            }

            catch (Exception e)
            {
                Program.LogMessage("exception trying to get GetManufacturer: " + e.Message);
            }

            finally
            {
                // Dispose runs in finally, so the searcher is released even when Get or the
                // enumeration throws.
                searcher.Dispose();
            }


            return manufacturer;
        }
    }
}
