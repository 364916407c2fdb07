using System;
using System.ServiceModel;
using DraveZo;

namespace ObtaDor
{
    /// <summary>
    /// The contract of the VelleVioPrivilegedAccess helper process, which PrivilegedAccessClient
    /// calls over a named pipe. WCF needs distinct operation names, hence SendMouseInput_Drawing.
    /// </summary>
    [ServiceContract]
    public interface IPrivilegedAccess
    {
        [OperationContract]
        System.Windows.Rect GetWindowRectEx(IntPtr hWnd);
        [OperationContract]
        bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, NativeInteropMethods.SetWindowPosFlags uFlags);
        [OperationContract]
        void SendTextInput(string s);
        [OperationContract]
        void SendMouseInput_Drawing(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen);
        [OperationContract]
        void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen);
        [OperationContract]
        bool IsWow64Process(int processId);
        [OperationContract]
        bool MoveToTopOfZOrder(IntPtr hWnd);
    }
}
