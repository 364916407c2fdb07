using System.Collections.Generic;
using DraveZo;
using VelleVioOverlayBase;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows;
using Microsoft.Win32;
using DraveZo.SBSDK;

namespace RenteMex
{
    /// <summary>
    /// Manages the state of the flyout toolbar with respect to pen state and the
    /// touch capabilities of the attached boards
    /// </summary>
    public class ToolBarFlyoutState
    {
        /// <summary>
        /// Last reported touch state; an event is raised only when it changes.
        /// </summary>
        bool _bHasTouchInputBoard = false;
        bool _bHasPenUp = false;
        List<int> _boardIds = new List<int>();

        /// <summary>
        /// The interface used to determine if a pen is up or if the board supports touch input
        /// </summary>
        public IOverlayHelper Helper
        {
            get; set;
        }

        /// <summary>
        /// The interface used to update the tool set
        /// </summary>
        public IToolSource ToolSource
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Tool Bar Presenter being managed by this instance
        /// </summary>
        public ToolBarPresenter ToolBarPresenter
        {
            get;
            set;
        }

        /// <summary>
        /// The last mouse tool used (undefined when no pen is up)
        /// </summary>
        public InkTool MouseTool
        {
            get;
            set;
        }



        public event AttachedBoardHasPenUpStateChangeHandler AttachedBoardHasPenUpStateChanged;
        public event AttachedBoardHasPen2UpStateChangeHandler AttachedBoardHasPen2UpStateChanged;
        public event AttachedBoardSupportsFingerStateChangedHandler AttachedBoardSupportsFingerStateChanged;

        bool _bHasPen2Up = false;
        /// <summary>
        /// Gets or sets the list of board numbers for boards that are attached to 
        /// the Tool Bar Window (including ones that are not attached near the 
        /// Tool Bar Window). Setting a non-null list updates the capabilities.
        /// </summary>
        public List<int> BoardIds
        {
            get { return _boardIds; }
            set
            {
                _boardIds = value;
                if (_boardIds != null)
                {
                    UpdateCapabilities();
                }
            }
        }

        /// <summary>
        /// Handle a pen up event notification. the boardId is the value of the 
        /// variable associated with the OnBoardAttached event
        /// </summary>
        /// <param name="boardId"></param>
        public void PenUpStateChange(int boardId, bool bPenUp)
        {
            // Recomputed from scratch: the reporting board uses the reported state, every other
            // attached board is asked for its current tray state.
            _bHasPenUp = false;
            foreach (int curBoardId in _boardIds)
            {
                if (curBoardId == boardId)
                    _bHasPenUp = _bHasPenUp || bPenUp;
                else
                    _bHasPenUp = _bHasPenUp || Helper.PenOutOfTray(curBoardId);
            }

            // Raised on every call, even if the combined state did not change.
            if (AttachedBoardHasPenUpStateChanged != null)
            {
                AttachedBoardHasPenUpStateChanged(_bHasPenUp);
            }

        }

        /// <summary>
        /// Handle a pen2 up event notification. the boardId is the value of the 
        /// variable associated with the OnBoardAttached event
        /// </summary>
        /// <param name="boardId"></param>
        public void Pen2UpStateChange(int boardId, bool bPenUp)
        {
            // Same combination as for the first pen. Other boards are queried through the same
            // PenOutOfTray call as for the first pen.
            _bHasPen2Up = false;
            foreach (int curBoardId in _boardIds)
            {
                if (curBoardId == boardId)
                    _bHasPen2Up = _bHasPen2Up || bPenUp;
                else
                    _bHasPen2Up = _bHasPen2Up || Helper.PenOutOfTray(curBoardId);
            }

            if (AttachedBoardHasPen2UpStateChanged != null)
            {
                AttachedBoardHasPen2UpStateChanged(_bHasPen2Up);
            }

        }

