/*
 * Erases ink that falls inside an arbitrary WPF Geometry. Unlike the circle and polygon erasers,
 * it removes whole segments instead of clipping them at the boundary. A single point is tested
 * directly. Otherwise, the geometry's relation to the stroke bounds decides between doing nothing,
 * clearing everything, or checking each segment.
 */
using System.Collections.Generic;
using System.Windows;
using VellaNia.Model;
using System.Windows.Media;

namespace VellaNia.Eraser
{
    class EraseByRegion
    {
        public static EraseResult Erase(List<InkPoint> points, Rect annotationBound, Geometry geometry)
        {
            if (points.Count == 0)
                return EraseResult.NotModified;

            if (points.Count == 1)
            {
                if (geometry.FillContains(points[0].PointData))
                {
                    points.Clear();
                    return new EraseResult(true, points);
                }
                return EraseResult.NotModified;
            }

            var annotationBoundGeometry = new RectangleGeometry(annotationBound);
            // The annotation bounds are wrapped as a RectangleGeometry so the WPF containment test
            // can classify the overlap.
            var geometryIntersectionDetail = geometry.FillContainsWithDetail(annotationBoundGeometry);
            if (geometryIntersectionDetail == IntersectionDetail.NotCalculated || geometryIntersectionDetail == IntersectionDetail.Empty)
            {
                return EraseResult.NotModified;
            }

            if (geometryIntersectionDetail == IntersectionDetail.FullyContains)
            {
                points.Clear();
                return new EraseResult(true, points);
            }

            bool bModified = false;
            int i;
            for (i = 1; i < points.Count; i++)
            {
                if (Utils.IsConnected(points, i-1))
                {
                    var pnts1 = points[i].PointData;
                    // Only the segment's end point is tested, so a segment that merely crosses the
                    // region is kept.
                    if (geometry.FillContains(pnts1))
                    {
                        Utils.RemoveEntireSegment(points, i-1);
                        i--;
                        bModified = true;
                    }
                }
            }

            if (bModified)
                Utils.PurgeEraserStrokes(points);

            // This always returns the list, including when nothing was removed.
            return new EraseResult(bModified, points);
        }
    }
}
