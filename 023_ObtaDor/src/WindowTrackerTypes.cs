using System;
using System.Windows;

namespace ObtaDor
{
    public delegate void LocationAndZOrderUpdateHandler(Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange);
    public delegate void ChildWindowChangeHandler(int hWndParent, int hWndChild, ChildWindowStateChangeType changeType);
    public delegate void TitleBarClickedHandler();

    public enum ChildWindowStateChangeType
    {
        ChildWindowAdded,
        ChildWindowRemoved,
        Created = ChildWindowAdded,
    }

    /// <summary>
    /// One tracked window: its cached bounds and state, and the event that hands them to the overlay.
    /// </summary>
    public interface IWindowData
    {
        IntPtr WndAttached { get; set; }
        Rect AttachedWindowRect { get; }
        event LocationAndZOrderUpdateHandler LocationAndZOrderUpdate;
        void GetAttachedWindowRectAndState();
        void UpdateOverlayBoundsAndZOrder(bool bLocationChange);
    }

    /// <summary>
    /// Keeps the attached windows' data up to date while they move, resize or change z-order.
    /// </summary>
    public interface IWindowTracker
    {
        event TitleBarClickedHandler TitleBarClicked;
        void AttachWindow(IWindowData windowData);
        void DetachWindow(IWindowData windowData);
    }
}
