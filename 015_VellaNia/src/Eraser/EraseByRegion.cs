using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using VellaNia.Model;

namespace VellaNia.Eraser
{
    /// <summary>
    /// Erases the parts of a stroke that fall inside any Geometry, working on whole segments only.
    /// </summary>
    class EraseByRegion
    {
        /// <summary>
        /// Erases given Geometry from the given ink points
        /// </summary>
        /// <param name="points">Ink points to erase from.</param>
        /// <param name="annotationBound">Bounding rectangle of the points.</param>
        /// <param name="geometry">Area to erase.</param>
        /// <returns>The result of the erasure, holding the remaining points,
        /// which is empty if the entire stroke was erased.
        /// </returns>
        public static EraseResult Erase(
            List<InkPoint> points,
            Rect annotationBound,
            Geometry geometry)
        {
            if (points.Count == 0)
            {
                return EraseResult.NotModified;
            }

            if (points.Count == 1)
            {
                if (geometry.FillContains(points[0].PointData))
                {
                    points.Clear();
                    return new EraseResult(true, points);
                    
                }
                return EraseResult.NotModified;
            }

            // Tests the stroke's bounds as a whole first: if the geometry fully covers them, every
            // point goes; if there is no overlap, nothing changes.
            RectangleGeometry r = new RectangleGeometry(annotationBound);

            {
                IntersectionDetail result = geometry.FillContainsWithDetail(r);
                if (result == IntersectionDetail.NotCalculated || result == IntersectionDetail.Empty)
                {
                    return EraseResult.NotModified;
                }
                else if (result == IntersectionDetail.FullyContains)
                {
                    points.Clear();
                    return new EraseResult(true, points);
                }
            }

            bool modified = false;

            for (int i = 1; i < points.Count; ++i)
            {
                if (Utils.IsConnected(points, i - 1))
                {
                    // Only the end point of the segment is tested. The segment is removed when its
                    // end lies inside the geometry, whatever its start.
                    if (geometry.FillContains(points[i].PointData))
                    {
                        // Mark this whole segment for deletion (continue later)
                        Utils.RemoveEntireSegment(points, i-1);
                        // The removal shifts the next segment down to index i - 1, so the loop
                        // visits it again.
                        --i;
                        modified = true;
                    }

                }
            }

            if (modified)
            {
                Utils.PurgeEraserStrokes(points);
            }
            // Unlike the other erasers, the points list comes back even when nothing was modified.
            return new EraseResult(modified, points);
        }
    }
}
