using System.Collections.Generic;

using VellaNia.Model;
using VellaNia.Filters;

namespace VellaNia.Filters
{
    /// <summary>
    /// Processing input point data
    /// </summary>
    public class PointProcessor
    {
        // Receiving input point data and begins to convert points;

        /// <summary>
        /// Converting raw input point data into a list of processed points.
        /// </summary>
        /// <param name="point"> New input point  </param>
        /// <returns> A list of processed points</returns>
        public virtual List<InkPoint> PointerDown(InkPoint point)
        {
            List<InkPoint> pts = new List<InkPoint>();
            pts.Add(point);
            return pts;
        }
        /// <summary>
        /// continue geting more users' points and do the filtering. Then output filtered points.
        /// </summary>
        /// <param name="point"> A point comming in</param>
        /// <returns> A list of processed points </returns>
        public virtual List<InkPoint> PointerMove(InkPoint point)
        {
            List<InkPoint> pts = new List<InkPoint>();
            pts.Add(point);
            return pts;
        }
        /// <summary>
        /// The last point given by user and doing last filtering jobs. 
        /// </summary>
        /// <param name="point">The last input point</param>
        /// <returns> A list of last processed points</returns>
        public virtual List<InkPoint> PointerUp(InkPoint point)
        {
            List<InkPoint> pts = new List<InkPoint>();
            pts.Add(point);
            return pts;
        }
    }
}
