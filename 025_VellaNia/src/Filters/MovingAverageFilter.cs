/*
 * Smooths a stroke by turning each incoming point into three points blended from the last smoothed
 * point, the last raw point and the new one. StartFilter seeds that history, MoveFilter replaces
 * the buffer with the three blends and shifts the history, and a disabled filter hands every call
 * to the base class.
 */
using VellaNia.Filters;
using VellaNia.Model;
using System.Windows;

namespace VellaNia.Filters
{
    public class MovingAverageFilter : IPointFilter
    {
        /// <summary>
        /// All six values are stored at nine times the real coordinate: m_x1/m_y1 hold the last
        /// smoothed point, m_x2/m_y2 the last raw point and m_x3/m_y3 the current raw point.
        /// </summary>
        private float m_x1;
        private float m_x2;
        private float m_x3;
        private float m_y1;
        private float m_y2;
        private float m_y3;

        bool bStarted = false;

        public override void StartFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.StartFilter(pt);
                return;
            }
            m_x1 = m_x2 = m_x3 = ((float)pt.X)*9;
            m_y1 = m_y2 = m_y3 = ((float)pt.Y)*9;
            ClearOutputBuffer();
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_START);
            bStarted = true;
        }

        public override void MoveFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.MoveFilter(pt);
                return;
            }
            if (bStarted == false)
            {
                StartFilter(pt);
                return;
            }
            m_x3 = ((float)pt.X) * 9;
            m_y3 = ((float)pt.Y) * 9;            
            Point first = new Point();
            Point second = new Point();
            Point third = new Point();
            // With a the last smoothed, b the last raw and c the new coordinate, the outputs are
            // (2a+b)/3, (4a+4b+c)/9 and (8a+11b+8c)/27; for a=b=0 and c=9 they are 0, 1 and 2.67.
            first.X = (2 * m_x1 + m_x2) / 27;
            first.Y = (2 * m_y1 + m_y2) / 27;
            second.X = (4 * (m_x1 + m_x2) + m_x3) / 81;
            second.Y = (4 * (m_y1 + m_y2) + m_y3) / 81;
            m_x1 = (8 * (m_x1 + m_x3) + 11 * m_x2) / 27;
            third.X = m_x1 / 9;
            m_y1 = (8 * (m_y1 + m_y3) + 11 * m_y2) / 27;
            third.Y = m_y1 / 9;
            m_x2 = m_x3;
            m_y2 = m_y3;
            ClearOutputBuffer();
            OutputPoint(new InkPoint(first.X,first.Y, pt.Timestamp), PointFilterOutputType.OUTPUT_TYPE_MOVE);
            OutputPoint(new InkPoint(second.X, second.Y, pt.Timestamp), PointFilterOutputType.OUTPUT_TYPE_MOVE);
            OutputPoint(new InkPoint(third.X, third.Y, pt.Timestamp), PointFilterOutputType.OUTPUT_TYPE_MOVE);
        }

        public override void EndFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.EndFilter(pt);
                return;
            }   
            if (bStarted == false)
                StartFilter(pt);
            MoveFilter(pt);
            // With no next filter, slot 2 of the buffer is overwritten with the raw end point, so
            // the stroke finishes exactly where the pointer lifted.
            if (_pNextFilter != null)
                _pNextFilter.EndFilter(pt);
            else
                _outputBuffer[2] = pt;
            bStarted = false;
        }
    }
}
