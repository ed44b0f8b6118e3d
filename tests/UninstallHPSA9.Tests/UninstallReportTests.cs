/*
 * Checks UninstallReport from outside: how its Status string is built from the error flags, and
 * that SendHPSAUninstallReport issues one HTTP GET carrying version, OS, preference and status
 * values after logging the URL. The send test catches the request by making a local TCP listener
 * the default web proxy, so no outside host is reached.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace UninstallHPSA9.Tests
{
    public class UninstallReportTests
    {
        [Fact]
        public void StatusListsTheFailureCodesInOrder()
        {
            UninstallReport report = new UninstallReport();
            Assert.Equal("0", report.Status);

            // Only codes 1 and 5 appear, joined by commas without spaces.
            report.keepPref_RegistryKeyRenameError = true;
            report.RegistryKeyRemoveError = true;
            Assert.Equal("1,5", report.Status);

            report = new UninstallReport();
            report.ApplicationFileremoveError = true;
            Assert.Equal("9", report.Status);

            // Flag 9 is still set here; the rest are set in another order yet come out ascending,
            // so Status follows a fixed code order, not the order flags were set.
            report.keepPref_RegistryKeyRenameError = true;
            report.keepPref_FolderRenameError = true;
            report.SchedulerTaskRemoveError = true;
            report.ActiveHealthTimeout = true;
            report.RegistryKeyRemoveError = true;
            report.ShortcutRemoveError = true;
            report.UnregisterTaskbarError = true;
            report.SupportFileRemoveError = true;
            Assert.Equal("1,2,3,4,5,6,7,8,9", report.Status);
        }

        [Fact]
        public void SendHPSAUninstallReportSendsOneGetWithTheVersionsAndStatus()
        {
            // Port 0 lets the OS pick a free port, read back from LocalEndpoint below.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The default proxy is process-wide, so it is saved here and restored in finally.
            IWebProxy defaultProxy = WebRequest.DefaultWebProxy;
            try
            {
                // Through a proxy the request line carries the absolute URL, which the assertion
                // below reads.
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                UninstallReport report = new UninstallReport();
                report.HPSAVersion = "9.1.2.3";
                report.KeepPreferences = "1";
                report.SchedulerTaskRemoveError = true;
                report.ShortcutRemoveError = true;

                report.SendHPSAUninstallReport();

                // Waits up to 10 s (10,000,000 microseconds); a readable listening socket means a
                // connection is pending.
                Assert.True(listener.Server.Poll(10000000, SelectMode.SelectRead), "the report was not sent");
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.ReceiveTimeout = 10000;
                    // Status=3,6 comes from the scheduler-task flag (3) and the shortcut flag (6)
                    // set above.
                    string url = "http://support.example/uninstall/report.html?SSF=0.0.0.0&Hpsa=9.1.2.3&OS="
                        + UninstallTasks.GetOSVersionToReport() + "&KeepPref=1&Source=&Status=3,6";
                    Assert.Equal("GET " + url + " HTTP/1.1", new StreamReader(client.GetStream()).ReadLine());
                    Assert.Contains("Preparing to send HPSA Uninstall report, the reportUrl is: " + url,
                        File.ReadAllText(Path.Combine(Path.GetTempPath(), "UninstallHPSA9.log")));
                }
            }
            finally
            {
                WebRequest.DefaultWebProxy = defaultProxy;
                listener.Stop();
            }
        }
    }
}
