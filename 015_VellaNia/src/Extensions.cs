/*
 * Converts between InkPoint lists and WPF points, applies a Matrix to ink points, and scales
 * coordinates per axis; the list Transform goes through ToPointArray, which goes through ToPoints.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using VellaNia.Model;

namespace VellaNia
{
   public static class Extensions
   {
      /// <summary>
      /// Returns null for a null or empty list; otherwise Matrix.Transform overwrites the new array
      /// in place.
      /// </summary>
      public static Point[] Transform(this Matrix matrix, List<InkPoint> inkPoints)
      {
         Point[] points = null;
         if (inkPoints != null)
         {
            if ((points = inkPoints.ToPointArray()) != null)
            {
               matrix.Transform(points);
            }
         }
         return points;
      }

      public static Point Transform(this Matrix matrix, InkPoint inkPoints)
      {
         Point pt = inkPoints.PointData;
         return matrix.Transform(pt);
      }

      /// <summary>
      /// An empty list yields null rather than an empty array, so callers must check for null.
      /// </summary>
      public static Point[] ToPointArray(this List<InkPoint> points)
      {
         Point[] ar = null;
         if (points.Count > 0)
         {
            ar = points.ToPoints().ToArray();
         }
         return ar;
      }

      public static List<Point> ToPoints(this List<InkPoint> inkPoints)
      {
         List<Point> points = new List<Point>();
         foreach (InkPoint inkPoint in inkPoints)
         {
            points.Add(inkPoint.PointData);
         }
         return points;
      }

       /// <summary>
       /// Returns a new list with the same elements, so adding or removing items leaves the source
       /// list unchanged.
       /// </summary>
       public static List<InkBase> Clone(this List<InkBase> list)
       {
           return new List<InkBase>(list);
       }

       /// <summary>
       /// Lazily evaluated through yield, so points are scaled only when enumerated.
       /// </summary>
       public static IEnumerable<Point> ToPointsWithMultiply(this Point[] points, double xVal, double yVal)
       {
           foreach(Point p in points)
           {
               yield return new Point(p.X * xVal, p.Y * yVal);
           }
       }

       public static IEnumerable<Point> ToPointsWithMultiply(this List<InkPoint> inkPoints, double xVal, double yVal)
       {
           foreach (InkPoint p in inkPoints)
           {
               yield return new Point(p.X * xVal, p.Y * yVal);
           }
       }

       public static IEnumerable<InkPoint> ToInkPointsWithDivide(this List<Point> points, double xVal, double yVal)
       {
           // A zero divisor is replaced by 1 so that axis passes unchanged: with xVal 0 and yVal
           // 2, Point(4, 6) becomes InkPoint(4, 3).
           double xRatio = xVal == 0 ? 1d : xVal;
           double yRatio = yVal == 0 ? 1d : yVal;
           foreach (Point p in points)
           {
               yield return new InkPoint(p.X / xRatio, p.Y / yRatio);
           }
       }
   }
}
