/*
 * Carries a screen point with a timestamp and a flag for whether it joins the next point; equality
 * and hashing use only the point and the timestamp.
 */
using System;
using System.Windows;

namespace VellaNia.Model
{
    public struct InkPoint
    {
        Point _point;
        long _timestamp;
        bool _isConnectedToNext;
        public InkPoint(double x, double y)
            : this(new Point(x, y))
        {
        }
        /// <summary>
        /// Chains to the Point constructor, which stamps the current time and marks the point
        /// connected, then overwrites the timestamp.
        /// </summary>
        public InkPoint(double x, double y, long timestamp)
            : this(new Point(x, y))
        {
            _timestamp = timestamp;
        }
        /// <summary>
        /// Keeps the current-time timestamp set by the chained constructor.
        /// </summary>
        public InkPoint(double x, double y, bool bNext)
            : this(new Point(x, y))
        {
            _isConnectedToNext = bNext;
        }
        public InkPoint(double x, double y, bool bNext, long timestamp)
        {
            _point = new Point(x, y);
            _isConnectedToNext = bNext;
            _timestamp = timestamp;
        }
        /// <summary>
        /// Timestamps made here come from DateTime.Now.Ticks, counted in 100-nanosecond units.
        /// </summary>
        public InkPoint(Point point)
        {
            _point = point;
            _isConnectedToNext = true;
            _timestamp = DateTime.Now.Ticks;
        }
        public double X
        {
            get { return _point.X; }
            set { _point.X = value; }
        }
        public double Y
        {
            get { return _point.Y; }
            set { _point.Y = value; }
        }
        public bool IsConnectedToNext
        {
            get { return _isConnectedToNext; }
            set { _isConnectedToNext = value; }
        }
        public Point PointData
        {
            get { return _point; }
            set { _point = value; }
        }

        public long Timestamp
        {
            get { return _timestamp; }
        }

        /// <summary>
        /// Empty and IsEmpty both use the all-zero point and timestamp, so any point at the origin
        /// with timestamp 0 counts as empty, whatever its connection flag.
        /// </summary>
        public static InkPoint Empty
        {
            get { return new InkPoint(0, 0, 0); }
        }

        public bool IsEmpty()
        {
            return _point.X == 0 && _point.Y == 0 && _timestamp == 0;
        }
        /// <summary>
        /// IsConnectedToNext is ignored, so two points that differ only in that flag are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is InkPoint)
            {
                InkPoint pt = (InkPoint)obj;
                return (pt.PointData == this.PointData && pt.Timestamp == this.Timestamp);
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Each hash is halved before adding, which keeps the sum from overflowing int.
            return PointData.GetHashCode() / 2 + Timestamp.GetHashCode() / 2;
        }
        public override string ToString()
        {
            return base.ToString();
        }

        public static bool operator ==(InkPoint pt1, InkPoint pt2)
        {
            return pt1.Equals(pt2);
        }

        public static bool operator !=(InkPoint pt1, InkPoint pt2)
        {
            return !pt1.Equals(pt2);
        }
    }

}
