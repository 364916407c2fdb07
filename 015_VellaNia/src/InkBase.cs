using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using VellaNia.Model;

namespace VellaNia
{
    /// <summary>
    /// Class to wrap the various different ink types used in the VelleVio control.
    /// It will internally convert to a bitmap, path, or StylusStroke as needed.
    /// </summary>
    public class InkBase
    {
        /// <summary>
        /// List of points used to create the ink
        /// </summary>
        private List<InkPoint> _points = new List<InkPoint>();

        /// <summary>
        /// Color of the ink
        /// </summary>
        protected Color _color = new Color();

        /// <summary>
        /// Opacity of the ink
        /// </summary>
        protected double _opacity = 1.0;

        /// <summary>
        /// The width of the pen
        /// </summary>
        protected double _penWidth = 0;

        /// <summary>
        /// The time stamp of the stroke (when first created)
        /// </summary>
        protected DateTime _timeStamp;

        /// <summary>
        /// Bounding rect of the ink in the unscaled space
        /// </summary>
        protected Rect _originalRect = Rect.Empty;

        /// <summary>
        /// Transformation matrix to apply when rendering (used to scale and rotate ink)
        /// </summary>
        protected Matrix _matrix = Matrix.Identity;

        /// <summary>
        /// Matrix inverse used for hit testing (to wide inking)
        /// </summary>
        protected Matrix _matrixInverted = Matrix.Identity;

