/*
 * Links point filters into a chain through each filter's next link. Pointer calls enter at the
 * start filter, while output is read from and cleared on the end filter. The chain keeps both ends
 * current as filters are appended, inserted or removed. An empty chain ignores pointer calls and
 * reports an empty buffer.
 */
using System.Collections.Generic;
using VellaNia.Model;

namespace VellaNia.Filters
{
    public class PointFilterChain
    {
        private IPointFilter _pStartFilter;

        private IPointFilter _pEndFilter;

        /// <summary>
        /// Shared by every chain and returned when no filter is set, so callers get a list rather
        /// than null.
        /// </summary>
        private static List<InkPoint> _pEmptyBuffer = new List<InkPoint>();

        private IPointFilter GetStartFilter()
        {
            return _pStartFilter;
        }
        private IPointFilter GetEndFilter()
        {
            return _pEndFilter;
        }
        /// <summary>
        /// The first filter becomes both start and end; each later one is linked after the last
        /// filter reached by walking next links from the start.
        /// </summary>
        public void AppendFilter(IPointFilter pFilter)
        {
            if (_pStartFilter == null)
            {
                _pStartFilter = pFilter;
                _pEndFilter = pFilter;
                return;
            }
            IPointFilter pPrevFilter = _pStartFilter;
            IPointFilter pEntry = _pStartFilter.GetNextFilter();
            while (pEntry != null)
            {
                pPrevFilter = pEntry;
                pEntry = pPrevFilter.GetNextFilter();
            }
            pPrevFilter.SetNextFilter(pFilter);
            _pEndFilter = pFilter;
        }

        /// <summary>
        /// Does nothing when either argument is null or pPrevFilter is not in the chain; a filter
        /// added after the tail becomes the new end.
        /// </summary>
        private void InsertFilterAfter(IPointFilter pPrevFilter, IPointFilter pNewFilter)
        {
            if (pPrevFilter == null || pNewFilter == null)
                return;
            IPointFilter pEntry = _pStartFilter;
            while (pEntry != null && pEntry != pPrevFilter)
            {
                pEntry = pEntry.GetNextFilter();
            }
            if (pEntry != null)
            {
                IPointFilter pNext = pEntry.GetNextFilter();
                pEntry.SetNextFilter(pNewFilter);
                if (pNext != null)
                    pNewFilter.SetNextFilter(pNext);
                else
                    _pEndFilter = pNewFilter;
            }
        }
        /// <summary>
        /// Walks next links to find pPrevFilter, then links pNewFilter ahead of it through the
        /// previous links; with no filter before it, pNewFilter becomes the start.
        /// </summary>
        private void InsertFilterBefore(IPointFilter pPrevFilter, IPointFilter pNewFilter)
        {
            if (pPrevFilter == null || pNewFilter == null)
                return;
            IPointFilter pEntry = _pStartFilter;
            while (pEntry != null && pEntry != pPrevFilter)
            {
                pEntry = pEntry.GetNextFilter();
            }
            if (pEntry != null)
            {
                IPointFilter pPrev = pEntry.GetPreviousFilter();
                pEntry.SetPreviousFilter(pNewFilter);
                if (pPrev != null)
                    pNewFilter.SetPreviousFilter(pPrev);
                else
                    _pStartFilter = pNewFilter;
            }
        }

        /// <summary>
        /// Unlinks the filter between its previous and next neighbours and moves the start or end
        /// reference when it sat at either end; removing the only filter leaves both null.
        /// </summary>
        private void RemoveFilter(IPointFilter pFilter)
        {
            if (pFilter == null)
                return;
            IPointFilter pEntry = _pStartFilter;
            while (pEntry != null && pEntry != pFilter)
            {
                pEntry = pEntry.GetNextFilter();
            }
            if (pEntry != null)
            {
                IPointFilter pPrev = pEntry.GetPreviousFilter();
                IPointFilter pNext = pEntry.GetNextFilter();
                if (pPrev != null)
                    pPrev.SetNextFilter(pNext);
                else
                    _pStartFilter = pNext;

                if (pNext == null)
                    _pEndFilter = pPrev;
            }
        }
        public void StartFilter(InkPoint pt)
        {
            if (_pStartFilter != null)
                _pStartFilter.StartFilter(pt);
        }
        public void MoveFilter(InkPoint pt)
        {
            if (_pStartFilter != null)
                _pStartFilter.MoveFilter(pt);
        }
        public void EndFilter(InkPoint pt)
        {
            if (_pStartFilter != null)
                _pStartFilter.EndFilter(pt);
        }

        public List<InkPoint> GetOutputBuffer()
        {
            if (_pEndFilter != null)
                return _pEndFilter.GetOutputBuffer();
            return PointFilterChain._pEmptyBuffer;
        }

        public void ClearOutputBuffer()
        {
            if (_pEndFilter != null)
                _pEndFilter.ClearOutputBuffer();
        }
    }
}
