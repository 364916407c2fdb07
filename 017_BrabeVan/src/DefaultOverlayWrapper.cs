using System;
using System.Windows;

namespace BrabeVan {
    using VellaNia;
    using DraveZo;
    using DraveZo.SBSDK;

    /// <summary>
    /// Wraps an overlay attached to a browser window that has no page-level hooks, so it only
    /// tracks z-order, tool and owner, and finds Chrome popups above the page.
    /// </summary>
    public class DefaultOverlayWrapper : IBrowserOverlayWrapper {
        public DefaultOverlayWrapper(IntPtr hwnd, IToolSource toolSource = null, ISBSDKToolChanger toolChanger = null)
        {
            m_hwnd = hwnd;
            ProcessInfo processinfo = new ProcessInfo(hwnd);
            m_processId = processinfo.ProcessId;
            // The process name is compared without extension or case folding, so only a process
            // named exactly "chrome" enables the Chrome popup check in GetMenuWindow.
            m_bIsChrome = processinfo.ProcessName != null && processinfo.ProcessName == "chrome";

            m_overlayWindow = new DefaultOverlayWindow(toolSource, toolChanger);
        }

        /// <summary>
        /// Uses an overlay window supplied by the caller instead of creating one; this wrapper
        /// still closes it in OnDispose.
        /// </summary>
        public DefaultOverlayWrapper(IntPtr hwnd, DefaultOverlayWindow overlayWindow)
        {
            m_hwnd = hwnd;
            m_overlayWindow = overlayWindow;
            ProcessInfo processinfo = new ProcessInfo(hwnd);
            m_processId = processinfo.ProcessId;
            m_bIsChrome = processinfo.ProcessName != null && processinfo.ProcessName == "chrome";
        }

        public DefaultOverlayWindow GetOverlayWindow() {
            return m_overlayWindow;
        }

        public IntPtr GetAttachedHWND() {
            return m_hwnd;
        }

        /// <summary>
        /// Marks the overlay as closing before Close so its close handling can tell a deliberate
        /// close apart. The field is nulled afterwards, so a second call throws.
        /// </summary>
        public void OnDispose() {
            m_overlayWindow.OverlayClosing = true;
            m_overlayWindow.Close();

            m_overlayWindow = null;
        }

        public BrowserOverlayWrapperType GetWrapperType() {
            return BrowserOverlayWrapperType.Default;
        }

        public bool NeedSetZorder() {
            return m_bNeedSetZOrder;
        }

        public void setZorder(bool bSet) {
            m_bNeedSetZOrder = bSet;
        }

        public void setTool(IToolSource toolSource, ISBSDKToolChanger toolChanger) {
            if (m_overlayWindow != null) {
                m_overlayWindow.ToolSource = toolSource;
                m_overlayWindow.ToolChanger = toolChanger;
            }
        }

        public void setOwner(int id) {
            m_owner = id;
        }

        public int getOwner() {
            return m_owner;
        }

        public int GetProcessId() {
            return m_processId;
        }

        public IntPtr GetMenuWindow(IntPtr hWndBrowser) {
            // When the "File > Print" menu is visible in Chrome, there is a window placed on top of the browser window, but no window is created geometrically below the print menu.
            // We need additional logic to check if this "print window" exist and be visible, then tell VelleVio that there are invisble windows above the overlay, thus the overlay
            // win can be moved away
            if (m_bIsChrome) {
                // FindWindow returns the first top-level window of this class, which may belong to
                // another Chrome window; the parent check below keeps only one owned by this
                // browser.
                IntPtr hWndPrintWindow = NativeInteropMethods.FindWindow("Chrome_WidgetWin_1", null);
                if (hWndPrintWindow != IntPtr.Zero
                    && NativeInteropMethods.IsWindowVisible(hWndPrintWindow)) {
                    if (NativeInteropMethods.GetParent(hWndPrintWindow) == hWndBrowser) {
                        // A pen feedback window directly above the popup in z-order is returned
                        // instead, so the overlay is treated as covered by the topmost of the two.
                        IntPtr previous = NativeInteropMethods.GetWindow(hWndPrintWindow, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
                        string prevClassName = NativeInteropHelpers.GetClassNameWrapper(previous);
                        if (prevClassName == "wisptis_feedback_window") {
                            return previous;
                        }
                        return hWndPrintWindow;
                    }
                }
            }
            return IntPtr.Zero;
        }

        private DefaultOverlayWindow m_overlayWindow;
        private IntPtr m_hwnd;
        private bool m_bNeedSetZOrder = false;
        /// <summary>
        /// Owner ids are compared against -1 elsewhere to mean unowned.
        /// </summary>
        private int m_owner = -1; // track which participant own this wrapper. -1 means not own by anybody.
        private int m_processId;
        private bool m_bIsChrome = false;
    }
}
