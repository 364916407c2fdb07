/*
 * Builds strokes from pointer input, one per pointer id. Init makes a point processor and an ink
 * object for the pointer and gives both the start point. AddPoint runs each move through that
 * processor and adds every returned point to the ink. Finish sends the last point through
 * AddPoint, adds it directly and completes the stroke. AddPoint and Finish report whether any ink
 * call reported a change and do nothing for ids that have not been through Init.
 */
namespace VellaNia.Tools
{
    using VellaNia.Filters;
    using VellaNia.Model;
    using DraveZo;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Keeps one ink object and one point processor per pointer id; each Init replaces those
    /// of its pointer.
    /// </summary>
    internal class BaseInkTool : ITool
    {
        /// <summary>
        /// Holds the processor from the most recent Init of any pointer; GetPointFilter returns it
        /// for ids without their own entry.
        /// </summary>
        protected AggregratePointProcessor _pointFilter;
        protected Dictionary<int, InkBase> _inkingObjs = new Dictionary<int, InkBase>();
        private Dictionary<int, AggregratePointProcessor> _pointFilters = new Dictionary<int, AggregratePointProcessor>();

        internal BaseInkTool()
        {
        }

        public InkBase GetStroke(int pointerId)
        {
            if (_inkingObjs.ContainsKey(pointerId) == false)
            {
                return null;
            }
            return _inkingObjs[pointerId];
        }

        public virtual VellaNia.Filters.AggregratePointProcessor GetPointFilter(int pointerId)
        {
            AggregratePointProcessor filter;
            if (_pointFilters.TryGetValue(pointerId, out filter))
            {
                return filter;
            }
            return _pointFilter;
        }

        /// <summary>
        /// Replaces any processor and ink already kept for this id and always returns true;
        /// calligraphic ink skips the dash, opacity and marker settings below.
        /// </summary>
        public virtual bool Init(int pointerId, DraveZo.InkTool tool, InkPoint ptStart, bool enablePointFiltering = true)
        {
            //  construct the point filter chain
            _pointFilter = new AggregratePointProcessor(enablePointFiltering);
            _pointFilters[pointerId] = _pointFilter;
            _pointFilter.PointerDown(ptStart);

            //  construct the inking object
            InkBase ink;
            if (tool.CalligraphicInk)
            {
                ink = new CalligraphicInk(tool.PenColor, tool.PenWidth);
            }
            else
            {
                ink = new Ink(tool.PenColor, tool.PenWidth);
                if (tool.DashArray != null)
                {
                    (ink as Ink).DashArray = new DoubleCollection(tool.DashArray);
                }
                if (tool.Opacity < 1.0)
                {
                    ink.Opacity = tool.Opacity;
                }
                if (string.IsNullOrEmpty(tool.MarkerStart) == false)
                {
                    (ink as Ink).MarkerStart = Ink.StringToMarkerStyle(tool.MarkerStart);
                }
                if (string.IsNullOrEmpty(tool.MarkerEnd) == false)
                {
                    (ink as Ink).MarkerEnd = Ink.StringToMarkerStyle(tool.MarkerEnd);
                }
            }
            _inkingObjs[pointerId] = ink;

            // The start point goes straight into the ink as well as into the processor, so the
            // stroke begins at the exact press point.
            _inkingObjs[pointerId].AddPoint(ptStart);

            return true;
        }

        public bool AddPoint(int pointerId, InkPoint pt)
        {
            //  default processing of the point
            bool isDirty = false;
            if (_inkingObjs.ContainsKey(pointerId))
            {
                AggregratePointProcessor processor = GetPointFilter(pointerId);

                // The processor may return null or several points; each returned point is added in
                // order.
                List<InkPoint> points = processor.PointerMove(pt);
                if (points != null)
                {
                    foreach (InkPoint outputPoint in points)
                    {
                        isDirty |= _inkingObjs[pointerId].AddPoint(outputPoint);
                    }
                }
            }

            return isDirty;
        }

        public bool Finish(int pointerId, InkPoint pt)
        {
            bool isDirty = false;
            if (_inkingObjs.ContainsKey(pointerId))
            {
                //  move to final point
                isDirty |= AddPoint(pointerId, pt);
                // After the processor's output, the raw end point is added directly so the stroke
                // ends exactly where the pointer lifted, even if the processor smoothed or held it
                // back; then the ink completes the stroke.
                isDirty |= _inkingObjs[pointerId].AddPoint(pt);
                isDirty |= _inkingObjs[pointerId].CompleteStroke(pt);
            }
            return isDirty;
        }
    }
}
