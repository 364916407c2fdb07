/*
 * COM collection of action settings, with a count and an indexer keyed by PpMouseActivation.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.Guid("9149348C-5A91-11CF-8700-00AA0060263B")]
    public interface ActionSettings : Collection, System.Collections.IEnumerable
    {
        int Count { [System.Runtime.InteropServices.DispId(11)]get; }
        /// <summary>
        /// DispId 0 makes this the COM default member; Index picks the setting for one mouse
        /// activation kind.
        /// </summary>
        ActionSetting this[[System.Runtime.InteropServices.In()] PpMouseActivation Index] { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(0)]
        get; }
    }
}
