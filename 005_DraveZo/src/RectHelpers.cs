/*
 * Converts between integer GDI+ rectangles and WPF double rectangles, and finds a rectangle's
 * centre.
 */
using System.Windows;

namespace DraveZo
{
   public class RectHelpers
   {
      public static System.Drawing.Rectangle RectangleFromRect(Rect r)
      {
         System.Drawing.Rectangle rnew = new System.Drawing.Rectangle((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);
         return rnew;
      }

      public static Rect RectFromRectangle(System.Drawing.Rectangle r)
      {
         // A zero or negative size gives an all-zero Rect instead of reaching the Rect
         // constructor, which rejects negative sizes.
         if (r.Width <= 0 || r.Height <= 0)
         {
            return new Rect();
         }

         Rect rnew = new Rect((double)r.Left, (double)r.Top, (double)r.Width, (double)r.Height);
         return rnew;
      }

      public static Point CenterOfRect(Rect rc)
      {
         return new Point { X = rc.Left + (rc.Width / 2.0), Y = rc.Top + (rc.Height / 2.0) };
      }
   }
}
