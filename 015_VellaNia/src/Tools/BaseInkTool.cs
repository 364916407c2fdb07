/*
 * Runs pen strokes for several pointers at once, keyed by pointer id. Init creates a point filter
 * and an ink object for the pointer and gives the ink the first point. AddPoint passes moves
 * through that filter and hands whatever it releases to the ink, and Finish flushes the filter,
 * adds the final point and completes the stroke. AddPoint and Finish return false for an id that
 * was never initialised, and Finish leaves the pointer's entries in place.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace VellaNia.Tools
{
    class BaseInkTool : ITool
    {
        /// <summary>
        /// This is the filter of the most recently started pointer. GetPointFilter falls back to it
        /// for ids that have no entry of their own.
        /// </summary>
        protected Filters.AggregratePointProcessor _pointFilter;
        protected Dictionary<int, InkBase> _inkingObjs = new Dictionary<int, InkBase>();
        private Dictionary<int, Filters.AggregratePointProcessor> _pointFilters = new Dictionary<int, Filters.AggregratePointProcessor>();

        internal BaseInkTool()
        {

        }

        public InkBase GetStroke(int pointerId)
        {
            if (!_inkingObjs.ContainsKey(pointerId))
            {
                return null;
            }
            return _inkingObjs[pointerId];
        }

        public virtual Filters.AggregratePointProcessor GetPointFilter(int pointerId)
        {
            Filters.AggregratePointProcessor filter;
            if (_pointFilters.TryGetValue(pointerId, out filter))
            {
                return filter;
            }
            return _pointFilter;
        }

        public virtual bool Init(int pointerId, DraveZo.InkTool tool, Model.InkPoint ptStart, bool enablePointFiltering = true)
        {
            // Each pointer keeps its own filter, so pointers drawing at the same time stay
            // independent.
            _pointFilter = new Filters.AggregratePointProcessor(enablePointFiltering);
            _pointFilter.PointerDown(ptStart);
            _pointFilters[pointerId] = _pointFilter;
            InkBase ink;

            // Calligraphic ink takes only colour and width; dash pattern, opacity and markers
            // apply to plain Ink alone.
            if (tool.CalligraphicInk)
            {
                ink = new CalligraphicInk(tool.PenColor, tool.PenWidth);
            }
            else
            {
                ink = new Ink(tool.PenColor, tool.PenWidth);
                // The tool's dash pattern is copied into a new collection, so later edits to the
                // tool's list do not reach this stroke.
                if (tool.DashArray != null)
                {
                    (ink as Ink).DashArray = new DoubleCollection(tool.DashArray);
                }
                // Opacity is assigned only when it is below 1, and is otherwise left as the ink
                // has it.
                if (tool.Opacity < 1)
                {
                    ink.Opacity = tool.Opacity;
                }
                if (!string.IsNullOrEmpty(tool.MarkerStart))
                {
                    (ink as Ink).MarkerStart = Ink.StringToMarkerStyle(tool.MarkerStart);
                }
                if (!string.IsNullOrEmpty(tool.MarkerEnd))
                {
                    (ink as Ink).MarkerEnd = Ink.StringToMarkerStyle(tool.MarkerEnd);
                }
            }
            _inkingObjs[pointerId] = ink;
            // The start point goes straight to the ink, not through the filter, which already
            // received it in PointerDown.
            _inkingObjs[pointerId].AddPoint(ptStart);
            return true;
        }

        public bool AddPoint(int pointerId, Model.InkPoint pt)
        {
            bool ret = false;
            if (_inkingObjs.ContainsKey(pointerId))
            {
                Filters.AggregratePointProcessor processor = GetPointFilter(pointerId);
                List<Model.InkPoint> points = processor.PointerMove(pt);
                if (points != null)
                {
                    foreach (Model.InkPoint point in points)
                    {
                        // The results are OR-ed together, so the method returns true if any of the
                        // ink's AddPoint calls did.
                        ret |= _inkingObjs[pointerId].AddPoint(point);
                    }
                }
            }
            return ret;
        }

        public bool Finish(int pointerId, Model.InkPoint pt)
        {
            bool ret = false;
            if (_inkingObjs.ContainsKey(pointerId))
            {
                // Points the filter still holds are flushed before the end point, so the stroke
                // keeps its order. The end point is then added, and the stroke is completed at it.
                foreach (Model.InkPoint point in GetPointFilter(pointerId).PointerUp(pt))
                {
                    ret |= _inkingObjs[pointerId].AddPoint(point);
                }
                ret |= _inkingObjs[pointerId].AddPoint(pt);
                ret |= _inkingObjs[pointerId].CompleteStroke(pt);
            }
            return ret;
        }
    }
}
