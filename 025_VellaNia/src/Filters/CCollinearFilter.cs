using System;
using VellaNia.Filters;
using VellaNia.Model;
using System.Windows;
using SizeF = System.Drawing.SizeF;

namespace VellaNia.Filters
{
    /// <summary>
    /// Drops a middle point when it lies on a nearly straight line between its neighbours and the
    /// span stays within 5 pixels on each axis; start, turn points and end are always emitted.
    /// </summary>
    public class CCollinearFilter : IPointFilter
    {
        /// <summary>
        /// A cosine of -0.975 means the angle at B is within about 13 degrees of a straight line
        /// (180 degrees).
        /// </summary>
        private static float kDefaultCosThetaThreshold = -0.975f;//  cosine of angle necessary to determine collinearity
        private static float kDefaultSegmentLengthThreshold =5.0f; //  5 pixels

        Point _ptA;
        Point _ptB;
        Point _ptC;

        float _fLengthBA;
        float _fLengthBC;
        SizeF _sizeBA;
        SizeF _sizeBC;
        int _count;
        int _ptsIn;
        int _ptsOut;
        bool _bStarted;
        public CCollinearFilter()
        {
        }
        private static bool near(Point pt1, Point pt2)
        {
            return near(pt1.X, pt2.X) && near(pt1.Y, pt2.Y);
        }

        private static bool near(double a, double b)
        {
            return Math.Abs(a - b) < 0.0001f;
        }

        public override void StartFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.StartFilter(pt);
                return;
            }

            //  clear the buffer
            ClearOutputBuffer();

            _ptA.X = pt.X;
            _ptA.Y = pt.Y;
            _count = 1;

            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_START);

            //  for tracking the total number of points in and out of the filter
            _ptsIn = 1;
            _ptsOut = 1;

            _bStarted = true;
        }

        public override void MoveFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.MoveFilter(pt);
                return;
            }

            if (_bStarted == false)
            {
                //  _ptB is empty, and _outputBuffer is empty
                //  so the only this step would do is set _ptA = point
                StartFilter(pt);
                return;
            }

            _ptsIn++;

            if (_count == 1)
            {
                _ptB.X = pt.X;
                _ptB.Y = pt.Y;
                _sizeBA.Width = (float)(_ptA.X - _ptB.X);
                _sizeBA.Height = (float)(_ptA.Y - _ptB.Y);
                // Length of vector B->A; reused as the denominator of the cosine once a third
                // point arrives.
                _fLengthBA = (float)Math.Sqrt(Math.Pow(_sizeBA.Width, 2) + Math.Pow(_sizeBA.Height, 2));
                _count = 2;
            }
            else
            {
                _ptC.X = pt.X;
                _ptC.Y = pt.Y;
                _sizeBC.Width = (float)(_ptC.X - _ptB.X);
                _sizeBC.Height = (float)(_ptC.Y - _ptB.Y);
                _fLengthBC = (float)Math.Sqrt(Math.Pow(_sizeBC.Width, 2) + Math.Pow(_sizeBC.Height, 2));

                // Axis extents of the span A..C; a run is merged only while both stay at or under
                // the segment threshold.
                System.Windows.Size _sizeAC = 
                    new System.Windows.Size(Math.Abs(_ptC.X - _ptA.X), Math.Abs(_ptC.Y - _ptA.Y));
                float costheta = (float)(_sizeBA.Width * _sizeBC.Width
                                        + _sizeBA.Height * _sizeBC.Height);
                float acosTheta;
                // When B coincides with A or C a length is zero and the division would give NaN,
                // so the point is treated as collinear.
                if(near(_ptB, _ptA ) || near(_ptB, _ptC))
                {
                    acosTheta = -1;
                }
                else
                {
                    acosTheta = costheta / (_fLengthBA*_fLengthBC);
                }
                // Example: A(0,0), B(2,0), C(4,0.1) gives a cosine near -1 and an extent of 4 by
                // 0.1, so B is dropped and C becomes the new B.
                if (acosTheta <= kDefaultCosThetaThreshold && _sizeAC.Width <= kDefaultSegmentLengthThreshold && _sizeAC.Height <= kDefaultSegmentLengthThreshold)
                {
                    //  this point is collinear to the two previous points
                    //  so just move point B
                    //  or this could be duplicate point
                    if (near(_ptA, _ptB))
                    {
                        //  this is the start of thestroke, dump this point and 
                        //  setup the length and size vectors correctly
                        _ptB = _ptC;
                        // BA must be recomputed because B moved while A stayed fixed; the BC
                        // values are rebuilt from the next point anyway.
                        _sizeBA.Width = (float)(_ptA.X - _ptB.X);
                        _sizeBA.Height = (float)(_ptA.Y - _ptB.Y);
                        _fLengthBA = (float)Math.Sqrt(Math.Pow(_sizeBA.Width, 2) + Math.Pow(_sizeBA.Height, 2));

                    }
                    else
                    {
                        _ptB = _ptC;
                    }
                }
                else
                {
                    //  this point is not collinear, so output pt B
                    //  and reset point A and output a juncture point
                    OutputPoint(new InkPoint(_ptB.X, _ptB.Y, pt.Timestamp), PointFilterOutputType.OUTPUT_TYPE_MOVE);

                    _ptsOut++;

                    _ptA = _ptB;
                    _ptB = _ptC;
                    // The old BC vector reversed is the new BA vector, because B becomes the new
                    // A.
                    _sizeBA.Width = -_sizeBC.Width;
                    _sizeBA.Height = -_sizeBC.Height;
                    _fLengthBA = _fLengthBC;
                }
            }
        }

        public override void EndFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.EndFilter(pt);
                return;
            }     
   
            //  make sure we get in all the points right
            MoveFilter(pt);

            //  output the end point.
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_END);
            _ptsOut++;

            _bStarted = false;
        }
    }
}
