using DraveZo;
using DraleRix;
using ObtaDor;

namespace VelleVioOverlayBase
{
    /// <summary>
    /// An interface allowing overlay implementations to exchange communication with the "master overlay"
    /// </summary>
    public interface IOverlayHelper
    {
        /// <summary>
        /// Set the toolbar state
        /// </summary>
        void SetToolBarState(ToolbarState state);

        /// <summary>
        /// Indicate that the ink state of an overlay window has changed.
        /// </summary>
        /// <param name="hWnd">The HWnd of the overlay that the state has changed.</param>
        /// <param name="bHasInk">True if the overlay has ink on it, false otherwise.</param>
        void OverlayInkStateChanged(System.IntPtr hWnd, bool bHasInk);

        /// <summary>
        /// Returns the PAC Client of VelleVio.
        /// </summary>
        PrivilegedAccessClient GetPrivilegedAccessClient();

        /// <summary>
        /// This method can be used to determine the tool which is 
        /// connected to a particular SBSDK pointerId
        /// </summary>
        /// <param name="pointerId">The pointer id</param>
        /// <returns>The InkTool connected to this pointer</returns>
        DraveZo.InkTool GetToolForPointerId(int pointerId);

        /// <summary>
        /// This method can be used to identify the InkTool associated with the 
        /// SBSDK pointer on a specific board.
        /// </summary>
        /// <param name="boardId">The board to target</param>
        /// <param name="type">Input type</param>
        /// <returns>The InkTool</returns>
        DraveZo.InkTool GetToolForBoardId(int boardId, DraveZo.SBSDK.InputType type = DraveZo.SBSDK.InputType.IT_PEN);

        /// <summary>
        /// Retrieves the SBSDK BoardId associated with the specified pointer.
        /// </summary>
        /// <param name="pointerId">The SBSDK TouchID of the pointer in question</param>
        int GetBoardIdFromPointerId(int pointerId);

        /// <summary>
        /// Indicates whether ANY position of the draw tool tray is anything other than the default (Cursor) position.
        /// </summary>
        /// <param name="boardId">The board to target</param>
        /// <returns>True if anything other than Cursor is up on the draw tool tray.</returns>
        bool HasNonCursorToolUp(int boardId);

        /// <summary>
        /// Indicates whether the pen is out of the SWP tray.
        /// </summary>
        /// <param name="boardId">The board to target</param>
        /// <returns>Returns true if the pen is out of the SWP tray.</returns>
        bool PenOutOfTray(int boardId);

        /// <summary>
        /// Indicates whether the specified board supports Touch Recognition.
        /// </summary>
        /// <param name="boardNum">The board to target</param>
        /// <returns>Returns true if the specified board supports touch recognition.</returns>
        bool SupportsTouchRecognition(int boardNum);

        /// <summary>
        /// Indicates whether the specified board supports Touch Input.
        /// </summary>
        /// <param name="boardNum">The board to target</param>
        /// <returns>Returns true if the specified board supports Touch Input.</returns>
        bool SupportsTouchInput(int boardNum);

        /// <summary>
        /// Indicates whether the current input device of the specified board supports Pen Id.
        /// </summary>
        /// <param name="boardNum">The board to target</param>
        /// <returns>Returns true if the specified board's input device supports Pen Id.</returns>
        bool SupportsPenId(int boardNum);

        /// <summary>
        /// Determines the input type of the specified pointer.
        /// </summary>
        /// <param name="pointerId">The pointer to target</param>
        /// <returns>The input type.</returns>
        DraveZo.SBSDK.InputType GetInputTypeForPointerId(int pointerId);

