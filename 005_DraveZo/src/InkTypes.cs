using System.Windows;

namespace DraveZo
{
    /// <summary>
    /// Gestures the ink layer reports; None must stay 0, the value a gesture starts with.
    /// </summary>
    public enum GestureType
    {
        None = 0,
        Tap, TAP = Tap, Touch = Tap,
        DoubleTap,
        RightClick,
        Swipe, SWIPE_RIGHT = Swipe,
        HoldAndRelease, HOLD = HoldAndRelease,
        FINISH_PRESENTATION,
    }

    /// <summary>
    /// Whether an overlay takes the mouse (Draw) or lets clicks through to the window below.
    /// </summary>
    public enum MouseInteractionState
    {
        Draw, Active = Draw,
        Selection, InActive = Selection,
    }

    /// <summary>
    /// Side towards which a window grows so ink drawn near its edge fits.
    /// </summary>
    public enum ExpansionRelativeLocation
    {
        None, NONE = None,
        Left, LEFT = Left,
        Right, RIGHT = Right,
        Up, UP = Up, Top = Up,
        Down, DOWN = Down, Bottom = Down,
        UpLeft, UP_LEFT = UpLeft, TopLeft = UpLeft,
        UpRight, UP_RIGHT = UpRight, TopRight = UpRight,
        DownLeft, DOWN_LEFT = DownLeft, BottomLeft = DownLeft,
        DownRight, DOWN_RIGHT = DownRight, BottomRight = DownRight,
    }
}

namespace DraveZo.Extensions
{
    public static class PointExtensions
    {
        public static double GetApproxLength(this Point pt)
        {
            return PointHelper.GetApproxLength(pt);
        }

        public static System.Drawing.Point PointToDrawingPoint(this Point pt)
        {
            return PointHelper.PointToDrawingPoint(pt);
        }

        public static Point DrawingPointToPoint(this System.Drawing.Point pt)
        {
            return PointHelper.DrawingPointToPoint(pt);
        }

        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            return XAMLHelpers.FindParent<T>(child);
        }
    }
}
