using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Threading;
using DraveZo;
using DraveZo.SBSDK;

namespace DraleRix
{
    /// <summary>
    /// A single instance is created by Init and reached through GetInstance. Reset unsubscribes the
    /// old instance from the SDK and clears the reference.
    /// </summary>
    public class ToolManager
    {
        private static ToolManager _instance;

        //Maps board ids to assigned pen/finger/eraser/mouse
        private readonly Dictionary<int, BoardToolState> m_boardState = new Dictionary<int, BoardToolState>();
        //Has to be a member so that it can be removed when unsubscribing the event
        private ToolChangeEventHandler toolManagerToolChangeCB;
        private PenUpStateChangedForBoard penupStateChangeCB;
        private Pen2UpStateChangedForBoard pen2upStateChangeCB;

        public bool FakeToolChangeByTouchRecognition { get; set; }

        internal event ToolChangeEventHandler OnToolChange
        {
            add
            {
                // Lock-free add: Delegate.Combine builds a new invocation list, and
                // CompareExchange publishes it only if no other thread replaced the field in the
                // meantime. Otherwise the loop retries with the value it saw, so concurrent
                // subscribers are never lost.
                ToolChangeEventHandler oldHandler, curHandler;
                curHandler = toolManagerToolChangeCB;
                do
                {
                    oldHandler = curHandler;
                    ToolChangeEventHandler newHandler = (ToolChangeEventHandler)Delegate.Combine(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<ToolChangeEventHandler>(
                        ref toolManagerToolChangeCB, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
            remove
            {
                // Same compare-and-swap retry as add. Removing a handler that is not subscribed
                // leaves the list unchanged, and the loop then ends on the first pass.
                ToolChangeEventHandler oldHandler, curHandler;
                curHandler = toolManagerToolChangeCB;
                do
                {
                    oldHandler = curHandler;
                    System.Delegate newHandler = Delegate.Remove(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<ToolChangeEventHandler>(
                        ref toolManagerToolChangeCB, (ToolChangeEventHandler)newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
        }

        internal event PenUpStateChangedForBoard PenUpStateChange
        {
            add
            {
                // Same lock-free compare-and-swap pattern as OnToolChange, applied to the pen-up
                // callback field.
                PenUpStateChangedForBoard oldHandler, curHandler;
                curHandler = penupStateChangeCB;
                do
                {
                    oldHandler = curHandler;
                    PenUpStateChangedForBoard newHandler = (PenUpStateChangedForBoard)Delegate.Combine(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<PenUpStateChangedForBoard>(
                        ref penupStateChangeCB, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
            remove
            {
                PenUpStateChangedForBoard oldHandler, curHandler;
                curHandler = penupStateChangeCB;
                do
                {
                    oldHandler = curHandler;
                    System.Delegate newHandler = Delegate.Remove(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<PenUpStateChangedForBoard>(
                        ref penupStateChangeCB, (PenUpStateChangedForBoard)newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
        }

        internal event Pen2UpStateChangedForBoard Pen2UpStateChange
        {
            add
            {
                // Same lock-free compare-and-swap pattern, applied to the second-pen callback
                // field.
                Pen2UpStateChangedForBoard oldHandler, curHandler;
                curHandler = pen2upStateChangeCB;
                do
                {
                    oldHandler = curHandler;
                    Pen2UpStateChangedForBoard newHandler = (Pen2UpStateChangedForBoard)Delegate.Combine(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<Pen2UpStateChangedForBoard>(
                        ref pen2upStateChangeCB, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
            remove
            {
                Pen2UpStateChangedForBoard oldHandler, curHandler;
                curHandler = pen2upStateChangeCB;
                do
                {
                    oldHandler = curHandler;
                    System.Delegate newHandler = Delegate.Remove(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<Pen2UpStateChangedForBoard>(
                        ref pen2upStateChangeCB, (Pen2UpStateChangedForBoard)newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
        }

        private SBSDKInstance _sbsdkInstance = null;
        private BoardInfo _boardInfoInstance = null;

        //For multiboarding
        //Maps pointer id -> input type
        private Dictionary<int, InputType> _identifiedPens = new Dictionary<int, InputType>();
        //Maps color -> input type for two pens
        private Dictionary<System.Windows.Media.Color, InputType> _inputTypeForColor = new Dictionary<System.Windows.Media.Color, InputType>();

        //The last tool that changed, if it was software/hardware
        private InkTool previousTool = null;

        private ToolManager(SBSDKInstance sbsdkInstance, BoardInfo boardInfoInstance)
        {
            _sbsdkInstance = sbsdkInstance;
            _sbsdkInstance.ToolChange += new ToolChangeHandler(sbConnector_ToolChanged);
            _boardInfoInstance = boardInfoInstance;
            FakeToolChangeByTouchRecognition = false;

            _inputTypeForColor[Colors.Black] = InputType.IT_PEN;
            _inputTypeForColor[Colors.Red] = InputType.IT_PEN2;
        }

        ~ToolManager()
        {
            //Unsubscribe to event handler to avoid firing the event when it is no longer needed.
            _sbsdkInstance.ToolChange -= new ToolChangeHandler(sbConnector_ToolChanged);
        }

        internal static void Init(SBSDKInstance sbsdkInstance, BoardInfo boardInfoInstance)
        {
            // A second Init is ignored while an instance exists, even if its arguments differ.
            if (_instance == null)
            {
                _instance = new ToolManager(sbsdkInstance, boardInfoInstance);
            }
        }

        public static ToolManager GetInstance()
        {
            return ToolManager._instance;
        }

        public static void Reset()
        {
            ToolManager old = _instance;
            if (old != null && old._sbsdkInstance != null)
                old._sbsdkInstance.ToolChange -= new ToolChangeHandler(old.sbConnector_ToolChanged);
            _instance = null;
        }


        /// <summary>
        /// Returns IT_NULL, never 0, for pointers not yet identified, so callers can test for an
        /// unknown pen.
        /// </summary>
        InputType GetPenIdInputTypeForPointerId(int pointerId)
        {
            InputType retValue = InputType.IT_NULL; //0 is not defined - you should map to NULL instead

            if (_identifiedPens.ContainsKey(pointerId))
            {
                return _identifiedPens[pointerId];
            }

            return retValue;
        }

        InputType IdentifyNewPen(int pointerId, Color c)
        {
            //if there wasn't a color mapping already
            if (!_inputTypeForColor.ContainsKey(c))
            {
                //Map pen 1 -> black, pen 2 -> red if the device has two pens
                InputType t = InputType.IT_PEN;

                //If there are two pen trays in / inputs and the color is red, we assume this is pen 2.
                //It is possible pen 1 will be red and pen 2 black by default.
                uint pentrayState = GetPenTrayState(pointerId);
                // Red is treated as pen 2 only while the 0x08 tray bit is set. In every other case
                // the first colour seen for a pointer maps to pen 1.
                if ((pentrayState & 0x08) == 0x08 && c == Colors.Red)
                    t = InputType.IT_PEN2;

                //Store the color for future lookups. This biases us towards
                //pen 1 as black and pen 2 as red, if we haven't seen other
                //pens yet.
                _inputTypeForColor[c] = t;
            }

            //Map this pointer -> that input type
            _identifiedPens[pointerId] = _inputTypeForColor[c];

            return GetPenIdInputTypeForPointerId(pointerId);
        }

       
        /// <summary>
        /// Maps one SDK tool change to the set of input types that should receive the tool. It
        /// stores that assignment per board, updates pen-tray state, and notifies listeners.
        /// </summary>
        private void sbConnector_ToolChanged(int boardNum, int pointerId, ToolType toolType, string xmlTool)
        {
            if (_boardInfoInstance == null)
                return;
            // For board PENUP events, boardNum is always 0
            if (boardNum == 0 && _boardInfoInstance != null)
            {
                System.Windows.Point mouseLoc = NativeInteropHelpers.GetMouseLocationEx();
                List<int> boardIds = _boardInfoInstance.WindowLocation(mouseLoc);
                if (boardIds != null)
                {
                    foreach (int _boardId in boardIds)
                    {
                        //Handles sent once per each board
                        sbConnector_ToolChanged(_boardId, _boardId, toolType, xmlTool);
                    }
                }
                return;
            }
            // Get the InkTool from the source
            InkTool tool = InkTool.FromXML(xmlTool);
            // MODE tools are folded into ANNOTATION, so every later ANNOTATION check also covers
            // mode entries.
            if (tool.ToolType == ToolType.MODE)
                tool.ToolType = ToolType.ANNOTATION;

            List<InputType> inputTypes = new List<InputType>();
            string metaSource = ToolManagerHelper.GetToolMetaDataMode(xmlTool);
            string metaSource2 = ToolManagerHelper.GetToolMetaDataSource(xmlTool);
            string metaInputType = ToolManagerHelper.GetMetaInputType(xmlTool);

            // The input-type metadata stands in for the mode when the mode is absent. Both
            // therefore select the hardware branch below.
            if (String.IsNullOrEmpty(metaSource))
                metaSource = metaInputType;

            bool sendSelectionToolReward = false;
            if (!String.IsNullOrEmpty(metaSource))
            {
                if (_boardInfoInstance.SupportsOneTouchReward(boardNum))
                { 
                    //Store the previous tool that was changed, for reward support
                    previousTool = tool;
                }
                if (metaSource == "pen")
                {
                    if (_boardInfoInstance.SupportsPenId(boardNum))
                    {
                        InputType t = GetPenIdInputTypeForPointerId(pointerId);
                        if (t == InputType.IT_NULL)
                        {
                            if (tool.ToolType == ToolType.PENTOOL ||
                                tool.ToolType == ToolType.HIGHLIGHTER)
                                t = IdentifyNewPen(pointerId, tool.ToolType == ToolType.HIGHLIGHTER ? tool.HighLighterColor : tool.PenColor);
                            else
                                t = InputType.IT_PEN;
                        }
                        inputTypes.Add(t);
                    }
                    else
                        inputTypes.Add(InputType.IT_PEN);

                    if (!_boardInfoInstance.SupportsTouchRecognition(boardNum) && _boardInfoInstance.SupportsTouchInput(boardNum))
                        inputTypes.Add(InputType.IT_FINGER);
                    else if (_boardInfoInstance.SupportsOneTouchReward(boardNum))
                        sendSelectionToolReward = true; //XVT-36865--WUXGA-638518
                        
                }
                else if (metaSource == "finger")
                {    
                    inputTypes.Add(InputType.IT_FINGER);
                }

                else if (metaSource == "eraser")
                {
                    if (_boardInfoInstance.SupportsTouchRecognition(boardNum))
                        inputTypes.Add(InputType.IT_ERASER);
                    else if (_boardInfoInstance.SupportsTouchInput(boardNum))
                    {
                        inputTypes.Add(InputType.IT_PEN);
                        inputTypes.Add(InputType.IT_FINGER);
                    }
                }

                else if (metaSource == "mouse")
                {
                    inputTypes.Add(InputType.IT_MOUSE);
                }
            }
            else if (!String.IsNullOrEmpty(metaSource2) && metaSource2.ToLower() == "software")
            {
                // With no remembered hardware tool, or on boards without one-touch reward, the
                // software branch falls through to the generic pen/finger assignment below.
                if (_boardInfoInstance.SupportsOneTouchReward(boardNum) && previousTool != null)
                {
                    //For touch recognition devices (7075/v68), if user hides the toolbar
                    //and then selects a tool from here, we must account for the behaviour
                    //of removing the tool, so that we dont send hardware contacts on touches

                    //If the finger was selected before (Or the Eraser touchrecognized),  
                    //assign this tool to finger input type so that touch happens
                    if (previousTool.Mode == "finger" ||
                        previousTool.ToolType == ToolType.ERASER && previousTool.Mode == "eraser")
                        inputTypes.Add(InputType.IT_FINGER);

                    //If the pen was selected before, assign this tool to pen input type
                    //so that touch does not occur.
                    if (!inputTypes.Contains(InputType.IT_PEN) && previousTool.Mode == "pen")
                        inputTypes.Add(InputType.IT_PEN);
                }
                else
                {

                    inputTypes.Add(InputType.IT_PEN);
                    if (_boardInfoInstance.SupportsTouchInput(boardNum))
                        inputTypes.Add(InputType.IT_FINGER);

                    //assign this tool to mouse input type so that touch does 
                    //not occur and hardware inject is suppressed in RDC scenarios (WUXGA-812427)
                    if (_boardInfoInstance != null && _boardInfoInstance.IsBoardOnlySupportMouse(boardNum))
                    {
                        if(!inputTypes.Contains(InputType.IT_MOUSE))
                            inputTypes.Add(InputType.IT_MOUSE);
                    }
                }
            }
            else
            {
                // A plain tool change ends the reward chain, so a following software change uses
                // the generic mapping.
                previousTool = null; //There is no reward. Reset the previous software/hardware used tool
                switch (tool.ToolType)
                {
                    case ToolType.ERASER:
                        //Map the eraser tool to the smartpen eraser only if device supports touch recognition
                        if (_boardInfoInstance.SupportsTouchRecognition(boardNum))
                        {
                            //Map board OT eraser to SMARTPen eraser. 
                            inputTypes.Add(InputType.IT_ERASER);

                            //Increase size of the OT eraser by 1 for boards with pen id and not board 2 and 4
                            if (_boardInfoInstance.SupportsPenId(boardNum) && (int)tool.EraserSize < 2)
                            {
                                tool.EraserSize += 1;
                            }
                        }
                            //Otherwise if the device does not support touch recognition, map the eraser to pen/finger
                        else if (_boardInfoInstance.SupportsTouchInput(boardNum))
                        {
                            //The object eraser is better than the pen eraser if it's available
                            inputTypes.Add(InputType.IT_PEN);
                            inputTypes.Add(InputType.IT_FINGER);
                        }
                        else
                            inputTypes.Add(InputType.IT_PEN);

                        if (_boardInfoInstance.SupportsOneTouchReward(boardNum))
                            sendSelectionToolReward = true; //XVT-36865--WUXGA-638518
                        break;

                    case ToolType.PENTOOL:
                        if (_boardInfoInstance.SupportsPenId(boardNum))
                        {
                            InputType t = GetPenIdInputTypeForPointerId(pointerId);
                            if (t == InputType.IT_NULL)
                                t = IdentifyNewPen(pointerId, tool.ToolType == ToolType.HIGHLIGHTER ? tool.HighLighterColor : tool.PenColor);

                            inputTypes.Add(t);
                        }
                        else
                            inputTypes.Add(InputType.IT_PEN);

                        //Otherwise there is no object eraser - addand touch input if available
                        if (!_boardInfoInstance.SupportsTouchRecognition(boardNum) && _boardInfoInstance.SupportsTouchInput(boardNum))
                        {
                            inputTypes.Add(InputType.IT_FINGER);
                            // Touch input now follows the pen tool directly, so any pending fake
                            // selection-tool change is dropped.
                            this.FakeToolChangeByTouchRecognition = false;
                        }
                        else if (_boardInfoInstance.SupportsOneTouchReward(boardNum))
                            sendSelectionToolReward = true; //XVT-36865--WUXGA-638518
                        break;

                    case ToolType.ANNOTATION:
                        if (_boardInfoInstance.SupportsPenId(boardNum))
                        {
                            InputType t = GetPenIdInputTypeForPointerId(pointerId);
                            if (t == InputType.IT_NULL)
                                t = InputType.IT_PEN;
                            inputTypes.Add(t);
                        }
                        else
                        {
                            inputTypes.Add(InputType.IT_PEN);
                        }

                        if (!_boardInfoInstance.SupportsTouchRecognition(boardNum))
                        {
                            if (_boardInfoInstance.SupportsTouchInput(boardNum))
                            {
                                inputTypes.Add(InputType.IT_FINGER);
                            }
                        }
                        break;
                }
            }

            // If the pen is still in the tray, ANNOTATION also claims the mouse input. The
            // exception is a change whose metadata source is "tool contact".
            if (tool.ToolType == ToolType.ANNOTATION)
            {
                //For board's where the pen's input type is not assigned to mouse,
                //make sure touches are handled based on pen tray state. E.g. XVT-32427
                if (!PenOutOfTray(boardNum) && !inputTypes.Contains(InputType.IT_MOUSE))
                {
                    if (metaSource2 == null || metaSource2 != "tool contact")
                    {
                        inputTypes.Add(InputType.IT_MOUSE);
                    }
                }
            }

            // Per-board state is created lazily on the first tool change for that board.
            BoardToolState boardState;
            if (!m_boardState.TryGetValue(boardNum, out boardState))
            {
                boardState = new BoardToolState();
                m_boardState[boardNum] = boardState;
            }

            InputType[] inputTypesArray = inputTypes.ToArray();
            boardState.ProcessToolChange(boardNum, pointerId, tool, inputTypesArray);

            //When the pen tray gets touched, state gets changed based on PENUP event.
            //Mode entries should not affect the pen, (XVT-6203) and (XVT-7345)
            if ((String.IsNullOrEmpty(metaSource)  && (toolType != ToolType.ERASER) || 
                (toolType == ToolType.PENTOOL || (toolType == ToolType.ANNOTATION && xmlTool.StartsWith("<no_tool")))))
            {
                // This runs before SendToolChange, so the pen-up callbacks are queued before
                // listeners see the new tool.
                UpdatePenState(boardNum, pointerId, toolType, xmlTool, inputTypesArray);
            }
            SendToolChange(boardNum, pointerId, tool, inputTypesArray);          
                       
            if (sendSelectionToolReward||FakeToolChangeByTouchRecognition)
            {
                // The selection tool is sent after the real tool. Finger and mouse therefore end
                // on selection, while pen assignments from the first send stay in place.
                InputType[] inputTypeSelectionTool = new InputType[] 
                { 
                    //Send a touch input type  
                    InputType.IT_FINGER,
                    InputType.IT_MOUSE   //Added so that refills are not affected by Touch Recognition
                };
                InkTool selectionTool = new InkTool();
                //Fire the selection tool before 10 mins to guarantee nothing happens, if designer's pen up event happens.
                selectionTool.CreationTimestamp = selectionTool.CreationTimestamp.AddMinutes(-10);
                selectionTool.SetSelectionTool();
                // This is only sent to listeners. BoardToolState is not updated with the selection
                // tool.
                SendToolChange(boardNum, pointerId, selectionTool, inputTypeSelectionTool);
                // The flag is consumed once. It stays set only until the next tool change that
                // reaches this point.
                this.FakeToolChangeByTouchRecognition = false;//reset
            }

        }

        //telling the rest of the app that the tool has changed
        internal void SendToolChange(int boardNum, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            // The field is read without a local copy. A concurrent unsubscribe between the null
            // check and the call can leave it null.
            if (toolManagerToolChangeCB != null)
            {
                //Invoke the delegate bound in SBSDKConnectorv4
                toolManagerToolChangeCB(boardNum, pointerId, tool, inputTypes);

            }
        }

        internal void SendPenUpStateChange(int boardNum, bool bPenUp)
        {
            try
            {
                //Invoke the delegate in SBSDKConnectorv4, which in turn invokes
                //all delegates attached in ToolAreaController
                if (penupStateChangeCB != null)
                {
                    // This runs on the main thread through MainThreadInvoker.BeginInvoke from
                    // UpdatePenState. Exceptions are logged and rethrown there.
                    penupStateChangeCB(boardNum, bPenUp);
                }
            }
            catch (Exception e)
            {
                Logger.LogException("ToolManager:SendPenUpStateChange", e);
                throw e;
            }
        }

        internal void SendPen2UpStateChange(int boardNum, bool bPenUp)
        {
            try
            {
                //Invoke the delegate in SBSDKConnectorv4, which in turn invokes
                //all delegates attached in ToolAreaController
                if (pen2upStateChangeCB != null)
                {
                    // Second-pen counterpart of SendPenUpStateChange, also dispatched through
                    // MainThreadInvoker.
                    pen2upStateChangeCB(boardNum, bPenUp);
                }
            }
            catch (Exception e)
            {
                Logger.LogException("ToolManager:SendPen2UpStateChange", e);
                throw e;
            }
        }

        internal void ResetFingersToSelection()
        {
            InputType[] selectionInputType = new InputType[] { InputType.IT_FINGER };
            // Board id doubles as pointer id here, as in the re-dispatch for boardNum 0. Only the
            // finger slot is switched to selection.
            foreach (KeyValuePair<int, BoardToolState> kv in m_boardState)
            {
                //For each board, with the selection tool,  set the tool for the finger input type.
                kv.Value.ProcessToolChange(kv.Key, kv.Key, InkTool.SelectionTool, selectionInputType);
                SendToolChange(kv.Key, kv.Key, InkTool.SelectionTool, selectionInputType);
            }
        }


        #region Public API

        private void UpdatePenState(int boardId, int pointerId, ToolType toolType, string xmlTool, params InputType[] inputTypes)
        {
            // A positive pointer id is resolved to its board, so the tray state and HasPenUp land
            // on the board that owns the pointer.
            int localBoardId = boardId;
            if (pointerId > 0)
                localBoardId = GetBoardIdFromPointerId(pointerId);


            string metaSource = ToolManagerHelper.GetMetaSource(xmlTool);
            string metaSource2 = ToolManagerHelper.GetToolMetaDataSource(xmlTool);

            // No source metadata means a pen-tray event. With source metadata, the stored HasPenUp
            // is only consulted, never changed.
            if (String.IsNullOrEmpty(metaSource))
            {
                BoardToolState boardState = null;
                if (!m_boardState.TryGetValue(localBoardId, out boardState))
                {
                    boardState = new BoardToolState();
                    m_boardState[localBoardId] = boardState;
                }

                bool isPenUp = false;
                bool isPen2Up = false;
                uint pentray_state = 0;

                // The tray state is queried by pointer id when one exists, and by board id
                // otherwise.
                if (pointerId > 0)
                    pentray_state = GetPenTrayState(pointerId);
                else
                    pentray_state = GetPenTrayState(localBoardId);

                if (pentray_state > 0)
                {
                    // Bit 0x08 of the tray state is read as the second pen being out of the tray.
                    // IdentifyNewPen uses the same bit.
                    if ((pentray_state & 0x08) == 0x08)
                    {
                        isPen2Up = true;
                    }
                    // Masking with ...F7 clears bit 0x08, the bit already read as pen 2. Any
                    // remaining bit counts as pen 1 up. For example, 0x09 sets both flags, 0x08
                    // sets only isPen2Up, and 0x01 sets only isPenUp.
                    if (((ulong)pentray_state & 0xFFFFFFFFFFFFFFF7) > 0)
                    {
                        isPenUp = true;
                    }
                }

                //When any of the trays are up, HasPenUp flag is set to true.
                boardState.HasPenUp = (isPenUp) ? true : isPen2Up;

                // Only IT_PEN and IT_PEN2 entries trigger callbacks. A null array falls back to a
                // single pen-1 notification.
                if (inputTypes != null)
                {
                    for (int i = 0; i < inputTypes.Length; i++)
                    {
                        InputType tmpInputType = inputTypes[i];
                        if (tmpInputType == InputType.IT_PEN)
                        {
                            // Callbacks are queued to the main thread, not invoked inline, so
                            // listeners run after this method returns.
                            MainThreadInvoker.BeginInvoke(new PenUpStateChangedForBoard(SendPenUpStateChange), localBoardId, isPenUp);

                        }
                        else if (tmpInputType == InputType.IT_PEN2)
                        {
                            MainThreadInvoker.BeginInvoke(new Pen2UpStateChangedForBoard(SendPen2UpStateChange), localBoardId, isPen2Up);

                        }
                    }
                }
                else
                {
                    MainThreadInvoker.BeginInvoke(new PenUpStateChangedForBoard(SendPenUpStateChange), localBoardId, isPenUp);
                }
            }

            else
            {
                BoardToolState boardState = null;
                if (!m_boardState.TryGetValue(localBoardId, out boardState))
                {
                    boardState = new BoardToolState();
                    m_boardState[localBoardId] = boardState;
                }
                bool hasPenUp = boardState.HasPenUp;
                // If no tray reported a pen up but the pen holds a non-annotation tool, listeners
                // are told pen 1 is up. Corporate installs skip this.
                if (!hasPenUp && boardState.PenTool != null && boardState.PenTool.ToolType != ToolType.ANNOTATION && !SettingsHelper.IsCorporateInstall())
                {
                    MainThreadInvoker.BeginInvoke(new PenUpStateChangedForBoard(SendPenUpStateChange), localBoardId, true);
                }
            }
        }

        public bool PenOutOfTray(int boardNum)
        {
            return _sbsdkInstance.IsPenUp(boardNum);
        }

        public uint GetPenTrayState(int pointerID)
        {
            return _sbsdkInstance.GetPenTrayState(pointerID);
        }

        public InkTool GetTool(int pointerId)
        {
            InkTool ret = null;

            int boardId = GetBoardIdFromPointerId(pointerId);
            // A board id of 0 means the pointer is unknown or negative, so the pointer id itself
            // is tried as the board key. This matches the board-id-as-pointer-id calls elsewhere.
            if (boardId == 0)
                boardId = pointerId;

            BoardToolState boardState = null;
            if (m_boardState.TryGetValue(boardId, out boardState))
            {
                return boardState.GetToolForPointerId(pointerId);
            }

            return ret;
        }

        public InkTool GetToolForBoard(int boardId, InputType type)
        {
            InkTool ret = null;

            BoardToolState boardState = null;
            if (m_boardState.TryGetValue(boardId, out boardState))
            {
                switch (type)
                {
                    case InputType.IT_FINGER:
                        return boardState.FingerTool;
                    case InputType.IT_MOUSE:
                        return boardState.MouseTool;
                    case InputType.IT_PEN:
                        return boardState.PenTool;
                    case InputType.IT_ERASER:
                        return boardState.EraserTool;
                    case InputType.IT_PEN2:
                        return boardState.PenTool2;
                    default:
                        // Any other input type returns the tool last set with pointer id -1, which
                        // may be null.
                        return boardState.LastTool;
                }
            }
            return ret;
        }

        public bool HasNonCursorToolUp(int boardId)
        {
            BoardToolState boardState = null;
            bool ret = false;
            if (m_boardState.TryGetValue(boardId, out boardState))
            {
                if (boardState.FingerTool != null)
                    ret |= boardState.FingerTool.ToolType < ToolType.ANNOTATION && !(boardState.FingerTool.ToolType == ToolType.HIGHLIGHTER);

                if (boardState.PenTool != null)
                    ret |= boardState.PenTool.ToolType < ToolType.ANNOTATION && !(boardState.PenTool.ToolType == ToolType.HIGHLIGHTER);

                if (boardState.PenTool2 != null)
                    ret |= boardState.PenTool2.ToolType < ToolType.ANNOTATION && !(boardState.PenTool2.ToolType == ToolType.HIGHLIGHTER);

                if (boardState.MouseTool != null)
                    ret |= boardState.MouseTool.ToolType < ToolType.ANNOTATION && !(boardState.MouseTool.ToolType == ToolType.HIGHLIGHTER);
            }
            return ret;
        }

        /// <summary>
        /// Gets the tools that are actively tracked to be assigned as the
        /// pen and finger tool.
        /// </summary>
        /// <returns></returns>
        public bool GetAssignedToolsForBoard(int boardId,
            out InkTool penTool, out InkTool fingerTool, out InkTool mouseTool, out InkTool eraserTool)
        {
            BoardToolState boardState = null;
            penTool = null;
            InkTool mouseOrFinger = null;
            eraserTool = null;
            // Every out value starts as null, so the callers get nulls when the board has no state
            // yet.
            penTool = fingerTool = mouseTool = mouseOrFinger;

            if (m_boardState.TryGetValue(boardId, out boardState))
            {
                penTool = boardState.PenTool;
                mouseTool = boardState.MouseTool;
                fingerTool = boardState.FingerTool;
                eraserTool = boardState.EraserTool;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the second pen of the board
        /// </summary>
        /// <param name="penTool2"></param>
        /// <returns></returns>
        public bool GetSecondPenTool(int boardId, out InkTool penTool2)
        {
            penTool2 = null;
            // Without pen-id support the second pen is always reported as absent, even if state
            // holds one.
            if (_boardInfoInstance == null || _boardInfoInstance.SupportsPenId(boardId) == false)
                return false;

            BoardToolState boardState = null;
            if (m_boardState.TryGetValue(boardId, out boardState))
            {
                penTool2 = boardState.PenTool2;
                return true;
            }
            return false;
        }

        public int GetBoardIdFromPointerId(int pointerId)
        {
            // Negative pointer ids, such as -1 for board-level changes, map to board 0 without
            // querying the SDK.
            if (pointerId < 0)
                return 0;
            return _sbsdkInstance.GetBoardIdFromPointerId(pointerId);
        }

        public InputType GetInputTypeForPointerId(int pointerId)
        {
            int boardId = GetBoardIdFromPointerId(pointerId);
            var currentTool = GetTool(pointerId);
            
            InkTool penTool, fingerTool, mouseTool, eraserTool;
            GetAssignedToolsForBoard(boardId, out penTool, out fingerTool, out mouseTool, out eraserTool);
            InkTool penTool2;
            if (_boardInfoInstance != null && _boardInfoInstance.SupportsPenId(boardId))
                GetSecondPenTool(boardId, out penTool2);
            else
                penTool2 = null;

            // These are reference comparisons. One tool object can be assigned to several input
            // types at once, so the order of the checks decides the result.
            if (currentTool == penTool)
            {
                return InputType.IT_PEN;
            }
            if (currentTool == fingerTool)
            {
                return InputType.IT_FINGER;
            }
            if (currentTool == eraserTool)
            {
                return InputType.IT_ERASER;
            }
            // The non-null guard keeps a null current tool from matching an unset second pen.
            if (currentTool == penTool2 && penTool2 != null)
            {
                return InputType.IT_PEN2;
            }

            if (_boardInfoInstance != null && _boardInfoInstance.SupportsPenId(boardId))
            {
                //If the assigned pen tools are null, then we have a plain tool
                //with pen input type not seen yet. Return pen
                if (penTool == null && penTool2 == null && fingerTool == null)
                {
                    return InputType.IT_PEN;
                }

                //The creation time stamps on tools determines which tool
                //the pointer ID should be associated with
                DateTime penTime = penTool != null ? penTool.CreationTimestamp : DateTime.MinValue;
                DateTime pen2Time = penTool2 != null ? penTool2.CreationTimestamp : DateTime.MinValue;
                DateTime fingerTime = fingerTool != null ? fingerTool.CreationTimestamp : DateTime.MinValue;

                // Unset tools use DateTime.MinValue, so ">=" lets a set tool win over unset ones.
                // A tie between two unset tools favours pen 1, then pen 2, over finger.
                if (penTime >= pen2Time) // ">=" because min time is first time called
                {
                    if (penTime >= fingerTime) // ">=" because min time is first time called
                    {
                        return InputType.IT_PEN;
                    }
                    else
                    {
                        return InputType.IT_FINGER;
                    }
                }
                else
                {
                    if (pen2Time >= fingerTime) // ">=" because min time is first time called
                    {
                        return InputType.IT_PEN2;
                    }
                    else
                    {
                        return InputType.IT_FINGER;
                    }
                }
            }

            if (penTool != null && fingerTool != null)
            {
                // A strict ">" means equal timestamps resolve to the finger.
                if (penTool.CreationTimestamp > fingerTool.CreationTimestamp)
                {
                    return InputType.IT_PEN;
                }
                else
                {
                    return InputType.IT_FINGER;
                }
            }

            // This is the fallback when neither rule above decides, including when nothing is
            // assigned for the board.
            return InputType.IT_PEN;
        }

        public void SetSBSDKTool(InputType inputType, ToolType tool, int width, PenColor color, bool isHighlighter)
        {
            _sbsdkInstance.SetSBSDKTool(inputType, tool, width, color, isHighlighter);
        }

        #endregion
    }//ToolManager class


    /// <summary>
    /// Holds, for one board, the tool assigned to each input-type slot and to each pointer id. It
    /// also holds the last pen-tray result.
    /// </summary>
    public class BoardToolState
    {
        private readonly Dictionary<int, InkTool> m_toolMap = new Dictionary<int, InkTool>();
        private InkTool _penTool;
        private InkTool _fingerTool;
        private InkTool _mouseTool;
        private InkTool _eraserTool;
        private InkTool _penTool2;
        private InkTool _lastTool;

        //This member is checked to identify whether pen tray event has to be fired or not.
        public bool HasPenUp { get; set; }

        #region Getter for board tools

        public InkTool PenTool { get { return _penTool; } }
        public InkTool FingerTool { get { return _fingerTool; } }
        public InkTool MouseTool { get { return _mouseTool; } }
        public InkTool EraserTool { get { return _eraserTool; } }
        public InkTool PenTool2 { get { return _penTool2; } }
        public InkTool LastTool { get { return _lastTool; } }
        #endregion

        public Dictionary<int, InkTool> ToolMap { get { return m_toolMap; } }

        public InkTool GetToolForPointerId(int pointerId)
        {
            InkTool retval = null;

            // On a miss by pointer id, the lookup falls back to the entry stored under the
            // pointer's board id.
            if (!m_toolMap.TryGetValue(pointerId, out retval))
                m_toolMap.TryGetValue(ToolManager.GetInstance().GetBoardIdFromPointerId(pointerId), out retval);

            return retval;
        }

        public void ProcessToolChange(int boardId, int pointerId, InkTool tool, InputType[] inputTypes)
        {
            // A pointer id of -1 marks a board-level change. It is stored under the board id and
            // also becomes LastTool.
            if (pointerId != -1)
                m_toolMap[pointerId] = tool;
            else
            {
                m_toolMap[boardId] = tool;
                _lastTool = tool;
            }
            // A tool can fill several slots at once. Slots not listed keep their previous tool.
            foreach (InputType input_type in inputTypes)
            {
                if (input_type == InputType.IT_PEN)
                    _penTool = tool;
                else if (input_type == InputType.IT_FINGER)
                    _fingerTool = tool;
                else if (input_type == InputType.IT_MOUSE)
                    _mouseTool = tool;
                else if (input_type == InputType.IT_ERASER)
                    _eraserTool = tool;
                else if (input_type == InputType.IT_PEN2)
                    _penTool2 = tool;
            }
        }
    }
}
