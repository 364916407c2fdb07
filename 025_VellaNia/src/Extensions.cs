/*
 * Converts between InkPoint lists and WPF Point collections, applies matrix transforms and scales
 * coordinates per axis. ToPointsWithMultiply and ToInkPointsWithDivide scale in opposite
 * directions, so a stroke can be converted to a size and back.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using VellaNia.Model;
using InkBase = VellaNia.Model.InkBase;

namespace VellaNia
{
    public static class Extensions
    {
        /// <summary>
        /// This returns null for a null or empty list. Otherwise it transforms a new array in place
        /// and returns it.
        /// </summary>
        public static Point[] Transform(this Matrix matrix, List<InkPoint> inkPoints)
        {
            Point[] points = null;

            if (inkPoints != null)
            {
                points = ToPointArray(inkPoints);

                if (points != null)
                {
                    matrix.Transform(points);
                }
            }

            return points;
        }

        public static Point Transform(this Matrix matrix, InkPoint inkPoints)
        {
            var point = inkPoints.PointData;
            return matrix.Transform(point);
        }

        public static Point[] ToPointArray(this List<InkPoint> points)
        {
            Point[] result = null;

            // An empty list yields null rather than an empty array.
            if (points.Count > 0)
            {
                result = points.ToPoints().ToArray();
            }
            
            return result;
        }

        public static List<Point> ToPoints(this List<InkPoint> inkPoints)
        {
            var result = new List<Point>();
            foreach (var inkPoint in inkPoints)
            {
                result.Add(inkPoint.PointData);
            }
            return result;
        }

        /// <summary>
        /// The copy is shallow: a new list that holds the same elements.
        /// </summary>
        public static List<InkBase> Clone(this List<InkBase> list)
        {
            return new List<InkBase>(list);
        }

        /// <summary>
        /// The result is lazy, so nothing is computed until it is enumerated, and each enumeration
        /// runs again.
        /// </summary>
        public static IEnumerable<Point> ToPointsWithMultiply(this Point[] points, double xVal, double yVal)
        {
            foreach (Point point in points)
            {
                yield return new Point(point.X * xVal, point.Y * yVal);
            }
        }

        public static IEnumerable<Point> ToPointsWithMultiply(this List<InkPoint> inkPoints, double xVal, double yVal)
        {
            foreach (var pt in inkPoints)
            {
                yield return new Point(pt.X * xVal, pt.Y * yVal);
            }
        }

        public static IEnumerable<InkPoint> ToInkPointsWithDivide(this List<Point> points, double xVal, double yVal)
        {
            // A zero divisor is replaced by 1, so that axis passes through unscaled; (20,30)
            // divided by (0,10) gives (20,3).
            double x = xVal != 0 ? xVal : 1;
            double y = yVal != 0 ? yVal : 1;
            foreach (var point in points)
            {
                yield return new InkPoint(point.X / x, point.Y / y);
            }
        }
    }
}
