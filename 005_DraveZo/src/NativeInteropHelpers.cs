/*
 * Wraps Win32 window and cursor calls for the WPF side: finding handles by walking parent links or
 * the z-order, getting screen rectangles and cursor positions as System.Windows types, and reading
 * class names, titles and module paths as strings. Except on Windows XP, rectangle corners go
 * through LogicalToPhysicalPoint and the cursor is read with GetPhysicalCursorPos. Methods with an
 * optional INativeInterop route their calls through NativeInterop.GetInstance, while the others
 * call NativeInteropMethods directly. The class holds only constants, so the methods can be called
 * in any order.
 */
using System.Windows;
using System.Windows.Interop;
using System.Text;
using System;

namespace DraveZo
{
    public static class NativeInteropHelpers
    {
        #region Window class names
        /// <summary>
        /// IsIEWindow and IsWMP12Window compare these with ordinal, case-sensitive equality against
        /// the class name read from a window.
        /// </summary>
        public const string IEClassName = "IEFrame";
        public const string WMPClassName = "WMP Skin Host";
        #endregion

        /// <summary>
        /// Walks GetParent up from the foreground window and returns the last non-zero handle; with
        /// no foreground window the loop never runs and IntPtr.Zero is returned.
        /// </summary>
        public static IntPtr GetTopLevelForegroundWindow()
        {
            IntPtr hWndLast = NativeInteropMethods.GetForegroundWindow();
            IntPtr hWndParent = IntPtr.Zero;
            while (hWndLast != IntPtr.Zero)
            {
                hWndParent = hWndLast;
                hWndLast = NativeInteropMethods.GetParent(hWndLast);
            }
            return hWndParent;
        }

        /// <summary>
        /// The integer cursor coordinates are copied into a WPF Point without any scaling.
        /// </summary>
        public static System.Windows.Point GetMouseLocationEx()
        {
            System.Drawing.Point drLoc;
            if (!Constants.IsWindowsXP())
            {
                NativeInteropMethods.GetPhysicalCursorPos(out drLoc);
            }
            else
            {
                NativeInteropMethods.GetCursorPos(out drLoc);
            }

            return new System.Windows.Point(drLoc.X, drLoc.Y);
        }

        /// <summary>
        /// Maps the client rectangle's top-left and bottom-right corners to screen coordinates,
        /// then to physical pixels except on XP, and takes their difference as the size; corners
        /// mapping to (100,50) and (740,530) give a 640x480 Rect at (100,50).
        /// </summary>
        public static System.Windows.Rect GetClientRectEx(IntPtr hwnd, INativeInterop interop = null)
        {
            INativeInterop nif = NativeInterop.GetInstance(interop);
            RECT rectClient = new RECT();
            nif.GetClientRect(hwnd, ref rectClient);

            System.Drawing.Point drPoint1 = new System.Drawing.Point(rectClient._Left, rectClient._Top);
            nif.ClientToScreen(hwnd, ref drPoint1);

            //Logical <> physical pixels conversion is not needed on Windows XP
            if (!Constants.IsWindowsXP())
            {
                nif.LogicalToPhysicalPoint(hwnd, ref drPoint1);
            }

            System.Drawing.Point drPoint2 = new System.Drawing.Point(rectClient._Right, rectClient._Bottom);
            nif.ClientToScreen(hwnd, ref drPoint2);

            if (!Constants.IsWindowsXP())
            {
                nif.LogicalToPhysicalPoint(hwnd, ref drPoint2);
            }

            // Rect's constructor throws on a negative size, so a reversed or empty span is clamped
            // to zero.
            double width = (double)(drPoint2.X - drPoint1.X);
            double height = (double)(drPoint2.Y - drPoint1.Y);

            return new System.Windows.Rect(drPoint1.X, drPoint1.Y, width > 0.0 ? width : 0.0,
                                        height > 0.0 ? height : 0.0);
        }

        /// <summary>
        /// GetWindowRect already returns screen coordinates, so only the logical-to-physical step
        /// is applied to each corner, and the size is passed through unclamped.
        /// </summary>
        public static System.Windows.Rect GetWindowRectEx(this IntPtr hwnd, INativeInterop interop = null)
        {
            INativeInterop nif = NativeInterop.GetInstance(interop);
            RECT windowRect;
            nif.GetWindowRect(hwnd, out windowRect);

            System.Drawing.Point drPoint1 = new System.Drawing.Point(windowRect._Left, windowRect._Top);
            if (!Constants.IsWindowsXP())
            {
                nif.LogicalToPhysicalPoint(hwnd, ref drPoint1);
            }

            System.Drawing.Point drPoint2 = new System.Drawing.Point(windowRect._Right, windowRect._Bottom);
            if (!Constants.IsWindowsXP())
            {
                nif.LogicalToPhysicalPoint(hwnd, ref drPoint2);
            }

            return new System.Windows.Rect(drPoint1.X, drPoint1.Y, drPoint2.X - drPoint1.X,
                                        drPoint2.Y - drPoint1.Y);
        }

