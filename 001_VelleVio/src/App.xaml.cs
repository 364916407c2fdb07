using System;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;
using System.IO.MemoryMappedFiles;
using Microsoft.Win32;
using DraveZo;
using UTAPI;
using System.Threading;
using System.Windows.Threading;
using ObtaDor;

namespace VelleVio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Thread responsible for mouse hook message handling
        /// </summary>
        private Thread m_mousehookThread;

        private MemoryMappedFile m_mmfShutdownFlag;

        /// <summary>
        /// Global mouse hook object for monitoring toolbar autohide
        /// </summary>
        private MouseHook m_globalMouseHook;


        #region Event Handlers
        /// <summary>
        /// If an unhandled exception is raised by WPF, this method will be called to handle it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // If there is an unhandled exception, something bad has happened. We should log this exception
            // and shutdown the application (Closing SI might cause Oxford effects to stay behind, but at least
            // it wont hang the whole machine).
            // The exception case was seen on 1stTouch boards when application exit is called.

            Logger.LogException(MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name, e.Exception);

            // Dont write to the event log for xp machines
            if (!OSUtilities.IsWindowsXP())
            {
                // Logging through Logger happens on every OS; only the event log and tracking
                // report are skipped on XP. e.Handled stays false, so the exception still reaches
                // WPF's default handling after this method returns.
                string strException = "VelleVio Application DispatcherUnhandledException";

                if (e.Exception != null)
                {
                    strException += "\n\nException Source: " + e.Exception.Source;
                    strException += "\nException Message: " + e.Exception.Message;
                    strException += "\nException StackTrace:\n" + e.Exception.StackTrace;
                    strException += "\nException TargetSite:\n   " + Convert.ToString(e.Exception.TargetSite);

                    if (e.Exception.InnerException != null)
                    {
                        strException += "\n\nInnerException Source: " + e.Exception.InnerException.Source;
                        strException += "\nInnerException Message: " + e.Exception.InnerException.Message;
                        strException += "\nInnerException StackTrace:\n" + e.Exception.InnerException.StackTrace;
                        strException += "\nInnerException TargetSite:\n   " + Convert.ToString(e.Exception.InnerException.TargetSite);
                    }
                }

                // Write to the event log
                EventLogEntryType eLog = EventLogEntryType.Error;
                try
                {
                    // If the event log write throws, the usage-tracking error event is skipped
                    // too, because both are in the same try.
                    EventLog.WriteEntry("VelleVio (Program Log)", strException, eLog);
                    UTAPI.Event errorEvent = new UTAPI.Event(UTEnum.Events.RUNTIME_ERROR, UTEnum.Methods.LOG);
                    errorEvent.push(UTEnum.Params.RUNTIME_ERROR_TYPE, strException);
                    errorEvent.log();
                }
                catch (Exception exc)
                {
                    // There may be a security exception. Ignore it.
                }
            }
        }

        /// <summary>
        /// Handles startup: checks for other running instances, creates the hidden owner window and reads the startup settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Application_Startup(object sender, StartupEventArgs e)
        {
            // This runs before the duplicate check, so even an instance that is about to end
            // itself installs the add-ins first.
            InstallOfficeAddins();

            Process currentProcess = Process.GetCurrentProcess();
            Process[] allProcesses = Process.GetProcesses();

            // Duplicates are judged per session, so each logged-on user keeps one copy of their
            // own.
            ApplicationSessionId = currentProcess.SessionId;

            // "-stop" is honoured only as the sole argument, and only when another copy of this
            // program is running in the same session. The loop stops at the first match because
            // the shared flag covers every instance at once.
            if (e.Args.Length == 1 && e.Args[0] != null && e.Args[0] == "-stop")
            {
                foreach (Process process in allProcesses)
                {
                    if (process.ProcessName.ToLower() == currentProcess.ProcessName.ToLower() &&
                        process.Id != currentProcess.Id &&
                        process.SessionId == currentProcess.SessionId &&
                        process.MainModule.ModuleName == currentProcess.MainModule.ModuleName)
                    {
                        KillAllRunningInstances();
                        // Exit the app, there's no need to proceed with startup
                        Application.Current.Shutdown();
                        return;
                    }
                }
            }

            foreach (Process process in allProcesses)
            {
                if (process.ProcessName.ToLower() == currentProcess.ProcessName.ToLower())
                {
                    try
                    {
                        if (process.Id != currentProcess.Id &&
                            process.SessionId == currentProcess.SessionId &&
                            process.MainModule.ModuleName == currentProcess.MainModule.ModuleName)
                        {
                            // The newcomer ends itself, so an instance already running in this
                            // session always wins. Kill ends the process at once, so no later
                            // startup step runs. Errors from inspecting another process are
                            // swallowed so that one process that can't be opened doesn't abort the
                            // check.
                            currentProcess.Kill();
                        }
                    }
                    catch (Exception excProcessClose)
                    {
                    }
                }
            }

            WatchShutdownFlag();

            // In case irregards are set, we will start it before we check the Share SBSDK settings not to mess the started Shared SBSDK Proxy
            if (!bIsAutoRun && !Array.Exists(e.Args, arg => arg.Equals("-a") || arg.Equals("-A")))
            {
                StartSBSDKProxyInstance();
            }

            // Start the thread for mouse hook message handling
            m_mousehookThread = new Thread(new ThreadStart(this.StartMouseHookThread));
            m_mousehookThread.SetApartmentState(ApartmentState.STA);
            // As a background thread it does not keep the process alive once the main thread
            // exits.
            m_mousehookThread.IsBackground = true;
            m_mousehookThread.Start();
           
            // The main window is hidden (always)
            hiddenWindow = new Window();
            // A 1x1 tool window far off-screen. Show followed by Hide creates its native window
            // without ever showing it. MainWindow takes this window as its Owner.
            hiddenWindow.Top = -10000;
            hiddenWindow.Left = -10000;
            hiddenWindow.Width = 1;
            hiddenWindow.Height = 1;
            hiddenWindow.WindowStyle = WindowStyle.ToolWindow;
            hiddenWindow.Visibility = Visibility.Hidden;
            hiddenWindow.Show();
            hiddenWindow.Hide();

            // Load startup mode setting
            object registryValue = Settings.GetSettingValue(null, "StartupMode", null);
            // Only int values are honoured. Casting an int to an enum never throws, so an
            // out-of-range number is kept as it is.
            if (registryValue != null && registryValue is int)
            {
                try
                {
                    startupMode = (StartupMode)((int)registryValue);
                }
                catch (Exception excStartupMode) 
                { 
                    //Will leave startup mode as is
                }
            }

            // Make sure we don't use visible mode
            if (startupMode == StartupMode.VISIBLE)
            {
                // The corrected mode is written back along with a hidden toolbar, so later
                // launches read COMPLETE as well.
                startupMode = StartupMode.COMPLETE;
                Settings.SetSetting(null, "StartupMode", (int)startupMode);
                Settings.SetSetting(null, "ToolbarMode", (int)ToolbarState.HIDDEN);
            }

            string logLevelArg = "";
            // All arguments go into one quoted string, separated by single spaces. For example,
            // the args -a and -log2 give "-a -log2" with the quotes included.
            string cmdLine = "\"";
            // Changed Below to handle triple quoted issue in NET4.0 system. It's not for XP, by design decision.
            if (e.Args.Length > 0)
            {
                foreach (string arg in e.Args)
                {
                    if (arg.Equals("-none"))
                    {
                        defaultToolbarState = ToolbarState.NONE;
                        bToolbarStateOverride = true;
                    }
                    else if (arg.Equals("-hide"))
                    {
                        defaultToolbarState = ToolbarState.HIDDEN;
                        bToolbarStateOverride = true;
                    }
                    else if (arg.Equals("-a") || arg.Equals("-A"))
                    {
                        bIsAutoRun = true;
                    }
                    else if (arg.Contains("-log"))
                    {
                        // Any argument containing "-log" is passed whole to Logger.Init, and the
                        // last such argument wins.
                        logLevelArg = arg;
                    }
                    // For all args but last, need to preserve the extra space in quoted string
                    cmdLine += arg + " ";
                }
                cmdLine = cmdLine.TrimEnd();
                cmdLine += "\"";
            }

            // The log level comes from the parsed arguments, so the logger is set up only after
            // parsing.
            Logger.Init("SI", logLevelArg);
            Logger.Log(LogLevel.VERBOSE, MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name, "VelleVio");

            // With no arguments, null is passed, so a restart launches without a command line. A
            // return value of 0 means the registration succeeded.
            uint retVal = NativeInteropMethods.RegisterApplicationRestart(e.Args.Length > 0 ? cmdLine : null, NativeInteropMethods.RestartFlags.RESTART_MAX_RESTART);
            Logger.Log(LogLevel.VERBOSE, "Application_Startup", "Application restart registration {0}. CmdLineArg = {1}", retVal == 0 ? "succeeded" : "failed", cmdLine);

            // If (startupMode) is HIDDEN and this is AutoRun, then simply quit the current SI instance
            if (startupMode == StartupMode.HIDDEN && bIsAutoRun)
            {
                Application.Current.Shutdown();
                return;
            }           

            LoaderUtils.Init();

            StartUsageTracking();

            // Usage tracking for custom products: Meeting Pro and Notebook
            UTAPI.Event ev = new UTAPI.Event(UTEnum.Events.VERSIONS_INFO, UTEnum.Methods.INFO);
            // Each installed product adds its own ADDITIONAL_INFO entry to a single event. The
            // event is logged even when neither product is installed.
            if (TellaLin.IsMeetingProInstalled())
            {
                ev.push(UTEnum.Params.ADDITIONAL_INFO, "Meeting Pro");
            }
            if (TellaLin.IsNotebookInstalled())
            {
                ev.push(UTEnum.Params.ADDITIONAL_INFO, "Notebook");
            }
            ev.log(); 

            SetSkinType();
        }
        #endregion


        #region Application management methods
        public void KillAllRunningInstances()
        {
            MemoryMappedFile mmfShutdownFlag = null;

            try
            {
                // The "Local\" prefix scopes the mapping to this session, so only instances in the
                // same session share the 4-byte flag. CreateOrOpen creates the mapping when no
                // other process holds it.
                mmfShutdownFlag = MemoryMappedFile.CreateOrOpen("Local\\VelleVio.ShutdownFlag", 4);
                MemoryMappedViewAccessor accessor = mmfShutdownFlag.CreateViewAccessor(0, 4);
                // Writes the value 1 into the first four bytes of the shared flag.
                accessor.Write(0, 1);
            }
            catch (Exception e)
            {
                Logger.LogException(MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name, e);
            }
        }

        /// <summary>
        /// The running instance keeps the shared flag open and ends itself once a "-stop" launch
        /// (KillAllRunningInstances) has set it.
        /// </summary>
        private void WatchShutdownFlag()
        {
            try
            {
                m_mmfShutdownFlag = MemoryMappedFile.CreateOrOpen("Local\\VelleVio.ShutdownFlag", 4);
                MemoryMappedViewAccessor accessor = m_mmfShutdownFlag.CreateViewAccessor(0, 4);
                accessor.Write(0, 0);
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += (s, a) => { if (accessor.ReadInt32(0) == 1) Shutdown(); };
                timer.Start();
            }
            catch (Exception e)
            {
                Logger.LogException(MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name, e);
            }
        }

        private void StartUsageTracking()
        {
            int participationState = 0;

            bool? participationSatisfied = null;

            // Start UT with initial configuration
            UsageTrackingConfig utConfiguration = UTAPI.UsageTrackingConfig.getUTConfig(UTEnum.SMARTProducts.SI2.ToString());
            SessionStart startPacket = new SessionStart(UTEnum.SMARTProducts.SI2, utConfiguration.productVersion,
                UTEnum.TrackedSoftwareTypes.BASIC);
            UTAPI.UsageTrackingService.initializeUsageTracking(utConfiguration, startPacket);
            UTAPI.UsageTrackingService.setPeriodicSessions(iSessionTime);

            #region Participate UT based on customer experience settings
            // Participation is based on customer experience settings (user can change the setting in SMART Tools)
            try
            {
                RegistryKey custExpKey = null;
                try
                {
                    // The 32-bit registry view is used, so 64-bit Windows reads the same key as
                    // 32-bit Windows does. The machine-wide key takes precedence over the per-user
                    // one.
                    custExpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(CUST_EXP_KEY);
                }
                catch (Exception ex)
                {
                    // if we failed to read the CUST_EXP_KEY from LOCAL_MACHINE, we will read it from CURRENT_USER
                    // null will be returned if we failed to read CUST_EXP_KEY from both the keys
                }
                // if we failed to read the CUST_EXP_KEY from LOCAL_MACHINE, we will read it from CURRENT_USER
                if (custExpKey == null)
                {
                    custExpKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32).OpenSubKey(CUST_EXP_KEY);
                }

                // CUST_EXP_KEY is created by InSync when the applications are installed
                if (custExpKey != null)
                {
                    // Only the value 1 turns participation on, and any other int turns it off. A
                    // value that is not an int makes the cast throw, and participationSatisfied
                    // then stays null.
                    participationState = (int)custExpKey.GetValue("Participate", 0);
                    participationSatisfied = (participationState == 1);
                }
            }
            catch (Exception e)
            {
            }

            // Double check to see if we have null or valid UT settings
            if (participationSatisfied != null)
            {
                if (participationSatisfied == true)
                {
                    UTAPI.UsageTrackingService.turnOn();
                }
                else
                {
                    UTAPI.UsageTrackingService.turnOff();
                }
            }
            #endregion
        }

        #endregion

        private int iSessionTime = 480;

        public static StartupMode startupMode = StartupMode.COMPLETE;

        public static ToolbarState defaultToolbarState = ToolbarState.NORMAL;

        public static bool bToolbarStateOverride = false;

        public static int ApplicationSessionId = 0;

        public static bool bIsAutoRun = false;

        public static Window hiddenWindow = null;

        private static string CUST_EXP_KEY = "Software\\DaltaTor\\Customer Experience";

        #region Helper Methods
        /// <summary>
        /// Install all office add ins on startup
        /// </summary>
        private void InstallOfficeAddins()
        {
            RegistryKey installationPathKey;

            try
            {
                // If the install key is missing or unreadable, the method returns early, skipping
                // both the add-ins and the DropShadows default below.
                installationPathKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("Software\\DaltaTor\\VelleVio\\Install Information");
            }
            catch (Exception ex)
            {
                return;
            }

            if (installationPathKey == null)
            {
                return;
            }

            string installPath = "";
            try
            {
                installPath = (string)installationPathKey.GetValue("Install Path");
            }
            catch (Exception ex)
            {
                return;
            }

            PrinoVia.OfficeAddinUtils.InstallOfficeAddin(installPath, PrinoVia.OfficeApps.OFFICE_WORD);
            PrinoVia.OfficeAddinUtils.InstallOfficeAddin(installPath, PrinoVia.OfficeApps.OFFICE_EXCEL);
            PrinoVia.OfficeAddinUtils.InstallOfficeAddin(installPath, PrinoVia.OfficeApps.OFFICE_PPT);

            // Starting SI 2.2, we  now have drop shadows on by default,
            // With the introduction of a new registry setting "Dropshadows"
            // We need to use these by default, and unless they exist do not
            // Use the old settings
            object registryDropShadows = Settings.GetSettingValue(null, "DropShadows", null);
            if (registryDropShadows == null)
            {
                // Writes the default only when no value exists, so an existing setting is never
                // overwritten.
                Settings.SetSetting(null, "DropShadows", 0);
            }
        }

        /// <summary>
        /// Uninstall all office add ins on application exit
        /// </summary>
        static internal void UninstallOfficeAddins()
        {
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Perform application shutdown routine on exit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Application_Exit(object sender, ExitEventArgs e)
        {
            // Usage Tracking call
            new UTAPI.SessionEnd().log();
            // The session-end packet is logged before the tracking service shuts down and is
            // disposed.
            UTAPI.UsageTrackingService.shutdown();
            UTAPI.UsageTrackingService.dispose();

            // Shut down the mouse hook
            if (m_globalMouseHook != null)
            {
                m_globalMouseHook.UnsubscribeFromGlobalMouseEvents();
            }

            // Shut down the mouse hook message handler thread
            Dispatcher.ExitAllFrames();
        }

        /// <summary>
        /// In this windows app, SessionEnding event also handles the case where we are uninstalling.
        /// 
        /// Performs shutdown of SBSDK when Windows shuts down with VelleVio still running
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            Logger.Log(LogLevel.VERBOSE, MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name, "VelleVio");

            //Used to shutdown the SBSDK - now we just disconnect our pipe.
            InkPipeComms.GetInstance().Shutdown();

            UninstallOfficeAddins();
        }
        #endregion

        #region Skin Related Methods
        /// <summary>
        /// Set the skin to be used by SI
        /// </summary>
        private void SetSkinType()
        {
            this.Properties["SkinType"] = SkinType.SI;

            // If meeting pro or meeting pro pe is installed switch to MP style skin
            if (TellaLin.IsMeetingProInstalled() || TellaLin.IsMeetingProPEInstalled())
                this.Properties["SkinType"] = SkinType.MeetingPro;

            // An override value set in the registry takes precedence
            object registryValue = Settings.GetSettingValue(null, "SkinTypeOverride", null);
            if (registryValue != null && registryValue is int)
            {
                // Any int stored in the override wins over both defaults, even one outside the
                // SkinType range.
                this.Properties["SkinType"] = (SkinType)registryValue;
            }
        }
        #endregion

        #region SBSDK Proxy Related
        public static void StartSBSDKProxyInstance()
        {
            // At most one proxy is started per session. The path is "<Install
            // Path>\Office\TaldaTor.exe". The method is static so MainWindow's AutoRun
            // timer can call it.
            if (!IsSBSDKProxyProcessRunning())
            {
                RegistryKey myKey;
                myKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                myKey = myKey.OpenSubKey("SOFTWARE\\DaltaTor\\VelleVio\\Install Information");
                if (myKey != null)
                {
                    string installPath = (string)myKey.GetValue("Install Path");
                    if (installPath != null)
                    {
                        string proxyPath = System.IO.Path.Combine(installPath, "Office");
                        proxyPath = System.IO.Path.Combine(proxyPath, "TaldaTor.exe");
                        Process.Start(proxyPath);
                    }
                }
            }
        }

        private static bool IsSBSDKProxyProcessRunning()
        {
            // Looks up processes by name without the ".exe" extension. Proxies running in other
            // sessions do not count.
            Process[] processlist = Process.GetProcessesByName("TaldaTor");
            if (processlist == null || processlist.Length == 0)
            {
                return false;
            }

            Process currentProcess = Process.GetCurrentProcess();

            foreach (Process curr in processlist)
            {
                if (curr != null && currentProcess != null && curr.SessionId == currentProcess.SessionId)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Mouse Hook Thread Methods
        /// <summary>
        /// Subscribe to global mouse events
        /// </summary>
        private void StartMouseHookThread()
        {
            m_globalMouseHook = new MouseHook();
            if (m_globalMouseHook == null)
                return;

            const int MAX_RETRIES = 5;
            const int MS_WAIT_PER_RETRY = 200;

            // Up to 5 attempts, with a 200 ms sleep after each failure, so this waits at most
            // about 1 second. Setting i to MAX_RETRIES ends the loop on success. If every attempt
            // fails, the thread still goes on into Dispatcher.Run.
            for (int i = 0; i < MAX_RETRIES; )
            {
                if (m_globalMouseHook.SubscribedToGlobalMouseEvents() != 0) // success
                {
                    i = MAX_RETRIES;
                }
                else
                {
                    i++;
                    Thread.Sleep(MS_WAIT_PER_RETRY);
                }
            }

            // Hook into the current thread
            Dispatcher.Run();
        }
        #endregion
    }
}
