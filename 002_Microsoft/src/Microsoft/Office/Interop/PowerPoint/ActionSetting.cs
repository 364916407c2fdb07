/*
 * COM interface for one PowerPoint action setting: its read-write action type, plus read-only
 * access to the hyperlink and sound effect it uses. The DispId attributes bind each accessor to
 * the member's dispatch ID. Interface results are marshaled as COM interface pointers.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("9149348D-5A91-11CF-8700-00AA0060263B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface ActionSetting
    {
        PpActionType Action { [System.Runtime.InteropServices.DispId(2003)]get; [System.Runtime.InteropServices.DispId(2003)]
        [param: System.Runtime.InteropServices.In()]
        set; }
        Hyperlink Hyperlink { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(2008)]
        get; }
        SoundEffect SoundEffect { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(2009)]
        get; }
    }
}
