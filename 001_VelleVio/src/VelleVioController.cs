/*
 * Keeps one overlay per top-level window handle reported by a window enumerator, creating,
 * showing, hiding and closing overlays as windows arrive, become disabled or depart. The
 * enumerator drives each pass through callbacks: the lists are cleared, every window state is
 * added, then a reconcile step removes departed overlays, queues creation of new ones on the main
 * thread and replays queued pipe messages. A separate pass groups detected windows carrying a
 * particular extended style by monitor and updates the set of transparent-mode monitors. Connector
 * events are re-raised as this controller's own events, and pen handlers are attached to overlays
 * on creation and detached on close. Add-in registrations, pipe messages and settings changes are
 * routed to the overlay stored under the matching window handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DraleRix;
using Microsoft.Win32;
using PrinoVia;
using LorlaLia;
using VelleVioOverlayBase;
using DraveZo;
using DraveZo.SBSDK;
using System.Security.Cryptography;
using System.Security;
using ObtaDor;
using BelnoRex;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace VelleVio
{
    /// <summary>
    /// Overlays receive this controller through CreateOverlayForWindow(this, ...) and call back
    /// into it, for example through OverlayInkStateChanged and SendAddinMessage.
    /// </summary>
    public class VelleVioController : IOverlayHelper
    {
        /// <summary>
        /// Every call in this class passes 2 (nearest monitor, as noted at InkEnable), so a monitor
        /// handle is returned even when the window spans several monitors or none.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hWnd, uint nIndex);
        private WindowEnumerator m_enumerator = null;
        private OverlayController m_overlayController = null;
        public event ToolChangeEventHandler OnToolChange;
        public event BoardNumberChangeHandler BoardNumberChanged;
        public delegate void EnumerationStateChangeHandler(bool bIsEnumerating);
        public event EnumerationStateChangeHandler EnumerationStateChanged;
        public event CalligraphicInkChangeHandler CalligraphicInkChanged;
        private const string BoardDrivers_Machine_KEY = @"Software\SMART Technologies\SMART Board Drivers\Machine";
        private const string CalligraphicInk_Default = "CalligraphicInkDefault";

        private delegate void CheckForegroudDelegate(IntPtr hWnd);
        /// <summary>
        /// Tri-state start flag: null before init() has run, true once init() has run but the
        /// enumerator has not started, and false once it has started. EnumeratingWindows is true
        /// only for false. An AUTO_RESETTER mode change sets it back to true so the enumerator can
        /// be started again.
        /// </summary>
        private bool? bEnumeratorNeedsInitialization = null;
        /// <summary>
        /// Set by init() when the registry value IgnoreNoBoards is 1; it lets
        /// CheckToStartWindowEnumerator start the enumerator even when no board is attached.
        /// </summary>
        private bool bIgnoreNoBoards = false;
        /// <summary>
        /// Window handle to overlay map. A NullOverlay entry means the window has a stored overlay
        /// decision, but FindOverlayRequest treats it as having no usable overlay. Some paths lock
        /// this map and others read it directly.
        /// </summary>
        private IDictionary<IntPtr, IOverlay> m_overlays = new Dictionary<IntPtr, IOverlay>();
        /// <summary>
        /// Windows reported as enabled during the current enumeration pass; the list is cleared in
        /// place at the start of each pass.
        /// </summary>
        private IList<WindowEvaluationState> m_currentWindowList = new List<WindowEvaluationState>();
        /// <summary>
        /// Windows reported as disabled during the current pass. At the start of the next pass this
        /// list object is handed to m_previouslyDisabledWindowList and replaced with a new list.
        /// </summary>
        private IList<WindowEvaluationState> m_disabledWindowList = new List<WindowEvaluationState>();
        /// <summary>
        /// Windows whose overlays were forced into existence by FindOverlayRequest. They are
        /// protected from removal until their eligibleForRemovalTime passes. Access is guarded by
        /// locking the list itself.
        /// </summary>
        private IList<WindowEvaluationState> m_safeFromDeletionWindowList = new List<WindowEvaluationState>();
        /// <summary>
        /// Disabled list from the previous pass. Comparing it with m_disabledWindowList finds
        /// transitions: newly disabled windows are hidden and re-enabled windows are shown again.
        /// </summary>
        private IList<WindowEvaluationState> m_previouslyDisabledWindowList = new List<WindowEvaluationState>();
        /// <summary>
        /// Mode given to every overlay created later; SetAllOverlayModes overwrites it and
        /// CheckToStartWindowEnumerator resets it to DRAW when boards are present.
        /// </summary>
        private OverlayMode m_overlayStartMode = OverlayMode.DRAW;
        private delegate void CloseOverlayDelegate(IOverlay overlay);
        private delegate void CreateOverlayDelegate(IntPtr hWnd, bool ignoreNullOverlay);
        private SBSDKConnector _connectorInstance = null;
        private static Microsoft.Win32.RegistryKey HKLM_KEY = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
        /// <summary>
        /// Static, so once any overlay confirms the bubble became visible, no later overlay in the
        /// process queues it again.
        /// </summary>
        private static bool _hasShownVelleVioIsChangingBubble = false;
        private DispatcherTimer _dispatcherTimer = null;
        private bool _showChangingLink = false;
        /// <summary>
        /// True while an overlay has been asked to show the bubble and its visibility callback has
        /// not yet reported back; it stops CreateOverlayForWindow from starting a second chain.
        /// </summary>
        private bool _waittingForLoadedEvent = false;
        private bool _shouldShowBubble = false;
        /// <summary>
        /// Messages addressed to windows that have no overlay yet. They are replayed after each
        /// reconcile and dropped once older than 3 seconds.
        /// </summary>
        private List<PendingCommsMessage> _pendingMessages = new List<PendingCommsMessage>();
        /// <summary>
        /// Overlays waiting for their turn to try showing the one-time bubble, in creation order.
        /// </summary>
        private Queue<IOverlay> _bubbleOverlayQueue = new Queue<IOverlay>();
        /// <summary>
        /// Detected windows with the style bit, grouped by monitor, as of the previous pass. This
        /// dictionary is swapped with m_currentTransparentNB at the end of each check.
        /// </summary>
        private Dictionary<IntPtr, List<IntPtr>> m_transparentNB = new Dictionary<IntPtr, List<IntPtr>>();
        /// <summary>
        /// Same grouping being filled during the current pass by enumerator_NotebookDetected.
        /// </summary>
        private Dictionary<IntPtr, List<IntPtr>> m_currentTransparentNB = new Dictionary<IntPtr, List<IntPtr>>();
        /// <summary>
        /// Handles whose overlay creation has been queued on the main thread but not yet stored.
        /// This prevents a second BeginInvoke when the same window appears in the next pass. A
        /// handle is removed only after a non-null overlay is stored.
        /// </summary>
        private List<IntPtr> addingWindows = new List<IntPtr>();
        /// <summary>
        /// Handles registered as add-ins. They are kept so that an OfficeOverlay created later for
        /// the same handle starts with AddInIsActive set.
        /// </summary>
        private List<IntPtr> registeredAddins = new List<IntPtr>();

        /// <summary>
        /// Constructor for the VelleVio Controller
        /// </summary>
        public VelleVioController(SBSDKConnector connectorInstance)
        {
            Logger.Log(LogLevel.INFO, "VelleVioController", "Creating controller object");
            this._connectorInstance = connectorInstance;
            // The enumerator callbacks are wired here, but the enumerator does not run until
            // CheckToStartWindowEnumerator calls its init(). No pass can arrive before the
            // subscriptions exist.
            m_overlayController = new OverlayController(new WindowsRegistry());
            m_enumerator = new WindowEnumerator();
            m_enumerator.AddToCurrentWindowList += new WindowEnumerator.AddToCurrentWindowListHandler(enumerator_AddToCurrentWindowList);
            m_enumerator.ClearCurrentWindowList += new WindowEnumerator.ClearCurrentWindowListHandler(enumerator_ClearCurrentWindowList);
            m_enumerator.ReconcileCurrentWindowList += new WindowEnumerator.ReconcileCurrentWindowListHandler(enumerator_ReconcileCurrentWindowList);
            m_enumerator.CheckNotebookTransparentMode += new WindowEnumerator.CheckNotebookTransparentModeHandler(enumerator_CheckNotebookTransparentMode);
            m_enumerator.NotebookDetected += new WindowEnumerator.NotebookDetectedHandler(enumerator_NotebookDetected);
            // On session end, the per-user application settings subtree is deleted (see
            // SystemEvents_SessionEnding).
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            this._connectorInstance.OnToolChange += new ToolChangeEventHandler(VelleVioController_OnToolChange);
            this._connectorInstance.BoardNumberChanged += new BoardNumberChangeHandler(VelleVioController_BoardNumberChanged);
            this._connectorInstance.CalligraphicInkChanged += new CalligraphicInkChangeHandler(VelleVioController_CalligraphicInkChanged);
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvent_DisplaySettingsChanged);
            Logger.Log(LogLevel.INFO, "VelleVioController", "Initializing communications layer");
            // The comms layer keeps a reference to this controller. Messages can arrive before any
            // overlay exists; PassMessage queues them in that case.
            InkPipeComms.Init(this);
            Logger.Log(LogLevel.INFO, "VelleVioController", "Created successfully");
          
            // When the cutoff has already passed, every overlay gets the changing link, and the
            // bubble is enabled unless the user setting DontShowBubbleAgain is true. Otherwise a
            // timer rechecks every five minutes. Only this constructor path enables the bubble, so
            // the timer path never turns it on.
            if (PassedSetDate())
            {
                _showChangingLink = true;
                bool dontShowBubbleAgain = Settings.GetSettingsBool(null, "DontShowBubbleAgain");
                if (dontShowBubbleAgain == false)
                {
                    _shouldShowBubble = true;
                }
            }
            else
            {
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                // TimeSpan(0, 5, 0) is 0 hours, 5 minutes, 0 seconds.
                _dispatcherTimer.Interval = new TimeSpan(0, 5, 0);
                _dispatcherTimer.Start();
            }
           
        }

        /// <summary>
        /// Once the cutoff passes, the timer is stopped and dropped, overlays that already exist
        /// get the link, and the flag is set so overlays created afterwards get it from
        /// CreateOverlayForWindow.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (PassedSetDate()) {
                _dispatcherTimer.Stop();
                _dispatcherTimer = null;
                ShowChangingLinkOnExistingOverlays();
                _showChangingLink = true;
            }
        }

        /// <summary>
        /// Iterates the overlay map without taking its lock.
        /// </summary>
        private void ShowChangingLinkOnExistingOverlays()
        {
            foreach (var overlay in m_overlays.Values)
                overlay.ShowVelleVioIsChangingLink();
        }

        /// <summary>
        /// Compares the local clock against a fixed day at midnight. Because the test is &gt;=, the
        /// cutoff day itself counts as passed.
        /// </summary>
        private static bool PassedSetDate()
        {
            DateTime setDate = new DateTime(2014, 9, 29);
            if (DateTime.Now >= setDate)
                return true;
            return false;
        }

        /// <summary>
        /// Monitor layout may have changed, so the singleton recalculates which monitors are in
        /// transparent mode.
        /// </summary>
        private void SystemEvent_DisplaySettingsChanged(object sender, EventArgs e)
        {
            TransparentNBMonitorInfo.GetInstance().UpdateNBTransparentMonitor();
        }

        /// <summary>
        /// Unsubscribes the static display-settings event and empties the overlay map. The other
        /// event subscriptions made in the constructor are not removed here.
        /// </summary>
        ~VelleVioController()
        {
            SystemEvents.DisplaySettingsChanged -= SystemEvent_DisplaySettingsChanged;
            m_overlays.Clear();
        }

        internal WindowEnumerator WindowEnumerator
        {
          get {return m_enumerator;}
        }
        /// <summary>
        /// Assigned from outside this class. NotifyOverlays and an AUTO_RESETTER mode change use it
        /// without a null check, so it must be set before those run.
        /// </summary>
        internal DesktopOverlayWindow DesktopOverlay
        {
            get;
            set;
        }
        public SBSDKConnector SBSDKConnectorInstance
        {
            get { return _connectorInstance; }
        }

        /// <summary>
        /// Initializes and kicks off the enumerator
        /// </summary>
        public void init()
        {
            Logger.Log(LogLevel.INFO, "VelleVioController", "Initializing ...");
            // Check registry for ignore no boards setting
            Microsoft.Win32.RegistryKey tempKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\SMART Technologies\VelleVio");
            // A missing key or value leaves bIgnoreNoBoards false; only a stored value of 1 sets
            // it.
            object bMode = tempKey == null ? null : tempKey.GetValue("IgnoreNoBoards");
            if (bMode != null && (int)bMode == 1)
            {
                bIgnoreNoBoards = true;
            }
            // Marks the enumerator as ready to start. In auto-run the start is deferred to a later
            // CheckToStartWindowEnumerator call, such as a board-count change or a
            // ShowForegroundOnly setting change.
            bEnumeratorNeedsInitialization = true;
            if (!App.bIsAutoRun)
            {
                CheckToStartWindowEnumerator();
            }
            Logger.Log(LogLevel.INFO, "VelleVioController", "Initialization complete");
        }

        public bool EnumeratingWindows
        {
            get
            {
                // Both null (before init) and true (initialised but not started) give false.
                return bEnumeratorNeedsInitialization != null && bEnumeratorNeedsInitialization == false;
            }
        }

        public void CheckToStartWindowEnumerator()
        {
            Logger.Log(LogLevel.INFO, "VelleVioController", "CheckToStartWindowEnumerator starting ...");
            IRegistry winReg = new WindowsRegistry();
            // ShowForegroundOnly matters only when MPPE is installed and activated. In that case a
            // value of int 1 counts as having a board.
            object bMode = Settings.GetSettingValue(null, "ShowForegroundOnly", winReg);

            var swfMPPE = SettingsHelper.IsMPPEInstalledAndActivated(false);
            // Example: MPPE active, no board attached, ShowForegroundOnly = 1 gives true. MPPE not
            // active, no board attached gives false, whatever the setting.
            bool hasBoardAttached = (swfMPPE) ?
                ((BoardInfo.GetInstance().HasAttachedBoard()) ? true : ((bMode != null && (bMode is int) && (int)bMode == 1) ? true : false))
                : BoardInfo.GetInstance().HasAttachedBoard();

            bool startWithBoards = hasBoardAttached;
            // The start mode is reset to DRAW whenever a board counts as present, even if the
            // enumerator is already running.
            if (startWithBoards)
                m_overlayStartMode = OverlayMode.DRAW;
            else
                Logger.Log(LogLevel.INFO, "VelleVioController", "CheckToStartWindowEnumerator - No boards are attached.");
            // Starting happens only from the "initialised, not yet started" state. Once it has
            // started the flag becomes false, so repeated calls never call m_enumerator.init()
            // twice until an AUTO_RESETTER reset sets the flag back to true.
            if (bEnumeratorNeedsInitialization != null && bEnumeratorNeedsInitialization == true)
            {
                // if we have boards or has ignore no boards, then kick off the enumerator
                if (startWithBoards || bIgnoreNoBoards)
                {
                    Logger.Log(LogLevel.INFO, "VelleVioController", "Starting window enumerator");
                    m_enumerator.init();
                    bEnumeratorNeedsInitialization = false;
                    if (EnumerationStateChanged != null)
                    {
                        EnumerationStateChanged(true);
                    }
                }
            }
            Logger.Log(LogLevel.INFO, "VelleVioController", "CheckToStartWindowEnumerator complete");
        }

        public void Close()
        {
            Logger.Log(LogLevel.INFO, "VelleVioController", "Closing ...");
            // The enumerator is told to shut down first, then the thread waits 200 ms before
            // closing overlays.
            m_enumerator.VelleVioShuttingDown = true;
            Thread.Sleep(200);
            // Overlays are closed on the calling thread, not through MainThreadInvoker as in
            // RemoveOverlaysForApplicationsDeparted. Pen handlers are detached inside
            // CloseOverlay.
            foreach(KeyValuePair<IntPtr, IOverlay> pair in m_overlays)
            {
                IOverlay overlay = pair.Value;
                CloseOverlay(overlay);
            }
            // Only the overlay map and the previously-disabled list are emptied. The current,
            // disabled, safe-from-deletion and adding lists keep their contents.
            m_overlays.Clear();
            m_previouslyDisabledWindowList.Clear();
            
            InkPipeComms.GetInstance().ForceRemoveOverlay();
            Logger.Log(LogLevel.INFO, "VelleVioController", "Closing complete");
        }

        public void ResetBoardInstance()
        {
            _connectorInstance.Reset();
        }

        /// <summary>
        /// Called by the enumerator once per window during a pass, between ClearCurrentWindowList
        /// and ReconcileCurrentWindowList.
        /// </summary>
        public void enumerator_AddToCurrentWindowList(WindowEvaluationState state, Boolean bIsDisabled)
        {
            if (bIsDisabled)
            {
                m_disabledWindowList.Add(state);
            }
            else
            {
                m_currentWindowList.Add(state);
            }

        }

        public void enumerator_ClearCurrentWindowList()
        {
            // The disabled list object is moved, not copied, and a fresh list replaces it. Last
            // pass's disabled windows therefore survive for comparison while the new pass fills a
            // clean list.
            m_previouslyDisabledWindowList = m_disabledWindowList;
            m_currentWindowList.Clear();
            m_disabledWindowList = new List<WindowEvaluationState>();
        }

        /// <summary>
        /// Order matters: departed overlays go first, then creations are queued, then pending
        /// messages are replayed. Creation runs through BeginInvoke, so replayed messages for
        /// just-queued windows may still find no overlay and be queued again.
        /// </summary>
        public void enumerator_ReconcileCurrentWindowList()
        {
            RemoveOverlaysForApplicationsDeparted();
            AddOverlaysForApplicationsArrived();
            if (_pendingMessages!=null && _pendingMessages.Count>0) {
                SendPendingMessages();
            }
        }

        public void InkEnable(IntPtr hMon)
        {
            // Clears transparent mode for the whole monitor, then tells the desktop overlay and
            // every window overlay.
            TransparentNBMonitorInfo.GetInstance().RemoveNBTransparentMonitor(hMon);
            NotifyOverlays();
        }

        public bool InkEnable(IntPtr hWnd, out IntPtr hMon)
        {
            // hMon is always set, even when false is returned because the window was not on a
            // transparent monitor.
            hMon = MonitorFromWindow(hWnd, (uint)2);//MONITOR_DEFAULTTONEAREST=2
            if (TransparentNBMonitorInfo.GetInstance().
                IsInNBTransparentMonitors(hWnd))
            {
                TransparentNBMonitorInfo.GetInstance().RemoveNBTransparentMonitor(hMon);
                NotifyOverlays();
                return true;
            }
            return false;
        }

        public bool InkDisable(IntPtr hWnd, out IntPtr hMon)
        {
            // Mirror of InkEnable: true only when the window's monitor was not already in
            // transparent mode. It then shows a bubble, records the monitor and notifies all
            // overlays.
            hMon = MonitorFromWindow(hWnd, (uint)2);
            if (!TransparentNBMonitorInfo.GetInstance().
                IsInNBTransparentMonitors(hWnd))
            {
                ShowBubble(hMon, hWnd);
                TransparentNBMonitorInfo.GetInstance().AddNBTransparentMonitor(hMon);
                NotifyOverlays();
                return true;
            }
            return false;
        }

        private void ShowBubble(IntPtr hMon, IntPtr hWnd)
        {
            // Positions a notification bubble at the centre of the monitor's full rectangle. If
            // GetMonitorInfo fails, nothing is shown.
            TransparentNBMonitorInfo.MONITORINFOEX monitorInfo =
                    new TransparentNBMonitorInfo.MONITORINFOEX();
            MonitorInfoProviderImpl m = new MonitorInfoProviderImpl();

            if (m.GetMonitorInfo(hMon, ref monitorInfo))
            {
                // Example: left 1920 and right 3840 give x = 1920 + 1920 / 2 = 2880. Top 0 and
                // bottom 1080 give y = 540.
                double x = monitorInfo.rcMonitor._Left + (monitorInfo.rcMonitor._Right - monitorInfo.rcMonitor._Left) / 2;
                double y = monitorInfo.rcMonitor._Top + (monitorInfo.rcMonitor._Bottom - monitorInfo.rcMonitor._Top) / 2;
                TransparentNBNotificationBubble win = new TransparentNBNotificationBubble(x, y, hWnd);
                win.Show();
            }
        }

        private void NotifyOverlays()
        {
            // The desktop overlay is notified before the per-window overlays.
            DesktopOverlay.OnNBTransparentModeChanged();
            foreach (KeyValuePair<IntPtr, IOverlay> pair in m_overlays)
            {
                pair.Value.OnNBTransparentModeChanged();
            }
        }

        private void enumerator_NotebookDetected(IntPtr hWnd)
        {
            if (m_enumerator != null)
            {
                // Checks a single bit of the extended window style. Only windows with that bit set
                // are recorded for the current pass, grouped under their nearest monitor. A handle
                // reported twice is appended twice.
                IntPtr exStyle = m_enumerator.GetWindowLongPtr(hWnd, NativeInteropMethods.GWL_EXSTYLE);
                if ((exStyle.ToInt64() & 0x80000L) != 0)
                {
                    IntPtr hMon = MonitorFromWindow(hWnd, (uint)2);
                    if (m_currentTransparentNB.ContainsKey(hMon))
                        m_currentTransparentNB[hMon].Add(hWnd);
                    else
                    {
                        List<IntPtr> wins = new List<IntPtr>();
                        wins.Add(hWnd);
                        m_currentTransparentNB[hMon] = wins;
                    }
                }
            }
        }

        /// <summary>
        /// Compares this pass's monitor groups with the previous pass's. Monitors seen in both show
        /// a bubble only for newly seen windows and do not change mode. New monitors show a bubble
        /// for each window and enter transparent mode. Departed monitors leave it. Overlays are
        /// notified once if any monitor changed.
        /// </summary>
        private void enumerator_CheckNotebookTransparentMode()
        {
            bool changeMode = false;
            foreach (KeyValuePair<IntPtr, List<IntPtr>> pair in m_currentTransparentNB)
            {
                // Example: previous {M1:[A]}, current {M1:[A,B], M2:[C]}. B gets a bubble on M1, C
                // gets a bubble, M2 is added, and overlays are notified once.
                if (m_transparentNB.ContainsKey(pair.Key))
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        if (!m_transparentNB[pair.Key].Contains(
                            pair.Value[i]))
                            ShowBubble(pair.Key, pair.Value[i]);
                    }

                }
                else
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        ShowBubble(pair.Key, pair.Value[i]);
                    }
                    TransparentNBMonitorInfo.GetInstance().
                        AddNBTransparentMonitor(pair.Key);
                    changeMode = true;
                }
            }

            // Monitors present last pass but absent now have no detected windows left, so their
            // transparent mode is cleared.
            foreach (KeyValuePair<IntPtr, List<IntPtr>> pair in m_transparentNB)
            {
                if (!m_currentTransparentNB.ContainsKey(pair.Key))
                {
                    TransparentNBMonitorInfo.GetInstance().RemoveNBTransparentMonitor(pair.Key);
                    changeMode = true;
                }
            }
            if (changeMode)
            {
                NotifyOverlays();
            }
            // Swapping, then clearing, turns this pass's data into the "previous" set and reuses
            // the old dictionary as the empty "current" one for the next pass, without allocating.
            Dictionary<IntPtr, List<IntPtr>> temp = m_currentTransparentNB;
            m_currentTransparentNB = m_transparentNB;
            m_transparentNB = temp;
            m_currentTransparentNB.Clear();
        }

        /// <summary>
        /// Removes any now unnecessary overlays from the list of displayable overlays
        /// </summary>
        private void RemoveOverlaysForApplicationsDeparted()
        {
            // RemoveWindows that must be removed..
            lock (m_safeFromDeletionWindowList)
            {
                // Walks backwards so RemoveAt does not shift entries that have not been visited
                // yet. Expired entries lose their flag and are dropped from the list.
                int count = m_safeFromDeletionWindowList.Count;
                DateTime now = DateTime.Now;
                for (int removeWindows = count - 1; removeWindows >= 0; removeWindows--)
                {
                    if (m_safeFromDeletionWindowList[removeWindows].bSafeFromRemoval 
                        && m_safeFromDeletionWindowList[removeWindows].eligibleForRemovalTime < now)
                    {
                        m_safeFromDeletionWindowList[removeWindows].bSafeFromRemoval = false;
                        m_safeFromDeletionWindowList.RemoveAt(removeWindows);
                    }
                }
            }

            // The map is copied under its lock so it can be scanned while other threads add or
            // remove overlays.
            List<IntPtr> overlaysToClose = new List<IntPtr>();    
            List<KeyValuePair<IntPtr, IOverlay>> overlaySnapshot;
            lock (m_overlays)
            {
                overlaySnapshot = m_overlays.ToList();
            }
            foreach(KeyValuePair<IntPtr, IOverlay> map in overlaySnapshot)
            {
                IntPtr hWndOverlay = map.Key;

                // Minimized windows keep their overlays even when absent from every list.
                bool isMinimized = m_enumerator.IsMinimized(hWndOverlay);
                // An overlay is closed only when its window is in none of the current, disabled or
                // safe-from-deletion lists and is not minimized.
                if (m_currentWindowList.Count(s => (s.hWnd == hWndOverlay)) == 0 
                    && !isMinimized 
                    && m_disabledWindowList.Count(s => (s.hWnd == hWndOverlay)) == 0
                    && m_safeFromDeletionWindowList.Count(s => (s.hWnd == hWndOverlay)) == 0)
                {
                    // iow is no longer available and can be added to the list to purge
                    overlaysToClose.Add(hWndOverlay);
                }
                // Hides only on the transition into disabled (in the disabled list now, not in the
                // previous one), so Hide is not queued again on every pass while the window stays
                // disabled.
                if (m_disabledWindowList.Count(s => (s.hWnd == hWndOverlay)) != 0 &&
                    m_previouslyDisabledWindowList.Count(s => (s.hWnd == hWndOverlay)) == 0)
                {
                    MainThreadInvoker.BeginInvoke(new Action(map.Value.Hide));
                }
            }
            // Removal from the map happens under the lock on this thread. Closing, including pen
            // handler detachment, is queued on the main thread.
            foreach(IntPtr h in overlaysToClose)
            {
                IOverlay overlay;
                lock (m_overlays)
                {
                    overlay = m_overlays[h];
                    // remove the overlay from the overlay set 
                    m_overlays.Remove(h);
                }
                MainThreadInvoker.BeginInvoke(new CloseOverlayDelegate(CloseOverlay), overlay);
            }
        }

        /// <summary>
        /// Dispatch any queued messages for apps with corresponding overlays.
        /// </summary>
        private void SendPendingMessages()
        {
            var now = DateTime.Now;
            var pendingMessages = _pendingMessages.ToArray(); // Copy messages (PassMessage() can re-add messages to the original list)
            _pendingMessages.Clear();

            foreach (var message in pendingMessages)
                if ((now - message.Timestamp).TotalSeconds < 3) // Expire messages for a number of seconds
                    PassMessage(message.HWND, message.MSG, message.Timestamp);
        }

        private void AddOverlaysForApplicationsArrived()
        {
            // If our MainThreadInvoker has a null value, it leads to cleanup issues due to VelleVio still trying to invoke functions on it while it is shutting down
            if (Application.Current == null)
                return;

            // make sure we have overlays for each window in the finalized list
            foreach(WindowEvaluationState state in m_currentWindowList)
            {
                // A window with neither an overlay nor a queued creation gets exactly one creation
                // request. Its handle stays in addingWindows until a non-null overlay is stored.
                IntPtr hwndHandle = state.hWnd;
                // if this is a main window and there is no overlay yet created for it, then
                // kick off the thread that will load the candidate.
                if(!m_overlays.ContainsKey(hwndHandle) && !addingWindows.Contains(hwndHandle))
                {
                    addingWindows.Add(hwndHandle);
                    MainThreadInvoker.BeginInvoke(new CreateOverlayDelegate(CreateOverlayForWindow), hwndHandle, false);
                }

                // if this was previously disabled, then we need to show it
                if (m_previouslyDisabledWindowList.Count(s => (s.hWnd == hwndHandle)) > 0 &&
                    m_overlays.ContainsKey(hwndHandle))
                {
                    // Re-shows overlays for windows that were disabled last pass and are enabled
                    // now.
                    MainThreadInvoker.BeginInvoke(new Action<IntPtr>(ShowOverlay), hwndHandle);
                }
            }
        }

        private void ShowOverlay(IntPtr hWnd)
        {
            try
            {
                // The overlay may have been removed between queueing and running on the main
                // thread, so its presence is checked again.
                if (m_overlays.ContainsKey(hWnd))
                    m_overlays[hWnd].Show();
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:ShowOverlay", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Runs on the main thread. When excludeNullOverlay is true (from FindOverlayRequest), an
        /// existing NullOverlay is discarded so the overlay controller decides again. An existing
        /// real overlay is left untouched. A null result stores nothing.
        /// </summary>
        private void CreateOverlayForWindow(IntPtr hWnd, bool excludeNullOverlay)
        {
            try
            {

                // is this a null decision made already.. if so, we're done
                if (excludeNullOverlay && m_overlays.ContainsKey(hWnd) && m_overlays[hWnd] is NullOverlay)
                {
                    lock (m_overlays)
                    {
                        m_overlays.Remove(hWnd);
                    }
                }
                if (!m_overlays.ContainsKey(hWnd))
                {
                    // create the proper instance based on what type of file
                    // was detected as the currently active window
                    IOverlay overlay = m_overlayController.CreateOverlayForWindow(this,hWnd, excludeNullOverlay);

                    if (overlay != null)
                    {
                        // A new overlay starts in the current start mode. This is DRAW unless
                        // SetAllOverlayModes stored something else.
                        overlay.SetOverlayMode(m_overlayStartMode);
                        ToolbarState startingToolbarState = App.defaultToolbarState;
                        // && binds tighter than ||, so the toolbar is hidden when the default
                        // state is UNINITIALIZED and video hiding applies, or for any
                        // OfficeOverlay regardless of the default state.
                        if (startingToolbarState == ToolbarState.UNINITIALIZED && SettingsHelper.HideToolbarsForVideo() || overlay is OfficeOverlay)
                        {
                            startingToolbarState = ToolbarState.TB_HIDE;
                        }
                        overlay.SetToolbarState(startingToolbarState);
                        overlay.Show();
                        // Add boardInfo event handlers
                        if (overlay is OfficeOverlay)
                        {
                            // OfficeOverlay is tested first and cast to the default overlay type
                            // for ExitAppAsked, so it is handled as a specialised default overlay.
                            // CloseOverlay detaches the same pen handlers.
                            _connectorInstance.PenUpStateChange += (overlay as OfficeOverlay).PenUpStateChange;
                            _connectorInstance.Pen2UpStateChange += (overlay as OfficeOverlay).Pen2UpStateChange;
                            if (registeredAddins.Contains(hWnd))
                            {
                                (overlay as OfficeOverlay).AddInIsActive = true;
                            }
                            ((overlay as OfficeOverlay) as SMARTDefaultOverlay).ExitAppAsked += VelleVioController_ExitAppAsked;
                        }
                        else if (overlay is SMARTDefaultOverlay)
                        {
                            _connectorInstance.PenUpStateChange += (overlay as SMARTDefaultOverlay).PenUpStateChange;
                            _connectorInstance.Pen2UpStateChange += (overlay as SMARTDefaultOverlay).Pen2UpStateChange;
                            (overlay as SMARTDefaultOverlay).ExitAppAsked += VelleVioController_ExitAppAsked;
                        }
                        lock (m_overlays)
                        {
                            // Stored under the lock only after setup completes, so lookups never
                            // see a half-configured overlay.
                            m_overlays[hWnd] = overlay;
                        }

                        if (_showChangingLink)
                            overlay.ShowVelleVioIsChangingLink();

                        // The overlay joins the bubble queue. If no bubble request is outstanding,
                        // the chain starts now; otherwise the pending callback will reach it.
                        if (_shouldShowBubble && !_hasShownVelleVioIsChangingBubble)
                        {
                            _bubbleOverlayQueue.Enqueue(overlay);
                            if (!_waittingForLoadedEvent)
                                CheckBubbleLoadedQueue(false);
                        }
                        addingWindows.Remove(hWnd);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:CreateOverlayForWindow", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Starts the bubble chain (called with false) and also serves as the VisibilityCallback. A
        /// true result means the bubble appeared: it is marked shown for the process and the queue
        /// is dropped. A false result tries the next queued overlay. An empty queue ends the chain,
        /// so the next overlay created restarts it.
        /// </summary>
        private void CheckBubbleLoadedQueue(bool visible)
        {
            if (visible)
            {
                _hasShownVelleVioIsChangingBubble = true;
                _bubbleOverlayQueue.Clear();
            }
            else
            {
                IOverlay overlay = null;
                if (_bubbleOverlayQueue.Count() > 0)
                    overlay = _bubbleOverlayQueue.Dequeue();
                if (overlay != null)
                {
                    _waittingForLoadedEvent = true;
                    overlay.ShowVelleVioIsChangingBubble(new VisibilityCallback(CheckBubbleLoadedQueue));
                }
                else
                    _waittingForLoadedEvent = false;
            }
        }

        /// <summary>
        /// Raised by an overlay's ExitAppAsked event; it asks the enumerator to shut the
        /// application down.
        /// </summary>
        internal void VelleVioController_ExitAppAsked()
        {
            if (m_enumerator != null)
            {
                m_enumerator.DoShutdown();
            }
        }

        private void CloseOverlay(IOverlay overlay)
        {
            try
            {
                if (overlay != null)
                {
                    // Handlers must be detached before Close so the connector does not keep
                    // calling into, or keep alive, a closed overlay. A null overlay is ignored.
                    if (overlay is OfficeOverlay)
                    {
                        _connectorInstance.PenUpStateChange -= (overlay as OfficeOverlay).PenUpStateChange;
                        _connectorInstance.Pen2UpStateChange -= (overlay as OfficeOverlay).Pen2UpStateChange;
                    }
                    else if (overlay is SMARTDefaultOverlay)
                    {
                        _connectorInstance.PenUpStateChange -= (overlay as SMARTDefaultOverlay).PenUpStateChange;
                        _connectorInstance.Pen2UpStateChange -=  (overlay as SMARTDefaultOverlay).Pen2UpStateChange;
                    }
                    overlay.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:CloseOverlay", ex);
                throw ex;
            }
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            // The two reasons only change the log text. The per-user settings subtree is deleted
            // for any session end. The false argument makes a missing subtree not an error.
            if (e.Reason == SessionEndReasons.Logoff)
            {
                Logger.Log(LogLevel.WARNING, "VelleVioController:SystemEvents_SessionEnding", "System is logging off so removing VelleVioUserAppSettingsHKCUKey");
            }
            else if (e.Reason == SessionEndReasons.SystemShutdown)
            {
                Logger.Log(LogLevel.WARNING, "VelleVioController:SystemEvents_SessionEnding", "System is shutting down so removing VelleVioUserAppSettingsHKCUKey");
            }
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\SMART Technologies\VelleVio\UserAppSettings", false);
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:SystemEvents_SessionEnding", ex);
            }
        }

        /// <summary>
        /// initiate a toolbar state change request
        /// </summary>
        /// <param name="state"></param>
        public void SetToolBarState(ToolbarState state)
        {
            // Applies the toolbar state to every existing overlay. New overlays take
            // App.defaultToolbarState instead.
            foreach(IOverlay overlay in m_overlays.Values)
            {
                overlay.SetToolbarState(state);
            }
        }
        
        /// <summary>
        /// Sets all overlays built to the desired mode
        /// </summary>
        /// <param name="mode"></param>
        public void SetAllOverlayModes(OverlayMode mode)
        {
            OverlayMode radialMode = mode;
            // remember this is the new mode for the overlays
            m_overlayStartMode = mode;
            if (radialMode == OverlayMode.AUTO_RESETTER)
            {
                // AUTO_RESETTER tears everything down. All overlays close, the enumerator becomes
                // startable again, listeners are told enumeration stopped, and all notes close.
                // The mode is not applied to any overlay.
                Close();
                // Allow to restart enumeration to determine boards are attached (causes overlays to be built)
                bEnumeratorNeedsInitialization = true;
                // Stop notes ability to function while VelleVio ungracefully reset.
                if (EnumerationStateChanged != null)
                {
                    EnumerationStateChanged(false);
                }
                DesktopOverlay.CloseAllNotes();
                return;
            }
            // Set the underlying mode for all overlays 
            // that are instantiated. This mode will apply
            // to any new overlays created if they do not exist
            // at this point
            foreach(IOverlay overlay in m_overlays.Values)
            {
                overlay.SetOverlayMode(radialMode);
            }
            // Notes on the desktop overlay follow the same mode when a desktop overlay exists.
            if (DesktopOverlay != null)
            {
                DesktopOverlay.SetOverlayModeForNotes(mode);
            }
        }

        /// <summary>
        /// Get the Enumerated InkTool for use with a given PointerID
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns>The InkTool that was assigned to the PointerID</returns>
        public InkTool GetToolForPointerId(int pointerId)
        {
            // This and the following board and pointer queries forward to the connector unchanged,
            // so their results and failure behaviour are the connector's.
            return _connectorInstance.GetToolForPointerId(pointerId);
        }

        /// <summary>
        /// Get the SBSDK InputType for the given pointerId
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns>The InputType of the PointerID</returns>
        public InputType GetInputTypeForPointerId(int pointerId)
        {
            return _connectorInstance.GetInputTypeForPointerId(pointerId);
        }

        /// <summary>
        /// Sets a wet ink pen using SBSDK
        /// </summary>
        /// <param name="inputType"></param>
        /// <param name="tool"></param>
        /// <param name="width"></param>
        /// <param name="color"></param>
        /// <param name="isHighlighter"></param>
        public void SetSBSDKTool(InputType inputType, ToolType tool, int width = 0, PenColor color = PenColor.Black, bool isHighlighter=false)
        {
            _connectorInstance.SetSBSDKTool(inputType, tool, width, color, isHighlighter);
        }

        /// <summary>
        /// Gets the tool for a board/input type combination. 
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public InkTool GetToolForBoardId(int boardId, InputType type = InputType.UNDETERMINED)
        {
            return _connectorInstance.GetToolForBoardId(boardId, type);
        }


        /// <summary>
        /// Checks whether a non-cursor tool is up on the specified board
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns>true if a non-cursor tool is up on boardId</returns>
        public bool HasNonCursorToolUp(int boardId)
        {
            return _connectorInstance.HasNonCursorToolUp(boardId);
        }

        /// <summary>
        /// Retrieves the boardId for a contact.
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns>the boardId of the contact</returns>
        public int GetBoardIdFromPointerId(int pointerId)
        {
            return _connectorInstance.GetBoardIdFromPointerId(pointerId);
        }
        public bool PenOutOfTray(int boardId)
        {
            return _connectorInstance.PenOutOfTray(boardId);
        }

        /// <summary>
        /// Checks to see if the digitizer for the boardNum supports Touch Input
        /// </summary>
        /// <param name="boardNum"></param>
        /// <returns></returns>
        public bool SupportsTouchInput(int boardNum)
        {
            return _connectorInstance.SupportsTouchInput(boardNum);
        }

        public bool SupportsTouchRecognition(int boardNum)
        {
            return _connectorInstance.SupportsTouchRecognition(boardNum);
        }

        public bool SupportsPenId(int boardNum)
        {
            return _connectorInstance.SupportsPenId(boardNum);
        }

        public bool GetAssignedToolsForBoard(int boardId, out InkTool penTool, out InkTool fingerTool,
            out InkTool mouseTool, out InkTool eraserTool)
        {
            // All four tools come back through out parameters; the return value is the
            // connector's.
            return _connectorInstance.GetAssignedToolsForBoard(boardId, out penTool, out fingerTool, out mouseTool,
                out eraserTool);
        }

        /// <summary>
        /// Gets the active tool for the given SecondPen
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public bool GetSecondPenTool(int boardId, out InkTool penTool2)
        {
            return _connectorInstance.GetSecondPenTool(boardId, out penTool2);
        }

        private void VelleVioController_OnToolChange(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            // Re-raises the connector event on the connector's thread, unlike the board-number and
            // ink handlers, which marshal to the main thread.
            if (this.OnToolChange != null)
            {
                this.OnToolChange(boardId, pointerId, tool, inputTypes);
            }
        }

        private void VelleVioController_BoardNumberChanged()
        {
            // Marshalled with BeginInvoke, so the connector thread does not wait and subscribers
            // run on the main thread.
            MainThreadInvoker.BeginInvoke(new Action(HandleBoardNumberChange));
        }

        private void HandleBoardNumberChange()
        {
            try
            {
                // A board may now be attached, so the enumerator start check runs before
                // subscribers are told about the change.
                CheckToStartWindowEnumerator();
                if (this.BoardNumberChanged != null)
                {
                    this.BoardNumberChanged();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:HandleBoardNumberChange", ex);
                throw ex;
            }
        }

        private void VelleVioController_CalligraphicInkChanged(bool isCalligraphic)
        {
            // Same marshalling as board-number changes: asynchronous, delivered on the main
            // thread.
            MainThreadInvoker.BeginInvoke(new Action<bool>(HandleCalligraphicInkChange), isCalligraphic);
        }

        private void HandleCalligraphicInkChange(bool isCalligraphic)
        {
            try
            {
                if (this.CalligraphicInkChanged != null)
                {
                    this.CalligraphicInkChanged(isCalligraphic);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:HandleCalligraphicInkChange", ex);
                throw ex;
            }
        }

        public bool GetBoardDriversCalligraphicInkSetting()
        {
            // With no connector, calligraphic ink is reported as off.
            if (_connectorInstance == null)
                return false;
            return _connectorInstance.GetBoardDriversCalligraphicInkSetting();
        }

        internal void ClearInkOnWindow(IntPtr hWnd)
        {
            // An unknown handle is ignored.
            if (m_overlays.ContainsKey(hWnd))
            {
                IOverlay overlay = m_overlays[hWnd];
                overlay.ClearInk();
            }
        }

        internal void ClearInkOnProcess(int p)
        {
            // Only logs the process id; no ink is cleared.
            Logger.Log(LogLevel.WARNING, "VelleVioController:ClearInkOnProcess", "Processs given is {0}", new object[] { p });
        }

        internal Boolean IsWindowInked(IntPtr hWnd)
        {
            // Windows without an overlay report no visible ink.
            if (m_overlays.ContainsKey(hWnd))
            {
                IOverlay overlay = m_overlays[hWnd];

                return overlay.HasVisibleInk();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns hWnd when a usable (non-NullOverlay) overlay exists. Otherwise, when forceCreate
        /// is true and the enumerator is running, the window is shielded from removal, accepted by
        /// the enumerator, and its overlay is created synchronously. Returns IntPtr.Zero when no
        /// usable overlay results.
        /// </summary>
        internal IntPtr FindOverlayRequest(IntPtr hWnd, bool forceCreate)
        {
            // see if we have an overlay already there..
            if (m_overlays.ContainsKey(hWnd))
            {
                IOverlay foundOverlay = m_overlays[hWnd];
                if (!(foundOverlay is NullOverlay))
                {
                    return hWnd;
                }
            }
            // if it's not found but the enumerator needs to find it and forceCreate is asked for, create it.
            if (forceCreate && EnumeratingWindows)
            {
                WindowEvaluationState state = new WindowEvaluationState();
                state.hWnd = hWnd;
                // The safe-from-removal entry prevents the next reconcile from closing the forced
                // overlay before the enumerator lists the window itself.
                state.SetSafeFromRemoval(500L);
                lock (m_safeFromDeletionWindowList)
                {
                    m_safeFromDeletionWindowList.Add(state);
                }

                // ensure the enumerator accepts this window
                m_enumerator.acceptWindow(hWnd);

                // now create the overlay for this window
                // but wait for it to complete..
                MainThreadInvoker.Invoke(new CreateOverlayDelegate(CreateOverlayForWindow), hWnd, true);

                // see what was created..
                if (m_overlays.ContainsKey((IntPtr)hWnd))
                {
                    IOverlay foundOverlay = m_overlays[(IntPtr)hWnd];
                    if (!(foundOverlay is NullOverlay))
                    {
                        return hWnd;
                    }
                }
            }
            return IntPtr.Zero;
        }

        internal string GetTextForStrokes(IntPtr overlayId, List<int> strokeIds)
        {
            // Stays null unless the overlay exists and is of the default overlay type.
            String text = null;

            if (m_overlays.ContainsKey(overlayId))
            {
                IOverlay overlay = m_overlays[overlayId];
                if (overlay is SMARTDefaultOverlay)
                {
                    text = (overlay as SMARTDefaultOverlay).GetTextForStrokes(strokeIds);
                }
            }
            return text;
        }

        internal void RemoveStrokes(IntPtr overlayId, List<int> strokeIds)
        {
            // Overlays of other types, or unknown handles, are ignored.
            if (m_overlays.ContainsKey(overlayId))
            {
                IOverlay overlay = m_overlays[overlayId];
                if (overlay is SMARTDefaultOverlay)
                {
                    (overlay as SMARTDefaultOverlay).RemoveStrokes(strokeIds);
                }
            }
        }

        internal SMARTDefaultOverlay GetOverlay(IntPtr overlayId)
        {
            // Returns null for unknown handles and for overlays not of the default overlay type.
            SMARTDefaultOverlay overlay = null;

            if (m_overlays.ContainsKey(overlayId))
            {
                IOverlay iOverlay = m_overlays[overlayId];
                if (iOverlay is SMARTDefaultOverlay)
                {
                    overlay = iOverlay as SMARTDefaultOverlay;
                }
            }
            return overlay;
        }

        public void OverlayInkStateChanged(IntPtr hWnd, bool bHasInk)
        {
            // Forwards the overlay's ink state for its window over the ink pipe.
            InkPipeComms.GetInstance().SendInkStateUpdate(hWnd, bHasInk);
        }

        /// <summary>
        /// Handler for add-in registration - invoked Asyncrhonously
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="hWnd"></param>
        internal void RegisterAddin(int processId, IntPtr hWnd)
        {
            // Begin the same-thread execution of registration event handling
            MainThreadInvoker.BeginInvoke(new Action<int, IntPtr>(DoRegisterAddin), processId, hWnd);
        }

        /// <summary>
        /// Actions to complete upon a register Addin event
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="hWnd"></param>
        private void DoRegisterAddin(int processId, IntPtr hWnd)
        {
            // Runs on the main thread after BeginInvoke. It marks an existing OfficeOverlay active
            // and also remembers the handle, so an overlay created later starts active.
            try
            {
                if (m_overlays.ContainsKey(hWnd))
                {
                    IOverlay overlay = m_overlays[hWnd];
                    if (overlay is OfficeOverlay)
                    {
                        (overlay as OfficeOverlay).AddInIsActive = true;
                    }
                }
                // keep a list of addins for when they have windows arrive later.
                if (!registeredAddins.Contains(hWnd))
                {
                    // Duplicate registrations add the handle only once.
                    registeredAddins.Add(hWnd);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:DoRegisterAddin", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Passes a message broken apart and parsed into it's components to the overlay 
        /// associated with the target window.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="msgData"></param>
        /// <param name="timestamp"></param>
        internal void PassMessage(IntPtr hWnd, Dictionary<String, String> msgData, DateTime timestamp)
        {
            // Only OfficeOverlay targets get the message, processed on the main thread. An
            // existing overlay of another type drops it. A missing overlay queues it for
            // SendPendingMessages.
            if (m_overlays.ContainsKey(hWnd))
            {
                IOverlay overlay = m_overlays[hWnd];
                if (overlay is OfficeOverlay)
                {
                    MainThreadInvoker.BeginInvoke(new Action<OfficeOverlay, Dictionary<String, String>>(ProcessOverlayMessage), (overlay as 
                        OfficeOverlay), msgData);
                }
            }
            else
            {
                // Messages may arrive from VelleVioComms before the target overlay is created, so we must queue these messages.
                _pendingMessages.Add(new PendingCommsMessage(hWnd, msgData, timestamp));
            }
        }

        /// <summary>
        /// Processes a message that was dispatched via the message pump.
        /// </summary>
        private void ProcessOverlayMessage(OfficeOverlay overlay, Dictionary<String, String> msgData)
        {
            // Runs on the main thread; exceptions are logged and rethrown.
            try
            {
                overlay.ProcessMessage(msgData);
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:ProcessOverlayMessage", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Send a message to the target hWnd over InkPipes
        /// </summary>
        /// <param name="m_hWndAttached"></param>
        /// <param name="msgData"></param>
        public void SendAddinMessage(IntPtr m_hWndAttached, Dictionary<string, string> msgData)
        {
            // The target handle is the window the add-in registered for.
            InkPipeComms.GetInstance().SendRegisteredMessage(m_hWndAttached, msgData);
        }

        /// <summary>
        /// Gets an overlay for a given window handle. It will return null if the overlay is not found.
        /// </summary>
        /// <param name="hWnd">The window handle</param>
        /// <returns>IOverlay overlay for the window handle. null if not found.</returns>
        public IOverlay GetOverlayForWindow(IntPtr hWnd)
        {
            // NullOverlay entries are returned as they are, not as null.
            if (m_overlays.ContainsKey(hWnd))
            {
                return m_overlays[hWnd];
            }
            return null;
        }

        public SBSDKConnector GetSBSDKConnector()
        {
            return _connectorInstance;
        }

        /// <summary>
        /// Sets/enables an InkPen on a specified board/pen ID
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="inputType"></param>
        /// <param name="tool"></param>
        /// <param name="pointerID"></param>
        /// <param name="width"></param>
        /// <param name="color"></param>
        /// <param name="isHighlighter"></param>
        public void SetSBSDKToolEx(int boardId, InputType inputType, ToolType tool, int pointerID = -1, 
            int width = 0, PenColor color = PenColor.Black, bool isHighlighter = false)
        {
            // pointerID defaults to -1 when no specific pointer is given.
            _connectorInstance.SetSBSDKToolEx(boardId, inputType, tool, pointerID, width, color, isHighlighter);
        }

        /// <summary>
        /// Gets an instance of the Privileged Access Client
        /// </summary>
        /// <returns>The PrivilegedAccessClient instance</returns>
        public PrivilegedAccessClient GetPrivilegedAccessClient()
        {
            // Delegates to PrivilegedAccessClient.StartInstance with false.
            return PrivilegedAccessClient.StartInstance(false);
        }

        /// <summary>
        /// Unregisters the addin associated with the hWnd
        /// </summary>
        /// <param name="hWnd"></param>
        internal void UnregisterAddIn(IntPtr hWnd)
        {
            // Begin the same-thread execution of unregistration event handling
            MainThreadInvoker.BeginInvoke(new Action<IntPtr>(DoUnregisterAddIn), hWnd);
        }

        /// <summary>
        /// Runs on the main thread. It clears the add-in flag on an existing OfficeOverlay and
        /// forgets the handle, so overlays created later start inactive.
        /// </summary>
        private void DoUnregisterAddIn(IntPtr hWnd)
        {
            try
            {
                // unmark the addin
                if (m_overlays.ContainsKey(hWnd))
                {
                    IOverlay overlay = m_overlays[hWnd];
                    if (overlay is OfficeOverlay)
                    {
                        (overlay as OfficeOverlay).AddInIsActive = false;
                    }
                }
                // remove from the list of ones we're keeping track of.
                registeredAddins.Remove(hWnd);
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:DoUnregisterAddIn", ex);
                throw ex;
            }
        }

        internal void SettingsUpdate(string subtype)
        {
            // A null subtype is ignored. StartupMode and ToolbarMode run synchronously on the
            // calling thread, Shutdown stops the enumerator, and every other subtype is broadcast
            // on the main thread.
            if (subtype != null)
            {
                if (subtype == "StartupMode" || subtype == "ToolbarMode")
                {
                    UpdateStartupMode();
                }
                else if (subtype == "Shutdown")
                {
                    m_enumerator.DoShutdown();
                }
                else
                {
                    if (subtype == "ShowForegroundOnly")
                    {
                        // ShowForegroundOnly counts towards board presence in
                        // CheckToStartWindowEnumerator, so a change may allow the enumerator to
                        // start before the setting is broadcast.
                        CheckToStartWindowEnumerator();
                    }
                    MainThreadInvoker.BeginInvoke(new Action<String>(UpdateSetting), subtype);
                }
            }
        }

        /// <summary>
        /// Updates SMART Notes Setting and updates overlays and notes with the SettingChanged event 
        /// </summary>
        /// <param name="subtype"></param>
        private void UpdateSetting(string subtype)
        {
            try
            {
                // The value is read once and the same object is given to every overlay and then
                // the desktop overlay.
                object setting = null;
                setting = Settings.GetSettingValue(null, subtype);
                foreach (IOverlay overlay in m_overlays.Values)
                {
                    overlay.SettingUpdated(subtype, setting);
                }
                if (DesktopOverlay != null)
                {
                    DesktopOverlay.SettingUpdated(subtype, setting);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("VelleVioController:UpdateSetting", ex);
                throw ex;
            }
        }

        private void UpdateStartupMode()
        {
            object startupMode = Settings.GetSettingValue(null, "StartupMode");
            // Only an Int32 value is applied; a failed enum conversion is swallowed and the
            // previous mode stays.
            if (startupMode != null && startupMode is Int32)
            {
                try
                {
                    App.startupMode = (StartupMode)startupMode;
                }
                catch (Exception)
                {
                }
            }
            // The new default is stored in App so overlays created later pick it up in
            // CreateOverlayForWindow, and it is also applied to existing overlays.
            ToolbarState defToolbarState = SettingsHelper.GetToolbarStateFromSettings(BoardInfo.GetInstance().HasAttachedBoard());
            App.defaultToolbarState = defToolbarState;
            foreach (IOverlay overlay in m_overlays.Values)
            {
                overlay.SetToolbarState(defToolbarState);
                // When toolbars are hidden, non-Office overlays are forced back to DRAW mode.
                if (defToolbarState == ToolbarState.TB_HIDE && !(overlay is OfficeOverlay))
                {
                    overlay.SetOverlayMode(OverlayMode.DRAW);
                }
            }
        }
    }
}
