using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DraveZo
{
    /// <summary>
    /// The monitors on which inking is paused because a transparent Notebook window covers them.
    /// One set for the whole process; VelleVio's controller fills it and the overlays read it.
    /// </summary>
    public class TransparentNBMonitorInfo
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDevice;
        }

        private const uint MONITOR_DEFAULTTONEAREST = 2;
        private static TransparentNBMonitorInfo _instance = new TransparentNBMonitorInfo();
        private List<IntPtr> _monitors = new List<IntPtr>();

        public static TransparentNBMonitorInfo GetInstance()
        {
            return _instance;
        }

        public void AddNBTransparentMonitor(IntPtr hMon)
        {
            lock (_monitors)
            {
                if (!_monitors.Contains(hMon))
                    _monitors.Add(hMon);
            }
        }

        public void RemoveNBTransparentMonitor(IntPtr hMon)
        {
            lock (_monitors)
            {
                _monitors.Remove(hMon);
            }
        }

        /// <summary>
        /// True when the monitor nearest to the window is paused.
        /// </summary>
        public bool IsInNBTransparentMonitors(IntPtr hWnd)
        {
            IntPtr hMon = NativeInteropMethods.MonitorFromWindow(hWnd, MONITOR_DEFAULTTONEAREST);
            lock (_monitors)
            {
                return _monitors.Contains(hMon);
            }
        }

        /// <summary>
        /// After a display change, forgets the monitors that no longer exist.
        /// </summary>
        public void UpdateNBTransparentMonitor()
        {
            MonitorInfoProviderImpl provider = new MonitorInfoProviderImpl();
            MONITORINFOEX info = new MONITORINFOEX();
            lock (_monitors)
            {
                _monitors.RemoveAll(hMon => !provider.GetMonitorInfo(hMon, ref info));
            }
        }
    }

    /// <summary>
    /// Reads a monitor's rectangles through user32.
    /// </summary>
    public class MonitorInfoProviderImpl
    {
        public bool GetMonitorInfo(IntPtr hMon, ref TransparentNBMonitorInfo.MONITORINFOEX monitorInfo)
        {
            monitorInfo.cbSize = Marshal.SizeOf(typeof(TransparentNBMonitorInfo.MONITORINFOEX));
            return NativeInteropMethods.GetMonitorInfo(hMon, ref monitorInfo);
        }
    }
}
