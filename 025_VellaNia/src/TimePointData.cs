/*
 * Pairs a point with the local clock time of its construction.
 */
using System.Windows;

namespace VellaNia
{
    internal struct TimePointData
    {
        internal System.DateTime Timestamp;
        internal System.Windows.Point Point;

        internal TimePointData(System.Windows.Point pt)
        {
            Point = pt;
            Timestamp = System.DateTime.Now;
        }
        
    }
}
