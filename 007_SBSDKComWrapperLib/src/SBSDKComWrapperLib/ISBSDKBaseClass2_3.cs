#pragma warning disable 1591

namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;
    
    [Guid("2259FEF6-A594-479C-954A-64DF3399AF08")]
    [TypeIdentifier()]
    [ComImport()]
    public interface ISBSDKBaseClass2_3
    {

        [DispId(2)]
        void SBSDKAttachWithMsgWnd([In()] int hWnd, [In()] bool bSendXMLAnnotations, [In()] int hWndProcessData);

        [DispId(3)]
        void SBSDKDetach([In()] int hWnd);

        [DispId(5)]
        void SBSDKProcessData();

        [DispId(12)]
        bool SBSDKIsABoardConnected();

        [DispId(20)]
        void SBSDKSetSendMouseEvents([In()] int hAttachedWnd, [In()] _SBCSDK_MOUSE_EVENT_FLAG iTools, [In()] int iPointerID);

        [DispId(21)]
        void SBSDKSetSendXMLToolChanges([In()] bool bSendXMLToolChanges);

        [DispId(36)]
        void SBSDKSendMultiPointContacts([In()] bool bOn);

        /// <summary>
        /// Fills in one contact's data per call, chosen by iIndex, with every value returned
        /// through an out parameter.
        /// </summary>
        [DispId(37)]
        void SBSDKGetContactData(
            [In()] int iIndex,
            out int hWnd,
            out _SBCSDK_CONTACT_STATE iState,
            out int lTimeStamp,
            out int iId,
            out float fX,
            out float fY,
            out float fVelocityX,
            out float fVelocityY,
            out float fWidth,
            out float fHeight,
            out float fPCAAngle,
            out float fIntensity,
            out float fPCAWidth,
            out float fPCAHeight);

        [DispId(38)]
        void SBSDKSendGestures([In()] int hWnd, [In()] _SBCSDK_GESTURE_EVENT_FLAG iFlag, [In()] int iBoardNumber);

        [DispId(43)]
        byte SBSDKGetBoardModelNumber([In()] int iBoardNumber);
    }
}
