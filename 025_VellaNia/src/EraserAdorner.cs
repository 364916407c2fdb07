/*
 * Draws a translucent circle on top of the adorned element to show where an eraser sits and how
 * big it is. OnRender fills a white disc at 20% opacity with a 1.5-wide black outline, centred on
 * CurrentPoint, with a radius of half of EraserWidth. The properties only store their values and
 * do not request a redraw themselves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace VellaNia
{
    public class EraserAdorner : Adorner
    {
        #region Constructors

        public EraserAdorner(UIElement adornedElement, int id)
            : base(adornedElement)
        {
            // The id is stored as PointID and plays no part in drawing.
            pointID = id;
        }

        #endregion

        #region Public Properties

        public Point CurrentPoint
        {
            get
            {
                return currentPoint;
            }
            set
            {
                currentPoint = value;
            }
        }

        public int PointID
        {
            get
            {
                return pointID;
            }
            set
            {
                pointID = value;
            }
        }

        public int EraserWidth
        {
            get
            {
                return eraserWidth;
            }
            set
            {
                eraserWidth = value;
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnRender(DrawingContext drawingContext)
        {
            SolidColorBrush renderBrush = new SolidColorBrush(Colors.White);
            renderBrush.Opacity = 0.2;
            Pen renderPen = new Pen(new SolidColorBrush(Colors.Black), 1.5);
            // eraserWidth / 2 is integer division, so a width of 15 draws with radius 7.
            drawingContext.DrawEllipse(renderBrush, renderPen, currentPoint, eraserWidth / 2, eraserWidth / 2);
        }

        #endregion

        #region Member Variables

        Point currentPoint;
        int eraserWidth;
        int pointID;

        #endregion
    }
}
