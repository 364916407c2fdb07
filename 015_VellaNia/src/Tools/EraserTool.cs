/*
 * Erases parts of the listed strokes along the eraser's path, skipping any stroke still being
 * drawn. EraserStart erases a circle at the first point. EraserMove and EraserEnd erase the swept
 * area from the last accepted point to the new one, plus a circle at the new point. Pointer
 * positions are mapped into each stroke's own coordinates through its inverse matrix before
 * testing, and each call returns the strokes that changed, or null when the point was ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using VellaNia.Model;

namespace VellaNia.Tools
{
    public class EraserTool
    {
        public List<InkBase> Strokes
        {
            get;
            set;
        }
        public int Radius
        {
            get;
            set;
        }

        private const int TIME_THRESHOLD = 50; // 50ms
        /// <summary>
        /// This evaluates to 20, the distance limit handed to the point remover along with
        /// TIME_THRESHOLD.
        /// </summary>
        private static double MOVE_THRESHOLD = Math.Sqrt(20 * 20); // 20x20 pixels
        private InkPoint _lastPoint;
        Filters.PointRemover pointRemover = new Filters.PointRemover(TIME_THRESHOLD, MOVE_THRESHOLD);
        /// <summary>
        /// This flag makes EraserMove and EraserEnd do nothing before EraserStart or after an
        /// EraserEnd.
        /// </summary>
        private bool bStarted = false;

        public EraserTool(List<InkBase> strokes, int radius)
        {
            Strokes = strokes;
            Radius = radius;
        }

        public List<InkBase> EraserStart(InkPoint point)
        {
            bStarted = true;
            _lastPoint = point;
            pointRemover.UpdateLastPoint(point);

            List<InkBase> updatedStrokes = new List<InkBase>();

            foreach (InkBase b in Strokes)
            {
                if (!b.IsActiveStroke)
                {

                    Matrix i = b.MatrixInverse;
                    Point x = i.Transform(point);

                    Eraser.EraseResult circleResult = Eraser.EraseByCircle.Erase(b.Points, x, Radius, b.GetBounds());
                    if (circleResult.IsModified)
                    {
                        updatedStrokes.Add(b);
                    }
                }
            }
            return updatedStrokes;
        }

        public List<InkBase> EraserMove(InkPoint point)    
        {
            // A point is ignored before a start, or when it repeats the last point with the same
            // position and timestamp.
            if (!bStarted || _lastPoint == point)
            {
                return null;
            }

            // A rejected point does not become the new reference, so the next sweep still starts
            // from the last accepted point.
            if (pointRemover.ShouldRemovePoint(point)) // too close to the last one
            {
                return null;
            }

            pointRemover.UpdateLastPoint(point);

            List<InkBase> updatedStrokes = MoveErase(Strokes, _lastPoint.PointData, point.PointData, Radius);
            _lastPoint = point;
            return updatedStrokes;
        }

        public static List<InkBase> MoveErase(List<InkBase> strokes, Point fromPoint, Point toPoint, int radius)
        {
            // The method is static, so the same sweep can run on any stroke list. Both the polygon
            // and circle erasers run on every eligible stroke with the radius as given, and a
            // stroke is listed once if either of them changed it.
            List<InkBase> updatedStrokes = new List<InkBase>();

            foreach (InkBase b in strokes)
            {
                if (!b.IsActiveStroke)
                { 
                    Matrix i = b.MatrixInverse;
                    Point fromPointTransform = i.Transform(fromPoint);
                    Point toPointTransform = i.Transform(toPoint);

                    List<Point> lasso = Eraser.Utils.FindAreaToErase(fromPointTransform, toPointTransform, radius);

                    Eraser.EraseResult polyResult = Eraser.EraseByPolygon.Erase(b.Points, lasso, b.GetBounds());

                    Eraser.EraseResult circleResult = Eraser.EraseByCircle.Erase(b.Points, toPointTransform, radius, b.GetBounds());
                    if (polyResult.IsModified || circleResult.IsModified)
                    {
                        updatedStrokes.Add(b);
                    }
                }
            }

            return updatedStrokes;
        }
        public List<InkBase> EraserEnd(InkPoint point)
        {
            if (!bStarted)
            {
                return null;
            }
            // The flag is cleared before the repeat check, so even a repeated final point ends the
            // session.
            bStarted = false;
            if (_lastPoint == point)
            {
                return null;
            }

            List<InkBase> updatedStrokes = MoveErase(Strokes, _lastPoint.PointData, point.PointData, Radius);
            return updatedStrokes;
        }
    }
}
