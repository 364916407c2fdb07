using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using DraveZo;

namespace ObtaDor
{
    /// <summary>
    /// A global low-level hook for the left mouse button. Presses and releases are forwarded to
    /// static events on the WPF dispatcher.
    /// </summary>
    public class MouseHook
    {
        #region Delegates

        public delegate void GlobalMouseDownHandler(System.Windows.Point mousePoint);
        public delegate void GlobalMouseUpHandler(System.Windows.Point mousePoint);
        private static GlobalMouseDownHandler _globalMouseDown;
        private static GlobalMouseUpHandler _globalMouseUp;
        

        #endregion

        #region Class Members

        private delegate int HookProc(int nCode, int wParam, IntPtr lParam);
        private const int WH_MOUSE_LL = 14;
        private const int WH_KEYBOARD_LL = 13;
        private const int WH_MOUSE = 7;
        private const int WH_KEYBOARD = 2;
        public const int WM_MOUSEMOVE = 0x200;
        public const int WM_LBUTTONDOWN = 0x201;
        private const int WM_RBUTTONDOWN = 0x204;
        private const int WM_MBUTTONDOWN = 0x207;
        public const int WM_LBUTTONUP = 0x202;
        private const int WM_RBUTTONUP = 0x205;
        private const int WM_MBUTTONUP = 0x208;
        private const int WM_LBUTTONDBLCLK = 0x203;
        private const int WM_RBUTTONDBLCLK = 0x206;
        private const int WM_MBUTTONDBLCLK = 0x209;
        private const int WM_MOUSEWHEEL = 0x20A;
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        private const int WM_SYSKEYDOWN = 0x104;
        private const int WM_SYSKEYUP = 0x105;
        private const byte VK_SHIFT = 0x10;
        private const byte VK_CAPITAL = 0x14;
        private const byte VK_NUMLOCK = 0x90;


        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto,
           CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto,
           CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern int UnhookWindowsHookEx(int idHook);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        #endregion

        #region MouseHandlingEvents

        /// <summary>
        /// The events are static but the hook handle is per instance, so every installed instance
        /// raises the same subscribers. Two instances double-fire each event.
        /// </summary>
        public static event GlobalMouseDownHandler GlobalMouseDown
        {
            add { _globalMouseDown += value; }
            remove { _globalMouseDown -= value; }
        }


        public static event GlobalMouseUpHandler GlobalMouseUp
        {
            add { _globalMouseUp += value; }
            remove { _globalMouseUp -= value; }
        }

        #endregion

        #region Class Methods

        public MouseHook()
        {
        }

        /// <summary>
        /// Keeps the delegate reachable while the hook is installed. If it were collected, native
        /// code would call into a freed thunk.
        /// </summary>
        private HookProc s_MouseDelegate;

        private int m_MouseHookHandle = 0;

        public struct MouseLLHookStruct
        {
            public Point Point;
            public int MouseData;
            public int Flags;
            public int Time;
            public int ExtraInfo;
        }


        /// <summary>
        /// Point structure
        /// </summary>
        public struct Point
        {
            /// <summary>
            /// x-coordinate
            /// </summary>
            public int X;
            /// <summary>
            /// y-coordinate
            /// </summary>
            public int Y;
        }

        /// <summary>
        /// Runs on the installing thread's message loop. It must return quickly, so the work is
        /// queued with BeginInvoke instead of run inline.
        /// </summary>
        private int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // if ok
            if ((nCode >= 0))
            {
                // For WH_MOUSE_LL, lParam points to MSLLHOOKSTRUCT, whose first field is the
                // screen point in physical pixels.
                MouseLLHookStruct m = (MouseLLHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseLLHookStruct));
                System.Windows.Point mouseWindowsPt = new System.Windows.Point();
                mouseWindowsPt.X = m.Point.X;
                mouseWindowsPt.Y = m.Point.Y;

                switch (wParam)
                {
                    case WM_LBUTTONDOWN:
                        {
                            // Nothing is dispatched when no WPF application exists, for example
                            // during shutdown.
                            if (System.Windows.Application.Current != null)
                                MainThreadInvoker.BeginInvoke(new Action<System.Windows.Point>(this.SendMouseDownEvent), mouseWindowsPt);
                        }
                        break;
                    case WM_LBUTTONUP:
                        {
                            if (System.Windows.Application.Current != null)
                                MainThreadInvoker.BeginInvoke(new Action<System.Windows.Point>(this.SendMouseUpEvent), mouseWindowsPt);
                        }
                        break;
                }
            }

            // Always chained, so the click still reaches the target application; the hook only
            // observes it.
            return CallNextHookEx(m_MouseHookHandle, nCode, wParam, lParam);
        }

        private void SendMouseDownEvent(System.Windows.Point pt)
        {
            try
            {
                if (_globalMouseDown != null)
                {
                    _globalMouseDown(pt);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("MouseHook:SendMouseDownEvent", ex);
                // The rethrow happens on the dispatcher, so it surfaces as a dispatcher unhandled
                // exception, not in the hook.
                throw ex;
            }
        }

        private void SendMouseUpEvent(System.Windows.Point pt)
        {
            try
            {
                if (_globalMouseUp != null)
                {
                    _globalMouseUp(pt);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("MouseHook:SendMouseUpEvent", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Idempotent: it installs only while the handle is 0. It returns the hook handle, which is
        /// 0 on failure.
        /// </summary>
        public int SubscribedToGlobalMouseEvents()
        {
            // install Mouse hook only if it is not installed and must be
            if (m_MouseHookHandle == 0)
            {
                // Create an instance of HookProc.
                s_MouseDelegate = new HookProc(MouseHookProc);
                //install hook
                using (Process curProcess = Process.GetCurrentProcess())
                    using (ProcessModule curModule = curProcess.MainModule)
                    {
                        // Thread id 0 with WH_MOUSE_LL hooks every desktop thread. This needs a
                        // message loop on this thread.
                        m_MouseHookHandle = SetWindowsHookEx(WH_MOUSE_LL,
                                    s_MouseDelegate, curModule.BaseAddress, 0);

                        //If SetWindowsHookEx fails.
                        if (m_MouseHookHandle == 0)
                        {
                            //Returns the error code returned by the last unmanaged function called using platform invoke that has the DllImportAttribute.SetLastError flag set. 
                            int errorCode = Marshal.GetLastWin32Error();

                        }
                    }
            }
            return m_MouseHookHandle;
        }

        public int UnsubscribeFromGlobalMouseEvents()
        {
            int retval = 0;
            //if was installed
            if (m_MouseHookHandle != 0)
            {
                //uninstall hook
                int result = UnhookWindowsHookEx(m_MouseHookHandle);
                //reset invalid handle
                m_MouseHookHandle = 0;
                // Cleared only after unhooking, so the callback cannot fire through a released
                // delegate.
                s_MouseDelegate = null;

                //if failed
                if (result == 0)
                {
                    //Returns the error code returned by the last unmanaged function called using platform invoke that has the DllImportAttribute.SetLastError flag set. 
                    retval = Marshal.GetLastWin32Error();
                }
            }
            // Returns 0 on success or when no hook was installed, otherwise the Win32 error code.
            return retval;
        }

        #endregion
    }
}
