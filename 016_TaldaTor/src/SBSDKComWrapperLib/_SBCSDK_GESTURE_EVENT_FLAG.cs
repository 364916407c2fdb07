/*
 * Gesture event flags with implicit values from 0 (default) to 4 (send none), so inserting or
 * reordering members shifts every later value.
 */
using System.Runtime.InteropServices;

namespace SBSDKComWrapperLib {
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_GESTURE_EVENT_FLAG")]
    public enum _SBCSDK_GESTURE_EVENT_FLAG {
        SBC_GEF_DEFAULT,
        SBC_GEF_SEND_THROUGH_SDK,
        SBC_GEF_SEND_THROUGH_OS,
        SBC_GEF_SEND_ALL_THROUGH_SDK,
        SBC_GEF_SEND_NONE
    }
}
