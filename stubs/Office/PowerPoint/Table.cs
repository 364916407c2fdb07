// Stand-in for PowerPoint's tables (Microsoft.Office.Interop.PowerPoint Table, Rows, Row, CellRange,
// Cell), implementing 002's Table interface. Plain state: rows of cells, each cell with its shape.
using Microsoft.Office.Core;
using OfficeStubs;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class TableClass : Table
    {
        public Rows Rows { get; } = new Rows();

        internal TableClass(int rows, int columns)
        {
            for (int r = 0; r < rows; r++)
                Rows.Items.Add(new Row(columns));
        }

        public Cell Cell(int Row, int Column) { return Rows[Row].Cells[Column]; }
    }

    public class Rows : StandInCollection<Row> { }

    public class Row
    {
        public readonly CellRange Cells = new CellRange();

        internal Row(int columns)
        {
            for (int c = 0; c < columns; c++)
                Cells.Items.Add(new Cell());
        }
    }

    public class CellRange : StandInCollection<Cell> { }

    public class Cell
    {
        public readonly Shape Shape = new Shape(MsoShapeType.msoAutoShape);
    }
}
