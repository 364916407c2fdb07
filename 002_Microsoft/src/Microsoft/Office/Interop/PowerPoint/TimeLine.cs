#pragma warning disable 1591

namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    ///The TimeLine object represents a timeline on a slide.
    ///</summary>
    [ComImport]
    [GuidAttribute("914934DC-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifierAttribute()]
    public interface TimeLine {
    
        /// <summary>
        ///Returns a <see cref='Sequences'/> object that represents the collection of interactive sequences in a presentation.
        ///</summary>
        Sequences InteractiveSequences {
            // Only interactive sequences are exposed here, and the collection is reached through
            // this getter alone.
            [DispId(2004)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    }
}
