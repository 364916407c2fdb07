/*
 * Decides whether an incoming ink point can be dropped because it came too soon after, and lies
 * too close to, the last point the caller recorded. A point is removed only when both tests agree:
 * the age test checks the timestamp gap against a millisecond threshold, and then the distance
 * test checks movement against a pixel threshold. The reference point is whatever was last passed
 * to UpdateLastPoint, so the caller decides which points count as kept.
 */
using System.Linq;
using VellaNia.Model;

namespace VellaNia.Filters
{
    public class PointRemover
    {
        /// <summary>
        /// Minimum gap in milliseconds; zero makes the age test always pass, leaving the decision
        /// to distance.
        /// </summary>
        private double _maxTimeThreshold;
        private double _minMoveThreshold = 4.0;
        private double _minMoveThresholdSquared;
        private InkPoint _lastPoint = InkPoint.Empty;
        private bool bUseEstimatedDistance = true;

        private void InitializePPS(uint pps)
        {
            if (pps > 0)
            {
                // Points per second become milliseconds per point; the default of 2 gives 500 ms.
                _maxTimeThreshold = 1000.0f / pps;
            }
            else
            {
                _maxTimeThreshold = 0;
            }
        }

        public PointRemover()
        {
            InitializePPS(2);
            _minMoveThresholdSquared = _minMoveThreshold * _minMoveThreshold;
        }

        public PointRemover(double timeThreshold, double moveThreshold)
        {
            // Unlike the default constructor, this one takes the time threshold directly in
            // milliseconds.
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
            // A point old enough to be kept skips the distance test entirely.
            if (!ShouldFilterByAge(pt.Timestamp))
            {
                return false;
            }
            return ShouldRemovePointByDistance(pt.PointData);
        }

        public void UpdateLastPoint(InkPoint pt)
        {
            _lastPoint = pt;
        }

        private bool ShouldFilterByAge(long dwEventTimestamp)
        {
            // With no recorded point this returns true, but the distance test then returns false,
            // so the first point is always kept.
            if (_maxTimeThreshold == 0 || _lastPoint.IsEmpty())
                return true;

            // Stamps are DateTime ticks; the threshold is in milliseconds.
            float timeDelta = (float)(dwEventTimestamp - _lastPoint.Timestamp) / System.TimeSpan.TicksPerMillisecond;

            // Check this point.  If enough time has not elasped from
            //  the old point, then remove it.
            if (timeDelta < _maxTimeThreshold)
                return true;

            return false;
        }

        private uint EstimateDistanceMoved(System.Windows.Point pt, System.Windows.Point lastPt)
        {
            // Manhattan distance with each axis truncated to a whole number: dx 1.5 and dy 2.7
            // give 1 + 2 = 3, below the default 4, so the point is removed.
            uint x = (uint)((pt.X >= lastPt.X) ? (pt.X - lastPt.X) : (lastPt.X - pt.X));
            uint y = (uint)((pt.Y >= lastPt.Y) ? (pt.Y - lastPt.Y) : (lastPt.Y - pt.Y));
            return (x + y);
        }

        // parameters - pt: a point supposed to be appended next.
        private bool ShouldRemovePointByDistance(System.Windows.Point pt)
        { 
            if (_lastPoint.IsEmpty())
                return false;

            if (bUseEstimatedDistance)
            {
                uint distance = EstimateDistanceMoved(pt, _lastPoint.PointData);
                if (distance < _minMoveThreshold)
                    return true;
            }
            else
            {
                // Exact test compares squared distances to avoid a square root: dx 3, dy 3 gives
                // 18 against 16, so the point is kept.
                double dx = pt.X - _lastPoint.X;
                double dy = pt.Y - _lastPoint.Y;
                double distanceSquared = dx * dx + dy * dy;

                if (distanceSquared < _minMoveThresholdSquared)
                    return true;
            }

            // Point should be rendered
            return false;
        }
    }
}
