using System.Windows.Media;
using DraveZo;
using DraveZo.SBSDK;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VelleVio.Tests")]

namespace FenvoRo
{
    /// <summary>
    /// What a contact on the document does: scroll it (Pointer), ink it or erase its ink.
    /// </summary>
    public enum AnnotType
    {
        Pointer,
        Pen,
        Eraser,
    }

    /// <summary>
    /// The fit modes of the viewer's zoom.
    /// </summary>
    public enum ViewMode
    {
        FIT_PAGE,
        FIT_WIDTH,
    }

    /// <summary>
    /// errorType is one of SMARTDocumentErrorTypes.
    /// </summary>
    public delegate void ErrorHandler(int errorType, string message);
    public delegate void RightToLeftChangeHandler(bool bIsRightToLeft);
    public delegate void UpdateInputTypeToolChangeHandler(InputType inputType, InkTool tool);
    public delegate void OffBoardToolChangeHandler(InkTool tool);

    /// <summary>
    /// The tool one kind of input draws with on the document. Widths are in screen units; a
    /// highlighter's colour has the alpha DaltaTor.HighlighterAlpha.
    /// </summary>
    public class ViewerInkTool
    {
        public ToolType ToolType { get; set; } = ToolType.Pointer;
        public Color PenColor { get; set; } = InkTool.Black;
        public int PenWidth { get; set; } = 2;
        public int EraserWidth { get; set; } = 40;
    }
}
