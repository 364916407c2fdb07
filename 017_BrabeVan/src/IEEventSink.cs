/*
 * Receives IE window DOM events through the COM connection point that IEOverlayWrapper.HookupIE
 * advises. Scroll, load, resize and unload are posted to the wrapper's OnScroll, OnSize and
 * OnUnload on the main thread with BeginInvoke, so COM callbacks never touch the overlay directly.
 * All other events are ignored.
 */
using System;

namespace BrabeVan {
    using DraveZo;
    using mshtml;

    internal class IEEventSink : HTMLWindowEvents2 {
        public IEEventSink(IEOverlayWrapper overlayWindow) {
            m_ieOverlayWindow = overlayWindow;
        }
        /// <summary>
        /// UnHookupIE calls this after Unadvise, so any event that still arrives afterwards is
        /// dropped by the null checks.
        /// </summary>
        public void Unhook() {
            m_ieOverlayWindow = null;
        }

        public void onscroll(IHTMLEventObj pEvtObj) {
            if (m_ieOverlayWindow != null) {
                MainThreadInvoker.BeginInvoke(new Action(m_ieOverlayWindow.OnScroll));
            }
        }

        public void onafterprint(IHTMLEventObj pEvtObj) {
        }

        public void onbeforeprint(IHTMLEventObj pEvtObj) {
        }

        public void onbeforeunload(IHTMLEventObj pEvtObj) {
        }

        public void onblur(IHTMLEventObj pEvtObj) {
        }

        public void onerror(string description, string url, int line) {
        }

        public void onfocus(IHTMLEventObj pEvtObj) {
        }

        public bool onhelp(IHTMLEventObj pEvtObj) {
            return false;
        }

        /// <summary>
        /// Load reuses OnScroll so the overlay picks up the new page's scroll offset and zoom.
        /// </summary>
        public void onload(IHTMLEventObj pEvtObj) {
            if (m_ieOverlayWindow != null) {
                MainThreadInvoker.BeginInvoke(new Action(m_ieOverlayWindow.OnScroll));
            }
        }

        public void onresize(IHTMLEventObj pEvtObj) {
            if (m_ieOverlayWindow != null) {
                MainThreadInvoker.BeginInvoke(new Action(m_ieOverlayWindow.OnSize));
            }
        }

        public void onunload(IHTMLEventObj pEvtObj) {
            if (m_ieOverlayWindow != null) {
                MainThreadInvoker.BeginInvoke(new Action(m_ieOverlayWindow.OnUnload));
            }
        }

        private IEOverlayWrapper m_ieOverlayWindow;
    }
}
