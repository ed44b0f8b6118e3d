using System;
using System.IO;

namespace UninstallHPSA9
{
    /// <summary>
    /// Starts the uninstall report and keeps its log.
    /// </summary>
    class Program
    {
        /// <summary>
        /// appends one time-stamped line to UninstallHPSA9.log in the temp folder
        /// </summary>
        /// <param name="message">the text to log</param>
        internal static void LogMessage(string message)
        {
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "UninstallHPSA9.log"),
                String.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
        }

        static void Main(string[] args)
        {
            UninstallSettings settings = new UninstallSettings();
            UninstallReport report = new UninstallReport();
            report.HPSAVersion = settings.getAppVersion();
            report.KeepPreferences = Array.Exists(args,
                arg => string.Compare(arg, "/KeepPreferences", true) == 0) ? "1" : "0";

            string messageKey = "ReportNotSent";
            if (settings.IsNetworkAvailable)
            {
                report.SendHPSAUninstallReport();
                messageKey = "ReportSent";
            }
            Console.WriteLine(settings.getResourceTranslation(messageKey));

            // the report is sent fire and forget, so the process waits here while it goes out
            Console.ReadLine();
        }
    }
}
