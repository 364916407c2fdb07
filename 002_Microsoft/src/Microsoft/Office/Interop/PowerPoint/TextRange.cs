#pragma warning disable 1591

namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Reflection;
    using System.Collections;

    /// <summary>
    ///The TextRange object represents a range of text in a text frame.
    ///</summary>
    [ComImport]
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Text")]
    [GuidAttribute("9149348F-5A91-11CF-8700-00AA0060263B")]
    public interface TextRange : Collection, IEnumerable {
    
        /// <summary>
        ///Returns a <see cref='ActionSettings'/> object that contains action settings for the specified text range.
        ///</summary>
        ActionSettings ActionSettings {
            // Positions returned by the Bound properties below are floats, in the slide's
            // coordinate units.
            [DispId(2003)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    
        /// <summary>
        ///Returns the distance from the left edge of the bounding box of the specified text range to the left edge of the slide or printout.
        ///</summary>
        float BoundLeft {
            // BoundLeft and BoundTop are offsets from the slide or printout edge, so a range at 72
            // from the left and 36 down has BoundLeft 72 and BoundTop 36.
            [DispId(2006)]
            get;
        }
    
        /// <summary>
        ///Returns the distance from the top edge of the bounding box of the specified text range to the top edge of the slide or printout.
        ///</summary>
        float BoundTop {
            [DispId(2007)]
            get;
        }
    
        /// <summary>
        ///Returns the distance between the right and left edges of the bounding box of the specified text range.
        ///</summary>
        float BoundWidth {
            [DispId(2008)]
            get;
        }
    
        /// <summary>
        ///Returns the distance between the top and bottom edges of the bounding box of the specified text range.
        ///</summary>
        float BoundHeight {
            [DispId(2009)]
            get;
        }
    
        /// <summary>
        ///Returns the characters of the text in the specified text range.
        ///</summary>
        string Text {
            // DispId 0 marks Text as the default member, matching DefaultMember("Text"), so
            // late-bound access to the range without a member name reads this text.
            [DispId(0)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            // The setter marshals the string as a BSTR, the COM string type, in one direction
            // only.
            [DispId(0)]
            [param: InAttribute()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }
    }
}
