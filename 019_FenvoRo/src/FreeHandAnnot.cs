using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using pdftron.PDF;
using VellaNia;
using VellaNia.Model;
using VellaNia.Tools;
using System.Threading;
using Point = System.Windows.Point;

namespace FenvoRo
{
    /// <summary>
    /// Holds one page's ink in two forms. _all_strokes keeps AnnotStroke objects in page
    /// coordinates, and _inkStrokes keeps on-screen InkBase objects in scrolled canvas coordinates.
    /// ConvertInkStrokesToAnnostrokes and DrawAnnots each rebuild one list from the other.
    /// </summary>
    class FreeHandAnnot
    {
        private System.Windows.Controls.Canvas _canvas;

        private List<Point> _eraserPath = null;
        private List<Point> _previousEraserPath = null;
        private VellaNia.Tools.EraserTool _eraserTool = null;
        private bool _contactDown = false;

        /// <summary>
        /// Only AnnotStroke objects go in here, because every reader casts each entry to that type.
        /// </summary>
        private ArrayList _all_strokes = new ArrayList();
        private List<InkBase> _inkStrokes = new List<InkBase>();
        private readonly Dictionary<int, AnnotStroke> _active_strokes = new Dictionary<int, AnnotStroke>();

        /// <summary>
        /// A set, so a stroke touched by several eraser moves is split only once.
        /// </summary>
        HashSet<VellaNia.InkBase> _modifiedStrokes = new HashSet<InkBase>();

        public int PageNum { get; set; }

        public List<Point> EraserPath { get { return _eraserPath; } set { _eraserPath = value; } }

        public List<Point> PreviousEraserPath { get { return _previousEraserPath; } set { _previousEraserPath = value; } }

        public VellaNia.Tools.EraserTool EraserTool
        {
            get { return _eraserTool; }
        }

        private ElementBuilder _builder = new ElementBuilder();	// Used to build PDF Elements.
        private ElementWriter _writer = new ElementWriter();	// Used write PDF Elements to PDF.

        public FreeHandAnnot(System.Windows.Controls.Canvas canvas)
        {
            this._canvas = canvas;
        }

        public bool HasStrokes()
        {
            return _all_strokes.Count > 0;
        }

        public void AddStroke(AnnotStroke stroke, int originalStrokeId)
        {
            _all_strokes.Add(stroke);
            _inkStrokes.Add(stroke.InkComponent);
        }

        public void AddActiveStroke(int pointId, AnnotStroke stroke)
        {
            // Dictionary.Add throws on an id that is already active, so call RemoveActiveStroke
            // for that id first.
            _active_strokes.Add(pointId, stroke);
        }

        public void RemoveActiveStroke(int pointId)
        {
            AnnotStroke stroke;
            // Removing an id that is not active does nothing.
            if (_active_strokes.TryGetValue(pointId, out stroke))
            {
                _active_strokes.Remove(pointId);
            }
        }

        public AnnotStroke GetActiveStroke(int pointId)
        {
            AnnotStroke stroke;
            if (_active_strokes.TryGetValue(pointId, out stroke))
            {
                return stroke;
            }
            return null;
        }

