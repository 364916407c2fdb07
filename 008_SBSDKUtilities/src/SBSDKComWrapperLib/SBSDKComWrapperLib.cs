using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace SBSDKComWrapperLib
{
    /// <summary>
    /// Values are in declaration order starting at 0, so CONTACT_DOWN is 1. This matches
    /// ContactType.SBCSDK_CONTACT_DOWN in Delegates.cs.
    /// </summary>
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_CONTACT_STATE")]
    public enum _SBCSDK_CONTACT_STATE
    {
        SBCSDK_CONTACT_NONE,
        SBCSDK_CONTACT_DOWN,
        SBCSDK_CONTACT_MOVE,
        SBCSDK_CONTACT_UP,
        SBCSDK_CONTACT_HOVER,
    } ;

    /// <summary>
    /// Local COM type that identifies the interface by GUID. Dispatch ids and parameter order must
    /// stay as declared for the COM binding to match.
    /// </summary>
    [ComImport(), 
    TypeIdentifier(), 
    Guid("54EE21D3-6D4B-473B-BB82-0034DF1D2F1E")]
    public interface ISBSDKBaseClassEx
    {
        [DispId(10)]
        int SBSDKGetBoardCount();


        [DispId(23)]

        _SBCSDK_BOARD_STATUS SBSDKGetBoardStatus([In]int iBoardNumber);

        /// <summary>
        /// The out parameters come in the order top, left, bottom, right, not in x/y order.
        /// </summary>
        [DispId(28)]
        bool SBSDKGetBoardDisplayRectangle([In] Int32 iBoardNumber, out Int32 piTop, out Int32 piLeft, out Int32 piBottom, out Int32 piRight);
    }


    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_BOARD_STATUS")]
    // The SBSDKComWrapper is obsolete, but has been left for legacy reasons incase customers used it. Please use SBSDKProxy
    public enum _SBCSDK_BOARD_STATUS
    {
        SBC_BOARD_OPEN,
        SBC_BOARD_CLOSED,
        SBC_BOARD_DEVICE_IN_USE,
        SBC_BOARD_DEVICE_NOT_FOUND,
        SBC_BOARD_DEVICE_NOT_PRESENT,
        SBC_BOARD_NO_DATA,
        SBC_BOARD_ANALYZING_DATA,
        SBC_BOARD_NOT_RESPONDING,
        SBC_BOARD_DISABLED,
        SBC_BOARD_USB_UNPLUGGED
    }

    /// <summary>
    /// Delegate with the same signature as Proxy _ISBSDKBaseClass2_2Events_OnXMLToolChangeEventHandler
    /// Deprecated, but kept in place for backwards compatibility
    /// </summary>
    /// <param name="iBoardNumber"></param>
    /// <param name="bstrXMLTool"></param>
    /// <remarks>Signature must not be changed!</remarks>
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_2Events_OnXMLToolChangeEventHandler")]
    // The SBSDKComWrapper is obsolete, but has been left for legacy reasons incase customers used it. Please use SBSDKProxy
#pragma warning disable 618
    public delegate void _ISBSDKBaseClass2_2Events_OnXMLToolChangeEventHandler([In] Int32 iBoardNumber,
                                                                              [In, MarshalAs(UnmanagedType.BStr)]String bstrXMLTool);
#pragma warning restore 618

    /// <summary>
    /// Delegate with the same signature as Proxy _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler
    /// Deprecated, but kept in place for backwards compatibility
    /// </summary>
    /// <param name="bstrXMLAnnotation"></param>
    /// <remarks>Signature must not be changed!</remarks>
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler")]
    public delegate void _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler([In, MarshalAs(UnmanagedType.BStr)]String bstrXMLAnnotation);
}
