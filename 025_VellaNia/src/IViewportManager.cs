using System.Windows;

namespace VellaNia
{
    /// <summary>
    /// Interface to allow another class determine whether a specific point belongs to the
    /// viewport it encapsulates or not.
    /// </summary>
    public interface IViewportManager
    {
        /// <summary>
        /// Determines whether the given point is within the viewport range
        /// </summary>
        /// <param name="pt">Point to be validated.</param>
        /// <returns>True if it is in viewport, false otherwise.</returns>
        bool InViewPort(Point pt);
    }
}
