/*
 * Contact states numbered implicitly from 0 (none) to 4 (hover), so reordering members changes the
 * values passed across COM.
 */
using System.Runtime.InteropServices;

namespace SBSDKComWrapperLib {
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_CONTACT_STATE")]
    public enum _SBCSDK_CONTACT_STATE {
        SBCSDK_CONTACT_NONE,
        SBCSDK_CONTACT_DOWN,
        SBCSDK_CONTACT_MOVE,
        SBCSDK_CONTACT_UP,
        SBCSDK_CONTACT_HOVER
    }
}
