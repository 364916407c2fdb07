using System.Windows;
using DraveZo;
using VellaNia.Model;

namespace VellaNia.Tools
{
    /// <summary>
    /// Interface for all tools.
    ///
    /// Each tool has a lifecycle that is defined by calls to the four methods.
    /// 
    /// Calling Init() starts the lifecycle. Init() sets the color and points of the ink and allows
    /// for access to the ink object via GetStroke().
    /// 
    /// AddPoint() allows for each additional point to be processed by the tool.
    /// 
    /// Finish() closes the lifecycle.
    /// </summary>
    internal interface ITool
    {

        /// <summary>
        /// Gets Ink with all added points. Call anytime between calls to Init() and Finish().
        /// </summary>
        /// <returns>Ink object with current color and points.</returns>
        InkBase GetStroke(int pointerId);

        /// <summary>
        /// Call to begin a new lifecycle with a given pen tool and a starting point.
        /// </summary>
        /// <param name="pointerId"></param>
        /// <param name="tool">Specifies ink stroke pen used. Color matches the tool specified.</param>
        /// <param name="ptStart">First point added.</param>
        /// <param name="enablePointFiltering">whether to perform point filtering or not - used by Move tool.</param>
        /// <returns>True on success.</returns>
        bool Init(int pointerId, InkTool tool, InkPoint ptStart, bool enablePointFiltering = true);

        /// <summary>
        /// Call to track each additional point. Input form native points or Windows.Input.Stylus callbacks are converted to
        /// screen coordinates with refrence to the parent.
        /// </summary>
        /// <param name="pointerId"></param>
        /// <param name="pt">Additional new point.</param>
        /// <returns></returns>
        bool AddPoint(int pointerId,InkPoint pt);


        /// <summary>
        /// Closes the lifecycle that Init opened for this pointer, passing its last point. Every
        /// method takes a pointerId, so each pointer's lifecycle is tracked by that id, and
        /// GetStroke is to be called only between this pointer's Init and Finish.
        /// </summary>
        bool Finish(int pointerId, InkPoint pt);
    }
}
