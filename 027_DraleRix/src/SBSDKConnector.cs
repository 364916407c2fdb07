using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using DraveZo;
using DraveZo.SBSDK;
using SBSDKComWrapperLib;
using System.Collections.Concurrent;

namespace DraleRix
{
    public class SBSDKConnector
    {
        private ToolChangeHandler _toolChanged;
        private ToolChangeEventHandler _onToolChange;
        private PenUpStateChangedForBoard _penUpStateChange;
        private Pen2UpStateChangedForBoard _pen2UpStateChange;
        private BoardNumberChangeHandler _boardNumberChanged;
        private WindowUnregisteredHandler _windowUnregistered;
        private CalligraphicInkChangeHandler _calligraphicInkChanged;

        /// <summary>
        /// Used to access a singleton instance of <see cref="SBSDKInstance"/>
        /// </summary>
        private SBSDKInstance _instance;
        /// <summary>
        /// Used to access a singleton instance of <see cref="ToolManager"/>
        /// </summary>
        private ToolManager _toolManagerInstance;
        /// <summary>
        /// Used to access a singleton instance of <see cref="BoardInfo"/>
        /// </summary>
        private BoardInfo _boardInfoInstance; 
        
        /// <summary>
        /// Uniquely identifies this instance of SBSDK.
        /// Since we support multiple SBSDK instances, we need to associate contacts, etc. with
        /// their proper instance so that they can be routed to the proper windows, etc.
        /// </summary>
        static long _nextInstanceId;


        /// <summary>
        /// This is a dictionary of all consumers, and the window that they are consuming from
        /// </summary>
        private Dictionary<SBSDKConsumer, List<int>> _registeredConsumers = new Dictionary<SBSDKConsumer, List<int>>();

        /// <summary>
        /// This is a dictionary of all windows and the consumer they belong to.  
        /// </summary>
        private Dictionary<int, SBSDKConsumer> _registeredWindows = new Dictionary<int, SBSDKConsumer>();

