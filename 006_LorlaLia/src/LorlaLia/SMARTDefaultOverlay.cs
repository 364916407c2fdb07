/*
 * Attaches a transparent ink acetate window and a floating toolbar to one tracked application
 * window, and keeps both sized, layered and in the right input mode. The three-argument
 * constructor leads to Init, either directly or after a 500 ms delay. Init builds the toolbar,
 * subscribes to helper, tracker and mouse-hook events, and gives the mouse, finger and pen inputs
 * a selection tool. The acetate itself is created lazily, on first input or when a drawing tool is
 * assigned. m_toolbar_VelleVioActivationChanged is the central mode switch: it maps requests
 * through the _enabledMode/_disabledMode pair, registers or unregisters the application's windows
 * with the SBSDK connector, and drops to background-only mode when another consumer holds one of
 * those windows. Tracker location updates drive board detection, a five-second no-boards timer,
 * acetate sizing in WPF units and z-order placement, while Close tears the pieces down in a fixed
 * order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DraleRix;
using VellaNia;
using VellaNia.Model;
using DraveZo;
using DraveZo.Extensions;
using VelleVioOverlayBase;
using ObtaDor;
using RenteMex;
using RenteMex.View.ToolbarMain;
using RenteMex.View;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Rect = System.Windows.Rect;
using BoardInfo = DraleRix.BoardInfo;
using DraveZo.SBSDK;
using TorneNex;
using IOverlay = VelleVioOverlayBase.IOverlay;
using InputType = DraveZo.SBSDK.InputType;

namespace LorlaLia
{
    /// <summary>
    /// SMARTDefaultOverlay is a base class for creating overlays which are available by default.
    /// 
    /// As such, it contains implementations for things like toolbar and acetate-handling, as well as virtual
    /// functions for adding custom behaviors in child classes.
    /// </summary>
    public class SMARTDefaultOverlay : IOverlay, IToolSource, ISBSDKToolChanger, IMenuRequestHandler
    {
        /// <summary>
        /// Period of windowRegisteredTimer. On each tick the attached window's children are
        /// rescanned: new children are registered, and any child already claimed by another SBSDK
        /// consumer is detected.
        /// </summary>
        private const double WindowRegistrationInterval = 2000; // ms
        /// <summary>
        /// Used only on Windows XP. This many consecutive location-change updates mark the start of
        /// a drag, which hides both windows. Non-location updates must then exceed this count
        /// (three with a value of 2) before the drag is treated as finished. See
        /// tracker_LocationAndZOrderUpdate.
        /// </summary>
        private const int DragRecognitionCount = 2;

        #region Members
        // SMARTs identification and version scheme.
        private const string identifier = "SMARTDefaultOverlay";
        private const double version = 1.0;
        /// <summary>
        /// Evaluated once per process and shared by all instances. It turns on the drag-hiding
        /// logic in tracker_LocationAndZOrderUpdate.
        /// </summary>
        private static bool _isWinXP = OSUtilities.IsWindowsXP();
        /// <summary>
        /// Receives SBSDK input for the attached window and its children. Init creates it with
        /// callbacks for ink start and registration changes. CreateAcetate chains it to the
        /// acetate's own consumer, and Close resets and drops it.
        /// </summary>
        protected OverlaySBSDKConsumer _overlayConsumer;

        /// <summary>
        /// Handle of the tracked application window, set once in ConstructorInit. Child scans,
        /// board lookup, registration and z-order placement are all keyed off this handle.
        /// </summary>
        protected IntPtr m_hWndAttached = IntPtr.Zero;
        /// <summary>
        /// Stays null until CreateAcetate succeeds. Every accessor below therefore checks it and
        /// returns a neutral value (null, -1 or IntPtr.Zero) while no acetate exists.
        /// </summary>
        protected DefaultOverlayWindow m_overlay = null;
        protected RenteMex.View.ToolbarMain.ToolbarWindow m_toolBar = null;
        protected IWindowTracker m_tracker = null;
        protected IWindowData m_windowData;

        protected ChildWindowMonitor m_childWindowMonitor;
        /// <summary>
        /// Set by the acetate's Loaded handler. m_overlay_Activated does nothing until it is true.
        /// </summary>
        private bool m_overlayLoaded = false;
        /// <summary>
        /// True between the toolbar's Loaded and Unloaded events. It gates the toolbar
        /// repositioning in m_overlay_Activated.
        /// </summary>
        private bool m_toolbarLoaded = false;

        /// <summary>
        /// Last maximized state reported by the tracker. It is reused when a roll-up animation
        /// completes and the toolbar is repositioned.
        /// </summary>
        private bool m_bIsMaximized = false;

        protected IOverlayHelper m_helper = null;
        /// <summary>
        /// Captured once in ConstructorInit and used by both SendMouseInput overloads. While it is
        /// null those methods do nothing.
        /// </summary>
        private PrivilegedAccessClient _pac;
        
        /// <summary>
        /// Read only for the analytics event in the mode switch, where a null value is logged as an
        /// empty string.
        /// </summary>
        private string m_processRegName;

        // State of overlay and sub functions
        protected DraveZo.OverlayMode m_overlayMode = OverlayMode.Active;
        /// <summary>
        /// The pair the mode switch maps generic requests onto. A request for Active or
        /// BackgroundOnlyActive becomes _enabledMode, and other requests except NoBoards and
        /// VideoOverlay become _disabledMode. Both are rewritten after every switch, so an overlay
        /// in background-only operation stays background-only when the toolbar toggles it.
        /// </summary>
        private DraveZo.OverlayMode _enabledMode = OverlayMode.Active, _disabledMode;
        /// <summary>
        /// Mode to restore when boards come back. timerDisconnect_Tick captures it before switching
        /// away, and falls back to Active when the current mode is already a no-board mode.
        /// </summary>
        protected DraveZo.OverlayMode _preNoBoardsState = OverlayMode.Active;
        
        /// <summary>
        /// Set at the start of Close. rollUpAnimation_Completed checks it, so a late animation
        /// callback does not reposition windows that are being torn down.
        /// </summary>
        protected bool bIsClosing;

        // This rect stores the coordinates relative to primary display
        private System.Windows.Rect m_rcAttachedWnd;

        /// <summary>
        /// Current tools for mouse, HID finger and HID pen input. AssignToAllHIDTools and Init
        /// sometimes write these backing fields directly, skipping the setters' side effects. The
        /// property setters refresh the acetate's interaction state and notify the toolbar.
        /// </summary>
        private InkTool mouseAssignedTool = null;
        private InkTool hidFingerAssignedTool = null;
        private InkTool hidPenAssignedTool = null;
        private InkTool tempSelectionTool = new InkTool();
        
        private bool m_bDefaultCalligraphic = false; //whether to use calligraphic ink by default (only on >=v26 boards)

        /// <summary>
        /// Set when the process name exactly matches the literal in the constructor. It enables the
        /// context-menu z-order case in tracker_LocationAndZOrderUpdate, where menu windows are
        /// matched against ffProcessId.
        /// </summary>
        private bool bIsFirefox;
        private int ffProcessId;

        protected ToolNotificationBubble m_notiBubble;
        private VisibilityCallback _visibilityCallback;
        /// <summary>
        /// Native handle of the notification bubble. It is filled when the bubble loads and cleared
        /// before the bubble closes; WindowPositionsUpdated does nothing while it is zero.
        /// </summary>
        private IntPtr hWndNotificationBubble;

        /// <summary>
        /// Cached result of the transparent-monitor check. OnNBTransparentModeChanged acts only
        /// when a fresh check differs from it.
        /// </summary>
        private bool m_bInNBTransparentMonitors;
        /// <summary>
        /// Child window list saved on the previous unregister notification. A window that has
        /// already been destroyed can still be recognised as one of the attached window's children
        /// through this list.
        /// </summary>
        private List<int> _lastChildWindowList;

        /// <summary>
        /// Drag-detection state for Windows XP. m_startDragging counts location changes up to
        /// DragRecognitionCount, m_stopDragging counts the non-location updates that follow, and
        /// m_bhidden records that both windows were hidden for the drag.
        /// </summary>
        private int m_startDragging;
        private int m_stopDragging;
        private bool m_bhidden;
        /// <summary>
        /// Switched on the first time a plain SetWindowPos on the acetate fails while the
        /// privileged client allows it. No code here switches it back, so all later z-order updates
        /// go through the privileged client.
        /// </summary>
        private bool m_bPrivileged;

        protected ToolbarState m_toolbarState;
        protected OverlayOptions _overlayOptions;
        /// <summary>
        /// Calligraphic setting from the "setcalligraphic" menu action; null means no override.
        /// When it is set, tools passed on or returned by this class are cloned with
        /// CalligraphicInk replaced, so the original tool objects are not modified.
        /// </summary>
        private bool? _calligraphicOverride;

        /// <summary>
        /// Exposes the last attached-window rectangle stored by the tracker handler, in the units
        /// the tracker reports. This class divides it by DPIUtils.DPIX/DPIY before sizing the
        /// acetate.
        /// </summary>
        protected Rect AttachedWndFrame
        {
            get
            {
                return m_rcAttachedWnd;
            }
        }
        /// <summary>
        /// Shared timer. On the delayed start path it first fires once after 500 ms. Init then
        /// retargets it to a 5-second no-boards delay handled by timerDisconnect_Tick. Close stops
        /// it and sets it to null.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Periodic registration sweep. It starts after the underlying windows are registered and
        /// is re-enabled on mode changes; only UnregisterAllWindows stops it. DispatcherTimer keeps
        /// firing until stopped.
        /// </summary>
        private DispatcherTimer windowRegisteredTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Started on input when no ink is visible; its handler stops it after the first tick, so
        /// it acts as a one-shot fade-out trigger.
        /// </summary>
        protected DispatcherTimer m_toolBarFadedTimer = new DispatcherTimer();

        #endregion Members

        #region Events

        /// <summary>
        /// These events are raised by forwarding the acetate's events of the same kind. Gesture is
        /// forwarded only while OverlayOptions.GestureSupport is configured.
        /// </summary>
        public event GroupCompleteIdHandler Group;
        public event VellaNia.GestureHandler Gesture;
        public event OverlayClosingHandler Closing;
        public event EventHandler AcetateCreated;
        public event AskExitAppHandler ExitAppAsked;

        #endregion Events

        /// <summary>
        /// The TemporarilyHide flags must be written before the show or hide calls.
        /// ShowToolbarWindow refuses to show a toolbar whose flag is set, so clearing the flag
        /// first is what lets the show calls below succeed.
        /// </summary>
        protected void TemporarilyHide(bool bHide)
        {
            if (m_overlay != null)
            {
                m_overlay.TemporarilyHide = bHide;
            }
            if (m_toolBar != null)
            {
                m_toolBar.TemporarilyHide = bHide;
            }

            if (bHide)
            {
                HideOverlayWindow();
                HideToolbarWindow();
            }
            else
            {
                ShowOverlayWindow();
                ShowToolbarWindow();
            }
        }

        // Constructor for normal overlays
        public SMARTDefaultOverlay() { }

        // Constructor for overlays to be created by the VelleVioOverlayManager
        public SMARTDefaultOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker wndTracker)
        {
            // Any null argument returns without calling ConstructorInit. The object then has no
            // toolbar, tracker, consumer or registrations, and Init never runs.
            if (helper == null || processInfo == null || wndTracker == null)
            {
                return;
            }

            // Exact, case-sensitive comparison. The process id is kept so that
            // FindFireFoxMenuWindow accepts menu windows from this one process only.
            bIsFirefox = (processInfo.ProcessName != null) && processInfo.ProcessName == "firefox";
            if (bIsFirefox)
            {
                ffProcessId = processInfo.ProcessId;
            }
            ConstructorInit(helper, processInfo, wndTracker);
        }

        // Constructor cannot call virtual functions, but this init can
        protected void ConstructorInit(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker wndTracker)
        {
            // The tracker, window handle, window data, helper and privileged client are stored
            // before Init runs, because Init and the handlers it wires read all of them.
            m_tracker = wndTracker;

            string strProcessRegName = processInfo.GetProcessRegistryName();
            Logger.Log(LogLevel.Debug, "SMARTDefaultOverlay:SMARTDefaultOverlay", "Creating new SMARTDefaultOverlay for {0}", 
                strProcessRegName == null ? "Unknown" : strProcessRegName);
            m_hWndAttached = processInfo.HWND;
            m_windowData = new WindowData(new NativeInterop());

            m_windowData.WndAttached = m_hWndAttached;
            m_helper = helper;
            _pac = m_helper.GetPrivilegedAccessClient();

            m_childWindowMonitor = new ChildWindowMonitor();

            // For the window class in this literal, Init is deferred by 500 ms through the shared
            // timer. The deferred path in timer_Tick also calls Show and reapplies the mode
            // itself.
            if (processInfo.ClassName != null && processInfo.ClassName == "rctrl_renwnd32")
            {
                // For bug 25186 in SB, we want to delay the starting point of the overlay for this app
                // by 500 ms
                timer.Tick += timer_Tick;
                timer.Interval = TimeSpan.FromMilliseconds(500);
                timer.Start();
            }
            else
            {
                Init();
            }
        }

        /// <summary>
        /// Returns the options as stored by Configure. They may include DisableNativeHoverSupport,
        /// which Configure adds automatically when GestureSupport is set.
        /// </summary>
        public OverlayOptions Config
        {
            get { return _overlayOptions; }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The handler unhooks itself before calling Init, because Init attaches
            // timerDisconnect_Tick to the same timer and changes its interval to 5 seconds. If it
            // stayed attached, every later disconnect tick would rerun Init.
            timer.Stop();
            timer.Tick -= timer_Tick;
            Init();
            Show();
            // Reapplies the current mode with saving and animation, so the acetate and toolbar
            // reflect the mode after the delayed start.
            m_toolbar_VelleVioActivationChanged(m_overlayMode, true, true, false);
        }

        public void MouseButtonEventHandler(object sender, MouseButtonEventArgs e)
        {
            // A WPF mouse press on the acetate is passed on as an input start with pointer id -5,
            // the id this class uses for the mouse throughout. The position is relative to the
            // acetate, and the attached window's handle is given as the source window for the
            // coordinate conversion.
            overlay_MouseDownOrSBInkStart(m_hWndAttached.ToInt32(), -5, e.GetPosition(m_overlay));
        }

        protected void Init()
        {
            // The order here matters. Timers get their handlers first, and the toolbar is built
            // before the helper events are hooked, because those handlers use m_toolBar. The SBSDK
            // consumer exists before any registration, and the virtual Initialize hook runs last
            // so subclasses see a fully wired object.
            timer.Interval = TimeSpan.FromSeconds(5);
            timer.Tick += timerDisconnect_Tick;

            windowRegisteredTimer.Interval = TimeSpan.FromMilliseconds(WindowRegistrationInterval);
            windowRegisteredTimer.Tick += windowRegisteredTimer_Tick;

            m_toolBarFadedTimer.Tick += m_toolBarFadedTimer_Tick;
            m_toolBarFadedTimer.Interval = TimeSpan.FromSeconds(5);

            ProcessInfo processInfo = new ProcessInfo(m_hWndAttached);

            m_toolBar = new ToolbarWindow(m_hWndAttached, processInfo.GetProcessRegistryName(), this, m_helper.GetPrivilegedAccessClient());
            m_helper.OnToolChange += m_helper_OnToolChange;
            m_helper.BoardNumberChanged += m_helper_BoardNumberChanged;

            m_toolBar.FlyoutState.Helper = m_helper;
            m_toolBar.FlyoutState.ToolSource = this;

            m_helper.CalligraphicInkChanged += m_helper_CalligraphicInkChanged;

            // The first argument is the next consumer in the chain. It stays null until
            // CreateAcetate links the acetate's consumer.
            _overlayConsumer = new OverlaySBSDKConsumer(null,
                m_hWndAttached, overlay_MouseDownOrSBInkStart, OverlaySBSDBConsumer_WindowRegistrationChanged);

            m_toolBar.Loaded += m_toolBar_Loaded;
            m_toolBar.Unloaded += m_toolBar_Unloaded;
            m_toolBar.VelleVioActivatedChanged += m_toolbar_VelleVioActivationChanged;
            m_toolBar.ExitAppAsked += m_toolBar_ExitAppAsked;

            m_tracker.TitleBarClicked += tracker_TitleBarClicked;
            MouseHook.GlobalMouseDown += overlay_GlobalMouseDown;

            // Read once from the board driver settings. SetSBSDKTool and SetSBSDKToolEx pass it
            // when they build pen tools.
            m_bDefaultCalligraphic = m_helper.GetBoardDriversCalligraphicInkSetting();
            m_toolBar.SetCalligraphicValue(m_bDefaultCalligraphic, false);

            mouseAssignedTool = new InkTool();
            mouseAssignedTool.SetSelectionTool();
            // The field already holds this object when the setter runs. The strict timestamp test
            // in IsToolAppliedToAllHIDTypes therefore fails, and the selection tool is not spread
            // to the other inputs. The setter still updates the acetate state and tells the
            // toolbar about the mouse tool; the same applies to the finger and pen assignments
            // below.
            MouseAssignedTool = mouseAssignedTool;

            hidFingerAssignedTool = new InkTool();
            hidFingerAssignedTool.SetSelectionTool();
            HIDFingerAssignedTool = hidFingerAssignedTool;

            hidPenAssignedTool = new InkTool();
            hidPenAssignedTool.SetSelectionTool();
            HIDPenAssignedTool = hidPenAssignedTool;

            // Virtual hook for subclasses; the base implementation is empty.
            Initialize();
        }

        protected virtual void CreateAcetate()
        {
            // Does nothing when an acetate already exists or when the mode is Disabled or
            // BackgroundOnly. Callers must re-check m_overlay afterwards, as AddStroke and
            // UpdateOverlayStateForToolAssignment do.
            if (m_overlay == null && 
                m_overlayMode != DraveZo.OverlayMode.Disabled && 
                m_overlayMode != DraveZo.OverlayMode.BackgroundOnly)
            {
                m_overlay = new DefaultOverlayWindow(this, this, BoardInfo.GetInstance());
                // With this link, SBSDK input received by _overlayConsumer continues on to the
                // acetate's own consumer.
                _overlayConsumer.NextConsumerInChain = m_overlay.EventConsumer;

                m_overlay.VisibleInkStateChanged += MarkerInkLayer_VisibleInkStateChanged;
                m_overlay.SendMouseLeftClickRequired += MarkerInkLayer_SendMouseLeftClickRequired;
                m_overlay.PreviewMouseDown += MouseButtonEventHandler;

                m_overlay.EnableFlicks = true;
                m_overlay.Gesture += m_overlay_Gesture;
                m_overlay.Loaded += new RoutedEventHandler(m_overlay_Loaded);
                m_overlay.Activated += m_overlay_Activated;
                m_overlay.UpdateDropShadowSetting();

                // Logs an analytics event naming the application the acetate was created for. An
                // application whose name cannot be found is logged under the fallback literal.
                UTAPI.Event drawingOverVideoScreen = new UTAPI.Event(UTEnum.Events.UsingDefaultOverlay, UTEnum.Methods.Initiate);
                drawingOverVideoScreen.push(UTEnum.Params.AppName, GetAppNameOfAttachedWnd(m_hWndAttached));
                drawingOverVideoScreen.log();

                m_overlay.OverlayAppName = GetAppNameOfAttachedWnd(m_hWndAttached);
                m_overlay.Group += m_overlay_Group;
                m_overlay.Stroke += m_overlay_Stroke;
                // Options, mode and the transparent-monitor flag are applied before the first
                // show. The new window therefore starts consistent with state that changed while
                // no acetate existed.
                m_overlay.Configure(_overlayOptions);
                m_overlay.SetOverlayMode(m_overlayMode);
                m_overlay.TransparentNB = m_bInNBTransparentMonitors;
                ShowOverlayWindow();
                // Raised after the window has been asked to show, with null event args.
                if (AcetateCreated != null)
                {
                    AcetateCreated.Invoke(this, null);
                }
            }
        }

        private void m_toolBar_ExitAppAsked()
        {
            if (ExitAppAsked != null)
            {
                ExitAppAsked();
            }
        }

        public IntPtr AcetateHWND
        {
            get
            {
                // Zero until an acetate exists. Handle-based callers such as the window
                // registration code use DefaultOverlayHandle directly instead.
                if (m_overlay == null)
                {
                    return IntPtr.Zero;
                }
                return m_overlay.DefaultOverlayHandle;
            }
        }

        public event VellaNia.StrokeHandler Stroke;
        void m_overlay_Stroke(InkBase stroke)
        {
            if (Stroke != null)
            {
                Stroke(stroke);
            }
        }


        void m_overlay_Gesture(GestureType type, Point ptStart, Point ptEnd)
        {
            // Any GestureSupport bit counts. With the option off, gestures from the acetate are
            // dropped even when subscribers exist.
            if (((_overlayOptions & OverlayOptions.GestureSupport) > 0) && Gesture != null)
            {
                Gesture(type, ptStart, ptEnd);
            }
        }

        void m_overlay_Group(List<int> strokes)
        {
            if (Group != null)
            {
                Group(strokes);
            }
        }

        public string GetTextForStrokes(List<int> strokeIds)
        {
            string text = null;
            // Returns null, not an empty string, when no acetate exists.
            if (m_overlay != null)
            {
                text = m_overlay.GetTextForStrokes(strokeIds);
            }
            return text;
        }

        public void RemoveStrokes(List<int> strokeIds)
        {
            if (m_overlay != null)
            {
                m_overlay.RemoveStrokes(strokeIds);
            }
        }

        public void AddStroke(Color color,
            double penWidth,
            bool isCalligraphic,
            bool isHighlighter,
            IEnumerable<InkPoint> inkPoints,
            Matrix matrix,
            DoubleCollection dashArray)
        {
            // If the mode prevents creating an acetate, m_overlay is still null here and the
            // stroke is not added.
            if (m_overlay == null)
            {
                CreateAcetate();
            }
            if (m_overlay != null)
            {
                m_overlay.AddStroke(color, penWidth, isCalligraphic, isHighlighter, inkPoints, matrix, dashArray);
            }
        }

        public List<int> GetAllStrokeIds()
        {
            // Returns null, not an empty list, when no acetate exists, so callers must handle
            // null.
            if (m_overlay != null)
            {
                return m_overlay.GetAllStrokeIds();
            }
            return null;
        }

        public InkBase GetStroke(int strokeId)
        {
            if (m_overlay != null)
            {
                return m_overlay.GetStroke(strokeId);
            }
            return null;
        }

        public int GetGroupForStroke(InkBase stroke)
        {
            if (m_overlay != null)
            {
                return m_overlay.GetGroupForStroke(stroke);
            }
            // -1 means "no group" because no acetate exists to look the stroke up in.
            return -1;
        }

        private string GetAppNameOfAttachedWnd(IntPtr hWnd)
        {
            // An exception from the process lookup, or a null or empty name, produces the fixed
            // fallback literal, so callers never receive null.
            try
            {
                IProcessInfo procInfo = new ProcessInfo(hWnd);
                string appName = procInfo.GetProcessRegistryName();
                if (!string.IsNullOrEmpty(appName))
                {
                    return appName;
                }
            }
            catch (Exception)
            {
            }
            return "UnknownAppName";
        }

        protected virtual bool UseDetailedInkThickness(IRegistry registry = null)
        {
            // Only an integer 0 turns the option off; a missing setting also gives false. Any
            // other value gives true, including a non-integer one. For example: 0 gives false, 1
            // gives true, 7 gives true and a string value gives true.
            var setting = Settings.GetSettingValue(null, "DetailedInkThickness", registry);
            if (setting == null)
            {
                return false;
            }
            if (((setting != null) && setting is int) && (((int)setting) == 0))
            {
                return false;
            }
            return true;
        }

        public virtual void Initialize()
        {
        }

        public void ShowVelleVioIsChangingBubble(VisibilityCallback callback)
        {
            // The callback is stored for BubbleLoaded. It is called immediately with false when
            // there is no toolbar; otherwise it is called once the bubble's visibility has been
            // decided.
            _visibilityCallback = callback;

            if (m_toolBar == null)
            {
                callback(false);
                return;
            }
            Point arrowLocation;
            // GetWindowRectEx returns the window rectangle in units that the code divides by the
            // DPI factors to get WPF units. For example, a 1000×800 window at the origin gives a
            // centre point of (500, 400) before DPIUtils.DivideByDPI is applied.
            Rect attachedWindowSize = NativeInteropHelpers.GetWindowRectEx(m_hWndAttached);
            SkinType skin = XAMLHelpers.GetCurrentSkinType();
            bool animate = true;
            // Animation is off for the small skin, and also when the toolbar is hidden (see the
            // else branch).
            if (skin == SkinType.Small)
            {
                animate = false;
            }
            if (m_toolBar.IsVisible)
            {
                arrowLocation = m_toolBar.GetArrowLocation();
            }
            else
            {
                Point point = new Point(attachedWindowSize.Left + (attachedWindowSize.Width / 2), attachedWindowSize.Top + (attachedWindowSize.Height / 2));
                arrowLocation = DPIUtils.DivideByDPI(point);
                animate = false;
            }

            // The application rectangle is converted to WPF units by dividing each edge and size
            // by DPIX or DPIY. The bubble uses it, together with the dock side, to place itself
            // relative to the arrow.
            Rect rcAppLocation = new Rect(attachedWindowSize.Left / DPIUtils.DPIX, attachedWindowSize.Top / DPIUtils.DPIY, attachedWindowSize.Width / DPIUtils.DPIX, attachedWindowSize.Height / DPIUtils.DPIY);

            ToolBarLocation figRegToolbarMenuDockLocation = m_toolBar.Location;
            m_notiBubble = new ToolNotificationBubble(arrowLocation, rcAppLocation, figRegToolbarMenuDockLocation.Dock, animate);
            m_notiBubble.Loaded += BubbleLoaded;
            m_notiBubble.Show();
        }

        private void BubbleLoaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists only after the window has loaded, which is why it is
            // captured here. Opacity starts at 0 so the bubble stays invisible unless the checks
            // below pass.
            hWndNotificationBubble = new System.Windows.Interop.WindowInteropHelper(m_notiBubble).Handle;
            m_notiBubble.Opacity = 0.0;

            WindowPositionsUpdated(false);

            if (m_toolBar == null)
            {
                if (_visibilityCallback != null)
                {
                    _visibilityCallback(false);
                }
                return;
            }
            if (m_toolBar.IsVisible)
            {
                Point arrowLocation = m_toolBar.GetArrowLocation();
                // Converts the bubble bounds from WPF units back to pixels by multiplying by the
                // DPI factors, the reverse of the division used when the bubble was created.
                double notiBubbleLeft = m_notiBubble.Left * DPIUtils.DPIX;
                double notiBubbleWidth = m_notiBubble.ActualWidth * DPIUtils.DPIX;
                double notiBubbleHeight = m_notiBubble.ActualHeight * DPIUtils.DPIY;
                double notiBubbleTop = m_notiBubble.Top * DPIUtils.DPIY;
                Rect bubbleRect = new Rect(notiBubbleLeft, notiBubbleTop, notiBubbleWidth, notiBubbleHeight);

                // Clipped to the attached window. If they do not overlap at all, Intersect yields
                // Rect.Empty and the unclipped rectangle is used instead.
                bubbleRect.Intersect(NativeInteropHelpers.GetWindowRectEx(m_hWndAttached));
                if (bubbleRect == Rect.Empty)
                {
                    bubbleRect = new Rect(notiBubbleLeft, notiBubbleTop, notiBubbleWidth, notiBubbleHeight);
                }
                // Shrinks the rectangle by 10 units times the DPI factor on every side, so the
                // corner probes land inside the bubble rather than on its border.
                bubbleRect.Inflate(-10 * DPIUtils.DPIX, -10 * DPIUtils.DPIY);

                Point topLeft = new Point(bubbleRect.Left, bubbleRect.Top);
                Point topRight = new Point(bubbleRect.Right, bubbleRect.Top);
                Point bottomLeft = new Point(bubbleRect.Left, bubbleRect.Bottom);
                Point bottomRight = new Point(bubbleRect.Right, bubbleRect.Bottom);

                // On the toolbar's side, both corners are moved to 100 units from the arrow; only
                // the part of the bubble away from the toolbar is tested. Example with DPIX 1 and
                // Dock.Right: an arrow at X 900 moves both right corners to X 800.
                switch (m_toolBar.Location.Dock)
                {
                    case System.Windows.Controls.Dock.Right:
                        topRight.X = (arrowLocation.X - 100) * DPIUtils.DPIX;
                        bottomRight.X = (arrowLocation.X - 100) * DPIUtils.DPIX;
                        break;
                    case System.Windows.Controls.Dock.Left:
                        topLeft.X = (arrowLocation.X + 100) * DPIUtils.DPIX;
                        bottomLeft.X = (arrowLocation.X + 100) * DPIUtils.DPIX;
                        break;
                    case System.Windows.Controls.Dock.Top:
                        topLeft.Y = (arrowLocation.Y + 100) * DPIUtils.DPIY;
                        topRight.Y = (arrowLocation.Y + 100) * DPIUtils.DPIY;
                        break;
                    case System.Windows.Controls.Dock.Bottom:
                        bottomLeft.Y = (arrowLocation.Y - 100) * DPIUtils.DPIY;
                        bottomRight.Y = (arrowLocation.Y - 100) * DPIUtils.DPIY;
                        break;
                }

                // WindowFromPoint at each corner must resolve to a window whose top-level ancestor
                // is the attached window. One corner over another window keeps the bubble at
                // opacity 0.
                bool bTopLeftCornerInWindow = PointInWindow(topLeft, m_hWndAttached);
                bool bTopRightCornerInWindow = PointInWindow(topRight, m_hWndAttached);
                bool bBottomLeftCornerInWindow = PointInWindow(bottomLeft, m_hWndAttached);
                bool bBottomRightCornerInWindow = PointInWindow(bottomRight, m_hWndAttached);

                if (bTopLeftCornerInWindow && bTopRightCornerInWindow && bBottomLeftCornerInWindow && bBottomRightCornerInWindow)
                {
                    m_notiBubble.Opacity = 1;
                    m_notiBubble.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // With the toolbar hidden there is no overlap test, so the bubble is shown
                // unconditionally.
                m_notiBubble.Opacity = 1;
                m_notiBubble.Visibility = Visibility.Visible;
            }

            if (_visibilityCallback != null)
            {
                // Reports true only when the bubble actually became visible.
                _visibilityCallback(m_notiBubble.Opacity == 1);
            }
        }

        protected bool PointInWindow(Point pt, IntPtr hWndPtr)
        {
            // Coordinates are truncated to integers for WindowFromPoint, so the point must already
            // be in screen pixels.
            System.Drawing.Point drawingPoint = new System.Drawing.Point((int)pt.X, (int)pt.Y);
            IntPtr hWnd = NativeInterop.GetInstance().WindowFromPoint(drawingPoint);

            int hWndInt = hWndPtr.ToInt32();
            int hWndParent = GetTopLevelParent(hWnd);
            if (GetTopLevelParent(hWnd) == hWndPtr.ToInt32())
            {
                return true;
            }
            return false;
        }

        protected int GetTopLevelParent(IntPtr hWnd)
        {
            // Follows GetParent until it returns zero and returns the last non-zero handle; a
            // window without a parent is returned unchanged. The handle is narrowed to int,
            // matching how this class compares handles elsewhere.
            IntPtr hWndParent = hWnd;
            IntPtr hWndTemp = NativeInteropMethods.GetParent(hWndParent);
            while (hWndTemp != IntPtr.Zero)
            {
                hWndParent = hWndTemp;
                hWndTemp = NativeInteropMethods.GetParent(hWndParent);
            }
            return hWndParent.ToInt32();            
        }

        public virtual void ShowOverlayWindow()
        {
            // The acetate's own ShouldShow decides; a null acetate is silently skipped.
            if (m_overlay != null && m_overlay.ShouldShow)
            {
                m_overlay.Show();
            }
        }

        public virtual void HideOverlayWindow()
        {
            if (m_overlay != null)
            {
                m_overlay.Hide();
            }
        }

        public void ShowToolbarWindow()
        {
            // Both the toolbar's ShouldShow and its TemporarilyHide flag must permit showing.
            if (m_toolBar != null && m_toolBar.ShouldShow && !m_toolBar.TemporarilyHide)
            {
                m_toolBar.Show();
            }
        }

        public void HideToolbarWindow()
        {
            if (m_toolBar != null)
            {
                m_toolBar.Hide();
            }
        }

        public void SetTransparentNBForOverlayWindowAndToolbar(bool bTransparentNB)
        {
            SetTransparentNBForOverlayWindow(bTransparentNB);
            SetTransparentNBForToolbar(bTransparentNB);
        }

        public virtual void SetTransparentNBForOverlayWindow(bool bTransparentNB)
        {
            if (m_overlay != null)
            {
                m_overlay.TransparentNB = bTransparentNB;
            }
        }

        public void SetTransparentNBForToolbar(bool bTransparentNB)
        {
            if (m_toolBar != null)
            {
                m_toolBar.TransparentNB = bTransparentNB;
            }
        }

        public virtual void OnNBTransparentModeChanged()
        {
            bool bInNBTransparentMonitors = TransparentNBMonitorInfo.GetInstance().IsInNBTransparentMonitors(m_hWndAttached);
            // Acts only when the flag actually changes. Entering a transparent monitor hides both
            // windows; leaving one lets each window show again, subject to its own show rules.
            if (bInNBTransparentMonitors != m_bInNBTransparentMonitors)
            {
                m_bInNBTransparentMonitors = bInNBTransparentMonitors;
                SetTransparentNBForOverlayWindowAndToolbar(bInNBTransparentMonitors);

                if (bInNBTransparentMonitors)
                {
                    HideOverlayWindow();
                    HideToolbarWindow();
                }
                else
                {
                    ShowOverlayWindow();
                    ShowToolbarWindow();
                }
            }
        }

        private void m_helper_OnToolChange(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            InkTool toolUsed = tool;
            // When an override is set, the tool is cloned before CalligraphicInk changes, so the
            // helper's tool object is not modified.
            if (tool != null && _calligraphicOverride != null)
            {
                toolUsed = tool.Clone();
                toolUsed.CalligraphicInk = _calligraphicOverride.Value;
            }
            if (m_toolBar != null)
            {
                m_toolBar.ToolChanged(boardId, pointerId, toolUsed, inputTypes);
            }
            // Store the tool assigned to a board
            if (inputTypes != null)
            {
                // Tools are stored per input type only for boards currently under the toolbar.
                // Mouse tools are always kept. Pen and finger tools are kept only when no non-HID
                // board is present, because GetToolForPointerId reads them only in that case.
                if (m_toolBar != null && m_toolBar.FlyoutState != null)
                {
                    if (m_toolBar.FlyoutState.BoardIds != null
                        && m_toolBar.FlyoutState.BoardIds.Contains(boardId))
                    {
                        foreach (InputType inputType in inputTypes)
                        {
                            if (inputType == InputType.HIDMouseInput)
                            {
                                MouseAssignedTool = toolUsed;
                            }
                            else if (inputType == InputType.HIDPen && NoBoardsOrHIDOnly(null))
                            {
                                HIDPenAssignedTool = toolUsed;
                            }
                            else if (inputType == InputType.HIDFinger && NoBoardsOrHIDOnly(null))
                            {
                                HIDFingerAssignedTool = toolUsed;
                            }
                        }

                        // In BackgroundOnlyActive the acetate draws only while a drawing tool is
                        // active; a selection tool puts it back into selection handling.
                        if (m_overlayMode == OverlayMode.BackgroundOnlyActive && m_overlay != null)
                        {
                            m_overlay.MouseInteractionST = (toolUsed.ToolType == ToolType.Selection ? MouseInteractionState.Selection : MouseInteractionState.Draw);
                        }
                    }
                }
            }
            if (m_overlay != null)
            {
                // Any tool other than selection ends text recognition on the acetate.
                if (toolUsed.ToolType != ToolType.Selection)
                {
                    m_overlay.StopTextRecognition();
                }

                if (m_toolBar != null)
                {
                    if (m_toolBar.FlyoutState.BoardIds.Contains(boardId))
                    {
                        // Tool changes mean the selection state has gone away - for example the user is writing
                        m_overlay.ClearSelection();
                    }
                }
            }
        }

        protected virtual void UpdateInteractionState()
        {
            // ORs HasNonCursorToolUp over every board under the toolbar. One such board is enough
            // to put the acetate into Draw. With an empty board list nothing is added and the
            // state stays Selection. Other modes are left untouched.
            if (m_overlayMode == OverlayMode.BackgroundOnlyActive)
            {
                if (m_toolBar != null)
                {
                    bool hasActiveCursorTool = false;
                    foreach (int id in m_toolBar.FlyoutState.BoardIds)
                    {
                        hasActiveCursorTool |= m_helper.HasNonCursorToolUp(id);
                    }

                    if (m_overlay != null)
                    {
                        m_overlay.MouseInteractionST = hasActiveCursorTool ? MouseInteractionState.Draw : MouseInteractionState.Selection;
                    }
                }
            }
        }

        protected virtual void MarkerInkLayer_VisibleInkStateChanged(bool bHasVisibleInk)
        {
            if (m_toolBar != null)
            {
                // Tells the toolbar whether the acetate has visible ink. Any ink change also
                // resets the first-touch-with-eraser flag.
                m_toolBar.HasVisibleAnnotation = bHasVisibleInk;
                m_toolBar.IsFirstTouchWithEraser = false;
            }
        }

        protected virtual void MarkerInkLayer_SendMouseLeftClickRequired(Point pt)
        {
            // Synthesises a click at the point as a move, a press and a release, in that order,
            // through the privileged client.
            SendMouseInput(DraveZo.SendInputUtils.MouseEventFlags.MOUSEEVENTF_MOVE, pt);
            SendMouseInput(DraveZo.SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTDOWN, pt);
            SendMouseInput(DraveZo.SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTUP, pt);
        }

        void m_toolBarFadedTimer_Tick(object sender, EventArgs e)
        {
            //Stops the timer so it only runs once;
            m_toolBarFadedTimer.Stop();

            // Fades the toolbar only if no ink appeared during the 5-second wait; the eraser flag
            // is reset along with the fade.
            if (!HasVisibleInk() && m_toolBar != null)
            {
                m_toolBar.IsFirstTouchWithEraser = false;
                m_toolBar.ToolBarFadeOut();
            }
        }

        void m_helper_BoardNumberChanged()
        {
            if (m_toolBar != null)
            {
                // Boards are re-evaluated under the toolbar's window rectangle rather than the
                // application's, and only then does the flyout refresh its capabilities.
                Rect rcWindow = m_toolBar.WindowRect;
                updateCurrentBoards(rcWindow);

                m_toolBar.FlyoutState.UpdateCapabilities();
            }
        }

        void m_helper_CalligraphicInkChanged(bool isCalligraphic)
        {
            if (m_toolBar != null)
            {
                // Driver-level calligraphic changes reach the toolbar with the second argument
                // true; Init's initial call passes false.
                m_toolBar.SetCalligraphicValue(isCalligraphic, true);
            }
        }

        public void PenUpStateChange(int boardId, bool bPenUp)
        {
            if (m_toolBar != null)
            {
                // The flyout state tracks pen up/down per board. Nothing happens before the
                // toolbar exists.
                m_toolBar.FlyoutState.PenUpStateChange(boardId, bPenUp);
            }
        }

        public void Pen2UpStateChange(int boardId, bool bPenUp)
        {
            if (m_toolBar != null)
            {
                m_toolBar.FlyoutState.Pen2UpStateChange(boardId, bPenUp);
            }
        }

        void m_toolBar_ToolBarStateChanged(ToolbarState state)
        {
            if (m_helper != null)
            {
                // Passes the toolbar state on to the helper when one is present.
                m_helper.SetToolBarState(state);
            }
        }

        private void windowRegisteredTimer_Tick(object sender, EventArgs e)
        {
            // Periodic sweep of the attached window's children. The first child held by another
            // consumer ends the sweep and triggers the switch to background-only. Children not yet
            // registered by anyone are registered for this consumer. The attached window itself is
            // not checked here.
            List<int> allWindows = m_childWindowMonitor.GetCurrentChildWindowList(m_hWndAttached.ToInt32());
            bool bWindowRegisteredByOther = false;
            foreach (var hWnd in allWindows)
            {
                if (m_helper.GetSBSDKConnector().IsWindowRegisteredByOther(hWnd))
                {
                    bWindowRegisteredByOther = true;
                    break;
                }
                else if (!m_helper.GetSBSDKConnector().IsWindowRegistered(hWnd))
                {
                    m_helper.GetSBSDKConnector().RegisterWindow(_overlayConsumer, hWnd, true, SBSDKWindowContactProperties.None);
                }
            }

            if (bWindowRegisteredByOther)
            {
                windowRegistrationChanged(true);
            }
        }

        private void SMARTDefaultOverlay_WindowUnregistered(int hWnd)
        {
            // The handle is checked against the list saved by the previous call, because an
            // unregistered child may already be gone from a fresh scan. On the first call the list
            // is null, so only the attached window itself can match. The list is refreshed
            // afterwards for the next notification.
            if (m_hWndAttached.ToInt32() == hWnd ||
                (_lastChildWindowList != null && _lastChildWindowList.Contains(hWnd)))
            {
                windowRegistrationChanged(false);
            }
            _lastChildWindowList = NativeInteropMethods.GetChildWindows(m_hWndAttached);
        }

        protected void OverlaySBSDBConsumer_WindowRegistrationChanged(int hWnd, bool bWindowWasAttached)
        {
            // Connector notifications are filtered down to the attached window or one of its
            // current children before anything changes.
            List<int> allWindows = m_childWindowMonitor.GetCurrentChildWindowList(m_hWndAttached.ToInt32());
            if (m_hWndAttached.ToInt32() == hWnd || allWindows.Contains(hWnd))
            {
                windowRegistrationChanged(bWindowWasAttached);
            }
        }

        protected void windowRegistrationChanged(bool bWindowWasAttached)
        {
            // True means another consumer has taken one of our windows. The underlying windows are
            // released (the acetate stays registered) and the mode drops to BackgroundOnly.
            if (bWindowWasAttached)
            {
                UnregisterUnderlyingWindows();
                SetOverlayMode(OverlayMode.BackgroundOnly);
            }
            else
            {
                // False means a window was released. Ownership is reclaimed, with
                // BackgroundOnlyActive, only if neither the attached window nor any child is still
                // held by another consumer; otherwise the method returns without change.
                if (m_helper.GetSBSDKConnector().IsWindowRegisteredByOther(m_hWndAttached.ToInt32()))
                {
                    return;
                }

                List<int> allWindows = m_childWindowMonitor.GetCurrentChildWindowList(m_hWndAttached.ToInt32());
                foreach (var hWnd in allWindows)
                {
                    if (m_helper.GetSBSDKConnector().IsWindowRegisteredByOther(hWnd))
                    {
                        return;
                    }
                }

                RegisterUnderlyingWindows();
                SetOverlayMode(OverlayMode.BackgroundOnlyActive);
            }
        }

#region Fade Controllers

        private void rollUpAnimation_Completed(object sender, EventArgs e)
        {
            // Runs when either roll-up animation ends. Unless the overlay is closing, it
            // repositions the toolbar from the cached maximized state and shows the acetate only
            // for the active modes.
            if (!bIsClosing)
            {
                if (m_toolBar != null)
                {
                    bool bUpdated = false;
                    m_toolBar.SetWindowPosition(out bUpdated, true, m_bIsMaximized, false);

                    if (m_overlayMode == OverlayMode.Active || m_overlayMode == OverlayMode.BackgroundOnlyActive)
                    {
                        ShowOverlayWindow();
                    }
                }
            }
        }

#endregion // Fade Controllers

        #region Overlay Mode functions

        public void SetOverlayMode(DraveZo.OverlayMode mode)
        {
            // Applies the mode to this overlay only: nothing is saved for analytics, there is no
            // animation, and other overlays are not changed.
            m_toolbar_VelleVioActivationChanged(mode, false, false, false);
        }

        protected virtual void UpdateFromOverlayMode()
        {
            // Pushes the current mode to both toolbar and acetate; each one is skipped if it does
            // not exist yet.
            if (m_toolBar != null)
            {
                m_toolBar.SetOverlayMode(m_overlayMode);
            }
            if (m_overlay != null)
            {
                m_overlay.SetOverlayMode(m_overlayMode);
            }
        }

        protected virtual void m_toolbar_VelleVioActivationChanged(DraveZo.OverlayMode newMode, bool bSaveValue = true, bool animate  = true, bool bApplyToAllOverlays = false)
        {
            // The helper passes the unmapped request on to every overlay before this overlay
            // applies its own mapping.
            if (bApplyToAllOverlays)
            {
                m_helper.SetAllOverlayModes(newMode);
            }
            // Maps the request. Active or BackgroundOnlyActive become _enabledMode and other
            // requests become _disabledMode; NoBoards stays NoBoards unless _enabledMode is
            // VideoOverlay, and VideoOverlay passes through. Example: with _enabledMode
            // BackgroundOnlyActive, a request for Active yields BackgroundOnlyActive, so a toolbar
            // toggle does not take windows back from another consumer.
            DraveZo.OverlayMode newOverlayMode = (newMode == OverlayMode.Active || newMode == OverlayMode.BackgroundOnlyActive ? _enabledMode : _disabledMode);

			if (newMode == OverlayMode.NoBoards) 
			{
				newOverlayMode = (_enabledMode == OverlayMode.VideoOverlay) ? OverlayMode.VideoOverlay : OverlayMode.NoBoards;
			}
			else if (newMode == OverlayMode.VideoOverlay)
			{
                newOverlayMode = newMode;
			}

            // Registration changes and animation happen only on an actual mode change, and only
            // once the toolbar exists. The stored mode and the enabled/disabled pairing below are
            // updated in every case.
            if (m_overlayMode != newOverlayMode && m_toolBar != null)
            {
                // Relies on OverlayMode ordering: values below NoBoards are board modes, and
                // without boards nothing is re-registered. The register/unregister choice reads
                // the requested newMode, while the animation below reads the mapped
                // newOverlayMode.
                if (newOverlayMode < OverlayMode.NoBoards) // without boards, don't re-register windows
                {
                    windowRegisteredTimer.IsEnabled = true;

                    if (newMode == DraveZo.OverlayMode.Disabled || newMode == DraveZo.OverlayMode.BackgroundOnly)
                    {
                        UnregisterAllWindows();
                        HideOverlayWindow();
                    }
                    else
                    {
                        RegisterAllWindows();
                        ShowOverlayWindow();
                    }
                }

                // Activation rolls the acetate from 0 up to the attached window's height;
                // deactivation rolls it from its current height down to 0. Both animations end in
                // rollUpAnimation_Completed.
                if (animate)
                {
                    if (newOverlayMode == OverlayMode.Active || newOverlayMode == OverlayMode.BackgroundOnlyActive)
                    {
                        if (m_overlay != null)
                        {
                            m_overlay.DoRollUpAnimation(0, m_rcAttachedWnd.Height, rollUpAnimation_Completed);
                        }
                    }
                    else // User or board can turn off
                    {
                        if (m_overlay != null)
                        {
                            m_overlay.DoRollUpAnimation(m_overlay.Height, 0, rollUpAnimation_Completed);
                        }
                    }
                }
            }
            m_overlayMode = newOverlayMode;
            
            // Re-pairs the enabled and disabled modes from the result. Background-only results
            // pair with BackgroundOnly and foreground results with Disabled, and an enabled result
            // also becomes _enabledMode. Example: a result of BackgroundOnly sets _disabledMode to
            // BackgroundOnly and leaves _enabledMode unchanged.
            if (m_overlayMode == OverlayMode.BackgroundOnlyActive || m_overlayMode == OverlayMode.BackgroundOnly)
            {
                _disabledMode = DraveZo.OverlayMode.BackgroundOnly;
                if (m_overlayMode == DraveZo.OverlayMode.BackgroundOnlyActive)
                {
                    _enabledMode = DraveZo.OverlayMode.BackgroundOnlyActive;
                }
            }
            else if (m_overlayMode == OverlayMode.Active || m_overlayMode == OverlayMode.Disabled)
            {
                _disabledMode = DraveZo.OverlayMode.Disabled;
                if (m_overlayMode == DraveZo.OverlayMode.Active)
                {
                    _enabledMode = DraveZo.OverlayMode.Active;
                }
            }
            else if (m_overlayMode == DraveZo.OverlayMode.VideoOverlay)
            {
                // VideoOverlay changes only _enabledMode, so a later NoBoards request maps back to
                // VideoOverlay.
                _enabledMode = DraveZo.OverlayMode.VideoOverlay;
            }

            UpdateFromOverlayMode();
            
            if (m_toolBar != null)
            {
                UpdateInteractionState();

                // The toolbar shows the annotation state only in the active modes, and only while
                // the acetate holds visible ink.
                m_toolBar.HasVisibleAnnotation = (m_overlayMode == OverlayMode.Active || m_overlayMode == OverlayMode.BackgroundOnlyActive) && (m_overlay != null && m_overlay.HasVisibleInk());
            }

            // Analytics are logged only when saving is requested and the result is plain Active or
            // Disabled. Background-only and no-board results are never logged.
            if (bSaveValue && (newOverlayMode == OverlayMode.Active || newOverlayMode == OverlayMode.Disabled))
            {
                UTEnum.Events analyticsEvent = UTEnum.Events.VelleVioActivatedChanged;
                UTEnum.Methods analyticsMethod = UTEnum.Methods.Unknown;
                UTAPI.Event backgroundStateChanged = new UTAPI.Event(analyticsEvent, analyticsMethod);

                if (newOverlayMode == OverlayMode.Active)
                {
                    backgroundStateChanged.push(UTEnum.Params.VelleVioState, "enabled");
                }
                else if (newOverlayMode == OverlayMode.Disabled)
                {
                    backgroundStateChanged.push(UTEnum.Params.VelleVioState, "disabled");
                }
                backgroundStateChanged.push(UTEnum.Params.AppName, m_processRegName != null ? m_processRegName : "");
                backgroundStateChanged.log();
            }
        }

        #endregion Overlay Mode functions

        #region Window Registration


        protected virtual void ChildWindowChanged(int hWndParent, int hWndChild, ChildWindowStateChangeType changeType)
        {
            // Callback from the child window monitor. While the consumer is registered, new
            // children are registered without hover restrictions, and every other change type
            // unregisters the child.
            if (_overlayConsumer.IsRegistered)
            {
                if (changeType == ChildWindowStateChangeType.Created)
                {
                    m_helper.GetSBSDKConnector().RegisterWindow(_overlayConsumer, hWndChild, true, SBSDKWindowContactProperties.None);
                }
                else
                {
                    m_helper.GetSBSDKConnector().UnregisterWindow(_overlayConsumer, hWndChild);
                }
            }
        }

        private void RegisterAllWindows()
        {
            // Registers the acetate first and then the application windows; both steps are skipped
            // entirely when there is no connector.
            if (m_helper.GetSBSDKConnector() != null)
            {
                RegisterAcetateWindow();
                RegisterUnderlyingWindows();
            }
        }

        private void UnregisterAllWindows()
        {
            // The periodic sweep is stopped first so it cannot re-register children right after
            // they are released.
            windowRegisteredTimer.Stop();
            if (m_helper.GetSBSDKConnector() != null)
            {
                m_helper.GetSBSDKConnector().UnregisterConsumer(_overlayConsumer);
            }
        }

        protected virtual void RegisterUnderlyingWindows()
        {
            // Starts monitoring the attached window's children, so that ChildWindowChanged keeps
            // later registrations in step, and returns the current list.
            List<int> allWindows = m_childWindowMonitor.RegisterWindowToMonitor(m_hWndAttached.ToInt32(), ChildWindowChanged);
            
            bool bWindowRegisteredByOther = false;
            foreach (var hWnd in allWindows)
            {
                if (m_helper.GetSBSDKConnector().IsWindowRegisteredByOther(hWnd))
                {
                    bWindowRegisteredByOther = true;
                    break;
                }
            }
            if (bWindowRegisteredByOther)
            {
                windowRegistrationChanged(true);
            }
            else
            {
                // Hover is fixed at registration time, which is why Configure re-registers
                // whenever DisableNativeHoverSupport changes.
                SBSDKWindowContactProperties props = (_overlayOptions & OverlayOptions.DisableNativeHoverSupport) > 0 ? SBSDKWindowContactProperties.DisableHover : SBSDKWindowContactProperties.None;
                m_helper.GetSBSDKConnector().RegisterWindows(_overlayConsumer, allWindows, true, props);

                m_helper.GetSBSDKConnector().RegisterWindow(_overlayConsumer,
                                                         m_hWndAttached.ToInt32(), true, props);

                //Make sure the overlay window is registered:
                //To do this we need the overall registration to be deferred from this code slightly and executed a little later to avoid locking up (SMART-20673)
                windowRegisteredTimer.Start();
            }
        }

        protected virtual void UnregisterUnderlyingWindows()
        {
            // Releases every registration of the consumer and then re-registers the acetate alone.
            // Ink on the acetate keeps working while the application's windows belong to another
            // consumer.
            UnregisterAllWindows();
            RegisterAcetateWindow();
        }

        private void RegisterAcetateWindow()
        {
            if (m_overlay != null)
            {
                // The acetate is always registered with hover disabled and flick-only gestures,
                // whatever the configured options are.
                m_helper.GetSBSDKConnector().RegisterWindow(_overlayConsumer, 
                    m_overlay.DefaultOverlayHandle.ToInt32(), true, SBSDKWindowContactProperties.DisableHover, SBSDKWindowGestureProperties.FlicksOnly);
            }
        }

        #endregion Window Registration

        #region Shared Public Functions
        #region Overlay and Toolbar Functions
        /// <summary>
        /// Guards DoAttach against subscribing twice; DoDetach clears it.
        /// </summary>
        bool bDoAttachCalled = false;
        private void DoAttach()
        {
            // DoAttach is reached from the toolbar's Loaded handler or from Show in tracking
            // states, whichever comes first. It subscribes to z-order and location events, starts
            // tracking, registers windows and applies the toolbar's saved activation preference.
            if (bDoAttachCalled) return;
            bDoAttachCalled = true;
            m_toolBar.OverlayZOrderUpdate += updateOverlayZOrder;
            m_toolBar.WindowZOrderUpdate += updateWindowZOrder;
            m_windowData.LocationAndZOrderUpdate += tracker_LocationAndZOrderUpdate;
            m_tracker.AttachWindow(m_windowData);

            m_helper.GetSBSDKConnector().WindowUnregistered += SMARTDefaultOverlay_WindowUnregistered;

            RegisterAllWindows();

            // Translates the toolbar's saved preference into the matching pair. A background-only
            // current mode gives BackgroundOnlyActive/BackgroundOnly, and any other mode gives
            // Active/Disabled. The preference is applied only when the current mode is Active.
            DraveZo.OverlayMode enabledMode = (m_overlayMode == DraveZo.OverlayMode.BackgroundOnly || m_overlayMode == DraveZo.OverlayMode.BackgroundOnlyActive) ?
                                       DraveZo.OverlayMode.BackgroundOnlyActive : DraveZo.OverlayMode.Active;

            DraveZo.OverlayMode disabledMode = (m_overlayMode == DraveZo.OverlayMode.BackgroundOnly || m_overlayMode == DraveZo.OverlayMode.BackgroundOnlyActive) ?
                                       DraveZo.OverlayMode.BackgroundOnly : DraveZo.OverlayMode.Disabled;
            // apply preferences
            if (m_overlayMode == OverlayMode.Active)
            {
                m_toolbar_VelleVioActivationChanged(m_toolBar.ToolbarMenuVelleVioActive ? enabledMode : disabledMode, false, true, false);
            }

            // SMART-23905: Infinite loop
            if (!DraleRix.BoardInfo.GetInstance().HasAttachedBoard())
            {
                // Without an attached board, the no-boards transition runs at once instead of
                // waiting for the timer. VideoOverlay is instead reapplied unchanged.
                if (m_overlayMode == OverlayMode.VideoOverlay)
                {
                    SetOverlayMode(m_overlayMode);
                }
                else
                {
                    timerDisconnect_Tick(null, null);
                }
            }
        }

        protected void DoDetach()
        {
            // Detach from Toolbar
            if (m_toolBar != null)
            {
                // Undoes the subscriptions made by DoAttach, Init and CreateAcetate. Toolbar and
                // acetate are flagged as closing, and the toolbar stops sending tool changes here.
                m_toolBar.VelleVioActivatedChanged -= m_toolbar_VelleVioActivationChanged;
                m_toolBar.OverlayZOrderUpdate -= updateOverlayZOrder;
                m_toolBar.WindowZOrderUpdate -= updateWindowZOrder;
                m_toolBar.OverlayClosing = true;
                m_toolBar.ToolChanger = null;
            }

            if (m_helper != null)
            {
	    	m_helper.OnToolChange -= m_helper_OnToolChange;
                SBSDKConnector connector = m_helper.GetSBSDKConnector();
                if (connector != null)
                {
	    	    connector.WindowUnregistered -= SMARTDefaultOverlay_WindowUnregistered;
                }
                m_helper.BoardNumberChanged -= m_helper_BoardNumberChanged;
                m_helper.CalligraphicInkChanged -= m_helper_CalligraphicInkChanged;
            }

            // Detach from Tracker
            if (m_tracker != null)
            {
                m_tracker.TitleBarClicked -= tracker_TitleBarClicked;

                m_windowData.LocationAndZOrderUpdate -= tracker_LocationAndZOrderUpdate;
                m_tracker.DetachWindow(m_windowData);
            }

            // Detach from Overlay
            if (m_overlay != null)
            {
                m_overlay.OverlayClosing = true;
                m_overlay.Loaded -= m_overlay_Loaded;
                m_overlay.Activated -= m_overlay_Activated;

                m_overlay.VisibleInkStateChanged -= MarkerInkLayer_VisibleInkStateChanged;
                m_overlay.SendMouseLeftClickRequired -= MarkerInkLayer_SendMouseLeftClickRequired;
                m_overlay.PreviewMouseDown -= MouseButtonEventHandler;
            }
            MouseHook.GlobalMouseDown -= overlay_GlobalMouseDown;

            if (timer != null)
            {
                timer.Tick -= timerDisconnect_Tick;
            }

            // Cleared so that a later DoAttach can subscribe again.
            bDoAttachCalled = false;
        }


        public void Show()
        {
            if (m_overlay != null)
            {
                // The acetate is shown without activation so it does not take focus from the
                // application.
                m_overlay.ShowActivated = false;
                m_overlay.Show();
            }

            if (m_toolBar != null)
            {
                // Set whether the toolbar window should draw as being in the foreground or not.
                if (NativeInteropHelpers.GetTopLevelForegroundWindow() == m_hWndAttached)
                {
                    m_toolBar.IsForegroundWindow = true;
                }
                else
                {
                    m_toolBar.IsForegroundWindow = false;
                }

                if (m_toolBar.ShouldShow)
                {
                    m_toolBar.Show();
                }
                else
                {
                    m_toolBar.Hide();
                }
                // The position refresh is queued on the toolbar's dispatcher, so it runs after the
                // show requests have been processed.
                m_toolBar.Dispatcher.BeginInvoke(new Action(updateWindowPos), new object[] { });

                if (m_toolbarState == ToolbarState.TrackingAndAttached
                    || m_toolbarState == ToolbarState.TrackingOnly)
                {
                    // Start tracking RenteMex Window to ensure calls to
                    // tracker.AttachWindow (which will trigger geometry updates and sets toolbar
                    // to the correct place if needed)
                    DoAttach();
                }
            }
        }

        public void Hide()
        {
            // Neither window is hidden here; the method only queues the same position refresh as
            // Show.
            if (m_toolBar != null)
            {
                m_toolBar.Dispatcher.BeginInvoke(new Action(updateWindowPos), new object[] { });
            }
        }

        private void updateWindowPos()
        {            
            try
            {
                // Re-reads the attached window's rectangle and state and recomputes the acetate's
                // bounds and z-order. Any exception is logged and then re-thrown to the
                // dispatcher.
                m_windowData.GetAttachedWindowRectAndState();
                m_windowData.UpdateOverlayBoundsAndZOrder(true);
            }
            catch (System.Exception e)
            {
                Logger.LogException("SMARTDefaultOverlay:updateWindowPos", e); throw e;
            }
        }

        private void updateWindowZOrder()
        {
            // The toolbar reports window z-order changes, and they are handled by running Show
            // again.
            Show();
        }

        private void updateOverlayZOrder()
        {
            // Z-order is touched only when the acetate is loaded and has a real handle. Otherwise
            // only the notification bubble is re-layered.
            if (m_overlay != null && m_overlay.IsLoaded)
            {
                if (m_overlay.DefaultOverlayHandle.ToInt32() != 0)
                {
                    overlayLocationAndZOrderUpdate(m_windowData.AttachedWindowRect);
                    return;
                }
            }
            WindowPositionsUpdated(false);
        }

        public virtual void Close()
        {
            // Teardown order: close the bubble and raise Closing while everything is still intact,
            // set bIsClosing, and stop the timer. Then unregister and reset the consumer, shut
            // down the child monitor, unhook the timers, detach events, and finally close the
            // acetate and toolbar windows.
            Logger.Log(LogLevel.Debug, "SMARTDefaultOverlay:Close", "Closing SMARTDefaultOverlay for {0}", GetAppNameOfAttachedWnd(m_hWndAttached));

            CloseNotificationBubble();

            if (Closing != null)
            {
                Closing();
            }

            bIsClosing = true;
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= timerDisconnect_Tick;
                timer = null;
            }

            UnregisterAllWindows();
	    	if (_overlayConsumer != null)
	    	{
	    	    _overlayConsumer.Reset();
	    	}
	    	_overlayConsumer = null;

		m_childWindowMonitor.UnregisterWindow(m_hWndAttached.ToInt32());
		m_childWindowMonitor.Shutdown();

            windowRegisteredTimer.Tick -= windowRegisteredTimer_Tick;
            m_toolBarFadedTimer.Tick -= m_toolBarFadedTimer_Tick;

            DoDetach();
            if (m_overlay != null)
            {
                m_overlay.Close();
            }
            if (m_toolBar != null)
            {
                m_toolBar.OverlayClosing = true;
                m_toolBar.Close();
            }
        }

        protected void m_overlay_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading the acetate decrements m_startDragging. On Windows XP the next drag
            // therefore needs one extra location update before the windows are hidden.
            m_startDragging--;
            m_overlayLoaded = true;
            m_windowData.UpdateOverlayBoundsAndZOrder(true);
            m_toolBar.AcetateHWND = m_overlay.DefaultOverlayHandle;
            // The acetate starts drawing only if the mouse currently holds a non-selection tool.
            m_overlay.MouseInteractionST = (MouseAssignedTool != null && MouseAssignedTool.ToolType != ToolType.Selection) ? MouseInteractionState.Draw : MouseInteractionState.Selection;

            // The acetate may be created after the windows were already registered, so it is
            // registered here in that case.
            if (_overlayConsumer.IsRegistered)
            {
                RegisterAcetateWindow();
            }
        }

        private void m_toolBar_Loaded(object sender, RoutedEventArgs e)
        {
            m_toolbarLoaded = true;

            // One-shot handler: it unsubscribes itself, sends tool changes to this object, applies
            // the toolbar state and ink-thickness setting, and then attaches tracking.
            m_toolBar.Loaded -= m_toolBar_Loaded;
            m_toolBar.ToolChanger = this;
            m_toolBar.SetToolbarState(m_toolbarState);
            m_toolBar.DetailedInkThickness = UseDetailedInkThickness();
            DoAttach();
        }

        private void m_toolBar_Unloaded(object sender, RoutedEventArgs e)
        {
            m_toolbarLoaded = false;
            // Clears the loaded flag and unsubscribes itself.
            m_toolBar.Unloaded -= m_toolBar_Unloaded;

        }

        protected void m_overlay_Activated(object sender, EventArgs e)
        {
            if (m_overlayLoaded)
            {
                // This is performed in case the overlay window is the first window in a new process and is made activated.
                // If that's the case then the location and z-order update is read whilst the foreground window is null
                // so the zorder would be wrong. This forces the Acetate to follow the behind window's zorder.
                if (NativeInteropMethods.GetForegroundWindow() != m_hWndAttached)
                {
                    overlayLocationAndZOrderUpdate(m_windowData.AttachedWindowRect, true);
                }

                if (m_toolbarLoaded)
                {
                    m_toolBar.LocationAndZOrderUpdate(m_windowData.AttachedWindowRect, false, false, false);
                }
            }
        }

        protected virtual void overlay_MouseDownOrSBInkStart(int hWnd, int contactId, Point inkPoint)
        {
            // Entry point for both SBSDK ink starts and mouse presses. The acetate is created on
            // demand but stays null in Disabled or BackgroundOnly mode.
            if (m_overlay == null)
            {
                CreateAcetate();
            }

            // ptScreen is converted in place: from the source window's client area to the screen,
            // then, after a screen copy is kept in screenPoint, to the attached window's client
            // area.
            var ptScreen = PointHelper.PointToDrawingPoint(inkPoint);
            NativeInteropMethods.ClientToScreen(new IntPtr(hWnd), ref ptScreen);
            var screenPoint = PointHelper.DrawingPointToPoint(ptScreen);
            NativeInteropMethods.ScreenToClient(m_hWndAttached, ref ptScreen);

            if (m_toolBar != null)
            {
                m_toolBar.IsFirstTouchWithEraser = false;
                // Records whether the first touch uses the eraser tool assigned to this pointer.
                var tool = GetToolForPointerId(contactId);
                if (tool != null)
                {
                    if (tool.ToolType == ToolType.Eraser)
                    {
                        m_toolBar.IsFirstTouchWithEraser = true;
                    }
                }

                // The fade timer starts only when no ink is visible and the toolbar is in the
                // TrackingAndAttached state.
                if (!HasVisibleInk() && (m_toolbarState == ToolbarState.TrackingAndAttached))
                {
                    m_toolBarFadedTimer.Start();
                }

                Rect toolBarRect = new Rect(m_toolBar.Left, m_toolBar.Top, m_toolBar.Width, m_toolBar.Height);
                // A touch outside the toolbar's bounds closes the toolbar's context menu.
                if (!toolBarRect.Contains(PointHelper.DrawingPointToPoint(ptScreen)))
                {
                    m_toolBar.HideContextMenu();
                }
            }

            if (m_overlay != null)
            {
                // Presses with id -5 come from the acetate's own PreviewMouseDown through
                // MouseButtonEventHandler, so only other contacts are forwarded to the acetate.
                if (contactId != -5)
                {
                    m_overlay.GlobalMouseDown(screenPoint);
                }
            }
        }

        private void updateCurrentBoards(System.Windows.Rect windowRect)
        {
            // Requires the toolbar and its flyout state; without them nothing is recalculated.
            if (m_toolBar == null || m_toolBar.FlyoutState == null)
            {
                return;
            }

            List<int> boardIds = DraleRix.BoardInfo.GetInstance().WindowLocation(windowRect);
            bool bSameBoards = true;
            // The board sets are compared by count and membership. On any difference the flyout
            // receives the new list and the mouse tool is re-applied. Example: old [1,2] and new
            // [2,3] have the same count, but 3 is missing from the old list, so the flyout is
            // updated.
            if (m_toolBar.FlyoutState.BoardIds == null || boardIds.Count != m_toolBar.FlyoutState.BoardIds.Count)
            {
                bSameBoards = false;
            }
            else
            {
                foreach (int boardId in boardIds)
                {
                    if (!m_toolBar.FlyoutState.BoardIds.Contains(boardId))
                    {
                        bSameBoards = false;
                    }
                }
            }

            if (!bSameBoards)
            {
                m_toolBar.FlyoutState.MouseTool = mouseAssignedTool;
                m_toolBar.FlyoutState.BoardIds = boardIds;
            }

            bool bHasAttachedBoard = DraleRix.BoardInfo.GetInstance().HasAttachedBoard();
            // The toolbar state is derived from the settings and whether any board is attached,
            // and it is pushed only when it changes.
            ToolbarState toolbarState = SettingsHelper.GetToolbarStateFromSettings(bHasAttachedBoard, true, null);
            if (m_toolbarState != toolbarState)
            {
                m_toolBar.SetToolbarState(toolbarState);
                m_toolbarState = toolbarState;
            }

            // No-board handling runs when the rectangle covers no boards, or when the mode is
            // already a no-board mode.
            if (boardIds.Count == 0 || m_overlayMode >= OverlayMode.NoBoards)
            {
                if (m_overlayMode < OverlayMode.NoBoards && !bHasAttachedBoard)
                {
                    // No boards are connected, wait a little before switching modes
                    if (!timer.IsEnabled)
                    {
                        timer.Start();
                    }
                }
                else if (_enabledMode >= OverlayMode.NoBoards && bHasAttachedBoard)
                {
                    // A board has been connected again, restore the state from before the boards went away
                    if (timer.IsEnabled)
                    {
                        timer.Stop();
                    }
                    // Restore example: _preNoBoardsState BackgroundOnly gives backgroundOnly true,
                    // _enabledMode BackgroundOnlyActive and _disabledMode BackgroundOnly.
                    // _preNoBoardsState Active gives Active and Disabled.
                    bool backgroundOnly = (_preNoBoardsState == OverlayMode.BackgroundOnlyActive || _preNoBoardsState == OverlayMode.BackgroundOnly);
                    _enabledMode = ((_preNoBoardsState == OverlayMode.Active || _preNoBoardsState == OverlayMode.BackgroundOnlyActive) ? _preNoBoardsState : backgroundOnly ? OverlayMode.BackgroundOnlyActive : OverlayMode.Active);
                    _disabledMode = ((_preNoBoardsState == OverlayMode.Disabled || _preNoBoardsState == OverlayMode.BackgroundOnly) ? _preNoBoardsState : backgroundOnly ? OverlayMode.BackgroundOnly : OverlayMode.Disabled);
                    m_toolbar_VelleVioActivationChanged(_preNoBoardsState, false, false, false);
                }
            }
        }

        void timerDisconnect_Tick(object sender, EventArgs e)
        {            
            // Also called directly from DoAttach with null arguments. A board mode is remembered
            // as-is; a mode that is already a no-board mode is remembered as Active.
            if (m_overlayMode < OverlayMode.NoBoards)
            {
                _preNoBoardsState = m_overlayMode;
            }
            else
            {
                _preNoBoardsState = OverlayMode.Active;
            }

            // If a board is attached somewhere, the current mode is kept and the enabled/disabled
            // pair is rebuilt around it, exactly as in the restore branch of updateCurrentBoards.
            if (DraleRix.BoardInfo.GetInstance().HasAttachedBoard())
            {
                // When boards are connected, we have an atimer to prevent 'black boards' from forcing acetates upwards
                // Since no boards are connected here, allow the acetate to remain in it's current state by simply
                // adjusting the prenoboards and preboards states.
                bool backgroundOnly = (_preNoBoardsState == OverlayMode.BackgroundOnly || _preNoBoardsState == OverlayMode.BackgroundOnlyActive);
                _enabledMode = ((_preNoBoardsState == OverlayMode.Active || _preNoBoardsState == OverlayMode.BackgroundOnlyActive) ? _preNoBoardsState : backgroundOnly ? OverlayMode.BackgroundOnlyActive : OverlayMode.Active);
                _disabledMode = ((_preNoBoardsState == OverlayMode.Disabled || _preNoBoardsState == OverlayMode.BackgroundOnly) ? _preNoBoardsState : backgroundOnly ? OverlayMode.BackgroundOnly : OverlayMode.Disabled);
                m_overlayMode = _preNoBoardsState;
                windowRegisteredTimer.IsEnabled = true;
            }
            else
            {
                // Store the fact that boards aren't connected, so a non-NB board mode will be applied
                // when a board is connected
                m_overlayMode = OverlayMode.NoBoards;
                _enabledMode = OverlayMode.NoBoards;
                windowRegisteredTimer.IsEnabled = false;
            }
            // The mode is stored first and then reapplied through the mode switch. Because
            // m_overlayMode already equals the mapped target, the change-dependent registration
            // and animation inside it are skipped, but the pairing, toolbar state and analytics
            // still run.
            m_toolbar_VelleVioActivationChanged(m_overlayMode, true, true, false);
            timer.Stop();
        }

        /// <summary>
        /// Rect.Empty means no viewport: the acetate then covers the whole attached window.
        /// </summary>
        private Rect m_viewport = Rect.Empty;

        public void SetViewport(System.Windows.Rect viewport)
        {
            // A non-empty viewport with a negative left or top edge is ignored. Rect.Empty is
            // accepted and clears the viewport. The acetate is then resized from the last attached
            // rectangle, converted to WPF units.
            if (viewport != System.Windows.Rect.Empty)
            {
                if (viewport.Left < 0 || viewport.Top < 0)
                {
                    return;
                }
            }
            m_viewport = viewport;

            double left = m_rcAttachedWnd.Left / DPIUtils.DPIX;
            double top = m_rcAttachedWnd.Top / DPIUtils.DPIY;
            double width = m_rcAttachedWnd.Width / DPIUtils.DPIX;
            double height = m_rcAttachedWnd.Height / DPIUtils.DPIY;
            updateOverlay(left, top, width, height);
        }

        protected void updateOverlay(double left, double top, double width, double height)
        {
            if (m_overlay != null)
            {
                // The viewport is relative to the window's own origin. Example: a window at
                // (100,50) of 800×600 with viewport (10,20,300,200) places the acetate at
                // (110,70), 300×200. A viewport such as (900,0,100,100) does not overlap, so
                // Intersect yields Rect.Empty and the acetate is collapsed to 0×0.
                if (m_viewport != System.Windows.Rect.Empty)
                {
                    System.Windows.Rect rcScreen = new Rect(0, 0, width, height);
                    System.Windows.Rect rcActual = System.Windows.Rect.Intersect(rcScreen, m_viewport);
                    if (rcActual != System.Windows.Rect.Empty)
                    {
                        left += rcActual.Left;
                        top += rcActual.Top;
                        width = rcActual.Width;
                        height = rcActual.Height;
                    }
                    else
                    {
                        left = 0;
                        top = 0;
                        width = 0;
                        height = 0;
                    }
                }

                // All four values are truncated to integers before positioning.
                m_overlay.SetWindowPosition((int)left, (int)top, (int)width, (int)height);
                m_overlay.UpdateLayout();
            }
        }

        protected virtual void tracker_LocationAndZOrderUpdate(System.Windows.Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange)
        {
            // Without a separate frame rectangle, the window rectangle also serves as the frame
            // used to place the toolbar.
            tracker_LocationAndZOrderUpdate(windowRect, bIsIconic, bIsMaximized, bLocationChange, windowRect);
        }

        protected virtual void tracker_LocationAndZOrderUpdate(System.Windows.Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange, System.Windows.Rect frameRect)
        {
            m_bIsMaximized = bIsMaximized;

            // True when tracking with an existing acetate, or in the TrackingOnly state. An
            // unloaded toolbar still receives updates in those cases.
            bool attached = (m_toolbarState == ToolbarState.TrackingAndAttached && m_overlay != null) || (m_toolbarState == ToolbarState.TrackingOnly);

            if (m_toolBar == null || (!m_toolBar.IsLoaded && !attached))
            {
                return;
            }

            // Trace with DragRecognitionCount 2: the first location change raises m_startDragging
            // to 1, and the second raises it to 2 and hides both windows. Non-location updates
            // then raise m_stopDragging to 1, 2 and 3. On the third, a position refresh is queued
            // and all counters reset. Any further location change in between resets m_stopDragging
            // to 0.
            if (_isWinXP)
            {
                // included to prevent SMART-19036 
                if (!bLocationChange)
                {
                    if (m_startDragging >= DragRecognitionCount)
                    {
                        m_stopDragging = m_stopDragging + 1;
                        // end of drag
                        if (m_stopDragging > DragRecognitionCount)
                        {
                            if (m_overlay != null)
                            {
                                m_overlay.Dispatcher.BeginInvoke(new Action(updateWindowPos), new object[] { });
                            }

                            m_bhidden = false;
                            m_stopDragging = 0;
                            m_startDragging = 0;
                        }
                    }
                }
                else
                {
                    m_stopDragging = 0;

                    // The window move message can get sent at the beginning with zero deltas, but we should ignore that for the start of dragging detection
                    if (m_startDragging < DragRecognitionCount)
                    {
                        m_startDragging++;
                    }

                    if (m_startDragging >= DragRecognitionCount && !m_bhidden )
                    {
                        HideToolbarWindow();
                        HideOverlayWindow();

                        m_bhidden = true;
                    }
                }

                //start of drag
                if (m_bhidden)
                {
                    // While hidden for a drag, the rest of the update is skipped, so no resizing
                    // or re-layering happens mid-drag.
                    return;
                }
            }

            // Update m_bInNBTransparentMonitors to handle client restart scenarios
            if (bLocationChange)
            {
                // Re-checked on every move, because the window may have moved onto or off a
                // transparent monitor.
                if (m_overlay != null || m_toolBar != null)
                {
                    m_bInNBTransparentMonitors = TransparentNBMonitorInfo.GetInstance().IsInNBTransparentMonitors(m_hWndAttached);
                    SetTransparentNBForOverlayWindowAndToolbar(m_bInNBTransparentMonitors);
                }
            }

            if (m_overlay != null)
            {
                // The acetate is hidden while the application is minimised, or when the acetate
                // itself should not show.
                m_overlay.Visibility = (bIsIconic || (m_overlay.ShouldShow == false)) ? Visibility.Hidden : Visibility.Visible;
            }

            // Boards are re-evaluated on moves, and also on the first update before any board list
            // exists.
            if (bLocationChange || m_toolBar.FlyoutState.BoardIds == null)
            {
                m_rcAttachedWnd = windowRect;
                updateCurrentBoards(windowRect);
            }

            if (bLocationChange && (m_overlay != null))
            {
                // Converts to WPF units. For example, with DPIX 1.5 a left edge of 300 pixels
                // becomes 200.
                double left = windowRect.Left / DPIUtils.DPIX;
                double top = windowRect.Top / DPIUtils.DPIY;
                double width = windowRect.Width / DPIUtils.DPIX;
                double height = windowRect.Height / DPIUtils.DPIY;
                updateOverlay(left, top, width, height);
            }

            // For a minimised window only the toolbar is placed and the bubble updated. The
            // acetate's z-order is left alone.
            if (bIsIconic)
            {
                // Setting the Window Position of the toolbar
                m_toolBar.LocationAndZOrderUpdate(frameRect, bIsIconic, bIsMaximized, bLocationChange);
                WindowPositionsUpdated(bIsIconic);
            }
            else
            {
                // arrange acetate layer and toolbar's z order only when app window is not iconic
                overlayLocationAndZOrderUpdate(windowRect);
                setToolbarForegroundWindow();

                // Special case for Context Menus with Firefox SMART-29120
                if (bIsFirefox)
                {
                    // While the process matched by bIsFirefox shows a menu window and the
                    // toolbar's context menu is open, the toolbar is layered relative to that menu
                    // window for this update only. The override is cleared straight afterwards.
                    IntPtr FFContextMenuWindow = FindFireFoxMenuWindow();
                    if (FFContextMenuWindow != IntPtr.Zero && m_toolBar.IsContextMenuShown())
                    {
                        m_toolBar.OverrideZOrderHWND = FFContextMenuWindow;
                    }
                }

                m_toolBar.LocationAndZOrderUpdate(frameRect, bIsIconic, bIsMaximized, bLocationChange);

                m_toolBar.OverrideZOrderHWND = IntPtr.Zero;
                WindowPositionsUpdated(bIsIconic);
            }
        }

        protected virtual void setToolbarForegroundWindow()
        {
            // This method only sets the toolbar's IsForegroundWindow appearance; it does not
            // change which window is actually in the foreground.
            IntPtr hWndForeground = NativeInteropHelpers.GetTopLevelForegroundWindow();
            if (hWndForeground == m_hWndAttached)
            {
                // Set whether the toolbar window should draw as being in the foreground or not.            
                m_toolBar.IsForegroundWindow = true;
            }
            else
            {
                // if user is clicking on the contextual dialog/menu, 
                // then don't change the foreground status of the title bar
                // This is so that the VelleVio Toolbar window doesn't turn
                // dull when we display the context menu yet keeps it looking
                // bright when we're displaying the tooltip
                if (hWndForeground != m_toolBar.HWND || m_toolBar.IsContextMenuShown() == false)
                {
                    m_toolBar.IsForegroundWindow = false;
                }                
            }
        }

        private IntPtr FindFireFoxMenuWindow()
        {
            // Returns the visible window of the class in the first literal, but only when it
            // belongs to the process stored in ffProcessId. When that window's first child has the
            // class in the second literal, the child is returned instead. Otherwise, or when the
            // window belongs to another process, the result is IntPtr.Zero.
            IntPtr menuHWND = NativeInteropMethods.FindWindow("MozillaDropShadowWindowClass", null);
            if (menuHWND != IntPtr.Zero)
            {
                uint ffProcId = 0;
                NativeInteropMethods.GetWindowThreadProcessId(menuHWND, out ffProcId);
                if (NativeInteropMethods.IsWindowVisible(menuHWND) && ffProcessId == ffProcId)
                {
                    IntPtr winTypeHwnd = NativeInteropMethods.GetWindow(menuHWND, NativeInteropMethods.GetWindow_Cmd.GW_CHILD);
                    string feedbackWindow = NativeInteropHelpers.GetClassNameWrapper(winTypeHwnd);
                    if (feedbackWindow == "wisptis_feedback_window")
                    {
                        return winTypeHwnd;
                    }
                    else
                    {
                        return menuHWND;
                    }
                }
            }
            return IntPtr.Zero;
        }

        protected void overlayLocationAndZOrderUpdate(System.Windows.Rect windowRect, bool bForce = false)
        {
            // Puts the acetate directly above the attached window. SetWindowPos inserts it after,
            // that is below, the window that currently sits just above the attached one.
            if (m_overlay == null)
            {
                return;
            }

			IntPtr hWndAttachedPrev = NativeInteropMethods.GetWindow(m_hWndAttached, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
			// Nothing to do when no window is above the attached one, or when the acetate already
			// sits there.
			if (hWndAttachedPrev == IntPtr.Zero)
			{
				return;
			}

			if (m_overlay.DefaultOverlayHandle == hWndAttachedPrev)
			{
				return;
			}

            // Also nothing to do when the acetate sits just above a window for which
            // IsVelleVioHiddenWindow is true and that window is directly above the attached one.
            if (NativeInteropHelpers.IsVelleVioHiddenWindow(hWndAttachedPrev))
            {
                IntPtr hWndAttachedPrevPrev = NativeInteropMethods.GetWindow(hWndAttachedPrev, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
			    if (m_overlay.DefaultOverlayHandle == hWndAttachedPrevPrev)
			    {
				    return;
			    }
            }

            // Position the attached-to window  
			NativeInteropMethods.SetWindowPosFlags flags = NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE | NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE;

			////NOTE: SWP_ASYNCWINDOWPOS is not supported here as that makes the positioning inconsistent
			if (m_overlay.ShouldShow)
			{
				// SWP_NOMOVE keeps the acetate where it is, so the rectangle passed can only
				// affect its size. When ShouldShow is false, size and z-order are frozen as well.
				flags |= NativeInteropMethods.SetWindowPosFlags.SWP_SHOWWINDOW;
			}
			else
			{
				flags |= NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE | NativeInteropMethods.SetWindowPosFlags.SWP_NOZORDER;
			}

            if (m_bPrivileged)
            {
                PrivilegedAccessClient pac = m_helper.GetPrivilegedAccessClient();
                if (pac != null)
                {
                    pac.SetWindowPos(m_overlay.DefaultOverlayHandle, hWndAttachedPrev,
                        (int)windowRect.Left, (int)windowRect.Top, (int)windowRect.Width, (int)windowRect.Height,
                        flags);
                }
            }
            else
            {
				// Unactivated windows have Z order only, all other transformations apply to the acetate itself
				bool bSuccess = NativeInteropMethods.SetWindowPos(m_overlay.DefaultOverlayHandle, hWndAttachedPrev,
																(int)windowRect.Left, (int)windowRect.Top, (int)windowRect.Width, (int)windowRect.Height,
																 flags);
				
                // A failure while ShouldTryPAC is set switches this overlay to the privileged path
                // for all later updates; the failed call itself is not retried.
                if (!bSuccess && m_helper.GetPrivilegedAccessClient().ShouldTryPAC)
                {
					m_bPrivileged = true;
                }
            }
        }

        protected virtual void WindowPositionsUpdated(bool bIsIconic)
        {
            // Keeps the notification bubble layered just above the toolbar, or above the attached
            // window when the toolbar is hidden. It does this by inserting the bubble after the
            // window currently above that target.
            if (m_notiBubble == null)
            {
                return;
            }

            if (!m_notiBubble.IsVisible)
            {
                return;
            }

            if (hWndNotificationBubble == IntPtr.Zero)
            {
                return;
            }

            if (m_toolBar != null)
            {
                // An open context menu or a minimised application closes the bubble instead of
                // re-layering it.
                if (m_toolBar.IsContextMenuShown() || bIsIconic)
                {
                    CloseNotificationBubble();
                    return;
                }
            }

            if (m_toolBar != null)
            {
                IntPtr hWndToolbarOrWndAttached = m_toolBar.IsVisible ? m_toolBar.HWND : m_hWndAttached;
                IntPtr hWndToolbarOrWndAttachedPrev = NativeInteropMethods.GetWindow(hWndToolbarOrWndAttached, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);


                NativeInteropMethods.SetWindowPosFlags flags = NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE | NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE | NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE;
                NativeInteropMethods.SetWindowPos(hWndNotificationBubble, hWndToolbarOrWndAttachedPrev, 0, 0, 0, 0, flags);
            }
        }

        private void CloseNotificationBubble()
        {
            if (m_notiBubble != null)
            {
                // The handle is cleared before Close so that WindowPositionsUpdated stops using
                // it.
                hWndNotificationBubble = IntPtr.Zero;
                m_notiBubble.Close();
                m_notiBubble = null;
            }
        }

        private void tracker_TitleBarClicked()
        {
            if (m_toolBar != null)
            {
                // A click on the application's title bar closes the toolbar's context menu.
                m_toolBar.HideContextMenu();
            }
        }

        private void overlay_GlobalMouseDown(Point point)
        {
            // Global hook handler. A click outside both the toolbar and its menu hides the menu,
            // and exceptions from the hit tests are swallowed. The acetate is told asynchronously,
            // on its own dispatcher, whether the click hit the toolbar.
            bool bIsRenteMexClick = false;
            // Close the context menu if clicked elsewhere - bug 25738
            if (m_toolBar != null && m_toolBar.IsLoaded)
            {
                try
                {
                    IInputElement toolbarHit = m_toolBar.InputHitTest(m_toolBar.PointFromScreen(point));
                    IInputElement toolbarContextHit = m_toolBar.MenuHitTest(point);
                    if (toolbarHit == null && toolbarContextHit == null)
                    {
                        m_toolBar.HideContextMenu();
                    }
                    if (toolbarHit != null)
                    {
                        bIsRenteMexClick = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (m_overlay != null)
            {
                m_overlay.Dispatcher.BeginInvoke(new Action<Point, bool>(GlobalMouseDown), new object[] { point, bIsRenteMexClick });
            }
        }

        private void GlobalMouseDown(Point point, bool bIsRenteMexClick = false)
        {
            try
            {
            if (m_overlay != null)
            {
                // Passes the screen point with the second argument true and the toolbar-hit flag.
                // Any exception is logged and then re-thrown.
                m_overlay.GlobalMouseDown(point, true, bIsRenteMexClick);
            }
            }
            catch (System.Exception e) { Logger.LogException("SMARTDefaultOverlay:GlobalMouseDown", e); throw e; }
        }



        public void ForceGrouping(bool bForceGrouping)
        {
            if (m_overlay == null)
            {
                CreateAcetate();
            }
            m_overlay.ForceGrouping(bForceGrouping);
        }

        public void EnablePointFiltering(bool bEnablePointFiltering)
        {
            if (m_overlay == null)
            {
                CreateAcetate();
            }
            m_overlay.SetPointFilteringEnabled(bEnablePointFiltering);
        }
        #endregion

        #region IOverlay methods

        public OverlayInfo GetOverlayInfo()
        {
            // Identity comes from the class constants, so every instance reports the same
            // identifier and version.
            OverlayInfo info = new OverlayInfo(identifier, version);
            return info;
        }

        public virtual IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
        {
            // Virtual so that a subclass can produce instances of itself. The base class returns
            // an overlay set up through the three-argument constructor.
            return new SMARTDefaultOverlay(helper, processInfo, windowTracker);
        }

        public virtual void SetToolbarState(ToolbarState state)
        {
            // The MinimalToolbar option overrides whatever state is requested. The stored state
            // also decides, in Show, whether tracking is attached.
            if ((_overlayOptions & OverlayOptions.MinimalToolbar) > 0)
            {
                m_toolbarState = ToolbarState.Minimal;
            }
            else
            {
                m_toolbarState = state;
            }
            if (m_toolBar != null)
            {
                m_toolBar.SetToolbarState(m_toolbarState);
            }
        }

        public void ClearInk()
        {
            if (m_overlay != null)
            {
                m_overlay.ClearAll();
            }
        }

        public virtual bool HasVisibleInk()
        {
            // False whenever no acetate exists.
            return (m_overlay != null) && m_overlay.HasVisibleInk();
        }

        public virtual void SettingUpdated(string settingSubtype, object newValue)
        {
            switch (settingSubtype)
            {
                case "DropShadows":
                    if (m_overlay != null)
                    {
                        m_overlay.UpdateDropShadowSetting();
                    }
                    break;

                case "DetailedInkThickness":
                    if (m_toolBar != null)
                    {
                        // A null value or any non-zero integer turns detailed thickness on; 0 or a
                        // non-integer turns it off. This differs from UseDetailedInkThickness,
                        // which treats a missing setting as off.
                        m_toolBar.DetailedInkThickness = ((newValue == null) || ((newValue is int) && ((int)newValue != 0)));
                    }
                    break;

                case "MiniToolbar":
                    if (m_toolBar != null)
                    {
                        // Only the integer 1 enables mini mode; any other value, including a
                        // non-integer, disables it.
                        if (newValue != null && newValue is int)
                        {
                            m_toolBar.MiniToolbarMode = (int)newValue == 1;
                        }
                        else
                        {
                            m_toolBar.MiniToolbarMode = false;
                        }
                    }
                    break;
                case "ShowForegroundOnly":
                    // Applies only while no board is attached. newValue must be a boxed int,
                    // because it is cast directly; 1 selects Active, 0 selects NoBoards, and other
                    // integers are ignored.
                    if (m_toolBar != null && !BoardInfo.GetInstance().HasAttachedBoard())
                    {
                        if ((int)newValue == 1)
                        {
                            m_toolBar.SetOverlayMode(OverlayMode.Active);
                        }
                        else if ((int)newValue == 0)
                        {
                            m_toolBar.SetOverlayMode(OverlayMode.NoBoards);
                        }
                    }
                    break;
            }
        }

        public void Configure(OverlayOptions opts)
        {
            var oldopts = _overlayOptions;
            _overlayOptions = opts;
            // GestureSupport always implies DisableNativeHoverSupport, so gesture input is not
            // mixed with native hover.
            if ((_overlayOptions & OverlayOptions.GestureSupport) == OverlayOptions.GestureSupport)
            {
                _overlayOptions |= OverlayOptions.DisableNativeHoverSupport;
            }

            if (m_overlay != null)
            {
                m_overlay.Configure(_overlayOptions);
            }

            // Hover is fixed at registration time, so a change in that flag forces full
            // re-registration. Example: going from no options to GestureSupport adds the hover
            // flag and re-registers; going from GestureSupport to GestureSupport re-registers
            // nothing.
            if ((oldopts & OverlayOptions.DisableNativeHoverSupport) != (_overlayOptions & OverlayOptions.DisableNativeHoverSupport))
            {
                // Disabling native hover support requires a re-registration
                UnregisterAllWindows();
                RegisterAllWindows();
            }

            if (m_toolBar != null)
            {
                // Every call resets the toolbar to Minimal or Attached according to the options,
                // replacing any state set earlier.
                m_toolBar.SetToolbarState((_overlayOptions & OverlayOptions.MinimalToolbar) > 0 ? DraveZo.ToolbarState.Minimal : DraveZo.ToolbarState.Attached);
            }
        }

        public void ShowVelleVioIsChangingLink()
        {
            if (m_toolBar != null)
            {
                m_toolBar.ShowVelleVioIsChangingLink();
            }
        }

        /// <summary>
        /// This returns the input type of the newest tool on the board, by CreationTimestamp. The
        /// order of checks is pen, finger, eraser, then second pen. A later check wins only if
        /// it is strictly newer.
        /// </summary>
        private InputType GetLatestInputType(int boardNum)
        {
            // Stays None when the helper reports no assigned tools. The mouse tool is fetched but
            // takes no part in the comparison. Example: pen at timestamp 10, finger at 12, eraser
            // at 12 gives HIDFinger, because the eraser is not strictly newer.
            InputType inputType = InputType.None;

            InkTool inkToolPen;
            InkTool inkToolFinger;
            InkTool inkToolMouse;
            InkTool inkToolEraser;
            if (m_helper.GetAssignedToolsForBoard(boardNum, out inkToolPen, out inkToolFinger,
                                                    out inkToolMouse, out inkToolEraser))
            {
                InkTool inkToolUsed = null;
                if (inkToolPen != null)
                {
                    inkToolUsed = inkToolPen;
                    inputType = InputType.HIDPen;
                }
                if (inkToolFinger != null)
                {
                    if ((inkToolUsed == null) ||
                        (((inkToolUsed != null) && (inkToolFinger.CreationTimestamp > inkToolUsed.CreationTimestamp))))
                    {
                        inkToolUsed = inkToolFinger;
                        inputType = InputType.HIDFinger;
                    }
                }
                if (inkToolEraser != null)
                {
                    if ((inkToolUsed == null) ||
                        (((inkToolUsed != null) && (inkToolEraser.CreationTimestamp > inkToolUsed.CreationTimestamp))))
                    {
                        inkToolUsed = inkToolEraser;
                        inputType = InputType.HIDEraser;
                    }
                }

                // The second pen is considered only on boards that support pen IDs, and only when
                // the helper reports one.
                if (BoardInfo.GetInstance().SupportsPenId(boardNum))
                {
                    InkTool inkToolPen2 = null;
                    if (m_helper.GetSecondPenTool(boardNum, out inkToolPen2))
                    {
                        if ((inkToolUsed == null) ||
                            (((inkToolUsed != null) && (inkToolPen2 != null)
                              && (inkToolPen2.CreationTimestamp > inkToolUsed.CreationTimestamp))))
                        {
                            inkToolUsed = inkToolPen2;
                            inputType = InputType.Pen2;
                        }
                    }
                }
            }

            return inputType;
        }

        private int GetCurrentBoardCountForOverlay()
        {
            // Returns 0 whenever the toolbar, its flyout state or the board list is missing.
            if (m_toolBar == null ||
                m_toolBar.FlyoutState == null ||
                m_toolBar.FlyoutState.BoardIds == null)
            {
                return 0;
            }
            return m_toolBar.FlyoutState.BoardIds.Count;
        }

        private bool NoBoardsOrHIDOnly(BoardInfo boardInfo = null)
        {
            BoardInfo bi = boardInfo != null ? boardInfo : BoardInfo.GetInstance();
            // True when there is no toolbar or flyout state, or when no board in the flyout's list
            // is a non-HID board. In those cases this class keeps the HID tools itself instead of
            // asking the helper.
            return (m_toolBar == null || m_toolBar.FlyoutState == null || HIDHelper.HasNonHIDAttachedBoard(bi, m_toolBar.FlyoutState.BoardIds) == false);
        }

        public InkTool GetToolForPointerId(int pointerId)
        {
            InkTool inkTool = null;

            // Get the tool based on pointerId
            if (pointerId == -5 && MouseAssignedTool != null)
            {
                inkTool = MouseAssignedTool;
            }
            else
            {
                if (NoBoardsOrHIDOnly())
                {
                    InputType inputType = SBSDKContactTypeHelper.GetInstance().InputTypeForHIDDeviceId(pointerId);
                    switch (inputType)
                    {
                        case InputType.HIDMouseInput:
                            inkTool = MouseAssignedTool;
                            break;
                        case InputType.HIDFinger:
                            inkTool = HIDFingerAssignedTool;
                            break;
                        case InputType.HIDPen:
                            inkTool = HIDPenAssignedTool;
                            break;
                        case InputType.HIDEraser:
                            inkTool = InkTool.DefaultEraserTool;
                            break;
                        case InputType.None:
                            //If we don't know what this id is then we fail to the default - not sure if we want to
                            //Overload our mouse with this.
                            inkTool = m_helper.GetToolForPointerId(pointerId);
                            break;
                        default:
                            break;
                    }
                }
                else if (pointerId > 0 && pointerId < Constants.MAX_BOARD_NUM)
                {
                    // For a board number, the tool comes from the input type that was assigned
                    // most recently (see GetLatestInputType).
                    inkTool = m_helper.GetToolForBoardId(pointerId, GetLatestInputType(pointerId));
                }
                else
                {
                    inkTool = m_helper.GetToolForPointerId(pointerId);
                }
            }

            if (_calligraphicOverride.HasValue && inkTool != null)
            {
                // The override is applied to a clone, so stored tools keep their own calligraphic
                // setting.
                inkTool = inkTool.Clone();
                inkTool.CalligraphicInk = _calligraphicOverride.Value;
            }
            return inkTool;
        }
        private void UpdateOverlayStateForToolAssignment()
        {
            // Draw when any of the three tools is not a selection tool. Example: mouse on
            // selection and pen on a pen tool gives Draw, and the acetate is created if the mode
            // allows one.
            bool requiresOverlay = (mouseAssignedTool != null && mouseAssignedTool.ToolType != ToolType.Selection)
                || (hidFingerAssignedTool != null && hidFingerAssignedTool.ToolType != ToolType.Selection)
                || (hidPenAssignedTool != null && hidPenAssignedTool.ToolType != ToolType.Selection);

            if (m_overlay == null)
            {
                if (requiresOverlay)
                {
                    CreateAcetate();
                }
            }

            if (m_overlay != null)
            {
                m_overlay.MouseInteractionST = requiresOverlay ? MouseInteractionState.Draw : MouseInteractionState.Selection;
            }
        }

        protected InkTool MouseAssignedTool
        {
            get
            {
                return mouseAssignedTool;
            }
            set
            {
                // The all-types check runs before the field is updated, so it compares against the
                // previous tools. When it spreads the tool, the toolbar hears about finger and pen
                // too, but only when no non-HID board is present.
                bool bAppliedToAll = IsToolAppliedToAllHIDTypes(value);
                mouseAssignedTool = value;
                UpdateOverlayStateForToolAssignment();
                if (m_toolBar != null)
                {
                    m_toolBar.ToolChanged(0, -5, mouseAssignedTool, InputType.HIDMouseInput);
                    if (bAppliedToAll && NoBoardsOrHIDOnly(BoardInfo.GetInstance()))
                    {
                        m_toolBar.ToolChanged(0, 0, mouseAssignedTool, InputType.HIDFinger, InputType.HIDPen);
                    }
                }
            }
        }

        private bool IsToolAppliedToAllHIDTypes(InkTool value, bool bForceApply = false)
        {
            if (value != null)
            {
                // Only a selection tool, or any tool when forced, that is strictly newer than all
                // three current tools is spread to mouse, finger and pen. Example: current
                // timestamps 5, 7 and 9 with a new selection tool at 10 spreads it; a new one at 8
                // does not.
                if (bForceApply || (value.ToolType == ToolType.Selection))
                {
                    if ((MouseAssignedTool == null || value.CreationTimestamp > MouseAssignedTool.CreationTimestamp) &&
                        (HIDPenAssignedTool == null || value.CreationTimestamp > HIDPenAssignedTool.CreationTimestamp) &&
                        (HIDFingerAssignedTool == null || value.CreationTimestamp > HIDFingerAssignedTool.CreationTimestamp))
                    {
                        AssignToAllHIDTools(value);
                        return true;
                    }
                }
            }
            return false;
        }

        private void AssignToAllHIDTools(InkTool tool)
        {
            // Writes the backing fields directly, so none of the setters' side effects run here.
            hidFingerAssignedTool = tool;
            hidPenAssignedTool = tool;
            mouseAssignedTool = tool;
        }

        protected InkTool HIDFingerAssignedTool
        {
            get
            {
                return hidFingerAssignedTool;
            }
            set
            {
                // Unlike the mouse setter, a tool spread from finger input is reported to the
                // toolbar for pen and mouse without checking the board types.
                bool bAppliedToAll = IsToolAppliedToAllHIDTypes(value);
                hidFingerAssignedTool = value;
                UpdateOverlayStateForToolAssignment();
                
                if (m_toolBar != null)
                {
                    m_toolBar.ToolChanged(0, 0, hidFingerAssignedTool, InputType.HIDFinger);

                    if (bAppliedToAll)
                    {
                        m_toolBar.ToolChanged(0, 0, hidPenAssignedTool, InputType.HIDPen, InputType.HIDMouseInput);
                    }
                }
            }
        }

        protected InkTool HIDPenAssignedTool
        {
            get
            {
                return hidPenAssignedTool;
            }
            set
            {
                // Same flow as the finger setter, with the roles of pen and finger swapped.
                bool bAppliedToAll = IsToolAppliedToAllHIDTypes(value);

                hidPenAssignedTool = value;
                UpdateOverlayStateForToolAssignment();

                if (m_toolBar != null)
                {
                    m_toolBar.ToolChanged(0, 0, hidPenAssignedTool, InputType.HIDPen);

                    if (bAppliedToAll)
                    {
                        m_toolBar.ToolChanged(0, 0, hidFingerAssignedTool, InputType.HIDFinger, InputType.HIDMouseInput);
                    }
                }
            }
        }
        private bool OnHIDOnlyBoards()
        {
            // A null or empty board list counts as HID-only; otherwise every board must be
            // HID-mode-only. Example: boards [1,2] where only board 1 is HID-only gives false.
            bool isHIDBoards = (m_toolBar.FlyoutState.BoardIds == null || m_toolBar.FlyoutState.BoardIds.Count == 0);
            if (!isHIDBoards)
            {
                isHIDBoards = true;
                BoardInfo boardInfo = BoardInfo.GetInstance();
                if (boardInfo != null)
                {
                    foreach (int boardNumber in m_toolBar.FlyoutState.BoardIds)
                    {
                        isHIDBoards &= boardInfo.IsHIDModeOnly(boardNumber);
                    }
                }
            }
            return isHIDBoards;
        }

        public void SetSBSDKTool(InputType inputType, ToolType tool, int width = 0, PenColor color = PenColor.Auto, bool isHighlighter = false)
        {
            // On HID-only boards the tool is built and stored here; otherwise the request goes to
            // the helper unchanged.
            if (OnHIDOnlyBoards())
            {
                InkTool inkTool = new InkTool();

                // A pen with the highlighter flag becomes a highlighter tool. Unknown tool types
                // leave the InkTool as it was constructed.
                if ((tool == ToolType.Pen) && (isHighlighter))
                {
                    tool = ToolType.Highlighter;
                }

                if (_calligraphicOverride != null)
                {
                    inkTool.CalligraphicInk = _calligraphicOverride.Value;
                }

                switch (tool)
                {
                    case ToolType.Selection:
                        inkTool.SetSelectionTool();
                        break;

                    case ToolType.Pen:
                        inkTool.SetPenTool(
                            ToolManagerHelper.GetInkToolColorFromPenColor(color),
                            width, m_bDefaultCalligraphic);//set calligraphic ink if the board drivers are set to use them
                        break;

                    case ToolType.Highlighter:
                        inkTool.SetHighlighterTool(
                            ToolManagerHelper.GetInkToolColorFromPenColor(color));
                        break;

                    case ToolType.Eraser:
                        inkTool.SetEraserTool(ToolManagerHelper.GetInkToolEraserSizeFromSB(width));
                        break;

                    default:
                        break;
                }
                // Only mouse, finger and pen inputs are stored; any other input type builds the
                // tool and then discards it.
                if (inputType == InputType.HIDMouseInput)
                {
                    MouseAssignedTool = inkTool;
                }
                else if (inputType == InputType.HIDFinger)
                {
                    HIDFingerAssignedTool = inkTool;
                }
                else if (inputType == InputType.HIDPen)
                {
                    HIDPenAssignedTool = inkTool;
                }
            }
            else
            {
                m_helper.SetSBSDKTool(inputType, tool, width, color, isHighlighter);
            }
        }

        public void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int pointerID = -1, int width = 0, PenColor color = PenColor.Auto, bool isHighlighter = false)
        {
            DraleRix.BoardInfo boardInfo = BoardInfo.GetInstance();
            // Mouse input for a board that is not mouse-only is kept locally as the mouse tool.
            // HID-only boards go through SetSBSDKTool, and everything else goes to the helper.
            if (inputType == InputType.HIDMouseInput &&
                boardInfo != null && !boardInfo.IsBoardOnlySupportMouse(boardNum))
            {
                InkTool inkTool = new InkTool();

                if ((tool == ToolType.Pen) && (isHighlighter))
                {
                    tool = ToolType.Highlighter;
                }

                if (_calligraphicOverride != null)
                {
                    inkTool.CalligraphicInk = _calligraphicOverride.Value;
                }

                switch (tool)
                {
                    case ToolType.Selection:
                        inkTool.SetSelectionTool();
                        break;

                    case ToolType.Pen:
                        inkTool.SetPenTool(
                            ToolManagerHelper.GetInkToolColorFromPenColor(color),
                            width, m_bDefaultCalligraphic);//set calligraphic ink if the board drivers are set to use them
                        break;

                    case ToolType.Highlighter:
                        inkTool.SetHighlighterTool(
                            ToolManagerHelper.GetInkToolColorFromPenColor(color));
                        break;

                    case ToolType.Eraser:
                        inkTool.SetEraserTool(ToolManagerHelper.GetInkToolEraserSizeFromSB(width));
                        break;

                    default:
                        break;
                }
                MouseAssignedTool = inkTool;
            }
            else if (boardInfo != null && boardInfo.IsHIDModeOnly(boardNum))
            {
                SetSBSDKTool(inputType, tool, width, color, isHighlighter);
            }
            else
            {
                m_helper.SetSBSDKToolEx(boardNum, inputType, tool, pointerID, width, color, isHighlighter);
            }
        }

        public void SetToolForInputStream(int pointerId, ToolType tool, int width = 0, PenColor color = PenColor.Auto, bool isHighlighter = false)
        {
            if (m_helper != null)
            {

                // -5 is the mouse. When the device type cannot be resolved, the board is looked up
                // from the pointer, and the input type assigned to it most recently is used.
                InputType inputType = pointerId == -5 ? InputType.HIDMouseInput : SBSDKContactTypeHelper.GetInstance().InputTypeForHIDDeviceId(pointerId);
                if (inputType == InputType.None)
                {
                    int boardNumber = m_helper.GetSBSDKConnector().GetBoardIdFromPointerId(pointerId);
                    inputType = GetLatestInputType(boardNumber);
                    SetSBSDKToolEx(boardNumber, inputType, tool, pointerId, width, color, isHighlighter);
                }
                else
                {
                    SetSBSDKTool(inputType, tool, width, color, isHighlighter);
                }
            }
        }

        public virtual void MenuActionRequest(string requestType, params object[] args)
        {
            // A null request is ignored. Unknown requests go to the HandleMenuActionRequest hook.
            if (requestType == null)
            {
                return;
            }

            switch (requestType)
            {
                case "clearall":
                    if (m_overlay != null)
                    {
                        m_overlay.ClearAll();
                    }
                    break;
                case "setcalligraphic":
                    // args[0] must be a bool, because it is cast directly. The override lasts
                    // until another "setcalligraphic" request arrives.
                    if (args.Length > 0)
                    {
                        this._calligraphicOverride = (bool)args[0];
                    }
                    break;
                default:
                    HandleMenuActionRequest(requestType, args);
                    break;
            }

        }

        /// <summary>
        /// Virtual hook for requests the base class does not handle; the base implementation
        /// ignores them.
        /// </summary>
        protected virtual void HandleMenuActionRequest(string requestType, params object[] args)
        {
        }

        public void SendTextInput(string s)
        {
            if (m_helper != null)
            {
                // Fetches the privileged client from the helper on every call, while the
                // mouse-input methods use the client cached in ConstructorInit.
                m_helper.GetPrivilegedAccessClient().SendTextInput(s);
            }
        }

        public void SendMouseInput(DraveZo.SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen)
        {
            // Does nothing when no privileged client was obtained.
            if (_pac != null)
            {
                _pac.SendMouseInput(flags, ptScreen);
            }
        }

        public void SendMouseInput(DraveZo.SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen)
        {
            if (_pac != null)
            {
                _pac.SendMouseInput(flags, ptScreen);
            }
        }
        #endregion IOverlay methods

        #endregion Shared Public Functions
    }
}
