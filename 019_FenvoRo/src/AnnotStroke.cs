/*
 * Holds an annotation stroke's color, pen width and page-space points, plus an ink component built
 * from the color and the current width. The ink component is replaced with a new one at
 * construction and on every RebuildPath. Page points are collected separately and are never handed
 * to the ink component.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using VellaNia;

namespace FenvoRo
{
    class AnnotStroke
    {
        private double _penWidth;
        private InkBase _inkComponent;

        public InkBase InkComponent
        {
            get { return _inkComponent; }
            set { _inkComponent = value; }
        }

        private List<Point> _pagePoints = new List<Point>();
        private Dictionary<Color, List<Highlighter>> _highlighters = new Dictionary<Color, List<Highlighter>>();
        private Color _color = new Color();

        public Color PenColor
        {
            get { return _color; }
        }

        public double PenWidth
        {
            get { return _penWidth; }
        }

        public double PhysicalPenWidth { get; set; }

        public AnnotStroke(Color color, double penWidth)
        {
            _color = color;
            _penWidth = penWidth;
            CreateInkComponent();
        }

        /// <summary>
        /// The zoom is multiplied into the stored width rather than applied to an original width,
        /// so calls add up: width 2 with zoom 1.5 gives 3, and a second call with 1.5 gives 4.5.
        /// The new ink component replaces the old one and whatever it held.
        /// </summary>
        public void RebuildPath(double zoom)
        {
            _penWidth = _penWidth * zoom;
            CreateInkComponent();
        }

        private void CreateInkComponent()
        {
            _inkComponent = new Ink(_color, _penWidth);           
        }

        public void AddPagePoint(Point point)
        {
            _pagePoints.Add(point);
        }

        public List<Point> PagePoints
        {
            get
            {
                return _pagePoints;
            }
        }

        public void CompleteCurrentStroke()
        {
            if (null != _inkComponent)
            {
                // Ends the stroke at the ink component's last point, so that component must
                // already hold at least one point.
                _inkComponent.CompleteStroke(_inkComponent.Points[_inkComponent.Points.Count - 1]);
            }
        }
    }
}
