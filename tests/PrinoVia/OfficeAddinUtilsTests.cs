using System.IO;
using Microsoft.Win32;
using PrinoVia;
using Xunit;

namespace VelleVio.Tests
{
    [Collection("Registry")]
    public class OfficeAddinUtilsTests
    {
        const string PrefKey = @"Software\DaltaTor\VelleVio\OfficeAddinLoadBehavior";

        [Theory]
        [InlineData(OfficeApps.OFFICE_WORD, OfficeAddinUtils.OfficeApp.Word, "Word", "VelleVio-Word-All")]
        [InlineData(OfficeApps.OFFICE_EXCEL, OfficeAddinUtils.OfficeApp.Excel, "Excel", "VelleVio-Excel-All")]
        [InlineData(OfficeApps.OFFICE_PPT, OfficeAddinUtils.OfficeApp.PowerPoint, "PowerPoint", "VelleVio-PowerPoint-All")]
        public void InstallFindAndUninstall(OfficeApps app, OfficeAddinUtils.OfficeApp found, string host, string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            string key = @"Software\Microsoft\Office\" + host + @"\Addins\" + name;
            Registry.CurrentUser.DeleteSubKeyTree(PrefKey, false);
            try
            {
                // Nothing is registered while the .vsto file is missing.
                OfficeAddinUtils.InstallOfficeAddin(dir, app);
                Assert.Null(Registry.CurrentUser.OpenSubKey(key));

                Directory.CreateDirectory(dir + "Office/" + host);
                File.WriteAllText(dir + "Office/" + host + "/" + name + ".vsto", "");
                OfficeAddinUtils.InstallOfficeAddin(dir, app);
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
                    Assert.Equal("file:///" + dir + @"Office\" + host + @"\" + name + ".vsto|vstolocal", k.GetValue("Manifest"));
                Assert.True(OfficeAddinUtils.HasAddinForOfficeApplication(found));

                // Only LoadBehavior 3 counts as installed. The user's LoadBehavior is kept across
                // an uninstall and the next install.
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key, true)) k.SetValue("LoadBehavior", 2);
                Assert.False(OfficeAddinUtils.HasAddinForOfficeApplication(found));
                OfficeAddinUtils.UninstallOfficeAddin(app);
                Assert.Null(Registry.CurrentUser.OpenSubKey(key));
                Assert.False(OfficeAddinUtils.HasAddinForOfficeApplication(found));
                OfficeAddinUtils.InstallOfficeAddin(dir, app);
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
                    Assert.Equal(2, k.GetValue("LoadBehavior"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
                Registry.CurrentUser.DeleteSubKeyTree(PrefKey, false);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
