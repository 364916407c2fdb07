/*
 * Contract for pointer-keyed drawing tools: start, extend, finish and look up one stroke per
 * pointer id.
 */
using DraveZo;

namespace VellaNia.Tools
{
    internal interface ITool
    {
        InkBase GetStroke(int pointerId);
        bool Init(int pointerId, InkTool tool, Model.InkPoint ptStart, bool enablePointFiltering = true);
        bool AddPoint(int pointerId, Model.InkPoint pt);
        bool Finish(int pointerId, Model.InkPoint pt);
    }
}
