/*
 * Highlighter version of the pointer tool. It keeps per-pointer filters in its own dictionary,
 * checked before the base lookup, and starts each stroke as a Highlighter. Every highlighter it
 * creates is given the same colour-keyed dictionary.
 */
using System.Collections.Generic;
using System.Windows.Media;
using DraveZo;

namespace VellaNia.Tools
{
    internal class HighlighterTool : BaseInkTool
    {
        Dictionary<Color, List<Highlighter>> _highlighters = new Dictionary<Color, List<Highlighter>>();
        Dictionary<int, Filters.AggregratePointProcessor> _filters = new Dictionary<int, Filters.AggregratePointProcessor>();

        internal HighlighterTool()
        {

        }

        public override Filters.AggregratePointProcessor GetPointFilter(int pointerId)
        {
            if (_filters.ContainsKey(pointerId))
            {
                return _filters[pointerId];
            }
            return base.GetPointFilter(pointerId);
        }

        public override bool Init(int pointerId, InkTool tool, Model.InkPoint ptStart, bool enablePointFiltering = true)
        {
            Filters.AggregratePointProcessor oFilter = new Filters.AggregratePointProcessor(enablePointFiltering);
            oFilter.PointerDown(ptStart);
            _filters[pointerId] = oFilter;
            _pointFilter = oFilter;
            // Unlike the base Init, no dash, opacity or marker settings are applied to the stroke.
            InkBase ink = new Highlighter(tool.HighLighterColor, tool.HighLighterWidth, _highlighters);
            ink.AddPoint(ptStart);
            _inkingObjs[pointerId] = ink;
            return true;
        }
    }
}
