/*
 * Keeps a small non-activating tool window attached to another top-level window. It places itself
 * at the location its embedded ToolbarControl computes, and it stacks itself and its menu window
 * just above the attached window, or above an overlay or override window. It shows, hides or fades
 * according to a visibility flag recomputed from the toolbar state and several conditions the
 * owner sets. The owner drives it mainly through SetToolbarState and LocationAndZOrderUpdate
 * whenever the attached window moves, resizes or changes state, and those calls turn bShouldShow
 * into Show, Hide or a fade. In full-screen overlay mode, a two-second timer lets the toolbar
 * appear for a while after a click or touch before it fades. Events from the control are re-raised
 * to the owner, and closing is refused until OverlayClosing is set.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using DraveZo;
using DraveZo.SBSDK;
using ObtaDor;

namespace RenteMex.View.ToolbarMain
{
    public partial class ToolbarWindow : Window
    {
        public const int InitialOffsetFromRight = 130;
        public const int InitialOffsetFromTop = 0;
        public event AskExitAppHandler ExitAppAsked = null;
        /// <summary>
        /// Counts down temporary display in full-screen overlay mode; its tick clears
        /// TemporarilyShow once two seconds pass without being restarted.
        /// </summary>
        private DispatcherTimer toolbarHideTimer = new DispatcherTimer();
        private bool bFirstLocationSet = false;
        /// <summary>
        /// Computed once in the constructor from the handle passed there; the AttachedHWND setter
        /// does not recompute it.
        /// </summary>
        private bool bIsWMP12Attached = false;
        /// <summary>
        /// Null until first assigned; the getter reads null as false, and the setter treats the
        /// first assignment of either value as a change.
        /// </summary>
        private bool? m_bIsFullscreenVideo = null;
        private bool m_bIsIconic = false;
        private bool m_bIsMaximized = false;
        /// <summary>
        /// Set through TemporarilyHide; sends both location update paths into their hide branch
        /// whatever else holds.
        /// </summary>
        private bool m_temporarilyHide = false;

        //to make toolbar draggable
        private bool _dragging = false;
        private Point _dragOffset; // position of cursor, relative to the window

        /// <summary>
        /// Last attached-window rectangle given to UpdateWindowRect; new rectangles are compared
        /// with it to detect size changes, and SetWindowPosition checks it against the 220 minimum.
        /// </summary>
        Rect m_windowRect = new Rect(0, 0, 0, 0);
        protected IntPtr m_hWndAttached = IntPtr.Zero;
        /// <summary>
        /// When nonzero, takes precedence over the overlay and the attached window as the window
        /// the toolbar is stacked above.
        /// </summary>
        protected IntPtr m_hWndOverride = IntPtr.Zero;
        /// <summary>
        /// Zero until Window_Loaded; while zero, SetWindowPosition skips all z-order work.
        /// </summary>
        protected IntPtr m_hWndToolbar = IntPtr.Zero;
        /// <summary>
        /// Used as the stacking target only while the overlay mode is neither Suspended nor Off.
        /// </summary>
        private IntPtr _overlayHWND = IntPtr.Zero;
        /// <summary>
        /// Timer started once after the first location update; its tick reapplies the size check
        /// and z-order without moving the window.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer dispatcherTimer;
        ToolBarPresenter m_ToolBarPresenter = null;

        /// <summary>
        /// Result of UpdateShouldShowFlag; property setters only recompute it, and the location
        /// update methods act on it.
        /// </summary>
        private bool bShouldShow = true;
        /// <summary>
        /// Stays true in full-screen overlay mode while the toolbar should remain visible after a
        /// click or contact; the hide timer clears it.
        /// </summary>
        private bool TemporarilyShow = true;

        private PrivilegedAccessClient _privilegedActionHandler;
        /// <summary>
        /// Becomes true once a native z-order call fails while the privileged client allows trying;
        /// it is never set back to false in this class, and from then on the menu is stacked
        /// through the privileged client.
        /// </summary>
        private bool b_isTargetPrivileged;
        /// <summary>
        /// Drives UpdateShouldShowFlag and decides whether the location updates use a direct Show
        /// or Hide or a fade.
        /// </summary>
        private ToolbarState m_state;
        private bool m_bHasVisibleAnnotation = false;
        private bool m_bTransparentNB = false;
        private bool m_bIsForegroundWindow = false;
        private bool m_bIsFirstTouchWithEraser = false;

        private const int GWL_EXSTYLE = -20;
        private const int GWLP_USERDATA = -21;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int WS_EX_TOOLWINDOW = 0x00000080;

        public Rect WindowRect
        {
            get { return m_windowRect; }
        }

        /// <summary>
        /// The fade-in storyboard gets a new animation on each run, while the fade-out reuses the
        /// single fadeOutOpacityAnimation below.
        /// </summary>
        private Storyboard storyboardFadeIn = new Storyboard();
        DoubleAnimation fadeOutOpacityAnimation = new DoubleAnimation();
        private Storyboard storyboardFadeOut = new Storyboard();

        public ToolbarWindow(IntPtr hWnd, string attachedProcessName, IMenuRequestHandler menuRequestHandler, PrivilegedAccessClient privilegedActionHandler)
        {
            m_hWndAttached = hWnd;

            //check whether it's Windows Media Player 12 we are talking about
            bIsWMP12Attached = NativeInteropHelpers.IsWMP12Window(m_hWndAttached);

            // TimeSpan(500) is 500 ticks, which is 50 microseconds, so the tick comes on an early
            // dispatcher pass. The handler stops the timer, so each Start gives one deferred
            // restack.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(500);

            toolbarHideTimer.Interval = new TimeSpan(0, 0, 2);//2 seconds
            toolbarHideTimer.Tick += toolbarHideTimer_Tick;
            _privilegedActionHandler = privilegedActionHandler;

            // The subscriptions below come after InitializeComponent because it creates the
            // toolbarControl element they attach to.
            InitializeComponent();
            toolbarControl.NeedDragBtn = true;
            m_ToolBarPresenter = new ToolBarPresenter(menuRequestHandler, toolbarControl, hWnd);
            m_ToolBarPresenter.ExitAppAsked += toolBarPresenter_ExitAppAsked;
            toolbarControl.ToolBarPosChanged += toolBarContent_ToolBarPosChanged;
            toolbarControl.ToolBarClicked += toolBarControl_ToolBarClicked;
            toolbarControl.AttachedProcessName = attachedProcessName;
            toolbarControl.MenuRequestHandler = menuRequestHandler;
            toolbarControl.VelleVioActivatedChanged += toolBarControl_VelleVioActivatedChanged;
            toolbarControl.OverlayZOrderUpdate += toolBarControl_OverlayZOrderUpdate;
            toolbarControl.WindowZOrderUpdate += toolBarControl_WindowZOrderUpdate;
            // Gives the flyout state a reference back to the presenter; windowToolBar_Closed
            // clears it again.
            FlyoutState.ToolBarPresenter = m_ToolBarPresenter;
        }

        void toolbarHideTimer_Tick(object sender, EventArgs args)
        {
            // if context menu is shown, cancel this operation for now.
            if (IsContextMenuShown() || !(toolbarControl.IsFingerSetToSelection() && toolbarControl.IsMouseSetToSelection()))
            {
                // Stop followed by Start restarts the full two-second interval. Hiding is
                // therefore postponed while a context menu is open or while either finger or mouse
                // is not set to the selection tool.
                toolbarHideTimer.Stop();
                toolbarHideTimer.Start();
                return;
            }

            toolbarHideTimer.Stop();
            // Only the flag changes here; the toolbar fades or hides the next time a location
            // update runs with bShouldShow false.
            TemporarilyShow = false;
            UpdateShouldShowFlag();
        }

        /// <summary>
        /// Re-raises the presenter's exit request to subscribers of ExitAppAsked; does nothing when
        /// nobody has subscribed.
        /// </summary>
        public void toolBarPresenter_ExitAppAsked()
        {
            if (ExitAppAsked != null)
                ExitAppAsked();
        }

        public void ShowActivateCheckbox(bool bShow)
        {
            toolbarControl.ShowActivateCheckbox(bShow);
        }

        /// <summary>
        /// This handler and the two below re-raise ToolbarControl events under the same name on
        /// this window, passing every argument through, and do nothing when nobody has subscribed.
        /// </summary>
        void toolBarControl_WindowZOrderUpdate()
        {
            if (WindowZOrderUpdate != null)
            {
                WindowZOrderUpdate();
            }
        }

        void toolBarControl_OverlayZOrderUpdate()
        {
            if (OverlayZOrderUpdate != null)
            {
                OverlayZOrderUpdate();
            }
        }

        public event OverlayZOrderUpdateHandler OverlayZOrderUpdate;
        public event WindowZOrderUpdateHandler WindowZOrderUpdate;

        void toolBarControl_VelleVioActivatedChanged(OverlayMode newMode, bool bSaveValue= true, bool animate = true, bool applyToAllOverlays = false)
        {
            if (VelleVioActivatedChanged != null)
            {
                VelleVioActivatedChanged(newMode, bSaveValue, animate, applyToAllOverlays);
            }
        }


        public event VelleVioActivationChangeHandler VelleVioActivatedChanged;

        public event ToolbarClickedHandler ToolbarClicked;

        public bool SetOfficeOverlay
        {
            get { return toolbarControl.SetOfficeOverlay; }
            set { toolbarControl.SetOfficeOverlay = value; }
        }

        public ToolbarDisplayState ToolbarRenderState
        {
            get { return toolbarControl.ToolbarRenderState; }
            set { toolbarControl.ToolbarRenderState = value; }
        }

        public void HideContextMenu()
        {
            toolbarControl.IsContextMenuShown = false;
        }

        public void ShowContextMenu()
        {
            toolbarControl.IsContextMenuShown = true;
        }

        /// <summary>
        /// Reported by the control; UpdateShouldShowFlag and the hide timer both treat an open
        /// context menu as a reason to keep the toolbar visible.
        /// </summary>
        public bool IsContextMenuShown()
        {
            return toolbarControl.IsContextMenuShown;
        }

        internal ToolbarControl ToolbarControl
        {
            get
            {
                return toolbarControl;
            }
        }

        public ToolBarLocation Location
        {
            get
            {
                return this.toolbarControl.TBLocation;
            }
        }

        /// <summary>
        /// A press of any mouse button anywhere on the window starts a drag. Capturing the mouse
        /// keeps move and up events arriving when the cursor leaves the window.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _dragging = true;
            this.CaptureMouse();
            _dragOffset = e.GetPosition(this);
        }

        /// <summary>
        /// Subtracting the stored grab offset keeps the first clicked point under the cursor. For
        /// example, grabbing at (10, 5) and moving to screen point (300, 200) puts the window at
        /// Left 290, Top 195.
        /// </summary>
        private void dragWindowTo(Point ptScreen)
        {
            ptScreen.Offset(-_dragOffset.X, -_dragOffset.Y);
            Left = ptScreen.X;
            Top = ptScreen.Y;
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                dragWindowTo(this.PointToScreen(e.GetPosition(this)));
            }
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragging)
            {
                // The final position is applied before capture is released and the drag ends.
                dragWindowTo(this.PointToScreen(e.GetPosition(this)));
                this.ReleaseMouseCapture();
                _dragging = false;
            }
        }

        /// <summary>
        /// Setting it only recomputes bShouldShow; the window itself changes on the next location
        /// update.
        /// </summary>
        public bool TemporarilyHide
        {
            get { return m_temporarilyHide; }
            set
            {
                m_temporarilyHide = value;
                UpdateShouldShowFlag();
            }
        }

        /// <summary>
        /// The handles set here are read by SetWindowPosition, so they take effect at the next
        /// location or z-order update.
        /// </summary>
        public IntPtr AttachedHWND
        {
            set { m_hWndAttached = value; }
        }

        public IntPtr OverrideZOrderHWND
        {
            set { m_hWndOverride = value; }
        }

        public IntPtr HWND
        {
            get { return m_hWndToolbar; }
        }

        public IntPtr AcetateHWND
        {
            set { _overlayHWND = value; }
        }

        /// <summary>
        /// Ignored when the presenter is null, which is the case after the window has closed.
        /// </summary>
        public DraveZo.SBSDK.ISBSDKToolChanger ToolChanger
        {
            set
            {
                if (m_ToolBarPresenter != null)
                {
                    m_ToolBarPresenter.ToolChanger = value;
                }
            }
        }

        public ToolBarFlyoutState FlyoutState
        {
            get { return toolbarControl.FlyoutState; }
        }

        public bool ShouldShow
        {
            get { return bShouldShow; }
        }

        internal ToolbarControl TBContent
        {
            get { return toolbarControl; }
        }

        public IToolbarPanel MenuPanelActive
        {
            get { return toolbarControl.MenuPanelActive; }
            set { toolbarControl.MenuPanelActive = value; }
        }

        public IToolbarPanel MenuPanelInactive
        {
            get { return toolbarControl.MenuPanelInactive; }
            set { toolbarControl.MenuPanelInactive = value; }
        }

        public IToolbarInfoPanel MenuPanelInfo
        {
            get { return toolbarControl.MenuPanelInfo; }
            set { toolbarControl.MenuPanelInfo = value; }
        }

        public IToolBarTitleSource TitleSource
        {
            set { toolbarControl.TitleSource = value; }
        }

        public bool DetailedInkThickness
        {
            set { toolbarControl.DetailedInkThickness = value; }
        }

        public bool MiniToolbarMode
        {
            get { return toolbarControl.MiniToolbarMode; }
            set
            {
                // A mode change repositions at once with a location change, using the last stored
                // maximized state.
                toolbarControl.MiniToolbarMode = value;
                bool bHidingWindow;
                SetWindowPosition(out bHidingWindow, true, m_bIsMaximized);
            }
        }

        public void SetOverlayMode(DraveZo.OverlayMode mode)
        {
            this.TBContent.OverlayMode = mode;
        }

        public void SetCalligraphicValue(bool bIsCalligraphic, bool bIsFromBoardSetting)
        {
            toolbarControl.SetCalligraphicValue(bIsCalligraphic, bIsFromBoardSetting);
        }

        public System.Windows.IInputElement MenuHitTest(System.Windows.Point ptScreen)
        {
            // Returns null when there is no content; otherwise the control decides what lies under
            // the screen point.
            if (this.TBContent != null)
                return this.TBContent.MenuHitTest(ptScreen);
            return null;
        }

        public bool ToolbarMenuVelleVioActive
        {
            get
            {
                return toolbarControl.ToolBarMenu.IsVelleVioActive;
            }
            set
            {
                toolbarControl.ToolBarMenu.IsVelleVioActive = value;
            }
        }

        /// <summary>
        /// Runs once per Start. It stops itself and calls SetWindowPosition with bLocationChange
        /// false, so only the size check and z-order are applied.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();
            bool bHidingWindow;
            SetWindowPosition(out bHidingWindow, false, m_bIsMaximized);
        }

        /// <summary>
        /// Entry point for the owner; bShouldShow is recomputed first so the update below acts on
        /// current conditions.
        /// </summary>
        public void LocationAndZOrderUpdate(System.Windows.Rect windowRect, bool bIsIconic, bool bIsMaximized,bool bLocationChange)
        {
            UpdateShouldShowFlag();
            LocationAndZOrderUpdateEx(windowRect, bIsIconic, bIsMaximized, bLocationChange);
        }

        /// <summary>
        /// In full-screen overlay mode, a contact on the overlay keeps the toolbar in temporary
        /// display and halts the hide countdown.
        /// </summary>
        public void OnOverlayContactDown()
        {
            if (IsOverlayFullScreenMode)
            {
                this.TemporarilyShow = true;
                toolbarHideTimer.Stop();
            }
        }

        /// <summary>
        /// Restarting the timer on release makes the two seconds count from the moment the contact
        /// lifts.
        /// </summary>
        public void OnOverlayContactUp()
        {
            if (IsOverlayFullScreenMode)
            {
                toolbarHideTimer.Start();
            }
        }

        /// <summary>
        /// Stores the rectangle here for the size checks and also passes it to the control.
        /// </summary>
        public void UpdateWindowRect(Rect windowRect)
        {
            m_windowRect = windowRect;
            toolbarControl.AttachedWindowRect = windowRect;
        }

        public void LocationAndZOrderUpdateEx(System.Windows.Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange, bool bForceUpdate = false)
        {
            // Must be computed before UpdateWindowRect overwrites m_windowRect. It is true when
            // the rectangle or the minimized state differs, and only then is the toolbar location
            // recomputed below.
            bool bSizeChange = !windowRect.Equals(m_windowRect) || !(bIsIconic == m_bIsIconic);
           
            UpdateWindowRect(windowRect);
            m_bIsIconic = bIsIconic;
            m_bIsMaximized = bIsMaximized;

            // Outside the feature tile, feature panel and transition states, fades are not used. A
            // running fade-out is cut short to hidden, and a running fade-in to fully shown.
            if (m_state != ToolbarState.FEATURETILE && m_state != ToolbarState.TRANSITION && m_state != ToolbarState.FEATUREPANEL)
            {
                if (m_fadeOutAnimation)
                {
                    toolbarHideTimer.Stop();
                    StopFadeOut();
                    this.Hide();
                }

                if (m_fadeInAnimation)
                {
                    toolbarHideTimer.Stop();
                    StopFadeIn();
                    this.Opacity = 1.0;
                    this.Show();
                }
            }

            // Full-screen overlay mode follows its own show and fade rules.
            if (IsOverlayFullScreenMode == true)
            {
                LocationAndZOrderUpdateExTemporarilyShow(windowRect, bIsIconic, bIsMaximized, bLocationChange, bForceUpdate);
            }
            // hide when the attached window is iconized, the toolbar should not be shown or it is temporarily hidden
            else if (bIsIconic || (!bShouldShow && !IsContextMenuShown() && IsVisible == true) || TemporarilyHide)
            {
                // The listed states, or a minimized target, hide at once. In TRANSITION, the
                // window is repositioned and faded out unless a fade is already running.
                if ((bIsIconic) || m_state == ToolbarState.OVERLAYCLOSING || m_state == ToolbarState.FEATUREPANEL || m_state == ToolbarState.FEATURETILE || m_state == ToolbarState.NORMAL)
                {
                    Hide();
                }
                else if (m_state == ToolbarState.TRANSITION && !m_fadeOutAnimation && !m_fadeInAnimation)
                {
                    bool bHidingWindow = false;
                    SetWindowPosition(out bHidingWindow, bSizeChange, m_bIsMaximized);
                    ToolBarFadeOut();
                }
            }
            else
            {
                bool bHidingWindow = false;
                // bHidingWindow comes back true when the attached rectangle is under 220 in width
                // or height, and that keeps the toolbar hidden below.
                SetWindowPosition(out bHidingWindow, bSizeChange, m_bIsMaximized, bForceUpdate);

                // Only a hidden window is acted on here; a visible one was just repositioned and
                // restacked above.
                if (IsVisible == false && bShouldShow && !bHidingWindow && !TemporarilyHide)
                {
                    // These states show at full opacity immediately, while TRANSITION fades in and
                    // then refreshes the flyout capabilities. NORMAL never reaches this point
                    // because bShouldShow is always false there.
                    if (m_state == ToolbarState.OVERLAYCLOSING || m_state == ToolbarState.FEATUREPANEL || bIsIconic || m_state == ToolbarState.FEATURETILE)
                    {
                        Opacity = 1.0;
                        Show();
                    }
                    else if (m_state == ToolbarState.TRANSITION && !m_fadeOutAnimation && !m_fadeInAnimation)
                    {
                        ToolBarFadeIn();
                        FlyoutState.UpdateCapabilities();
                    }
                }
            }

            // The first update that completes with no fade running starts the one-shot timer to
            // restack the window shortly afterwards; later updates skip this.
            if (!bFirstLocationSet)
            {
                if (!m_fadeOutAnimation && !m_fadeInAnimation)
                {
                    bFirstLocationSet = true;
                    dispatcherTimer.Start();
                }
            }
        }

        /// <summary>
        /// The toolbar is hidden outright when the target is minimized or TemporarilyHide is set;
        /// otherwise it is repositioned and then faded toward bShouldShow.
        /// </summary>
        public void LocationAndZOrderUpdateExTemporarilyShow(System.Windows.Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange, bool bForceUpdate = false)
        {
            if (bIsIconic || TemporarilyHide)
            {
                Hide();
                return;
            }

            bool bHidingWindow = false;
            // Unlike the normal path, this passes the caller's bLocationChange rather than the
            // size-change test.
            SetWindowPosition(out bHidingWindow, bLocationChange, m_bIsMaximized, bForceUpdate);

            // When the toolbar is visible but should not show, the hide countdown stops, any
            // fade-in is cancelled and a fade-out starts unless one is already running.
            if (bShouldShow == false && IsVisible == true)
            {
                if (!m_fadeOutAnimation)
                {
                    toolbarHideTimer.Stop();
                    if (m_fadeInAnimation)
                    {
                        StopFadeIn();
                    }

                    if (!m_fadeOutAnimation)
                    {
                        ToolBarFadeOut();
                    }
                }
            }
            else
            {
                // A running fade-out on a window that should show is reversed into a fade-in. A
                // hidden window that should show fades in unless a fade-in is already running.
                if (IsVisible == true && bShouldShow == true && m_fadeOutAnimation)
                {
                    StopFadeOut();
                    ToolBarFadeIn();
                }
                else if (IsVisible == false && bShouldShow == true && !m_fadeInAnimation)
                {
                    if (m_fadeOutAnimation)
                    {
                        StopFadeOut();
                    }
                    ToolBarFadeIn();
                }
            }
        }


        /// <summary>
        /// Stop only affects a storyboard begun as controllable, which is why both fades call Begin
        /// with true. Clearing the flag lets a new fade start.
        /// </summary>
        void StopFadeIn()
        {
            storyboardFadeIn.Stop(this);
            m_fadeInAnimation = false;
        }

        /// <summary>
        /// Stopping removes the animation but does not hide the window, unlike a completed
        /// fade-out.
        /// </summary>
        void StopFadeOut()
        {
            storyboardFadeOut.Stop(this);
            m_fadeOutAnimation = false;
        }

        /// <summary>
        /// Does nothing while a fade-in runs. Otherwise it cancels any fade-out and starts a 0.5
        /// second opacity animation from 0.3 to 1.0.
        /// </summary>
        public void ToolBarFadeIn()
        {
            if (!m_fadeInAnimation)
            {
                if (m_fadeOutAnimation)
                {
                    StopFadeOut();
                }
                m_fadeInAnimation = true;
                // Opacity is set to zero before Show so the window is not drawn at full opacity
                // before the animation takes over.
                this.Opacity = 0.0;
                this.Show();

                // A new animation is built on every call, so toolbarfadein_completed is attached
                // once per animation.
                DoubleAnimation opacityAnimation = new DoubleAnimation();
                opacityAnimation.From = 0.3;
                opacityAnimation.To = 1.0;
                opacityAnimation.Duration = new Duration(TimeSpan.FromSeconds(.5));
                opacityAnimation.Completed += toolbarfadein_completed;
                storyboardFadeIn.Children.Clear();
                storyboardFadeIn.Children.Add(opacityAnimation);

                Storyboard.SetTarget(opacityAnimation, this);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Window.OpacityProperty));
                storyboardFadeIn.Begin(this, true);
            }
        }

        /// <summary>
        /// Each flag is true while its storyboard runs. Starting a fade sets it, and the Stop
        /// methods or the completion handlers clear it. The show and hide logic checks both flags
        /// to avoid starting a fade twice.
        /// </summary>
        private bool m_fadeInAnimation = false;
        private bool m_fadeOutAnimation = false;

        /// <summary>
        /// Fades from 1.0 to 0.0 over two seconds and hides the window when done; ignored while a
        /// fade-out is already running.
        /// </summary>
        public void ToolBarFadeOut()
        {
            if (!m_fadeOutAnimation)
            {
                if (m_fadeInAnimation)
                {
                    StopFadeIn();
                }

                m_fadeOutAnimation = true;

                fadeOutOpacityAnimation.From = 1.0;
                fadeOutOpacityAnimation.To = 0.0;
                fadeOutOpacityAnimation.Duration = new Duration(TimeSpan.FromSeconds(2));
                // The same animation object is reused, so the handler is removed before it is
                // added to keep exactly one subscription.
                fadeOutOpacityAnimation.Completed -= toolbarfadeout_completed;
                fadeOutOpacityAnimation.Completed += toolbarfadeout_completed;
                storyboardFadeOut.Children.Clear();
                storyboardFadeOut.Children.Add(fadeOutOpacityAnimation);
                // With FillBehavior.Stop, the animated opacity is not held after the storyboard
                // ends; the completion handler hides the window.
                storyboardFadeOut.FillBehavior = FillBehavior.Stop;

                Storyboard.SetTarget(fadeOutOpacityAnimation, this);
                Storyboard.SetTargetProperty(fadeOutOpacityAnimation, new PropertyPath(Window.OpacityProperty));
                storyboardFadeOut.Begin(this, true);
            }
        }

        void toolbarfadeout_completed(object sender, EventArgs e)
        {
            this.Hide();
            m_fadeOutAnimation = false;
        }

        void toolbarfadein_completed(object sender, EventArgs e)
        {
            m_fadeInAnimation = false;
        }

        /// <summary>
        /// The native handle exists only once the window is loaded, so the styles are applied here,
        /// and SetWindowPosition skips z-order work until then. WS_EX_NOACTIVATE keeps clicks from
        /// activating the toolbar, and WS_EX_TOOLWINDOW keeps it off the taskbar. The window's
        /// user-data slot is set to 1.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_hWndToolbar = new WindowInteropHelper(this).Handle;
            NativeInteropMethods.SetWindowLong(m_hWndToolbar, GWL_EXSTYLE, NativeInteropMethods.GetWindowLong(m_hWndToolbar, GWL_EXSTYLE) | WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW);
            HandleRef toolbarHandle = new HandleRef(this, m_hWndToolbar);
            NativeInteropMethods.SetWindowLongPtr(toolbarHandle.Handle, GWLP_USERDATA, new IntPtr(1));
        }

        /// <summary>
        /// Changes arriving before load are dropped. A nonzero board number is accepted only when
        /// it appears in FlyoutState.BoardIds, and a null list rejects it; board 0 skips that
        /// check. A change for board 0 and pointer 0 that includes finger input also records finger
        /// support before the presenter handles the tool change.
        /// </summary>
        public void ToolChanged(int boardNum, int pointerId, InkTool tool, params DraveZo.SBSDK.InputType[] inputTypes)
        {
            if (!IsLoaded)
                return;

            if (boardNum != 0)
            {
                if (FlyoutState.BoardIds == null || !FlyoutState.BoardIds.Contains(boardNum))
                    return;
            }

            if (boardNum == 0 && pointerId == 0 && inputTypes.Contains(DraveZo.SBSDK.InputType.Finger))
            {
                toolbarControl.AttachedBoardSupportsFinger = true;
            }

            if (m_ToolBarPresenter != null)
            {
                m_ToolBarPresenter.ProcessToolChange(boardNum, tool, inputTypes);
            }
        }

        /// <summary>
        /// In full-screen overlay mode, each click turns temporary display back on and starts the
        /// hide countdown before the click is forwarded.
        /// </summary>
        void toolBarControl_ToolBarClicked(bool bIsDown)
        {
            if (IsOverlayFullScreenMode)
            {
                TemporarilyShow = true;
                UpdateShouldShowFlag();
                toolbarHideTimer.Start();
            }

            if (ToolbarClicked != null)
            {
                ToolbarClicked(bIsDown);
            }
        }

        /// <summary>
        /// Position changes from the control always move the window, using the maximized flag the
        /// control supplies.
        /// </summary>
        void toolBarContent_ToolBarPosChanged(bool bIsMaximized)
        {
            bool bHidingWindow;
            SetWindowPosition(out bHidingWindow, true, bIsMaximized);
        }

        /// <summary>
        /// Moves the window when bLocationChange is true and hides it when the attached window is
        /// too small, reporting that case through bHidingWindow. Otherwise it restacks the menu and
        /// the toolbar directly above the chosen target window.
        /// </summary>
        public void SetWindowPosition(out bool bHidingWindow, bool bLocationChange = true, bool bIsMaximized = false, bool bForceUpdate = false)
        {
            bHidingWindow = false;
            Point tbLocation = new Point();

            if (bLocationChange)
            {
                tbLocation = toolbarControl.GetTBContentLocation(bIsMaximized);
                // The control's location is divided by the DPI factors; with DPIX 1.5, an X of
                // 1920 gives Left 1280.
                double left = tbLocation.X / DPIUtils.DPIX;
                double top = tbLocation.Y / DPIUtils.DPIY;

                if (toolbarControl != null && toolbarControl.ToolBarMenu != null)
                {
                    // The menu window shifts by the same delta, computed before Left and Top
                    // change; moving Left from 100 to 130 shifts the menu right by 30.
                    toolbarControl.ToolBarMenu.Left += left - Left;
                    toolbarControl.ToolBarMenu.Top += top - Top;
                }

                Left = left;
                Top = top;
            }

            if (toolbarControl != null)
            {
                // A width or height under 220 in the attached rectangle hides the toolbar and
                // skips the z-order work below; an 800 by 200 rectangle hides it.
                if (m_windowRect.Width < 220 || m_windowRect.Height < 220)
                {
                    Hide();
                    bHidingWindow = true;
                    return;
                }
            }

            if (m_hWndToolbar != IntPtr.Zero)
            {
                IntPtr hWndInsertBelow;
                if (m_hWndOverride != IntPtr.Zero)
                {
                    hWndInsertBelow = m_hWndOverride;
                }
                else if (_overlayHWND != IntPtr.Zero && toolbarControl != null && toolbarControl.OverlayMode != OverlayMode.Suspended && toolbarControl.OverlayMode != OverlayMode.Off)
                {
                    hWndInsertBelow = _overlayHWND;
                }
                else
                {
                    hWndInsertBelow = m_hWndAttached;
                }

                // When bIsWMP12Attached is set, the 15 windows above the attached one are checked.
                // Any window that IsWMP12Window accepts and whose parent is the attached window
                // becomes the target. The loop does not break, so the last match, the highest one,
                // wins.
                if (bIsWMP12Attached)
                {
                    IntPtr hWndPrev = m_hWndAttached;
                    for (int i = 0; i < 15; i++)
                    {
                        hWndPrev = NativeInteropMethods.GetWindow(hWndPrev, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
                        if (NativeInteropHelpers.IsWMP12Window(hWndPrev) && NativeInteropMethods.GetParent(hWndPrev) == m_hWndAttached)
                        {
                            hWndInsertBelow = hWndPrev;
                        }
                    }
                }

                // This is the window directly above the target; inserting the menu below it puts
                // the menu right above the target. Zero means the target is at the top of the
                // z-order.
                IntPtr hWndAbove = NativeInteropMethods.GetWindow(hWndInsertBelow, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
                // Zero when the control has no menu window.
                IntPtr hWndMenu = toolbarControl.ToolBarMenu != null ? new WindowInteropHelper(toolbarControl.ToolBarMenu).Handle : IntPtr.Zero;

                // Restacking happens only when forced, or when IsWindowAboveOther finds the
                // toolbar not above the target or the menu not above the toolbar.
                bool bUpdateZOrder = bForceUpdate
                    || !IsWindowAboveOther(m_hWndToolbar, hWndInsertBelow)
                    || !IsWindowAboveOther(hWndMenu, m_hWndToolbar);

                if (bUpdateZOrder)
                {
                    // Neither call resizes, moves or activates, so the coordinate arguments below
                    // have no effect. The toolbar alone gets ShowWindow, and only when bShouldShow
                    // is true.
                    NativeInteropMethods.SetWindowPosFlags toolbarFlags = NativeInteropMethods.SetWindowPosFlags.IgnoreResize | NativeInteropMethods.SetWindowPosFlags.IgnoreMove | NativeInteropMethods.SetWindowPosFlags.DoNotActivate;
                    NativeInteropMethods.SetWindowPosFlags menuFlags = toolbarFlags;
                    if (bShouldShow)
                    {
                        toolbarFlags |= NativeInteropMethods.SetWindowPosFlags.ShowWindow;
                    }

                    // Once the target is marked privileged, the menu is placed through the
                    // privileged client instead of native calls.
                    if (b_isTargetPrivileged)
                    {
                        if (hWndAbove == IntPtr.Zero)
                            _privilegedActionHandler.MoveToTopOfZOrder(hWndMenu);
                        else
                            _privilegedActionHandler.SetWindowPos(hWndMenu, hWndAbove, (int)tbLocation.X, (int)tbLocation.Y, 0, 0, menuFlags);
                    }
                    else if (hWndAbove == IntPtr.Zero)
                    {
                        // A native failure marks the target privileged only if the client allows
                        // trying and the windows involved still exist, so failures on destroyed
                        // windows do not switch paths.
                        if (!NativeInteropHelpers.MoveToTopOfZOrder(hWndMenu) && _privilegedActionHandler.ShouldTryPAC && NativeInteropMethods.IsWindow(hWndMenu))
                            b_isTargetPrivileged = true;
                    }
                    else if (!NativeInteropMethods.SetWindowPos(hWndMenu, hWndAbove, (int)tbLocation.X, (int)tbLocation.Y, 0, 0, menuFlags)
                        && _privilegedActionHandler.ShouldTryPAC && NativeInteropMethods.IsWindow(hWndMenu) && NativeInteropMethods.IsWindow(hWndAbove))
                    {
                        b_isTargetPrivileged = true;
                    }

                    // The toolbar is then inserted directly below the menu, giving the order menu,
                    // toolbar, target.
                    if (!NativeInteropMethods.SetWindowPos(m_hWndToolbar, hWndMenu, 0, 0, 0, 0, toolbarFlags)
                        && _privilegedActionHandler.ShouldTryPAC && NativeInteropMethods.IsWindow(m_hWndToolbar) && NativeInteropMethods.IsWindow(hWndMenu))
                    {
                        b_isTargetPrivileged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when hWndAbove is found above hWndBelow during the walk described below. A
        /// zero hWndAbove matches when the walk reaches the top of the z-order, because GetWindow
        /// then returns zero.
        /// </summary>
        public bool IsWindowAboveOther(IntPtr hWndAbove, IntPtr hWndBelow)
        {
            bool bIsAbove = false;
            IntPtr hWnd = hWndBelow;
            string className = "VelleVio.exe";

            // Walks up at most 5 windows above hWndBelow. The walk continues only while each
            // window passed has a class name containing "VelleVio.exe", so this application's own
            // windows may sit in between, but any other window ends the search with false. On the
            // first pass className is preset so that the loop always starts.
            for (int i = 0; i < 5 && className.Contains("VelleVio.exe"); i++)
            {
                hWnd = NativeInteropMethods.GetWindow(hWnd, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
                if (hWnd == hWndAbove)
                {
                    bIsAbove = true;
                    break;
                }

                // A failed class lookup is ignored and leaves className from the previous window,
                // so the walk continues.
                try
                {
                    StringBuilder classNameBuilder = new StringBuilder(128);
                    NativeInteropMethods.GetClassName(hWnd, classNameBuilder, 128);
                    className = classNameBuilder.ToString();
                }
                catch (Exception)
                {
                }
            }

            return bIsAbove;
        }

        /// <summary>
        /// Places the flyout arrow on one edge of the menu button, chosen by the dock side: right
        /// edge for Left, left edge for Right, bottom for Top, top for Bottom. Along that edge it
        /// sits at the middle less 6 or 8. With Left dock, DPIX 1 and a button at Top 100 with
        /// Height 40, Y is 100 + (20 - 6) = 114.
        /// </summary>
        public Point GetArrowLocation()
        {
            Rect menuButtonRect = toolbarControl.GetMenuButtonRect();
            Point arrowLocation = new Point();
            ToolBarLocation location = Location;

            switch (location.Dock)
            {
                case Dock.Left:
                    arrowLocation.X = menuButtonRect.Right / DPIUtils.DPIX;
                    arrowLocation.Y = menuButtonRect.Top / DPIUtils.DPIX + (menuButtonRect.Height * 0.5 - 6) / DPIUtils.DPIX;
                    break;
                case Dock.Right:
                    arrowLocation.X = menuButtonRect.Left / DPIUtils.DPIX;
                    arrowLocation.Y = menuButtonRect.Top / DPIUtils.DPIX + (menuButtonRect.Height * 0.5 - 6) / DPIUtils.DPIX;
                    break;
                case Dock.Top:
                    arrowLocation.X = menuButtonRect.Left / DPIUtils.DPIX + (menuButtonRect.Width * 0.5 - 8) / DPIUtils.DPIX;
                    arrowLocation.Y = menuButtonRect.Bottom / DPIUtils.DPIX;
                    break;
                case Dock.Bottom:
                    arrowLocation.X = menuButtonRect.Left / DPIUtils.DPIX + (menuButtonRect.Width * 0.5 - 8) / DPIUtils.DPIX;
                    arrowLocation.Y = menuButtonRect.Top / DPIUtils.DPIX;
                    break;
            }

            return arrowLocation;
        }

        /// <summary>
        /// Null reads as false. The setter acts only on real changes and turns temporary display
        /// back on. Entering full-screen mode, it restarts the two-second countdown with any
        /// fade-out cancelled, or hides at once when the toolbar should not show and no context
        /// menu is open.
        /// </summary>
        public bool IsOverlayFullScreenMode
        {
            get
            {
                if (!m_bIsFullscreenVideo.HasValue)
                    return false;
                return m_bIsFullscreenVideo.Value;
            }
            set
            {
                if (value != m_bIsFullscreenVideo)
                {
                    m_bIsFullscreenVideo = value;
                    TemporarilyShow = true;
                    UpdateShouldShowFlag();

                    if (m_bIsFullscreenVideo.Value)
                    {
                        if (bShouldShow)
                        {
                            toolbarHideTimer.Stop();
                            if (m_fadeOutAnimation)
                            {
                                StopFadeOut();
                            }
                            toolbarHideTimer.Start();
                        }
                        else if (!IsContextMenuShown())
                        {
                            if (m_fadeOutAnimation)
                            {
                                StopFadeOut();
                            }
                            Hide();
                        }
                    }
                    else
                    {
                        UpdateShouldShowFlag();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the state and, unless the overlay is closing, reruns the full update with the
        /// stored rectangle and bForceUpdate true. The z-order is therefore reapplied even if
        /// already correct, while the unchanged rectangle leaves the window where it is.
        /// </summary>
        public void SetToolbarState(ToolbarState state)
        {
            m_state = state;
            UpdateShouldShowFlag();
            if (!OverlayClosing)
            {
                LocationAndZOrderUpdateEx(m_windowRect, m_bIsIconic, m_bIsMaximized, false, true);
            }
        }

        public bool ToolbarControlVelleVioActive
        {
            set { toolbarControl.SetVelleVioActive(value); }
        }

        /// <summary>
        /// This setter and the three below only recompute bShouldShow; the owner's next location
        /// update applies the result.
        /// </summary>
        public bool HasVisibleAnnotation
        {
            set
            {
                m_bHasVisibleAnnotation = value;
                UpdateShouldShowFlag();
            }
        }

        public bool TransparentNB
        {
            set
            {
                m_bTransparentNB = value;
                UpdateShouldShowFlag();
            }
        }

        public bool IsForegroundWindow
        {
            set
            {
                m_bIsForegroundWindow = value;
                UpdateShouldShowFlag();
            }
        }

        public bool IsFirstTouchWithEraser
        {
            set
            {
                m_bIsFirstTouchWithEraser = value;
                UpdateShouldShowFlag();
            }
        }

        private void UpdateShouldShowFlag()
        {
            // NORMAL never shows the toolbar.
            if (m_state == ToolbarState.NORMAL)
            {
                bShouldShow = false;
                return;
            }

            // The feature tile state, and the feature panel state in full-screen mode, show unless
            // TransparentNB is set. In full-screen mode they also need temporary display or an
            // open context menu.
            if (m_state == ToolbarState.FEATURETILE || (m_state == ToolbarState.FEATUREPANEL && IsOverlayFullScreenMode))
            {
                bShouldShow = (TemporarilyShow || IsContextMenuShown() || !IsOverlayFullScreenMode) && !m_bTransparentNB;
                return;
            }

            // Every other state shows only for a visible annotation, a first eraser touch,
            // OVERLAYCLOSING, or FEATUREPANEL while foreground, and never when TransparentNB or
            // TemporarilyHide is set. For example, TRANSITION with a visible annotation shows, and
            // TRANSITION alone does not.
            bShouldShow = ((m_bIsForegroundWindow && m_state == ToolbarState.FEATUREPANEL) || m_bIsFirstTouchWithEraser || m_state == ToolbarState.OVERLAYCLOSING || m_bHasVisibleAnnotation)
                && !m_bTransparentNB && !TemporarilyHide;
        }

        private void debugMenuitem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Shows the attached window handle in hexadecimal.
            MessageBox.Show("Attached HWND = 0x" + m_hWndAttached.ToInt32().ToString("x"));
        }

        /// <summary>
        /// Must be set to true before Close, or windowToolBar_Closing cancels the close; it also
        /// keeps SetToolbarState from running a location update.
        /// </summary>
        public bool OverlayClosing { get; set; }

        /// <summary>
        /// Any close while OverlayClosing is false is cancelled. On a real close, the toolbar
        /// location is saved and the one-shot timer is stopped and unhooked.
        /// </summary>
        private void windowToolBar_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!OverlayClosing)
            {
                e.Cancel = true;
                return;
            }

            toolbarControl.SaveCurrentToolBarLocation();
            if (dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Stop();
            }
            dispatcherTimer.Tick -= dispatcherTimer_Tick;
        }

        private void windowToolBar_Closed(object sender, EventArgs e)
        {
            // Undoes the constructor's wiring: unsubscribes from the control, closes and drops the
            // presenter, clears the flyout's presenter reference and shuts the control down.
            toolbarControl.ToolBarPosChanged -= toolBarContent_ToolBarPosChanged;
            toolbarControl.ToolBarClicked -= toolBarControl_ToolBarClicked;
            toolbarControl.MenuRequestHandler = null;
            toolbarControl.WindowZOrderUpdate -= toolBarControl_WindowZOrderUpdate;
            toolbarControl.OverlayZOrderUpdate -= toolBarControl_OverlayZOrderUpdate;
            toolbarControl.VelleVioActivatedChanged -= toolBarControl_VelleVioActivatedChanged;
            m_ToolBarPresenter.Close();
            m_ToolBarPresenter = null;
            toolbarControl.TBLocation = null;
            if (FlyoutState != null)
            {
                FlyoutState.ToolBarPresenter = null;
            }
            toolbarControl.Shutdown();
            ToolChanger = null;
        }

        public void ShowVelleVioIsChangingLink()
        {
            // Replaces the info panel with a new ToolbarExtraInfoPanel.
            toolbarControl.MenuPanelInfo = new RenteMex.View.ToolbarMenu.ToolbarExtraInfoPanel();
        }
    }
}
