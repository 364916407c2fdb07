/*
 * Mouse event flags valued 0 to 3 by position, so SBCME_ALWAYS_2 differs from SBCME_ALWAYS.
 */
using System.Runtime.InteropServices;

namespace SBSDKComWrapperLib {
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG")]
    public enum _SBCSDK_MOUSE_EVENT_FLAG {
        SBCME_DEFAULT,
        SBCME_ALWAYS,
        SBCME_NEVER,
        SBCME_ALWAYS_2
    }
}
