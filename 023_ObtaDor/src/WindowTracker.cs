using System;
using System.Collections.Generic;
using System.Windows;
using DraveZo;

namespace ObtaDor
{
    /// <summary>
    /// Follows the attached windows through WinEvent hooks, shared by every overlay: a move or
    /// resize of an attached window refreshes its data, a foreground or z-order change refreshes
    /// them all, and the mouse capture ending on an attached window's title bar raises
    /// TitleBarClicked. The hooks are out of context, so the callbacks run on the message loop of
    /// the thread that attached the first window.
    /// </summary>
    public class WindowTracker : IWindowTracker
    {
        private const int OBJID_WINDOW = 0;

        private readonly INativeInterop _nativeInterop;
        private readonly List<IWindowData> _windows = new List<IWindowData>();
        private readonly List<IntPtr> _hooks = new List<IntPtr>();
        // Held in a field so that the delegate native code calls is not collected while hooked.
        private readonly NativeInteropDefinitions.WinEventDelegateProc _winEventProc;

        public event TitleBarClickedHandler TitleBarClicked;

        public WindowTracker(INativeInterop nativeInterop)
        {
            _nativeInterop = NativeInterop.GetInstance(nativeInterop);
            _winEventProc = WinEventProc;
        }

        /// <summary>
        /// The first window installs the hooks. The window's bounds are read and handed to its
        /// subscribers at once.
        /// </summary>
        public void AttachWindow(IWindowData windowData)
        {
            lock (_windows)
            {
                if (windowData == null || _windows.Contains(windowData))
                {
                    return;
                }
                _windows.Add(windowData);
                if (_hooks.Count == 0)
                {
                    Hook(NativeInteropDefinitions.EVENT_SYSTEM_FOREGROUND);
                    Hook(NativeInteropDefinitions.EVENT_SYSTEM_CAPTUREEND);
                    Hook(NativeInteropDefinitions.EVENT_OBJECT_REORDER);
                    Hook(NativeInteropDefinitions.EVENT_OBJECT_LOCATIONCHANGE);
                }
            }
            Update(windowData, true);
        }

        /// <summary>
        /// The last window removes the hooks.
        /// </summary>
        public void DetachWindow(IWindowData windowData)
        {
            lock (_windows)
            {
                if (_windows.Remove(windowData) && _windows.Count == 0)
                {
                    foreach (IntPtr hook in _hooks)
                    {
                        _nativeInterop.UnhookWinEvent(hook);
                    }
                    _hooks.Clear();
                }
            }
        }

        private void Hook(uint eventType)
        {
            // This process's own events are skipped: moving the overlays would report back here.
            IntPtr hook = _nativeInterop.SetWinEventHook(eventType, eventType, IntPtr.Zero, _winEventProc, 0, 0,
                NativeInteropDefinitions.WINEVENT_OUTOFCONTEXT | NativeInteropDefinitions.WINEVENT_SKIPOWNPROCESS);
            if (hook != IntPtr.Zero)
            {
                _hooks.Add(hook);
            }
        }

        private void WinEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            IWindowData[] windows;
            lock (_windows)
            {
                windows = _windows.ToArray();
            }
            try
            {
                switch (eventType)
                {
                    case NativeInteropDefinitions.EVENT_OBJECT_LOCATIONCHANGE:
                        // Only the window itself counts, not its caret, cursor or child elements.
                        if (idObject != OBJID_WINDOW || idChild != 0)
                        {
                            return;
                        }
                        foreach (IWindowData windowData in windows)
                        {
                            if (windowData.WndAttached == hwnd)
                            {
                                Update(windowData, true);
                            }
                        }
                        break;
                    case NativeInteropDefinitions.EVENT_SYSTEM_CAPTUREEND:
                        // The caption's move loop holds the capture on the top-level window itself.
                        if (Array.Exists(windows, w => w.WndAttached == hwnd) && IsInTitleBar(hwnd) && TitleBarClicked != null)
                        {
                            TitleBarClicked();
                        }
                        break;
                    default:
                        // A foreground or z-order change anywhere can cover any attached window.
                        foreach (IWindowData windowData in windows)
                        {
                            Update(windowData, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Nothing may escape into the native caller.
                Logger.LogException("WindowTracker:WinEventProc", ex);
            }
        }

        private bool IsInTitleBar(IntPtr hWnd)
        {
            Point mouse = NativeInteropHelpers.GetMouseLocationEx();
            Rect window = NativeInteropHelpers.GetWindowRectEx(hWnd, _nativeInterop);
            Rect client = NativeInteropHelpers.GetClientRectEx(hWnd, _nativeInterop);
            return mouse.X >= window.Left && mouse.X < window.Right && mouse.Y >= window.Top && mouse.Y < client.Top;
        }

        private static void Update(IWindowData windowData, bool bLocationChange)
        {
            windowData.GetAttachedWindowRectAndState();
            windowData.UpdateOverlayBoundsAndZOrder(bLocationChange);
        }
    }
}
