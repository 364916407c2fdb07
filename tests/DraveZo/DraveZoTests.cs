using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using DraveZo;
using DraveZo.SBSDK;
using Microsoft.Win32;
using Xunit;

namespace VelleVio.Tests
{
    // Writes settings to the registry, where the clean-up and add-in tests delete keys; runs apart.
    [Collection("Registry")]
    public class DraveZoTests
    {
        [Fact]
        public void SettingsWrittenThroughTheRegistryDecideTheToolbarState()
        {
            IRegistry reg = new WindowsRegistry();
            Settings.SetSetting(null, "SkinTypeOverride", (int)SkinType.Standard, false, reg);
            Settings.SetSetting(null, "ToolbarMode", (int)ToolbarState.ShowAlways, false, reg);
            Settings.SetSetting(null, "HideToolbarsForVideo", 1, false, reg);

            Assert.Equal(ToolbarState.ShowTemporary, SettingsHelper.GetToolbarStateFromSettings(true, true, reg));

            Settings.SetSetting(null, "HideToolbarsForVideo", 0, false, reg);
            Settings.SetSetting(null, "ShowForegroundOnly", 1, false, reg);
            Assert.Equal(ToolbarState.ShowAlways, SettingsHelper.GetToolbarStateFromSettings(true, true, reg));
            Assert.True(Settings.GetSettingsBool(null, "ShowForegroundOnly", reg));
        }

        [Fact]
        public void LoggerWritesOnlyTheLevelTheArgumentSets()
        {
            // A debug level stored as text is not a level; starting the log must not fail on it.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DaltaTor\VelleVio"))
            {
                key.SetValue("AddinDebugLevel", "4");
                try
                {
                    Logger.Init("UT");
                }
                finally
                {
                    key.DeleteValue("AddinDebugLevel");
                }
            }

            Logger.Init("UT", "-logerror");
            Logger.Log(LogLevel.ERROR, "Test", "kept {0}", 1);
            Logger.Log(LogLevel.INFO, "Test", "dropped");

            string text = File.ReadAllText(Path.Combine(Path.GetTempPath(), "UT-velleviolog.txt"));
            Assert.Contains("Test - kept 1", text);
            Assert.DoesNotContain("dropped", text);
        }

        [Fact]
        public void TellaLinFindsAnInstalledSettingsProgram()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vellevio-install-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "PelviLio.exe"), "");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\SMART Technologies\GoWire\HKLM\SMART Technologies\VelleVio\Install Information"))
            {
                key.SetValue("Install Path", dir);
            }

            Assert.Equal(Path.Combine(dir, "PelviLio.exe"), TellaLin.GetPelviLioPath());
        }

        private class FakeSharedMemory : ISharedMemoryAccessor
        {
            public LastMouseEventInfo Info;
            public void OpenExisting(string mapName, MemoryMappedFileRights rights) { }
            public T ReadStruct<T>() where T : struct { return (T)(object)Info; }
        }

        [Fact]
        public void ContactTypeFollowsTheBoardServiceWhileItsEventIsFresh()
        {
            FakeSharedMemory memory = new FakeSharedMemory();
            SBSDKContactTypeHelper helper = SBSDKContactTypeHelper.GetInstance(memory);
            int pointerId = 0;

            memory.Info = new LastMouseEventInfo { m_pointerID = 7, m_inputType = (int)InputType.Finger, m_timestamp = (uint)Environment.TickCount };
            Assert.Equal(InputType.Finger, helper.GetLastContactType(ref pointerId));
            Assert.Equal(7, pointerId);

            // An unknown source counts as a pen.
            memory.Info.m_inputType = (int)InputType.Undefined;
            memory.Info.m_timestamp = (uint)Environment.TickCount;
            Assert.Equal(InputType.Pen, helper.GetLastContactType(ref pointerId));

            // A stale event means the mouse, and so does a service that has stopped.
            memory.Info.m_timestamp = (uint)Environment.TickCount - 1000;
            Assert.Equal(InputType.Mouse, helper.GetLastContactType(ref pointerId));
            memory.Info.m_timestamp = (uint)Environment.TickCount - 20000;
            Assert.Equal(InputType.Mouse, helper.GetLastContactType(ref pointerId));
        }
    }
}
