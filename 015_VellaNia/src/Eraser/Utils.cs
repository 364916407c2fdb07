/*
 * Geometry and point-list helpers for erasing ink. A stroke is a List<InkPoint> where each point's
 * IsConnectedToNext flag says whether a segment runs to the following point, and IsConnected reads
 * that flag with bounds checks. FindAreaToErase turns one eraser move into a four-corner quad.
 * IntersectPolygon classifies a line against that quad and returns its crossing points, using
 * IsInPolygon, IsToTheLeft, PointOnLine and PointOfLineSegmentIntersection. The list editors take
 * a segment index and replacement points and rewire the flags so a segment is shortened, split or
 * dropped, and PurgeEraserStrokes strips points that belong to no segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VellaNia.Model;
using System.Windows;

namespace VellaNia.Eraser
{
    public static class Utils
    {
        /// <summary>
        /// Result of IntersectPolygon: which ends of the tested line lie strictly inside the quad,
        /// or that both lie outside and the line crosses the edges twice; NO_INTERSECT also covers
        /// an end inside with no edge crossing found.
        /// </summary>
        public enum IntersectCode
        {
            NO_INTERSECT,
            START_INSIDE,
            END_INSIDE,
            BOTH_INSIDE,
            INTERSECT_TWICE
        };

        /// <summary>
        /// The last index returns false, so the final point of the list never starts a segment
        /// whatever its flag says; out-of-range indexes such as -1 are also false, which lets
        /// callers test i - 1 at index 0.
        /// </summary>
        public static bool IsConnected(List<InkPoint> points, int i)
        {
            if (i < 0 || i >= points.Count - 1)
            {
                return false;
            }
            return points[i].IsConnectedToNext;
        }

        /// <summary>
        /// Removes only the start point when nothing links into it. If the previous point is
        /// connected to it, the start point is kept as an end point instead.
        /// </summary>
        public static void RemoveEntireSegment(List<InkPoint> points, int iSegmentStartIndex)
        {
            // IsConnected(-1) is false, so at index 0 the point is removed, and removal shifts
            // every later index down by one.
            if (IsConnected(points, iSegmentStartIndex - 1))
            {
                // The entry is copied out, changed and written back so the cleared flag is stored
                // in the list.
                InkPoint iPoint = points[iSegmentStartIndex];
                iPoint.IsConnectedToNext = false;
                points[iSegmentStartIndex] = iPoint;
                return;
            }
            points.RemoveAt(iSegmentStartIndex);
        }

        /// <summary>
        /// Compares squared distances, so no square root is needed: true when the test point is no
        /// farther from either end than the ends are from each other. It does not check that the
        /// point is on the line; with ends (0,0) and (10,0), (5,5) gives 50 and 50 against 100 and
        /// passes, while (11,0) gives 121 and fails.
        /// </summary>
        public static bool IsBetween(Point ptTest, Point ptOne, Point ptTwo)
        {
            double endDistance = ((ptOne.X - ptTwo.X) * (ptOne.X - ptTwo.X)) + (((ptOne.Y - ptTwo.Y) * (ptOne.Y - ptTwo.Y)));

            double testDistance = (((ptOne.X - ptTest.X) * (ptOne.X - ptTest.X)) + ((ptOne.Y - ptTest.Y) * (ptOne.Y - ptTest.Y)));    // Other point
            if (testDistance > endDistance)
                return false;

            double testDistance2 = (((ptTwo.X - ptTest.X) * (ptTwo.X - ptTest.X)) + ((ptTwo.Y - ptTest.Y) * (ptTwo.Y - ptTest.Y)));    // Other point
            if (testDistance2 > endDistance)
                return false;

            return true;
        }


        /// <summary>
        /// Cuts the segment starting at iStartPointIndex into two: the start stays connected to
        /// ptBreak, which ends the first piece, and ptEndBreak starts the second piece that runs on
        /// to the old end. For [A(connected), B] at index 0 the list becomes [A,
        /// ptBreak(unconnected), ptEndBreak(connected), B]; pt2 goes in at +2 only after pt1 is in
        /// place, so the order of the inserts matters.
        /// </summary>
        public static void SplitSegment(List<InkPoint> points, int iStartPointIndex, Point ptBreak, Point ptEndBreak)
        {
            InkPoint pt1 = new InkPoint(ptBreak.X, ptBreak.Y);
            pt1.IsConnectedToNext = false;
            points.Insert(iStartPointIndex + 1, pt1);

            InkPoint pt2 = new InkPoint(ptEndBreak.X, ptEndBreak.Y);
            pt2.IsConnectedToNext = true;
            points.Insert(iStartPointIndex + 2, pt2);
        }

        /// <summary>
        /// Overwrites the segment start with a new connected point built from ptNewStart's
        /// coordinates alone, so the part of the segment before it disappears and no other data of
        /// the old point is carried over.
        /// </summary>
        public static void ReplaceSegmentStart(List<InkPoint> points, int iSegmentStartIndex, Point ptNewStart)
        {
            InkPoint pt = new InkPoint(ptNewStart.X, ptNewStart.Y);
            pt.IsConnectedToNext = true;
            points[iSegmentStartIndex] = pt;

            // Update the previous point to indicate that it's the end of a segment. 
            if (iSegmentStartIndex != 0)
            {
                // Cutting the previous point's link keeps it from still drawing into the moved
                // start; index 0 has no previous point.
                InkPoint iPoint = points[iSegmentStartIndex - 1];
                iPoint.IsConnectedToNext = false;
                points[iSegmentStartIndex - 1] = iPoint;
            }
        }

        /// <summary>
        /// The new end point is unconnected and goes before the old end point, which stays as the
        /// start of the next segment.
        /// </summary>
        public static void ReplaceSegmentEnd(List<InkPoint> points, int iSegmentEndIndex, Point ptNewEnd)
        {
            InkPoint pt = new InkPoint(ptNewEnd.X, ptNewEnd.Y);
            pt.IsConnectedToNext = false;
            // Inserting at the end index puts the new point right after the segment start, whose
            // flag is unchanged, so the start now connects to ptNewEnd; every index from
            // iSegmentEndIndex on shifts up by one.
            points.Insert(iSegmentEndIndex, pt);
        }

        /// <summary>
        /// Removes every point that neither connects to the next point nor is reached from the
        /// previous one.
        /// </summary>
        public static void PurgeEraserStrokes(List<InkPoint> points)
        {
            // Leading points with no outgoing link cannot be reached from anything, so they go
            // first; a lone point or an all-unconnected list ends empty, since IsConnected is
            // false for the last index.
            while (points.Count > 0 && !IsConnected(points, 0))
            {
                points.RemoveAt(0);
            }

            // Now, the first segment should be valid. 
            for (int i = 1; i < points.Count; i++)
            {
                // A point stays when the previous one connects into it or it starts a segment
                // itself; i-- rechecks the same index after RemoveAt shifts the next point into
                // it. Example: [A c, B u, C u, D c, E u] loses only C.
                if (!IsConnected(points, i - 1) && !IsConnected(points, i))
                {
                    points.RemoveAt(i);
                    i--;
                }
            }

            if (points.Count == 1)
            {
                points.Clear();
            }
        }

        /// <summary>
        /// Axis-aligned box of all points, widened by half the stroke width on every side; it is
        /// private and called only with width 0 here, which gives the plain bounding box. An empty
        /// list would leave the MaxValue/MinValue seeds in place, and the caller returns before
        /// that case.
        /// </summary>
        private static Rect GetBounds(List<Point> pointArray, uint strokeWidth)
        {
            double left = double.MaxValue;
            double right = double.MinValue;
            double top = double.MaxValue;
            double bottom = double.MinValue;

            foreach (Point point in pointArray)
            {
                left = Math.Min(left, point.X);
                right = Math.Max(right, point.X);
                top = Math.Min(top, point.Y);
                bottom = Math.Max(bottom, point.Y);
            }

            Rect bounds = new Rect(
                left - strokeWidth / 2,
                top - strokeWidth / 2,
                right - left + strokeWidth,
                bottom - top + strokeWidth
                );

            return bounds;
        }

        public static Rect GetBoundForPoints(List<Point> points)
        {
            if (points == null || points.Count == 0)
            {
                return Rect.Empty;
            }
            else
            {
                Rect bounds = GetBounds(points, 0);
                // A single point or a purely horizontal or vertical run has zero width or height;
                // it is raised to 1 so the rect has area, e.g. one point (3,4) gives
                // Rect(3,4,1,1).
                if (bounds.Width == 0)
                {
                    bounds.Width = 1;
                }
                if (bounds.Height == 0)
                {
                    bounds.Height = 1;
                }
                return bounds;
            }
        }

        /// <summary>
        /// Checks if a test point is in a polygon. Also optionally checks if the point resides anywhere
        /// on the polygon edges.
        /// </summary>
        public static bool IsInPolygon(Point P1, Point P2, Point P3, Point P4, Point T1, bool bIncludeEdge = false)
        {
            bool bVal = false;
            bool bVal2 = false;
            bool bVal3 = false;
            bool bVal4 = false;
            bool bVal5 = false;
            bool bVal6 = false;

            // Edges are walked P1→P2→P3→P4→P1, so corners must be given around the quad, not
            // crosswise. A point inside a convex quad is on the same side of all four edges: all
            // left for one winding, all right for the other, which bVal5 and bVal6 cover.
            bVal = IsToTheLeft(P1, P2, T1);
            bVal2 = IsToTheLeft(P2, P3, T1);
            bVal3 = IsToTheLeft(P3, P4, T1);
            bVal4 = IsToTheLeft(P4, P1, T1);

            bVal5 = (bVal == true) && (bVal2 == true) && (bVal3 == true) && (bVal4 == true);
            bVal6 = (bVal == false) && (bVal2 == false) && (bVal3 == false) && (bVal4 == false);

            if (!bVal5 && !bVal6)
            {
                // If we can't tell if the point lies in the quad with the previous tests, 
                // then check the edges... if it doesn't lie on the edges, then it's not in
                // the quad. 
                if (bIncludeEdge)
                {
                    // The edge test uses thickness 1, so points within about half a unit of an
                    // edge also count as inside.
                    List<Point> pPolygonPoints = new List<Point>() { P1, P2, P3, P4 };
                    return IsPointOnPolygonEdge(pPolygonPoints, T1);
                }
                else
                    return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Absolute, strict tolerance of 0.0001 regardless of magnitude, used for coordinates and
        /// slopes alike.
        /// </summary>
        public static bool Near(double a, double b)
        {
            bool bret = false;
            if (Math.Abs(a - b) < .0001)
                bret = true;
            return bret;
        }

        /// <summary>
        /// Returns true if the test point is to the left of the line formed by two points.
        /// </summary>
        public static bool IsToTheLeft(Point L1, Point L2, Point ptTest)
        {
            // Left is taken in a y-up frame relative to the direction L1→L2, and a point on the
            // line counts as left. For L1 (0,0), L2 (0,10), any point with X <= 0 is left; on a
            // y-down screen that is the visual right. L1 equal to L2 falls into the vertical
            // branch and compares X only.
            bool bVal = false;

            if (Near(L1.X, L2.X))
            {
                // vertical
                if (L1.Y < L2.Y)
                {
                    if (L1.X >= ptTest.X)
                        bVal = true;
                    else
                        bVal = false;
                }
                else
                {
                    if (L1.X <= ptTest.X)
                        bVal = true;
                    else
                        bVal = false;
                }
            }
            else
            {
                // line slope
                double m = (L2.Y - L1.Y) / (L2.X - L1.X);

                // Slopes within 0.0001 of zero are treated as horizontal, so only Y is compared.
                if (Near(m, 0))
                {
                    // horizontal.
                    if (L1.X < L2.X) // towards the right.
                    {
                        if (L1.Y <= ptTest.Y)
                            bVal = true;
                        else
                            bVal = false;
                    }
                    else  // towards the left.
                    {
                        if (L1.Y >= ptTest.Y)
                            bVal = true;
                        else
                            bVal = false;
                    }
                }
                else
                {
                    // y intercept
                    double b = L1.Y - (m * L1.X);

                    // XNew is where the line reaches the test point's Y; comparing it with the
                    // test X gives the side, and the direction and sign of m flip the sense. For
                    // L1 (0,0), L2 (10,10): m 1, b 0, test (2,5) gives XNew 5 >= 2, so left.
                    double XNew = (ptTest.Y - b) / m;

                    if (L1.X < L2.X)
                    {
                        // LTOR
                        // m can be > 0, or < 0 here. 
                        if (m < 0)
                        {
                            if (XNew <= ptTest.X)
                                bVal = true;
                            else
                                bVal = false;
                        }
                        else
                        {
                            if (XNew >= ptTest.X)
                                bVal = true;
                            else
                                bVal = false;
                        }
                    }
                    else
                    {
                        // RTOL
                        if (m < 0)
                        {
                            if (XNew >= ptTest.X)
                                bVal = true;
                            else
                                bVal = false;
                        }
                        else
                        {
                            if (XNew <= ptTest.X)
                                bVal = true;
                            else
                                bVal = false;
                        }
                    }
                }
            }

            return bVal;
        }

        public static bool IsPointOnPolygonEdge(List<Point> pPolygonPoints, Point testPoint)
        {
            // Starting P2 at the last point makes the first pass test the closing edge last→first,
            // then each edge in turn; an empty list makes the index -1 and List throws.
            Point P1, P2;

            // The last point is also the end of a segment in the polygon. 
            P2 = pPolygonPoints[pPolygonPoints.Count - 1];

            // Go through the array points. 
            for (int i = 0; i < pPolygonPoints.Count; ++i)
            {
                P1 = P2;
                P2 = pPolygonPoints[i];
                if (PointOnLine(testPoint, P1, P2, 1))
                    return true;
            }

            return false;
        }

        public static bool PointOnLine(Point ptTest, Point ptSeg1, Point ptSeg2, int iThickness)
        {
            // Quick reject against the segment's box grown by half the thickness; inside it, a
            // horizontal or vertical segment accepts the point at once.
            Rect rLine = new Rect(ptSeg1, ptSeg2);

            // Width and height are read before Inflate, so theta uses the segment's own extent.
            double width = rLine.Width;
            double height = rLine.Height;

            rLine.Inflate(iThickness / 2.0, iThickness / 2.0);
            if (!rLine.Contains(ptTest))
            {
                return false;
            }
            else
            {
                // straight line
                if (Near(ptSeg1.X, ptSeg2.X) || Near(ptSeg1.Y, ptSeg2.Y))
                {
                    return true;
                }
                else
                {
                    double m = (ptSeg2.Y - ptSeg1.Y) / (ptSeg2.X - ptSeg1.X);

                    // y = mx + b;
                    double b = ptSeg1.Y - (m * ptSeg1.X);

                    // ptTestY1 is the intercept of the line with slope m through the test point;
                    // the point is in the band when that intercept is within tpHeight of b.
                    double ptTestY1 = ptTest.Y - (m * ptTest.X);


                    double theta = Math.Atan(width / height);

                    // theta is the segment's angle from vertical, so half the thickness over
                    // sin(theta) is the band's half-height along Y. For (0,0)-(10,10) with
                    // thickness 1: theta 45°, tpHeight ≈ 0.707, b 0; (5,5.5) gives 0.5 and passes,
                    // (5,6) gives 1 and fails.
                    double tpHeight = ((double)iThickness / 2) / Math.Sin(theta);

                    double highVariance = b + tpHeight;
                    double lowVariance = b - tpHeight;


                    bool bAbove = false;
                    bool bBelow = false;
                    if (ptTestY1 <= highVariance)
                        bAbove = true;

                    if (ptTestY1 >= lowVariance)
                        bBelow = true;

                    if (bAbove && bBelow)
                        return true;
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// Find the points of intersection of ref line with the polygon
        /// </summary>
        public static IntersectCode IntersectPolygon(Point P1, Point P2,
                                                     Point P3, Point P4, Point L1, Point L2,
                                                     ref Point ptReturnOne, ref Point ptReturnTwo)
        {
            IntersectCode retVal = IntersectCode.NO_INTERSECT;
            bool bVal = false;
            bool bVal2 = false;
            bool bStartInside = false;
            bool bEndInside = false;

            // These inside tests exclude edges; when both ends are inside it returns before
            // touching the ref points.
            bStartInside = IsInPolygon(P1, P2, P3, P4, L1, false);
            bEndInside = IsInPolygon(P1, P2, P3, P4, L2, false);
            if ((bStartInside == true) && (bEndInside == true))
                return IntersectCode.BOTH_INSIDE;


            // Edges are tried in order P1P2, P2P3, P3P4, P4P1; the first hit goes to ptReturnOne,
            // later ones to ptReturnTwo, and testing stops after two hits. ptReturnTwo carries a
            // hit only when two are found, and a failed test can still write into the ref point it
            // was given.
            int iNumberOfIntersections = 0;

            bVal = PointOfLineSegmentIntersection(P1, P2, L1, L2, ref ptReturnOne);

            if (bVal)
                ++iNumberOfIntersections;

            if (iNumberOfIntersections == 0)
                bVal2 = PointOfLineSegmentIntersection(P2, P3, L1, L2, ref ptReturnOne);
            else
                bVal2 = PointOfLineSegmentIntersection(P2, P3, L1, L2, ref ptReturnTwo);

            if (bVal2)
                ++iNumberOfIntersections;

            if (iNumberOfIntersections < 2)
            {
                if (iNumberOfIntersections == 0)
                    bVal2 = PointOfLineSegmentIntersection(P3, P4, L1, L2, ref ptReturnOne);
                else
                    bVal2 = PointOfLineSegmentIntersection(P3, P4, L1, L2, ref ptReturnTwo);

                if (bVal2)
                    ++iNumberOfIntersections;
            }

            if (iNumberOfIntersections < 2)
            {
                if (iNumberOfIntersections == 0)
                    bVal2 = PointOfLineSegmentIntersection(P4, P1, L1, L2, ref ptReturnOne);
                else
                    bVal2 = PointOfLineSegmentIntersection(P4, P1, L1, L2, ref ptReturnTwo);

                if (bVal2)
                    ++iNumberOfIntersections;
            }

            if ((bStartInside == false) && (bEndInside == false))
            {
                if (iNumberOfIntersections == 0)
                {
                    return IntersectCode.NO_INTERSECT;
                }
                else if (iNumberOfIntersections == 2)
                {
                    // Squared distances from L1 are enough for ordering: with L1 (0,0) and hits
                    // (8,0) then (2,0), 64 > 4 so they are swapped to (2,0), (8,0).
                    double P1Dist = (L1.X - ptReturnOne.X) * (L1.X - ptReturnOne.X) + (L1.Y - ptReturnOne.Y) * (L1.Y - ptReturnOne.Y);

                    double P2Dist = (L1.X - ptReturnTwo.X) * (L1.X - ptReturnTwo.X) + (L1.Y - ptReturnTwo.Y) * (L1.Y - ptReturnTwo.Y);

                    // Make sure the first returned point is the one closer to the start point L1. 

                    if (P1Dist > P2Dist)
                    {
                        Point pOrigPtOne = new Point(ptReturnOne.X, ptReturnOne.Y);

                        ptReturnOne.X = ptReturnTwo.X;
                        ptReturnOne.Y = ptReturnTwo.Y;

                        ptReturnTwo.X = pOrigPtOne.X;
                        ptReturnTwo.Y = pOrigPtOne.Y;


                    }

                    return IntersectCode.INTERSECT_TWICE;
                }
            }

            // With one end inside and at least one hit, the inside end names the code; ptReturnOne
            // holds the first hit found and the pair is not reordered.
            if (iNumberOfIntersections == 0)
                retVal = IntersectCode.NO_INTERSECT;
            else if (bStartInside)
                retVal = IntersectCode.START_INSIDE;
            else // (bEndInside)
                retVal = IntersectCode.END_INSIDE;

            return retVal;
        }

        /// <summary>
        /// Returns true and sets ptReturn when segment P1P2 meets segment L1L2. Points are passed
        /// by value, so the reordering and swapping below change only local copies.
        /// </summary>
        public static bool PointOfLineSegmentIntersection(Point P1, Point P2, Point L1, Point L2, ref Point ptReturn)
        {
            bool bRet = false;

            Point temp = new Point();

            // After both sorts, P1.X <= P2.X and L1.X <= L2.X, which the X-range test further down
            // depends on.
            if (P1.X > P2.X)   // sort points left to right, prevents incorrect repeat return values.
            {
                temp = P1;
                P1 = P2;
                P2 = temp;
            }

            if (L1.X > L2.X)
            {
                temp = L1;
                L1 = L2;
                L2 = temp;
            }

            // These bounds feed a box test: segments whose boxes do not overlap cannot meet.
            double P1YMin = Math.Min(P1.Y, P2.Y);
            double P1YMax = Math.Max(P1.Y, P2.Y);
            double L1YMin = Math.Min(L1.Y, L2.Y);
            double L1YMax = Math.Max(L1.Y, L2.Y);

            // Case 1, no intersection
            if ((P2.X < L1.X) || (P1.X > L2.X) || (L1YMin > P1YMax) || (P1YMin > L1YMax))
            {
                return false;
            }

            // Case 1.5, tougher no intersection
            if (Near(P1.X, P2.X) && Near(L1.X, L2.X))
            {
                // Two vertical segments on different X never meet.
                if (Near(L1.X, P1.X) == false)
                    return false;
            }

            // When L is vertical the segments trade names, so the vertical one becomes P and L's
            // slope stays finite below; both pairs stay sorted by X.
            if (Near(L1.X, L2.X))
            {
                // if the line is vertical, swap the two segments.
                temp = P1;
                P1 = L1;
                L1 = temp;
                temp = L2;
                L2 = P2;
                P2 = temp;
            }


            // For a flat P, an end of L lying at P's Y is returned directly, its X already bounded
            // by the box test. P (0,5)-(10,5) and L (2,5)-(8,9) return (2,5).
            if (Near(P1.Y, P2.Y))
            {
                // Horizontal scenario
                if (Near(L1.Y, P1.Y))
                {
                    ptReturn.X = L1.X;
                    ptReturn.Y = L1.Y;
                    return true;
                }
                else if (Near(L2.Y, P1.Y))
                {
                    ptReturn.X = L2.X;
                    ptReturn.Y = L2.Y;
                    return true;
                }
            }

            // Reaching here with L still vertical means both segments are vertical on the same X;
            // overlapping vertical segments report no point.
            if (Near(L1.X, L2.X))
                return false;

            double L1m = (L2.Y - L1.Y) / (L2.X - L1.X);
            double L1b = L1.Y - (L1m * L1.X);

            // Exact comparison: a P that is nearly but not exactly vertical still takes the slope
            // path.
            if (P1.X != P2.X)
            {
                double P1m = (P2.Y - P1.Y) / (P2.X - P1.X);
                double P1b = P1.Y - (P1m * P1.X);

                // segment one: y = P1m x + P1b
                // segment two: y = L1m x + L1b;

                if (Near(P1m, L1m))
                {
                    return false; // false because technically there's no answer if it's horizontal and doesn't pass through the line
                }
                else
                {
                    // P1m x + P1b = L1m x + L1b;
                    // a * x = c
                    // x = c / a

                    // x = (L1b - P1b) / (P1m - L1m);
                    double x = (L1b - P1b) / (P1m - L1m);
                    // x must lie in both X ranges, which works because of the earlier sort. P
                    // (0,0)-(10,10), L (0,10)-(10,0): L1m -1, L1b 10, P1m 1, P1b 0, x = 10 / 2 =
                    // 5, giving (5,5).
                    if (x < P1.X || x < L1.X || x > P2.X || x > L2.X)
                    {
                        return false;
                    }
                    ptReturn.Y = (P1m * x) + P1b;
                    ptReturn.X = x;
                    bRet = true;
                }
            }
            else
            {
                // P is exactly vertical: the point is where L crosses P's X, and it counts only
                // within P's Y span; ptReturn is written even when false is returned.
                ptReturn.Y = (L1m * P1.X) + L1b;
                ptReturn.X = P1.X;

                if (P1.Y < P2.Y)
                {
                    if ((ptReturn.Y >= P1.Y) && (ptReturn.Y <= P2.Y))
                        bRet = true;
                    else
                        bRet = false;
                }
                else
                {
                    if ((ptReturn.Y <= P1.Y) && (ptReturn.Y >= P2.Y))
                        bRet = true;
                    else
                        bRet = false;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Distance squared between two points
        /// </summary>
        public static double DistanceSquared(Point pt1, Point pt2)
        {
            double x1 = pt2.X - pt1.X;
            double y1 = pt2.Y - pt1.Y;
            return x1 * x1 + y1 * y1;
        }

        /// <summary>
        /// Finds the area between two points considering a chixel eraser.
        /// </summary>
        /// <param name="ptOne">Beginning point</param>
        /// <param name="ptTwo">End point</param>
        /// <param name="fEraserRadius">Eraser radius</param>
        /// <returns>The corners of the area to erase</returns>
        public static List<Point> FindAreaToErase(Point ptOne, Point ptTwo, int fEraserRadius)
        {
            List<Point> erasePolygon = new List<Point>();

            // (i, j) is the unit vector from ptTwo to ptOne and radius times (j, -i) the sideways
            // offset. ptOne (0,0), ptTwo (10,0), radius 2: i -1, j 0, corners (0,2), (0,-2),
            // (10,-2), (10,2). The quad reaches sideways only, not past the ends; equal points
            // give dDist 0 and NaN corners.
            double dDist = Math.Sqrt(Utils.DistanceSquared(ptOne, ptTwo));

            double i = (ptOne.X - ptTwo.X) / dDist;
            double j = (ptOne.Y - ptTwo.Y) / dDist;

            // ! IMPORTANT: the corners of the occluder have to be visited in CW or CCW order
            double fXComponent = fEraserRadius;
            double fYComponent = fXComponent;
            fXComponent *= j;
            fYComponent *= i;

            erasePolygon.Add(new Point(ptOne.X + fXComponent, ptOne.Y - fYComponent));
            erasePolygon.Add(new Point(ptOne.X - fXComponent, ptOne.Y + fYComponent));
            erasePolygon.Add(new Point(ptTwo.X - fXComponent, ptTwo.Y + fYComponent));
            erasePolygon.Add(new Point(ptTwo.X + fXComponent, ptTwo.Y - fYComponent));

            return erasePolygon;
        }


    }

}
