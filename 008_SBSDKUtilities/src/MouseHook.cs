using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows;

namespace SBSDKUtilities
{
    /// <summary>
    /// Installs a system-wide low-level mouse hook and raises static events for left button down,
    /// left button up and, for tagged input, moves. Handlers run on the thread that installed the
    /// hook, and must return quickly.
    /// </summary>
    public class MouseHook
    {
        #region constant variables

        const int WH_MOUSE_LL = 14;
        const int WH_KEYBOARD_LL = 13;
        const int WH_MOUSE = 7;
        const int WH_KEYBOARD = 2;
        public const int WM_MOUSEMOVE = 0x00000200;
        public const int WM_LBUTTONDOWN = 0x00000201;
        const int WM_RBUTTONDOWN = 0x00000204;
        const int WM_MBUTTONDOWN = 0x00000207;
        public const int WM_LBUTTONUP = 0x00000202;
        const int WM_RBUTTONUP = 0x00000205;
        const int WM_MBUTTONUP = 0x00000208;
        const int WM_LBUTTONDBLCLK = 0x00000203;
        const int WM_RBUTTONDBLCLK = 0x00000206;
        const int WM_MBUTTONDBLCLK = 0x00000209;
        const int WM_MOUSEWHEEL = 0x0000020A;

        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;

        const byte VK_SHIFT = 0x10;
        const byte VK_CAPITAL = 0x14;
        const byte VK_NUMLOCK = 0x90;
        #endregion
        #region delegates and events

        public delegate void GlobalMouseDownHandler(System.Windows.Point mousePoint);

        public delegate void GlobalMouseUpHandler(System.Windows.Point mousePoint);

        /// <summary>
        /// The backing events are static while the hook handle is per instance, so every installed
        /// MouseHook raises the same subscribers.
        /// </summary>
        private static event GlobalMouseDownHandler s_GlobalMouseDown = null;

        private static event GlobalMouseUpHandler s_GlobalMouseUp = null;

        public static event GlobalMouseDownHandler GlobalMouseDown
        {
            add
            {
                s_GlobalMouseDown += value;
            }
            remove
            {
                s_GlobalMouseDown -= value;
            }
        }

        public static event GlobalMouseUpHandler GlobalMouseUp
        {
            add
            {
                s_GlobalMouseUp += value;
            }
            remove
            {
                s_GlobalMouseUp -= value;
            }
        }

        public delegate void GlobalBridgitMouseEventHandler(System.Windows.Point mousePoint, int eventType);

        private static event GlobalBridgitMouseEventHandler s_GlobalBridgitMouseEvent = null;

        public static event GlobalBridgitMouseEventHandler GlobalBridgitMouseEvent
        {
            add
            {
                s_GlobalBridgitMouseEvent += value;
            }
            remove
            {
                s_GlobalBridgitMouseEvent -= value;
            }
        }

        /// <summary>
        /// Matches the native hook callback signature; wParam carries the mouse message id and
        /// lParam points to the low-level hook struct.
        /// </summary>
        private delegate int HookProc(int nCode, Int32 wParam, IntPtr lParam);
        #endregion

        #region structs
        /// <summary>
        /// size 24
        /// </summary>
        public struct MouseLLHookStruct
        {
            public Point Point;
            public int MouseData;
            public int Flags;
            public int Time;
            public int ExtraInfo;
        };

        public struct Point
        {
            public int X;
            public int Y;
        }

        #endregion
        #region import dlls

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern int CallNextHookEx(int idHook, int nCode, Int32 wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);
        
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int UnhookWindowsHookEx(int idHook);
        
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        #endregion

