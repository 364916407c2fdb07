/*
 * Office tri-state Boolean where true is -1, as in COM's VARIANT_TRUE, so compare against msoTrue
 * rather than 1.
 */
namespace Microsoft.Office.Core
{
    [System.Runtime.InteropServices.TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoTriState")]
    public enum MsoTriState : int
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateToggle = -3,
        msoTriStateMixed = -2,
    }
}
