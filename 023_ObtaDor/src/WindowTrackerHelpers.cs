using System;
using DraveZo;

namespace ObtaDor
{
    public interface IWindowTrackerHelpers
    {
        void SetAttachedWndToForegroundWindow(IntPtr hWnd);
    }

    /// <summary>
    /// What the helpers need of the running program itself, beside the window calls.
    /// </summary>
    public interface IWindowTrackerApplicationHelpers
    {
        uint GetCurrentThreadId();
    }

    public class WindowTrackerApplicationHelpers : IWindowTrackerApplicationHelpers
    {
        public uint GetCurrentThreadId()
        {
            // The Win32 id of the calling thread, which AttachThreadInput takes.
            return (uint)AppDomain.GetCurrentThreadId();
        }
    }

    public class WindowTrackerHelpers : IWindowTrackerHelpers
    {
        private readonly INativeInterop _nativeInterop;
        private readonly IWindowTrackerApplicationHelpers _applicationHelpers;

        public WindowTrackerHelpers(INativeInterop nativeInterop, IWindowTrackerApplicationHelpers applicationHelpers)
        {
            _nativeInterop = NativeInterop.GetInstance(nativeInterop);
            _applicationHelpers = applicationHelpers;
        }

        /// <summary>
        /// Windows lets only the foreground thread hand the foreground on, so this thread shares
        /// the foreground thread's input state while it brings the window forward.
        /// </summary>
        public void SetAttachedWndToForegroundWindow(IntPtr hWnd)
        {
            IntPtr hWndForeground = _nativeInterop.GetForegroundWindow();
            if (hWndForeground == hWnd)
            {
                return;
            }
            uint processId;
            uint foregroundThreadId = _nativeInterop.GetWindowThreadProcessId(hWndForeground, out processId);
            uint currentThreadId = _applicationHelpers.GetCurrentThreadId();
            bool bAttached = foregroundThreadId != currentThreadId && _nativeInterop.AttachThreadInput(currentThreadId, foregroundThreadId, true);
            _nativeInterop.BringWindowToTop(hWnd);
            _nativeInterop.SetForegroundWindow(hWnd);
            if (bAttached)
            {
                _nativeInterop.AttachThreadInput(currentThreadId, foregroundThreadId, false);
            }
        }
    }
}