        /// <summary>
        /// This is callback function. windows will call it in its logic, so don't delete it.
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private int MouseHookProc(int nCode, Int32 wParam, IntPtr lParam)
        {
            // A negative nCode means the hook must not process the message and only pass it on.
            if (nCode >= 0)
            {
                MouseLLHookStruct mouseHookStruct = (MouseLLHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseLLHookStruct));
                System.Windows.Point mousePoint = new System.Windows.Point();
                mousePoint.X = mouseHookStruct.Point.X;
                mousePoint.Y = mouseHookStruct.Point.Y;

                switch (wParam)
                {
                    case WM_LBUTTONDOWN:
                        {
                            if (s_GlobalMouseDown != null)
                                s_GlobalMouseDown(mousePoint);
                            // Only input whose extra info equals this marker value is reported
                            // through the Bridgit event; all other clicks still reach the plain
                            // down and up events.
                            if (mouseHookStruct.ExtraInfo == 123445 && s_GlobalBridgitMouseEvent != null)
                            {
                                s_GlobalBridgitMouseEvent(mousePoint, MouseHook.WM_LBUTTONDOWN);
                            }
                        }
                        break;
                    case WM_LBUTTONUP:
                        {
                            if (s_GlobalMouseUp != null)
                                s_GlobalMouseUp(mousePoint);
                            if (mouseHookStruct.ExtraInfo == 123445 && s_GlobalBridgitMouseEvent != null)
                            {
                                s_GlobalBridgitMouseEvent(mousePoint, MouseHook.WM_LBUTTONUP);
                            }
                        }
                        break;
                    case WM_MOUSEMOVE:
                        if (mouseHookStruct.ExtraInfo == 123445 && s_GlobalBridgitMouseEvent != null)
                        {
                            s_GlobalBridgitMouseEvent(mousePoint, MouseHook.WM_MOUSEMOVE);
                        }
                        break;
                    default:
                        break;
                }
            }
            // Always chain to the next hook, even for ignored messages, or other hooks and
            // applications stop seeing mouse input.
            return CallNextHookEx(m_MouseHookHandle, nCode, wParam, lParam);
        }

        #region members
        int m_MouseHookHandle = 0;
        #endregion
        #region process for mouse hook

        /// <summary>
        /// Held in a field so the garbage collector cannot collect the delegate while native code
        /// still calls it; dropping this reference while hooked would crash the callback.
        /// </summary>
        private HookProc s_MouseDelegate;

        /// <summary>
        /// Installs the hook once; a second call while installed returns the existing handle. A
        /// return of zero means installation failed.
        /// </summary>
        public int SubscribedToGlobalMouseEvents()
        {
            // install Mouse hook only if it is not installed and must be installed
            if (m_MouseHookHandle == 0)
            {
                // Hook runs for all threads (thread id 0) and is tied to this process's main
                // module handle.
                s_MouseDelegate = new HookProc(this.MouseHookProc);
                //install hook
                using (Process process = Process.GetCurrentProcess())
                using (ProcessModule module = process.MainModule)
                    m_MouseHookHandle = SetWindowsHookEx(WH_MOUSE_LL, s_MouseDelegate, GetModuleHandle(module.ModuleName), 0);

                // If setting the hook fail then get the last Win32 error
                if (m_MouseHookHandle == 0)
                {
                    int errorCode = Marshal.GetLastWin32Error();
                }
            }

            return m_MouseHookHandle;
        }

        /// <summary>
        /// A method that unhooks from the mouse hook.
        /// </summary>
        /// <returns></returns>
        public int UnsubscribeFromGlobalMouseEvents()
        {
            int retval = 0;

            // if the hook was installed
            if (m_MouseHookHandle != 0)
            {
                // Uninstall the hook
                int result = UnhookWindowsHookEx(m_MouseHookHandle);
                // Cleared before the result check, so a failed unhook is not retried by a later
                // call.
                m_MouseHookHandle = 0;

                //prepare for garbage collector by setting this to null
                s_MouseDelegate = null;

                // if unhook failed, return the last Win32 error
                if (result == 0)
                {
                    retval = Marshal.GetLastWin32Error();
                }

            }
            return retval;
        }
        #endregion
    }
}