        /// <summary>
        /// Updates the touch/pen capabilities of the attached boards. Notifies all
        /// listeners every time the state changes.
        /// </summary>
        public void UpdateCapabilities()
        {
            // For each input type, the newest tool across all attached boards is kept together
            // with its board id; -1 means no board supplied it.
            bool hasTouchInput = false;
            bool hasPenId = false;
            InkTool lastTimePenTool = null;
            InkTool lastTouchTool = null;
            InkTool lastMouseTool = null;
            InkTool lastPen2Tool = null;
            int lastTimePenToolBoardId = -1;
            int lastTouchToolBoardId = -1;
            int lastMouseToolBoardId = -1;
            int lastPen2ToolBoardId = -1;

            // The stored mouse tool is the starting point, so a board tool replaces it only if
            // created later.
            if (MouseTool != null)
            {
                lastMouseTool = MouseTool;
            }

            InkTool timePenTool, touchTool, mouseTool, pen2Tool, eraserTool;

            foreach (int curBoardId in _boardIds)
            {
                hasTouchInput = hasTouchInput || Helper.SupportsTouchInput(curBoardId);
                hasPenId = hasPenId || Helper.SupportsPenId(curBoardId);
                if (Helper.GetAssignedToolsForBoard(curBoardId, out timePenTool, out touchTool, out mouseTool, out eraserTool))
                {
                    // Use the tool that was last created across all attached boards.
                    if (timePenTool != null)
                    {
                        if (lastTimePenTool == null ||
                            timePenTool.CreationTimestamp > lastTimePenTool.CreationTimestamp)
                        {
                            lastTimePenTool = timePenTool;
                            lastTimePenToolBoardId = curBoardId;
                        }
                    }
                    if (touchTool != null)
                    {
                        if (lastTouchTool == null ||
                            touchTool.CreationTimestamp > lastTouchTool.CreationTimestamp)
                        {
                            lastTouchTool = touchTool;
                            lastTouchToolBoardId = curBoardId;
                        }
                    }
                    if (mouseTool != null)
                    {
                        if (lastMouseTool == null ||
                            mouseTool.CreationTimestamp > lastMouseTool.CreationTimestamp)
                        {
                            lastMouseTool = mouseTool;
                            lastMouseToolBoardId = curBoardId;
                        }
                    }
                }
                // hasPenId accumulates, so once one board supports pen id, second-pen tools are
                // also read from every later board.
                if (hasPenId)
                {
                    if (Helper.GetSecondPenTool(curBoardId, out pen2Tool))
                    {
                        if (pen2Tool != null)
                        {
                            // On equal timestamps the earlier board in the list wins because the
                            // comparison is strict.
                            if (lastPen2Tool == null ||
                                pen2Tool.CreationTimestamp > lastPen2Tool.CreationTimestamp)
                            {
                                lastPen2Tool = pen2Tool;
                                lastPen2ToolBoardId = curBoardId;
                            }
                        }
                    }
                }
            }

            // A HID finger device counts as touch input even when no attached board reports touch.
            hasTouchInput = hasTouchInput || SBSDKContactTypeHelper.GetInstance().HasHIDFingerDevice();

            if (lastTimePenTool != null)
            {
                ToolBarPresenter.ProcessToolChange(lastTimePenToolBoardId, lastTimePenTool, InputType.eStylus);
            }
            if (lastPen2Tool != null)
            {
                ToolBarPresenter.ProcessToolChange(lastPen2ToolBoardId, lastPen2Tool, InputType.eStylus2);
            }
            if (lastTouchTool != null)
            {
                ToolBarPresenter.ProcessToolChange(lastTouchToolBoardId, lastTouchTool, InputType.eFinger);
            }
            // A mouse tool taken only from MouseTool is passed with board id -1.
            if ((lastMouseTool != null) || (MouseTool != null))
            {
                ToolBarPresenter.ProcessToolChange(lastMouseToolBoardId, lastMouseTool, InputType.eMouse);
            }

            if (hasTouchInput != _bHasTouchInputBoard)
            {
                _bHasTouchInputBoard = hasTouchInput;
                if (AttachedBoardSupportsFingerStateChanged != null)
                    AttachedBoardSupportsFingerStateChanged(_bHasTouchInputBoard);
            }
            // With both pen tools present, only the more recently created one gets its pen-up
            // state refreshed; board id -1 matches no attached board, so every board is queried.
            if (lastTimePenTool != null && lastPen2Tool != null)
            {
                if (lastPen2Tool.CreationTimestamp > lastTimePenTool.CreationTimestamp)
                    this.Pen2UpStateChange(-1, false);
                else
                    this.PenUpStateChange(-1, false);
            }
            else
            {
                this.PenUpStateChange(-1, false);
            }
        }
    }
}
