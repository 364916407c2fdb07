/*
 * Finds the bounds of the screen that holds a point given in device-independent units. The result
 * comes back either in pixels or scaled back by DPIUtils.DPIX and DPIY, and the instance methods
 * pass straight through to the static ones.
 */
using System.Windows;
using System.Windows.Forms;

namespace DraveZo
{
   public class Monitor : IMonitor
   {
      public Rect GetMonitorRectEx(Point point)
      {
         return GetMonitorRect(point);
      }

      public static Rect GetMonitorRect(Point point)
      {
         Rect r = GetMonitorRectPixels(point);
         return new Rect(r.Left / DPIUtils.DPIX, r.Top / DPIUtils.DPIY, r.Width / DPIUtils.DPIX, r.Height / DPIUtils.DPIY);
      }

      public Rect GetMonitorRectPixelsEx(Point point)
      {
         return GetMonitorRectPixels(point);
      }

      public static Rect GetMonitorRectPixels(Point point)
      {
         // The point is scaled up to pixels and truncated. For example, 100.7 at a factor of 1.5
         // gives 151.05, which becomes 151.
         System.Drawing.Point pt = new System.Drawing.Point((int)(point.X * DPIUtils.DPIX), (int)(point.Y * DPIUtils.DPIY));
         Screen screen = Screen.FromPoint(pt);
         System.Drawing.Rectangle r = screen.Bounds;

         return RectHelpers.RectFromRectangle(r);
      }
   }
}
