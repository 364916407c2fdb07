using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DraveZo;
using VelleVioOverlayBase;
using Xunit;

namespace VelleVio.Tests
{
    public class NullOverlayTests : IDisposable
    {
        private static readonly string ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NullOverlayConfig.xml");

        private static ProcessInfo Window(string process, string title = "Untitled")
        {
            return new ProcessInfo { ProcessName = process, ClassName = "MainWnd", WindowName = title };
        }

        private static bool Excluded(ProcessInfo window)
        {
            return new NullOverlay().CreateOverlay(null, window, null) is NullOverlay;
        }

        public void Dispose()
        {
            File.Delete(ConfigFile);
            NullOverlay.Reinitialize();
        }

        [Fact]
        public void Version10FileExcludesItsProcessesAtAnyDepth()
        {
            File.WriteAllText(ConfigFile, "<VelleVioOverlays><Group><ProcessInfo ProcessName=\"NOTEPAD\" /></Group><ProcessInfo /></VelleVioOverlays>");
            NullOverlay.Reinitialize();

            Assert.True(Excluded(Window("notepad")));
            Assert.False(Excluded(Window("calc")));
        }

        [Fact]
        public void Version11FileSeparatesExcludedFromIncludedWindows()
        {
            File.WriteAllText(ConfigFile, "<VelleVioOverlays version=\"1.1\"><ExcludedWindows><ProcessInfo ProcessName=\"TeacherTools\" /><ProcessInfo ClassName=\"MainWnd\" WindowName=\"Secret\" /></ExcludedWindows>"
                + "<IncludedWindows><ProcessInfo ProcessName=\"winword\" /></IncludedWindows><ProcessInfo ProcessName=\"stray\" /></VelleVioOverlays>");
            NullOverlay.Reinitialize();

            Assert.True(Excluded(Window("any", "Secret")));
            Assert.False(Excluded(Window("stray")));
            Assert.False(Excluded(Window("winword")));
            Assert.Contains(NullOverlay.WhitelistedProcessInfo, p => p.ProcessName == "winword");
            // TeacherTools is left alone unless its window is SMART Response.
            Assert.False(Excluded(Window("TeacherTools", "Gradebook")));
            Assert.True(Excluded(Window("TeacherTools", "SMART Response - Class")));
        }

        [Fact]
        public void AddedProcessIsWrittenInVersion11LayoutWithTheEntriesAlreadyThere()
        {
            File.WriteAllText(ConfigFile, "<VelleVioOverlays><ProcessInfo ProcessName=\"notepad\" /></VelleVioOverlays>");

            NullOverlay.AddProcessToNullOverlayList(Window("mspaint", "a <b> & \"c\""));
            NullOverlay.Reinitialize();

            Assert.Contains("version=\"1.1\"", File.ReadAllText(ConfigFile));
            Assert.True(Excluded(Window("notepad")));
            Assert.True(Excluded(Window("mspaint", "a <b> & \"c\"")));
            Assert.False(Excluded(Window("mspaint", "other")));
        }

        [Fact]
        public void IncludedWindowsAreWrittenOnceHoweverOftenAProcessIsAdded()
        {
            File.WriteAllText(ConfigFile, "<VelleVioOverlays version=\"1.1\"><ExcludedWindows /><IncludedWindows><ProcessInfo ProcessName=\"winword\" /></IncludedWindows></VelleVioOverlays>");
            NullOverlay.Reinitialize();

            NullOverlay.AddProcessToNullOverlayList(Window("notepad"));
            NullOverlay.AddProcessToNullOverlayList(Window("mspaint"));

            Assert.Single(Regex.Matches(File.ReadAllText(ConfigFile), "winword"));
            Assert.Single(NullOverlay.WhitelistedProcessInfo);
        }

        [Fact]
        public void OverlayInfoIsNewerOnlyForTheSameIdentifier()
        {
            OverlayInfo current = new NullOverlay().GetOverlayInfo();

            Assert.True(new OverlayInfo("NullOverlay", 1.5).IsNewerThan(current));
            Assert.False(new OverlayInfo("NullOverlay", 1.0).IsNewerThan(current));
            Assert.False(new OverlayInfo("Other", 9.0).IsNewerThan(current));
            Assert.True(new OverlayInfo(null).HasSameIdentifier(new OverlayInfo(null)));
            Assert.False(new OverlayInfo(null).HasSameIdentifier(new OverlayInfo("NullOverlay")));
            Assert.Equal(new OverlayInfo("NullOverlay", 1.0), current);
        }
    }
}
