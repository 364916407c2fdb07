using System;

namespace BrabeVan {
    using DraveZo;
    using LorlaLia;
    using ObtaDor;
    using VelleVioOverlayBase;

    /// <summary>
    /// The overlay for web browser windows (Internet Explorer, Chrome, Firefox). It is the default
    /// overlay, with its acetate held by a browser wrapper: over Internet Explorer the acetate
    /// covers the page and its ink follows scrolling, zoom and page loads; other browsers get the
    /// plain wrapper.
    /// </summary>
    public class BrowserOverlay : SMARTDefaultOverlay {
        private IBrowserOverlayWrapper m_wrapper;

        public BrowserOverlay() : base() {
        }

        public BrowserOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
            : base(helper, processInfo, windowTracker) {
        }

        public override VelleVioOverlayBase.IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker) {
            if (processInfo != null && windowTracker != null && IsBrowserWindow(processInfo)) {
                return new BrowserOverlay(helper, processInfo, windowTracker);
            }
            return null;
        }

        /// <summary>
        /// A browser's main window: its frame class, and a title. Chrome's and Firefox's menus,
        /// popups and full screen video windows share the class but have no title, so they are
        /// left to the other overlays.
        /// </summary>
        private static bool IsBrowserWindow(IProcessInfo processInfo) {
            if (string.IsNullOrEmpty(processInfo.WindowName)) {
                return false;
            }
            return processInfo.ClassName == NativeInteropHelpers.IEClassName
                || (processInfo.ProcessName == "chrome" && processInfo.ClassName == "Chrome_WidgetWin_1")
                || (processInfo.ProcessName == "firefox" && processInfo.ClassName == "MozillaWindowClass");
        }

        protected override void CreateAcetate() {
            base.CreateAcetate();

            if (m_overlay != null && m_wrapper == null) {
                IntPtr hWndServer = FindIEServerWindow();
                if (hWndServer != IntPtr.Zero) {
                    m_wrapper = new IEOverlayWrapper(hWndServer, m_overlay);
                } else {
                    m_wrapper = new DefaultOverlayWrapper(m_hWndAttached, m_overlay);
                }
            }
        }

        /// <summary>
        /// The page window of the tab shown in an Internet Explorer frame, or zero.
        /// </summary>
        private IntPtr FindIEServerWindow() {
            foreach (int hWnd in NativeInteropMethods.GetChildWindows(m_hWndAttached)) {
                if (NativeInteropHelpers.GetClassNameWrapper(new IntPtr(hWnd)) == "Internet Explorer_Server") {
                    return new IntPtr(hWnd);
                }
            }
            return IntPtr.Zero;
        }

        protected override void tracker_LocationAndZOrderUpdate(System.Windows.Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange, System.Windows.Rect frameRect) {
            base.tracker_LocationAndZOrderUpdate(windowRect, bIsIconic, bIsMaximized, bLocationChange, frameRect);

            // The acetate covers the page only, not the browser's own bars.
            IEOverlayWrapper ieWrapper = m_wrapper as IEOverlayWrapper;
            if (ieWrapper != null && bLocationChange && !bIsIconic) {
                ieWrapper.OnSize();
            }
        }

        /// <summary>
        /// A browser popup over the page (a menu, a list or a toolbar's popup) is given to the
        /// toolbar as its z-order window for this update, as Firefox menus are.
        /// </summary>
        protected override void setToolbarForegroundWindow() {
            base.setToolbarForegroundWindow();

            IntPtr hWndPopup = IntPtr.Zero;
            IEOverlayWrapper ieWrapper = m_wrapper as IEOverlayWrapper;
            if (ieWrapper != null) {
                hWndPopup = ieWrapper.GetAssociatedListViewPopup(m_hWndAttached);
                if (hWndPopup == IntPtr.Zero) {
                    hWndPopup = ieWrapper.GetVisibleBingBarPopup(m_hWndAttached);
                }
                if (hWndPopup == IntPtr.Zero) {
                    hWndPopup = ieWrapper.GetVisibleGoogleBarPopup(m_hWndAttached);
                }
            } else if (m_wrapper is DefaultOverlayWrapper) {
                hWndPopup = ((DefaultOverlayWrapper)m_wrapper).GetMenuWindow(m_hWndAttached);
            }

            if (hWndPopup != IntPtr.Zero) {
                m_toolBar.OverrideZOrderHWND = hWndPopup;
            }
        }

        /// <summary>
        /// The wrapper unhooks the page and closes the acetate itself, so the base close finds
        /// no acetate left to close.
        /// </summary>
        public override void Close() {
            if (m_wrapper != null) {
                m_wrapper.OnDispose();
                m_wrapper = null;
                m_overlay = null;
            }
            base.Close();
        }
    }
}
