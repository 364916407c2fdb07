/*
 * Declares the callback signatures used to report annotation XML, tool changes, pen-ID and pen-up
 * state, multi-pointer mode, board changes and window unregistration, plus integer-coded enums for
 * board-change kinds and window gesture and contact settings.
 */
using System.Drawing;
using System.Windows;

using SBSDKComWrapperLib;
using DraveZo;
using DraveZo.SBSDK;

namespace DraleRix
{
    /// <summary>
    /// The interop parameter defaults to null, so a handler can be invoked with the XML string
    /// alone.
    /// </summary>
    public delegate void XMLAnnotationHandler(string xmlAnnotation, INativeInterop interop = null);
    public delegate void ToolChangeHandler(int boardNum, int pointerId, ToolType tool, string xmlTool);
    /// <summary>
    /// Because of params, a caller that passes no input types gives the handler an empty array.
    /// </summary>
    public delegate void ToolChangeEventHandler(int boardId, int pointerId, InkTool tool, params DraveZo.SBSDK.InputType[] inputTypes);

    public delegate void PenIdEnabledHandler(int boardNum, bool isEnabled);

    public delegate void WindowUnregisteredHandler(int hWnd);

    public delegate void DViTMultiPointerModeHandler(int boardNum, bool isOn);
    
    public delegate void BoardNumberChangeHandler();
    public delegate void BoardStatusChangeHandler();
    public delegate void CalligraphicInkChangeHandler(bool isCalligraphic);
    
    public delegate void Pen2UpStateChangedForBoard(int boardId, bool bPenUp);
    public delegate void PenUpStateChangedForBoard(int boardId, bool bPenUp);

    /// <summary>
    /// Codes 0 to 4 name which kind of board change occurred; UnChanged is 0.
    /// </summary>
    public enum BoardChangedStatus
    {
        UnChanged = 0,
        BoardCountChanged = 1,
        BoardOrientChanged = 2,
        TouchRecognitionChanged = 3,
        CalligraphicInkChanged = 4
    }

    public enum SBSDKWindowGestureProperties
    {
        /// <summary>
        /// All four names share the value 0, so a value of 0 cannot be told apart by name, and
        /// Enum.ToString on it may return any of them.
        /// </summary>
        Default = 0, PaintThroughUserInteractive = Default, CapturesTwoFingerGestures = Default, FlicksOnly = Default,
        SendThroughOS = 2,
        SendNone = 4,
        OSSpecificDefault = 5
    }

    public enum SBSDKWindowContactProperties
    {
        /// <summary>
        /// Six aliases share 0, so they are indistinguishable once stored as a number.
        /// </summary>
        Default = 0, None = Default, PropertyNone = Default, PaintThroughUserInteractive = Default, CapturesContacts = Default, NoContactFlags = Default,
        /// <summary>
        /// DisableHover is the same value as MouseNever, 2.
        /// </summary>
        MouseNever = 2, DisableHover = MouseNever,
        /// <summary>
        /// PropertyIsTouchableWindow is the same value as MouseAlways, 3.
        /// </summary>
        MouseAlways = 3, PropertyIsTouchableWindow = MouseAlways,
    }

    internal delegate void ContactHandler(int hWnd, int contactId, SBSDKComWrapperLib._SBCSDK_CONTACT_STATE state, System.Windows.Point p);
}
