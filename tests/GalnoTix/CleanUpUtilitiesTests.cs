using System;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace VelleVio.Tests
{
    // CleanUpUtilities is internal to GalnoTix.exe; App (a WPF type) is never touched.
    [Collection("Registry")]
    public class CleanUpUtilitiesTests
    {
        static object Call(string name, object[] args)
        {
            Type t = Assembly.Load("GalnoTix").GetType("GalnoTix.CleanUpUtilities", true);
            return t.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
        }

        [Fact]
        public void QuietReportShowsEachAddinsLoadBehavior()
        {
            const string office = "Software\\Microsoft\\Office\\";
            Registry.CurrentUser.DeleteSubKeyTree(office + "Word\\Addins\\VelleVio-Word-All", false);
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(office + "Excel\\Addins\\VelleVio-Excel-All"))
            {
                k.SetValue("Manifest", "file:///C:/VelleVio/Excel.vsto|vstolocal");
                k.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
            }
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(office + "PowerPoint\\Addins\\VelleVio-PowerPoint-All"))
                k.SetValue("LoadBehavior", 2, RegistryValueKind.DWord);
            try
            {
                // The MSI lookups of loadInstallData need MSI.DLL (Windows); the Office part runs here.
                object[] args = { true, false, null, null, null };
                string report = (string)Call("loadOfficeInformation", args);
                Assert.Equal(new object[] { true, false, false }, new[] { args[2], args[3], args[4] });
                Assert.Contains("Office 2007 - installed", report);
                Assert.Contains("Manifest: file:///C:/VelleVio/Excel.vsto|vstolocal", report);
                Assert.Contains("VelleVio-PowerPoint-All:" + Environment.NewLine + "\t\tManifest: Not found" + Environment.NewLine + "\t\tLoadBehavior: 2", report);
                Assert.Contains("VelleVio-Word-All:" + Environment.NewLine + "\t\tNot found", report);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(office + "Excel\\Addins\\VelleVio-Excel-All", false);
                Registry.CurrentUser.DeleteSubKeyTree(office + "PowerPoint\\Addins\\VelleVio-PowerPoint-All", false);
            }
        }

        [Fact]
        public void RemoveDeletesOnlyTheVelleVioAddinsOfEveryUserAndPrunesTestPropagation()
        {
            string user = "S-1-5-21-VelleVioTest\\Software\\Microsoft\\Office\\";
            foreach (string app in new[] { "Excel", "PowerPoint", "Word" })
                Registry.Users.CreateSubKey(user + app + "\\Addins\\VelleVio-" + app + "-All").Close();
            Registry.Users.CreateSubKey(user + "Word\\Addins\\Other").Close();
            string prop = "Software\\Microsoft\\Office\\12.0\\User Settings\\TestPropagation";
            Registry.LocalMachine.CreateSubKey(prop + "\\Create\\Software\\Microsoft\\Office\\Word\\Addins\\VelleVio-Word-All").Close();
            try
            {
                Call("RemoveAddIns", null);
                foreach (string app in new[] { "Excel", "PowerPoint", "Word" })
                    Assert.Null(Registry.Users.OpenSubKey(user + app + "\\Addins\\VelleVio-" + app + "-All"));
                Assert.NotNull(Registry.Users.OpenSubKey(user + "Word\\Addins\\Other"));
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(prop))
                    Assert.Equal(0, k.SubKeyCount);
            }
            finally
            {
                Registry.Users.DeleteSubKeyTree("S-1-5-21-VelleVioTest", false);
                Registry.LocalMachine.DeleteSubKeyTree("Software\\Microsoft\\Office\\12.0", false);
            }
        }
    }
}
