/*
 * Simulates a flick that slows down over time. It starts from a unit direction and a speed in
 * pixels per millisecond. Each GetNextPoint call measures the real time since the previous call,
 * lowers the speed linearly and moves the object's top-left corner by that amount. It reflects the
 * direction when the next position would leave the window. Bounds and TransformedBounds are the
 * union over every group in FlickingGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VellaNia
{
    class FlickData
    {
        /// <summary>
        /// This deceleration is in px/ms². A flick at 2 px/ms drops below the 0.3 stop threshold
        /// after about (2−0.3)/0.003 ≈ 567 ms.
        /// </summary>
        private const double acceleration = 0.003;
        private Vector _direction;
        private double _speed; // pixels per ms
        private DateTime _lastTimeStep;
        internal List<Group> FlickingGroups;

        public FlickData(Group group, Vector direction, double speed)
        {
            FlickingGroups = new List<Group>();
            FlickingGroups.Add(group);

            _direction = direction;
            _speed = speed;
            _lastTimeStep = DateTime.Now;
        }

        public Rect Bounds
        {
            get
            {
                // The first group's rectangle seeds the union; with no groups, Rect.Empty is
                // returned.
                Rect rect = Rect.Empty;
                foreach (var group in FlickingGroups)
                {
                    if (rect.IsEmpty)
                    {
                        rect = group.Bounds;
                    }
                    else
                    {
                        rect.Union(group.Bounds);
                    }
                }
                return rect;
            }
        }

        public Rect TransformedBounds
        {
            get
            {
                Rect rect = Rect.Empty;
                foreach (var group in FlickingGroups)
                {
                    if (rect.IsEmpty)
                    {
                        rect = group.TransformedBounds;
                    }
                    else
                    {
                        rect.Union(group.TransformedBounds);
                    }
                }
                return rect;
            }
        }

        public Point GetNextPoint(Rect rcObjectBounds, Rect rcWindowBounds, out bool shouldContinue)
        {
            DateTime now = DateTime.Now;
            double timeDeltaMs = (now - _lastTimeStep).TotalMilliseconds;
            _lastTimeStep = now;

            // The speed is reduced before the step, so each move uses the decayed speed. For
            // example, at 2 px/ms over 16 ms the speed becomes 1.952 and the step is about 31.2
            // px.
            _speed -= (acceleration * timeDeltaMs);
            if (_speed < 0) _speed = 0;
            shouldContinue = _speed > 0.3;

            Point ptCurrent = rcObjectBounds.TopLeft;
            Point ptNext = new Point(ptCurrent.X + _direction.X * _speed * timeDeltaMs, ptCurrent.Y + _direction.Y * _speed * timeDeltaMs);
            Rect rcNext = new Rect(ptNext, rcObjectBounds.Size);
            // Positions are adjusted only when the moved rectangle would not fit entirely inside
            // the window.
            if (!rcWindowBounds.Contains(rcNext))
            {
                if (rcNext.Top < rcWindowBounds.Top)
                {
                    // reverse Vertical direction
                    _direction.Y *= -1;
                    // For a window top at 0, a top edge of −12 is reflected to 12.
                    ptNext = new Point(ptNext.X, rcWindowBounds.Y - ptNext.Y);
                    rcNext = new Rect(ptNext, rcObjectBounds.Size);
                }
                if (rcNext.Left < rcWindowBounds.Left)
                {
                    // reverse Horizontal direction
                    _direction.X *= -1;
                    ptNext = new Point(rcWindowBounds.X - ptNext.X, ptNext.Y);
                    rcNext = new Rect(ptNext, rcObjectBounds.Size);
                }
                if (rcNext.Bottom > rcWindowBounds.Bottom)
                {
                    // An object at least 90% as tall as the window is stopped where it is rather
                    // than bounced.
                    if (rcNext.Height >= (rcWindowBounds.Height * .9))
                    {           
                        shouldContinue = false;
                        return ptCurrent;    // return without moving the thing
                    }
                            
                    // reverse Vertical direction
                    _direction.Y *= -1;
                    // Example: with the window bottom at 600, a height of 100 and a moved bottom
                    // of 620, the 20 px overshoot is folded back, giving a top of 480.
                    ptNext = new Point(ptNext.X, rcWindowBounds.Bottom - (rcNext.Bottom - rcWindowBounds.Bottom) - rcNext.Height);
                }
                if (rcNext.Right > rcWindowBounds.Right)
                {
                    if (rcNext.Width >= (rcWindowBounds.Width * .9))
                    {
                        shouldContinue = false;
                        return ptCurrent;    // return without moving the thing
                    }

                    // reverse Horizontal direction
                    _direction.X *= -1;
                    // This applies the same reflection horizontally, using the right edge and the
                    // width.
                    ptNext = new Point(rcWindowBounds.Right - (rcNext.Right - rcWindowBounds.Right) - rcNext.Width, ptNext.Y);
                }
            }

            return ptNext;
        }
    }
}
