/*
 * COM interface for a shape's animation settings: how the animation advances, the advance time
 * value, and whether animation is on.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("9149348B-5A91-11CF-8700-00AA0060263B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface AnimationSettings
    {
        PpAdvanceMode AdvanceMode { [System.Runtime.InteropServices.DispId(2008)]get; [System.Runtime.InteropServices.DispId(2008)]
        [param: System.Runtime.InteropServices.In()]
        set; }
        float AdvanceTime { [System.Runtime.InteropServices.DispId(2009)]get; [System.Runtime.InteropServices.DispId(2009)]
        [param: System.Runtime.InteropServices.In()]
        set; }
        /// <summary>
        /// Animate is an MsoTriState, so true comes back as -1 (msoTrue), not 1.
        /// </summary>
        Microsoft.Office.Core.MsoTriState Animate { [System.Runtime.InteropServices.DispId(2013)]get; [System.Runtime.InteropServices.DispId(2013)]
        [param: System.Runtime.InteropServices.In()]
        set; }
    }
}