        /// <summary>
        /// Compares by reference and scans every active contact.
        /// </summary>
        public bool IsActiveStroke(AnnotStroke stroke)
        {

            foreach (KeyValuePair<int, AnnotStroke> activeStroke in _active_strokes)
            {
                if (activeStroke.Value == stroke)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Stop existing strokes based on supplied parameters
        /// </summary>
        /// <remarks>
        /// Currently this method is only being used for the smart board utility (previously it was also being used
        /// for erasing in the desktop viewer (solely), but now all erasing is done using the ERASE_STROKE
        /// action code).
        /// </remarks>
        /// <param name="ptStart">External location of erasing gesture</param>
        /// <param name="eraseWidth">Width used when scanning for strokes (should match the drawing width used in desktop notebook)</param>
        /// <returns>List of ink strokes that will be erased</returns>
        internal List<InkBase> StartErasing(Point ptStart, int eraseWidth)
        {
            EraserPath = new List<Point>();
            EraserPath.Add(ptStart);
            // Integer division, so an eraseWidth of 9 gives 4.
            int width = eraseWidth / 2;
            // A new tool is built for each gesture, so every StartErasing begins a fresh session.
            _eraserTool = new EraserTool(_inkStrokes, width);
            if (_eraserTool != null)
            {
                // Continue and End return null unless a start came first and no end has followed.
                _contactDown = true;
                return _eraserTool.EraserStart(new InkPoint(ptStart));
            }
            return null;
        }

        /// <summary>
        /// Continue erasing based on supplied parameters
        /// </summary>
        /// <remarks>
        /// Currently this method is only being used for the smart board utility (previously it was also being used
        /// for erasing in the desktop viewer (solely), but now all erasing is done using the ERASE_STROKE
        /// action code).
        /// </remarks>
        /// <param name="point">the next place in the eraser's gesture</param>
        /// <returns>List of ink strokes that will be erased</returns>
        internal List<InkBase> ContinueErasing(Point point)
        {
            if (_contactDown && _eraserTool != null)
            {
                EraserPath.Add(point);
                return _eraserTool.EraserMove(new InkPoint(point));
            }
            return null;
        }

        /// <summary>
        /// End a erasing session based on supplied parameters
        /// </summary>
        /// <remarks>
        /// Currently this method is only being used for the smart board utility (previously it was also being used
        /// for erasing in the desktop viewer (solely), but now all erasing is done using the ERASE_STROKE
        /// action code).
        /// </remarks>
        /// <param name="point">last point in the eraser's gesture</param>
        internal List<InkBase> EndErasing(Point point)
        {
            if (_contactDown && _eraserTool != null)
            {
                EraserPath.Add(point);
                // Copied so this gesture survives the next StartErasing, which replaces
                // EraserPath.
                _previousEraserPath = new List<Point>(_eraserPath);
                _contactDown = false;
                return _eraserTool.EraserEnd(new InkPoint(point));
            }
            return null;
        }

        /// <summary>
        /// Draw annotations in coordinates converted to the current canvas
        /// </summary>
        public void DrawAnnots(SMARTPDFViewer pdfViewer, int pageNum, double zoom)
        {
            if (pdfViewer == null)
                return;

            double x = 0;
            double y = 0;

            // Scroll offsets are read once and added to every screen point. For example, a screen
            // point (100,50) with a horizontal scroll of 300 becomes the ink point (400,50).
            // ConvertInkStrokesToAnnostrokes subtracts the same offsets.
            double scrollViewerVScrollPos = pdfViewer.GetVScrollPos();
            double scrollViewerHScrolllPos = pdfViewer.GetHScrollPos();

            // Cleared first so the list ends up holding exactly the redrawn strokes. Strokes with
            // no page points are skipped below and drop out of the on-screen list.
            _inkStrokes.Clear();

            for (int j = 0; j < _all_strokes.Count; ++j)
            {
                AnnotStroke stroke = (AnnotStroke)_all_strokes[j];
                int count = stroke.PagePoints.Count;
                if (count == 0)
                    continue;

                // Remove the original path from the canvas
                stroke.InkComponent.RemoveFromCanvas(pdfViewer.GetCanvas(), false);

                // Rebuild with a new canvas
                stroke.RebuildPath(zoom);

                for (int i = 0; i < count; ++i)
                {
                    Point point = stroke.PagePoints[i];
                    x = point.X;
                    y = point.Y;

                    //convert page points to screen points
                    pdfViewer.ConvPagePtToScreenPt(ref x, ref y, pageNum);

                    // The last point goes through CompleteStroke and all others through AddPoint,
                    // so a one-point stroke only gets CompleteStroke.
                    if (i == (count - 1))
                        stroke.InkComponent.CompleteStroke(new InkPoint(x + scrollViewerHScrolllPos, y + scrollViewerVScrollPos));
                    else
                        stroke.InkComponent.AddPoint(new InkPoint(x + scrollViewerHScrolllPos, y + scrollViewerVScrollPos));
                }
                // Calling this will create a new path with updated points that can then be added to the canvas.
                stroke.InkComponent.AddToCanvas(pdfViewer.GetCanvas());

                _inkStrokes.Add(stroke.InkComponent);
            }
        }

        /// <summary>
        /// Update display elements for the ink that was previously erased
        /// </summary>
        /// <param name="modifiedStrokes">List of modified ink strokes</param>
        /// <remarks>
        /// Since after being erased the ink picture for the stroke behind is not very good, redraw
        /// each of the strokes that was supplied.
        /// </remarks>
        public void UpdateInkDislayElememts(List<InkBase> modifiedStrokes)
        {
            // modifiedStrokes must not be null.
            foreach (InkBase stroke in modifiedStrokes)
            {
                stroke.RedrawPath();
            }
        }

        public void AddToModifiedStrokes(IEnumerable<InkBase> strokes)
        {
            if (strokes == null) return;
            foreach (VellaNia.InkBase ink in strokes)
            {
                _modifiedStrokes.Add(ink);
            }
        }

        public void SplitInkAnnotations()
        {
            // The loop changes _inkStrokes and the canvas but not _modifiedStrokes, so enumerating
            // the set stays valid. The set is cleared afterwards so no stroke is split twice.
            foreach (VellaNia.InkBase ink in _modifiedStrokes)
            {
                List<VellaNia.InkBase> splittedStrokes = ink.SplitAnnotation();
                foreach (VellaNia.InkBase strokeToInsert in splittedStrokes)
                {
                    // Pieces are inserted while the original is still on the canvas, so its index
                    // can still be found.
                    InsertStrokeElement(ink, strokeToInsert);
                }
                // Must come after the inserts, or IndexOf would no longer find the original's
                // element.
                RemoveStroke(ink);
                // Pieces with no points stay out of _inkStrokes.
                AddStrokes(splittedStrokes);
            }

            _modifiedStrokes.Clear();
        }

        private void InsertStrokeElement(VellaNia.InkBase stroke, InkBase strokeToInsert)
        {
            if (strokeToInsert != null)
            {
                IEnumerable<UIElement> elements = stroke != null ? stroke.Element : null;
                // The result is -1 when the original has no elements or its first element is not
                // on _canvas.
                int currentPosition = (elements != null) ? _canvas.Children.IndexOf(elements.ElementAt(0)) : -1;

                //Write the splitted strokes to the same position of original stroke
                strokeToInsert.InsertToCanvas(_canvas, currentPosition);
            }
        }

        private void RemoveStroke(VellaNia.InkBase stroke)
        {
            if (stroke == null) return;
            bool isLocked = false;
            try
            {
                // The ref flag lets the finally block release only a lock that was actually taken.
                Monitor.Enter(_inkStrokes, ref isLocked);
                _inkStrokes.Remove(stroke);
                stroke.RemoveFromCanvas(_canvas, false);
            }
            finally
            {
                if (isLocked)
                    Monitor.Exit(_inkStrokes);
            }
        }

        private void AddStrokes(List<InkBase> newStrokes)
        {
            foreach (InkBase stroke in newStrokes)
            {
                if (stroke.Points.Count > 0)
                    _inkStrokes.Add(stroke);
            }
        }

        /// <summary>
        /// Discards the previous AnnotStrokes. Each new one shares its InkBase with _inkStrokes.
        /// </summary>
        public void ConvertInkStrokesToAnnostrokes(SMARTPDFViewer pdfViewer)
        {
            _all_strokes.Clear();

            AnnotStroke stroke;
            double physicalWidth = 0;

            foreach (InkBase ink in _inkStrokes)
            {
                stroke = new AnnotStroke(ink.Color, ink.PenWidth);

                // The ink being created at this point isn't annotated, instead it is a newly drawn stroke
                // that is being treated as an annotation.  Since the width of the stroke depends on the zoom
                // level, save a constant size that can be used for when saving the stroke.  The physical
                // annotation width is used to set the annotation width (saved here so it can be referenced
                // during a save operation).
                physicalWidth = ink.PenWidth / pdfViewer.GetZoom();   // Based on current zoom scale factor (1 if 100%)
                // check the color has transparency:
                int alpha = ink.Color.A;

                // Alpha of 80 is "magik" for: highlighter strokes
                if (alpha == 80)
                {
                    //highlighter has a more restricted width
                    if (physicalWidth < 20.0)
                    {
                        // Highlighter example: a pen width of 30 at zoom 2 gives 15, which is
                        // under 20, so 30 is kept.
                        stroke.PhysicalPenWidth = ink.PenWidth;
                    }
                    else
                    {
                        stroke.PhysicalPenWidth = physicalWidth;
                    }
                }
                else
                {
                    // Example: a pen width of 3 at zoom 2 gives 1.5, which is under 2, so 3 is
                    // stored.
                    if (physicalWidth < 2.0)
                    {
                        stroke.PhysicalPenWidth = ink.PenWidth;
                    }
                    else
                    {
                        stroke.PhysicalPenWidth = physicalWidth;
                    }
                }

                stroke.InkComponent = ink;

                double x;
                double y;
                foreach (InkPoint point in ink.Points)
                {
                    // This is the inverse of DrawAnnots. It converts with PageNum, so PageNum must
                    // name this page before the call.
                    x = point.X - pdfViewer.GetHScrollPos();
                    y = point.Y - pdfViewer.GetVScrollPos();
                    pdfViewer.ConvScreenPtToPagePt(ref x, ref y, PageNum);
                    stroke.AddPagePoint(new Point(x, y));
                }

                _all_strokes.Add(stroke);
            }
        }

        /// <summary>
        /// Flattening Annotations: We add / integrate the annotations into the PDF document.
        /// </summary>
        public void WriteAnnotsToPDFPage(SMARTPDFViewer pdfViewer, pdftron.PDF.Page page, bool bClearAnnot = true)
        {
            // Begin must pair with the End below. Resetting the builder keeps no path state from
            // earlier use.
            _writer.Begin(page);		// begin writing to this page
            _builder.Reset();	// reset the Path

            // calculate the modification of the transformation matrix based on rotation and mirror:
            pdftron.Common.Matrix2D defaultMatrix = page.GetDefaultMatrix();
            // Matrix2D's a, b, c, d, h, v map onto WPF's M11, M12, M21, M22, OffsetX, OffsetY. An
            // identity matrix leaves points untouched.
            System.Windows.Media.Matrix matrix = new System.Windows.Media.Matrix(defaultMatrix.m_a, defaultMatrix.m_b, defaultMatrix.m_c, defaultMatrix.m_d, defaultMatrix.m_h, defaultMatrix.m_v);

            double x;
            double y;
            for (int j = 0; j < _all_strokes.Count; ++j)
            {
                AnnotStroke stroke = (AnnotStroke)_all_strokes[j];
                int count = stroke.PagePoints.Count;
                if (count == 0)
                    continue;

                _builder.PathBegin();
                for (int i = 0; i < count; ++i)
                {
                    Point point;
                    point = stroke.PagePoints[i];

                    // transform the coordinates based on rotation and mirror:
                    if (!matrix.IsIdentity)
                    {
                        point = matrix.Transform(stroke.PagePoints[i]);
                    }

                    x = point.X;
                    y = point.Y;
                    // A one-point stroke produces a path with only a MoveTo.
                    if (i == 0)
                        _builder.MoveTo(x, y);
                    else
                        _builder.LineTo(x, y);
                }

                Element path = _builder.PathEnd();
                path.SetPathFill(false);
                path.SetPathStroke(true);

                GState gs = path.GetGState();
                gs.SetStrokeColorSpace(pdftron.PDF.ColorSpace.CreateDeviceRGB());

                Color penColor = stroke.PenColor;
                // WPF bytes become the PDF 0 to 1 range, so R=255 gives 1.0. Alpha is dropped here
                // and handled through opacity instead.
                gs.SetStrokeColor(new ColorPt(penColor.R / 255.0, penColor.G / 255.0, penColor.B / 255.0));
                int alpha = penColor.A;
                // Alpha 80 must match the highlighter test in ConvertInkStrokesToAnnostrokes.
                if (alpha == 80)
                {
                    gs.SetStrokeOpacity(0.3D);  // Annotate in 30% opacity (70% transparent)
                }
                else
                {
                    gs.SetStrokeOpacity(1.0D);  // Annotate in 100% opacity (0% transparent)
                }

                // Example: a physical width of 3 gives a line width of 2.79.
                gs.SetLineWidth(stroke.PhysicalPenWidth * 0.93);     // Annotation width (based on Zoom scale factor)
                gs.SetLineCap(GState.LineCap.e_round_cap);      // Round stroke tip
                gs.SetLineJoin(GState.LineJoin.e_round_join);   // Round stroke bend

                _writer.WriteElement(path);	// Write our line to the content list of the current PDF page.
            }
            // Writing is finished before clearing, so passing false keeps the strokes for another
            // write.
            _writer.End();
            // Save clearing ink strokes annotations type option to correct the V.6950CL.00002.FC39 defect.
            if (bClearAnnot)
            {
                CleanAllDrawing();
            }
        }

        public void CleanAllDrawing()
        {
            // If either list is empty, neither list is cleared and nothing is removed from the
            // canvas.
            if (_inkStrokes == null || _all_strokes == null || _inkStrokes.Count == 0 || _all_strokes.Count == 0)
                return;

            foreach (InkBase ink in _inkStrokes)
            {
                ink.RemoveFromCanvas(_canvas, false);
            }
            _inkStrokes.Clear();
            _all_strokes.Clear();
        }
    }
}
