using System;
using System.Globalization;

namespace UninstallHPSA9
{
    /// <summary>
    /// Answers what the uninstall reports about the machine it runs on.
    /// </summary>
    class UninstallTasks
    {
        /// <summary>
        /// returns the OS version as a dotted version, such as "10.0.19045.0"
        /// </summary>
        internal static string GetOSVersionToReport()
        {
            return Environment.OSVersion.Version.ToString();
        }

        /// <summary>
        /// returns the two-letter language of the user interface, such as "en" or "de"
        /// </summary>
        internal static string getAslLanguage()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }
}
