/*
 * Decides whether a pen point is too close in time and space to the last recorded point to be
 * worth keeping. A point is removed only when it arrives within the time threshold and also moves
 * less than the distance threshold. The caller records kept points with UpdateLastPoint.
 */
using VellaNia.Filters;
using VellaNia.Model;
using System.Windows;

namespace VellaNia.Filters
{
    public class PointRemover
    {
        //  resovled points per second
        private double _maxTimeThreshold = 0;
        private double _minMoveThreshold = 4;
        /// <summary>
        /// Both constructors keep this in step with _minMoveThreshold, so the exact check can
        /// compare squared distances and skip the square root.
        /// </summary>
        private double _minMoveThresholdSquared = 0;

        private InkPoint _lastPoint = InkPoint.Empty;

        private bool bUseEstimatedDistance = true;

        /// <summary>
        /// A pps of 2 gives a threshold of 500; 0 turns the age check off, so every point counts as
        /// recent.
        /// </summary>
        private void InitializePPS(uint pps)
        {
            if (pps > 0)
                _maxTimeThreshold = 1000.0F / pps;
            else
                _maxTimeThreshold = 0;
        }
        public PointRemover()
        {
            InitializePPS(2);
            _minMoveThresholdSquared = _minMoveThreshold * _minMoveThreshold;
        }
        public PointRemover(double timeThreshold, double moveThreshold)
        {
            _maxTimeThreshold = timeThreshold;
            _minMoveThreshold = moveThreshold;
            _minMoveThresholdSquared = _minMoveThreshold * _minMoveThreshold;
        }

        public void UseEstimatedDistance(bool bEstimate)
        {
            bUseEstimatedDistance = bEstimate;
        }

        public bool ShouldRemovePoint(InkPoint pt)
        {
            //  see if we have a time overlabp

            if (ShouldFilterByAge(pt.Timestamp) == false)
                return false;

            //  see if we've moved too much
            return ShouldRemovePointByDistance(pt.PointData);
        }

        public void UpdateLastPoint(InkPoint pt)
        {
            _lastPoint = pt;
        }

        private bool ShouldFilterByAge(long dwEventTimestamp)
        {

            // With no last point recorded, the point counts as recent, but the distance check then
            // keeps it, so such a point is never removed.
            if (_maxTimeThreshold == 0 || _lastPoint.IsEmpty())
                return true;

            float timediff  = dwEventTimestamp - _lastPoint.Timestamp;
            if (timediff < _maxTimeThreshold)
                return true;

            return false;
        }
        /// <summary>
        /// Uses |dx| + |dy|, each truncated to a whole number: a move of (3.7, 0.9) gives 3 + 0 =
        /// 3, under the default 4, so the point is removed.
        /// </summary>
        private uint EstimateDistanceMoved(Point pt, Point lastPt)
        {
            uint dx = (uint)(pt.X >= lastPt.X ? pt.X - lastPt.X : lastPt.X - pt.X);
            uint dy = (uint)(pt.Y >= lastPt.Y ? pt.Y - lastPt.Y : lastPt.Y - pt.Y);
            return dx + dy;
        }

        private bool ShouldRemovePointByDistance(Point pt)
        {
            if (_lastPoint.IsEmpty())
                return false;
            if (bUseEstimatedDistance == true)
            {
                uint dSum = EstimateDistanceMoved(pt, _lastPoint.PointData);
                if (dSum < _minMoveThreshold)
                    return true;
            }
            else
            {
                double x_diff = pt.X - _lastPoint.X;
                double y_diff = pt.Y - _lastPoint.Y;
                double dSquared = x_diff * x_diff + y_diff * y_diff;
                if (dSquared < _minMoveThresholdSquared)
                    return true;
            }
            return false;
        }
    }
}
