/*
 * Builds the WPF shapes for one pen stroke and keeps them in step with its points. AddPoint turns
 * incoming points into polyline segments, holding the line back until the pointer leaves an
 * optional start marker, and CompleteStroke adds the end marker. RedrawPath later rebuilds the
 * root path's figures from the stored points and drops markers whose anchoring points are gone.
 * Transform and ApplyTransform move the whole stroke while keeping each marker's own rotation. The
 * marker Path objects sit in the same element list as the stroke paths, so dash and matrix updates
 * single them out by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VellaNia
{
    public class Ink : InkBase
    {
        /// <summary>
        /// Start and end markers are chosen separately. ArrowStart and ArrowEnd build the same
        /// upright triangle, and the direction it points comes from the rotation DrawLineCap
        /// computes.
        /// </summary>
        public enum MarkerStyle { None = 0, Square, Circle, Diamond, ArrowStart, ArrowEnd };

        /// <summary>
        /// These are the figure and polyline that receive points now. Both are replaced when the
        /// line begins and again each time the stroke is split into a new path.
        /// </summary>
        private PathFigure _activeFigure = null;
        PolyLineSegment _activeSegment = null;
        private DoubleCollection _dashArray = null;
        private MarkerStyle _markerStart = MarkerStyle.None;
        private MarkerStyle _markerEnd = MarkerStyle.None;
        /// <summary>
        /// These are the marker shapes in stroke coordinates. A null geometry means no marker is
        /// drawn at that end, and DrawLineCap and RedrawPath test for null rather than for the
        /// marker style.
        /// </summary>
        private Geometry _startGeometry = null;
        /// <summary>
        /// These are the Path elements that show the markers. UpdateDashArrays and the transform
        /// methods compare elements against these references so that markers stay undashed and keep
        /// their rotation.
        /// </summary>
        private Path _startLineCap = null;
        /// <summary>
        /// In AddPoint this is set once the line proper has begun. In RedrawPath it is reused to
        /// mean that the start cap has already been placed during the rebuild.
        /// </summary>
        private bool _strokeStarted = false;
        /// <summary>
        /// This is the centre of the start marker, recorded by CreateLineCapGeometry. It is the
        /// pivot for the start cap, and RedrawPath compares it with the current first point to tell
        /// whether the stroke's beginning changed.
        /// </summary>
        private Point _firstPoint;
        private Geometry _endGeometry = null;
        private Path _endLineCap = null;
        List<double> _dashArrayAsList = null;

        /// <summary>
        /// This holds the timestamp of the first point seen by the previous RedrawPath and starts
        /// at construction time. A first point newer than this makes RedrawPath skip rebuilding the
        /// end cap for that pass.
        /// </summary>
        long _timestamp_prev_p0 = DateTime.Now.Ticks;

        //-----------------------------------------------------------------
        // Ink()
        //
        //-----------------------------------------------------------------
        public Ink(Color color, double penWidth)
            : base(color, penWidth)
        {
            // The constructor starts with one path whose figure comes back through _activeFigure,
            // so AddPoint always has a figure to set a start point on.
            InitializePath(color, penWidth, out _activeFigure, true);
        }

        //-----------------------------------------------------------------
        // DashArray
        #region DashArray
        //
        /// <summary>
        /// The DashArray property defines the pattern of dashes and gaps that 
        /// is used for the Line, Polyline, and Polygon classes.
        /// </summary>
        //-----------------------------------------------------------------
        public DoubleCollection DashArray
        {
            get { return _dashArray; }
            set 
            { 
                _dashArray = value;
                if (_dashArray != null)
                {
                    // DashArrayList is a separate List copy, while the DoubleCollection itself is
                    // kept by reference and shared with whoever passed it in.
                    _dashArrayAsList = new List<double>(_dashArray);
                }
                // The pattern is pushed to the existing paths at once, so changing it mid-stroke
                // restyles what is already drawn.
                UpdateDashArrays();
            }
        }

        public List<double> DashArrayList
        {
            get { return _dashArrayAsList; }
        }
        #endregion // DashArray

        //-----------------------------------------------------------------
        // MarkerStart
        #region MarkerStart
        //
        /// <summary>
        /// This is not an actual Ink property!! This causes a marker to appear
        /// at the beginning of an ink object
        /// </summary>
        //-----------------------------------------------------------------
        public MarkerStyle MarkerStart
        {
            get { return _markerStart; }
            set
            {
                _markerStart = value;
            }
        }
        #endregion // MarkerStart

        //-----------------------------------------------------------------
        // MarkerEnd
        #region MarkerEnd
        //
        /// <summary>
        /// This is not an actual Ink property!! This causes a marker to appear
        /// at the end of an ink object
        /// </summary>
        //-----------------------------------------------------------------
        public MarkerStyle MarkerEnd
        {
            get { return _markerEnd; }
            set
            {
                _markerEnd = value;
            }
        }
        #endregion // MarkerEnd

        // Convert the string to the corresponding enum
        //-----------------------------------------------------------------
        // StringToMarkerStyle()
        //-----------------------------------------------------------------
        public static MarkerStyle StringToMarkerStyle(string styleString)
        {
            // Matching is a case-insensitive substring test in a fixed order, and the first name
            // found wins. For example, "square-circle" gives Square, "myArrowEnd" gives ArrowEnd,
            // and text with no known name gives None. A null string throws on ToLower, so callers
            // check IsNullOrEmpty first.
            if (styleString.ToLower().Contains("square"))
                return MarkerStyle.Square;
            if (styleString.ToLower().Contains("circle"))
                return MarkerStyle.Circle;
            if (styleString.ToLower().Contains("diamond"))
                return MarkerStyle.Diamond;
            if (styleString.ToLower().Contains("arrowstart"))
                return MarkerStyle.ArrowStart;
            if (styleString.ToLower().Contains("arrowend"))
                return MarkerStyle.ArrowEnd;
            return MarkerStyle.None;
        }

        //-----------------------------------------------------------------
        // UpdateDashArrays() 
        //
        //-----------------------------------------------------------------
        private void UpdateDashArrays()
        {
            DoubleCollection theNewArray;
            if (_dashArray != null)
            {
                theNewArray = _dashArray;
            }
            else
            {
                // With no pattern, an empty collection is assigned, which draws a solid line and
                // replaces any earlier dashes.
                theNewArray = new DoubleCollection();
            }

            foreach (UIElement element in Element)
            {
                // Only stroke paths take the pattern; the two marker paths are skipped so they
                // stay solid.
                if (element is Path && (element as Path) != _startLineCap && (element as Path) != _endLineCap) 
                (element as Path).StrokeDashArray = theNewArray;
            }
        }

        //-----------------------------------------------------------------
        // AddPoint() 
        //
        /// <summary>
        /// This method is where we create a new geometery object
        /// </summary>
        //-----------------------------------------------------------------
        public override bool AddPoint(Model.InkPoint point)
        {
            // The base class sees every point, including the ones that the start marker swallows
            // below.
            base.AddPoint(point);

            // The start marker's shape is built from the first point that arrives while a start
            // style is set, and it is centred on that point.
            if (_startGeometry == null)
            {
                if (MarkerStart != MarkerStyle.None)
                {
                    _startGeometry = CreateLineCapGeometry(CapStyle.Start, point);
                }
            }

            bool returnValueIsPath = false;
            if (_startGeometry != null)
            {
                // Points inside the marker shape, tested with a 0.01 relative tolerance, draw
                // nothing and return false. The line therefore begins at the marker's edge rather
                // than under it.
                if (_startGeometry.FillContains(point.PointData, 0.01, ToleranceType.Relative))
                {
                    return false;
                }
                else
                {
                    if (!_strokeStarted)
                    {
                        // The cap pivots on the recorded marker centre, not on the current point,
                        // and is rotated to face away from this first point outside the marker.
                        Model.InkPoint source = new Model.InkPoint(_firstPoint);
                        _startLineCap = DrawLineCap(CapStyle.Start, source, point);
                        _uiElements.Add(_startLineCap);
                        // A true result tells the caller that a new element joined the element
                        // list. The same flag is set when a split creates a new path.
                        returnValueIsPath = true;
                    }
                }
            }

            // A new figure starts for the first drawn point, and again whenever ShouldSplitStroke
            // asks for a new path.
            if (!_strokeStarted || ShouldSplitStroke())
            {
                _strokeStarted = true;

                if (_activeSegment != null)
                {
                    // On a split, the current point closes the old segment and also opens the new
                    // one, so the two paths meet without a gap.
                    _activeSegment.Points.Add(point.PointData);

                    // If we want to start drawing a new stroke, we need to force a new path with the last point as the origin
                    InitializePath(_color, _penWidth, out _activeFigure, true);
                    // UpdateDashArrays pushes the current pattern to all stroke paths, including
                    // the fresh one from InitializePath, and UpdateOpacity is called as well.
                    UpdateDashArrays();
                    UpdateOpacity();
                    returnValueIsPath = true;
                }

                _activeFigure.StartPoint = point.PointData;
                _activeSegment = new PolyLineSegment();
                _activeFigure.Segments.Add(_activeSegment);
            }
            else 
            {
                // In the ordinary case the point just extends the current polyline.
                _activeSegment.Points.Add(point.PointData);
            }
            return returnValueIsPath;
        }

        //-----------------------------------------------------------------
        // CreateLineCapGeometry() 
        //
        //-----------------------------------------------------------------
        public Geometry CreateLineCapGeometry(CapStyle style, Model.InkPoint point)
        {
            // The marker shape is centred on point and sized from the pen width w, drawn upright,
            // and turned later by DrawLineCap. For w = 4 at (10,10): an arrow is the triangle
            // (10,6), (14,14), (6,14); a circle has radius 4; a square or diamond runs from (8,8)
            // to (12,12). None or any other style returns null.
            Geometry returnValue = null;
            MarkerStyle actualMarkerStyle = MarkerStyle.None;
            if (style == CapStyle.Start)
            {
                // Asking for a start shape also records its centre in _firstPoint, which AddPoint
                // and RedrawPath use as the cap's pivot and as the reference for a changed stroke
                // start.
                _firstPoint = point.PointData;
                actualMarkerStyle = this._markerStart;
            }
            else if (style == CapStyle.End)
            {
                actualMarkerStyle = this._markerEnd;
            }

            switch (actualMarkerStyle)
            {
                case MarkerStyle.ArrowStart:
                    {
                        StreamGeometry arrowGeometry = new StreamGeometry();

                        using (StreamGeometryContext context = arrowGeometry.Open())
                        {
                            context.BeginFigure(new Point(point.PointData.X, point.PointData.Y - _penWidth), true, true);
                            context.LineTo(new Point(point.PointData.X + _penWidth, point.PointData.Y + _penWidth), true, false);
                            context.LineTo(new Point(point.PointData.X - _penWidth, point.PointData.Y + _penWidth), true, false);
                        }
                        returnValue = arrowGeometry;
                    }
                    break;
                case MarkerStyle.ArrowEnd:
                    {
                        StreamGeometry arrowGeometry = new StreamGeometry();

                        using (StreamGeometryContext context = arrowGeometry.Open())
                        {
                            context.BeginFigure(new Point(point.PointData.X, point.PointData.Y - (_penWidth)), true, true);
                            context.LineTo(new Point(point.PointData.X + (_penWidth), point.PointData.Y + (_penWidth)), true, false);
                            context.LineTo(new Point(point.PointData.X - (_penWidth), point.PointData.Y + (_penWidth)), true, false);
                        }
                        returnValue = arrowGeometry;
                    }
                    break;
                case MarkerStyle.Circle:
                    {
                        EllipseGeometry circleGeometry = new EllipseGeometry(point.PointData, _penWidth, _penWidth);
                        returnValue = circleGeometry;
                    }
                    break;
                case MarkerStyle.Square:
                // Diamond shares the square shape, and DrawLineCap adds 45 degrees to turn it into
                // a diamond.
                case MarkerStyle.Diamond:
                    {
                        double offset = _penWidth / 2.0;
                        Point start = point.PointData;
                        Rect rect = new Rect((new Point(start.X - offset, (point.PointData.Y - offset))), (new Size(_penWidth, _penWidth)));
                        RectangleGeometry rectangleGeometry = new RectangleGeometry(rect);
                        returnValue = rectangleGeometry;
                    }
                    break;
                case MarkerStyle.None:
                default:
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// This returns the Path for one marker, reusing the existing start or end cap element when
        /// there is one so that callers can write it back into the same list slot. The Path is
        /// styled and rotated only when that end's geometry exists; otherwise it comes back
        /// unstyled with no data. firstPoint is the marker centre and pivot, and secondPoint is the
        /// neighbour the marker faces away from.
        /// </summary>
        public Path DrawLineCap(CapStyle style, Model.InkPoint firstPoint, Model.InkPoint secondPoint)
        {
            Path lineCapControl = null;
            if ((style == CapStyle.Start) && (_startLineCap != null))
            {
                lineCapControl = _startLineCap;
            }
            else if ((style == CapStyle.End) && (_endLineCap != null))
            {
                lineCapControl = _endLineCap;
            }
            else
            {
                lineCapControl = new Path();
            }
            if (((style == CapStyle.Start) && (_startGeometry != null))
                || ((style == CapStyle.End) && (_endGeometry != null)))
            {

                lineCapControl.Stroke = new SolidColorBrush(this._color);
                lineCapControl.StrokeStartLineCap = PenLineCap.Round;
                lineCapControl.StrokeEndLineCap = PenLineCap.Round;
                lineCapControl.StrokeLineJoin = PenLineJoin.Miter;
                lineCapControl.StrokeThickness = _penWidth;
                lineCapControl.Opacity = _opacity;
                lineCapControl.Fill = new SolidColorBrush(this._color);

                // Calculate the angle
                double span_x = secondPoint.PointData.X - firstPoint.PointData.X;
                double span_y = secondPoint.PointData.Y - firstPoint.PointData.Y;
                // A zero vertical span becomes 0.01 so that the division stays finite. A purely
                // horizontal direction then gives an angle of about 90 degrees before the sign
                // rules below.
                if (span_y == 0)
                {
                    span_y = 0.01;
                }
                // Example angles for the upright shape: a neighbour straight below (dx 0, dy 10)
                // gives 0, so an arrow points up, away from the line. Straight above gives 180. To
                // the right (dx 10, dy 0.01) gives about -90, pointing left. dx 10, dy 10 gives
                // -45.
                double theta = 180 * Math.Atan(span_x / span_y) / Math.PI;
                if (span_y > 0)
                {
                    theta = -theta;
                }
                else
                {
                    theta = 180 - theta;
                }
                if ((style == CapStyle.Start ? _markerStart : _markerEnd) == MarkerStyle.Diamond)
                {
                    theta = theta + 45;
                }
                // The rotation about the marker centre comes first and the stroke matrix second.
                // ApplyTransform and Transform rely on this order when they later extend this
                // transform or strip the old matrix from it.
                MatrixTransform matrixTransform = new MatrixTransform(this._matrix);
                RotateTransform rotateTransform = new RotateTransform(theta, firstPoint.X, firstPoint.Y);
                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Add(rotateTransform);
                transformGroup.Children.Add(matrixTransform);
                lineCapControl.RenderTransform = transformGroup;

                if (style == CapStyle.Start)
                {
                    lineCapControl.Data = _startGeometry;
                }
                else
                {
                    lineCapControl.Data = _endGeometry;
                }
            }
            return lineCapControl;

        }
        //-----------------------------------------------------------------
        // CompleteStroke() 
        //
        //-----------------------------------------------------------------
        public override bool CompleteStroke(Model.InkPoint point)
        {
            base.CompleteStroke(point);
            // With fewer than two points, the start cap is drawn with both points equal, which
            // makes the angle 0 so the shape stays upright. If no start geometry exists, the Path
            // added here is empty.
            if (Points.Count < 2)
            {
                _startLineCap = DrawLineCap(CapStyle.Start, point, point);
                _uiElements.Add(_startLineCap);

            }
            else
            {
                // The end marker is built at the final point and faces away from the point before
                // it, so an arrow follows the stroke's last direction.
                if (MarkerEnd != MarkerStyle.None)
                {
                    // Draw the line cap for the end of the stroke
                    _endGeometry = CreateLineCapGeometry(CapStyle.End, point);
                    _endLineCap = DrawLineCap(Ink.CapStyle.End, Points[Points.Count - 1], Points[Points.Count - 2]);
                    _uiElements.Add(_endLineCap);
                }
            }

            // The method's result is whatever AddClickHelper returns; the cap additions above do
            // not change it.
            return AddClickHelper();
        }
        

        //-----------------------------------------------------------------
        // ShouldSplitStroke() 
        //
        //-----------------------------------------------------------------
        private const int SplitThreshhold = 1000;
        /// <summary>
        /// This is true before any segment exists, or once the current segment holds 1000 points
        /// while the ink is fully opaque. Because &amp;&amp; binds tighter than ||, the opacity
        /// test only limits the size rule, so a translucent stroke keeps growing one segment.
        /// </summary>
        private bool ShouldSplitStroke()
        {
            return (_activeSegment == null ||
                    (_activeSegment != null && _activeSegment.Points.Count >= SplitThreshhold) && _opacity == 1);
        }

        //-----------------------------------------------------------------
        // ClearPathElements() 
        //
        //-----------------------------------------------------------------
        private int ClearPathElements(List<UIElement> uiElements)
        {
            // This empties the figures of the path geometries in the list. Marker geometries are
            // not PathGeometry and are left alone. It returns how many figures element 0 held
            // before clearing, and RedrawPath compares that count with its rebuild.
            int originalFigureCount = 0;
            for (int i = 0; i < uiElements.Count - 1; i++)
            {
                Path path = _uiElements[i] as Path;
                PathGeometry geometry = path.Data as PathGeometry;

                if (geometry != null)
                {
                    if (i == 0)
                    {
                        originalFigureCount = geometry.Figures.Count;
                    }
                    geometry.Figures.Clear();
                }
            }
            return originalFigureCount;
        }

        //-----------------------------------------------------------------
        // RedrawPath() 
        //
        /// <summary>
        /// Removes unnecessary UI Elements after a completed stroke that has been flagged
        /// to separate the stroke into sections for performance. The original stroke now
        /// represents the segments around the redo portion of an UndoRedo event.
        /// </summary>
        //-----------------------------------------------------------------
        public override bool RedrawPath()
        {
            // The root path's figures are rebuilt from Points, and a new figure starts after each
            // point whose IsConnectedToNext is false; the markers are re-aimed along the way. The
            // result is true only when a start or end marker was removed. An empty element list
            // has nothing to rebuild and reports no change.
            if (_uiElements.Count == 0) 
            {
                return false;
            }

            bool modified = false;

            int originalFigureCount = ClearPathElements(_uiElements);
            // This reset lets the loop below place the start cap again at the first connected
            // point that leaves the marker.
            _strokeStarted = false;

            Path rootPath = _uiElements[0] as Path;
            PathGeometry rootGeometry = rootPath.Data as PathGeometry;
            Path startCap = null;
            Path endCap = null;
            int startCapIndex = 0;
            int endCapIndex = 0;
            if (_startLineCap != null)
            {
                startCapIndex = _uiElements.IndexOf(_startLineCap);
                // Index 0 is the root path and -1 means the element is not listed, so only a
                // positive index counts as a cap.
                if (startCapIndex > 0)
                {
                    startCap = _uiElements[startCapIndex] as Path;
                }
            }
            if (_endLineCap != null)
            {
                endCapIndex = _uiElements.IndexOf(_endLineCap);
                if (endCapIndex > 0)
                {
                    endCap = _uiElements[endCapIndex] as Path;
                }
            }
            bool checkForConnectedToNextChanged = true;
 
            {
                if (Points.Count > 0)
                {
                    Model.InkPoint pt = Points[0];
                    // A first point newer than the one seen last time turns off the end-cap
                    // rebuild for this pass. The stored timestamp is then updated either way.
                    if (pt.Timestamp > _timestamp_prev_p0)
                        checkForConnectedToNextChanged = false;
                    _timestamp_prev_p0 = Points[0].Timestamp;

                }
            }
            
            Point firstPointInCurrList = Points.Count > 0 ? (Point)(Points[0].PointData) : new Point();

            // When the first remaining point is no longer the start marker's centre, the start
            // marker is dropped for good: its style is cleared, its element removed and its
            // geometry nulled.
            if (MarkerStart != MarkerStyle.None && _firstPoint != firstPointInCurrList)
            {
                MarkerStart = MarkerStyle.None;
                _uiElements.Remove(startCap);
                _startGeometry = null;
                modified = true;
            }

            if (Points.Count > 0)
            {
                PathFigure figure = new PathFigure();
                rootGeometry.Figures.Add(figure);
                figure.StartPoint = Points[0].PointData;
                // A surviving start marker is rebuilt at the first point, which also refreshes
                // _firstPoint.
                if (_startGeometry != null)
                {
                    if (MarkerStart != MarkerStyle.None)
                    {
                        _startGeometry = CreateLineCapGeometry(CapStyle.Start, Points[0]);
                    }
                }
                PolyLineSegment segment = new PolyLineSegment();
                figure.Segments.Add(segment);
                for (int i = 1; i < Points.Count; i++ )
                {
                    Model.InkPoint pt = Points[i - 1];
                    // A break flag on the previous point starts a new figure at this point, so the
                    // gap stays open and no segment joins the two points.
                    if (pt.IsConnectedToNext == false)
                    {
                        figure = new PathFigure();
                        rootGeometry.Figures.Add(figure);
                        figure.StartPoint = Points[i].PointData;
                        segment = new PolyLineSegment();
                        figure.Segments.Add(segment);
                    }
                    else
                    {
                        if (_startGeometry != null)
                        {
                            if (!_strokeStarted)
                            {
                                // This follows the same rule as AddPoint: the cap faces away from
                                // the first connected point outside the marker and is written back
                                // into its old list slot.
                                if (!_startGeometry.FillContains(Points[i].PointData, 0.01, ToleranceType.Relative))
                                {
                                    Model.InkPoint source = new Model.InkPoint(_firstPoint);
                                    _startLineCap = DrawLineCap(CapStyle.Start, source, Points[i]);
                                    _uiElements[startCapIndex] = _startLineCap;
                                    _strokeStarted = true;
                                }
                            }
                        }

                        if (checkForConnectedToNextChanged)
                        {
                            // The end cap is re-aimed only on reaching the last point through a
                            // connected step, and only for strokes with more than two points.
                            if (_endGeometry != null && Points.Count > 2)
                            {
                                if (i == Points.Count - 1)
                                {
                                    _endGeometry = CreateLineCapGeometry(CapStyle.End, Points[Points.Count - 1]);
                                    _endLineCap = DrawLineCap(CapStyle.End, Points[Points.Count - 1], Points[Points.Count - 2]);
                                    _uiElements[endCapIndex] = _endLineCap;
                                }
                            }
                        }

                        segment.Points.Add(Points[i].PointData);
                    }
                }
            }

            // cleanup markers
            if ((MarkerEnd != MarkerStyle.None) && endCap != null)
            {
                // For example, a root path that held 3 figures and now rebuilds into 2 loses its
                // end marker, while an equal or larger count keeps it.
                int newFigureCount = rootGeometry != null && rootGeometry.Figures != null ? rootGeometry.Figures.Count : 0;
                if (originalFigureCount > newFigureCount)
                {
                    MarkerEnd = MarkerStyle.None;
                    _uiElements.Remove(endCap);
                    _endGeometry = null;
                    modified = true;
                }
            }
            return modified;
        }


        //-----------------------------------------------------------------
        // NewInk() 
        //
        /// <summary>
        /// Factory method to handle cloning the current strokes attributes.
        /// </summary>
        //-----------------------------------------------------------------
        public override InkBase NewInk()
        {
            // Only colour, width, dash pattern and a translucent opacity carry over to the new
            // ink; markers do not. The dash collection object itself is shared with the new ink.
            Ink ink = new Ink(_color, _penWidth);
            if (_dashArray != null)
                ink.DashArray = _dashArray;

            if (_opacity < 1.0)
            {
                ink.Opacity = _opacity;
            }
            return ink;
        }

#region Transform
        //-----------------------------------------------------------------
        // ApplyTransform() 
        //
        /// <summary>
        /// Applies the Transform method to the completed ink so that it
        /// meets the other stroke collections data eg: scale, rotation, position.
        /// 
        /// This extension fixes the LineCap location by not applying the incoming
        /// transform to the LineCaps but rather updating their render transform
        /// </summary>
        //-----------------------------------------------------------------
        public override void ApplyTransform(Matrix mat)
        {
            // When markers exist, mat is composed onto the current placement. Each marker keeps
            // its own transform, which already holds its rotation, and has mat appended. Every
            // other element gets _matrix as read after the Matrix assignment. Without markers, the
            // base class does the work.
            if ((_startLineCap != null) || (_endLineCap != null))
            {
                Matrix = Matrix.Multiply(_matrix, mat);
                // We are multiplying the current matrix with the mat that comes in
                // and we are adding the results of the multiplication to the outgoing Matrix
                foreach (UIElement element in _uiElements)
                {
                    if ((element == _startLineCap) || (element == _endLineCap))
                    {
                        Matrix existingTransformValue = element.RenderTransform.Value;
                        // For example, a cap transform of rotation R and matrix M becomes R·M·mat,
                        // which is the stroke's new placement plus the cap's own turn.
                        Matrix newTransformValue = Matrix.Multiply(existingTransformValue, mat);
                        element.RenderTransform = new MatrixTransform(newTransformValue);
                    }
                    else
                    {
                        element.RenderTransform = new MatrixTransform(_matrix);
                    }
                }
            }
            else
            {
                base.ApplyTransform(mat);
            }
        }


        //-----------------------------------------------------------------
        // Transform() 
        //
        /// <summary>
        /// Applies the Transform method to the completed ink so that it
        /// meets the other stroke collections data eg: scale, rotation, position.
        /// 
        /// This extension fixes the LineCap location by not applying the incoming
        /// transform to the LineCaps but rather updating their render transform
        /// </summary>
        //-----------------------------------------------------------------
        public override void Transform(Matrix mat)
        {
            if ((_startLineCap != null) || (_endLineCap != null))
            {
                // mat replaces the stroke matrix; caps drop the previous stroke matrix from their
                // transform and then combine it with mat.
                Matrix previousInverse = _matrix;
                // Matrix is a value type, so inverting this copy leaves _matrix untouched, but the
                // copy must be taken before Matrix is replaced. A non-invertible old matrix falls
                // back to identity, and mat is then simply appended to the cap's transform.
                if (previousInverse.HasInverse)
                {
                    previousInverse.Invert();
                }
                else
                {
                    previousInverse = Matrix.Identity;
                }
                Matrix = mat;
                foreach (UIElement element in _uiElements)
                {
                    if ((element == _startLineCap) || (element == _endLineCap))
                    {
                        Matrix existingTransformValue = element.RenderTransform.Value;
                        // Example: old matrix scale 2, new mat scale 3 and cap transform R·S2.
                        // Multiplying by the inverse S0.5 and then by S3 gives R·S3.
                        Matrix newMatrixTransformValue = Matrix.Multiply(Matrix.Multiply(existingTransformValue, previousInverse), mat);
                        element.RenderTransform = new MatrixTransform(newMatrixTransformValue);
                    }
                    else
                    {
                            element.RenderTransform = new MatrixTransform(mat);
                    }
                }
            }
            else
            {
                base.Transform(mat);
            }
        }
#endregion // Transform

        /// <summary>
        /// This copies one end's marker style from another Ink. A None style on the source, or a
        /// source that is not an Ink, leaves this ink's marker unchanged, so no marker is ever
        /// cleared here.
        /// </summary>
        public override void SetLineCap(CapStyle style, InkBase inkBase)
        {
          
            Ink ink = inkBase as Ink;
            if (ink != null)
            {
                if (style == CapStyle.Start && ink.MarkerStart != MarkerStyle.None)
                {
                    this._markerStart = ink.MarkerStart;
                }
                else if (style == CapStyle.End && ink.MarkerEnd != MarkerStyle.None)
                {
                    this._markerEnd = ink.MarkerEnd;
                }
            }
        }
    }
}
