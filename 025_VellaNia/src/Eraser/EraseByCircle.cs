/*
 * Cuts the part of an ink stroke that lies inside a circular eraser and edits the InkPoint list in
 * place. First, a square around the circle is tested against the stroke bounds to reject misses
 * cheaply. Then each connected segment is handled in coordinates relative to the circle centre:
 * segments with both ends inside are removed; otherwise the line–circle intersections are solved
 * and the segment is split, or its start or end is trimmed, through the Utils helpers. The loop
 * index is adjusted after each edit because every helper changes the list length. If anything
 * changed, eraser strokes are purged and the same list is returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using VellaNia.Model;

namespace VellaNia.Eraser
{
    class EraseByCircle
    {
        public static EraseResult Erase(List<InkPoint> points, Point eraserCenter, int eraserRadius, Rect pointsBound)
        {
            // An empty stroke or a zero radius gives a result with no list, which is the same as
            // NotModified.
            if (points.Count == 0 || eraserRadius == 0)
                return new EraseResult(false, null);


            Rect eraserBound = new Rect(eraserCenter, new Size(0, 0));
            // The square has side 2r around the centre; centre (50,50) with r 10 gives
            // (40,40)–(60,60).
            eraserBound.Inflate(eraserRadius, eraserRadius);
            Rect intersectBounds = Rect.Intersect(eraserBound, pointsBound);
            if (intersectBounds.IsEmpty)
                return EraseResult.NotModified;

            if (points.Count == 1)
            {
                // A lone point is tested against the square, not the circle, so a point in a
                // corner of the square is also erased.
                if (eraserBound.Contains(points[0].PointData))
                {
                    points.Clear();
                    return new EraseResult(true, points);
                }
                return EraseResult.NotModified;
            }
            // Squared distances are compared with the squared radius, so no square root is needed
            // for the inside tests.
            int iEerserRadisSquare = eraserRadius * eraserRadius;

            bool bModified = false;

            for (int i = 1; i < points.Count; i++)
            {
                if (Utils.IsConnected(points, i-1))
                {
                    Point pnts1 = new Point(points[i - 1].X, points[i - 1].Y);
                    Point pnts2 = new Point(points[i - 1].X, points[i - 1].Y);
                    // pnts2 is the segment start relative to the centre, while pnts1 and pnts3
                    // stay in absolute coordinates.
                    pnts2 = new Point(pnts2.X - eraserCenter.X, pnts2.Y - eraserCenter.Y);
                    Point pnts3 = new Point(points[i].X, points[i].Y);

                    Rect segmentBounds = new Rect(pnts1, pnts3);
                    // Inflating by half a pixel gives horizontal or vertical segments, whose
                    // bounds have zero width or height, an area that can overlap the eraser.
                    segmentBounds.Inflate(.5f, .5f);
                    intersectBounds = Rect.Intersect(segmentBounds, eraserBound);

                    if (intersectBounds.IsEmpty)
                        continue;

                    Point pnts4 = new Point(pnts3.X, pnts3.Y);
                    pnts4.X = pnts4.X - eraserCenter.X;
                    pnts4.Y = pnts4.Y - eraserCenter.Y;
                    
                    // The comparison is strict, so an end point exactly on the circle counts as
                    // outside.
                    bool isEndInCircle = (pnts4.X * pnts4.X + pnts4.Y * pnts4.Y < iEerserRadisSquare);
                    bool isStartInCircle = ( pnts2.X * pnts2.X + pnts2.Y * pnts2.Y < iEerserRadisSquare);
                    if (isEndInCircle && isStartInCircle)
                    {
                        Utils.RemoveEntireSegment(points, i-1);
                        // The index is stepped back to match the list change made by
                        // RemoveEntireSegment.
                        i--;
                        bModified = true;
                        continue;
                    }

                    Point intersection1 = new Point(0, 0), intersection2 = new Point(0, 0);
                    bool bFind1, bFind2 = false;
                    // For a vertical line x = c, the circle x²+y²=r² gives y = ±√(r²−c²); for
                    // example, c 6 and r 10 give y = ±8.
                    if (pnts4.X == pnts2.X) //vertical line, no geometry location
                    {
                        if (pnts2.X >= eraserRadius)
                        {
                            bFind1 = false;
                        }
                        else
                        {
                            // The 0.01 floor keeps the square-root argument positive.
                            double yVal = Math.Max(0.01, iEerserRadisSquare - pnts2.X * pnts2.X);
                            yVal = Math.Sqrt(yVal);
                            intersection1.X = pnts2.X + eraserCenter.X;
                            intersection1.Y = yVal + eraserCenter.Y;

                            intersection2.X = pnts2.X + eraserCenter.X;
                            intersection2.Y = eraserCenter.Y - yVal;
                            bFind1 = true;
                        }
                    }
                    else
                    {
                        // The line through the relative end points is y = a·x + value.
                        // Substituting it into x²+y²=r² gives (1+a²)x² + 2·a·value·x + value²−r² =
                        // 0, and B is that quadratic's discriminant.
                        double a = (pnts4.Y - pnts2.Y) / (pnts4.X - pnts2.X);
                        double ASquare = a * a;
                        double value = pnts4.Y - a * pnts4.X;
                        double valueSquare = value * value;

                        // Example: a horizontal line y = 6 (a 0, value 6) with r 10 gives B =
                        // −4·(36−100) = 256 and x = ±16/2 = ±8.
                        double B = 4 * ASquare * valueSquare - 4 * (1 + ASquare) * (valueSquare - iEerserRadisSquare);
                        // A negative discriminant means the line misses the circle.
                        if (B < 0.0f)
                        {
                            bFind1 = false;
                        }
                        else
                        {
                            B = Math.Sqrt(B);

                            double xVal1 = (- 2 * a * value - B) / (2 * (1 + ASquare));
                            double xVal2 = (- 2 * a * value + B) / (2 * (1 + ASquare));
                            intersection1.X = xVal1 + eraserCenter.X;
                            intersection1.Y = a * xVal1 + value + eraserCenter.Y;
                            intersection2.X = xVal2 + eraserCenter.X;
                            intersection2.Y = a * xVal2 + value + eraserCenter.Y;
                            bFind1 = true;
                        }

                    }

                    // The two points lie on the infinite line; IsBetween checks whether each one
                    // falls within the segment.
                    if (bFind1)
                    {
                        bFind2 = false;
                        bool bInSegment = Utils.IsBetween(intersection1, pnts3, pnts1);
                        // When the line only touches the circle, both solutions are the same
                        // point, so it is tested only once.
                        if (intersection1.X != intersection2.X || intersection1.Y != intersection2.Y)
                        {
                            bFind2 = Utils.IsBetween(intersection2, pnts3, pnts1);
                        }

                        if (bInSegment && bFind2)
                        {
                            // Squared distances from the segment end decide the order: the
                            // intersection nearer the start is passed first to SplitSegment.
                            double iDiff1 = (intersection1.X - pnts3.X) * (intersection1.X - pnts3.X) + (intersection1.Y - pnts3.Y) * (intersection1.Y - pnts3.Y);
                            double iDiff2 = (intersection2.X - pnts3.X) * (intersection2.X - pnts3.X) + (intersection2.Y - pnts3.Y) * (intersection2.Y - pnts3.Y);
                            if (iDiff1 < iDiff2)
                            {
                                Utils.SplitSegment(points, i - 1, intersection2, intersection1);
                            }
                            else
                            {
                                Utils.SplitSegment(points, i - 1, intersection1, intersection2);
                            }
                            // This skips past the points added by SplitSegment so the new pieces
                            // are not processed again.
                            i += 2;
                            bModified = true;
                        }
                        else if (bInSegment || bFind2)
                        {
                            if (isStartInCircle)
                            {
                                Utils.ReplaceSegmentStart(points, i - 1, bInSegment ? intersection1 : intersection2);
                                bModified = true;
                            }
                            else if (isEndInCircle)
                            {
                                Utils.ReplaceSegmentEnd(points, i, bInSegment ? intersection1 : intersection2);
                                // The increment moves past the replaced end point.
                                i++;
                                bModified = true;
                            }
                        }
                    }
                }
            }
            if (bModified)
            {
                Utils.PurgeEraserStrokes(points);
                return new EraseResult(true, points);
            }
            return EraseResult.NotModified;
        }
    }
}
