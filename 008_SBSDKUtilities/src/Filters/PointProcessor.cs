using System.Collections.Generic;
using SBSDKUtilities.Model;

namespace SBSDKUtilities.Filters
{
    /// <summary>
    /// Pass-through base processor: each pointer event returns a new list holding just that point.
    /// Subclasses may return several points, none, or null.
    /// </summary>
    public class PointProcessor
    {
        public virtual List<InkPoint> PointerDown(InkPoint point)
        {
            List<InkPoint> list = new List<InkPoint>();
            list.Add(point);

            return list;
        }

        public virtual List<InkPoint> PointerMove(InkPoint point)
        {
            List<InkPoint> list = new List<InkPoint>();
            list.Add(point);
            return list;
        }

        public virtual List<InkPoint> PointerUp(InkPoint point)
        {
            List<InkPoint> list = new List<InkPoint>();
            list.Add(point);
            return list;
        }
    }
}
