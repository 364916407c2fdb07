/*
 * Erases ink inside a four-corner polygon, given by the first four entries of erasePoints, and
 * edits the InkPoint list in place. Its structure matches the circle eraser: a bounding-box
 * reject, a special case for a single point, then a pass over connected segments.
 * Utils.IntersectPolygon classifies each segment, and the switch maps each class to a list edit
 * together with the matching index adjustment. If anything changed, eraser strokes are purged and
 * the list is returned.
 */
using System.Collections.Generic;
using System.Windows;
using VellaNia.Model;

namespace VellaNia.Eraser
{
    public static class EraseByPolygon
    {
        public static EraseResult Erase(List<InkPoint> points, List<Point> erasePoints, Rect annotationBound)
        {
            if (points.Count == 0)
                return EraseResult.NotModified;
          
            // The polygon's bounding box is computed once; it is used here and also against each
            // segment below.
            var polygonBounds = Utils.GetBoundForPoints(erasePoints);
            var intersectionBounds = Rect.Intersect(polygonBounds, annotationBound);
            if (intersectionBounds.IsEmpty)
                return EraseResult.NotModified;

            if (points.Count == 1)
            {
                // This needs at least four entries in erasePoints; only the first four are read.
                if (Utils.IsInPolygon(erasePoints[0], erasePoints[1], erasePoints[2], erasePoints[3], points[0].PointData, false))
                {
                    points.Clear();
                    return new EraseResult(true, points);
                }
                return EraseResult.NotModified;
            }

            bool bModified = false;
            for (int i = 1; i < points.Count; i++)
            {
                if (Utils.IsConnected(points, i-1))
                {
                    var segmentStart = new Point(points[i - 1].X, points[i - 1].Y);
                    var segmentEnd = new Point(points[i].X, points[i].Y);

                    intersectionBounds = new Rect(segmentStart, segmentEnd);
                    // The half-pixel inflate keeps axis-aligned segments, whose boxes are
                    // zero-width, from being skipped.
                    intersectionBounds.Inflate(.5f, .5f);

                    intersectionBounds = Rect.Intersect(intersectionBounds, polygonBounds);
                    if (intersectionBounds.IsEmpty)
                        continue;//no intersect

                    Point intersectionPoint1 = default(Point);
                    Point intersectionPoint2 = default(Point);
                    Utils.IntersectCode code = Utils.IntersectPolygon(erasePoints[0], erasePoints[1], erasePoints[2], erasePoints[3],
                                                                  segmentStart, segmentEnd, ref intersectionPoint1,
                                                                  ref intersectionPoint2);
                    switch (code)
                    {
                        case Utils.IntersectCode.INTERSECT_TWICE: //intersect twice, need to split
                            Utils.SplitSegment(points, i - 1, intersectionPoint1, intersectionPoint2);
                            // This steps over the two intersection points inserted by the split.
                            i += 2;
                            break;
                        case Utils.IntersectCode.BOTH_INSIDE: // the entire segment is erased
                            Utils.RemoveEntireSegment(points, i - 1);
                            // The index is stepped back so the next iteration lands correctly
                            // after the removal.
                            i--;
                            break;
                        case Utils.IntersectCode.START_INSIDE: //start point is inside, need to make  one point outside
                            // Only the start moves onto the boundary; the list length is
                            // unchanged, so the index is left alone.
                            Utils.ReplaceSegmentStart(points, i - 1, intersectionPoint1);
                            break;
                        case Utils.IntersectCode.END_INSIDE: //end point is inside, need to make  one point outside
                            Utils.ReplaceSegmentEnd(points, i, intersectionPoint1);
                            // The increment skips the replaced end point.
                            i++;
                            break;
                        case Utils.IntersectCode.NO_INTERSECT:
                            break;
                    }

                    // Any code other than NO_INTERSECT marks the stroke modified.
                    if(code != Utils.IntersectCode.NO_INTERSECT)
                    {
                        bModified = true;
                    }
                }
            }

            if(bModified)
            {
                Utils.PurgeEraserStrokes(points);
                return new EraseResult(true, points);
            }

            return EraseResult.NotModified;
        }
    }
}
