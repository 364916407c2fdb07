/*
 * Lists the contact states that SBSDKGetContactData reports for each contact. The numeric values
 * must match the SDK's because they cross COM unchanged.
 */
namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;
    
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_CONTACT_STATE")]
    public enum _SBCSDK_CONTACT_STATE
    {
        SBCSDK_CONTACT_NONE = 0,
        SBCSDK_CONTACT_DOWN = 1,
        SBCSDK_CONTACT_MOVE = 2,
        SBCSDK_CONTACT_UP = 3,
        SBCSDK_CONTACT_HOVER = 4,
    }
}
