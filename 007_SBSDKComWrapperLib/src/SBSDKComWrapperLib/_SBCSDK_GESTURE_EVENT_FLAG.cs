/*
 * Lists the flags passed to SBSDKSendGestures, which choose whether gestures go through the SDK or
 * the operating system. The values must match the SDK's.
 */
namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;
    
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_GESTURE_EVENT_FLAG")]
    public enum _SBCSDK_GESTURE_EVENT_FLAG
    {
        SBC_GEF_DEFAULT = 0,
        SBC_GEF_SEND_THROUGH_SDK = 1,
        SBC_GEF_SEND_THROUGH_OS = 2,
        SBC_GEF_SEND_ALL_THROUGH_SDK = 3,
        SBC_GEF_SEND_NONE = 4,
    }
}