        /// <summary>
        /// Stays -1 until a server-side ID is assigned.
        /// </summary>
        private int _id = -1;  //used to associate ink with a server-side ID
        protected List<UIElement> _uiElements = new List<UIElement>();  //to render a stroke, it is transformed to a path or bitmap
        public bool IsActiveStroke { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="color">The color of the ink</param>
        /// <param name="penWidth">The width of the ink</param>
        public InkBase(System.Windows.Media.Color color, double penWidth)
        {
            _color = color;
            _penWidth = penWidth;
            _timeStamp = DateTime.Now;
            IsActiveStroke = false;
        }

        /// <summary>
        /// Adds a point to the ink stroke
        /// </summary>
        /// <param name="point">The point to add</param>
        /// <returns>true if the ink stroke should be completed</returns>
        public virtual bool AddPoint(InkPoint point)
        {
            IsActiveStroke = true;
            bool redraw = false;  //since we are not rendering, we don't need to force a redraw

            //if this is not the first point, do some bounds checking to adjust our bounding rect accordingly
            if (_points.Count == 0)
            {
                _originalRect = new Rect(point.X, point.Y, 1, 1);
            }
            else
            {
                InkPoint last = _points[_points.Count - 1];
                if ((last.X == point.X) && (last.Y == point.Y))
                    return redraw;
            }

            // Right and bottom are taken before X and Y move, because changing X or Y of a Rect
            // keeps its width and would shift the right edge.
            double right = Math.Max(_originalRect.Right, point.X);
            double bottom = Math.Max(_originalRect.Bottom, point.Y);

            _originalRect.X = Math.Min(_originalRect.X, point.X);
            _originalRect.Y = Math.Min(_originalRect.Y, point.Y);
            // Width and height never fall below 1, so a straight horizontal or vertical stroke
            // still has a non-empty rect.
            _originalRect.Width = Math.Max(right - _originalRect.X, 1);
            _originalRect.Height = Math.Max(bottom - _originalRect.Y, 1);

            _points.Add(point);
            return redraw;
        }

        /// <summary>
        /// Completes a stroke - if a subtype requires a stroke to be complete to trigger its internal DLL
        /// to do rotation or scaling, this is the function is called to provide that information
        /// </summary>
        /// <param name="point">The last (up) point of the stroke</param>
        /// <returns>true if a redraw needed</returns>
        public virtual bool CompleteStroke(InkPoint point)
        {
            IsActiveStroke = false;
            // Marks the final point as not connected so SplitAnnotation ends a segment there.
            if (_points.Count > 0)
            {
                InkPoint ink_point = _points[_points.Count - 1];
                ink_point.IsConnectedToNext = false;
                _points[_points.Count - 1] = ink_point;
            }
            return false;
        }

        /// <summary>
        /// Used to transform the ink to a particular matrix (used for rotation and scaling).
        /// If the ink is not rendered already, it just stores the matrix for the next ink that
        /// is rendered.  Otherwise it attached the transformation matrix directly to those UIElements.
        /// </summary>
        /// <param name="mat">The matrix to transform to.  This will replace any existing transform</param>
        public virtual void Transform(Matrix mat)
        {
            // Replaces the transform; ApplyTransform below instead multiplies the new matrix onto
            // the existing one.
            this.Matrix = mat;  //if this Element is not rendered, these match matricies will be used when ink is created
            foreach (UIElement uie in _uiElements)  //if this Element is rendered, just adjust the fields
            {
                uie.RenderTransform = new System.Windows.Media.MatrixTransform(mat);
            }
        }

        public virtual void ApplyTransform(Matrix mat)
        {
            this.Matrix = Matrix.Multiply(_matrix, mat);
            foreach (UIElement uie in _uiElements)
            {
                uie.RenderTransform = new System.Windows.Media.MatrixTransform(_matrix);
            }
        }

        internal virtual bool ValidateHitTest( Point pt )
        {
            return true;
        }

        /// <summary>
        /// GetBounds - returns the untransformed bounding rect enclosing the ink (in the coordinate space of
        /// the ink prior to any transformations).  Includes a border equal to half the width of the ink stroke
        /// since the points are along the midline of the stroke.
        /// </summary>
        /// <returns>the bounding rect</returns>
        public virtual Rect GetBounds()
        {
            // Grows the point rect by half the pen width on every side; e.g. rect 10x20 at (5,5)
            // with pen 4 gives 14x24 at (3,3).
            double width = _originalRect.Width + _penWidth;
            if (width <= 0)
                width = 1;
            double height = _originalRect.Height + _penWidth;
            if (height <= 0)
                height = 1;
            return new Rect(_originalRect.X - (_penWidth / 2),
                            _originalRect.Y - (_penWidth / 2),
                             width, height);
        }

        /// <summary>
        /// Like GetBounds, except it returns the transformed bounding rect (in the coordinate space the ink is
        /// rendered to).  Used for erasing (!). 
        /// </summary>
        /// <returns>the transformed bounding rect</returns>
        public virtual Rect GetTransformedBounds()
        {
            // All four corners are transformed, so rotated or flipped ink still gets its full bounds.
            Rect bounds = _originalRect;
            bounds.Transform(_matrix);
            return new Rect(bounds.X - _penWidth / 2, bounds.Y - _penWidth / 2, bounds.Width + _penWidth, bounds.Height + _penWidth);
        }

        /// <summary>
        /// To render an AnnotationBase it needs to be rendered to the canvas with UIElements; this function
        /// is called to remove the UIElements from the canvas (and thus erase it).  The preserveData parameter
        /// is used by subtypes that preserve vecotr data (yuck) in UIElements that need to be hidden anyway, such
        /// as erased ink
        /// </summary>
        /// <param name="canvas">The canvas to remove the Element from</param>
        /// <param name="preserveData">True to keep any stored vector data in the Element</param>
        public virtual void RemoveFromCanvas(Canvas canvas, bool preserveData = false)
        {
            foreach (UIElement uie in _uiElements) 
            {
                canvas.Children.Remove(uie);
            }
        }

        /// <summary>
        /// Once an AnnotateBase has been rendered with UIElements, they may need to be re-added to the canvas if they
        /// had been removed previously (during erasing).  The UIElements are formatted in the subtype.
        /// </summary>
        /// <param name="canvas">The canvas to add the ink to</param>
        public virtual void AddToCanvas(Canvas canvas)
        {
            if (canvas != null)
            {
                foreach (UIElement uie in _uiElements)
                {
                    if (canvas.Children.Contains(uie) == false)
                    {
                        canvas.Children.Add(uie);
                    }
                }
            }
        }

        /// <summary>
        /// Once an AnnotateBase has been rendered with UIElements, they may need to be re-added to the canvas if they
        /// had been removed previously (during sorting).  The UIElements are formatted in the subtype.
        /// </summary>
        /// <param name="canvas">The canvas to add the ink to</param>
        public virtual void InsertToCanvas(Canvas canvas, int index)
        {
            if (canvas != null)
            {
                // An index outside the current children appends instead; all elements go in at the
                // same index, so later ones end up before earlier ones.
                if ((index >= 0) && (index < canvas.Children.Count))
                {
                    foreach (UIElement uie in _uiElements)
                    {
                        if (canvas.Children.Contains(uie) == false)
                        {
                            canvas.Children.Insert(index, uie);
                        }
                    }
                }
                else
                    AddToCanvas(canvas); 
            }
        }

        // PUBLIC ACCESSORS AND MUTATORS

        /// <summary>
        /// Public accessor to the array of InkPoints
        /// </summary>
        public List<InkPoint> Points
        {
            get { return _points; }
        }

        public Point[] TransformedPoints
        {
            get { return Extensions.Transform(_matrix, _points); }
        }

        /// <summary>
        /// Public accessor to the time stamp of the annotation
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
        }

        /// <summary>
        /// Public accessor to the color of the ink
        /// </summary>
        public System.Windows.Media.Color Color
        {
            get { return _color; }
        }

        /// <summary>
        /// Public accessor to the width of the pen
        /// </summary>
        public double PenWidth
        {
            get { return _penWidth; }
        }

        /// <summary>
        /// Public accessor to the opacity of the ink
        /// </summary>
        public double Opacity
        {
            // Setting opacity also updates any rendered paths immediately.
            get { return _opacity; }
            set
            {
                _opacity = value;
                UpdateOpacity();
            }
        }

        protected void UpdateOpacity()
        {
            foreach (UIElement ele in Element)
            {
                if (ele is System.Windows.Shapes.Path)
                    (ele as System.Windows.Shapes.Path).Opacity = _opacity;
            }
        }

        /// <summary>
        /// Public accessor to the rendered UIElements
        /// </summary>
        public IEnumerable<UIElement> Element
        {
            get { return _uiElements; }
        }

