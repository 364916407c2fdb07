/*
 * Turns raw pointer events into smoothed, thinned stroke points. PointerDown builds a fresh
 * PointFilterChain of MovingAverageFilter then CCollinearFilter, plus a PointRemover, for each
 * stroke; PointerMove and PointerUp feed that chain, and each call returns what the chain has
 * output so far. PointerUp drops the chain, so a new stroke needs PointerDown first; until then,
 * and whenever filtering is disabled in the constructor, each call returns just its input point.
 */
using System.Collections.Generic;

using VellaNia.Model;

namespace VellaNia.Filters
{
    public class AggregratePointProcessor : PointProcessor
    {
        private PointFilterChain _filterChain;
        private PointRemover _pointRemover;
		private bool _enablePointFiltering = true;
		
        public AggregratePointProcessor(bool enablePointFiltering = true)
        {
			this._enablePointFiltering = enablePointFiltering;
        }

        override public List<InkPoint> PointerDown(InkPoint point)
        {
			if (!this._enablePointFiltering)
			{
				List<InkPoint> points = new List<InkPoint>();
				points.Add(point);
				return points;
			}

            // Create the filter chain and modules
            InitializeFilterChain();

            // Configure the filter chain
            _filterChain.StartFilter(point);

            // Record the point as being added to the current stroke
            _pointRemover.UpdateLastPoint(point);

            // Return the output
            return GetFilteredPoints(_filterChain);
        }

        override public List<InkPoint> PointerMove(InkPoint point)
        {
            if (_filterChain == null)
            {
                List<InkPoint> points = new List<InkPoint>();
                points.Add(point);
                return points;
            }

            // Check if the point should be removed
            if (_pointRemover.ShouldRemovePoint(point))
            {
                // Null, not an empty list, when the remover drops the point; the point is then
                // neither recorded nor filtered.
                return null;
            }

            // Record the point as being added to the current stroke
            _pointRemover.UpdateLastPoint(point);

            _filterChain.MoveFilter(point);
            return GetFilteredPoints(_filterChain);
        }

        override public List<InkPoint> PointerUp(InkPoint point)
        {
            if (_filterChain == null)
            {
                List<InkPoint> points = new List<InkPoint>();
                points.Add(point);
                return points;
            }

            _filterChain.EndFilter(point);
            List<InkPoint> results = GetFilteredPoints(_filterChain);

            // Clearing the chain ends the stroke; _pointRemover is kept until the next PointerDown
            // replaces it.
            _filterChain = null;

            return results;
        }

        private List<InkPoint> GetFilteredPoints(PointFilterChain filterChain)
        {
            // Copies into a new list before clearing, so the caller's list is not emptied by
            // ClearOutputBuffer.
            List<InkPoint> results = new List<InkPoint>();
            results.AddRange(filterChain.GetOutputBuffer());
            filterChain.ClearOutputBuffer();
            return results;
        }

        private void InitializeFilterChain()
        {
            // Create the filter chain
            _filterChain = new PointFilterChain();
            _filterChain.AppendFilter(new MovingAverageFilter());
            _filterChain.AppendFilter(new CCollinearFilter());

            // Create the point removal module
            _pointRemover = new PointRemover();
        }

    }
}
