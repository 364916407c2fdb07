/*
 * Lists the modes passed to SBSDKSetSendMouseEvents for an attached window and pointer. The
 * numeric values must match the SDK's.
 */
namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;
    
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG")]
    public enum _SBCSDK_MOUSE_EVENT_FLAG
    {
        SBCME_DEFAULT = 0,
        SBCME_ALWAYS = 1,
        SBCME_NEVER = 2,
        SBCME_ALWAYS_2 = 3,
    }
}
