/*
 * Detects touch-and-hold: a DispatcherTimer restarts on each touch start and fires after one
 * second unless the touch moves more than 30 units on either axis or ends. When it fires, the
 * stored start point is reported as a HoldAndRelease gesture.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DraveZo;

namespace VellaNia
{
    public class TouchAndHoldGestureDetector
    {
        public const int TOUCH_HOLD_GESTURE_TIME_LIMIT = 1; // in seconds

        protected DispatcherTimer _timer;
        protected GestureHandler _gestureHandler;

        protected Nullable<Point> _startPoint = null;

        public TouchAndHoldGestureDetector(GestureHandler gestureHandler)
        {
            _timer = new DispatcherTimer();
            // The tick interval is TOUCH_HOLD_GESTURE_TIME_LIMIT whole seconds.
            _timer.Interval = new TimeSpan(0, 0, TOUCH_HOLD_GESTURE_TIME_LIMIT);
            _timer.Tick += new EventHandler(onGestureDetected);

            _gestureHandler = gestureHandler;
        }

        public void onTouchStart(Point point)
        {
            _startPoint = point;

            // Reset timer and start counting on each sent data point.
            _timer.Stop();
            // Stopping before starting makes the full interval count again from this call.
            _timer.Start();
        }

        public void onTouchMove(Point point)
        {
            if (!_startPoint.HasValue)
            {
                return;
            }

            double difference_x = Math.Abs(point.X - _startPoint.Value.X);
            double diference_y = Math.Abs(point.Y - _startPoint.Value.Y);

            // if the point moved too far from the start point, it is not a touch and hold,
            // so stop waiting for the gesture
            if (difference_x > 30 || diference_y > 30)
            {
                _timer.Stop();
                _startPoint = null;
            }
        }

        public void onTouchEnd(Point point)
        {
            _startPoint = null;

            _timer.Stop();
        }

        protected void onGestureDetected(object sender, EventArgs e)
        {
            // Stopping first makes the gesture fire once per touch and not on every later
            // interval.
            _timer.Stop();

            if (_gestureHandler != null && _startPoint.HasValue)
            {
                _gestureHandler(GestureType.HoldAndRelease, _startPoint.Value, _startPoint.Value);
            }
        }
    }
}