        /// <summary>
        /// Allows ink to be associated with a server-side ID
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Public accessor to the transform matrix for use with Ink.Transform
        /// </summary>
        public virtual Matrix Matrix
        {
            get { return _matrix; }
            set
            {
                _matrix = value;
                // A singular matrix leaves the previous inverse in place.
                if (_matrix.HasInverse)
                {
                    _matrixInverted = _matrix;
                    _matrixInverted.Invert();
                }
            }
        }

        /// <summary>
        /// Public accessor to matrixInverted
        /// </summary>
        public Matrix MatrixInverse
        {
            get { return _matrixInverted; }
        }

        /// <summary>
        /// This function is not implemented in the base class, but is used by subtypes that maintain rendered
        /// vector data (such as paths) to re-draw the UIElement with a newly transformed set of points.
        /// </summary>
        /// <returns>true if the UIElement needs redrawing</returns>
        public virtual bool RedrawPath()
        {
            return false;
        }

        /// <summary>
        /// This command takes an ink stroke and splits it into multiple strokes of one
        /// point each.  This makes each point of the ink a valid hit region for erasing
        /// since each point is separate even if it is rendered as one stroke
        /// </summary>
        public List<InkBase> SplitAnnotation()
        {
            List<InkBase> list = new List<InkBase>();
            InkBase newInk;

            newInk = NewInk();
            newInk.SetLineCap(CapStyle.Start, this);//Always start with beginning
            list.Add(newInk);

            foreach (InkPoint pt in _points)
            {
                newInk.AddPoint(pt);
                if (!pt.IsConnectedToNext)
                {
                    // Compared by value, so an earlier point equal to the last one also gets the
                    // end cap.
                    if (_points[_points.Count - 1] == pt)
                        newInk.SetLineCap(CapStyle.End, this);
                    newInk.CompleteStroke(pt);
                    newInk = NewInk();
                    list.Add(newInk);
                }
            }

            if (_points.Count > 0)
                newInk.CompleteStroke(_points[_points.Count - 1]);

            List<InkBase> result = new List<InkBase>();
            foreach (InkBase i in list)
            {
                if (i.Points.Count != 0)
                    result.Add(i);
            }

            foreach (InkBase i in result)
            {
                i.Transform(Matrix);
            }

            return result;
        }

        public virtual InkBase NewInk()
        {
            return new InkBase(_color, _penWidth);
        }


        public enum CapStyle {None, Start, End};
        public virtual void SetLineCap(CapStyle style, InkBase inkBase) { }
        
        public virtual System.Windows.Ink.Stroke ToStroke()
        {
            System.Windows.Ink.DrawingAttributes attrib = new System.Windows.Ink.DrawingAttributes();
            attrib.Width = _penWidth;
            attrib.Height = _penWidth;
            // Opacity is folded into the alpha channel, e.g. 0.5 gives alpha 127.
            attrib.Color = System.Windows.Media.Color.FromArgb((byte)(_opacity * 255), _color.R, _color.G, _color.B);
            // Points are stored untransformed, so the current matrix is applied to produce the
            // stroke.
            Point[] originalPoints = Extensions.Transform(_matrix, _points);
            System.Windows.Input.StylusPointCollection stylusPoints = new StylusPointCollection();

            if (originalPoints != null)
            {
                foreach (Point p in originalPoints)
                {
                    stylusPoints.Add(new StylusPoint(p.X, p.Y));
                }
            }

            System.Windows.Ink.Stroke stroke = new System.Windows.Ink.Stroke(stylusPoints, attrib);
            return stroke;
        }

        protected Path InitializePath(Color color, double penWidth, out PathFigure figure, bool bUseOpacity = true)
        {
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();

            path.Stroke = new SolidColorBrush(color);
            path.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
            path.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
            path.StrokeLineJoin = System.Windows.Media.PenLineJoin.Round;
            path.StrokeThickness = penWidth;
            path.Opacity = bUseOpacity ? _opacity : 1; // opacity
            figure = new System.Windows.Media.PathFigure();
            System.Windows.Media.PathGeometry geom = new System.Windows.Media.PathGeometry();
            geom.Figures.Add(figure);
            path.Data = geom;
            path.RenderTransform = new System.Windows.Media.MatrixTransform(_matrix);

            _uiElements.Add(path);

            return path;
        }

        /// <summary>
        /// Adds a nearly invisible wide path over the points to give a larger hit area; returns
        /// false and adds nothing when there are no points.
        /// </summary>
        protected bool AddClickHelper()
        {
            if (this.Points.Count > 0)
            {
                PathFigure fig = null;
                // Alpha 1 keeps the path effectively invisible while still taking hits, which a
                // fully transparent brush may not.
                Color color = Color.FromArgb((Byte)1, (Byte)0, (Byte)0, (Byte)0);
                InitializePath(color, 30, out fig);

                fig.StartPoint = this.Points[0].PointData;
                PolyLineSegment plSeg = new PolyLineSegment(Points.ToPointArray(), true);
                fig.Segments.Add(plSeg);

                return true;   
            }
            return false;
        }
    }
}
