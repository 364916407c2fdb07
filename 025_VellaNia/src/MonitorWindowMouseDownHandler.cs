using System.Windows;

namespace VellaNia
{
    /// <summary>
    /// Handler that is triggered after checking a mousedown on a monitor window managed by the WindowManagerController.
    /// </summary>
    /// <param name="screenPt"> Point where the mouse was clicked.</param>
    public delegate void MonitorWindowMouseDownHandler(Point screenPt);
}
