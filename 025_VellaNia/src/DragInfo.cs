/*
 * Tracks one pointer drag of a group. It turns each move into a translation for the group and
 * keeps the last few timestamped points so that a flick can be detected at release. The
 * constructor records where the pointer sits relative to the group's top-left corner.
 * GetOffsetForDragLocation is called on each move; it records the point and returns the delta
 * needed to keep that offset. GetFlickInfo is called at the end and builds a FlickData from the
 * oldest and newest stored points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DraveZo;
using DraveZo.Extensions;

namespace VellaNia
{
    class DragInfo
    {
        public bool _isDragging;
        public Point offsetFromGroup0;
        public Group _group;
        public DateTime _lastOffsetTime;
        public bool _didDrag;
        private Queue<TimePointData> _recentPts = new Queue<TimePointData>();

        private const int NumStoredPoints = 8; 

        public DragInfo(Group group, Point ptStart)
        {
            _group = group;
            if (_group != null)
            {
                // Example: a press at (110,60) on a group whose transformed bounds start at
                // (100,50) gives an offset of (10,10).
                offsetFromGroup0 = new Point(ptStart.X - _group.TransformedBounds.Left, ptStart.Y - _group.TransformedBounds.Top);
                _lastOffsetTime = DateTime.Now;

                _isDragging = true;
            }

            // The start point is stored even when there is no group, so flick timing can begin at
            // the press.
            _recentPts.Enqueue(new TimePointData(ptStart));

            _didDrag = false;
        }

        public Point GetOffsetForDragLocation(Point pt)
        {
            DateTime dtNow = DateTime.Now;

            // This caps the queue at NumStoredPoints: when it is full, the oldest point is dropped
            // before the new one is added.
            if (_recentPts.Count >= NumStoredPoints)
            {
                _recentPts.Dequeue();
            }
            _recentPts.Enqueue(new TimePointData(pt));

            if (_group != null)
            {
                // Moves inside the 20 ms window fall through and return (0,0), so the caller sees
                // no translation for them.
                if ((dtNow - _lastOffsetTime).TotalMilliseconds > 20) // only update once every 20ms
                {
                    _lastOffsetTime = dtNow;
                    // Example: with offset (10,10), bounds at (100,50) and the pointer at
                    // (130,80), the delta is (20,20).
                    Point translateDelta = new Point(pt.X - _group.TransformedBounds.X - offsetFromGroup0.X, pt.Y - _group.TransformedBounds.Y - offsetFromGroup0.Y);
                    // _didDrag only ever goes from false to true, so one move over the threshold
                    // marks the whole gesture as a drag.
                    _didDrag = _didDrag || PointHelper.GetApproxLength(translateDelta) > 5; // our setup on the EW3233s and thick pens means that taps sometimes register as a 1px drag; ignore that!
                    return new Point(pt.X - _group.TransformedBounds.X - offsetFromGroup0.X, pt.Y - _group.TransformedBounds.Y - offsetFromGroup0.Y);
                }
            }

            return default(Point);
        }

        public FlickData GetFlickInfo()
        {
            // A full queue of eight points is required. Dequeue removes the oldest point, so an
            // immediate second call returns null.
            if (_recentPts.Count > (NumStoredPoints-1))
            {
                var ptInital = _recentPts.Dequeue();
                var ptFinal = _recentPts.Last();

                double timeDelta = (ptFinal.Timestamp - ptInital.Timestamp).TotalMilliseconds;
                Vector deltaV = new Vector(ptFinal.Point.X - ptInital.Point.X, ptFinal.Point.Y - ptInital.Point.Y);
                // Speed is in pixels per millisecond; 400 px over 200 ms gives 2. With zero
                // elapsed time the result is infinite, or NaN if the pointer also did not move;
                // both fail the check below.
                double fSpeed = deltaV.Length / timeDelta;
                deltaV.Normalize();

                // Only motion faster than 1 px/ms counts as a flick.
                if (!Double.IsInfinity(fSpeed) && fSpeed > 1)
                {
                    return new FlickData(_group, deltaV, fSpeed);
                }
            }

            return null;
        }
    }
}
