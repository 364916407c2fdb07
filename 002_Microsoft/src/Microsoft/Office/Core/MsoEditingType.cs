/*
 * Integer codes for freeform node editing. The enum is embedded locally and matched to the Office
 * core type library enum by the GUID and full name in TypeIdentifierAttribute.
 */
namespace Microsoft.Office.Core
{
    [System.Runtime.InteropServices.TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoEditingType")]
    public enum MsoEditingType : int
    {
        msoEditingAuto = 0,
        msoEditingCorner = 1,
        msoEditingSmooth = 2,
        msoEditingSymmetric = 3,
    }
}
