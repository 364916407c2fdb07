/*
 * Holds one ink sample: a position, a timestamp in DateTime ticks, and whether the line continues
 * to the next sample. Equality and hashing use only position and timestamp, so two samples that
 * differ just in the connection flag compare equal.
 */
using System;
using System.Windows;

namespace VellaNia.Model
{
    public struct InkPoint
    {
        private Point _point;
        private long _timestamp;
        private bool _isConnectedToNext;

        /// <summary>
        /// Constructors without a flag or timestamp chain to the Point constructor, which marks the
        /// sample as connected and stamps it with the current time. The chained three-argument
        /// forms then overwrite one of those two fields.
        /// </summary>
        public InkPoint(double x, double y)
            : this(new Point(x, y))
        { }
        public InkPoint(double x, double y, long timestamp)
            : this(new Point(x, y))
        {
            _timestamp = timestamp;
        }
        public InkPoint(double x, double y, bool bNext)
            : this(new Point(x, y))
        {
            _isConnectedToNext = bNext;
        }
        /// <summary>
        /// This is the only coordinate constructor that sets all three fields itself, without
        /// reading the clock.
        /// </summary>
        public InkPoint(double x, double y, bool bNext, long timestamp)
        {
            _point = new Point(x, y);
            _isConnectedToNext = bNext;
            _timestamp = timestamp;
        }
        public InkPoint(Point point)
        {
            _point = point;
            _isConnectedToNext = true;
            _timestamp = DateTime.Now.Ticks;
        }

        //-----------------------------------------------------------------
        // Properties
        //
        #region Properties
        public double X
        {
            // InkPoint is a struct, so setting X or Y on a copy read from a list changes only that
            // copy.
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
        public static InkPoint Empty
        {
            get
            {
                // Empty sits at the origin with timestamp 0, and through the chained constructor
                // it is still marked as connected.
                return new InkPoint(0.0, 0.0, 0);
            }
        }
        #endregion // Properties
        #region Object Methods
        public bool IsEmpty()
        {
            // Any sample at the origin with timestamp 0 counts as empty, whatever its connection
            // flag.
            return this._point.X == 0 && this._point.Y == 0 && this._timestamp == 0;
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj is InkPoint)
            {
                InkPoint oInkPoint = (InkPoint)obj;
                return oInkPoint.PointData == this.PointData && oInkPoint.Timestamp == this.Timestamp;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Each hash is halved before adding, so the sum stays within int range. Equal samples
            // still hash alike because the same fields as Equals are used.
            return PointData.GetHashCode() / 2 + Timestamp.GetHashCode() / 2;
        }

        public override string ToString()
        {
            // This returns the type name from the base, not the coordinates.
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
        #endregion
    }
}
