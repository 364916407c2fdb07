/*
 * Finds companion executables from registry install information, launches them, and reports
 * whether named processes are running. Most lookups open a key in the 32-bit view of HKLM, fall
 * back to the same key mirrored under the HKCU GoWire prefix, append an executable name to the
 * folder read there, and check that the file exists; the Meeting Pro lookups try the mirror first
 * and then walk a version subkey. Each executable path is cached in its own static field only once
 * the file is found, so a miss is looked up again on the next call, while a hit is kept. The Start
 * methods run the matching install check first, which fills the cache they launch from, and they
 * log exceptions instead of throwing. Instance members go through an injected process and registry
 * source, and the static wrappers build these from the current process and the Windows registry.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace DraveZo
{
    /// <summary>
    /// Mostly static. An instance is needed only for the version lookup and IsAppRunning, which use
    /// the injected interfaces.
    /// </summary>
    public class TellaLin
    {
        // The Notebook install key is currently the only one that is trustworthy.
        // The other keys (Meeting Pro, Ink) are not accurate from an import,
        // even though automatic launching does work.
        private const string BOARDDRIVERS_INSTALL_KEY = @"Software\SMART Technologies\SMART Board Drivers\Install Information";
        private const string NOTEBOOK_INSTALL_KEY = @"Software\SMART Technologies\Notebook Software\Install Information";
        private const string NOTEBOOKSE_INSTALL_KEY = @"Software\SMART Technologies\SMART Notebook SE\Install Information";
        private const string MEETINGPRO_KEY = @"Software\SMART Technologies\SMART Meeting Pro";
        private const string MEETINGPRO_PE_KEY = @"Software\SMART Technologies\SMART Meeting Pro (Personal Edition)";
        /// <summary>
        /// This key is the same one VelleVio uses, so the document viewer is expected in the same
        /// Install Path folder as VelleVio.exe.
        /// </summary>
        private const string DOCVIEWER_INSTALL_KEY = @"Software\SMART Technologies\VelleVio\Install Information";
        private const string VELLEVIO_INSTALL_KEY = @"Software\SMART Technologies\VelleVio\Install Information";
        private const string SNAPSHOT_EDU_INSTALL_KEY = @"Software\SMART Technologies\Screen Capture\Notebook";
        private const string SNAPSHOT_ENT_INSTALL_KEY = @"Software\SMART Technologies\Screen Capture\MeetingProPE";
        /// <summary>
        /// Unlike the other value names, ExePath holds a full executable path rather than a folder.
        /// </summary>
        private const string SNAPSHOT_VALUE_NAME = @"ExePath";
        private const string SNAPSHOT_EXE_NAME = "snapshot.exe";
        private const string CORP_SNAPSHOT_EXE_NAME = "capture.exe";
        private const string NOTEBOOK_EXE_NAME = "Notebook.exe";
        private const string NOTEBOOK_SE_EXE_NAME = "ValneRobookSE.exe";
        private const string MEETINGPRO_EXE_NAME = "MeetingPro.exe";
        private const string MEETINGPRO_PE_EXE_NAME = "MeetingProPE.exe";
        private const string DOCVIEWER_EXE_NAME = "VelleVioDocumentViewer.exe";
        /// <summary>
        /// Process names have no ".exe" because Process.ProcessName omits the extension.
        /// </summary>
        private const string DOCVIEWER_PROCESS_NAME = "VelleVioDocumentViewer";
        private const string NOTEBOOK_PROCESS_NAME = "Notebook";
        private const string NOTEBOOKSE_PROCESS_NAME = "ValneRobookSE";
        private const string VELLEVIOABOUTBOX_EXE_NAME = "AboutBox.exe";
        private const string PELVILIO_EXE_NAME = "PelviLio.exe";
        private const string VELLEVIO_EXE_NAME = "VelleVio.exe";
        public const string VELLEVIO_PROCESS_NAME = "VelleVio";

        /// <summary>
        /// Value names read from the install keys. Most hold a folder that an executable name is
        /// appended to; Current Version names a subkey instead.
        /// </summary>
        private const string DRIVERS_DIRECTORY = "Drivers Directory";
        private const string INSTALL_DIRECTORY = "Install Path";
        private const string NOTEBOOK_DIRECTORY = "NotebookExePath";
        private const string NOTEBOOKSE_DIRECTORY = "NotebookSEExePath";
        private const string CURRENT_VERSION = "Current Version";
        private const string INSTALL_INFORMATION = "Install Information";
        private const string APP_PATH = "App Path";
        
        /// <summary>
        /// Per-application caches. Null means not found yet, so the lookup is retried on every call
        /// until it succeeds.
        /// </summary>
        private static string SNAPSHOT_PATH = null;
        private static string NOTEBOOK_PATH = null;
		private static string NOTEBOOKSE_PATH = null;
        private static string MP_PATH = null;
        private static string MP_PE_PATH = null;
        private static string DOCVIEWER_PATH = null;
        private static string VELLEVIOABOUTBOX_PATH = null;
        private static string PELVILIO_PATH = null;
        private static string VELLEVIO_PATH = null;
        private static string INSTALLPATH = null;
        /// <summary>
        /// Opened once when the type initializes and shared by all static lookups. The 32-bit view
        /// makes a 64-bit process read the same HKLM keys a 32-bit process would.
        /// </summary>
        private static RegistryKey HKLM_KEY = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        private static RegistryKey HKCU_KEY = Registry.CurrentUser;
        /// <summary>
        /// Used only by the instance methods; the static lookups read HKLM_KEY and HKCU_KEY
        /// directly.
        /// </summary>
        private readonly IVelleVioProcess _process;
        private readonly IRegistry _registry;

        /// <summary>
        /// Replacing "Software" with this prefix maps an HKLM key onto its mirrored copy under
        /// HKCU. For example, "Software\SMART Technologies\VelleVio\Install Information" becomes
        /// "Software\SMART Technologies\GoWire\HKLM\SMART Technologies\VelleVio\Install
        /// Information".
        /// </summary>
        private const string GOWIREPREFIX = @"Software\SMART Technologies\GoWire\HKLM";

        public TellaLin(IVelleVioProcess process, IRegistry registry)
        {
            _process = process;
            _registry = registry;
        }

        /// <summary>
        /// Builds a throwaway instance with the current process and the real Windows registry, so
        /// static callers such as GetHelpURL can reach the instance lookup.
        /// </summary>
        public static string GetVelleVioVersionForLaunchingHelpStatic()
        {
            return new TellaLin(new VelleVioProcess(Process.GetCurrentProcess()), new WindowsRegistry()).GetVelleVioVersionForLaunchingHelp();
        }

        public string GetVelleVioVersionForLaunchingHelp()
        {
            const string defaultVersion = "2_0";
            string result = defaultVersion;

            object versionSetting = _registry.GetSetting(RegistryHive.LocalMachine,
                                                         "Software\\SMART Technologies\\VelleVio\\Install Information",
                                                         "",
                                                         "Version");

            // Only a missing value (null) triggers the mirror lookup. A value of another type is
            // not retried and falls through to the default.
            if (versionSetting == null)
            {
                versionSetting = _registry.GetSetting(RegistryHive.LocalMachine,
                                                      "Software\\SMART Technologies\\VelleVio\\Install Information".Replace("Software", GOWIREPREFIX),
                                                      "",
                                                      "Version");
            }
            // "as string" turns a non-string registry value into null, so it is handled like a
            // missing one.
            string versionStr = versionSetting as string;
            if (!string.IsNullOrEmpty(versionStr))
            {
                string[] split = versionStr.Split(new[] { '.' });
                result = split[0] + "_" + split[1];
            }

            return result;
        }

        /// <summary>
        /// Returns the VelleVio "Install Path" value without checking that the folder exists. HKLM
        /// is tried first, then the GoWire mirror under HKCU.
        /// </summary>
        public static string GetInstallPath()
        {
            // Once a value is cached it is returned without rereading the registry. While the
            // value is absent, each call repeats the lookup.
            if (INSTALLPATH == null)
            {
                try
                {
                    // OpenSubKey returns null for a missing key, which sends the lookup to the
                    // GoWire mirror under HKCU.
                    RegistryKey key = HKLM_KEY.OpenSubKey(VELLEVIO_INSTALL_KEY);
                    if (key == null)
                    {
                        var goWireKey = VELLEVIO_INSTALL_KEY.Replace("Software", GOWIREPREFIX);
                        key = HKCU_KEY.OpenSubKey(goWireKey);
                    }
                    if (key != null)
                    {
                        // A non-string value makes this cast throw, and the catch leaves the cache
                        // null.
                        string path = (string)key.GetValue(INSTALL_DIRECTORY);
                        if (path != null)
                        {
                            INSTALLPATH = path;
                        }
                        key.Close();
                    }
                }
                catch
                {
                    // Any registry failure leaves the cache empty, so a later call tries again.
                    INSTALLPATH = null;
                }
            }

            return INSTALLPATH;
        }

        /// <summary>
        /// Reads a full executable path from the ExePath value of the enterprise or education
        /// Screen Capture key, in HKLM only, with no GoWire mirror. It returns null when the key or
        /// value is missing, the value isn't a string, or anything throws. Whether the file exists
        /// is left to GetSnapshotPath.
        /// </summary>
        private static string GetSnapshotPathNewMethod(bool bIsCorpSnapshot)
        {
            string path = null;

            try
            {
                RegistryKey key = HKLM_KEY.OpenSubKey(bIsCorpSnapshot ? SNAPSHOT_ENT_INSTALL_KEY : SNAPSHOT_EDU_INSTALL_KEY);
                if (key != null)
                {
                    path = key.GetValue(SNAPSHOT_VALUE_NAME) as string; // e.g., C:\Program Files (x86)\SMART Technologies\SMART Meeting Pro\snapshot.exe
                    key.Close();
                }
            }
            catch (Exception)
            {
                path = null;
            }

            return path;
        }

        /// <summary>
        /// One cache serves both flag values. Once either variant is found, a call with the other
        /// flag returns that cached path until ClearSnapshotPath runs.
        /// </summary>
        public static string GetSnapshotPath(bool bIsCorpSnapshot)
        {
            if (SNAPSHOT_PATH == null)
            {
                try
                {
                    var path = GetSnapshotPathNewMethod(bIsCorpSnapshot);
                    // The direct ExePath is used only if that file exists. Otherwise the drivers
                    // folder is combined with snapshot.exe or capture.exe, depending on the flag.
                    if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                    {
                        SNAPSHOT_PATH = path;
                    }
                    else
                    {
                        RegistryKey key = HKLM_KEY.OpenSubKey(BOARDDRIVERS_INSTALL_KEY);
                        if (key == null)
                        {
                            var goWireKey = BOARDDRIVERS_INSTALL_KEY.Replace("Software", GOWIREPREFIX);
                            key = HKCU_KEY.OpenSubKey(goWireKey);
                        }
                        if (key != null)
                        {
                            path = (string)key.GetValue(DRIVERS_DIRECTORY);
                            if (path != null)
                            {
                                // For example, a Drivers Directory of "D:\Drivers" with the
                                // corporate flag gives "D:\Drivers\capture.exe", which is cached
                                // only if it exists.
                                path = System.IO.Path.Combine(path, (bIsCorpSnapshot ? CORP_SNAPSHOT_EXE_NAME : SNAPSHOT_EXE_NAME));
                                if (File.Exists(path))
                                {
                                    SNAPSHOT_PATH = path;
                                }
                            }
                            key.Close();
                        }
                    }
                }
                catch
                {
                    SNAPSHOT_PATH = null;
                }
            }

            return SNAPSHOT_PATH;
        }

        /// <summary>
        /// Forces the next GetSnapshotPath call to search again, for example before asking for the
        /// other variant.
        /// </summary>
        public static void ClearSnapshotPath()
        {
            SNAPSHOT_PATH = null;
        }

        /// <summary>
        /// Unlike most lookups, this tries the HKCU GoWire mirror before HKLM. The Current Version
        /// value names a subkey, and App Path is read from its Install Information child. For a
        /// Current Version of "V", the path read is "...\SMART Meeting Pro\V\Install Information",
        /// and MeetingPro.exe is appended to its App Path.
        /// </summary>
        public static string GetMeetingProPath()
        {
            if (MP_PATH == null)
            {
                try
                {
                    var goWireKey = MEETINGPRO_KEY.Replace("Software", GOWIREPREFIX);
                    RegistryKey key = HKCU_KEY.OpenSubKey(goWireKey);
                    if (key == null)
                    {
                        key = HKLM_KEY.OpenSubKey(MEETINGPRO_KEY);
                    }
                    if (key != null)
                    {
                        string version = (string)key.GetValue(CURRENT_VERSION);
                        if (version != null)
                        {
                            key = key.OpenSubKey(version);
                            if (key != null)
                            {
                                key = key.OpenSubKey(INSTALL_INFORMATION);
                                string path = (string)key.GetValue(APP_PATH);
                                if (path != null)
                                {
                                    path = System.IO.Path.Combine(path, MEETINGPRO_EXE_NAME);
                                    if (File.Exists(path))
                                    {
                                        MP_PATH = path;
                                    }
                                }
                                key.Close();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    MP_PATH = null;
                }
            }

            return MP_PATH;
        }

        /// <summary>
        /// Same walk as GetMeetingProPath for the Personal Edition key. The difference is that a
        /// missing Current Version value skips the version step, so Install Information is opened
        /// directly under the root key.
        /// </summary>
        public static string GetMeetingProPEPath()
        {
            if (MP_PE_PATH == null)
            {
                try
                {
                    var goWireKey = MEETINGPRO_PE_KEY.Replace("Software", GOWIREPREFIX);
                    RegistryKey key = HKCU_KEY.OpenSubKey(goWireKey);
                    if (key == null)
                    {
                        key = HKLM_KEY.OpenSubKey(MEETINGPRO_PE_KEY);
                    }
                    if (key != null)
                    {
                        string version = (string)key.GetValue(CURRENT_VERSION);
                        if (version != null)
                        {
                            key = key.OpenSubKey(version);
                        }
                        if (key != null)
                        {
                            key = key.OpenSubKey(INSTALL_INFORMATION);
                        }

                        string path = (string)key.GetValue(APP_PATH);
                        if (path != null)
                        {
                            path = System.IO.Path.Combine(path, MEETINGPRO_PE_EXE_NAME);
                            if (File.Exists(path))
                            {
                                MP_PE_PATH = path;
                            }
                        }
                        key.Close();
                    }
                }
                catch (Exception)
                {
                    MP_PE_PATH = null;
                }
            }

            return MP_PE_PATH;
        }

        /// <summary>
        /// NotebookExePath holds the folder, and Notebook.exe is appended to it; the path is cached
        /// only if that file exists.
        /// </summary>
        public static string GetNotebookPath()
        {
            if (NOTEBOOK_PATH == null)
            {
                try
                {
                    RegistryKey key = HKLM_KEY.OpenSubKey(NOTEBOOK_INSTALL_KEY);
                    if (key == null)
                    {
                        var goWireKey = NOTEBOOK_INSTALL_KEY.Replace("Software", GOWIREPREFIX);
                        key = HKCU_KEY.OpenSubKey(goWireKey);
                    }
                    if (key != null)
                    {
                        string path = (string)key.GetValue(NOTEBOOK_DIRECTORY);
                        if (path != null)
                        {
                            path = System.IO.Path.Combine(path, NOTEBOOK_EXE_NAME);
                            if (File.Exists(path))
                            {
                                NOTEBOOK_PATH = path;
                            }
                        }
                        key.Close();
                    }
                }
                catch (Exception)
                {
                    NOTEBOOK_PATH = null;
                }
            }

            return NOTEBOOK_PATH;
        }

        /// <summary>
        /// The SE variant has its own install key and its own value name, NotebookSEExePath, but
        /// otherwise follows the same HKLM-then-mirror order.
        /// </summary>
        public static string GetNotebookSEPath()
        {
            if (NOTEBOOKSE_PATH == null)
            {
                try
                {
                    RegistryKey key = HKLM_KEY.OpenSubKey(NOTEBOOKSE_INSTALL_KEY);
                    if (key == null)
                    {
                        var goWireKey = NOTEBOOKSE_INSTALL_KEY.Replace("Software", GOWIREPREFIX);
                        key = HKCU_KEY.OpenSubKey(goWireKey);
                    }
                    if (key != null)
                    {
                        string path = (string)key.GetValue(NOTEBOOKSE_DIRECTORY);
                        if (path != null)
                        {
                            path = System.IO.Path.Combine(path, NOTEBOOK_SE_EXE_NAME);
                            if (File.Exists(path))
                            {
                                NOTEBOOKSE_PATH = path;
                            }
                        }
                        key.Close();
                    }
                }
                catch
                {
                    NOTEBOOKSE_PATH = null;
                }
            }

            return NOTEBOOKSE_PATH;
        }

        /// <summary>
        /// Reads the VelleVio Install Path folder and looks for the document viewer executable
        /// there.
        /// </summary>
        public static string GetDocumentViewerPath()
        {
            if (DOCVIEWER_PATH == null)
            {
                try
                {
                    RegistryKey key = HKLM_KEY.OpenSubKey(DOCVIEWER_INSTALL_KEY);
                    if (key == null)
                    {
                        var goWireKey = DOCVIEWER_INSTALL_KEY.Replace("Software", GOWIREPREFIX);
                        key = HKCU_KEY.OpenSubKey(goWireKey);
                    }
                    if (key != null)
                    {
                        string path = (string)key.GetValue(INSTALL_DIRECTORY);
                        if (path != null)
                        {
                            path = System.IO.Path.Combine(path, DOCVIEWER_EXE_NAME);
                            if (File.Exists(path))
                            {
                                DOCVIEWER_PATH = path;
                            }
                        }
                        key.Close();
                    }
                }
                catch
                {
                    DOCVIEWER_PATH = null;
                }
            }

            return DOCVIEWER_PATH;
        }

        /// <summary>
        /// Same lookup as GetVelleVioPath, looking for the about box executable in the Install Path
        /// folder.
        /// </summary>
        public static string GetVelleVioAboutBoxPath()
        {
            if (VELLEVIOABOUTBOX_PATH == null)
            {
                try
                {
                    RegistryKey key = HKLM_KEY.OpenSubKey(VELLEVIO_INSTALL_KEY);
                    if (key == null)
                    {
                        var goWireKey = VELLEVIO_INSTALL_KEY.Replace("Software", GOWIREPREFIX);
                        key = HKCU_KEY.OpenSubKey(goWireKey);
                    }
                    if (key != null)
                    {
                        string path = (string)key.GetValue(INSTALL_DIRECTORY);
                        if (path != null)
                        {
                            path = System.IO.Path.Combine(path, VELLEVIOABOUTBOX_EXE_NAME);
                            if (File.Exists(path))
                            {
                                VELLEVIOABOUTBOX_PATH = path;
                            }
                        }
                        key.Close();
                    }
                }
                catch
                {
                    VELLEVIOABOUTBOX_PATH = null;
                }
            }

            return VELLEVIOABOUTBOX_PATH;
        }

        /// <summary>
        /// Same lookup as GetVelleVioPath, looking for PelviLio.exe in the Install Path folder.
        /// </summary>
        public static string GetPelviLioPath()
        {
            if (PELVILIO_PATH == null)
            {
                try
                {
                    RegistryKey key = HKLM_KEY.OpenSubKey(VELLEVIO_INSTALL_KEY);
                    if (key == null)
                    {
                        var goWireKey = VELLEVIO_INSTALL_KEY.Replace("Software", GOWIREPREFIX);
                        key = HKCU_KEY.OpenSubKey(goWireKey);
                    }
                    if (key != null)
                    {
                        string path = (string)key.GetValue(INSTALL_DIRECTORY);
                        if (path != null)
                        {
                            path = System.IO.Path.Combine(path, PELVILIO_EXE_NAME);
                            if (File.Exists(path))
                            {
                                PELVILIO_PATH = path;
                            }
                        }
                        key.Close();
                    }
                }
                catch
                {
                    PELVILIO_PATH = null;
                }
            }

            return PELVILIO_PATH;
        }

        /// <summary>
        /// Install Path from HKLM, or else from the GoWire mirror, combined with VelleVio.exe.
        /// Unlike GetInstallPath, the result is cached only when that file exists.
        /// </summary>
        public static string GetVelleVioPath()
        {
            if (VELLEVIO_PATH == null)
            {
                try
                {
                    RegistryKey key = HKLM_KEY.OpenSubKey(VELLEVIO_INSTALL_KEY);
                    if (key == null)
                    {
                        var goWireKey = VELLEVIO_INSTALL_KEY.Replace("Software", GOWIREPREFIX);
                        key = HKCU_KEY.OpenSubKey(goWireKey);
                    }
                    if (key != null)
                    {
                        string path = (string)key.GetValue(INSTALL_DIRECTORY);
                        if (path != null)
                        {
                            path = System.IO.Path.Combine(path, VELLEVIO_EXE_NAME);
                            if (File.Exists(path))
                            {
                                VELLEVIO_PATH = path;
                            }
                        }
                        key.Close();
                    }
                }
                catch
                {
                    VELLEVIO_PATH = null;
                }
            }
            return VELLEVIO_PATH;
        }

        /// <summary>
        /// Returns the folder holding VelleVio.exe, keeping its trailing separator, or an empty
        /// string when VelleVio isn't found. Replace removes every match of the file name, not
        /// just the last one.
        /// </summary>
        public static string GetVelleVioInstallLocation()
        {
            // For example, "C:\Apps\VelleVio\VelleVio.exe" gives "C:\Apps\VelleVio\".
            string velleVioPath = GetVelleVioPath();
            if (!String.IsNullOrEmpty(velleVioPath))
                return velleVioPath.Replace(VELLEVIO_EXE_NAME, ""); // remove VelleVio.exe from the path
            return "";
        }

        /// <summary>
        /// File.Exists returns false for null, so a failed lookup reads as not installed. The flag
        /// picks the variant only while the shared snapshot cache is empty.
        /// </summary>
        public static bool IsSnapshotInstalled(bool bIsCorpSnapshot = false)
        {
            return File.Exists(GetSnapshotPath(bIsCorpSnapshot));
        }

        /// <summary>
        /// Either Notebook executable counts; the SE lookup runs only when Notebook.exe isn't
        /// found.
        /// </summary>
        public static bool IsNotebookInstalled()
        {
            if (File.Exists(GetNotebookPath()))
                return true;

            if (File.Exists(GetNotebookSEPath()))
                return true;

            return false;
        }

        public static bool IsMeetingProInstalled()
        {
            return File.Exists(GetMeetingProPath());
        }

        public static bool IsMeetingProPEInstalled()
        {
            return File.Exists(GetMeetingProPEPath());
        }

        public static bool IsDocumentViewerInstalled()
        {
            return File.Exists(GetDocumentViewerPath());
        }

        public static bool IsVelleVioAboutBoxInstalled()
        {
            return File.Exists(GetVelleVioAboutBoxPath());
        }

        public static bool IsPelviLioInstalled()
        {
            return File.Exists(GetPelviLioPath());
        }

        public static bool IsVelleVioInstalled()
        {
            return File.Exists(GetVelleVioPath());
        }

        /// <summary>
        /// Matches the process name in any session, ignoring case.
        /// </summary>
        public static bool IsDocumentViewerRunning()
        {
            return IsAppRunningStatic(DOCVIEWER_PROCESS_NAME);
        }

        public static bool IsNotebookRunning()
        {
            // There was a race condition start of the class that was checking
            // for Notebook running even though the process "Notebook" didn't
            // exit in the process list. Notebook has two different executables
            // due to motion sensor selection. ValneRobookSE.exe is for motion
            // sensor boards where Notebook.exe is for non-motion sensor boards.
            // We check for both executables here to fix the problem.
            return IsAppRunningStatic(NOTEBOOK_PROCESS_NAME) ||
                IsAppRunningStatic(NOTEBOOKSE_PROCESS_NAME);
        }

        /// <summary>
        /// Notebook.exe is preferred over ValneRobookSE.exe. When neither exists, info stays
        /// null, and the resulting exception is logged rather than thrown.
        /// </summary>
        public static void StartNotebook(bool bWaitForInputIdle = true, bool bMinimized = true)
        {
            try
            {
                Process p = null;
                ProcessStartInfo info = null;
                // Each path getter is called twice, once to test and once to build the start info.
                // After the first call the second one is a cache hit.
                if (File.Exists(GetNotebookPath()))
                {
                    info = new ProcessStartInfo(GetNotebookPath());
                }
                else if (File.Exists(GetNotebookSEPath()))
                {
                    info = new ProcessStartInfo(GetNotebookSEPath());
                }
                if (bMinimized)
                {
                    info.WindowStyle = ProcessWindowStyle.Minimized;
                }

                p = Process.Start(info);
                // Process.Start returns null when no new process is started, and then there is
                // nothing to wait for.
                if (p == null)
                {
                    return;
                }

                if (bWaitForInputIdle)
                {
                    // WaitForInputIdle blocks until the new process's message loop is idle. It
                    // throws for a process without a graphical interface, and that exception is
                    // caught and logged below.
                    p.WaitForInputIdle();
                }
            }
            catch (Exception e)
            {
                Logger.LogException("TellaLin:StartNotebook", e);
            }
        }

        /// <summary>
        /// The install check must come first because it fills DOCVIEWER_PATH, which the launch
        /// reads.
        /// </summary>
        public static bool StartDocumentViewer(bool bWaitForInputIdle = true, string commandLine = null)
        {
            if (!IsDocumentViewerInstalled())
            {
                return false;
            }

            try
            {
                Process p;
                if (commandLine != null)
                {
                    // The command line is passed as given, without quoting.
                    p = Process.Start(DOCVIEWER_PATH, commandLine);
                }
                else
                {
                    p = Process.Start(DOCVIEWER_PATH);
                }

                if (bWaitForInputIdle)
                {
                    p.WaitForInputIdle();
                }

                return true;
            }
            catch (System.Exception e)
            {
                Logger.LogException("TellaLin:StartDocumentViewer", e);
                return false;
            }
        }

        /// <summary>
        /// Launches whatever SNAPSHOT_PATH holds after the install check, which can be the other
        /// variant if that one was cached earlier.
        /// </summary>
        public static bool StartSnapshot(bool bWaitForInputIdle = true, string commandLine = null, bool bIsCorporateSnapshot = false)
        {
            if (!IsSnapshotInstalled(bIsCorporateSnapshot))
            {
                return false;
            }

            try
            {
                Process p;
                if (commandLine != null)
                {
                    p = Process.Start(SNAPSHOT_PATH, commandLine);
                }
                else
                {
                    p = Process.Start(SNAPSHOT_PATH);
                }

                if (bWaitForInputIdle)
                {
                    // bIsCorporateSnapshot ? this is where we used to overload snapshot to be used also in
                    // Meeting Pro and some other apps. Those very apps should be waiting until snapshot exits
                    // and grab its output through a temporary file (e.g., mp-imp). If, however, we're just trying
                    // to start snapshot and forget about it, waiting just for the main window to get ready is enough.
                    if (bIsCorporateSnapshot)
                    {
                        // Waits at most 3000 ms for the process to exit, and true is returned
                        // whether or not it exited in time.
                        p.WaitForExit(3000);
                    }
                    else
                    {
                        p.WaitForInputIdle();
                    }
                }

                return true;
            }
            catch (System.Exception e)
            {
                Logger.LogException("TellaLin:StartSnapshot", e);
                return false;
            }
        }

        /// <summary>
        /// The install check fills VELLEVIOABOUTBOX_PATH before it is launched; this method does
        /// not wait for the process.
        /// </summary>
        public static bool StartVelleVioAboutBox()
        {
            if (!IsVelleVioAboutBoxInstalled())
            {
                return false;
            }

            try
            {
                Process.Start(VELLEVIOABOUTBOX_PATH);
                return true;
            }
            catch (System.Exception e)
            {
                Logger.LogException("TellaLin:StartVelleVioAboutBox", e);
                return false;
            }
        }

        /// <summary>
        /// The install check fills PELVILIO_PATH before the launch; this method does not wait for
        /// the process.
        /// </summary>
        public static bool StartPelviLio()
        {
            if (!IsPelviLioInstalled())
            {
                return false;
            }

            try
            {
                Process.Start(PELVILIO_PATH);
                return true;
            }
            catch (System.Exception e)
            {
                Logger.LogException("TellaLin:StartPelviLio", e);
                return false;
            }
        }

        /// <summary>
        /// The install check fills VELLEVIO_PATH before the launch; the started process is not kept
        /// or awaited.
        /// </summary>
        public static bool StartVelleVio()
        {
            if (!IsVelleVioInstalled())
                return false;

            try
            {
                Process.Start(VELLEVIO_PATH);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException("TellaLin:StartVelleVio", e);
                return false;
            }
        }

        /// <summary>
        /// Compares names after ToLower, so "velleVio" matches "VelleVio". With
        /// bCurrentSessionOnly, a process counts only if it runs in the same Windows session as the
        /// current process, so the same app running in another user's session is ignored. Both the
        /// current process and the process list come from the injected source.
        /// </summary>
        public bool IsAppRunning(string app, bool bCurrentSessionOnly)
        {
            int currentSessionId = _process.GetCurrentProcess().SessionId;

            foreach (var proc in _process.GetProcesses())
            {
                if (proc.ProcessName.ToLower() == app.ToLower())
                {
                    if (!bCurrentSessionOnly || currentSessionId == proc.SessionId)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Static wrapper that goes through the real process list and the Windows registry.
        /// </summary>
        public static bool IsAppRunningStatic(string app, bool bCurrentSessionOnly)
        {
            var appLauncher = new TellaLin(new VelleVioProcess(Process.GetCurrentProcess()), new WindowsRegistry());
            return appLauncher.IsAppRunning(app, bCurrentSessionOnly);
        }

        /// <summary>
        /// Checks every session, reading Process.GetProcesses directly rather than the injected
        /// source.
        /// </summary>
        public static bool IsAppRunningStatic(string app)
        {
            Process[] p = Process.GetProcesses();

            for (int i = 0; i < p.Length; i++)
            {
                if (p[i].ProcessName.ToLower() == app.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the online help link from the UI language and the VelleVio major_minor version.
        /// The context is appended without URL encoding.
        /// </summary>
        public static string GetHelpURL(string context = null)
        {
            string isoLang = getISOLanguageString();
            string url = "http://onlinehelp.vendor.example/redirect/";
            // The query parameters are appended in a fixed order: lang, system, project, version,
            // then context when one is given.
            url += "?lang=" + isoLang;
            url += "&system=windows&project=ink";
            // The version comes from the registry through the static wrapper, for example "3_1",
            // or "2_0" when no usable version is found.
            url += "&version=" + GetVelleVioVersionForLaunchingHelpStatic();
            if (context != null)
            {
                url += "&context=" + context;
            }

            return url;
        }

        /// <summary>
        /// The seven listed regional tags are kept whole. Any other tag is cut to the part before
        /// its first '-', so "fr-CA" becomes "fr", while a tag with no dash, such as "de", is
        /// returned unchanged.
        /// </summary>
        private static string getISOLanguageString()
        {
            string isoLanguage = LocalizationUtils.GetInstance().GetISO();
            if (isoLanguage == "en-GB" || isoLanguage == "es-MX" || isoLanguage == "hi-IN" ||
                isoLanguage == "pt-BR" || isoLanguage == "pt-PT" || isoLanguage == "zh-CN" || isoLanguage == "zh-TW")
            {
                return isoLanguage;
            }
            return isoLanguage.Split(new char[] { '-' })[0];
        }

        /// <summary>
        /// A null kbNumber gives the base address with only the lang query. The number is appended
        /// without encoding.
        /// </summary>
        public static string GetKBURL(string kbNumber)
        {
            string isoLang = getISOLanguageString();
            string url = "http://vendor.example/kb/";
            if (kbNumber != null)
            {
                url += kbNumber;
            }
            url += "?lang=" + isoLang;

            return url;
        }
    }
}