        /// <summary>
        /// Returns the defined tools associated with the specified board.
        /// </summary>
        /// <param name="boardId">The board to return the tools for.</param>
        /// <param name="penTool">A structure containing all details about the pen tool.</param>
        /// <param name="fingerTool">A structure containing all details about the finger tool.</param>
        /// <param name="mouseTool">A structure containing all details about the mouse tool.</param>
        /// <param name="eraserTool">A structure containing all details about the eraser tool.</param>
        /// <returns>False if the board doesn't exist.</returns>
        bool GetAssignedToolsForBoard(int boardId, out DraveZo.InkTool penTool, 
                                                             out DraveZo.InkTool fingerTool,
                                                             out DraveZo.InkTool mouseTool,
                                                             out DraveZo.InkTool eraserTool);

        /// <summary>
        /// Returns the second pen defined for the board.  The second pen works with multi-color boards that have pen Ids.
        /// </summary>
        /// <param name="boardId">The board to return the tool for.</param>
        /// <param name="penTool2">The details of the pen used for the second pen.</param>
        /// <returns>True if the pen exists and is in the extended dictionary.</returns>
        bool GetSecondPenTool(int boardId, out DraveZo.InkTool penTool2);

        /// <summary>
        /// Notifies that the assigned pen has changed in the SMART Board Driver.
        /// </summary>
        event ToolChangeEventHandler OnToolChange;

        /// <summary>
        /// Notifies that the board number has been changed in the SMART Board Driver.
        /// </summary>
        event BoardNumberChangeHandler BoardNumberChanged;

        /// <summary>
        /// Notifies that the <c>CalligraphicInk</c> setting was changed in the SMART Board Driver.
        /// </summary>
        event CalligraphicInkChangeHandler CalligraphicInkChanged;

        /// <param name="inputType">The input type being changed.</param>
        /// <param name="tool">The tool mode being assigned to the specified input type.</param>
        /// <param name="width">The pen width to set.  Should be between -9 (smallest) and 22 (largest).</param>
        /// <param name="color">The color to set the tool.</param>
        /// <param name="isHighlighter">Indicates whether the highlighter tool should be enabled for calligraphic pen.</param>
        void SetSBSDKTool(DraveZo.SBSDK.InputType inputType, DraveZo.ToolType tool, int width = 0, DraveZo.PenColor color = DraveZo.PenColor.Black, bool isHighlighter = false);

        /// <summary>
        /// Assigns a tool mode to a particular board and input type.  It also updates the EliT dictionary upon success.
        /// </summary>
        /// <param name="boardId">The board being changed.</param>
        /// <param name="inputType">The input type being changed.</param>
        /// <param name="tool">The tool mode being assigned to the specified input type.</param>
        /// <param name="pointerID">The associated pointer Id if it exists.  (-1, the default value, indicates no associated pointer Id.)</param>
        /// <param name="width">The metric width of the tool.</param>
        /// <param name="color">The color of the tool.</param>
        /// <param name="isHighlighter">Indicates whether the highlighter tool should be enabled for calligraphic pen.</param>
        void SetSBSDKToolEx(int boardId, DraveZo.SBSDK.InputType inputType, DraveZo.ToolType tool, int pointerID = -1, int width = 0, DraveZo.PenColor color = DraveZo.PenColor.Black, bool isHighlighter = false);

        /// <summary>
        /// Sets all overlays to the specified mode.
        /// </summary>
        void SetAllOverlayModes(OverlayMode mode);

        /// <summary>
        /// Returns the setting indicating that strokes should be drawn with a calligraphic ink.
        /// (This setting affects all boards.)
        /// </summary>
        /// <returns>True if strokes should be drawn with a calligraphic ink.</returns>
        bool GetBoardDriversCalligraphicInkSetting();

        /// <summary>
        /// Allows VelleVio to send a message to the Add-In in the target application.
        /// </summary>
        void SendAddinMessage(System.IntPtr m_hWndAttached, System.Collections.Generic.Dictionary<string, string> messageData);

        /// <summary>
        /// Get access to the SBSDK Connector object.
        /// </summary>
        SBSDKConnector GetSBSDKConnector();

        /// <summary>
        /// Gets the overlay with the specific HWND.
        /// </summary>
        IOverlay GetOverlayForWindow(System.IntPtr hWnd);
    }
}
