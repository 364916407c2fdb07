using System.Collections.Generic;
using SBSDKUtilities.Model;

namespace SBSDKUtilities.Filters
{
    /// <summary>
    /// Smooths a stroke with a moving average filter followed by a collinear filter, and drops
    /// points the remover rejects. A new chain is built on each pointer down.
    /// </summary>
    public class AggregratePointProcessor : PointProcessor
    {
        private PointFilterChain _filterChain = null;        
        PointRemover _pointRemover = null;

        bool _enablePointFiltering = true;

        public AggregratePointProcessor(bool enablePointFiltering = true)
            : base()
        {
            _enablePointFiltering = enablePointFiltering;
        }

        public override List<InkPoint> PointerDown(InkPoint point)
        {
            if (!_enablePointFiltering)
            {
                List<InkPoint> list = new List<InkPoint>();
                list.Add(point);
                return list;
            }

            InitializeFilterChain();

            this._filterChain.StartFilter(point);
            this._pointRemover.UpdateLastPoint(point);
            return GetFilteredPoints(this._filterChain);
        }

        /// <summary>
        /// Without a chain (filtering disabled, or no down since the last up) points pass through
        /// unchanged.
        /// </summary>
        public override List<InkPoint> PointerMove(InkPoint point)
        {
            if (this._filterChain == null)
            {
                List<InkPoint> list = new List<InkPoint>();
                list.Add(point);
                return list;
            }
            // Returns null, not an empty list, for a removed point; callers must handle null.
            if (this._pointRemover.ShouldRemovePoint(point))
                return null;
            this._pointRemover.UpdateLastPoint(point);
            this._filterChain.MoveFilter(point);
            return this.GetFilteredPoints(this._filterChain);
        }

        public override List<InkPoint> PointerUp(InkPoint point)
        {
            if (this._filterChain == null)
            {
                List<InkPoint> list = new List<InkPoint>();
                list.Add(point);
                return list;
            }
            this._filterChain.EndFilter(point);
            List<InkPoint> points = this.GetFilteredPoints(this._filterChain);
            // Clearing the chain ends the stroke, so later moves pass through until the next
            // pointer down.
            _filterChain = null;
            return points;
        }

        private List<InkPoint> GetFilteredPoints(PointFilterChain filterChain)
        {
            // Copies before clearing so the returned list is unaffected by the chain's buffer
            // reuse.
            List<InkPoint> points = new List<InkPoint>((IEnumerable<InkPoint>)filterChain.GetOutputBuffer());
            filterChain.ClearOutputBuffer();
            return points;
        }

        private void InitializeFilterChain()
        {
            this._filterChain = new PointFilterChain();
            this._filterChain.AppendFilter((IPointFilter)new MovingAverageFilter());
            this._filterChain.AppendFilter((IPointFilter)new CCollinearFilter());
            this._pointRemover = new PointRemover();
        }
    }
}
