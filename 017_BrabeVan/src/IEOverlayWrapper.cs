using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace BrabeVan {
    using VellaNia;
    using DraveZo;
    using DraveZo.SBSDK;
    using mshtml;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using System.Windows.Threading;
    using System.Windows.Interop;
    using System.Runtime.InteropServices.ComTypes;

    [ComImport, Guid("6d5140c1-7436-11ce-8034-00aa006009fa"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServiceProvider {
        void QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.Interface), Out] out object ppvObject);
        }
    /// <summary>
    /// Wraps an overlay attached to an Internet Explorer server window and hooks its page events
    /// through MSHTML, so ink follows scroll, resize, zoom and unload.
    /// </summary>
    public class IEOverlayWrapper : IBrowserOverlayWrapper {
        #region IE DLL imports
        [DllImport("User32.dll")]
        public static extern int RegisterWindowMessage(string message);

        [DllImportAttribute("User32.dll")]
        public static extern int SendMessageTimeout(IntPtr hWnd, int uMsg,
                                                    int wParam, int lParam,
                                                    int fuFlags, int uTimeout,
                                                    out UIntPtr lpdwResult);

        [DllImport("oleacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int ObjectFromLresult(int lResult, ref Guid riid, int wParam, out IHTMLDocument2 ppvObject);

        #endregion

        const int SMTO_ABORTIFHUNG = 0x0002;

        public IEOverlayWrapper(IntPtr hwndInterneExplorer_Server, IToolSource toolSource = null, ISBSDKToolChanger toolChanger = null) {
            DefaultOverlayWindow overlayWindow = new DefaultOverlayWindow(toolSource, toolChanger);
            Init(hwndInterneExplorer_Server, overlayWindow);
        }

        public IEOverlayWrapper(IntPtr hwndInterneExplorer_Server, DefaultOverlayWindow overlayWindow) {
            Init(hwndInterneExplorer_Server, overlayWindow);
        }

        private void Init(IntPtr hwndInterneExplorer_Server, DefaultOverlayWindow overlayWindow) { 
            m_overlayWindow = overlayWindow;
            m_ieHwnd = hwndInterneExplorer_Server;

            ProcessInfo processinfo = new ProcessInfo(hwndInterneExplorer_Server);
            m_processId = processinfo.ProcessId;

            // Aligns the overlay once right away, but only if hooking succeeded or a retry was
            // queued.
            if (HookupIE()) {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(OnScroll));
            }
        }

        public DefaultOverlayWindow GetOverlayWindow() {
            return m_overlayWindow;
        }

        public IntPtr GetAttachedHWND() {
            return m_ieHwnd;
        }

        /// <summary>
        /// Unhooks before closing so that events arriving late cannot reach an overlay window that
        /// is already closed.
        /// </summary>
        public void OnDispose() {
            UnHookupIE();

            m_overlayWindow.OverlayClosing = true;
            m_overlayWindow.Close();

            m_overlayWindow = null;
        }

        public BrowserOverlayWrapperType GetWrapperType() {
            return BrowserOverlayWrapperType.IE;
        }

        private delegate bool HookupIEDelegate();

        /// <summary>
        /// Try connecting the IE Documnet Window
        /// </summary>
        /// <returns>true if the operation is succcessful</returns>
        private bool HookupIE() {
            try {
                // Every attempt counts, retries included, so at most 101 attempts run in total.
                // After that the method returns false and stops rescheduling.
                ++m_hookupCount;
                if (m_hookupCount > 101) {
                    return false;
                }
                // A re-hook drops the previous sink and COM references first so that no advise
                // cookie is leaked.
                if (m_ieWindow != null && m_ieSink != null) {
                    UnHookupIE();
                }

                Guid IID_IHTMLDocument2   = typeof(IHTMLDocument2).GUID; 
                Guid IID_IHTMLWindow2     = typeof(IHTMLWindow2).GUID;
                
                try {
                    int nMsg = RegisterWindowMessage("WM_HTML_GETOBJECT");
                    UIntPtr res;
                    // Waits at most 10000 ms and gives up early if the window is hung. res stays 0
                    // when the document is not ready.
                    SendMessageTimeout(m_ieHwnd, nMsg, 0, 0, SMTO_ABORTIFHUNG, 10000, out res);

                    // == 0 if not successful; the window is not ready yet
                    if (res.ToUInt32() != 0) {
                        // The lresult is cast to int, so it is truncated to 32 bits.
                        ObjectFromLresult((int) res.ToUInt32(), ref IID_IHTMLDocument2, 0, out m_ieDocument);

                        if (m_ieDocument != null) {
                           IServiceProvider serviceProvider = m_ieDocument as IServiceProvider;
                           if (serviceProvider == null) return RetryHookupIE();

                           object window;
                           // Asking the document for the window service returns the IHTMLWindow2
                           // that hosts it.
                           serviceProvider.QueryService(ref IID_IHTMLWindow2, ref IID_IHTMLWindow2, out window);
                           m_ieWindow = window as IHTMLWindow2;

                           if (m_ieWindow == null) return RetryHookupIE();

                           // The version string is kept for IsIE10.
                           m_IEversion = m_ieWindow.clientInformation.appVersion;
                        } else return RetryHookupIE();

                        IConnectionPointContainer cpc = (IConnectionPointContainer)m_ieWindow;
                        IConnectionPoint cp;

                        Guid IID_HTMLWindowEvents2 = typeof(HTMLWindowEvents2).GUID;
                        if (cpc == null) return RetryHookupIE();

                        cpc.FindConnectionPoint(ref IID_HTMLWindowEvents2, out cp);
                        m_ieSink = new IEEventSink(this);
                        // The cookie is kept so UnHookupIE can unadvise this exact sink.
                        cp.Advise(m_ieSink, out m_ieCookie);
                    } else {
                        return false;
                    }
                } catch {
                    return false;
                }

                return true;
            } catch ( Exception exp ) {
                Logger.LogException("IEOverlayWrapper:HookupIE",exp);
                throw exp;
            }
        }

        /// <summary>
        /// Schedule another attempt to connect the IE Document Window
        /// </summary>
        private bool RetryHookupIE() {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new HookupIEDelegate(HookupIE));
            return true;
        }

        public bool IsIE10() {
            // Throws if m_IEversion is null. It starts as an empty string, which gives false until
            // a hook sets it.
            bool b = m_IEversion.Contains("MSIE 10");
            return b;
        }

        /// <summary>
        /// UnHook the IE windows triggers window event when IE windows has attached to the acetate layer window successfully.
        /// </summary>
        private void UnHookupIE() {
            // Unadvise errors are swallowed because the page may already be gone. The cookie is
            // reset either way.
            if (m_ieWindow != null && m_ieSink != null) {
                try {
                    IConnectionPointContainer cpc = (IConnectionPointContainer)m_ieWindow;
                    IConnectionPoint cp;

                    Guid IID_HTMLWindowEvents2 = typeof(HTMLWindowEvents2).GUID;
                    cpc.FindConnectionPoint(ref IID_HTMLWindowEvents2, out cp);
                    cp.Unadvise(m_ieCookie);
                } catch { }
                m_ieCookie = 0;
            }
            if (m_ieSink != null) {
                m_ieSink.Unhook();
                m_ieSink = null;
            }
            if (m_ieWindow != null) {
                // FinalReleaseComObject drops every reference this runtime wrapper holds, so any
                // other managed holder of the same RCW becomes unusable.
                Marshal.FinalReleaseComObject(m_ieWindow);
                m_ieWindow = null;
            }
            if (m_ieDocument != null) {
                Marshal.FinalReleaseComObject(m_ieDocument);
                m_ieDocument = null;
            }
        }

        /// <summary>
        /// Get the postion of the first visiable (modern brower will only have one visiable) scroll bar's position, length and width
        /// </summary>
        /// <param name="left">Position on the x-axis of the left top of the scroll bar</param>
        /// <param name="top">Position on the y-axis of the left top of the scroll bar</param>
        /// <param name="width">Width of the left top of the scroll bar</param>
        /// <param name="height">Hiegh of the left top of the scroll bar</param>
        /// <param name="zoom">Zoom factor</param>
        /// <returns>true for IE and false for non-IE</returns>
        private bool GetIEScrollbarInfo(ref long left, ref long top, ref long width, ref long height, ref float zoom) {
            if (m_ieDocument == null || m_ieWindow == null) {
                return false;
            }

            IHTMLDocument3 doc = null;
            IHTMLElement2 docElement = null;
            try {
                 doc = m_ieDocument as IHTMLDocument3;
                // check the scrollbar
                 docElement = doc.documentElement as IHTMLElement2;
                 
                 top = docElement.scrollTop;
                 left = docElement.scrollLeft;
                // In quirks mode the document element reports 0 and the body carries the scroll.
                // So when both offsets are 0, the body's values are used, sizes included.
                if (top == 0 && left == 0) {
                    var body = m_ieDocument.body;
                    var bodyElement = body as IHTMLElement2;
                    top = bodyElement.scrollTop;
                    left = bodyElement.scrollLeft;
                    height = bodyElement.scrollHeight;
                    width = bodyElement.scrollWidth;
                } else {
                    height = docElement.scrollHeight;
                    width = docElement.scrollWidth;
                }
                }catch(Exception) {
                return false;
                }
             if(doc == null || docElement == null) {
                 return false;
             }

             zoom = m_zoom;
            // check for zoom info
            IHTMLElement element = null;
            IHTMLElement3 htmlelement = null;
            IHTMLWindow2 window = null;
            IHTMLDocument3 document = null;

            try {
                // locate the document element
                element = null;
                htmlelement = null;
                window = null;
                document = null;
                // In a frameset, zoom is measured in the last frame.
                if (m_ieWindow.frames.length > 0) {
                    IHTMLFramesCollection2 docFrames = m_ieWindow.frames;
                    window = docFrames.item(m_ieWindow.frames.length - 1);
                    document = window.document as IHTMLDocument3;
                    element = document.documentElement;
                    htmlelement = document.documentElement as IHTMLElement3;
                } else {
                    window = m_ieWindow;
                    document = doc;
                    if (m_ieDocument.body != null) {
                        element = m_ieDocument.body;
                    } else {
                        element = docElement as IHTMLElement;
                    }
                    htmlelement = doc.documentElement as IHTMLElement3;
                }

                // check for editable panel
                if (htmlelement != null) {
                    // Returns before inserting into an editable document, so the page content is
                    // left unchanged.
                    if (htmlelement.isContentEditable) {
                        // cannot zoom in  editable panel
                        return true;
                    }
                }

                // insert element to get zoom
                if (document.getElementById("VelleVio_zoom_42A26EBF-1637-4CC0-952D-BE37F629742C") == null) {
                    string strZoomElement = "<input type='hidden' id='VelleVio_zoom_42A26EBF-1637-4CC0-952D-BE37F629742C' value='' />";

                    if (element == null) {
                        return true;
                    }
                    element.insertAdjacentHTML("beforeEnd", strZoomElement);

                    window.execScript(
                       "function getZoomForVelleVio()" +
                       "{" +
                       "       document.getElementById('VelleVio_zoom_42A26EBF-1637-4CC0-952D-BE37F629742C').value = screen.deviceXDPI / screen.logicalXDPI;" +
                       "}", "javascript");
                }
                window.execScript("getZoomForVelleVio()", "javascript");

                dynamic x = document.getElementById("VelleVio_zoom_42A26EBF-1637-4CC0-952D-BE37F629742C").getAttribute("value", 0);
                zoom = (float)Convert.ToDouble(x);

                // m_zoom is updated only when a value was actually read, which lets OnSize detect
                // a change by comparing against it.
                m_zoom = zoom;
            } catch (InvalidCastException) {
            } catch (Exception) {
            }

            return true;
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
        /// <summary>
        /// Moves the overlay to the server window's client rect, converted to 96-DPI units. For
        /// example, 1920 px at DPIX 1.25 becomes 1536 units.
        /// </summary>
        public void OnSize() {
            try {
                if (m_overlayWindow == null) {
                    return;
                }

                if (NativeInteropMethods.IsWindowVisible(m_ieHwnd)) {
                    // Get client rect for INTERNET_EXPLORER_SERVER and map to IE tab coordinates
                    Rect clientRect = NativeInteropHelpers.GetClientRectEx(m_ieHwnd);

                    // Need to translate from device pixels to device-independent units (WPF) here, so divide
                    // by the DPI per-monitor info to get WPF device units (where 1 = 96 DPI)
                    double left = clientRect.Left / DPIUtils.DPIX;
                    double top = clientRect.Top / DPIUtils.DPIY;
                    double width = clientRect.Width / DPIUtils.DPIX;
                    double height = clientRect.Height / DPIUtils.DPIY;


                    // Position window into place, providing coordinates in individual 96DPI display unit space
                    m_overlayWindow.SetWindowPosition((int)left, (int)top, (int)width, (int)height);

                    // Request a relayout to refresh window rect immediately so first ink stroke stays with window
                    m_overlayWindow.UpdateLayout();
                }
                long left0 = 0;
                long top0 = 0;
                long width0 = 0;
                long height0 = 0;
                // normal_zoom keeps m_zoom from before the call, because GetIEScrollbarInfo may
                // update m_zoom. The zoom handler is notified only when the value differs.
                float normal_zoom = m_zoom;
                float test_zoom = 1.0f;
                if (GetIEScrollbarInfo(ref left0, ref top0, ref width0, ref height0, ref test_zoom)) {
                    if (normal_zoom != m_zoom) {
                        m_overlayWindow.OnBrowserZoomChanged(left0, top0, width0, height0, test_zoom);
                    }
                }

            } catch (Exception exp) {
                Logger.LogException("IEOverlayWrapper:OnSize", exp);
                throw exp;
            }
        }

        public void OnScroll() {
            try {
                if (m_overlayWindow == null) {
                    return;
                }

                long x = 0;
                long y = 0;
                long width = 0;
                long height = 0;
                float zoom = 1.0f;

                if (GetIEScrollbarInfo(ref x, ref y, ref width, ref height, ref zoom)) {
                    //Need to translate from device pixels to device-independent units (WPF) here, so divide
                    // by the DPI per-monitor info to get WPF device units (where 1 = 96 DPI)
                    float deviceIndepX = (float)(x / DPIUtils.DPIX);
                    float deviceIndepY = (float)(y / DPIUtils.DPIY);
                    m_overlayWindow.OnScroll(deviceIndepX, deviceIndepY, zoom);
                }

            } catch (Exception exp) {
                Logger.LogException("IEOverlayWrapper:OnScroll", exp);
                throw exp;
            }
        }

        public void OnUnload() {
            try {
                if (m_overlayWindow != null) {
                    m_overlayWindow.ClearAll();
                }

            } catch (Exception exp) {
                Logger.LogException("IEOverlayWrapper:OnUnload",exp);
                throw exp;
            }
        }

        /// track which particpant own this small window.
        /// we use this because the DOM window is not unloaded when every page is navigate away. We need someway
        /// to track the life of the window on browswer.  Because the iehost is hosted in special process with the 
        /// participant, it is hard for the vellevio to have a wire to check if the participant is still, for it 
        /// is about to be add to overlay.  So the participant tag its name to it on load. The participant will 
        /// check the tag when it receive onhide for again off the wrapper. If it is not own by itself. It means
        /// the session that orginally hide the warapper is already closed. So we need to on dispose it.
        public void setOwner(int id) {
            m_owner = id;
        }

        public int getOwner() {
            return m_owner;
        }

        public int GetProcessId() {
            return m_processId;
        }

        internal void SetAssociatedGoogleToolbarWindow(IntPtr hWndGoogleToolbarWindow) {
            m_hWndGoogleToolbarWindow = hWndGoogleToolbarWindow;
        }

        internal IntPtr GetAssociatedGoogleToolbarWindow() {
            // The toolbar window counts only while it is visible. Any change in the reported
            // handle, including to zero, queues a ClearAll so ink is not left over a popup that
            // appeared or closed.
            IntPtr hWndGoogleToolbarWindow = m_hWndGoogleToolbarWindow != IntPtr.Zero && NativeInteropMethods.IsWindowVisible(m_hWndGoogleToolbarWindow) ? m_hWndGoogleToolbarWindow : IntPtr.Zero;

            if (hWndGoogleToolbarWindow != m_hWndLastReported) {
                if (m_overlayWindow != null) {
                    m_overlayWindow.Dispatcher.BeginInvoke(new Action(m_overlayWindow.ClearAll));
                }
                m_hWndLastReported = hWndGoogleToolbarWindow;
            }

            return m_hWndLastReported;
        }

        internal IntPtr GetAssociatedListViewPopup(IntPtr hWndIETop) {
            // Get the IE listview 
            IntPtr hWndListView = NativeInteropMethods.FindWindow("DUIListViewHost", null);
            // FindWindow may return a list view in another IE window, so it is accepted only when
            // its parent is this IE top window.
            if (hWndListView != IntPtr.Zero && NativeInteropMethods.IsWindowVisible(hWndListView)) {
                if (NativeInteropMethods.GetParent(hWndListView) == hWndIETop) {
                    IntPtr previous = NativeInteropMethods.GetWindow(hWndListView, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
                    string prevClassName = NativeInteropHelpers.GetClassNameWrapper(previous);
                    if (prevClassName == "wisptis_feedback_window") {
                        return previous;
                    }
                    return hWndListView;
                }
            }

            return IntPtr.Zero;
        }

        internal IntPtr GetVisibleBingBarPopup(IntPtr hWndIETop) {
            int iProcId = this.GetBingToolbarProcess(hWndIETop);
            if (iProcId > 0) {
                IntPtr hWndBingBar = NativeInteropMethods.FindWindow("WingWindow", null);
                if (hWndBingBar != IntPtr.Zero) {
                    uint dwProcessId = 0;
                    NativeInteropMethods.GetWindowThreadProcessId(hWndBingBar, out dwProcessId);
                    // Only a popup in the same process as this IE window's Bing toolbar is
                    // reported.
                    if ((int)dwProcessId == iProcId) {
                        return hWndBingBar;
                    }
                }
            }
            return IntPtr.Zero;
        }

        private int GetBingToolbarProcess(IntPtr hWndIETop) {
            // -1 means not yet searched, and 0 means searched with nothing found. An empty child
            // list leaves -1, so the search runs again on the next call. If several matches exist,
            // the last one wins.
            if (m_iBingProcess == -1) {
                // Parse the IE windows until a BingToolBand window is found to get the Bing tooltbar process Id
                List<int> ls = NativeInteropMethods.GetChildWindows(hWndIETop);
                if (ls.Count > 0) {
                    foreach (int childHandle in ls) {
                        IntPtr hWnd = new IntPtr(childHandle);

                        // Get class name of window
                        string strClassName = NativeInteropHelpers.GetClassNameWrapper(hWnd);
                        if (strClassName == "BingToolBand") {
                            uint dwProcessId = 0;
                            NativeInteropMethods.GetWindowThreadProcessId(hWnd, out dwProcessId);
                            m_iBingProcess = (int)dwProcessId;
                        }
                    }
                    if (m_iBingProcess == -1) {
                        m_iBingProcess = 0;
                    }
                }
            }

            return m_iBingProcess;
        }

        internal IntPtr GetVisibleGoogleBarPopup(IntPtr hWndIETop) {
            int iProcId = this.GetGoogleToolbarProcess(hWndIETop);
            if (iProcId > 0) {
                IntPtr hWndGoogleBar = NativeInteropMethods.FindWindow("SysShadow", null);
                if (hWndGoogleBar != IntPtr.Zero) {
                    uint dwProcessId = 0;
                    NativeInteropMethods.GetWindowThreadProcessId(hWndGoogleBar, out dwProcessId);
                    if ((int)dwProcessId == iProcId) {
                        IntPtr previous = NativeInteropMethods.GetWindow(hWndGoogleBar, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
                        string prevClassName = NativeInteropHelpers.GetClassNameWrapper(previous);
                        // A window of this class directly above the shadow is returned instead,
                        // because it is the visible popup.
                        if (prevClassName == "ATL:0F85A738") {
                            return previous;
                        }
                        return hWndGoogleBar;
                    }
                }
            }
            return IntPtr.Zero;
        }

        private int GetGoogleToolbarProcess(IntPtr hWndIETop) {
            // The process id is cached with the same rules as GetBingToolbarProcess: -1 means
            // unsearched, 0 means none found, and the last match wins.
            if (m_iGoogleToolbarProcess == -1) {
                // Parse the IE windows until a 'Search Box' window is found to get the toolbar process Id
                List<int> ls = NativeInteropMethods.GetChildWindows(hWndIETop);
                if (ls.Count > 0) {
                    foreach (int childHandle in ls) {
                        IntPtr hWnd = new IntPtr(childHandle);

                        // Get class name of window
                        string strClassName = NativeInteropHelpers.GetClassNameWrapper(hWnd);
                        if (strClassName == "Search Box") {
                            uint dwProcessId = 0;
                            NativeInteropMethods.GetWindowThreadProcessId(hWnd, out dwProcessId);
                            m_iGoogleToolbarProcess = (int)dwProcessId;
                        }
                    }
                    if (m_iGoogleToolbarProcess == -1) {
                        m_iGoogleToolbarProcess = 0;
                    }
                }
            }

            return m_iGoogleToolbarProcess;
        }

        private DefaultOverlayWindow m_overlayWindow;
        private IntPtr m_ieHwnd;
        private bool m_bNeedSetZOrder = false;
        
        private int m_hookupCount;
        private string m_IEversion = "";

        // IE COM interfaces
        private IHTMLWindow2 m_ieWindow = null;
        private IHTMLDocument2 m_ieDocument = null;
        private int m_ieCookie = 0;
        private IEEventSink m_ieSink = null;
        private float m_zoom = 1.0f;

        private int m_processId;


        // track which participant own this wrapper. -1 means not own by anybody. 
        // Right now only used for ie wrapper
        private int m_owner = -1; 

        private IntPtr m_hWndGoogleToolbarWindow = IntPtr.Zero;
        private IntPtr m_hWndLastReported = IntPtr.Zero;
        private int m_iBingProcess = -1;
        private int m_iGoogleToolbarProcess = -1;
    }
}
