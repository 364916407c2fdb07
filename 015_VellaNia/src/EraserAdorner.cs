/*
 * Draws the eraser cursor as a circle over the adorned element, centered at CurrentPoint with a
 * diameter of EraserWidth; the property setters don't request a redraw, so the circle shows
 * whatever values are set when OnRender next runs.
 */
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using VellaNia.Model;
using VellaNia.Eraser;

namespace VellaNia
{
   public class EraserAdorner : Adorner
   {
      private Point currentPoint;
      private int eraserWidth;
      private int pointID;

      public EraserAdorner(UIElement adornedElement, int id)
          : base(adornedElement)
      {
          pointID = id;
      }

      public Point CurrentPoint
      {
         get { return this.currentPoint; }
         set { this.currentPoint = value; }
      }

      public int PointID
      {
         get { return this.pointID; }
         set { this.pointID = value; }
      }

      public int EraserWidth
      {
         get { return this.eraserWidth; }
         set { this.eraserWidth = value; }
      }

      protected override void OnRender(DrawingContext drawingContext)
      {
         Rect adornedElementRect = new Rect(this.AdornedElement.DesiredSize);
         // The white fill at 0.2 opacity keeps the ink under the eraser visible.
         SolidColorBrush renderBrush = new SolidColorBrush(Colors.White);
         renderBrush.Opacity = 0.2;
         Pen pen = new Pen(new SolidColorBrush(Colors.Black), 1.5);

         // eraserWidth / 2 is integer division, so an odd width rounds down: a width of 15 gives
         // radius 7, a 14-unit circle.
         drawingContext.DrawEllipse(
             renderBrush,
             pen,
             currentPoint,
             eraserWidth / 2,
             eraserWidth / 2);

      }
   }
}
