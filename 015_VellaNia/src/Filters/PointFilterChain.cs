/*
 * Runs pen points through a linked chain of IPointFilter objects, keeping only the first and last
 * filter here while each filter holds its own next and previous links. Input points enter at the
 * first filter through StartFilter, MoveFilter and EndFilter, and results are read back from the
 * last filter's output buffer. The filters in between are reached only through their own links, so
 * the head and tail fields must match those links after every append, insert or removal.
 */
using System.Collections.Generic;
using VellaNia.Model;

namespace VellaNia.Filters
{
    public class PointFilterChain
    {
        /// <summary>
        /// Head of the chain and the entry point for all input points; null only while no filter
        /// has been appended.
        /// </summary>
        private IPointFilter _pStartFilter;
        /// <summary>
        /// Tail of the chain, whose output buffer is the chain's result; equals _pStartFilter when
        /// the chain holds one filter.
        /// </summary>
        private IPointFilter _pEndFilter;

        private IPointFilter GetStartFilter()
        {
            return _pStartFilter;
        }

        private IPointFilter GetEndFilter()
        {
            return _pEndFilter;
        }

        public void AppendFilter(IPointFilter pFilter)
        {
            // An empty chain makes the new filter both head and tail.
            if (_pStartFilter== null)
            {
                _pStartFilter = pFilter;
                _pEndFilter = pFilter;
            }
            else
            {
                // Finds the tail by walking the next links from the head rather than trusting
                // _pEndFilter, so a chain of A→B ends with B.SetNextFilter(C) and C as the new
                // tail.
                IPointFilter pFilterThisIndex = _pStartFilter;
                IPointFilter pFilterNextIndex = _pStartFilter.GetNextFilter();
                while (pFilterNextIndex != null)
                {
                    pFilterThisIndex = pFilterNextIndex;
                    pFilterNextIndex = pFilterThisIndex.GetNextFilter();
                }
                pFilterThisIndex.SetNextFilter(pFilter);
                _pEndFilter = pFilter;
            }
        }

        private void InsertFilterAfter(IPointFilter pPrevFilter, IPointFilter pNewFilter)
        {
            if (pPrevFilter == null || pNewFilter == null)
            {
                return;
            }

            IPointFilter pCurFilter = _pStartFilter;
            // Looks up the anchor by reference; if it is not in the chain the loop ends on null
            // and nothing is inserted.
            while (pCurFilter != null && pCurFilter != pPrevFilter)
            {
                pCurFilter = pCurFilter.GetNextFilter();
            }

            if (pCurFilter != null)
            {
                // Splices the new filter between the anchor and its old successor, e.g. A→B with N
                // after A gives A→N→B; after the tail, N becomes the tail.
                IPointFilter pTempFilter = pCurFilter.GetNextFilter();
                pCurFilter.SetNextFilter(pNewFilter);
                if (pTempFilter != null)
                {
                    pNewFilter.SetNextFilter(pTempFilter);
                }
                else
                {
                    _pEndFilter = pNewFilter;
                }
            }
        }

        private void InsertFilterBefore(IPointFilter pPrevFilter, IPointFilter pNewFilter)
        {
            if (pPrevFilter == null || pNewFilter == null)
            {
                return;
            }

            IPointFilter pCurFilter = _pStartFilter;
            while (pCurFilter != null && pCurFilter != pPrevFilter)
            {
                pCurFilter = pCurFilter.GetNextFilter();
            }

            if (pCurFilter != null)
            {
                // Links through the anchor's previous filter; an anchor with no previous filter is
                // the head, so the new filter takes its place as head.
                IPointFilter pTempFilter = pCurFilter.GetPreviousFilter();
                pCurFilter.SetPreviousFilter(pNewFilter);
                if (pTempFilter != null)
                {
                    pNewFilter.SetPreviousFilter(pTempFilter);
                }
                else
                {
                    _pStartFilter = pNewFilter;
                }
            }
        }

        private void RemoveFilter(IPointFilter pFilter)
        {
            if (pFilter == null)
            {
                return;
            }

            IPointFilter pCurFilter = _pStartFilter;
            while (pCurFilter != null && pCurFilter != pFilter)
            {
                pCurFilter = pCurFilter.GetNextFilter();
            }

            if (pCurFilter != null)
            {
                // Bypasses the removed filter: its predecessor is linked to its successor, a
                // removed head hands the head to its successor, and a removed tail hands the tail
                // to its predecessor.
                IPointFilter pPrevFilter = pCurFilter.GetPreviousFilter();
                IPointFilter pNextFilter = pCurFilter.GetNextFilter();
                if (pPrevFilter != null)
                {
                    pPrevFilter.SetNextFilter(pNextFilter);
                }
                else
                {
                    _pStartFilter = pNextFilter;
                }

                if (pNextFilter == null)
                {
                    _pEndFilter = pPrevFilter;
                }
            }
        }

        private static List<InkPoint> _pEmptyBuffer;

        public void StartFilter(InkPoint pt)
        {
            // An empty chain drops the point without error; the same holds for MoveFilter and
            // EndFilter.
            if (_pStartFilter != null)
            {
                _pStartFilter.StartFilter(pt);
            }
        }

        public void MoveFilter(InkPoint pt)
        {
            if (_pStartFilter != null)
            {
                _pStartFilter.MoveFilter(pt);
            }
        }

        public void EndFilter(InkPoint pt)
        {
            if (_pStartFilter != null)
            {
                _pStartFilter.EndFilter(pt);
            }
        }

        public List<InkPoint> GetOutputBuffer()
        {
            // The chain's output is only the last filter's buffer.
            if (_pEndFilter != null)
            {
                return _pEndFilter.GetOutputBuffer();
            }

            return _pEmptyBuffer;
        }

        public void ClearOutputBuffer()
        {
            // Clears only the last filter's buffer, the same one GetOutputBuffer returns.
            if (_pEndFilter != null)
            {
                _pEndFilter.ClearOutputBuffer();
            }
        }
    }
}
