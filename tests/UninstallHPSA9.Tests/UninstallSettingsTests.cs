using System;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace UninstallHPSA9.Tests
{
    public class UninstallSettingsTests
    {
        static UninstallSettingsTests()
        {
            // Mono's emulated registry is kept out of the machine's own store.
            string registry = Path.Combine(Path.GetTempPath(), "UninstallHPSA9.Tests-" + Guid.NewGuid());
            // A GUID-named folder gives each run an empty registry, so the version and test keys
            // start absent.
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);

            // is64Bit throws off Windows, where Environment.SystemDirectory is empty; the cache that
            // UninstallSettings keeps for its answer is set to "", the answer of a 32-bit Windows.
            SetStatic("m_str64RegPath", "");
        }

        static void SetStatic(string field, object value)
        {
            // Reaches private static fields of UninstallSettings; if a field is renamed, GetField
            // returns null and this line throws.
            typeof(UninstallSettings).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        static string Translate(string culture, string key)
        {
            // The caller's UI culture is saved so the finally block can restore it and leave later
            // code on this thread unaffected.
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                return new UninstallSettings().getResourceTranslation(key);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void GetResourceTranslationAnswersInTheUserInterfaceLanguage()
        {
            // StartsWith lets each translation carry more text after its first sentence; an
            // unknown key yields an empty result rather than an exception.
            Assert.StartsWith("Der Deinstallationsbericht wurde gesendet.", Translate("de-DE", "ReportSent"));
            Assert.StartsWith("The uninstall report was sent.", Translate("en-US", "ReportSent"));
            Assert.Equal("", Translate("en-US", "NoSuchKey"));
        }

        [Fact]
        public void GetAppVersionReadsTheInstalledVersion()
        {
            UninstallSettings settings = new UninstallSettings();
            Assert.Equal("0.0.0.0", settings.getAppVersion());

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\IXVEVO\HPActiveSupport"))
            {
                key.SetValue("Version", "9.1.2.3");
            }
            try
            {
                Assert.Equal("9.1.2.3", settings.getAppVersion());
            }
            finally
            {
                // Removing the key lets other tests in this run see it absent again.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\IXVEVO\HPActiveSupport");
            }
        }

        [Fact]
        public void IsValidGuidAcceptsOnlyAGuid()
        {
            UninstallSettings settings = new UninstallSettings();
            // The braced, hyphenated form passes and free text fails.
            Assert.True(settings.isValidGuid("{9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3}"));
            Assert.False(settings.isValidGuid("not-a-guid"));
        }

        [Fact]
        public void IsHPMachineMatchesTheManufacturerUnlessTheTestKeySaysOtherwise()
        {
            string dmiFolder = ManagementObjectSearcher.DmiFolder;
            // A fresh folder replaces the DMI folder, so sys_vendor holds only what the lambda
            // writes.
            ManagementObjectSearcher.DmiFolder = Path.Combine(Path.GetTempPath(), "UninstallHPSA9.Tests-" + Guid.NewGuid());
            Directory.CreateDirectory(ManagementObjectSearcher.DmiFolder);
            Func<string, bool> isHPMachine = manufacturer =>
            {
                // The trailing newline mirrors the kernel file and is trimmed by Get; clearing
                // _isHPMachine next makes IsHPMachine recompute instead of returning the previous
                // answer.
                File.WriteAllText(Path.Combine(ManagementObjectSearcher.DmiFolder, "sys_vendor"), manufacturer + "\n");
                SetStatic("_isHPMachine", null);
                return UninstallSettings.IsHPMachine;
            };
            try
            {
                Assert.True(isHPMachine("HP"));
                // Matching ignores case and finds hp inside a longer name; the next two vendor
                // names are accepted without containing it.
                Assert.True(isHPMachine("Acme hp Systems"));
                Assert.True(isHPMachine("Velvito-Calmelix Company"));
                Assert.True(isHPMachine("Solvorix Inc."));
                Assert.False(isHPMachine("Contoso"));
                Assert.Equal("Contoso", UninstallSettings.GetManufacturer());
                // With no sys_vendor the searcher returns no objects and GetManufacturer gives an
                // empty result.
                File.Delete(Path.Combine(ManagementObjectSearcher.DmiFolder, "sys_vendor"));
                Assert.Equal("", UninstallSettings.GetManufacturer());

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\IXVEVO\HPSATest"))
                {
                    key.SetValue("IsHPPC", "False");
                }
                // An IsHPPC value of False under the test key overrides a manufacturer that would
                // otherwise match.
                Assert.False(isHPMachine("HP"));
            }
            finally
            {
                // Passing false stops DeleteSubKeyTree from throwing when an earlier failure left
                // the key uncreated.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\IXVEVO\HPSATest", false);
                Directory.Delete(ManagementObjectSearcher.DmiFolder, true);
                ManagementObjectSearcher.DmiFolder = dmiFolder;
                // Clearing the cache makes later readers of IsHPMachine compute it from the
                // restored DMI folder.
                SetStatic("_isHPMachine", null);
            }
        }
    }
}
