/*
 * Declares COM interop interfaces for the board SDK. The first has fixed dispatch IDs for
 * attaching a window, pumping pending data, choosing mouse, gesture and multi-touch modes, setting
 * tool XML and reading contacts. The second is an IDispatch event interface through which the SDK
 * delivers XML annotations, tool changes and contact counts. The count passed to
 * OnMultiPointContact gives the indexes, 0 to count minus one, that SBSDKGetContactData is then
 * read with. TypeIdentifier marks both as embedded types matched by GUID.
 */
namespace SBSDKComWrapperLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("2259FEF6-A594-479C-954A-64DF3399AF08"), TypeIdentifier]
    public interface ISBSDKBaseClass2_3
    {
        [DispId(2)]
        void SBSDKAttachWithMsgWnd([In] int hWnd, [In] bool bSendXMLAnnotations, [In] int hWndProcessData);
        [DispId(3)]
        void SBSDKDetach([In] int hWnd);
        [DispId(5)]
        void SBSDKProcessData();
        [DispId(12)]
        bool SBSDKIsABoardConnected();
        [DispId(20)]
        void SBSDKSetSendMouseEvents([In] int hAttachedWnd, [In] _SBCSDK_MOUSE_EVENT_FLAG iTools, [In] int iPointerID);
        [DispId(0x15)]
        void SBSDKSetSendXMLToolChanges([In] bool bSendXMLToolChanges);
        [DispId(0x1b)]
        void SBSDKSetToolXMLStr([In, MarshalAs(UnmanagedType.BStr)] string bstrXMLTool);
        [DispId(0x24)]
        void SBSDKSendMultiPointContacts([In] bool bOn);
        /// <summary>
        /// Fills every out value for one contact, in this fixed order; the index must be below the
        /// count from the latest contact event.
        /// </summary>
        [DispId(0x25)]
        void SBSDKGetContactData([In] int iIndex, out int hWnd, out _SBCSDK_CONTACT_STATE iState, out int lTimeStamp, out int iId, out float fX, out float fY, out float fVelocityX, out float fVelocityY, out float fWidth, out float fHeight, out float fPCAAngle, out float fIntensity, out float fPCAWidth, out float fPCAHeight);
        [DispId(0x26)]
        void SBSDKSendGestures([In] int hWnd, [In] _SBCSDK_GESTURE_EVENT_FLAG iFlag, [In] int iBoardNumber);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier, Guid("27EA596B-A82F-4BD3-B011-6E43729FC650")]
    public interface _ISBSDKBaseClass2_3Events
    {
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(7)]
        void OnXMLAnnotation([In, MarshalAs(UnmanagedType.BStr)] string bstrXMLAnnotation);
        [DispId(0x13), MethodImpl(MethodImplOptions.PreserveSig)]
        void OnXMLToolChange([In] int iBoardNumber, [In, MarshalAs(UnmanagedType.BStr)] string bstrXMLTool);
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(0x23)]
        void OnMultiPointContact([In] int iCount);
    }
}
