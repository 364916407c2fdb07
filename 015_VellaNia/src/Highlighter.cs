/*
 * Draws highlighter strokes that share one WPF Path per colour, through the dictionary passed to
 * every instance. The first highlighter of a colour creates the Path and its geometry; later ones
 * reuse it and add their own figures. Each instance tracks its own figures in _pathFigures, so it
 * can add, rebuild, transform, hit-test or remove just those inside the shared geometry. The Path
 * is taken off the canvas only when the shared geometry has no figures left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Ink;

namespace VellaNia
{
    public class Highlighter : InkBase
    {
        /// <summary>
        /// Figures owned by this instance inside the shared geometry.
        /// </summary>
        private List<PathFigure> _pathFigures = new List<PathFigure>();
        private PathFigure _figure;
        private PolyLineSegment _segment;
        private PathGeometry _pathGeometry;
        /// <summary>
        /// Incremented on each construction; id keeps this instance's number.
        /// </summary>
        private static int ID = 0;
        private int id;

        /// <summary>
        /// Maps each colour to the highlighters sharing that colour's Path. The same dictionary
        /// object is handed to every instance made through NewInk.
        /// </summary>
        private Dictionary<Color, List<Highlighter>> _existingHighlighters;

        /// <summary>
        /// Joining an existing colour builds the element list from the first registered
        /// highlighter's Element; otherwise a new Path is created and registered. Either way,
        /// _pathGeometry ends up as that Path's geometry, and this is what shares the figures.
        /// </summary>
        public Highlighter(Color color, double penWidth, Dictionary<Color, List<Highlighter>> sharedHighlighters)
            : base(color, penWidth)
        {
            _existingHighlighters = sharedHighlighters;
            id = ID++;
            if (_existingHighlighters.ContainsKey(color))
            {
                _uiElements = new List<UIElement>(_existingHighlighters[color][0].Element);
                _existingHighlighters[color].Add(this);
            }
            else
            {
                Path path = new Path();
                Path contrastPath = new Path();
                PathGeometry geometry = new PathGeometry();
                PathFigureCollection figures = new PathFigureCollection();
                geometry.Figures = figures;
                path.Data = geometry;
                contrastPath.Data = geometry;

                path.Stroke = new SolidColorBrush(color);
                path.StrokeThickness = penWidth;
                path.StrokeLineJoin = PenLineJoin.Round;
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;

                // The mask path draws the same geometry in black at alpha 120 of 255, so the
                // coloured stroke shows at about 47% opacity wherever the mask covers it.
                contrastPath.Stroke = new SolidColorBrush(Color.FromArgb(120, 0, 0, 0));
                contrastPath.StrokeThickness = penWidth;
                contrastPath.StrokeLineJoin = PenLineJoin.Round;
                contrastPath.StrokeStartLineCap = PenLineCap.Round;
                contrastPath.StrokeEndLineCap = PenLineCap.Round;

                path.OpacityMask = new VisualBrush(contrastPath);

                _existingHighlighters[color] = new List<Highlighter>();
                _existingHighlighters[color].Add(this);
                _uiElements.Add(path);
            }
            _pathGeometry = (_uiElements[0] as Path).Data as PathGeometry;
        }

        /// <summary>
        /// The first point opens a figure and polyline and adds the figure to the shared geometry;
        /// later points pass through _matrix before being appended. Always returns false.
        /// </summary>
        public override bool AddPoint(Model.InkPoint point)
        {
            if (_figure == null)
            {
                _figure = new PathFigure();
                _figure.StartPoint = point.PointData;
                _segment = new PolyLineSegment();
                _figure.Segments.Add(_segment);
                base.AddPoint(point);
                _pathGeometry.Figures.Add(_figure);
                _pathFigures.Add(_figure);
            }
            else
            {
                base.AddPoint(point);
                Point pt = Extensions.Transform(_matrix, point);
                _segment.Points.Add(pt);
            }


            return false;
        }

        /// <summary>
        /// Removes only this instance's figures. Without preserveData it also forgets them and
        /// unregisters, dropping the colour key along with the last highlighter. Other highlighters
        /// may still draw through the shared Path, so the elements leave the canvas only once the
        /// geometry has no figures.
        /// </summary>
        public override void RemoveFromCanvas(Canvas canvas, bool preserveData = false)
        {
            if (canvas != null)
            {
                RemovePathFigures(preserveData);
                if (!preserveData)
                {
                    _existingHighlighters[Color].Remove(this);
                    if (_existingHighlighters[Color].Count == 0)
                    {
                        _existingHighlighters.Remove(Color);
                    }
                }
                if (_pathGeometry.Figures.Count == 0)
                {
                    foreach (UIElement x in _uiElements)
                        canvas.Children.Remove(x);
                }
            }
        }

        public override void AddToCanvas(Canvas canvas)
        {
            // Index 0 places the Path first among the canvas children, behind later children of
            // equal z-index.
            InsertToCanvas(canvas, 0);
        }

        /// <summary>
        /// An out-of-range index falls back to 0, e.g. index 5 on a canvas with 3 children inserts
        /// at 0. The shared Path is inserted only if it isn't already present, and figures kept by
        /// a preserving RemoveFromCanvas are put back.
        /// </summary>
        public override void InsertToCanvas(Canvas canvas, int index)
        {
            if (canvas != null)
            {
                int insertIndex = (index >= 0 && index < canvas.Children.Count) ? index : 0;
                foreach (UIElement x in _uiElements)
                {
                    if (!canvas.Children.Contains(x))
                        canvas.Children.Insert(insertIndex, x);
                }
                foreach (PathFigure x in _pathFigures)
                {
                    if (!_pathGeometry.Figures.Contains(x))
                        _pathGeometry.Figures.Add(x);
                }
            }
        }

        /// <summary>
        /// Points go through _matrix and are written into the existing figures in order. If the
        /// points contain more breaks than there are figures, the remaining points go into the last
        /// figure's polyline.
        /// </summary>
        public override void Transform(Matrix mat)
        {
            Matrix = mat;
            // express all points as WPF points
            Point[] pts = Extensions.ToPointArray(Points);
            // transform all of these points through the matrix

            _matrix.Transform(pts);

            // The transformed points are written back figure by figure, so the breaks between
            // strokes that RedrawPath builds are kept here.
            int f = 0;
            if (_pathFigures.Count > 0)
                _figure = _pathFigures[0];
            _segment = _figure.Segments[0] as PolyLineSegment;
            _figure.StartPoint = pts[0];
            PointCollection segPts = new PointCollection();
            for (int i = 1; i < pts.Length; i++)
            {
                if (!Points[i - 1].IsConnectedToNext && f + 1 < _pathFigures.Count)
                {
                    _segment.Points = segPts;
                    _figure = _pathFigures[++f];
                    _segment = _figure.Segments[0] as PolyLineSegment;
                    _figure.StartPoint = pts[i];
                    segPts = new PointCollection();
                }
                else
                    segPts.Add(pts[i]);
            }
            _segment.Points = segPts;
        }

        public override void ApplyTransform(Matrix mat)
        {
            // Composes the current matrix followed by mat, then applies the combined result to the
            // stored points.
            Matrix newMatrix = Matrix.Multiply(_matrix, mat);
            Transform(newMatrix);
        }

        /// <summary>
        /// Tests only this instance's figures, using the shared Path's brush and thickness, with an
        /// absolute tolerance of 20 units.
        /// </summary>
        internal override bool ValidateHitTest(Point pt)
        {
            PathGeometry hitTestPath = new PathGeometry(_pathFigures);
            return hitTestPath.StrokeContains(new Pen((_uiElements[0] as Path).Stroke, (_uiElements[0] as Path).StrokeThickness), pt, 20f, ToleranceType.Absolute);
        }

        /// <summary>
        /// With bPreserveData the list is kept, so InsertToCanvas can add the figures back.
        /// </summary>
        private void RemovePathFigures(bool bPreserveData = false)
        {
            foreach (PathFigure figure in _pathFigures)
            {
                _pathGeometry.Figures.Remove(figure);
            }
            if (!bPreserveData)
                _pathFigures.Clear();
        }

        /// <summary>
        /// Discards this instance's figures and rebuilds them from the points transformed by
        /// _matrix, starting a new figure after every point not connected to the next. The point
        /// after a break becomes that figure's start point, not a polyline point. With no points,
        /// no figures are left.
        /// </summary>
        public override bool RedrawPath()
        {
            RemovePathFigures();
            if (Points.Count == 0)
                return false;

            _figure = new PathFigure();
            _segment = new PolyLineSegment();
            _figure.Segments.Add(_segment);
            _pathGeometry.Figures.Add(_figure);
            _pathFigures.Add(_figure);
            Point[] pts = Extensions.Transform(_matrix, Points);
            _figure.StartPoint = pts[0];
            for (int i = 1; i < Points.Count; i++)
            {
                // if the path is no longer connected, need to make a new path
                if (!Points[i - 1].IsConnectedToNext)
                {
                    _figure = new PathFigure();
                    _pathGeometry.Figures.Add(_figure);
                    _pathFigures.Add(_figure);
                    _figure.StartPoint = pts[i];
                    _segment = new PolyLineSegment();
                    _figure.Segments.Add(_segment);
                }
                else
                {
                    _segment.Points.Add(pts[i]);
                }
            }
            return false;
        }

        public override InkBase NewInk()
        {
            // Passes on the same dictionary so the new stroke joins this colour's Path.
            return new Highlighter(_color, _penWidth, _existingHighlighters);
        }

        public override Stroke ToStroke()
        {
            // Marks the converted ink stroke as a highlighter in its drawing attributes.
            Stroke stroke = base.ToStroke();
            stroke.DrawingAttributes.IsHighlighter = true;
            return stroke;
        }
    }
}
