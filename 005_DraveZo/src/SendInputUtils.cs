using System;
using System.Runtime.InteropServices;

namespace DraveZo
{
    /// <summary>
    /// Synthesises keyboard and mouse input through user32's SendInput. Mouse points are screen
    /// pixels; they are scaled to the 0..65535 absolute range of the primary screen.
    /// </summary>
    public class SendInputUtils
    {
        [Flags]
        public enum MouseEventFlags : uint
        {
            MOUSEEVENTF_MOVE = 0x0001, MOVE = MOUSEEVENTF_MOVE, Move = MOUSEEVENTF_MOVE,
            MOUSEEVENTF_LEFTDOWN = 0x0002, LEFTDOWN = MOUSEEVENTF_LEFTDOWN, LeftDown = MOUSEEVENTF_LEFTDOWN, DOWN = MOUSEEVENTF_LEFTDOWN,
            MOUSEEVENTF_LEFTUP = 0x0004, LEFTUP = MOUSEEVENTF_LEFTUP, LeftUp = MOUSEEVENTF_LEFTUP, UP = MOUSEEVENTF_LEFTUP,
            RIGHTDOWN = 0x0008,
            RIGHTUP = 0x0010,
            ABSOLUTE = 0x8000,
        }

        private const uint INPUT_MOUSE = 0;
        private const uint INPUT_KEYBOARD = 1;
        private const uint KEYEVENTF_KEYUP = 0x0002;
        private const uint KEYEVENTF_UNICODE = 0x0004;
        private const ushort VK_ESCAPE = 0x1B;
        private const ushort VK_MENU = 0x12;

        [StructLayout(LayoutKind.Sequential)]
        private struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public uint mouseData;
            public uint dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct KEYBDINPUT
        {
            public ushort wVk;
            public ushort wScan;
            public uint dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Explicit)]
        private struct INPUT
        {
            [FieldOffset(0)] public uint type;
            [FieldOffset(8)] public MOUSEINPUT mi;
            [FieldOffset(8)] public KEYBDINPUT ki;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);

        private static int _screenWidth;
        private static int _screenHeight;

        /// <summary>
        /// Reads the primary screen size again, after the display settings change.
        /// </summary>
        public static void UpdateScreenCoordinates()
        {
            _screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            _screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
        }

        public static void DoSendMouseInput(MouseEventFlags flags, System.Drawing.Point ptScreen)
        {
            if (_screenWidth <= 0 || _screenHeight <= 0)
            {
                UpdateScreenCoordinates();
            }
            INPUT input = new INPUT();
            input.type = INPUT_MOUSE;
            input.mi.dx = (int)((ptScreen.X * 65535.0) / Math.Max(1, _screenWidth - 1));
            input.mi.dy = (int)((ptScreen.Y * 65535.0) / Math.Max(1, _screenHeight - 1));
            input.mi.dwFlags = (uint)(flags | MouseEventFlags.ABSOLUTE | MouseEventFlags.MOVE);
            Send(input);
        }

        public static void DoSendMouseInput(MouseEventFlags flags, System.Windows.Point ptScreen) { DoSendMouseInput(flags, new System.Drawing.Point((int)ptScreen.X, (int)ptScreen.Y)); }
        public static void DoSendDown(System.Drawing.Point pt) { DoSendMouseInput(MouseEventFlags.LEFTDOWN, pt); }
        public static void DoSendMove(System.Drawing.Point pt) { DoSendMouseInput(MouseEventFlags.MOVE, pt); }
        public static void DoSendUp(System.Drawing.Point pt) { DoSendMouseInput(MouseEventFlags.LEFTUP, pt); }

        public static void DoSendLeftClick(System.Drawing.Point pt)
        {
            DoSendDown(pt);
            DoSendUp(pt);
        }

        public static void DoSendRightClick(System.Windows.Point pt)
        {
            System.Drawing.Point p = new System.Drawing.Point((int)pt.X, (int)pt.Y);
            DoSendMouseInput(MouseEventFlags.RIGHTDOWN, p);
            DoSendMouseInput(MouseEventFlags.RIGHTUP, p);
        }

        public static void DoSendEscape() { DoSendKey(VK_ESCAPE); }
        public static void DoSendALT() { DoSendKey(VK_MENU); }

        /// <summary>
        /// Types the text as Unicode key strokes.
        /// </summary>
        public static void DoSendInput(string s)
        {
            foreach (char c in s)
            {
                SendKey(0, c, KEYEVENTF_UNICODE);
                SendKey(0, c, KEYEVENTF_UNICODE | KEYEVENTF_KEYUP);
            }
        }

        private static void DoSendKey(ushort vk)
        {
            SendKey(vk, 0, 0);
            SendKey(vk, 0, KEYEVENTF_KEYUP);
        }

        private static void SendKey(ushort vk, ushort scan, uint flags)
        {
            INPUT input = new INPUT();
            input.type = INPUT_KEYBOARD;
            input.ki.wVk = vk;
            input.ki.wScan = scan;
            input.ki.dwFlags = flags;
            Send(input);
        }

        private static void Send(INPUT input)
        {
            SendInput(1, new INPUT[] { input }, Marshal.SizeOf(typeof(INPUT)));
        }
    }
}
