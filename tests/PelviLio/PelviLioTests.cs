using System.Collections.Generic;
using Microsoft.Win32;
using PelviLio;
using PrinoVia;
using Xunit;

namespace VelleVio.Tests
{
    [Collection("Registry")]
    public class PelviLioTests
    {
        private class FakeApp : ISingleInstanceApp
        {
            public bool SignalExternalCommandLineArgs(IList<string> args) { return true; }
        }

        [Fact]
        public void SecondInstanceFindsTheFirst()
        {
            try
            {
                Assert.True(SingleInstance<FakeApp>.InitializeAsFirstInstance("PelviLioTest"));
                // The second start finds the mutex taken and hands its arguments to the first.
                Assert.False(SingleInstance<FakeApp>.InitializeAsFirstInstance("PelviLioTest"));
            }
            finally
            {
                SingleInstance<FakeApp>.Cleanup();
            }
        }

        [Fact]
        public void TroubleshootingCountsAnAddinOnlyWithLoadBehavior3()
        {
            string path = @"Software\Microsoft\Office\Excel\Addins\VelleVio-Excel-All";
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path)) key.SetValue("LoadBehavior", 3);
                Assert.True(OfficeAddinUtils.HasAddinForOfficeApplication(OfficeAddinUtils.OfficeApp.Excel));
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path)) key.SetValue("LoadBehavior", 2);
                Assert.False(OfficeAddinUtils.HasAddinForOfficeApplication(OfficeAddinUtils.OfficeApp.Excel));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }
    }
}
