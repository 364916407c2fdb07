/*
 * Lists the board states returned by SBSDKGetBoardStatus, with SBC_BOARD_OPEN as zero. The numbers
 * must match the SDK's because the value crosses COM as an integer.
 */
namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;
    
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_BOARD_STATUS")]
    public enum _SBCSDK_BOARD_STATUS
    {
        SBC_BOARD_OPEN = 0,
        SBC_BOARD_CLOSED = 1,
        SBC_BOARD_DEVICE_IN_USE = 2,
        SBC_BOARD_DEVICE_NOT_FOUND = 3,
        SBC_BOARD_DEVICE_NOT_PRESENT = 4,
        SBC_BOARD_NO_DATA = 5,
        SBC_BOARD_ANALYZING_DATA = 6,
        SBC_BOARD_NOT_RESPONDING = 7,
        SBC_BOARD_DISABLED = 8,
        SBC_BOARD_USB_UNPLUGGED = 9,
    }
}
