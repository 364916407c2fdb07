/*
 * Embedded interop enum telling whether a freeform path segment is straight (0) or curved (1).
 */
namespace Microsoft.Office.Core
{
    [System.Runtime.InteropServices.TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoSegmentType")]
    public enum MsoSegmentType : int
    {
        msoSegmentLine = 0,
        msoSegmentCurve = 1,
    }
}
