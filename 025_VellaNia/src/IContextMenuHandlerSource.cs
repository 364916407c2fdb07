using System.Windows;

namespace VellaNia
{
    /// <summary>
    /// List of methods used by the ContextMenuHandler (and implicitly the StrokeAdorner) for accessing
    /// the the components belonging to the InkController, but not the acetate layer itself.
    /// </summary>
    public interface IContextMenuHandlerSource
    {
        /// <summary>
        /// Gets the top left position of the context menu - determines the side the adorner appears on
        /// </summary>
        /// <param name="btnPosition">Box that contains the drawn button</param>
        /// <param name="contextMenuSize">Size of the context menu</param>
        /// <param name="bIsParentTopmost">True if the parent chain is Topmost</param>
        /// <returns>the position of the top left point of the button</returns>
        System.Windows.Point GetTopLeftPosition(Rect btnPosition, Size contextMenuSize, out bool bIsParentTopmost);

        /// <summary>
        /// Finds out if the given command can be executed
        /// </summary>
        /// <param name="commandId">text identifier for command</param>
        /// <returns>whether the given command can be executed</returns>
        bool CanExecuteCommand(string commandId);

        /// <summary>
        /// Execute the given command
        /// </summary>
        /// <param name="commandId">text identifier for command</param>
        void ExcecuteCommand(string commandId);
    }
}
