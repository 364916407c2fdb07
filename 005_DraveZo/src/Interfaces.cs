using System;
using System.Drawing;
using System.Text;
using System.Windows.Threading;
using Microsoft.Win32;

namespace DraveZo
{
    /// <summary>
    /// The Win32 calls NativeInterop forwards, so callers can hand in another implementation.
    /// </summary>
    public interface INativeInterop
    {
        int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
        IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, NativeInteropDefinitions.WinEventDelegateProc lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);
        bool IsIconic(IntPtr hwnd);
        bool IsWindowVisible(IntPtr hwnd);
        bool IsZoomed(IntPtr hwnd);
        IntPtr GetForegroundWindow();
        void UnhookWinEvent(IntPtr hHook);
        bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);
        bool SystemParametersInfo(NativeInteropMethods.SetSysParamFlags uiAction, UInt32 uiParam, ref UInt32 pvParam, NativeInteropMethods.SetSysParamFlags fWinIni);
        bool GetWindowRect(IntPtr hwnd, out RECT rc);
        bool AllowSetForegroundWindow(uint dwProcessId);
        bool SetForegroundWindow(IntPtr hwnd);
        bool BringWindowToTop(IntPtr hwnd);
        IntPtr WindowFromPoint(Point point);
        int PhysicalToLogicalPoint(IntPtr hWnd, ref Point pt);
        int LogicalToPhysicalPoint(IntPtr hWnd, ref Point pt);
        bool GetClientRect(IntPtr hwnd, ref RECT lpRect);
        bool ClientToScreen(IntPtr hWnd, ref Point lpPoint);
        bool ScreenToClient(IntPtr hWnd, ref Point lpPoint);
        IntPtr GetWindow(IntPtr hWnd, NativeInteropMethods.GetWindow_Cmd uCmd);
        IntPtr GetParent(IntPtr hWnd);
        bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, Int32 X, Int32 Y, Int32 cx, Int32 cy, NativeInteropMethods.SetWindowPosFlags uFlags);
    }

    public interface IMonitor
    {
        System.Windows.Rect GetMonitorRectEx(System.Windows.Point point);
        System.Windows.Rect GetMonitorRectPixelsEx(System.Windows.Point point);
    }

    public interface IOSUtilities
    {
        bool IsWinXP();
        bool IsWinVista();
        bool IsWin7();
        bool IsWin8();
        string GetWinVersionString();
    }

    public interface IInvoker
    {
        DispatcherOperation ExecBeginInvoke(Delegate method, params object[] args);
        object ExecInvoke(Delegate method, params object[] args);
    }

    public interface IDPISource
    {
        System.Windows.Media.Matrix GetDPIForVisual(System.Windows.Media.Visual visual);
    }

    public interface IVelleVioProcess
    {
        int SessionId { get; }
        string ProcessName { get; }
        IVelleVioProcess GetCurrentProcess();
        IVelleVioProcess[] GetProcesses();
    }

    /// <summary>
    /// Registry access; a null or empty subKey reads the key itself.
    /// </summary>
    public interface IRegistry
    {
        object GetSetting(RegistryHive hive, string key, string subKey, string value);
        object GetSettings(RegistryHive hive, string key, string subKey);
        void SetSetting(RegistryHive hive, string key, string subKey, string value, object data);
    }
}
