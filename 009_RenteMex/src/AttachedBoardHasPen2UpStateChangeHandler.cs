using System;
using System.Linq;

namespace RenteMex
{
    #region "Public Delegates"

    /// <summary>
    /// Delegate for CursorCaptureRelease event on the button control.  Signals a click event.
    /// </summary>
    public delegate void ToolBarCursorBtnClickedHandler();

    /// <summary>
    /// Delegate for CursorCaptureRelease event on the eraser button
    /// </summary>
    public delegate void ToolBarEraserClickedHandler(string buttonName);

    /// <summary>
    /// Delegate for message sent when the highlighter button is clicked
    /// </summary>
    public delegate void ToolBarHighlighterClickedHandler(string buttonName);


    /// <summary>
    /// Delegate fired when the board transitions its 'hasPen2s' state
    /// </summary>
    public delegate void AttachedBoardHasPen2UpStateChangeHandler(bool bHasPen2Up);

    /// <summary>
    /// Delegate fired when the board transitions its 'hasPenUp' state
    /// </summary>
    public delegate void AttachedBoardHasPenUpStateChangeHandler(bool bHasPenUp);

    /// <summary>
    /// Delegate fired when the board transitions its finger support state
    /// </summary>
    public delegate void AttachedBoardSupportsFingerStateChangedHandler(bool bSupportsFinger);

    /// <summary>
    /// Delegate for message sent when a toolbar button is clicked, tool info for pens dealt with separately.
    /// </summary>
    public delegate void ToolBarPenBtnClickedHandler(string buttonName, DraveZo.InkTool penTool);

    /// <summary>
    /// Delegate specific to calligraphic pens
    /// </summary>
    public delegate void ToolBarCalligraphicClickedHandler(DraveZo.InkTool penTool);

    /// <summary>
    /// Delegate for message sent when the mouse tool button is clicked
    /// </summary>
    public delegate void ToolBarMouseToolChangedHandler(DraveZo.InkTool mouseTool);

    /// <summary>
    /// Delegate for message sent when a toolbar menu item is clicked.
    /// </summary>
    public delegate void ToolBarMenuItemClickedHandler(string menuItemName);

    /// <summary>
    /// Interface for requesting changes to the toolbar when something happens that the toolbar doesn't know about.
    /// </summary>
    public interface IMenuRequestHandler
    {
        /// <summary>
        /// requestType selects the action, and args holds whatever data that request type expects.
        /// </summary>
        void MenuActionRequest(string requestType, params object[] args);
    }

    /// <summary>
    /// Source of the toolbar title for an overlay mode.
    /// </summary>
    public interface IToolBarTitleSource
    {
        string GetToolBarTitle(DraveZo.OverlayMode currentMode);
    }

    /// <summary>
    /// Panel shown in the toolbar's information area.
    /// </summary>
    public interface IToolbarInfoPanel
    {
        /// <summary>
        /// Returns the element that the toolbar hosts in its information area.
        /// </summary>
        System.Windows.FrameworkElement GetUIComponent();

        /// <summary>
        /// Write-only, so the toolbar hands its handler to the panel and the panel calls back
        /// through it.
        /// </summary>
        IMenuRequestHandler MenuRequestHandler { set; }

        /// <summary>
        /// Gives the panel the toolbar's current widths so it can lay itself out.
        /// </summary>
        void SetSizingInformation(double windowWidth, double toolsPanelLeft, double toolsPanelWidth, double labelWidth);
    }

    /// <summary>
    /// Toolbar panel that supplies its desired activation configuration.
    /// </summary>
    public interface IToolbarPanel : IToolbarInfoPanel
    {
        /// <summary>
        /// Lets the toolbar ask the panel which activation configuration it needs.
        /// </summary>
        ActivationConfig GetDesiredActivationConfig();
    }


    /// <summary>
    /// Delegate for message sent when the toolbar transitions from minimized to maximized and vice versa.
    /// </summary>
    public delegate void ToolBarPosChangedHandler(bool bIsMaximized);

    /// <summary>
    /// Delegate for message sent when the toolbar is pressed or released.
    /// </summary>
    public delegate void ToolbarClickedHandler(bool bIsDown);

    /// <summary>
    /// Delegate for message sent when menus for the toolbar have been generated.
    /// </summary>
    internal delegate void ToolBarMenuCreatedHandler();

    /// <summary>
    /// Asks the program to exit (the menu's Exit button).
    /// </summary>
    public delegate void AskExitAppHandler();

    /// <summary>
    /// Asks for the overlay, or the attached window, to be put back in z-order under the toolbar.
    /// </summary>
    public delegate void OverlayZOrderUpdateHandler();
    public delegate void WindowZOrderUpdateHandler();

    /// <summary>
    /// VelleVio switched on or off (or a no-board mode chosen) from the toolbar.
    /// </summary>
    public delegate void VelleVioActivationChangeHandler(DraveZo.OverlayMode newMode, bool bSaveValue = true, bool animate = true, bool applyToAllOverlays = false);
    #endregion
    #region "Public Enums"
    /// <summary>
    /// Used for communicating offset location of the corners of the mini toolbar.
    /// </summary>
    public enum OffsetRelativeLocation
    {
        Left,	// Indicates an offset to the left of an object
        Top,	// Indicates an offset above of an object
        Right,	// Indicates an offset to the right of an object
        Bottom,	// Indicates an offset below of an object
        NW,		// Indicates an offset to the northwest (top left) of an object
        NE,		// Indicates an offset to the northeast (top right) of an object
        SE,		// Indicates an offset to the southeast (bottom right) of an object
        SW,		// Indicates an offset to the southwest (bottom left) of an object
        /// <summary>
        /// None means no offset direction applies.
        /// </summary>
        None	// Indicates no specific offset
    }

    #endregion
}
