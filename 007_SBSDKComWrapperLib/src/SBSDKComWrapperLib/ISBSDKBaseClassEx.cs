/*
 * Declares a second COM interface for per-board queries: the board count, the board a pointer
 * belongs to, a board's status and its display rectangle, each keyed by board number.
 */
#pragma warning disable 1591

namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;
    
    [Guid("54EE21D3-6D4B-473B-BB82-0034DF1D2F1E")]
    [TypeIdentifier()]
    [ComImport()]
    public interface ISBSDKBaseClassEx
    {

        [DispId(10)]
        int SBSDKGetBoardCount();

        [DispId(12)]
        int SBSDKGetBoardNumberFromPointerID([In()] int iPointerID);

        [DispId(23)]
        _SBCSDK_BOARD_STATUS SBSDKGetBoardStatus([In()] int iBoardNumber);

        [DispId(28)]
        bool SBSDKGetBoardDisplayRectangle([In()] int iBoardNumber, out int piTop, out int piLeft, out int piBottom, out int piRight);

    }
}
