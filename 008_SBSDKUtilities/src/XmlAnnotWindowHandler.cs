/*
 * A hidden WPF window attaches a proxy client to a target native window and receives XML tool
 * changes and XML annotations from it. A second proxy client, created when child windows are
 * registered, delivers raw contacts from those windows. Every event becomes an SBSDKAction in
 * _actionQueue, which is guarded by lock(_actionQueue) and woken through _actionQueueEvent. A
 * background thread started by Init drains the queue and paces each step with sleeps. It replays
 * contacts as synthetic mouse input and marshals tool changes to the dispatcher, where they are
 * classified and raised as PointerTypeChanged. Disconnect stops that thread, waits up to 3 s for
 * disconnectQueueEvent, and drops both proxies, remembering child windows so the next Init
 * re-registers them. A 30 s timer reconnects whenever a proxy reports that its connection should
 * expire.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using SBSDKComWrapperLib;
using SBSDKProxyCommon;
using Stroke = SBSDKUtilities.Model.Stroke;
using VellaNia.Filters;
using VellaNia.Model;
using DraveZo;
using TorneNex;
using Timer = System.Windows.Forms.Timer;
using RECT = DraveZo.RECT;

namespace SBSDKUtilities
{
    public partial class XmlAnnotWindowHandler : Window
    {
        #region DLL Imports and constants

        /// <summary>
        /// Main connection, attached to _hWnd for XML events. It is null after Disconnect until
        /// Init runs again.
        /// </summary>
        private SBSDKProxyClient proxyClient;
        /// <summary>
        /// Created lazily by the first RegisterChildWindow call while connected, and set back to
        /// null by Disconnect.
        /// </summary>
        private SBSDKProxyClient childProxyClient;
        /// <summary>
        /// Created once and reused across reconnects. InitializeSBSDKProxyClient starts it and
        /// Disconnect stops it.
        /// </summary>
        private Timer proxyTimer;

        /// <summary>
        /// Raised from HandleOnXMLToolChange, which runs on the window's dispatcher thread.
        /// </summary>
        public event PointerTypeChangeHandler PointerTypeChanged;

        /// <summary>
        /// Replaced on each accepted contact-down, and used only for moves that carry the active
        /// contact id.
        /// </summary>
        private AggregratePointProcessor _pointFilter;

        #endregion


        /// <summary>
        /// Producers are the proxy callbacks, the two XML handlers and the buffered-point timer.
        /// The only consumer is performActions. Enqueues and dequeues take lock(_actionQueue).
        /// </summary>
        private Queue<SBSDKAction> _actionQueue = new Queue<SBSDKAction>();
        /// <summary>
        /// Auto-reset, so each Set wakes the worker once. The worker also wakes by itself every 300
        /// ms.
        /// </summary>
        private AutoResetEvent _actionQueueEvent = new AutoResetEvent(false);
        /// <summary>
        /// Starts signalled, so calling Disconnect before any Init does not block. Init resets it,
        /// and performActions sets it on exit.
        /// </summary>
        private ManualResetEvent disconnectQueueEvent = new ManualResetEvent(true);
        private bool threadStopping = true;
        /// <summary>
        /// Base pacing delay in milliseconds, which the constructor can override from the registry.
        /// With the default of 250: a tool change waits 250 ms if a contact happened less than 250
        /// ms ago. A contact-down or fake click waits 250 ms if a tool change happened less than
        /// 500 ms ago.
        /// </summary>
        private int minimumDelayTimeMs = 250;
        /// <summary>
        /// Latest tool XML per board number, stored even when the board is not attached, so the
        /// AttachedBoardList setter can replay it later.
        /// </summary>
        private Dictionary<int, string> _lastToolChangeForBoard = new Dictionary<int, string>();
        /// <summary>
        /// Latest queued tool-change action per pointer id. A contact-down can apply the one for
        /// its own id before it starts.
        /// </summary>
        private Dictionary<int, SBSDKAction> _lastToolChangeActionForPointer = new Dictionary<int, SBSDKAction>();
        
        /// <summary>
        /// Child handles currently attached to childProxyClient. Disconnect moves them to
        /// previouslyRegisteredChildren.
        /// </summary>
        private List<int> registeredChildren = new List<int>();

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageA")]
        public static extern int RegisterWindowMessageA([MarshalAs(UnmanagedType.LPStr)] string lpString);

        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process for the
        /// session.
        /// </summary>
        private Int32 SBSDKMessageID = RegisterWindowMessageA("SBSDK_NEW_MESSAGE");
        /// <summary>
        /// Starts at all zeros, so the first UpdateAttachedBoardList call with a non-zero window
        /// rectangle recomputes the board list.
        /// </summary>
        private RECT previousRect = new RECT();

        public IntPtr HWND
        {
            get { return _hWnd; }
        }

        public List<int> AttachedBoardList
        {
            get { return m_attachedBoardList; }
            // Replays the stored tool change of the first attached board that has one, and only
            // that one. For example, with boards [3, 5] and stored XML only for 5, board 5's XML
            // is replayed. Because the replay goes through SbsdkEvents_OnXMLToolChange with the
            // new list already set, the board passes the attached check and the tool change is
            // queued like a fresh event.
            set
            {
                m_attachedBoardList = value;
                if (null != m_attachedBoardList && m_attachedBoardList.Count > 0)
                {
                    foreach (int boardNum in m_attachedBoardList)
                    {
                        if (_lastToolChangeForBoard.ContainsKey(boardNum))
                        {
                            SbsdkEvents_OnXMLToolChange(boardNum, _lastToolChangeForBoard[boardNum]);
                            break;
                        }
                    }
                }
            }
        }

        public IOverlay InkOverlay { get; set; }
        public IOverlayEx InkOverlayEx { get; set; }

        /// <summary>
        /// Baseline that HandleOnXMLToolChange compares against to suppress repeated notifications
        /// for the same tool type.
        /// </summary>
        private SBSDKHelper.ToolType m_lastToolType;

        /// <summary>
        /// The list of boards being managed by this windows
        /// </summary>
        private List<int> m_attachedBoardList;

        private static bool _bIsWindowsXP;
        private IntPtr _hWnd;
        /// <summary>
        /// Child handles saved by Disconnect. Init re-registers them and then clears the list.
        /// </summary>
        private List<int> previouslyRegisteredChildren;
        /// <summary>
        /// Pointer id of the last tool change processed by the worker, or -1 if none has been
        /// processed.
        /// </summary>
        private int _lastToolChangePointerId = -1;

        /// <summary>
        /// Incase we are buffering points from xml anots
        /// </summary>
        private Timer m_timerToSendPoints;

        /// <summary>
        /// The xml points we are waiting for some "tool contact"
        /// </summary>
        private Stroke m_bufferedStroke;

        /// <summary>
        /// Set only when CheckForLandingPage itself disconnected, so that method reconnects only a
        /// connection it closed.
        /// </summary>
        private bool _disconnectedForLandingPage;
        private bool _bConnected;
        /// <summary>
        /// Starts at construction time, so the first annotation within 4 s of construction takes
        /// the tool-switch path only if its tool type differs from the default.
        /// </summary>
        private DateTime _lastXMLAnnotTime = DateTime.Now;
        private SBSDKHelper.ToolType _lastXMLAnnotToolType;

        /// <summary>
        /// Does nothing while connected. It starts the worker thread before connecting the proxy,
        /// then computes the attached boards from the window rectangle. Last, it re-registers the
        /// remembered children. RegisterChildWindow needs _bConnected, which only a successful
        /// InitializeSBSDKProxyClient sets; if that call threw, the children are skipped and the
        /// list is still cleared.
        /// </summary>
        public void Init()
        {
            if (!_bConnected)
            {
                //create the action performing thread
                threadStopping = false;
                // Reset before the thread starts, so Disconnect waits for this thread's exit
                // signal.
                disconnectQueueEvent.Reset();
                (new Thread(this.performActions)).Start();
                InitializeSBSDKProxyClient();
                Rect r = NativeInteropHelpers.GetWindowRectEx(_hWnd, null);

                AttachedBoardList = BoardInfo.GetInstance(proxyClient).WindowLocation(RectHelpers.RectangleFromRect(r));
                
                if (previouslyRegisteredChildren != null)
                {
                    foreach (int registeredHWND in previouslyRegisteredChildren)
                    {
                        RegisterChildWindow(registeredHWND);
                    }
                    previouslyRegisteredChildren.Clear();
                }
            }
        }

        /// <summary>
        /// Same effect as Init.
        /// </summary>
        public void Connect()
        {
            Init();
        }

        /// <summary>
        /// The worker is stopped first, even when not connected: the flag is set, the worker is
        /// woken so it sees the flag at once, and Disconnect waits up to 3000 ms. It continues
        /// after a timeout. Actions still queued stay in the queue.
        /// </summary>
        public void Disconnect()
        {
            threadStopping = true;
            _actionQueueEvent.Set();
            try
            {
                disconnectQueueEvent.WaitOne(3000);
            }
            // ReSharper disable EmptyGeneralCatchClause
            catch (Exception)
            // ReSharper restore EmptyGeneralCatchClause
            {
            }

            if (_bConnected)
            {
                // The old list is kept for the next Init, and a fresh list is used so
                // RegisterChildWindow does not treat those handles as already registered.
                previouslyRegisteredChildren = registeredChildren;
                registeredChildren = new List<int>();
                proxyTimer.Stop();
                if (null != childProxyClient)
                {
                    childProxyClient.Disconnect();
                    childProxyClient = null;
                }

                proxyClient.Disconnect();
                proxyClient = null;

                _bConnected = false;
            }
        }

        /// <summary>
        /// Reads the pacing override before anything else. If the registry value is not a DWORD,
        /// the (Int32) cast throws. The window is made fully transparent, moved to -10000,-10000,
        /// shown once and hidden, so it gets created without appearing on screen.
        /// </summary>
        public XmlAnnotWindowHandler(IntPtr hWnd)
        {
            RegistryKey inkKey = Registry.CurrentUser.OpenSubKey(@"Software\DaltaTor\VelleVio");
            if (null != inkKey && null != inkKey.GetValue("OfficeInputDelayTime"))
            {
                minimumDelayTimeMs = (Int32) inkKey.GetValue("OfficeInputDelayTime");
            }
            _bIsWindowsXP = SBSDKHelper.IsWindowsXP();
            _hWnd = hWnd;
            InitializeComponent();
            Closing += XmlAnnotWindowHandler_Closing;
            Opacity = 0.0;
            Left = -10000.0;
            Top = -10000.0;
            Show();
            Hide();
        }

        private void XmlAnnotWindowHandler_Closing(object sender, CancelEventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// CheckForLandingPage - check to see if we are on a Landing page.
        /// we handle two scenarios.  when a lanching page opens the window containing
        /// the child window is informed that sbsdk has disconnected when in fact all
        /// that happened was that focus went to a landing page which covers active
        /// page.  The next scenario is when in a lanfing page and colors and erasing
        /// are unallowed.  This causes unwanted toolchanges for a brief period before
        /// the feedback gives a disconnect event.
        /// </summary>
        private void CheckForLandingPage()
        {
            // Searches only the direct child windows of _hWnd for the class name "FullpageUIHost"
            // and takes the first match.
            IntPtr pFullPageWnd = NativeInteropMethods.FindWindowEx(_hWnd, IntPtr.Zero, "FullpageUIHost", null);
            if (pFullPageWnd != IntPtr.Zero)
            {
                if (_bConnected)
                {
                    Disconnect();
                    _disconnectedForLandingPage = true;
                }
            }
            else if (_disconnectedForLandingPage && !_bConnected)
            {
                Connect();
                _disconnectedForLandingPage = false;
            }
        }

        /// <summary>
        /// Calls CheckForLandingPage first; a disconnect there leaves proxyClient null, and the
        /// recompute is skipped. Boards are recomputed only when the window rectangle has moved or
        /// resized. Width and height come from Math.Abs, so Left 100 and Right 900 give a width of
        /// 800 even if the edges are swapped.
        /// </summary>
        public void UpdateAttachedBoardList()
        {
            CheckForLandingPage();

            Rect r = NativeInteropHelpers.GetWindowRectEx(_hWnd, null);

            RECT currentRect = new RECT();
            currentRect._Left = (int) r.Left;
            currentRect._Top = (int) r.Top;
            currentRect._Right = (int) r.Right;
            currentRect._Bottom = (int) r.Bottom;

            if (null != proxyClient)
            {
                if (currentRect._Left != previousRect._Left ||
                    currentRect._Top != previousRect._Top ||
                    currentRect._Bottom != previousRect._Bottom ||
                    currentRect._Right != previousRect._Right)
                {
                    AttachedBoardList = BoardInfo.GetInstance(proxyClient).WindowLocation(new Rectangle(
                        currentRect._Left, currentRect._Top,
                        Math.Abs(currentRect._Left - currentRect._Right), Math.Abs(currentRect._Top - currentRect._Bottom)
                    ));
                    foreach (int boardID in m_attachedBoardList)
                    {
                        Logger.Log(LogLevel.Verbose, "XmlAnnotWindowHandler:UpdateAttachedBoardList",
                            "Board IDs are now: {0}", boardID);
                    }
                    // previousRect is updated only after a recompute. While proxyClient is null, a
                    // change stays pending and is detected again on a later call.
                    previousRect._Left = currentRect._Left;
                    previousRect._Top = currentRect._Top;
                    previousRect._Bottom = currentRect._Bottom;
                    previousRect._Right = currentRect._Right;
                }
            }
        }

        /// <summary>
        /// Ignores handles already registered and any call made while disconnected; handles
        /// rejected while disconnected are not remembered. The child proxy is created on first use
        /// and then attached with the contact-data option.
        /// </summary>
        public void RegisterChildWindow(int childWindow)
        {
            if (!registeredChildren.Contains(childWindow) && _bConnected)
            {
                if (childProxyClient == null)
                {
                    InitChildProxyClient();
                }
                childProxyClient.AttachHWND(new IntPtr(childWindow), SBSDKWindowOptions.SBSDK_SENDCONTACTDATA);
                registeredChildren.Add(childWindow);
            }
        }

        /// <summary>
        /// The child connection is checked before the main one, and any exception counts as a
        /// failure. If Init fails after the first reconnect, proxyClient is null, so the second
        /// check throws, counts as a failure, and tries Disconnect and Init again.
        /// </summary>
        private void proxyTimer_Tick(object sender, EventArgs e)
        {
            // Make sure the proxy didn't die
            bool failed = false;
            try
            {
                // A null child proxy has nothing to check and does not count as a failure.
                failed = (null != childProxyClient && childProxyClient.ConnectionShouldExpire());
            }
            catch (Exception)
            {
                failed = true;
            }

            if (failed )
            {
                Disconnect();
                Init();
            }

            try
            {
                failed = proxyClient.ConnectionShouldExpire();
            }
            catch (Exception)
            {
                failed = true;
            }

            if (failed)
            {
                Disconnect();
                Init();
            }
        }

        /// <summary>
        /// Connects to TaldaTor with the target window attached for XML annotations and takes its
        /// tool changes; the timer checks every 30 s that the proxy still sends (it sends a
        /// keep-alive every 10 s when idle).
        /// </summary>
        private void InitializeSBSDKProxyClient()
        {
            // On an exception, the error is logged and _bConnected stays false, so a later Init
            // tries again.
            try
            {
                proxyClient = new SBSDKProxyClient();
                proxyClient.OnXMLToolChanged += SbsdkEvents_OnXMLToolChange;
                proxyClient.OnXMLAnnotation += SbsdkEvents_OnXMLAnnotation;
                proxyClient.AttachHWND(_hWnd, SBSDKWindowOptions.SBSDKWO_XML_Events);
                if (proxyTimer == null)
                {
                    proxyTimer = new Timer();
                    proxyTimer.Interval = 30000;
                    proxyTimer.Tick += proxyTimer_Tick;
                }
                proxyTimer.Start();
                _bConnected = true;
            }
            catch (Exception ex)
            {
                Logger.LogException("XmlAnnotWindowHandler:InitializeSBSDKProxyClient", ex);
            }
        }

        /// <summary>
        /// The second connection, for the child windows, which send their contacts.
        /// </summary>
        private void InitChildProxyClient()
        {
            // No window is attached here; RegisterChildWindow attaches each child.
            childProxyClient = new SBSDKProxyClient();
            childProxyClient.OnMultiPointContact += proxy_OnMultiPointContact;
        }

        /// <summary>
        /// Runs on the proxy's callback thread. Only the state, id and position are kept; the
        /// coordinates are truncated to integers (12.7 becomes 12) and converted from the child
        /// window's client space to screen space before queuing.
        /// </summary>
        private void proxy_OnMultiPointContact(int hWnd, ContactType iState, int lTimeStamp, int iId,
            float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle,
            float fIntensity, float fPCAWidth, float fPCAHeight)
        {
            System.Drawing.Point screenPt = new System.Drawing.Point((int) fX, (int) fY);
            NativeInteropMethods.ClientToScreen(new IntPtr(hWnd), ref screenPt);

            SBSDKAction action = new SBSDKAction(iState, iId, new System.Windows.Point(screenPt.X, screenPt.Y));
            lock (_actionQueue)
            {
                _actionQueue.Enqueue(action);
                _actionQueueEvent.Set();
            }
        }

        /// <summary>
        /// Worker loop. It waits up to 300 ms, then drains the queue until it is empty or a stop is
        /// requested. A tool change dequeued while a contact is active (_lastContactId != -1) is
        /// discarded. A pending one can still be applied later through
        /// _lastToolChangeActionForPointer when a contact-down with that pointer id arrives.
        /// </summary>
        private void performActions()
        {
            DateTime lastContactTime, lastToolChangeTime;
            lastContactTime = new DateTime();
            lastToolChangeTime = new DateTime();

            int _lastContactId = -1;

            try
            {
                while (true)
                {
                    // The timeout means the stop flag and the queue are rechecked at least every
                    // 300 ms, even without a Set.
                    _actionQueueEvent.WaitOne(300);
                    if (threadStopping) break;

                    while (_actionQueue.Count > 0 && !threadStopping)
                    {
                        // Taken before any sleep, so the recorded contact and tool-change times
                        // exclude the time spent sleeping.
                        DateTime currentTime = DateTime.Now;
                        SBSDKAction action = null;
                        lock (_actionQueue)
                        {
                            action = _actionQueue.Dequeue();
                        }
                        // Each action has its own try, so an exception drops only that action and
                        // the loop goes on.
                        try
                        {
                            if (action != null)
                            {
                                if (action.ActionType == ActionType.ToolChange)
                                {
                                    Logger.Log(LogLevel.Verbose, "XmlAnnotWindowHandler:performActions",
                                               "Removed {0} from queue ({1})", action.ToolXml,
                                               _actionQueue.Count);
                                    if (_lastContactId == -1)
                                    {
                                        ProcessToolChangeAction(currentTime, action, ref lastContactTime,
                                                                ref lastToolChangeTime);
                                    }
                                }
                                else if (action.ActionType == ActionType.Contact)
                                {
                                    if (action.ContactType == ContactType.FAKE_CLICK)
                                    {
                                        Logger.Log(LogLevel.Verbose, "XmlAnnotWindowHandler:performActions",
                                                   "Sending Fake Click");
                                        // With a delay of 250, a tool change 100 ms ago gives 100
                                        // < 500, so the worker sleeps 250 ms before clicking at
                                        // the action's point.
                                        TimeSpan span = currentTime - lastToolChangeTime;
                                        if (span.TotalMilliseconds < minimumDelayTimeMs*2)
                                        {
                                            Thread.Sleep(minimumDelayTimeMs);
                                        }
                                        SendInputUtils.DoSendLeftClick(action.Point);
                                    }
                                    else if (action.ContactType == ContactType.SBCSDK_CONTACT_DOWN)
                                    {
                                        Logger.Log(LogLevel.Verbose, "XmlAnnotWindowHandler:performActions",
                                                   "Removed contact {0} from queue ({1})",
                                                   action.ContactType, _actionQueue.Count);
                                        // Any pending tool changes take precedence over a new contact
                                        // This can occur if the ToolChange is delayed or contact has started before it reached this thread
                                        if (_lastContactId == -1 &&
                                            _lastToolChangePointerId != -1 &&
                                            _lastToolChangePointerId != action.ContactId &&
                                            _lastToolChangeActionForPointer.ContainsKey(action.ContactId))
                                        {
                                            ProcessToolChangeAction(currentTime,
                                                                    _lastToolChangeActionForPointer[
                                                                        action.ContactId], ref lastContactTime,
                                                                    ref lastToolChangeTime);
                                        }
                                        // After the replay above, lastToolChangeTime equals
                                        // currentTime, so the span is 0 and the full delay is
                                        // always slept.
                                        TimeSpan span = currentTime - lastToolChangeTime;
                                        if (span.TotalMilliseconds < minimumDelayTimeMs*2)
                                        {
                                            Thread.Sleep(minimumDelayTimeMs);
                                        }
                                        // A new contact starts when none is active or when the
                                        // last contact action was more than 200 ms ago. This
                                        // replaces a contact whose up never arrived. Within 200
                                        // ms, a down from another id is ignored, and so are its
                                        // moves and its up.
                                        if (_lastContactId == -1 ||
                                            (currentTime - lastContactTime).TotalMilliseconds > 200.0)
                                        {
                                            _lastContactId = action.ContactId;
                                            _pointFilter = new AggregratePointProcessor(true);
                                            _pointFilter.PointerDown(action.InkPoint);
                                            SendInputUtils.DoSendDown(action.Point);
                                        }
                                    }
                                    else if (action.ContactType == ContactType.SBCSDK_CONTACT_MOVE)
                                    {
                                        if (_lastContactId == action.ContactId)
                                        {
                                            // The filter may return null or several points, and
                                            // each returned point is sent as a separate move.
                                            List<InkPoint> newPoints = _pointFilter.PointerMove(action.InkPoint);
                                            if (newPoints != null)
                                            {
                                                foreach (InkPoint p in newPoints)
                                                {
                                                    SendInputUtils.DoSendMove(PointHelper.PointToDrawingPoint(p.PointData));
                                                }
                                            }
                                        }
                                    }
                                    else if (action.ContactType == ContactType.SBCSDK_CONTACT_UP)
                                    {
                                        Logger.Log(LogLevel.Verbose, "XmlAnnotWindowHandler:performActions",
                                                   "Removed contact {0} from queue ({1})",
                                                   action.ContactType, _actionQueue.Count);
                                        // Only the active contact's up releases the button and
                                        // clears the active id.
                                        if (_lastContactId == action.ContactId)
                                        {
                                            SendInputUtils.DoSendUp(action.Point);
                                            _lastContactId = -1;
                                        }
                                    }
                                    // Updated for every contact action, including ignored ones and
                                    // fake clicks, which also extends the 200 ms window.
                                    lastContactTime = currentTime;                                        
                                }
                            }
                        }
                            // ReSharper disable EmptyGeneralCatchClause
                        catch (Exception)
                            // ReSharper restore EmptyGeneralCatchClause
                        {
                        }
                    }
                }
            }
                // ReSharper disable EmptyGeneralCatchClause
            catch (Exception)
                // ReSharper restore EmptyGeneralCatchClause
            {
            }
            // Reached on every exit, including after an exception in the outer loop, so
            // Disconnect's wait is released.
            disconnectQueueEvent.Set();
        }

        /// <summary>
        /// Sleeps the full delay rather than the remainder: a contact 100 ms ago with a delay of
        /// 250 sleeps 250 ms. The classification is posted asynchronously to the dispatcher, so the
        /// worker does not wait for HandleOnXMLToolChange.
        /// </summary>
        private void ProcessToolChangeAction(DateTime now, SBSDKAction action, ref DateTime lastContactTime, ref DateTime lastToolChangeTime)
        {
            TimeSpan span = now - lastContactTime;
            if (span.TotalMilliseconds < minimumDelayTimeMs)
            {
                Thread.Sleep(minimumDelayTimeMs);
            }
            _lastToolChangePointerId = action.ContactId;
            Dispatcher.BeginInvoke(new Action<Int32, String, Boolean>(HandleOnXMLToolChange), action.BoardId,
                                   action.ToolXml, action.ForceToolChange);
            lastToolChangeTime = now;
        }

        /// <summary>
        /// SbsdkEvents_OnXMLToolChange - handle xml toolchanges.
        /// </summary>
        /// <param name="iBoardNumber"></param>
        /// <param name="bstrXMLTool"></param>
        private void SbsdkEvents_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
        {
            // Board 0 is rejected here. The annotation path queues its own board-0 actions
            // directly and never passes through this method.
            if (bstrXMLTool == null || string.IsNullOrEmpty(bstrXMLTool) || iBoardNumber == 0)
            {
                return;
            }
            // Stored before the attached-board check, so a board that becomes attached later still
            // gets its latest tool replayed.
            _lastToolChangeForBoard[iBoardNumber] = bstrXMLTool;
            Int32 pointerId = ToolManagerHelper.GetPointerIDFromToolchange(bstrXMLTool);
            // The board is updating it's attached board list, so ignore the toolchange
            if (null == m_attachedBoardList || !m_attachedBoardList.Contains(iBoardNumber))
            {
                Logger.Log(LogLevel.Verbose, "XmlAnnotWindowHandler:SbsdkEvents_OnXMLToolChange",
                           "Toolchange for board {0} being ignored", iBoardNumber);
                return;
            }
            // A pointer id equal to the board number is treated as having no pointer. For example,
            // board 2 with pointer id 2 becomes -1 and is not stored per pointer.
            SBSDKAction action = new SBSDKAction(iBoardNumber, bstrXMLTool, pointerId != iBoardNumber ? pointerId : -1, false);

            if (pointerId != iBoardNumber)
            {
                _lastToolChangeActionForPointer[pointerId] = action;
            }
            lock (_actionQueue)
            {
                _actionQueue.Enqueue(action);
                Logger.Log(LogLevel.Verbose, "XmlAnnotWindowHandler:SbsdkEvents_OnXMLToolChange",
                           "Added {0} to queue ({1})", bstrXMLTool,
                           _actionQueue.Count);
                _actionQueueEvent.Set();
            }
        }

        /// <summary>
        /// Handle a xml annotation that is to be parsed in one of two ways:
        ///     if it has some ink attribute then it is drawing some ink and
        /// to speed up things we don't parse it completely in getting the tool type etc
        /// we just send it to the IOverlay
        /// 
        /// else it is responsible for some mouse action and is parsed completely for
        /// the information like toolType, list of points
        /// </summary>
        /// <param name="bstrXMLAnnotation"></param>
        private void SbsdkEvents_OnXMLAnnotation(string bstrXMLAnnotation)
        {
            // Special case where there is switching back and forth between mouse and writing
            // The eraser does not update it's state properly (off and on) so force an update
            if (_hWnd != IntPtr.Zero)
            {
                DateTime tsNow = DateTime.Now;
                Stroke s = Stroke.FromXml(bstrXMLAnnotation);
                // Eraser strokes get extra points between the parsed ones before they are queued.
                if (s.ToolType == SBSDKHelper.ToolType.Eraser)
                {
                    s.InterpolatePoints();
                }
                // A tool-type change, or a gap of more than 4000 ms, starts a new sequence. For
                // non-eraser tools, a forced "<no_tool />" change and a fake click at the first
                // point are queued. Then, for every tool, the whole annotation XML is queued as a
                // forced tool change. The points wait for the 300 ms timer. Otherwise the points
                // are queued at once: pen strokes 1 s apart go straight to the queue, but 5 s
                // apart the full sequence repeats.
                if (_lastXMLAnnotToolType != s.ToolType || (tsNow - _lastXMLAnnotTime).TotalMilliseconds > 4000.0)
                {
                    SBSDKAction toolChangeAction = new SBSDKAction(0, "<no_tool />", -1, true);
                    // An annotation with no points makes this index throw, and the handler exits
                    // before anything is queued.
                    SBSDKAction upDownAction = new SBSDKAction(ContactType.FAKE_CLICK, 0, s.Points[0]);
                    SBSDKAction xmlAction = new SBSDKAction(0, bstrXMLAnnotation, -1, true);
                    lock (_actionQueue)
                    {
                        if (s.ToolType != SBSDKHelper.ToolType.Eraser)
                        {
                            _actionQueue.Enqueue(toolChangeAction);
                            _actionQueue.Enqueue(upDownAction);
                        }
                        _actionQueue.Enqueue(xmlAction);
                        Logger.Log(LogLevel.Verbose, "XmlAnnotWindowHandler:SbsdkEvents_OnXMLAnnotation",
                                   "Added {0} to queue ({1})", bstrXMLAnnotation,
                                   _actionQueue.Count);
                        _actionQueueEvent.Set();
                    }
                    // Replaces any stroke still waiting for the timer, so that earlier stroke is
                    // never sent.
                    m_bufferedStroke = s;
                    //buffer the strokes till after the FakeClick works
                    if (null == m_timerToSendPoints)
                    {
                        m_timerToSendPoints = new Timer();
                        m_timerToSendPoints.Interval = 300;
                        m_timerToSendPoints.Tick += timerSendPoints_Tick;
                    }
                    m_timerToSendPoints.Start();
                }
                else
                {
                    // We should just queue up the points
                    QueuePointList(s);
                }
                // Updated on both paths, so the 4000 ms gap is measured from the previous
                // annotation of any kind.
                _lastXMLAnnotTime = tsNow;
                _lastXMLAnnotToolType = s.ToolType;
            }
        }

        /// <summary>
        /// Queues one stroke as contact id 0: down at the first point, moves for the interior
        /// points, and up at the last point. Strokes with fewer than 4 points get two extra moves
        /// at the first point. A single point yields down, move, move and up at the same point.
        /// Five points yield down p0, moves p1 to p3, and up p4. An empty stroke queues nothing.
        /// The lock is taken and the worker signalled per point, so replay can begin before the
        /// whole stroke is queued.
        /// </summary>
        private void QueuePointList(Stroke s)
        {
            System.Windows.Point[] pts = s.Points;
            int lenPoints = pts.Length;
            for (int i = 0; i < lenPoints; i++)
            {
                lock (_actionQueue)
                {
                    if (i == 0)
                    {
                        SBSDKAction action = new SBSDKAction(ContactType.SBCSDK_CONTACT_DOWN, 0, pts[i]);
                        _actionQueue.Enqueue(action);
                        if (lenPoints < 4)
                        {
                            action = new SBSDKAction(ContactType.SBCSDK_CONTACT_MOVE, 0, pts[i]);
                            _actionQueue.Enqueue(action);
                            action = new SBSDKAction(ContactType.SBCSDK_CONTACT_MOVE, 0, pts[i]);
                            _actionQueue.Enqueue(action);
                        }
                    }
                    if (i == lenPoints - 1)
                    {
                        SBSDKAction action = new SBSDKAction(ContactType.SBCSDK_CONTACT_UP, 0, pts[i]);
                        _actionQueue.Enqueue(action);
                    }
                    if (i > 0 && i < lenPoints - 1)
                    {
                        // always let the movement thread pick up move events
                        SBSDKAction action = new SBSDKAction(ContactType.SBCSDK_CONTACT_MOVE, 0, pts[i]);
                        _actionQueue.Enqueue(action);
                    }
                }
                // must always notify the other processing thread
                _actionQueueEvent.Set();
            }
        }

        //If we dont already have a point list to send it means this is the second in a toolchange/stroke pair and the SendInput was successful.  Dont buffer from here
        void timerSendPoints_Tick(object sender, EventArgs e)
        {
            // Acts as a one-shot: a buffered stroke is queued once, cleared, and the timer
            // stopped.
            if (null != m_bufferedStroke)
            {
                QueuePointList(m_bufferedStroke);
                m_bufferedStroke = null;
            }

            m_timerToSendPoints.Stop();
        }

        /// <summary>
        /// injectPointList
        /// </summary>
        /// <param name="pts">
        /// array of points to send as a series of click, move points, release.
        /// </param>
        private void InjectPointList(System.Windows.Point[] pts)
        {
            // Sends input directly rather than through the queue, with no pacing. The first point
            // is DOWN, the last is UP and the rest are MOVE. A single point sends only DOWN,
            // because the first-point check wins; two points send DOWN then UP.
            int lenPoints = pts.Length;
            for (int i = 0; i < lenPoints; i++)
            {
                SendInputUtils.MouseEventFlags type = SendInputUtils.MouseEventFlags.MOVE;
                if (i == 0)
                {
                    type = SendInputUtils.MouseEventFlags.DOWN;
                }
                else if (i == lenPoints - 1)
                {
                    type = SendInputUtils.MouseEventFlags.UP;
                }
                SendInputUtils.DoSendMouseInput(type, PointHelper.PointToDrawingPoint(pts[i]));
            }
        }

        /// <summary>
        /// The handler to perfrom when we receive an ontoolchange call. we don't expect these calls on every
        /// WM_POINTERUPDATE but only when the tool state changes. the ontoolchange calls (contains
        /// source="tool contact")
        /// </summary>
        /// <param name="iBoardNumber">the board for which we have received the tool state change</param>
        /// <param name="bstrXMLTool"></param>
        private void HandleOnXMLToolChange(int iBoardNumber, string bstrXMLTool, bool bForce = false)
        {
            // The previous type is captured before any branch updates m_lastToolType, for the
            // change checks below.
            SBSDKHelper.ToolType previousToolType = m_lastToolType;
            int pointerId = SBSDKHelper.GetPointerIDFromToolchange(bstrXMLTool);
            // Changes without tool contact always ask listeners to update.
            bool bForcePCAUpdate = bForce || (!bstrXMLTool.Contains("tool contact"));

            // Classified by prefix only. XML that starts with none of these leaves the state
            // unchanged and raises nothing.
            if (bstrXMLTool.StartsWith("<no_tool"))
            {
                // Don't want to process the no tool for the pen, since there will be pen up and pen down in the future
                if (bstrXMLTool.Contains("tool contact") && pointerId != -1)
                {
                    // For example, pointer id 0x0300 gives 0, so the handler returns without
                    // changing state. 0x0301 gives 1 and continues.
                    int toolContactLow = pointerId & 255;
                    // If this is a pen up, don't send it, since we will get a pen down afterwards, and it will send an update
                    if (toolContactLow == 0)
                    {
                        return;
                    }
                }
                m_lastToolType = SBSDKHelper.ToolType.Selection;
                // Raised only when forced or when the type actually changed.
                if (PointerTypeChanged != null && (bForce || previousToolType != m_lastToolType))
                    PointerTypeChanged(iBoardNumber, pointerId, m_lastToolType, Color.Black, bForcePCAUpdate);
            }
            else if (bstrXMLTool.StartsWith("<erase"))
            {
                m_lastToolType = SBSDKHelper.ToolType.Eraser;
                if (PointerTypeChanged != null && (bForce || previousToolType != m_lastToolType))
                    PointerTypeChanged(iBoardNumber, pointerId, m_lastToolType, Color.Black, bForcePCAUpdate);
            }
            else if (bstrXMLTool.StartsWith("<polyline"))
            {
                // Pen and highlighter both use polyline
                if (SBSDKHelper.IsToolHighLighter(bstrXMLTool))
                {
                    m_lastToolType = SBSDKHelper.ToolType.Highlighter;
                }
                else
                {
                    m_lastToolType = SBSDKHelper.ToolType.Pen;
                    
                }
                if (PointerTypeChanged != null)
                {
                    // Pen and highlighter changes are also raised for hardware pen tool changes,
                    // even when the type is unchanged, so colour changes reach listeners.
                    if (bForce || previousToolType != m_lastToolType ||
                        SBSDKHelper.IsHardwarePenToolChange(bstrXMLTool))
                    {
                        PointerTypeChanged(iBoardNumber, pointerId, m_lastToolType, SBSDKHelper.GetPenColorFromToolChange(bstrXMLTool), bForcePCAUpdate);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the baseline for the next HandleOnXMLToolChange comparison, which can suppress or
        /// trigger its notification.
        /// </summary>
        public void SetLastToolChangeType(SBSDKHelper.ToolType toolType)
        {
            m_lastToolType = toolType;
        }

        #region Initialize Component


        /// <summary>
        /// Sets only the window's name and title.
        /// </summary>
        private void InitializeComponent()
        {
            Name = "XmlAnnotWindowHandler";
            Title = "XmlAnnotWindowHandler";
        }
        #endregion
    }
}
