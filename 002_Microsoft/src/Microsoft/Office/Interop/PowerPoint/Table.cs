#pragma warning disable 1591

namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    ///A <see cref='Table'/> object that represents the specified table.
    ///</summary>
    [ComImport]
    [GuidAttribute("914934C3-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifierAttribute()]
    public interface Table {
    
        /// <summary>
        ///Returns a <see cref='Rows'/> object that represents all the rows in the specified table.
        ///</summary>
        Rows Rows {
            // Rows is get-only, so rows are added or removed through the returned Rows object.
            [DispId(2004)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        ///Returns a <see cref='Cell'/> object that represents the specified cell.
        ///</summary>
        [DispId(2005)]
        [return: MarshalAsAttribute(UnmanagedType.Interface)]
        Cell Cell([InAttribute()] int Row, [InAttribute()] int Column);
    }
}