        public static bool IsIEWindow(IntPtr hWnd)
        {
            StringBuilder className = new StringBuilder(256);
            // A return of zero means the call failed or the name is empty, and the window is then
            // not treated as IE.
            int nRet = NativeInteropMethods.GetClassName(hWnd, className, className.Capacity);
            if (nRet > 0)
            {
                string cls = className.ToString();
                if (cls.Equals(IEClassName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same check as IsIEWindow, but the class name is read through the INativeInterop resolved
        /// from the optional argument.
        /// </summary>
        public static bool IsWMP12Window(IntPtr hWnd, INativeInterop interop = null)
        {
            INativeInterop nif = NativeInterop.GetInstance(interop);
            StringBuilder className = new StringBuilder(256);
            int nRet = nif.GetClassName(hWnd, className, className.Capacity);
            if (nRet > 0)
            {
                string cls = className.ToString();
                if (cls.Equals(WMPClassName))
                { 
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches when the class name contains "VelleVio.exe" anywhere and the title equals
        /// "Hidden Window" exactly; both wrappers return non-null strings.
        /// </summary>
        public static bool IsVelleVioHiddenWindow(IntPtr hWnd)
        {
            string className = NativeInteropHelpers.GetClassNameWrapper(hWnd);
            string title = NativeInteropHelpers.GetWindowTextWrapper(hWnd);
            if (className.Contains("VelleVio.exe") && title.Equals("Hidden Window"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the empty string when GetClassName returns zero, so callers need no null check.
        /// </summary>
        public static string GetClassNameWrapper(IntPtr hWnd)
        {
            string cls = "";
            StringBuilder className = new StringBuilder(256);
            int nRet = NativeInteropMethods.GetClassName(hWnd, className, className.Capacity);
            if (nRet > 0)
            {
                cls = className.ToString();
            }
            return cls;
        }

        /// <summary>
        /// Reads up to 512 characters; GetWindowText's return value is not checked.
        /// </summary>
        public static string GetWindowTextWrapper(IntPtr hWnd)
        {
            StringBuilder title = new StringBuilder(512);
            NativeInteropMethods.GetWindowText(hWnd, title, title.Capacity);
            string cls = title.ToString();
            return cls;
        }

        /// <summary>
        /// Makes the window topmost, then places it at HWND_NOTOPMOST. The window is raised to the top of
        /// the z-order by passing through the topmost band. The second step runs only if the first
        /// succeeds. Both calls keep the current size and position.
        /// </summary>
        public static bool MoveToTopOfZOrder(IntPtr hWnd)
        {
            bool result = NativeInteropMethods.SetWindowPos(hWnd, NativeInteropDefinitions.HWND_TOPMOST, 0, 0, 0, 0, NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE | NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE);
            if (result)
            {
                result = NativeInteropMethods.SetWindowPos(hWnd, NativeInteropDefinitions.HWND_NOTOPMOST, 0, 0, 0, 0, NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE | NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE);
            }
            return result;
        }

        /// <summary>
        /// Gets the window's process id, opens that process with access mask 1040 and reads its
        /// executable path (a zero module handle selects it); returns the empty string if the id is
        /// zero or the open fails.
        /// </summary>
        public static string GetWindowModuleFileName(IntPtr hWnd)
        {
            uint pid = 0;
            string ret = "";
            NativeInteropMethods.GetWindowThreadProcessId(hWnd, out pid);
            if (pid > 0)
            {
                IntPtr ptrHdl = NativeInteropMethods.OpenProcess(1040, 0, pid);
                if (ptrHdl != IntPtr.Zero)
                {
                    StringBuilder pathName = new StringBuilder(1024);
                    NativeInteropMethods.GetModuleFileNameEx(ptrHdl, IntPtr.Zero, pathName, 1024);
                    // Only the StringBuilder's contents are needed afterwards, so the handle is
                    // closed before the string is read.
                    NativeInteropMethods.CloseHandle(ptrHdl);
                    ret = pathName.ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// A window with no parent is returned as is, whereas GetTopLevelForegroundWindow returns
        /// zero when there is no starting window.
        /// </summary>
        public static IntPtr GetTopLevelParent(IntPtr hWnd, INativeInterop interop = null)
        {
            INativeInterop nif = NativeInterop.GetInstance(interop);
            IntPtr last = hWnd;
            IntPtr parent = nif.GetParent(last);
            while (parent != IntPtr.Zero)
            {
                last = parent;
                parent = nif.GetParent(last);
            }
            return last;
        }

        /// <summary>
        /// Steps up the z-order with GW_HWNDPREV, skipping invisible windows, and returns the first
        /// visible one or zero at the top.
        /// </summary>
        public static IntPtr GetPreviousVisibleWindow(IntPtr hWnd, INativeInterop interop = null)
        {
            INativeInterop nif = NativeInterop.GetInstance(interop);
            IntPtr prev = NativeInteropMethods.GetWindow(hWnd, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
            if (prev != IntPtr.Zero && !nif.IsWindowVisible(prev))
            {
                return GetPreviousVisibleWindow(prev);
            }
            else
            {
                return prev;
            }
        }
    }
}
