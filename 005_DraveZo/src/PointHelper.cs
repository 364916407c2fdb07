/*
 * Converts points and rectangles between WPF double types and System.Drawing integer or float
 * types, maps points between client areas through screen coordinates, and measures or samples
 * distances. Conversions to integer types truncate toward zero, and the coordinate methods wrap
 * ClientToScreen and ScreenToClient around them. GeneratePointsAlongLine uses GetDistance to place
 * evenly spaced points.
 */
using System.Collections.Generic;
using System.Windows;

namespace DraveZo
{
    public class PointHelper
    {
        /// <summary>
        /// Floor for the spacing in GeneratePointsAlongLine; it also keeps the divisor there above
        /// zero.
        /// </summary>
        private const int MinAvgDistanceBetweenPoints = 3;

        /// <summary>
        /// The casts truncate toward zero, so (2.7, -2.7) becomes (2, -2).
        /// </summary>
        public static System.Drawing.Point toPoint(System.Drawing.PointF ptf)
        {
            return new System.Drawing.Point((int)ptf.X, (int)ptf.Y);
        }

        public static System.Drawing.Point[] toPoint(System.Drawing.PointF[] ptfs)
        {
            int ptfCount = ptfs.Length;
            System.Drawing.Point[] pt = new System.Drawing.Point[ptfCount];
            for (int i = 0; i < ptfCount; i++)
                pt[i] = toPoint(ptfs[i]);
            return pt;
        }

        public static System.Drawing.PointF toPointF(System.Drawing.Point p)
        {
            return new System.Drawing.PointF(p.X, p.Y);
        }

        public static System.Drawing.PointF[] toPointF(System.Drawing.Point[] pts)
        {
            int count = pts.Length;
            System.Drawing.PointF[] ptfs = new System.Drawing.PointF[count];
            for (int i = 0; i < count; i++)
                ptfs[i] = toPointF(pts[i]);
            return ptfs;
        }

        public static System.Drawing.PointF PointToPointF(Point p)
        {
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }

        public static System.Drawing.Point PointToDrawingPoint(Point p)
        {
            return new System.Drawing.Point((int)p.X, (int)p.Y);
        }

        public static System.Drawing.Point[] PointsToDrawingPoints(Point[] pts)
        {
            int count = pts.Length;
            System.Drawing.Point[] drp = new System.Drawing.Point[count];
            for (int i = 0; i < count; i++) 
                drp[i] = PointToDrawingPoint(pts[i]);
            return drp;
        }

        public static Point DrawingPointToPoint(System.Drawing.Point p)
        {
            return new Point((double)p.X, (double)p.Y);
        }

        /// <summary>
        /// Each field is truncated separately, so Left 1.6 with Width 2.6 becomes Left 1, Width 2,
        /// moving the right edge from 4.2 to 3.
        /// </summary>
        public static System.Drawing.Rectangle RectToRectangle(System.Windows.Rect r)
        {
            return new System.Drawing.Rectangle((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);
        }

        public static Point ConvertToScreen(System.IntPtr hWndSrc, System.Windows.Point pt)
        {
            System.Drawing.Point drPt = PointHelper.PointToDrawingPoint(pt);
            //converts a point to screen coordinates
            NativeInteropMethods.ClientToScreen(hWndSrc, ref drPt);
            return PointHelper.DrawingPointToPoint(drPt);
        }

        public static Point ConvertToClient(System.IntPtr hWndClient, System.Windows.Point ptScreen)
        {
            //converts a screen point to client coordinates
            System.Drawing.Point drPt = PointHelper.PointToDrawingPoint(ptScreen);
            NativeInteropMethods.ScreenToClient(hWndClient, ref drPt);
            return PointHelper.DrawingPointToPoint(drPt);
        }

        /// <summary>
        /// Goes from hWndSrc's client area to hWndTarget's through screen coordinates; unlike
        /// ConvertToScreen and ConvertToClient, the result also passes through
        /// DPIUtils.DivideByDPI.
        /// </summary>
        public static Point ConvertPointCoords(System.IntPtr hWndSrc, System.IntPtr hWndTarget, System.Windows.Point pt)
        {
            System.Drawing.Point drPt = PointHelper.PointToDrawingPoint(pt);
            NativeInteropMethods.ClientToScreen(hWndSrc, ref drPt);
            NativeInteropMethods.ScreenToClient(hWndTarget, ref drPt);
            return DPIUtils.DivideByDPI(PointHelper.DrawingPointToPoint(drPt));
        }

        /// <summary>
        /// Manhattan length as a cheap estimate: (3, -4) gives 7 where the true length is 5.
        /// </summary>
        public static double GetApproxLength(Point ptOffset)
        {
	        return System.Math.Abs(ptOffset.X) + System.Math.Abs(ptOffset.Y);
        }

        public static double GetApproxDistance(Point pt1, Point pt2)
        {
	        return System.Math.Abs(pt2.X - pt1.X) + System.Math.Abs(pt2.Y - pt1.Y);
        }

        /// <summary>
        /// Equal points return 0 without the square root; (0,0) to (3,4) gives 5.
        /// </summary>
        public static double GetDistance(Point p1, Point p2)
        {
	        if(p1 == p2)
	        {
                return 0.0;
	        }
	        else
	        {
		        return System.Math.Sqrt((p2.X-p1.X)*(p2.X-p1.X) + (p2.Y-p1.Y)*(p2.Y-p1.Y));
	        }
        }

        /// <summary>
        /// For p1 (0,0), p2 (10,0) and spacing 2, spacing rises to 3, numPts is 3, and i = 0..2
        /// adds (0,0), (3.33,0), (6.67,0), giving (0,0), (0,0), (3.33,0), (6.67,0), (10,0).
        /// </summary>
        public static List<Point> GeneratePointsAlongLine(Point p1, Point p2, int avgDistanceBetweenPoints)
        {
            List<Point> vPoints = new List<Point>();
            vPoints.Add(p1);
            double fDist = GetDistance(p1, p2);
            if (avgDistanceBetweenPoints < MinAvgDistanceBetweenPoints)
                avgDistanceBetweenPoints = MinAvgDistanceBetweenPoints;
            // The cast applies to fDist before integer division, so a segment shorter than the
            // spacing yields only p1 and p2.
            int numPts = (int)fDist / avgDistanceBetweenPoints;
            if (numPts > 0)
            {
                double fDivisor = (double)numPts;
                for (int i = 0; i < numPts; i++)
                {
                    Point pt = new Point(p1.X + ((p2.X - p1.X) * i) / fDivisor, p1.Y + ((p2.Y - p1.Y) * i) / fDivisor);
                    vPoints.Add(pt);
                }
            }
            vPoints.Add(p2);

            return vPoints;
        }
    }
}
