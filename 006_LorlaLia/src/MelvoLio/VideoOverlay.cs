/*
 * Attaches an overlay to video player windows and, when the player fills its monitor, shows a
 * warning bubble next to the toolbar. An instance acts as a factory. CreateOverlay tests the
 * window's process name, class and title, and requires full-monitor geometry only for Silverlight
 * and Flash. It then logs an init event and builds a configured instance, which subscribes to
 * global mouse hooks and toolbar clicks in its constructor and drops them in Close. Each tracker
 * update forwards geometry to the toolbar, tests whether both window and client rects match the
 * monitor, toggles the toolbar's full-screen mode, and shows or hides the bubble. The bubble is
 * created transparent and made opaque only when its Loaded handler finds all four test corners
 * inside the attached window.
 */
using System;
using System.Linq;
using System.Windows;
using ObtaDor;
using VelleVioOverlayBase;
using RenteMex;
using System.Windows.Controls;
using System.Drawing;
using LorlaLia;
using VellaNia;
using DraveZo;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace MelvoLio
{
    public class VideoOverlay: SMARTDefaultOverlay
    {
        /// <summary>
        /// Passed to Rect.Inflate on the tracked window rect before the full-screen test. They are
        /// zero except for QuickTime, where SetOffsets sets both to -1 so each edge moves in by one
        /// unit.
        /// </summary>
        protected double _windowAdjustWidth = 0;
        protected double _windowAdjustHeight = 0;

        /// <summary>
        /// ShowVideoWarningNotification and Close close and null this before replacing or dropping
        /// it, so at most one bubble exists; ToolbarClicked only hides it.
        /// </summary>
        private VideoNotificationBubble _bubble = null;
        IntPtr hWndNotificationBubble;
        /// <summary>
        /// Set on the first full-screen detection so the bubble is shown once per instance, with
        /// the VLC exception in tracker_LocationAndZOrderUpdate.
        /// </summary>
        bool m_bShowedNotification = false;
        private bool m_bIsVLC = false;
        #region Fields

        protected readonly IMonitor _monitorHelper;
        protected readonly INativeInterop _nativeInterop;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds only the interop and monitor helpers, with no event hooks or offsets; that is
        /// enough to call CreateOverlay, whose checks use these two helpers.
        /// </summary>
        public VideoOverlay() : base()
        {
            _nativeInterop = new NativeInterop();
            _monitorHelper = new Monitor();
        }

        /// <summary>
        /// processInfo and its ProcessName must be non-null, because SetOffsets reads them at once.
        /// </summary>
        public VideoOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker, IMonitor monitorHelper, INativeInterop nativeInterop)
            :base(helper, processInfo, windowTracker)
        {
            _monitorHelper = monitorHelper;
            _nativeInterop = nativeInterop;

            //adjust offsets for different players
            SetOffsets(processInfo);

            // MouseHook events are static, so these subscriptions keep this instance reachable
            // until Close removes them.
            MouseHook.GlobalMouseDown += new MouseHook.GlobalMouseDownHandler(MouseDownHandler);
            MouseHook.GlobalMouseUp += new MouseHook.GlobalMouseUpHandler(MouseUpHandler);
            if(m_toolBar != null)
                m_toolBar.ToolbarClicked += new RenteMex.ToolbarClickedHandler(ToolbarClicked);
        }
        #endregion

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// QuickTime returns early, so a window matching both tests is never flagged as VLC.
        /// Example: a 1920x1080 rect at the origin inflated by -1 becomes 1918x1078 at (1,1).
        /// </summary>
        private void SetOffsets(IProcessInfo processInfo)
        {
            //these offsets are unfortunately necessary due to QPs reporting client rect in character.mc
            //WM messages reporting negative values for width and height of client rect.
            if (IsQuickTime(processInfo))
            {
                _windowAdjustWidth = -1;
                _windowAdjustHeight = -1;
                return;
            }
            if (IsVLC(processInfo))
            {
                m_bIsVLC = true;
            }
        }

        /// <summary>
        /// Any earlier bubble is closed even when there is no toolbar, but a new one is built only
        /// with a toolbar, anchored at its arrow on its docking side; it is flipped for every skin
        /// except Touch.
        /// </summary>
        protected void ShowVideoWarningNotification()
        {
            if (_bubble != null)
            {
                _bubble.Close();
                _bubble = null;
            }
            if (m_toolBar != null)
            {
                System.Windows.Point ToolbarArrowLocation = m_toolBar.GetArrowLocation();
                SkinType skin = XAMLHelpers.GetCurrentSkinType();
                bool flipped = true;
                if (skin ==  SkinType.Touch)
                    flipped = false;
                _bubble = new VideoNotificationBubble(ToolbarArrowLocation, m_toolBar.Location.Dock, m_hWndAttached, _nativeInterop, flipped);
                // The Loaded handler is attached only while Show runs and is removed once Show
                // returns.
                _bubble.Loaded += new System.Windows.RoutedEventHandler(m_notiBubble_Loaded);
                _bubble.Show();
                _bubble.Loaded -= m_notiBubble_Loaded;
            }
        }

        /// <summary>
        /// Keeps the bubble transparent and reveals it only if a test rectangle, made from its
        /// bounds and the toolbar arrow, lies wholly inside the attached window.
        /// </summary>
        void m_notiBubble_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            hWndNotificationBubble = new WindowInteropHelper(_bubble).Handle;
            _bubble.Opacity = 0;
            WindowPositionsUpdated(false);
            if (m_toolBar != null)
            {
                System.Windows.Point ToolbarArrowLocation = m_toolBar.GetArrowLocation();
                // Bubble bounds are multiplied by the DPI factors to match the space of the
                // rectangles returned by GetWindowRectEx.
                double x = _bubble.Left * DPIUtils.DPIX;
                double width = _bubble.Width * DPIUtils.DPIX;
                double y = _bubble.Top * DPIUtils.DPIY;

                double height = _bubble.Height * DPIUtils.DPIY;

                Rect rcWindow = new Rect(x, y, width, height);

                Rect wmpRect = NativeInteropHelpers.GetWindowRectEx(m_hWndAttached);

                // Clips to the attached window, then shrinks by ten scaled units per side. With no
                // overlap the result is Rect.Empty, whose coordinates are infinite, so every
                // Contains test below fails.
                rcWindow.Intersect(NativeInteropHelpers.GetWindowRectEx(m_hWndAttached));
                if (!rcWindow.IsEmpty)
                    rcWindow.Inflate(-10 * DPIUtils.DPIX, -10 * DPIUtils.DPIY);

                System.Windows.Point topLeft = new System.Windows.Point(rcWindow.Left, rcWindow.Top);
                System.Windows.Point topRight = new System.Windows.Point(rcWindow.Right, rcWindow.Top);
                System.Windows.Point bottomLeft = new System.Windows.Point(rcWindow.Left, rcWindow.Bottom);
                System.Windows.Point bottomRight = new System.Windows.Point(rcWindow.Right, rcWindow.Bottom);

                // Moves the edge facing the toolbar to 100 units past the arrow. Example: docked
                // left, arrow X=50 and DPIX 1.5 give the left corners X=(50+100)*1.5=225.
                switch (m_toolBar.Location.Dock)
                {
                    case Dock.Left:
                        topLeft.X = (ToolbarArrowLocation.X + 100) * DPIUtils.DPIX;
                        bottomLeft.X = (ToolbarArrowLocation.X + 100) * DPIUtils.DPIX;
                        break;
                    case Dock.Right:
                        topRight.X = (ToolbarArrowLocation.X - 100) * DPIUtils.DPIX;
                        bottomRight.X = (ToolbarArrowLocation.X - 100) * DPIUtils.DPIX;
                        break;
                    case Dock.Top:
                        topLeft.Y = (ToolbarArrowLocation.Y + 100) * DPIUtils.DPIY;
                        topRight.Y = (ToolbarArrowLocation.Y + 100) * DPIUtils.DPIY;
                        break;
                    case Dock.Bottom:
                        bottomLeft.Y = (ToolbarArrowLocation.Y - 100) * DPIUtils.DPIY;
                        bottomRight.Y = (ToolbarArrowLocation.Y - 100) * DPIUtils.DPIY;
                        break;
                }

                // The four flags test topLeft, topRight, bottomLeft and bottomRight, in that
                // order.
                bool containsLeft = wmpRect.Contains(topLeft);
                bool containsRight = wmpRect.Contains(topRight);
                bool containsTopLeft = wmpRect.Contains(bottomLeft);
                bool containsTopRight = wmpRect.Contains(bottomRight);

                // Layers the bubble above the overlay's default handle when an overlay exists,
                // otherwise above the attached window.
                IntPtr defaultOverlay = IntPtr.Zero;
                if (m_overlay != null)
                {
                    defaultOverlay = m_overlay.DefaultOverlayHandle;
                }
                else
                {
                    defaultOverlay = m_hWndAttached;
                }
                _bubble.BringBubbleAboveWMP(defaultOverlay);
                
                if (containsLeft && containsRight && containsTopLeft && containsTopRight)
                {
                    _bubble.Opacity = 1;
                    _bubble.Visibility = Visibility.Visible;
                }
            }
        }

		/// <summary>
		/// m_overlay is used here without a null check, so base.CreateAcetate must leave it set.
		/// </summary>
		protected override void CreateAcetate()
		{
			base.CreateAcetate();

			m_overlay.BoardContactDown += new BoardContactDownEventHandler(m_overlay_BoardContactDown);
			m_overlay.BoardContactUp += new BoardContactUpEventHandler(m_overlay_BoardContactUp);
		}

		/// <summary>
		/// This handler and the next relay contact up and down to the toolbar. The global mouse
		/// handlers call them too, so presses inside the attached frame and overlay contacts reach
		/// the toolbar by one path.
		/// </summary>
		public void m_overlay_BoardContactUp()
		{
			if (m_toolBar != null)
			{
				m_toolBar.OnOverlayContactUp();
			}
		}

		public void m_overlay_BoardContactDown()
		{
			if (m_toolBar != null)
			{
				m_toolBar.OnOverlayContactDown();
			}
		}


        /// <summary>
        /// Returns null for a null processInfo, ProcessName or windowTracker, or for an unsupported
        /// window. On success it logs an OVERLAY_INIT event with type Video and the process name,
        /// then builds an instance with fresh helpers.
        /// </summary>
        public override IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
        {
            if (processInfo != null)
            {
                if (processInfo.ProcessName != null)
                {
                    if (windowTracker != null)
                    {
                        if (IsVideoOverlayWindow(processInfo))
                        {
                            var e = new UTAPI.Event(UTEnum.Events.OVERLAY_INIT, UTEnum.Methods.BTN_CLICK);
                            e.push(UTEnum.Params.OVERLAY_INIT_TYPE, "Video");
                            e.push(UTEnum.Params.OVERLAY_INIT_PROCESS_NAME, processInfo.ProcessName);
                            e.log();
                            return new VideoOverlay(helper, processInfo, windowTracker, new Monitor(), new NativeInterop());
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Order: bubble, overlay contact handlers, toolbar handler, base close, then the static
        /// mouse hooks. Removing a newly built delegate works because delegates compare equal by
        /// target and method.
        /// </summary>
        public override void Close()
        {
            if (_bubble != null)
            {
                _bubble.Close();
                _bubble = null;
            }
            if (m_overlay != null)
            {
                m_overlay.BoardContactDown -= m_overlay_BoardContactDown;
                m_overlay.BoardContactUp -= m_overlay_BoardContactUp;
            }
            if(m_toolBar != null)
                m_toolBar.ToolbarClicked -= new RenteMex.ToolbarClickedHandler(ToolbarClicked);
			base.Close();
            MouseHook.GlobalMouseDown -= new MouseHook.GlobalMouseDownHandler(MouseDownHandler);
            MouseHook.GlobalMouseUp -= new MouseHook.GlobalMouseUpHandler(MouseUpHandler);
		}

        /// <summary>
        /// Points outside AttachedWndFrame are ignored.
        /// </summary>
        public void MouseDownHandler(System.Windows.Point pt)
        {
            if (AttachedWndFrame.Contains(pt))
                m_overlay_BoardContactDown();
        }
        public void MouseUpHandler(System.Windows.Point pt)
        {
            if (AttachedWndFrame.Contains(pt))
                m_overlay_BoardContactUp();
        }

        /// <summary>
        /// The monitor test runs first for every process but gates only Silverlight and Flash; VLC,
        /// Windows Media Player and QuickTime qualify on identity alone.
        /// </summary>
        private bool IsVideoOverlayWindow(IProcessInfo processInfo)
        {
            string name = processInfo.ProcessName.ToLower();
            //check full screen, for supported players

            if (IsProcessRectFullscreen(processInfo))
            {
                if (IsSilverLight(processInfo))
                    return true;

                if (IsFlashPlayer(processInfo))
                    return true;
            }
        
            // VLC brought front by default, no need to check for full screen
            if (IsVLC(processInfo))
                return true;

            // Re-enabling based on QA Feedback Surface Defect 53
            if (IsWindowsMediaPlayer(processInfo))
                return true;

            // always show the overlay for quicktime because client rect from WM_GETMINMAXINFO is borked
            // Re-enabling, as behaviour is now consistent
            if (IsQuickTime(processInfo))
                return true;

            return false;
        }

        private bool IsVLC(IProcessInfo processInfo)
        {
            // Matches only when the lowercased name is exactly vlc.
            return string.Compare(processInfo.ProcessName.ToLower(), "vlc") == 0 ? true : false;
        }

        private bool IsWindowsMediaPlayer(IProcessInfo processInfo)
        {
            // Two forms are accepted: process wmplayer with class and title wmptransition, or, on
            // Windows XP only, the same process and class with an empty title.
            bool bWMP = false;
            if (processInfo.ProcessName.ToLower() == "wmplayer" && 
                processInfo.ClassName.ToLower() == "wmptransition" && 
                processInfo.WindowName.ToLower() == "wmptransition")
                bWMP = true;

            if (!bWMP &&
                OSUtilities.IsWindowsXP() &&
                processInfo.ProcessName.ToLower() == "wmplayer" &&
                processInfo.ClassName.ToLower() == "wmptransition" &&
                processInfo.WindowName == "")
                bWMP = true;

            return bWMP;
        }

        private bool IsQuickTime(IProcessInfo processInfo)
        {
            if (processInfo.ProcessName.ToLower() == "quicktimeplayer" && processInfo.ClassName.ToLower() == "fullscreenwindow" && processInfo.WindowName.ToLower() == "")
                return true;
            return false;
        }

        private bool IsSilverLight(IProcessInfo processInfo)
        {
            // The process name plugin-container alone suffices; otherwise the class must equal
            // AGFullScreenWinClass, case included.
            if (processInfo.ProcessName.ToLower() == "plugin-container")
                return true;
            if (processInfo.ClassName != null &&
                processInfo.ClassName == "AGFullScreenWinClass")
                return true;
            return false;
        }

        private bool IsFlashPlayer(IProcessInfo processInfo)
        {
            string processName = processInfo.ProcessName;

            // Only the first check uses the part before the first underscore, so
            // flashplayerplugin_abc matches there; the others compare the whole name. Chrome needs
            // one of two class names and no title.
            string[] processNameSplit = processName.Split(new char[] { '_' });

            //ngclient is Native Client and uses Chrome widget
            //all of the combinations must be specified

            // Flash, Internet Explorer
            if (   processNameSplit[0].ToLower() == "flashplayerplugin" 
                && processInfo.ClassName.ToLower() == "shockwaveflashfullscreen" 
                && processInfo.WindowName.ToLower() == "adobe flash player")
                return true;

            // Flash, Chrome, currently the windows widget has the same name as Internet Explorer
            if (   processName.ToLower() == "iexplore" 
                && processInfo.ClassName.ToLower() == "shockwaveflashfullscreen")
                return true;

            // Flash, Chrome, currently the windows widget has the same name as Internet Explorer
            if (processName.ToLower() == "chrome" && (processInfo.ClassName.ToLower() == "chrome_renderwidgethosthwnd" || processInfo.ClassName.ToLower() == "chrome_widgetwin_1"))
                return true;

            // Safari, Flash .318, Flash 10.1
            if (   processName.ToLower() == "webkit2webprocess" 
                && processInfo.ClassName.ToLower() == "shockwaveflashfullscreen" 
                && processInfo.WindowName.ToLower() == "adobe flash player")
                return true;

            return false;
        }

        /// <summary>
        /// Divides the interop window rect by the DPI factors before comparing it with the monitor.
        /// </summary>
        private bool IsProcessRectFullscreen(IProcessInfo processInfo)
        {
            //first try using WM messages via NativeInterop
            Rect clientRect = NativeInteropHelpers.GetWindowRectEx(processInfo.HWND, this._nativeInterop);

            Rect processRect = new Rect(clientRect.Left / DPIUtils.DPIX, clientRect.Top / DPIUtils.DPIY, clientRect.Width / DPIUtils.DPIX, clientRect.Height / DPIUtils.DPIY);

            return IsProcessRectFullscreen(processRect);
        }

        private bool AreRectsClose(Rect r1, Rect r2)
        {
            return this.AreDoublesClose(r1.Left, r2.Left) && AreDoublesClose(r1.Top, r2.Top) && AreDoublesClose(r1.Right, r2.Right) && AreDoublesClose(r1.Bottom, r2.Bottom);
        }

        /// <summary>
        /// The band is inclusive. Example with variance 10: d1=100 accepts d2 from 90 to 110, so
        /// 108 passes and 111 fails.
        /// </summary>
        private bool AreDoublesClose(double d1, double d2, double variance = 10.0)
        {
            return d1 - variance <= d2 && d2 <= d1 + variance;
        }

        /// <summary>
        /// Hides rather than closes, so _bubble stays set and tracker updates still raise it above
        /// the window.
        /// </summary>
        public void ToolbarClicked(bool bIsDown)
        {
            if (_bubble != null)
            {
                if (_bubble.IsVisible)
                {
                    _bubble.Hide();
                }
            }
        }

        /// <summary>
        /// Uses the monitor containing the rect's center. At a DPI factor of 1.0 or below the rects
        /// must be equal; above it each edge may differ by 10 units, since division can leave
        /// fractions.
        /// </summary>
        private bool IsProcessRectFullscreen(Rect rcWnd)
        {
            System.Windows.Point pt = RectHelpers.CenterOfRect(rcWnd);

            Rect rcMonitor = this._monitorHelper.GetMonitorRectEx(pt);

            if (DPIUtils.DPIX <= 1.0)
            {
                return (rcMonitor == rcWnd);
            }
            else
            {
                return AreRectsClose(rcWnd, rcMonitor);
            }
        }

        /// <summary>
        /// Toolbar and bubble refresh on every update. Detection runs only in the FullScreen state,
        /// or in Auto with the hide-for-video setting on. The base call always runs last.
        /// </summary>
        protected override void tracker_LocationAndZOrderUpdate(Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange, Rect frameRect)
        {
            if (m_toolBar != null)
            {
                m_toolBar.LocationAndZOrderUpdate(frameRect, bIsIconic, bIsMaximized, bLocationChange);
            }
            if (_bubble != null)
                _bubble.BringBubbleAboveWMP(m_hWndAttached);
            if (m_toolbarState == ToolbarState.FullScreen || (m_toolbarState == ToolbarState.Auto && SettingsHelper.HideToolbarsForVideo()))
                {
                    
                        Rect windowTrackerRect = windowRect;
                        windowTrackerRect.Inflate(this._windowAdjustWidth, this._windowAdjustHeight);
                        Rect windowRectInMetro = new Rect(windowTrackerRect.Left / DPIUtils.DPIX, windowTrackerRect.Top / DPIUtils.DPIY, windowTrackerRect.Width / DPIUtils.DPIX, windowTrackerRect.Height / DPIUtils.DPIY);

                        Rect rcClient = NativeInteropHelpers.GetClientRectEx(m_hWndAttached);
                        Rect clientRect = new Rect(rcClient.Left/DPIUtils.DPIX, rcClient.Top/DPIUtils.DPIY, rcClient.Width/DPIUtils.DPIX, rcClient.Height/DPIUtils.DPIY);
                        
                        // Both the offset window rect and the client rect must fill the monitor.
                        if (IsProcessRectFullscreen(windowRectInMetro) && IsProcessRectFullscreen(clientRect))
                        {
                            
                            // The first detection always shows the bubble. For VLC with a toolbar
                            // it shows again while IsOverlayFullScreenMode is still false. Since
                            // that flag is set just below, repeated updates in full screen skip
                            // it, but leaving and re-entering full screen shows it again.
                            if (!m_bShowedNotification || (m_bIsVLC && m_toolBar != null && m_toolBar.IsOverlayFullScreenMode == false))
                            {

                                m_bShowedNotification = true;

                                ShowVideoWarningNotification();

                            }

                            if (m_toolBar != null)
                                m_toolBar.IsOverlayFullScreenMode = true;
                        }
                        else
                        {
                          // Leaving full screen clears the toolbar mode and hides the bubble
                          // without closing it.
                          if (m_toolBar != null)
                              m_toolBar.IsOverlayFullScreenMode = false;
                          if (_bubble != null)
                          {
                            _bubble.Hide();
                          }
                        }
                    }
                    base.tracker_LocationAndZOrderUpdate(windowRect, bIsIconic, bIsMaximized, bLocationChange, frameRect);   
        }
    }
}
