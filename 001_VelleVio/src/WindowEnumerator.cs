using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using DraveZo;

namespace VelleVio
{
    /// <summary>
    /// Lists the top-level windows on a background thread, twice a second, and reports each
    /// pass: Clear, one Add per application window (disabled ones flagged), NotebookDetected per
    /// Notebook window, Reconcile, then the notebook check, which shows WPF windows and so is
    /// raised on the UI thread. A change of foreground window is reported as well.
    /// </summary>
    public class WindowEnumerator
    {
        public delegate void AddToCurrentWindowListHandler(WindowEvaluationState state, Boolean bIsDisabled);
        public delegate void ClearCurrentWindowListHandler();
        public delegate void ReconcileCurrentWindowListHandler();
        public delegate void CheckNotebookTransparentModeHandler();
        public delegate void NotebookDetectedHandler(IntPtr hWnd);
        public delegate void ForegroundWindowChangedHandler(int hwnd, bool bIsFakeDesktopWindow, bool bIsVelleVioWnd);

        public event AddToCurrentWindowListHandler AddToCurrentWindowList;
        public event ClearCurrentWindowListHandler ClearCurrentWindowList;
        public event ReconcileCurrentWindowListHandler ReconcileCurrentWindowList;
        public event CheckNotebookTransparentModeHandler CheckNotebookTransparentMode;
        public event NotebookDetectedHandler NotebookDetected;
        public event ForegroundWindowChangedHandler ForegroundWindowChanged;

        private const int PassIntervalMs = 500;
        private const long WS_EX_TOOLWINDOW = 0x80;
        private Thread m_thread;
        private List<IntPtr> m_acceptedWindows = new List<IntPtr>();
        private IntPtr m_lastForeground = IntPtr.Zero;
        private int m_processId = Process.GetCurrentProcess().Id;

        /// <summary>
        /// Set when VelleVio closes; the running pass stops and no other starts until init.
        /// </summary>
        public bool VelleVioShuttingDown { get; set; }

        public void init()
        {
            VelleVioShuttingDown = false;
            m_thread = new Thread(EnumerationLoop);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        /// <summary>
        /// Ends VelleVio (the settings program's Stop, the toolbar's Exit): enumeration stops and
        /// the application shuts down on the UI thread, which closes the main window and with it
        /// the controller.
        /// </summary>
        public void DoShutdown()
        {
            VelleVioShuttingDown = true;
            MainThreadInvoker.BeginInvoke(new Action(() => Application.Current.Shutdown()));
        }

        /// <summary>
        /// The window is listed from the next pass on, whatever the rules say, while it exists.
        /// </summary>
        public void acceptWindow(IntPtr hWnd)
        {
            lock (m_acceptedWindows)
            {
                if (!m_acceptedWindows.Contains(hWnd))
                    m_acceptedWindows.Add(hWnd);
            }
        }

        public bool IsMinimized(IntPtr hWnd)
        {
            return NativeInteropMethods.IsIconic(hWnd);
        }

        public IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex)
        {
            return NativeInteropMethods.GetWindowLongPtr(hWnd, nIndex);
        }

        private void EnumerationLoop()
        {
            // A later init starts a new thread; this one then ends.
            while (!VelleVioShuttingDown && m_thread == Thread.CurrentThread)
            {
                try
                {
                    EnumerateOnce();
                }
                catch (Exception ex)
                {
                    Logger.LogException("WindowEnumerator:EnumerationLoop", ex);
                }
                Thread.Sleep(PassIntervalMs);
            }
        }

        private void EnumerateOnce()
        {
            List<IntPtr> windows = new List<IntPtr>();
            NativeInteropMethods.EnumWindows((hWnd, lParam) => { windows.Add(hWnd); return true; }, IntPtr.Zero);
            lock (m_acceptedWindows)
            {
                m_acceptedWindows.RemoveAll(h => !NativeInteropMethods.IsWindow(h));
            }

            Dictionary<int, string> processNames = new Dictionary<int, string>();
            foreach (Process process in Process.GetProcesses())
                processNames[process.Id] = process.ProcessName;

            if (ClearCurrentWindowList != null)
                ClearCurrentWindowList();
            foreach (IntPtr hWnd in windows)
            {
                if (VelleVioShuttingDown)
                    return;
                bool accepted;
                lock (m_acceptedWindows)
                {
                    accepted = m_acceptedWindows.Contains(hWnd);
                }
                if (!accepted && !NativeInteropMethods.IsWindowVisible(hWnd))
                    continue;
                uint pid;
                NativeInteropMethods.GetWindowThreadProcessId(hWnd, out pid);
                if ((accepted || IsApplicationWindow(hWnd, (int)pid)) && AddToCurrentWindowList != null)
                {
                    WindowEvaluationState state = new WindowEvaluationState();
                    state.hWnd = hWnd;
                    AddToCurrentWindowList(state, !NativeInteropMethods.IsWindowEnabled(hWnd));
                }
                string processName;
                if (processNames.TryGetValue((int)pid, out processName) && (processName == "Notebook" || processName == "ValneRobookSE")
                    && NotebookDetected != null)
                    NotebookDetected(hWnd);
            }
            if (ReconcileCurrentWindowList != null)
                ReconcileCurrentWindowList();
            if (CheckNotebookTransparentMode != null)
                MainThreadInvoker.Invoke(CheckNotebookTransparentMode);

            IntPtr foreground = NativeInteropHelpers.GetTopLevelForegroundWindow();
            if (foreground != m_lastForeground)
            {
                m_lastForeground = foreground;
                if (ForegroundWindowChanged != null)
                {
                    uint pid;
                    NativeInteropMethods.GetWindowThreadProcessId(foreground, out pid);
                    ForegroundWindowChanged(foreground.ToInt32(), IsDesktopWindow(foreground), pid == m_processId);
                }
            }
        }

        /// <summary>
        /// An application window: not minimized, not VelleVio's own, not owned by another window,
        /// not a tool window and not the desktop.
        /// </summary>
        private bool IsApplicationWindow(IntPtr hWnd, int processId)
        {
            return !NativeInteropMethods.IsIconic(hWnd)
                && processId != m_processId
                && NativeInteropMethods.GetWindow(hWnd, NativeInteropMethods.GetWindow_Cmd.GW_OWNER) == IntPtr.Zero
                && (GetWindowLongPtr(hWnd, NativeInteropMethods.GWL_EXSTYLE).ToInt64() & WS_EX_TOOLWINDOW) == 0
                && !IsDesktopWindow(hWnd);
        }

        private static bool IsDesktopWindow(IntPtr hWnd)
        {
            string className = NativeInteropHelpers.GetClassNameWrapper(hWnd);
            return className == "Progman" || className == "WorkerW";
        }
    }
}
