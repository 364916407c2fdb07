/*
 * Office line dash style codes as an embedded interop enum, matched to the type library enum by
 * the GUID and full name in TypeIdentifierAttribute.
 */
namespace Microsoft.Office.Core
{
    [System.Runtime.InteropServices.TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoLineDashStyle")]
    public enum MsoLineDashStyle : int
    {
        /// <summary>
        /// The negative value reports a mixed state rather than a drawable style.
        /// </summary>
        msoLineDashStyleMixed = -2,
        msoLineSolid = 1,
        msoLineSquareDot = 2,
        msoLineRoundDot = 3,
        msoLineDash = 4,
        msoLineDashDot = 5,
        msoLineDashDotDot = 6,
        msoLineLongDash = 7,
        msoLineLongDashDot = 8,
        msoLineLongDashDotDot = 9,
        msoLineSysDash = 10,
        msoLineSysDot = 11,
        msoLineSysDashDot = 12,
    }
}
