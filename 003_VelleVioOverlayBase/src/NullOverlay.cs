/*
 * Decides, from an XML file next to the executable, which processes get an overlay that does
 * nothing, and can append entries to that file. The static constructor reads the file once into an
 * excluded list. Reading a file marked version 1.1 also refills a static included list. Every read
 * first compares the file's last-write time with a stored setting and logs an event when it
 * differs. CreateOverlay checks a window's process info against the excluded list and returns a
 * new instance on a match, or null otherwise. The other overlay members do nothing, return false
 * or report not visible.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using UTAPI;
using DraveZo;
using ObtaDor;
using DraleRix;
using TorneNex;


namespace VelleVioOverlayBase
{
    /// <summary>
    /// A null overlay, used to determine if overlays should be loaded for a particular window at startup.
    /// </summary>
    public class NullOverlay : IOverlay
    {
        /// <summary>
        /// GetOverlayInfo reports this identifier and version, so OverlayInfo comparisons see this
        /// type as "NullOverlay" at 1.0.
        /// </summary>
        const string identifier = "NullOverlay";
        const double version = 1.0;
                
        /// <summary>
        /// Returns the shared list itself, not a copy. Every read of a 1.1-format file clears and
        /// refills it.
        /// </summary>
        public static List<ProcessInfo> WhitelistedProcessInfo
        {
            get { return _whitelistedProcesses; }
        }

        /// <summary>
        /// AddProcessToNullOverlayList writes these fragments line by line. The 1.1 root tag
        /// carries the version attribute that ReadCurrentConfig checks to choose a parser.
        /// </summary>
        public const string xmlHeader = @"<?xml version=""1.0"" encoding=""UTF-8""?>";
        public const string rootHeader = @"<VelleVioOverlays>";
        public const string rootFooter = @"</VelleVioOverlays>";
        public const string rootHeader_1_1 = @"<VelleVioOverlays version=""1.1"">";
        public const string excludeHeader_1_1 = @"<ExcludedWindows>";
        public const string excludeFooter_1_1 = @"</ExcludedWindows>";
        public const string includeHeader_1_1 = @"<IncludedWindows>";
        public const string includeFooter_1_1 = @"</IncludedWindows>";

        private const string VELLEVIO_KEY = @"Software\SMART Technologies\VelleVio";
        private const string NULL_OVERLAY_CONFIG = "NullOverlayOptionsModifiedTimestamp";

        /// <summary>
        /// CreateOverlay matches against these excluded entries. Only Reinitialize replaces the
        /// list, so entries appended to the file take effect only after Reinitialize runs.
        /// </summary>
        private static List<ProcessInfo> _candidateProcesses;
        private static List<ProcessInfo> _whitelistedProcesses;

        public NullOverlay()
        {
        }

        /// <summary>
        /// Both lists are created before Reinitialize because reading a 1.1 file clears and refills
        /// the whitelist. A missing file leaves both lists empty.
        /// </summary>
        static NullOverlay()
        {
            _candidateProcesses = new List<ProcessInfo>();
            _whitelistedProcesses = new List<ProcessInfo>();

            Reinitialize();
        }

        /// <summary>
        /// Rereads the file and replaces the excluded list. The whitelist is refilled only when the
        /// file is in 1.1 format.
        /// </summary>
        public static void Reinitialize()
        {
            _candidateProcesses = ReadCurrentConfig();
        }

        /// <summary>
        /// Rereads the file rather than using the cached list, appends the entry without checking
        /// for duplicates, and rewrites the whole file in 1.1 format. The in-memory excluded list
        /// stays unchanged until Reinitialize.
        /// </summary>
        public static void AddProcessToNullOverlayList(ProcessInfo pi)
        {
            // Reading a 1.1 file here also reloads the whitelist, so the included section written
            // below matches the file's current contents. For a 1.0 or missing file, the whitelist
            // already in memory is written as it is.
            List<ProcessInfo> currentConfig = ReadCurrentConfig();

            // Add the new one
            currentConfig.Add(pi);

            // Rewrite the config file
            string configFilename = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "NullOverlayConfig.xml");
            // File.Create truncates any existing file, so the rewritten document replaces the old
            // one entirely instead of being merged with it.
            using (StreamWriter customNullOverlayFile = new StreamWriter(File.Create(configFilename), Encoding.UTF8))
            {
                customNullOverlayFile.WriteLine(xmlHeader);
                customNullOverlayFile.WriteLine(rootHeader_1_1);
            
                customNullOverlayFile.WriteLine(excludeHeader_1_1);
                foreach (ProcessInfo process in currentConfig)
                {
                    customNullOverlayFile.WriteLine(ProcessInfo.ToXmlString(process));
                }
                customNullOverlayFile.WriteLine(excludeFooter_1_1);
            
                customNullOverlayFile.WriteLine(includeHeader_1_1);
                foreach (ProcessInfo whitelistedProcess in _whitelistedProcesses)
                {
                    customNullOverlayFile.WriteLine(ProcessInfo.ToXmlString(whitelistedProcess));
                }
                customNullOverlayFile.WriteLine(includeFooter_1_1);
            
                customNullOverlayFile.Write(rootFooter);
                customNullOverlayFile.Close();
            }
        }

        /// <summary>
        /// Any exception from logging, loading or parsing is swallowed. Entries added before the
        /// failure are still returned, and a missing file yields an empty list.
        /// </summary>
        private static List<ProcessInfo> ReadCurrentConfig()
        {
            List<ProcessInfo> processInfoConfig = new List<ProcessInfo>();
            XmlDocument doc = new XmlDocument();
            string pathToConfig = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "NullOverlayConfig.xml");

            if (File.Exists(pathToConfig))
            {
                try
                {
                    // Runs before Load, so the timestamp is recorded even when the file then fails
                    // to parse.
                    LogFileHasChanged(pathToConfig);

                    doc.Load(pathToConfig);

                    XmlNode rootNode = doc.DocumentElement;
                    // Only a root attribute exactly equal to "1.1" selects the sectioned format. A
                    // missing or different value falls back to the 1.0 reader.
                    string version = rootNode.Attributes["version"] != null ? rootNode.Attributes["version"].Value : null;

                    if (version != null && version == "1.1")
                    {
                        ReadVersion1_1Config(doc, ref processInfoConfig);
                    }
                    else
                    {
                        ReadVersion1_0Config(doc, ref processInfoConfig);
                    }
                }
                catch (System.Exception)
                {
                }
            }

            return processInfoConfig;
        }

        /// <summary>
        /// Compares the hash of the file's last-write time with the hash stored in settings. On the
        /// first call nothing is stored, so the hash is saved without logging. Later, a different
        /// hash logs a configuration-changed event and saves the new value. A stored value that is
        /// not an int is left as it is, and nothing is logged.
        /// </summary>
        private static void LogFileHasChanged(string configFile)
        {
            object settingHashCodeObj = Settings.GetSettingValue(null, NullOverlay.NULL_OVERLAY_CONFIG, null);
            int newHashCode = File.GetLastWriteTime(configFile).GetHashCode();

            if (settingHashCodeObj == null)
            {
                //set the new settings for this initial configuration.
                Settings.SetSetting(null, NullOverlay.NULL_OVERLAY_CONFIG, newHashCode, false);
                return;
            }
            
            if (settingHashCodeObj is int)
            {
                int originalHashCode = (int)settingHashCodeObj;

                if (newHashCode != originalHashCode)
                {
                    Event e = new Event(UTEnum.Events.NullConfigurationChanged, UTEnum.Methods.NullOverlay);
                    e.log();

                    //set the new settings, now that we've logged the event.
                    Settings.SetSetting(null, NullOverlay.NULL_OVERLAY_CONFIG, newHashCode, false);
                }
            }
        }

        private static void ReadVersion1_0Config(XmlDocument doc, ref List<ProcessInfo> processInfoConfig)
        {
            // The 1.0 format treats ProcessInfo elements at any depth as excluded entries.
            // Elements for which FromXML returns null are skipped.
            foreach (XmlNode node in doc.SelectNodes("//ProcessInfo"))
            {
                ProcessInfo pi = ProcessInfo.FromXML(node);

                if (pi != null)
                {
                    processInfoConfig.Add(pi);
                }
            }
        }

        private static void ReadVersion1_1Config(XmlDocument doc, ref List<ProcessInfo> processInfoConfig)
        {
            // Only entries directly under ExcludedWindows count as excluded here. Null results
            // from FromXML are skipped.
            foreach (XmlNode node in doc.SelectNodes("/VelleVioOverlays/ExcludedWindows/ProcessInfo"))
            {
                ProcessInfo pi = ProcessInfo.FromXML(node);

                if (pi != null)
                {
                    processInfoConfig.Add(pi);
                }
            }
            // Included entries replace the contents of the static whitelist, not the returned
            // list, so each read reloads it from the file.
            _whitelistedProcesses.Clear();
            foreach (XmlNode node in doc.SelectNodes("/VelleVioOverlays/IncludedWindows/ProcessInfo"))
            {
                ProcessInfo pi = ProcessInfo.FromXML(node);

                if (pi != null)
                {
                    _whitelistedProcesses.Add(pi);
                }
            }
        }

        #region IOverlay Members

        /// <summary>
        /// Get the OverlayInfo
        /// </summary>
        /// <returns></returns>
        public OverlayInfo GetOverlayInfo()
        {
            return new OverlayInfo(identifier, version);
        }

        /// <summary>
        /// Creates an instance of an overlay suitable for the given window handle and process
        /// info
        /// </summary>
        /// <param name="helper">The OverlayHelper</param>
        /// <param name="processInfo">The process info instance</param>
        /// <param name="windowTracker">The window tracker</param>
        /// <returns>IOverlay instance, or Null if this overlay is not suitable for this window</returns>
        public IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
        {
            // Scans the excluded entries in order and stops at the first one that yields an
            // overlay. A null result tells the caller this window is not excluded.
            IOverlay overlay = null;

            foreach (ProcessInfo pi in _candidateProcesses)
            {
                if (pi.Matches(processInfo))
                {
                    // For this one process name, a match alone is not enough: the window name must
                    // also contain the given text. Otherwise the scan goes on to later entries.
                    if(processInfo.ProcessName != null && processInfo.ProcessName.Equals("TeacherTools"))
                    {
                        // SMART Response handle
                        if( processInfo.WindowName.Contains("SMART Response" ))
                        {
                            overlay = new NullOverlay();
                            break;
                        }
                    }
                    else
                    {
                        overlay = new NullOverlay();
                        break;
                    }
                }
            }

            return overlay;
        }

        public void Close()
        {
        }

        public void SetWndAttachedForeground(bool bIsForeground)
        {
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }

        public void SetToolbarState(ToolbarState state)
        {
        }

        public void SetOverlayMode(OverlayMode mode)
        {
        }

        public void ClearInk()
        {
        }

        public bool HasVisibleInk()
        {
            // Nothing on this overlay can hold ink, so the answer is fixed.
            return false;
        }

        public void OnNBTransparentModeChanged()
        {
        }

        public void SettingUpdated(string settingSubtype, object newValue)
        {
        }

        public void Configure(OverlayOptions opts)
        {
        }

        public void SetViewport(System.Windows.Rect viewport)
        {
        }

        #endregion

        #region IOverlay Members


        public void ShowVelleVioIsChangingLink()
        {
            //no eligibility message.
        }

        /// <summary>
        /// The bubble is never shown, so the callback, if one is given, is told at once that it is
        /// not visible.
        /// </summary>
        public void ShowVelleVioIsChangingBubble(VisibilityCallback callback)
        {
            if (callback != null)
                callback(false);
        }

        #endregion
    }
}
