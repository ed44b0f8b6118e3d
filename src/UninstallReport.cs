using System;
using System.Net;

namespace UninstallHPSA9
{
    /// <summary>
    /// Gathers the uninstall failure flags and version data and sends them as one HTTP GET query.
    /// </summary>
    class UninstallReport
    {
        //member variables....

        private string url = "http://support.example/uninstall/report.html";

        ///<summary>
        /// gets the version of SSF that this uninstaller removes.
        ///</summary>
        public string SSFVersion
        {
            get
            {
                //the version of SSF is unknown, since we bundle the contents with the installer
                //so send back a placeholder version
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// Always empty, so the report's Source parameter is always blank.
        /// </summary>
        public string InstallSource
        {
            get
            {
                return "";
            }
        }

        //this must currently be manually set when one starts the uninstall....
        public string HPSAVersion { get; set; }

        public string OSVersion
        {
            get
            {
                return UninstallTasks.GetOSVersionToReport();
            }
        }
        public string KeepPreferences { get; set; }

        /// <summary>
        /// creates a string, that represents all of the failed things that may 
        /// occur during the uninstallation
        /// </summary>
        public string Status
        {
            get
            {
                //string to return
                string theStatus = "";

                // The codes are appended in fixed order 1 to 9, so the same set of flags always
                // yields the same string.
                if (keepPref_RegistryKeyRenameError) { theStatus += "1,"; }
                if (keepPref_FolderRenameError) { theStatus += "2,"; }
                if (SchedulerTaskRemoveError) { theStatus += "3,"; }
                if (ActiveHealthTimeout) { theStatus += "4,"; }
                if (RegistryKeyRemoveError) { theStatus += "5,"; }
                if (ShortcutRemoveError) { theStatus += "6,"; }
                if (UnregisterTaskbarError) { theStatus += "7,"; }
                if (SupportFileRemoveError) { theStatus += "8,"; }
                if (ApplicationFileremoveError) { theStatus += "9"; }
                
                //do clean up of theStatus if needed
                if (string.IsNullOrEmpty(theStatus))
                {
                    // "0" means no failure was recorded, so an empty Status is never sent.
                    theStatus = "0";
                }
                else
                {
                    // Only the "9," entry can leave a trailing comma, and "9" is added without
                    // one, so a comma can only trail when flag 9 is clear; for example flags 1 and
                    // 5 give "1,5,", which becomes "1,5".
                    if (theStatus.LastIndexOf(",") == (theStatus.Length -1))
                    {
                        theStatus = theStatus.Substring(0,theStatus.Length-1);
                    }
                }

                return theStatus;
            }
        }
        public bool keepPref_RegistryKeyRenameError { get; set; }
        public bool keepPref_FolderRenameError { get; set; }
        public bool SchedulerTaskRemoveError { get; set; }
        public bool ActiveHealthTimeout { get; set; }
        public bool RegistryKeyRemoveError { get; set; }
        public bool ShortcutRemoveError { get; set; }
        public bool UnregisterTaskbarError { get; set; }
        public bool SupportFileRemoveError { get; set; }
        public bool ApplicationFileremoveError { get; set; }

        /// <summary>
        /// uses HTTP 'GET' to send the report
        /// fire and forget
        /// </summary>
        public void SendHPSAUninstallReport()
        {
            // The values are placed in the query without encoding, so a HPSAVersion or
            // KeepPreferences holding '&', '=' or spaces would change or break the query. A null
            // HPSAVersion or KeepPreferences formats as an empty value.
            string reportUrl = String.Format("{0}?SSF={1}&Hpsa={2}&OS={3}&KeepPref={4}&Source={5}&Status={6}",
                url, SSFVersion, HPSAVersion, OSVersion, KeepPreferences, InstallSource, Status);
            try
            {
                Program.LogMessage("Preparing to send HPSA Uninstall report, the reportUrl is: " + reportUrl);
                WebRequest req = WebRequest.Create(reportUrl);

                // No callback is given and the response is never read or closed, so the outcome is
                // not known here and the process may exit before the request finishes.
                req.BeginGetResponse(null, null);
                // just let this fire and forget...
            }
            catch(Exception ex)
            {
                //Uninstall should not fail because the report could not be sent!
                Program.LogMessage("exception when trying to send HPSA uninstall report: " + ex.Message);
            }
            
            
        }
        
    }
}