        /// <summary>
        /// Lock-free add: combine with the current delegate and publish with CompareExchange,
        /// retrying if another thread swapped the field in between, so concurrent subscribers are
        /// never lost.
        /// </summary>
        internal event ToolChangeHandler ToolChanged
        {
            add
            {
                ToolChangeHandler oldHandler, currentHandler = _toolChanged;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (ToolChangeHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _toolChanged, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // present leaves the field unchanged.
            remove
            {
                ToolChangeHandler oldHandler, currentHandler = _toolChanged;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (ToolChangeHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _toolChanged, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }
        /// <summary>
        /// Subscription uses the same compare-and-swap retry loop as ToolChanged.
        /// </summary>
        public event ToolChangeEventHandler OnToolChange
        {
            add
            {
                ToolChangeEventHandler oldHandler, currentHandler = _onToolChange;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (ToolChangeEventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _onToolChange, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            remove
            {
                ToolChangeEventHandler oldHandler, currentHandler = _onToolChange;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (ToolChangeEventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _onToolChange, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }
        
        /// <summary>
        /// Subscription uses the same compare-and-swap retry loop as ToolChanged.
        /// </summary>
        public event PenUpStateChangedForBoard PenUpStateChange {
            add
            {
                PenUpStateChangedForBoard oldHandler, currentHandler = _penUpStateChange;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (PenUpStateChangedForBoard)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _penUpStateChange, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            remove
            {
                PenUpStateChangedForBoard oldHandler, currentHandler = _penUpStateChange;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (PenUpStateChangedForBoard)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _penUpStateChange, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }
        
        /// <summary>
        /// Subscription uses the same compare-and-swap retry loop as ToolChanged.
        /// </summary>
        public event Pen2UpStateChangedForBoard Pen2UpStateChange {
            add
            {
                Pen2UpStateChangedForBoard oldHandler, currentHandler = _pen2UpStateChange;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (Pen2UpStateChangedForBoard)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _pen2UpStateChange, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            remove
            {
                Pen2UpStateChangedForBoard oldHandler, currentHandler = _pen2UpStateChange;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (Pen2UpStateChangedForBoard)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _pen2UpStateChange, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }
        
        /// <summary>
        /// Event that allows monitoring the number of boards attached to the system.
        /// </summary>
        public event BoardNumberChangeHandler BoardNumberChanged
        {
            add
            {
                BoardNumberChangeHandler oldHandler, currentHandler = _boardNumberChanged;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (BoardNumberChangeHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _boardNumberChanged, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            remove
            {
                BoardNumberChangeHandler oldHandler, currentHandler = _boardNumberChanged;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (BoardNumberChangeHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _boardNumberChanged, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }


        /// <summary>
        /// Subscription uses the same compare-and-swap retry loop as ToolChanged.
        /// </summary>
        public event WindowUnregisteredHandler WindowUnregistered {
            add
            {
                WindowUnregisteredHandler oldHandler, currentHandler = _windowUnregistered;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (WindowUnregisteredHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _windowUnregistered, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            remove
            {
                WindowUnregisteredHandler oldHandler, currentHandler = _windowUnregistered;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (WindowUnregisteredHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _windowUnregistered, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }

        /// <summary>
        /// Event to notify clients of changes to remote <see cref="InkAttribute.CalligraphicInk"/> attribute.
        /// Nota that only the SMART Board SDK communicates status change for <see cref="InkAttribute.CalligraphicInk"/>.
        /// Revision::status change takes care of the VelleVio side. 
        /// </summary>
        public event CalligraphicInkChangeHandler CalligraphicInkChanged
        {
            add
            {
                CalligraphicInkChangeHandler oldHandler, currentHandler = _calligraphicInkChanged;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (CalligraphicInkChangeHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _calligraphicInkChanged, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            remove
            {
                CalligraphicInkChangeHandler oldHandler, currentHandler = _calligraphicInkChanged;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (CalligraphicInkChangeHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _calligraphicInkChanged, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }

        /// <summary>
        /// Attaches to the SDK instance's events, then brings up the BoardInfo and ToolManager
        /// singletons in that order, because ToolManager.Init takes the BoardInfo instance. Returns
        /// false only when no instance is bound and none is given.
        /// </summary>
        private bool Init(SBSDKInstance sbsdkInstance)
        {
            if (_instance == null)
            {
                if (sbsdkInstance != null)
                {
                    _instance = sbsdkInstance;
                    _instance.Contact += SBSDKContact;
                    _instance.ToolChange += _instance_ToolChange;
                    _instance.XMLAnnot += _instance_XMLAnnot;
                    _instance.BoardStatusChange += _instance_BoardStatusChange;
                    _instance.WindowRegistrationUpdated += _instance_WindowRegistrationUpdated;

                    // BoardInfo must be initialized before ToolManager.Init, which receives
                    // BoardInfo.GetInstance() and would otherwise get whatever that returns before
                    // initialization.
                    BoardInfo.Initialize(_instance);
                    _boardInfoInstance = BoardInfo.GetInstance();
                    ToolManager.Init(_instance, BoardInfo.GetInstance());
                    // ToolManager.GetInstance() may still be null after Init; then
                    // _toolManagerInstance stays null and the tool queries return their defaults.
                    if (ToolManager.GetInstance() != null)
                    {
                        _toolManagerInstance = ToolManager.GetInstance();
                        _toolManagerInstance.OnToolChange += SBSDKConnector_OnToolChange;
                        _toolManagerInstance.PenUpStateChange += SBSDKConnector_PenUpStateChange;
                        _toolManagerInstance.Pen2UpStateChange += SBSDKConnector_Pen2UpStateChange;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            
            // Already initialized
            return true;
        }

        public const int RemoteBridgitPointID = -2;
        /// <summary>
        /// This method will initialize the SBSDK an Ink. Must be called before anything else.
        /// Must be only called once.
        /// </summary>
        /// <param name="hWndEvents"></param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool Init(IntPtr hWndEvents, bool bUseInkSettings = true)
        {
            Logger.Log(LogLevel.INFO, "SBSDKConnector:Init", "Initializing from HWND");
            // Initialize VelleVioSBSDKWrapper regardless.  We may need the events later.
            if (_instance == null)
            {
                // A zero handle is rejected before any SBSDKInstance is created. The handle is
                // narrowed with ToInt32, which throws OverflowException on a 64-bit process if the
                // handle does not fit in 32 bits.
                if (hWndEvents.ToInt32() == 0 || !Init(new SBSDKInstance(hWndEvents.ToInt32(), bUseInkSettings)))
                {
                    Logger.Log(LogLevel.ERROR, "SBSDKConnector:Init", "Unable to create an SBSDKInstance for window {0}", hWndEvents.ToInt32());
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Drops the references and resets the shared singletons, but leaves this connector's
        /// handlers attached to the old instance and ToolManager; registered window maps are not
        /// cleared either.
        /// </summary>
        public void Reset()
        {
            _instance = null;           // instance of SBSDKInstance
            _boardInfoInstance = null;  // Instance of BoardInfo
            _toolManagerInstance = null;// Instance of ToolManager
            ToolManager.Reset();
            BoardInfo.Reset();
        }

        // -> Return if board touch recognition setting is on. SBSDK in the loop to support 2.0 backward compatibility
        internal bool IsTouchRecognitionEnabled(int boardNum)
        {
            if (_instance == null)
            {
                return false;           // SBSDK is an optional feature.
            }
            return _instance.IsTouchRecognitionEnabled(boardNum);
        }

        // -> Get the board model number.
        internal byte GetModelNumber(int boardNum)
        {
            if (_instance == null)
            {
                return 0;               // SBSDK is an optional feature.
            }
            return _instance.GetModelNumber(boardNum);
        }

        public int GetBoardIdFromPointerId(int pointerId)
        {
            if (_instance == null)
            {// SBSDK is an optional feature.
                return -1;
            }

            return _instance.GetBoardIdFromPointerId(pointerId);
        }

        public Rect GetBoardRectFromPointerId(int pointerId)
        {
            int boardId = GetBoardIdFromPointerId(pointerId);
            BoardInfo boardInfo = BoardInfo.GetInstance();
            // -1 is the "no SBSDK" result of GetBoardIdFromPointerId, so it skips the board
            // lookup.
            if (boardId != -1 && boardInfo != null && boardInfo.IsBoardAttached(boardId))
            {
                var boardRect = boardInfo.GetBoardRect(boardId);
                // A zero-width or zero-height board rectangle is treated as unknown and falls
                // through to the primary screen size.
                if (boardRect.Left != boardRect.Right && boardRect.Top != boardRect.Bottom)
                {
                    return new Rect(boardRect.Left, boardRect.Top, boardRect.Width, boardRect.Height);
                }
            }

            // Fallback in WPF device-independent units, e.g. 1920 x 1080 on a primary screen at 96
            // DPI.
            return new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
        }

        /// <summary>
        /// Setup the SBSDK tool for use
        /// </summary>
        /// <param name="inputType">Input Type (Pen/Touch)</param>
        /// <param name="tool">The ToolType to set</param>
        /// <param name="width">The width of the ink</param>
        /// <param name="color">The color of the ink</param>
        public void SetSBSDKTool(InputType inputType, ToolType tool, int width, PenColor color, bool isHighlighter)
        {
            if (_instance != null)
            {
                _instance.SetSBSDKTool(inputType, tool, width, color, isHighlighter);	// SBSDK is an optional feature.
            }
        }

        /// <summary>
        /// Setup the SBSDK tool for use
        /// </summary>
        /// <param name="inputType">Input Type (Pen/Touch)</param>
        /// <param name="tool">The ToolType to set</param>
        /// <param name="pointerID">The id of the finger</param>
        /// <param name="width">The width of the ink</param>
        /// <param name="color">The color of the ink</param>
        public void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int pointerID, int width, PenColor color, bool isHighlighter)
        {
            if (_instance != null)
                _instance.SetSBSDKToolEx(boardNum, inputType, tool, pointerID, width, color, isHighlighter);	// SBSDK is an optional feature.
        }

        /// <summary>
        /// Relays ToolManager tool changes to this connector's OnToolChange subscribers.
        /// </summary>
        void SBSDKConnector_OnToolChange(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            // Reads the field twice; a concurrent unsubscribe between the check and the call could
            // leave it null.
            if (_onToolChange != null)
            {
                _onToolChange(boardId, pointerId, tool, inputTypes);
            }
        }

        void SBSDKConnector_PenUpStateChange(int boardId, bool bPenUp)
        {
            if (_penUpStateChange != null)
            {
                _penUpStateChange(boardId, bPenUp);
            }
        }
        void SBSDKConnector_Pen2UpStateChange(int boardId, bool bPenUp)
        {
            if (_pen2UpStateChange != null)
            {
                _pen2UpStateChange(boardId, bPenUp);
            }
        }

        /// <summary>
        /// The owning consumer is told first; WindowUnregistered is raised only on unregistration
        /// and fires even for windows no consumer owns.
        /// </summary>
        private void _instance_WindowRegistrationUpdated(int hWnd, bool bWasRegistered)
        {
            SBSDKConsumer consumer = null;
            // Read under the lock that registration uses.
            if (TryGetRegisteredConsumer(hWnd, out consumer))
            {
                if (consumer != null)
                {
                    consumer.WindowRegistrationUpdated(hWnd, bWasRegistered);
                }
            }

            if (!bWasRegistered)
            {
                if (_windowUnregistered != null)
                {
                    _windowUnregistered(hWnd);
                }
            }
        }

        /// <summary>
        /// Only marshals the work; handleBoardStatusChange runs later on the main thread, so board
        /// state may have changed again by then.
        /// </summary>
        private void _instance_BoardStatusChange()
        {
            // Revision boards may call this notification back from another thread other than the SBSDK main UI thread.
            MainThreadInvoker.BeginInvoke(new Action(handleBoardStatusChange));
        }

        private void handleBoardStatusChange()
        {
            try
            {
                if (BoardInfo.GetInstance() != null)
                {
                    int boardId = 0;
                    // CheckBoardChangedStatus reports one kind of change per call, with the
                    // affected board in boardId.
                    BoardChangedStatus boardStatus = BoardInfo.GetInstance().CheckBoardChangedStatus(out boardId);
                    switch (boardStatus)
                    {
                        case BoardChangedStatus.BoardCountChanged:
                        // Count and orientation changes both raise BoardNumberChanged.
                        case BoardChangedStatus.BoardOrientChanged:
                            {
                                if (!BoardInfo.GetInstance().HasAttachedBoard() && _toolManagerInstance != null)
                                {// Reset all fingers to selection when no board is attached.
                                    // Skipped when the tool manager is unavailable, as in the
                                    // touch-recognition branch.
                                    _toolManagerInstance.ResetFingersToSelection();
                                }
                                if (_boardNumberChanged != null)
                                {
                                    _boardNumberChanged();
                                }
                            }
                            break;
                        
                        case BoardChangedStatus.TouchRecognitionChanged:
                            {
                                if (_instance != null)
                                {
                                    if (_toolManagerInstance != null)
                                    {
                                        // Marks the resent tool change as generated by a
                                        // touch-recognition change rather than a real tool
                                        // pick-up.
                                        _toolManagerInstance.FakeToolChangeByTouchRecognition = true;
                                    }
                                    _instance.ResendLastToolChange(boardId);
                                }
                            }
                            break;
                        
                        case BoardChangedStatus.CalligraphicInkChanged:
                            {
                                if (_calligraphicInkChanged != null)
                                {
                                    _calligraphicInkChanged(BoardInfo.GetInstance().CalligraphicInk);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the exception still propagates out of the dispatched
                // call on the main thread.
                Logger.LogException("SBSDKConnector:handleBoardStatusChange", ex);
                throw;
            }
        }

        private void _instance_XMLAnnot(string xmlAnnotation, INativeInterop interop = null)
        {
            // Non-tool XML, such as a reward message, parses to ToolType.UNKNOWN and is ignored.
            var tool = InkTool.FromXML(xmlAnnotation);

            // received a different type of XML message (such as reward).
            if (tool.ToolType == ToolType.UNKNOWN)
            {
                return;
            }

            // -8 is passed for both board and pointer to mark the change as coming from a remote
            // annotation.
            _instance.RaiseToolChange(-8, -8, tool.ToolType, xmlAnnotation);
            var points = XmlAnnotHelper.GetPointsFromXMLAnnotation(xmlAnnotation, tool.ToolType);
            if (points.Count > 0)
            {
                // The first annotation point picks the target window; its coordinates are
                // truncated to integers for WindowFromPoint.
                var hwnd = NativeInterop.GetInstance(interop).WindowFromPoint(new System.Drawing.Point((int)points[0].X, (int)points[0].Y));
                SBSDKConsumer consumer = null;
                if (TryGetRegisteredConsumer(hwnd.ToInt32(), out consumer))
                {
                    if (consumer != null)
                    {
                        consumer.OnXMLAnnotation(hwnd.ToInt32(), points);
                    }
                }
            }
        }

        /// <summary>
        /// Handle a tool change event.
        /// </summary>
        /// <param name="boardNum"></param>
        /// <param name="pointerId"></param>
        /// <param name="tool"></param>
        /// <param name="xmlTool"></param>
        private void _instance_ToolChange(int boardNum, int pointerId, ToolType tool, string xmlTool)
        {
            if (_toolChanged != null)
            {
                // If we don't know the board number (which can happen if the change
                // was broadcast), we should get the number from the window.
                if (boardNum == 0 && _boardInfoInstance != null)
                {
                    var location = NativeInteropHelpers.GetMouseLocationEx();
                    var boards = _boardInfoInstance.WindowLocation(location);
                    if (boards != null)
                    {
                        foreach (int board in boards)
                        {
                            // The board number is passed as the pointer id too, since no real
                            // pointer is known for a broadcast change.
                            this._toolChanged(board, board, tool, xmlTool);
                        }
                    }
                }
                else
                {
                    _toolChanged(boardNum, pointerId, tool, xmlTool);
                }
            }
        }

        /// <summary>
        /// Handle SBSDK Contact events passed from the SBSDK layer.
        /// Dispatch them to the proper window.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="contactId"></param>
        /// <param name="state"></param>
        /// <param name="p"></param>
        private void SBSDKContact(int hWnd, int contactId, _SBCSDK_CONTACT_STATE state, System.Windows.Point p)
        {
            SBSDKConsumer consumer = null;
            if (TryGetRegisteredConsumer(hWnd, out consumer))
            {
                if (consumer != null)
                {
                    // Contact states other than down, updated and up are dropped.
                    if (state == _SBCSDK_CONTACT_STATE.CONTACT_STATE_DOWN)
                    {
                        consumer.OnContactDown(hWnd, contactId, p);
                    }
                    else if (state == _SBCSDK_CONTACT_STATE.CONTACT_STATE_UPDATED)
                    {
                        consumer.OnContactMove(hWnd, contactId, p);
                    }
                    else if (state == _SBCSDK_CONTACT_STATE.CONTACT_STATE_UP)
                    {
                        consumer.OnContactUp(hWnd, contactId, p);
                    }
                }
            }
        }

        /// <summary>
        /// Register a consumer and window for SBSDK events.
        /// </summary>
        /// <param name="consumer"></param>
        /// <param name="hWnd"></param>
        /// <param name="bAcceptsXMLAnnot"></param>
        /// <param name="contactProperties"></param>
        /// <param name="gestureProperties"></param>
        /// <returns></returns>
        public bool RegisterWindow(SBSDKConsumer consumer, int hWnd, bool bAcceptsXMLAnnot = true ,SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            // Check to see if the consumer was already registered with 
            if (RegisterConsumer(consumer))
            {
                RegisterSingleWindow(consumer, hWnd, bAcceptsXMLAnnot, contactProperties, gestureProperties);
                return true;
            }

            return false;
        }

        public bool RegisterWindows(SBSDKConsumer consumer, IEnumerable<int> windows, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            // Check to see if the consumer was already registered with 
            if (RegisterConsumer(consumer))
            {
                // All windows share the same XML and contact settings. A failed registration of
                // one window is silently skipped.
                foreach (var window in windows)
                {
                    RegisterSingleWindow(consumer, window, bAcceptsXMLAnnot, contactProperties, gestureProperties);
                }
                return true;
            }

            return false;
        }

        private void RegisterSingleWindow(SBSDKConsumer consumer, int hWnd, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            // Ensure that the window is unregistered from another consumer.
            UnregisterWindow(consumer, hWnd);

            if(RegisterWindowInternal(hWnd, bAcceptsXMLAnnot, contactProperties, gestureProperties))
            {
                lock (_registeredConsumers)
                {
                    // Both maps are updated under the _registeredConsumers lock, which
                    // UnregisterWindow also uses for _registeredWindows.
                    if (!_registeredConsumers.ContainsKey(consumer))
                    {
                        _registeredConsumers[consumer] = new List<int>();
                    }

                    _registeredConsumers[consumer].Add(hWnd);
                    _registeredWindows[hWnd] = consumer;
                }
            }
        }

        /// <summary>
        /// Register this consumer (if not already done)
        /// </summary>
        /// <param name="consumer"></param>
        /// <returns></returns>
        private bool RegisterConsumer(SBSDKConsumer consumer)
        {
            if (consumer == null)
            {
                return false;
            }

            // Each connector hands out instance ids from a process-wide counter that starts at 1,
            // so ids are unique across connectors.
            if (!consumer.IsRegistered)
            {
                consumer.InstanceId = NextInstanceId;
            }

            return consumer.IsRegistered;
        }

        /// <summary>
        /// The board will work nicely if we don't let Ink and PW try and register a window
        /// SO instead of always calling register for each one we should just try and reassociate
        /// the consumer to the given window. I've found that we all are seeing the same issues
        /// This is a hack to try and reassociate a window with a new consumer. 
        /// The software upstream should probably have two windows, one is used for touch, one
        /// is used for XML Annotations.
        /// 
        /// This exists just because we don't have the time to fix the entire issue in the board
        /// driver. 
        /// </summary>
        /// <param name="consumer"></param>
        /// <param name="hWnd"></param>
        public void RegisterNewConsumerForWindow(SBSDKConsumer consumer, int hWnd, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            // Remove the window from the list of windows associated
            // With a consumer
            // Iterate over existing associations and dissociate.
            lock (_registeredConsumers)
            {
                // Only removes the window from the consumer lists; the _registeredWindows entry
                // and the SDK registration are replaced by RegisterWindow through
                // RegisterSingleWindow.
                foreach (var list in _registeredConsumers.Values)
                {
                    if (list.Contains(hWnd))
                    {
                        list.Remove(hWnd);
                    }
                }
            }

            RegisterWindow(consumer, hWnd, bAcceptsXMLAnnot, contactProperties, gestureProperties);
        }

        /// <summary>
        /// Unregister a single window
        /// </summary>
        /// <param name="consumer"></param>
        /// <param name="hWnd"></param>
        public void UnregisterWindow(SBSDKConsumer consumer, int hWnd)
        {
            // Unregister from the board driver
            UnregisterWindowInternal(hWnd);

            lock (_registeredConsumers)
            {
                // The consumer argument is not used; the window is removed from whichever consumer
                // holds it.
                _registeredWindows.Remove(hWnd);
            }

            lock (_registeredConsumers)
            {
                foreach (var list in _registeredConsumers.Values)
                {
                    if (list.Contains(hWnd))
                    {
                        list.Remove(hWnd);
                    }
                }
            }
        }

        /// <summary>
        /// Unregister all windows associated with this consumer
        /// </summary>
        /// <param name="consumer"></param>
        /// <returns></returns>
        public bool UnregisterConsumer(SBSDKConsumer consumer)
        {
            if (consumer == null)
            {
                return false;
            }

            // Checked outside the lock, then read inside it; the consumer's id is cleared even
            // when it owned no windows.
            if (_registeredConsumers.ContainsKey(consumer))
            {
                List<int> windows;
                lock (_registeredConsumers)
                {
                    windows = _registeredConsumers[consumer];
                    foreach (var window in windows)
                    {
                        if (_registeredWindows.ContainsKey(window))
                        {
                            _registeredWindows.Remove(window);
                        }
                        // Every window the consumer owned is also unregistered from the SDK,
                        // whether or not it was still in _registeredWindows.
                        UnregisterWindowInternal(window);
                    }
                    _registeredConsumers.Remove(consumer);
                }
            }
            // -1 marks the consumer as unregistered, so the next RegisterConsumer gives it a new
            // id.
            consumer.InstanceId = -1;
            return !consumer.IsRegistered;
        }

        public bool IsWindowRegisteredByOther(int hWnd)
        {
            if (_instance == null)
            {
                return false;
            }
            else
            {
                return _instance.isAlreadySBSDKAttachedByOther(hWnd);
            }
        }

        public bool IsWindowRegistered(int hWnd)
        {
            if (_instance == null)
            {
                return false;
            }
            else
            {
                return _instance.isAlreadySBSDKAttachedByInstance(hWnd);
            }
        }
        
        private bool RegisterWindowInternal(int hWnd, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            if (_instance == null)
            {
                return false; // SBSDK is not in use
            }

            return _instance.RegisterWindowInternal(hWnd, bAcceptsXMLAnnot, contactProperties, gestureProperties);
        }

        private void UnregisterWindowInternal(int hWnd)
        {
            if (_instance != null)
            {
                _instance.UnregisterWindowInternal(hWnd);
            }
        }

        /// <summary>
        /// Access last tool for the pointer id
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns></returns>
        public InkTool GetToolForPointerId(int pointerId)
        {
            // Without a ToolManager (Init has not succeeded, or after Reset) this and the other
            // tool queries below return their defaults, as the board queries do.
            if (_toolManagerInstance != null)
            {
                return _toolManagerInstance.GetTool(pointerId);
            }
            return null;
        }

        /// <summary>
        /// Access last input type for the pointer id
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns></returns>
        public InputType GetInputTypeForPointerId(int pointerId)
        {
            if (_toolManagerInstance != null)
            {
                return _toolManagerInstance.GetInputTypeForPointerId(pointerId);
            }
            return InputType.IT_NULL;
        }

        /// <summary>
        /// Access last tool used for tool for this board
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public InkTool GetToolForBoardId(int boardId, InputType type = InputType.PEN)
        {
            if (_toolManagerInstance != null)
            {
                return _toolManagerInstance.GetToolForBoard(boardId, type);
            }
            return null;
        }

        public bool HasNonCursorToolUp(int boardId)
        {
            if (_toolManagerInstance != null)
            {
                return _toolManagerInstance.HasNonCursorToolUp(boardId);
            }
            return false;
        }

        public bool PenOutOfTray(int boardId)
        {
            if (_toolManagerInstance != null)
            {
                return _toolManagerInstance.PenOutOfTray(boardId);
            }
            return false;
        }

        /// <summary>
        /// Does this board support touch input?
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public bool SupportsTouchInput(int boardId)
        {
            if (_boardInfoInstance != null)
            {
                return _boardInfoInstance.SupportsTouchInput(boardId);
            }
            return false;
        }

        public bool SupportsTouchRecognition(int boardId)
        {
            if (_boardInfoInstance != null)
            {
                return _boardInfoInstance.SupportsTouchRecognition(boardId);
            }
            return false;
        }

        /// <summary>
        /// Does this board support pen identification?
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public bool SupportsPenId(int boardId)
        {
            if (_boardInfoInstance != null)
            {
                return _boardInfoInstance.SupportsPenId(boardId);
            }
            return false;
        }

        /// <summary>
        /// Does this board support one touch reward.
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public bool SupportsOneTouchReward(int boardId)
        {
            if (_boardInfoInstance != null)
            {
                return _boardInfoInstance.SupportsOneTouchReward(boardId);
            }
            return false;
        }

        /// <summary>
        /// Get the tools assigned to a board - used when validating pen identification.
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="penTool"></param>
        /// <param name="fingerTool"></param>
        /// <param name="mouseTool"></param>
        /// <param name="eraserTool"></param>
        /// <returns></returns>
        public bool GetAssignedToolsForBoard(int boardId, out InkTool penTool, out InkTool fingerTool, out InkTool mouseTool, out InkTool eraserTool)
        {
            if (_toolManagerInstance != null)
            {
                return _toolManagerInstance.GetAssignedToolsForBoard(boardId, out penTool, out fingerTool, out mouseTool, out eraserTool);
            }
            penTool = fingerTool = mouseTool = eraserTool = null;
            return false;
        }

        /// <summary>
        /// Query the tool manager instance for the second pen tool instance identified by <paramref name="boardId"/>
        /// </summary>
        /// <param name="boardId">Identifies the board whose second pen tool we'll return</param>
        /// <param name="penTool2">Returns the <see cref="InkTool"/> assigned to second pen of boardId</param>
        /// <returns>True if the pen tool was found, false otherwise</returns>
        public bool GetSecondPenTool(int boardId, out InkTool penTool2)
        {
            if (_toolManagerInstance != null)
            {
                return _toolManagerInstance.GetSecondPenTool(boardId, out penTool2);
            }
            penTool2 = null;
            return false;
        }

        /// <summary>
        /// Defaults to false when not connected to a board.
        /// </summary>
        public bool GetBoardDriversCalligraphicInkSetting()
        {
            if (_instance != null)
            {
                return _instance.GetBoardDriversCalligraphicInkSetting();
            }

            // Default to false if not connected to a board
            return false;
        }

        private bool TryGetRegisteredConsumer(int hWnd, out SBSDKConsumer consumer)
        {
            lock (_registeredConsumers)
            {
                return _registeredWindows.TryGetValue(hWnd, out consumer);
            }
        }

        static long NextInstanceId
        {
            get
            {
                // Interlocked.Increment makes ids unique across threads; the first id is 1.
                return System.Threading.Interlocked.Increment(ref _nextInstanceId);
            }
        }
    }
}
