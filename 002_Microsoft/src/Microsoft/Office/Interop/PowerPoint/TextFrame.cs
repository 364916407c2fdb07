#pragma warning disable 1591

namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    using Microsoft.Office.Core;

    /// <summary>
    ///The TextFrame object contains  all the text for a shape
    ///</summary>
    [ComImport]
    [GuidAttribute("91493484-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifierAttribute()]
    public interface TextFrame {
    
        /// <summary>
        ///Returns MsoTriState.msoTrue if there's text in the text range. Read-only.
        ///</summary>
        MsoTriState HasText {
            // HasText is an MsoTriState, so test it against msoTrue, and check it before reading
            // TextRange on shapes that may hold no text.
            [DispId(2003)]
            get;
        }
    
        /// <summary>
        ///Returns a <see cref='TextRange'/> object that represents the text.
        ///</summary>
        TextRange TextRange {
            // The returned TextRange is an interface wrapper over the frame's live text, so edits
            // made through it change the shape.
            [DispId(2004)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    }
}
