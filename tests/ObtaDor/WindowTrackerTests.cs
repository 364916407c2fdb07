using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using DraveZo;
using ObtaDor;
using Xunit;

namespace VelleVio.Tests
{
    public class WindowTrackerTests
    {
        // Records the WinEvent hooks the tracker installs; no other window call is taken.
        private class HookInterop : INativeInterop
        {
            public readonly Dictionary<uint, NativeInteropDefinitions.WinEventDelegateProc> Hooks = new Dictionary<uint, NativeInteropDefinitions.WinEventDelegateProc>();
            public readonly List<IntPtr> Unhooked = new List<IntPtr>();
            public IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmod, NativeInteropDefinitions.WinEventDelegateProc proc, uint idProcess, uint idThread, uint dwFlags) { Hooks[eventMin] = proc; return new IntPtr(eventMin); }
            public void UnhookWinEvent(IntPtr hHook) { Unhooked.Add(hHook); }
            public void Raise(uint eventType, int hWnd, int idObject = 0) { Hooks[eventType](IntPtr.Zero, eventType, new IntPtr(hWnd), idObject, 0, 0, 0); }
            public int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount) => throw new NotSupportedException();
            public uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId) => throw new NotSupportedException();
            public bool IsIconic(IntPtr hwnd) => throw new NotSupportedException();
            public bool IsWindowVisible(IntPtr hwnd) => throw new NotSupportedException();
            public bool IsZoomed(IntPtr hwnd) => throw new NotSupportedException();
            public IntPtr GetForegroundWindow() => throw new NotSupportedException();
            public bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach) => throw new NotSupportedException();
            public bool SystemParametersInfo(NativeInteropMethods.SetSysParamFlags a, uint b, ref uint c, NativeInteropMethods.SetSysParamFlags d) => throw new NotSupportedException();
            public bool GetWindowRect(IntPtr hwnd, out RECT rc) => throw new NotSupportedException();
            public bool AllowSetForegroundWindow(uint dwProcessId) => throw new NotSupportedException();
            public bool SetForegroundWindow(IntPtr hwnd) => throw new NotSupportedException();
            public bool BringWindowToTop(IntPtr hwnd) => throw new NotSupportedException();
            public IntPtr WindowFromPoint(Point point) => throw new NotSupportedException();
            public int PhysicalToLogicalPoint(IntPtr hWnd, ref Point pt) => throw new NotSupportedException();
            public int LogicalToPhysicalPoint(IntPtr hWnd, ref Point pt) => throw new NotSupportedException();
            public bool GetClientRect(IntPtr hwnd, ref RECT lpRect) => throw new NotSupportedException();
            public bool ClientToScreen(IntPtr hWnd, ref Point lpPoint) => throw new NotSupportedException();
            public bool ScreenToClient(IntPtr hWnd, ref Point lpPoint) => throw new NotSupportedException();
            public IntPtr GetWindow(IntPtr hWnd, NativeInteropMethods.GetWindow_Cmd uCmd) => throw new NotSupportedException();
            public IntPtr GetParent(IntPtr hWnd) => throw new NotSupportedException();
            public bool SetWindowPos(IntPtr hWnd, IntPtr after, int X, int Y, int cx, int cy, NativeInteropMethods.SetWindowPosFlags uFlags) => throw new NotSupportedException();
        }

        // Logs each push as "hWnd:True" (location change) or "hWnd:False" (z-order only); "stale" if not read first.
        private class LoggingWindowData : IWindowData
        {
            public readonly List<string> Log;
            private bool _refreshed;
            public LoggingWindowData(int hWnd, List<string> log) { WndAttached = new IntPtr(hWnd); Log = log; }
            public IntPtr WndAttached { get; set; }
            public System.Windows.Rect AttachedWindowRect => System.Windows.Rect.Empty;
            public event LocationAndZOrderUpdateHandler LocationAndZOrderUpdate;
            public void GetAttachedWindowRectAndState() { _refreshed = true; }
            public void UpdateOverlayBoundsAndZOrder(bool bLocationChange) { Log.Add(WndAttached + (_refreshed ? ":" : ":stale:") + bLocationChange); _refreshed = false; }
        }

        [Fact]
        public void MovesReachOnlyTheMovedWindowAndZOrderChangesReachAll()
        {
            var interop = new HookInterop();
            var log = new List<string>();
            var tracker = new WindowTracker(interop);
            tracker.AttachWindow(new LoggingWindowData(10, log));
            tracker.AttachWindow(new LoggingWindowData(20, log));
            Assert.Equal(new[] { "10:True", "20:True" }, log);
            log.Clear();

            interop.Raise(NativeInteropDefinitions.EVENT_OBJECT_LOCATIONCHANGE, 20);
            interop.Raise(NativeInteropDefinitions.EVENT_OBJECT_LOCATIONCHANGE, 20, -9); // the cursor
            interop.Raise(NativeInteropDefinitions.EVENT_OBJECT_LOCATIONCHANGE, 30);
            Assert.Equal(new[] { "20:True" }, log);
            log.Clear();

            interop.Raise(NativeInteropDefinitions.EVENT_SYSTEM_FOREGROUND, 30);
            Assert.Equal(new[] { "10:False", "20:False" }, log);
        }

        [Fact]
        public void TheLastDetachRemovesTheHooks()
        {
            var interop = new HookInterop();
            var log = new List<string>();
            var tracker = new WindowTracker(interop);
            var first = new LoggingWindowData(10, log);
            var second = new LoggingWindowData(20, log);
            tracker.AttachWindow(first);
            tracker.AttachWindow(second);
            Assert.Equal(4, interop.Hooks.Count);

            tracker.DetachWindow(first);
            Assert.Empty(interop.Unhooked);
            log.Clear();
            interop.Raise(NativeInteropDefinitions.EVENT_OBJECT_REORDER, 0);
            Assert.Equal(new[] { "20:False" }, log);

            tracker.DetachWindow(second);
            Assert.Equal(4, interop.Unhooked.Count);
        }
    }
}
