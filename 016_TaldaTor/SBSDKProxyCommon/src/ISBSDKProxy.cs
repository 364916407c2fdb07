using System;
using System.Drawing;
using System.ServiceModel;

namespace SBSDKProxyCommon
{
    /// <summary>
    /// The service TaldaTor hosts: one SDK instance per client window, plus board queries.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ISBSDKProxyCallback), SessionMode = SessionMode.Required)]
    public interface ISBSDKProxy
    {
        [OperationContract]
        long CreateSBSDKInstance(int processId, SBSDKSetupOptions opts);

        [OperationContract]
        bool RegisterHWND(long instanceId, IntPtr hWnd, SBSDKWindowOptions opts);

        [OperationContract]
        bool CheckConnection(long instanceId);

        [OperationContract]
        bool HasAttachedBoard();

        [OperationContract]
        void Disconnect(long instanceId);

        [OperationContract]
        SBSDKBoardStatus GetBoardStatus(int boardId);

        [OperationContract]
        int GetBoardCount();

        [OperationContract]
        RECT GetBoardRect(int boardId);

        [OperationContract]
        void SetSBSDKTool(long instanceId, TouchInputType inputType, SBSDKToolType tool, Color color, int width, bool isHighlighter);
    }

    /// <summary>
    /// What TaldaTor sends back to a client. KeepAlive only probes that the client is still there.
    /// One-way, so no client holds up the SDK's thread.
    /// </summary>
    public interface ISBSDKProxyCallback
    {
        [OperationContract(IsOneWay = true)]
        void XMLToolChange(int iBoardNumber, string bstrXMLTool);

        [OperationContract(IsOneWay = true)]
        void ContactData(int hWnd, short iState, int lTimeStamp, int iId, float fX, float fY);

        [OperationContract(IsOneWay = true)]
        void XMLAnnotation(string xmlAnnot);

        [OperationContract(IsOneWay = true)]
        void KeepAlive();
    }
}
