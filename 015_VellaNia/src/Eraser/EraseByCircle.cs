using System;
using System.Collections.Generic;
using System.Windows;
using VellaNia.Model;

namespace VellaNia.Eraser
{
    /// <summary>
    /// Cuts a circle out of a stroke's points. The list is edited in place, and the same list is
    /// returned as the result.
    /// </summary>
    class EraseByCircle
    {
        /// <summary>
        /// Erases a circular area from the given ink points
        /// </summary>
        /// <param name="points">Ink points to erase from.</param>
        /// <param name="eraserCenter">Logical center of the eraser circle.</param>
        /// <param name="eraserRadius">Radius of the eraser in inkspace.</param>
        /// <param name="pointsBound">Bounding rectangle of the points.</param>
        /// <returns>The result of the erasure; when modified, it holds the
        /// remaining points, which is empty if the entire stroke was erased.
        /// </returns>
        public static EraseResult Erase(
            List<InkPoint> points,
            System.Windows.Point eraserCenter,
            int eraserRadius,
            Rect pointsBound)
        {
            // This gives a null Result, the same as NotModified.
            if (points.Count == 0 || eraserRadius == 0)
            {
                return new EraseResult(false, null);
                
            }

            // The square around the circle allows a cheap rejection before any per-segment maths.
            System.Windows.Rect eraserBoundingRect = new Rect(
                eraserCenter,
                new Size(0, 0));
            eraserBoundingRect.Inflate(eraserRadius, eraserRadius);
            Rect intersect = Rect.Intersect(eraserBoundingRect, pointsBound);
            if (intersect.IsEmpty)
            {
                return EraseResult.NotModified;
            }


            if (points.Count == 1)
            {
                // Degenerate point case: if the mouse press intersected the
                // object's bounding box, then sure as heck it intersected the
                // point.
                InkPoint point = points[0];
                // A single point is tested against the square, not the circle, so a point in a
                // corner of the square is still erased.
                if (eraserBoundingRect.Contains(point.PointData))
                {
                    points.Clear();
                    return new EraseResult(true, points);
                    
                }
                return EraseResult.NotModified;
            }

            // Squared distances avoid a square root. The int product overflows once the radius
            // goes past 46340.
            int eraserRadiusSq = eraserRadius * eraserRadius;

            bool modified = false;


            // Each pass looks at the segment that ends at index i. Removing or inserting points
            // shifts later indexes, so i is adjusted in the branches below.
            for (int i = 1; i < points.Count; ++i)
            {
                if (Utils.IsConnected(points, i - 1))
                {
                    // A is the segment start in inkspace
                    InkPoint Aink = points[i - 1];
                    System.Windows.Point A = new Point(Aink.X, points[i - 1].Y);
                    
                    InkPoint Bink = points[i - 1];
                    Point B = new Point(Bink.X , points[i - 1].Y );
                    // Moves the point into coordinates centred on the eraser, which the circle
                    // equations below assume.
                    B.X -= eraserCenter.X;
                    B.Y -= eraserCenter.Y;
                    
                    {
                        // Check bounding box; if no intersection, go to next point
                        InkPoint BToAinInk = points[i];
                        Point segmentEndSave = new Point(BToAinInk.X, points[i].Y);
                        Rect segmentBoundingRect = new Rect(A,segmentEndSave );
                        // The half-unit inflation keeps horizontal or vertical segments, whose box
                        // has zero width or height, from being rejected.
                        segmentBoundingRect.Inflate(0.5, 0.5);
                        intersect = Rect.Intersect(segmentBoundingRect, eraserBoundingRect);
                        if (!intersect.IsEmpty)
                        {
                            Point C = new Point(segmentEndSave.X, segmentEndSave.Y);
                            C.X -= eraserCenter.X;
                            C.Y -= eraserCenter.Y;
                            // The test uses strict less-than, so a point exactly on the circle
                            // counts as outside.
                            bool ainside = (C.X * C.X + C.Y * C.Y < eraserRadiusSq);
                            bool binside = (B.X * B.X + B.Y * B.Y < eraserRadiusSq);

                            if (ainside && binside)   // both ends are inside, then should delete this segment
                            {
                                Utils.RemoveEntireSegment(points, i - 1);
                                // The removal shifts the next segment down to the same index, so
                                // the loop visits it again.
                                --i;
                                modified = true;

                                
                            }                               
                            else
                            {
                                
                                // we will now try to calculate intersect points between segment and circle
                                Point p1 = new Point(0, 0);
                                Point p2 = new Point(0, 0);
                                bool solutionExists = false;

                                // Use different calculation if the line is perfectly vertical
                                if (C.X == B.X)
                                {
                                    // Is there any intersection at all?
                                    if (Math.Abs(B.X) < eraserRadius)
                                    {
                                        // Clamping to 0.01 keeps the root positive. A tangent line
                                        // then gives two points 0.2 apart instead of one point.
                                        double underTheRoot = Math.Max(0.01, eraserRadiusSq - B.X * B.X);
                                        double underTheRootSqrt = Math.Sqrt(underTheRoot);
                                        p1.X = B.X + eraserCenter.X;
                                        p1.Y = underTheRootSqrt + eraserCenter.Y;
                                        p2.X = B.X + eraserCenter.X;
                                        p2.Y = eraserCenter.Y - underTheRootSqrt;
                                        solutionExists = true;
                                    }
                                }
                                else
                                {

                                    
                                    // Line formula: y = kx + b
                                    double k = (C.Y - B.Y) / (C.X - B.X);
                                    double kSq = k * k;
                                    double b = C.Y - k * C.X;
                                    double bSq = b * b;

                                    // Quadratic formula to solve equation for x
                                    // ax^2 + bx + c = 0
                                    // x = ( -b(+/-)sqrt(b^2 - 4ac) ) / 2a
                                    // where eq'n corresponds to (k^2 + 1)x^2 + 2kbx + (b^2 - r^2) = 0
                                    double underTheRoot = 4.0 * kSq * bSq - 4 * (1 + kSq) * (bSq - eraserRadiusSq);
                                    if (underTheRoot < 0)
                                    {
                                        solutionExists = false;
                                    }
                                    else
                                    {
                                        underTheRoot = Math.Sqrt(underTheRoot);
                                        double sol1 = (-2 * k * b - underTheRoot) / (2 * (1 + kSq));
                                        double sol2 = (-2 * k * b + underTheRoot) / (2 * (1 + kSq));

                                        p1.X = sol1 + eraserCenter.X;
                                        p1.Y = k * sol1 + b + eraserCenter.Y;
                                        p2.X = sol2 + eraserCenter.X;
                                        p2.Y = k * sol2 + b + eraserCenter.Y;
                                        solutionExists = true;
                                    }
                                }

                                if (solutionExists)
                                {
                                    bool p2valid = false;
                                     //Check if the intersections are indeed within the segment
                                    bool p1Valid = Utils.IsBetween(p1, segmentEndSave, A);
                                    // When both solutions coincide, only p1 is considered, so a
                                    // single touching point never triggers a split.
                                    if (p1.X != p2.X || p1.Y != p2.Y)
                                    {
                                        p2valid = Utils.IsBetween(p2, segmentEndSave, A);
                                    }

                                    if (p1Valid && p2valid)
                                    {
                                        // Both new points are valid, so insert a
                                        // split in between them
                                        double dist1 = ((p1.X - segmentEndSave.X) * (p1.X - segmentEndSave.X) +
                                                        (p1.Y - segmentEndSave.Y) * (p1.Y - segmentEndSave.Y));
                                        double dist2 = ((p2.X - segmentEndSave.X) * (p2.X - segmentEndSave.X) +                                  
                                                        (p2.Y - segmentEndSave.Y) * (p2.Y - segmentEndSave.Y));
                                        // The hit farther from the segment end is passed first, so
                                        // the kept pieces run start to first cut and second cut to
                                        // end.
                                        if (dist1 < dist2)
                                        {
                                            Utils.SplitSegment(points, i - 1, p2, p1);
                                        }
                                        else
                                        {
                                            Utils.SplitSegment(points, i - 1, p1, p2);
                                        }
                                        // Moves past the points that the split inserted, so they
                                        // are not tested against the same circle again.
                                        i += 2;   // Skip ahead past the end of the next codec
                                        modified = true;
                                    }
                                    else if (p1Valid || p2valid)
                                    {
                                        if (binside)
                                        {
                                            Utils.ReplaceSegmentStart(points, i - 1, p1Valid ? p1 : p2);
                                            modified = true;
                                        }
                                        else if (ainside)
                                        {
                                            Utils.ReplaceSegmentEnd(points, i, p1Valid ? p1 : p2);
                                            ++i;  // Skip ahead past this codec
                                            modified = true;
                                        }
                                    }

                                }

                            }

                        }
                    }
                }
            }

            if (modified)
            {
                // Cleanup runs once, after all the cuts, so the index arithmetic in the loop stays
                // valid.
                Utils.PurgeEraserStrokes(points);
                return new EraseResult(true, points);
                
            }
            else
            {
                return EraseResult.NotModified;
            }
        }

        
    }
}
