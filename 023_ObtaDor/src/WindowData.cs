using System;
using System.Windows;
using DraveZo;

namespace ObtaDor
{
    /// <summary>
    /// Caches the attached window's bounds and state, and pushes them to overlay subscribers when
    /// asked.
    /// </summary>
    public class WindowData : IWindowData
    {
        #region Class Members

        private IntPtr m_hWndAttached = IntPtr.Zero;
        private Rect m_attachedWindowRect = new Rect(0, 0, 0, 0);
        private bool m_bAttechedWindowIsIconic;
        private bool m_bAttechedWindowIsMaximized;
        private readonly INativeInterop _nativeInterop;


        public IntPtr WndAttached
        {
            get { return m_hWndAttached; }
            set { m_hWndAttached = value; }
        }

        public bool IsTrackingIE { get; set; }

        public Rect AttachedWindowRect
        {
            get { return m_attachedWindowRect; }
        }

        #endregion

		#region Class Events

        public event LocationAndZOrderUpdateHandler LocationAndZOrderUpdate;

        #endregion

        #region Class Method

        public WindowData(INativeInterop nativeInterop)
        {
            _nativeInterop = nativeInterop;
        }

        /// <summary>
        /// Does nothing while no window is attached, so the previous rect and flags stay as they
        /// were.
        /// </summary>
        public void GetAttachedWindowRectAndState()
        {
            lock (this)
            {
                // ToInt32 throws OverflowException on 64-bit if the handle value does not fit in
                // 32 bits.
                if (m_hWndAttached.ToInt32() != 0)
                {
                    m_attachedWindowRect = NativeInteropHelpers.GetWindowRectEx(m_hWndAttached, _nativeInterop);
                    // A hidden window counts as minimized, so the overlay treats it as not shown.
                    m_bAttechedWindowIsIconic = _nativeInterop.IsIconic(m_hWndAttached) || !_nativeInterop.IsWindowVisible(m_hWndAttached);
                    m_bAttechedWindowIsMaximized = _nativeInterop.IsZoomed(m_hWndAttached);
                }
            }
        }

        public void UpdateOverlayBoundsAndZOrder(bool bLocationChange)
        {
			try
			{
                // Reads the cached fields without the lock, so the values can come from a refresh
                // in progress.
                if (LocationAndZOrderUpdate != null)
                {
                    LocationAndZOrderUpdate(m_attachedWindowRect, m_bAttechedWindowIsIconic, m_bAttechedWindowIsMaximized, bLocationChange);
                }
			}
			catch(Exception ex)
			{
				// Subscriber exceptions are logged and swallowed so the tracker keeps working.
				Logger.LogException("WindowData:UpdateOverlayBoundsAndZOrder", ex);
			}
		}

        #endregion
    }
}
