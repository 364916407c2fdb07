/*
 * Implements INativeInterop by forwarding each call unchanged to the matching NativeInteropMethods
 * member, so callers can work against the interface and receive a substitute through GetInstance.
 * Window queries, foreground changes, WinEvent hooks, coordinate conversions and positioning all
 * pass arguments and results straight through. The only added logic is in WindowFromPoint, which
 * picks between two native lookups by Windows version.
 */
using System;
using System.Drawing;
using System.Text;

namespace DraveZo
{
    public class NativeInterop : INativeInterop
    {
        private static NativeInterop _instance;

        /// <summary>
        /// A non-null argument is returned as is and not stored, so later calls without one still
        /// get the shared NativeInterop, created on first need.
        /// </summary>
        public static INativeInterop GetInstance(INativeInterop instance = null)
        {
            if (instance != null) return instance;
            if (_instance == null)
            {
                _instance = new NativeInterop();
            }
            return _instance;
        }

        public int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount)
        {
            return NativeInteropMethods.GetClassName(hWnd, lpClassName, nMaxCount);
        }

        public uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId)
        {
            return NativeInteropMethods.GetWindowThreadProcessId(hWnd, out lpdwProcessId);
        }

        /// <summary>
        /// The native side keeps only a function pointer to lpfnWinEventProc, so the caller must
        /// keep that delegate referenced until UnhookWinEvent.
        /// </summary>
        public IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, NativeInteropDefinitions.WinEventDelegateProc lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags)
        {
            return NativeInteropMethods.SetWinEventHook(eventMin, eventMax, hmodWinEventProc, lpfnWinEventProc, idProcess, idThread, dwFlags);
        }

        public bool IsIconic(IntPtr hwnd)
        {
            return NativeInteropMethods.IsIconic(hwnd);
        }

        public bool IsWindowVisible(IntPtr hwnd)
        {
            return NativeInteropMethods.IsWindowVisible(hwnd);
        }

        public bool IsZoomed(IntPtr hwnd)
        {
            return NativeInteropMethods.IsZoomed(hwnd);
        }

        public IntPtr GetForegroundWindow()
        {
            return NativeInteropMethods.GetForegroundWindow();
        }

        /// <summary>
        /// Takes the handle returned by SetWinEventHook; the native result is discarded.
        /// </summary>
        public void UnhookWinEvent(IntPtr hHook)
        {

            NativeInteropMethods.UnhookWinEvent(hHook);
        }

        /// <summary>
        /// Attaches or detaches the input queues of two threads, given by thread ids such as those
        /// GetWindowThreadProcessId returns.
        /// </summary>
        public bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach)
        {
            return NativeInteropMethods.AttachThreadInput(idAttach, idAttachTo, fAttach);
        }

        public bool SystemParametersInfo(NativeInteropMethods.SetSysParamFlags uiAction, UInt32 uiParam, ref UInt32 pvParam, NativeInteropMethods.SetSysParamFlags fWinIni)
        {
            return NativeInteropMethods.SystemParametersInfo(uiAction, uiParam, ref pvParam, fWinIni);
        }

        public bool GetWindowRect(IntPtr hwnd, out RECT rc)
        {
            return NativeInteropMethods.GetWindowRect(hwnd, out rc);
        }

        public bool AllowSetForegroundWindow(uint dwProcessId)
        {
            return NativeInteropMethods.AllowSetForegroundWindow(dwProcessId);
        }

        public bool SetForegroundWindow(IntPtr hwnd)
        {
            return NativeInteropMethods.SetForegroundWindow(hwnd);
        }

        public bool BringWindowToTop(IntPtr hwnd)
        {
            return NativeInteropMethods.BringWindowToTop(hwnd);
        }

        /// <summary>
        /// Constants.IsWindowsXP chooses the lookup: WindowFromPoint on XP, where
        /// WindowFromPhysicalPoint does not exist; elsewhere WindowFromPhysicalPoint, which reads
        /// the point as physical pixels.
        /// </summary>
        public IntPtr WindowFromPoint(Point point)
        {
            if (Constants.IsWindowsXP())
            {
                return NativeInteropMethods.WindowFromPoint(point);
            }

            return NativeInteropMethods.WindowFromPhysicalPoint(point);
        }

        /// <summary>
        /// These convert between physical and logical pixels and between client and screen
        /// coordinates, each updating the point passed by ref.
        /// </summary>
        public int PhysicalToLogicalPoint(IntPtr hWnd, ref Point pt) { return NativeInteropMethods.PhysicalToLogicalPoint(hWnd, ref pt); }
        public int LogicalToPhysicalPoint(IntPtr hWnd, ref Point pt) { return NativeInteropMethods.LogicalToPhysicalPoint(hWnd, ref pt); }
        public bool GetClientRect(IntPtr hwnd, ref RECT lpRect) { return NativeInteropMethods.GetClientRect(hwnd, ref lpRect); }
        public bool ClientToScreen(IntPtr hWnd, ref Point lpPoint) { return NativeInteropMethods.ClientToScreen(hWnd, ref lpPoint); }
        public bool ScreenToClient(IntPtr hWnd, ref Point lpPoint) { return NativeInteropMethods.ScreenToClient(hWnd, ref lpPoint); }
        public IntPtr GetWindow(IntPtr hWnd, NativeInteropMethods.GetWindow_Cmd uCmd) { return NativeInteropMethods.GetWindow(hWnd, uCmd); }
        public IntPtr GetParent(IntPtr hWnd) { return NativeInteropMethods.GetParent(hWnd); }
        /// <summary>
        /// hWndInsertAfter takes values such as NativeInteropDefinitions.HWND_TOPMOST.
        /// </summary>
        public bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, Int32 X, Int32 Y, Int32 cx, Int32 cy, NativeInteropMethods.SetWindowPosFlags uFlags) { return NativeInteropMethods.SetWindowPos(hWnd, hWndInsertAfter, X, Y, cx, cy, uFlags); }
    }
}
