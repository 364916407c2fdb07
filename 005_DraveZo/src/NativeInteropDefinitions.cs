/*
 * Holds the constants and the callback signature that NativeInterop's SetWindowPos and
 * SetWinEventHook calls take.
 */
using System;

namespace DraveZo
{
    public class NativeInteropDefinitions
    {
        /// <summary>
        /// Special hWndInsertAfter handles for SetWindowPos rather than real window handles.
        /// </summary>
        public static readonly IntPtr HWND_TOP = new IntPtr(0);
        public static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        public delegate void WinEventDelegateProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime);

        public const uint EVENT_OBJECT_REORDER = 0x8004;
        public const uint EVENT_OBJECT_LOCATIONCHANGE = 0x800B;
        public const uint EVENT_SYSTEM_FOREGROUND = 3;
        public const uint EVENT_SYSTEM_CAPTUREEND = 9;
        /// <summary>
        /// These flags combine bitwise; for example, WINEVENT_OUTOFCONTEXT |
        /// WINEVENT_SKIPOWNPROCESS is 2.
        /// </summary>
        public const uint WINEVENT_OUTOFCONTEXT = 0;
        public const uint WINEVENT_SKIPOWNTHREAD = 1;
        public const uint WINEVENT_SKIPOWNPROCESS = 2;
    }


}
