/*
 * Runs the inter-process side of VelleVio. It keeps a pool of CommsServerInstance servers: one
 * waits for a client while up to 16 connected ones sit in _activePipes. Broadcasts are queued by
 * SendMessage and delivered by a background thread that fans each message out to every active
 * instance. Incoming XML is posted to the main thread, checked against the sender's auth token and
 * dispatched to controller and overlay calls. Per-client state (ink-disabled windows, registered
 * add-in windows, overlay event subscriptions with access levels) is kept so that it can be undone
 * when that client's instance reports Closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using DraveZo;
using System.Xaml;
using VellaNia;
using TorneNex.Messages;
using TorneNex;
using System.Windows;
using System.Windows.Media;

namespace VelleVio
{
    /// <summary>
    /// Process-wide singleton. Init creates it; GetInstance returns whatever Init last stored,
    /// which is null before the first Init.
    /// </summary>
    class InkPipeComms
    {
        /// <summary>
        /// Replaced on every Init call, so a second Init leaves the earlier object's servers and
        /// sending thread running but no longer reachable through GetInstance.
        /// </summary>
        private static InkPipeComms _instance;
        /// <summary>
        /// Target of every command decoded in HandleIncomingMsg and of the ink re-enable calls made
        /// when a client disconnects.
        /// </summary>
        private VelleVioController _controller;
        /// <summary>
        /// Instances that have reached Connected. DoSendMessage broadcasts to this list, and its
        /// count is the 16-instance cap checked in startServerInstance.
        /// </summary>
        private List<CommsServerInstance> _activePipes = new List<CommsServerInstance>();
        /// <summary>
        /// Every instance ever started and not yet closed, including the one still waiting for a
        /// client. Shutdown closes from this list, and both lists are guarded by locking
        /// _activePipes.
        /// </summary>
        private List<CommsServerInstance> _allPipes = new List<CommsServerInstance>();
        /// <summary>
        /// FIFO queue filled by SendMessage and drained by messageSendLoop; the list object doubles
        /// as its own lock.
        /// </summary>
        private List<TorneNex.Messages.CommsMessage> _outgoingMessages = new List<TorneNex.Messages.CommsMessage>();
        /// <summary>
        /// Set once by Shutdown. It stops the send loop, stops new instances being started, and
        /// makes instances that connect afterwards get closed at once.
        /// </summary>
        private bool bShuttingDown = false;

        /// <summary>
        /// The constructor starts listening before the sending thread exists; a message queued in
        /// between stays in _outgoingMessages until the loop starts and drains it.
        /// </summary>
        private InkPipeComms(VelleVioController controller)
        {
            _controller = controller;

            // Start a server instance on another thread
            startServerInstance();
            
            // Start the message sending thread
            startSendingThread();
        }
        /// <summary>
        /// Builds a new instance on each call and starts its server instance and sending thread
        /// straight away.
        /// </summary>
        public static InkPipeComms Init(VelleVioController controller)
        {
            _instance = new InkPipeComms(controller);
            return _instance;
        }

        public static InkPipeComms GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The flag is set before the event is signalled, so the woken send loop sees it and exits
        /// instead of waiting another 10 seconds.
        /// </summary>
        public void Shutdown()
        {
            bShuttingDown = true;
            evMessageWaiting.Set();
            lock (_activePipes)
            {
                // Closes from _allPipes so the waiting, unconnected instance is closed too. Both
                // lists are emptied afterwards, so Closing handlers that run later find nothing
                // left to remove.
                foreach (var server in _allPipes)
                {
                    server.Close();
                }
                _allPipes.Clear();
                _activePipes.Clear();
            }
        }

        /// <summary>
        /// Only enqueues and wakes the sending thread. Delivery happens later on that thread, so
        /// the caller never blocks on a slow client.
        /// </summary>
        public void SendMessage(TorneNex.Messages.CommsMessage message)
        {
            lock (_outgoingMessages)
            {
                _outgoingMessages.Add(message);
                evMessageWaiting.Set();
            }
        }

        /// <summary>
        /// Sends one message to every connected instance. When called from messageSendLoop, the
        /// _outgoingMessages lock is already held, so the locks are taken in the order queue first,
        /// then pipes.
        /// </summary>
        public void DoSendMessage(TorneNex.Messages.CommsMessage message)
        {
            lock (_activePipes)
            {
                foreach (var pipe in _activePipes)
                {
                    pipe.SendMessage(message);
                }
            }
        }

        #region Server Details
        /// <summary>
        /// Auto-reset, so each Set wakes the send loop once. Signals that arrive while the loop is
        /// draining collapse into one wake-up, which is enough because the loop empties the whole
        /// queue each pass.
        /// </summary>
        private AutoResetEvent evMessageWaiting = new AutoResetEvent(false);
                        
        /// <summary>
        /// For each client, the ids returned by _controller.InkDisable on its behalf. They are
        /// handed back to InkEnable when the client sends InkEnable or when its instance closes.
        /// </summary>
        private Dictionary<CommsServerInstance, List<IntPtr>> inkDisabledList = new Dictionary<CommsServerInstance, List<IntPtr>>();

        /// <summary>
        /// Starts a new waiting instance unless 16 are already connected, shutdown has begun, or an
        /// active instance reports Waiting.
        /// </summary>
        private void startServerInstance()
        {
            if (_activePipes.Count >= 16 || bShuttingDown) return;

            // Check if any instances are waiting for a connection
            foreach (var instance in _activePipes)
            {
                if (instance.State == CommsServerInstance.ServerState.Waiting) return;
            }

            // Create a new named pipe instance
            var pipe = new CommsServerInstance();
            // The handlers are attached before StartInstance, so a Connected or Closing change
            // raised during or right after start is not missed.
            pipe.ServerStatusChanged += new ServerStatusChangeHandler(instance_ServerStatusChanged);
            pipe.MessageReceived += new MessageRecvHandler(instance_MessageReceived);
            // The new instance goes only into _allPipes. It joins _activePipes, and starts
            // receiving broadcasts, when instance_ServerStatusChanged sees Connected.
            pipe.StartInstance();

            lock (_activePipes)
            {
                _allPipes.Add(pipe);
            }


        }

        /// <summary>
        /// Reacts to an instance's lifecycle. Connected adds it to the broadcast pool and starts
        /// the next listener; Closing removes every trace of the client.
        /// </summary>
        void instance_ServerStatusChanged(CommsServerInstance instance, CommsServerInstance.ServerState state)
        {
            switch (state)
            {
                // Cleanup order: restore ink the client disabled, drop the instance from both
                // pools, unregister its add-in windows, then detach its overlay event senders.
                case CommsServerInstance.ServerState.Closing:
                    {
                        // Runs first so windows the client left ink-disabled are re-enabled even
                        // though the client never sent InkEnable.
                        enableInkOnInkMonitors(instance);

                        // If the max number of instances was reached, start a new one
                        bool bDisabledMax = _activePipes.Count == 16;

                        // Move on to the next instance
                        lock (_activePipes)
                        {
                            // bDisabledMax is read before this removal. With 16 active the count
                            // drops to 15 here, and the flag lets a replacement listener be
                            // started, since startServerInstance declined while the count was 16.
                            _activePipes.Remove(instance);                            
                            _allPipes.Remove(instance);
                        }
                        
                        // Unregister the client
                        lock (m_registeredClients)
                        {
                            // Removes one matching hwnd per pass and rescans. Removing inside the
                            // foreach would invalidate the enumerator. For example, a client that
                            // registered two windows makes two passes, then the while condition
                            // fails.
                            while (m_registeredClients.ContainsValue(instance))
                            {
                                IntPtr keyToRemove = IntPtr.Zero;
                                foreach (var kvp in m_registeredClients)
                                {
                                    if (kvp.Value == instance)
                                    {
                                        keyToRemove = kvp.Key;
                                        // The controller's add-in registration is dropped as the
                                        // key is found, before the dictionary entry itself is
                                        // removed below.
                                        _controller.UnregisterAddIn(kvp.Key);                                        
                                        break;
                                    }
                                }

                                if (keyToRemove != IntPtr.Zero)
                                {
                                    m_registeredClients.Remove(keyToRemove);
                                }
                            }
                        }

                        //Remove any sender listening on apps that are being shutdown
                        lock (senders)
                        {                            
                            // Overlay keys whose sender list ends up empty are collected and
                            // removed after the loop, because the dictionary cannot change while
                            // it is being enumerated.
                            List<IntPtr> removeKeys = new List<IntPtr>();
                            foreach (var kvp in senders)
                            {
                                int count = kvp.Value.Count;
                                // Walks each list backwards so RemoveAt does not shift an
                                // unvisited entry into the current index. With entries [X, S, S]
                                // for sender S, i = 2 then 1 are removed and X stays.
                                for (int i = count -1; i >= 0; i--)
                                {
                                    if (kvp.Value[i].Sender == instance)
                                    {
                                        // Detaches the sender's overlay event hooks before
                                        // dropping it, so the overlay no longer raises events
                                        // toward a closed client.
                                        kvp.Value[i].DisconnectEvents();
                                        kvp.Value.RemoveAt(i);
                                    }
                                }

                                if (kvp.Value.Count == 0)
                                {
                                    removeKeys.Add(kvp.Key);
                                }
                            }

                            foreach (var key in removeKeys)
                            {
                                senders.Remove(key);
                            }
                        
                        }

                        // Start a new server if necessary
                        if (bDisabledMax)
                        {
                            // Only restarts a listener when the pool had been full. Otherwise a
                            // waiting instance already exists, because each Connected event starts
                            // one.
                            startServerInstance();
                        }
                    }break;
                // A connected instance becomes active and immediately triggers a new waiting
                // instance, so another client can connect while this one is served.
                case CommsServerInstance.ServerState.Connected:
                    {
                        if (bShuttingDown)
                        {
                            try
                            {
                                // During shutdown a late connection is closed, and any exception
                                // from Close is ignored, because nothing else remains to clean up.
                                instance.Close();
                            }
                            catch (Exception)
                            {

                            }
                        }
                        else
                        {
                            lock (_activePipes)
                            {
                                _activePipes.Add(instance);
                            }
                            // Add another instance
                            startServerInstance();
                        }
                    }
                    break;
            }
        }

        private void startSendingThread()
        {
            // Background thread, so it does not keep the process alive if the loop is still
            // waiting at exit.
            var thread = new Thread(new ThreadStart(messageSendLoop));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Each pass drains the queue oldest-first while holding its lock, then sleeps on
        /// evMessageWaiting. Messages enqueued during a drain are sent in the same pass.
        /// </summary>
        private void messageSendLoop()
        {
            try
            {
                while (!bShuttingDown)
                {
                    lock (_outgoingMessages)
                    {
                        // bShuttingDown is rechecked per message, so messages still queued at
                        // shutdown are not sent.
                        while (_outgoingMessages.Count > 0 && !bShuttingDown)
                        {
                            DoSendMessage(_outgoingMessages.First());
                            // Removal happens after the send, so First() and RemoveAt(0) refer to
                            // the same message and order is preserved.
                            _outgoingMessages.RemoveAt(0);
                        }
                    }
                    // The 10-second timeout makes the loop recheck the queue and the shutdown flag
                    // even when no signal arrives.
                    evMessageWaiting.WaitOne(10000); // Only wait for 10 secs before checking send messages                    
                }
            }
            catch (Exception)
            {
                //do nothing because this means something went really wrong.
            }  
        }

        /// <summary>
        /// Raised by a server instance. The XML is handed to HandleIncomingMsg through
        /// MainThreadInvoker.BeginInvoke, so parsing and every controller call run there, not on
        /// the thread that raised the event.
        /// </summary>
        void instance_MessageReceived(CommsServerInstance sender, string xmlMsg)
        {
            MainThreadInvoker.BeginInvoke((Action<CommsServerInstance, string>) HandleIncomingMsg, sender, xmlMsg);
        }

        /// <summary>
        /// Re-enables every window this client disabled, by posting each InkEnable call to the main
        /// thread, then forgets the client's list.
        /// </summary>
        private void enableInkOnInkMonitors(CommsServerInstance instance)
        {
            if (inkDisabledList.ContainsKey(instance))
            {
                lock (inkDisabledList)
                {
                    // Reinstate whatever ink monitors it was using to disable ink on a particular window
                    foreach (var id in inkDisabledList[instance])
                    {
                        MainThreadInvoker.BeginInvoke((Action<IntPtr>)_controller.InkEnable, id);
                    }
                    // The entry is removed right after the calls are posted, so a second Closing
                    // for the same instance finds nothing to re-enable.
                    inkDisabledList.Remove(instance);
                }
            }
        }                

        #endregion

        /// <summary>
        /// Handles incoming command messages
        /// </summary>
        /// <param name="xmlMsg"></param>
        private void HandleIncomingMsg(CommsServerInstance sender, string xmlMsg)
        {
            // Any exception from parsing or from a handler is logged in the catch below, and no
            // reply is sent for that message.
            try
            {
                var msg = CommsMessageFactory.FromXML(xmlMsg);

                // A message the factory cannot parse, returned as null, is silently ignored.
                if (msg != null)
                {
                    // Authenticate is the only type accepted without a token. It always replies,
                    // echoing the request id, with the issued token, or an empty string when the
                    // key does not match.
                    if (msg.Type == TorneNex.Messages.CommsMsgType.Authenticate)
                    {
                        string key = null;
                        if (msg.ContainsKey("Key"))
                        {
                            key = msg["Key"];
                        }

                        string token = null;
                        // Only the exact key literal earns the token; a missing or different key
                        // leaves token null.
                        if ((key != null) && (key == "VALIDKEY"))
                        { 
                            token = "AUTH";
                        }
                        
                        var reply = msg.CreateResponse();
                        reply.AddParam(CommsMsg.AuthTokenTag, (token != null) ? token : "");
                        reply.SetResponseId(msg.Id);
                        sender.SendMessage(reply);

                        // The token is overwritten on every Authenticate, so a failed attempt also
                        // clears an earlier successful one and later requests fail the check
                        // below.
                        sender.AuthToken = token;
                        return;
                    }

                    // Every other type must carry a non-blank token equal to the one stored on
                    // this sender; a mismatch gets an AuthFailed status reply and nothing else
                    // runs.
                    if (string.IsNullOrWhiteSpace(msg.AuthToken) || (msg.AuthToken != sender.AuthToken))
                    {
                        var reply = msg.CreateResponse();
                        reply.AddParam(CommsMsg.StatusTag, "AuthFailed");
                        sender.SendMessage(reply);
                        return;
                    }

                    switch (msg.Type)
                    {
                        #region InkEnable
                        case TorneNex.Messages.CommsMsgType.InkEnable:
                            {
                                IntPtr id;
                                // The controller reports, through id, which ink monitor was
                                // re-enabled. That id is removed from this client's record so the
                                // Closing cleanup does not enable it a second time.
                                if (_controller.InkEnable(msg.GetAsIntPtr(TorneNex.Messages.CommsMsg.HWNDTag), out id))
                                {
                                    // Clear out the disable
                                    if (inkDisabledList.ContainsKey(sender))
                                    {
                                        lock (inkDisabledList)
                                        {
                                            inkDisabledList[sender].Remove(id);
                                        }
                                    }
                                }
                            } break;
                        #endregion
                        #region InkDisable                            
                        case TorneNex.Messages.CommsMsgType.InkDisable:
                            {
                                IntPtr id;
                                // Only a disable the controller reports as successful is recorded;
                                // the first one for a client creates that client's list.
                                if (_controller.InkDisable(msg.GetAsIntPtr(TorneNex.Messages.CommsMsg.HWNDTag), out id))
                                {
                                    // Keep a record of the client so that the ink is enabled if the client exits without calling InkEnable
                                    lock (inkDisabledList)
                                    {
                                        if (inkDisabledList.ContainsKey(sender))
                                        {
                                            inkDisabledList[sender].Add(id);
                                        }
                                        else
                                        {
                                            List<IntPtr> c = new List<IntPtr>();
                                            c.Add(id);
                                            inkDisabledList.Add(sender, c);
                                        }
                                    }
                                }
                            } break;
                        #endregion
                        #region ClearInk
                        case TorneNex.Messages.CommsMsgType.ClearInk:
                            {
                                // The window handle is used as the overlay key for the access
                                // check, and only a client holding ReadWrite there may clear its
                                // ink.
                                IntPtr id = new IntPtr(msg.GetAsInt(TorneNex.Messages.CommsMsg.HWNDTag));
                                if (GetAccessLevelForOverlay(id, sender) != OverlayAccessLevel.ReadWrite) return;

                                _controller.ClearInkOnWindow(id);
                            } break;
                        case TorneNex.Messages.CommsMsgType.ClearInkOnApplication:
                            {
                                // Clears by process id with no overlay access check.
                                _controller.ClearInkOnProcess(msg.GetAsInt(TorneNex.Messages.CommsMsg.ProcessID));
                            } break;
                        #endregion
                        #region IsWindowInked
                        case TorneNex.Messages.CommsMsgType.IsWindowInked:
                            {
                               // Always answered with an empty response; callers get a reply but
                               // no inked state.
                               var reply = msg.CreateResponse();
                               //These messages are deprecated and never return true, they are being left here to avoid breaking api
                               sender.SendMessage(reply);

                            } break;
                        #endregion
                        #region CommsMsgType.RegisterAddin
                        case TorneNex.Messages.CommsMsgType.RegisterAddin:
                            {
                                IntPtr id = new IntPtr(msg.GetAsInt(TorneNex.Messages.CommsMsg.HWNDTag));
                                // ReadWrite on the window is needed before the controller
                                // registers the add-in for the given process id.
                                if (GetAccessLevelForOverlay(id, sender) != OverlayAccessLevel.ReadWrite) return;

                                _controller.RegisterAddin(msg.GetAsInt(TorneNex.Messages.CommsMsg.ProcessID), id);

                                lock (m_registeredClients)
                                {
                                    // Maps the window to this client, so SendRegisteredMessage can
                                    // reach it and Closing can unregister it. A later registration
                                    // of the same window by another client replaces the mapping.
                                    m_registeredClients[msg.GetAsIntPtr(TorneNex.Messages.CommsMsg.HWNDTag)] = sender;
                                }
                            } break;
                        #endregion                      
                        #region CommsMsgType.WindowRegistered
                        case TorneNex.Messages.CommsMsgType.WindowRegistered:
                            {
                                //Docs say this should only be sent to VelleVio, but we will forward anyway because it might be useful for console to know who is registered
                                var id = msg.GetAsIntPtr(TorneNex.Messages.CommsMsg.HWNDTag);
                                // Needs ReadWrite access. The forwarded dictionary always has Type
                                // and has Register only when the request carried it.
                                if (GetAccessLevelForOverlay(id, sender) != OverlayAccessLevel.ReadWrite) return;

                                var passMsg = new System.Collections.Generic.Dictionary<string,string>();
                                passMsg["Type"] = "WindowRegistered";
                                if (msg.ContainsKey(TorneNex.Messages.CommsMsg.RegisterTag))
                                    passMsg["Register"] = msg[TorneNex.Messages.CommsMsg.RegisterTag];

                                _controller.PassMessage(id, passMsg, DateTime.Now);

                            }break;
                        #endregion
                        #region CommsMsgType.OverlayGroupingState
                        case TorneNex.Messages.CommsMsgType.OverlayGroupingState:
                            {
                                var passMsg = new System.Collections.Generic.Dictionary<string, string>();
                                passMsg["Type"] = "OverlayGroupingState";

                                var id = new IntPtr(msg.GetAsInt(TorneNex.Messages.CommsMsg.HWNDTag));
                                var overlay = _controller.GetOverlay(id);
                                // Requests for an unknown overlay are dropped before the access
                                // check, and no reply is sent either way.
                                if (overlay == null) return;

                                if (GetAccessLevelForOverlay(id, sender) != OverlayAccessLevel.ReadWrite) return;

                                // Grouping is forced on unless the message carries an explicit
                                // ForceGrouping value.
                                bool bGroup = true;

                                if (msg.ContainsKey(TorneNex.Messages.CommsMsg.ForceGroupingTag))
                                {
                                    bGroup = msg.GetAsBool(TorneNex.Messages.CommsMsg.ForceGroupingTag);
                                }


                                overlay.ForceGrouping(bGroup);

                            } break;
                        #endregion
                        #region CommsMsgType.PointFiltering
                        case TorneNex.Messages.CommsMsgType.PointFiltering:
                            {
                                var passMsg = new System.Collections.Generic.Dictionary<string, string>();
                                // A PointFiltering message without a SubType is ignored.
                                // Otherwise, as with grouping, filtering defaults to enabled when
                                // the flag is absent.
                                if (msg.SubType != null)
                                {
                                    passMsg["Type"] = "PointFiltering";

                                    var id = new IntPtr(msg.GetAsInt(TorneNex.Messages.CommsMsg.HWNDTag));
                                    var overlay = _controller.GetOverlay(id);
                                    if (overlay == null) return;

                                    if (GetAccessLevelForOverlay(id, sender) != OverlayAccessLevel.ReadWrite) return;

                                    bool bEnablePointFiltering = true;

                                    if (msg.ContainsKey(TorneNex.Messages.CommsMsg.EnablePointFilteringTag))
                                    {
                                        bEnablePointFiltering = msg.GetAsBool(TorneNex.Messages.CommsMsg.EnablePointFilteringTag);
                                    }

                                    overlay.EnablePointFiltering(bEnablePointFiltering);
                                }

                            } break;
                        #endregion
                        #region CommsMsgType.OverlayMessage
                        case CommsMsgType.OverlayMessage:
                            {
                                //THIS SHOULD BE RECIEVE BY BELNOREX, BUT STACK TYPE DOES NOT INCLUDE BELNOREX SO WE WILL PASS TO ALL WINDOWS
                                //With a stack type of UNKNOWN and let other addins handle as they see fit
                                var passMsg = new Dictionary<string, string>();
                                passMsg["Type"] = "OverlayMessage";
                                if (msg.SubType != null)
                                    passMsg["SubType"] = msg.SubType;

                                // Forwarded to the window with no access check; SubType is copied
                                // only when present.
                                _controller.PassMessage(msg.GetAsIntPtr(TorneNex.Messages.CommsMsg.HWNDTag), passMsg, DateTime.Now);

                            } break;
                        #endregion
                        #region toolbar
                        case TorneNex.Messages.CommsMsgType.Toolbar:
                            {
                                // The integer is cast to ToolbarState as is. The status reply is
                                // true only when the overlay was found and set, and there is no
                                // access check.
                                var toolbarState = (ToolbarState)msg.GetAsInt(CommsMsg.ToolbarStateTag);

                                var overlay = _controller.GetOverlay(msg.GetAsIntPtr(CommsMsg.HWNDTag));

                                bool wasChanged = false;
                                if (overlay != null)
                                {
                                    overlay.SetToolbarState(toolbarState);
                                    wasChanged = true;
                                }

                                var reply = msg.CreateResponse();
                                reply.AddParam(CommsMsg.StatusTag, CommsMessage.ToString(wasChanged));
                                sender.SendMessage(reply);
                            } break;
                        #endregion
                        case CommsMsgType.SettingUpdated:
                            {
                                // SubType is passed through unchanged, including null.
                                _controller.SettingsUpdate(msg.SubType);
                            } break;
                        #region CommsMsgType.FindOverlayWindow
                        case TorneNex.Messages.CommsMsgType.FindOverlayWindow:
                            {
                                // Finds or, when ForceCreate is set, creates the overlay for a
                                // parent window. The reply reports the overlay id, its acetate
                                // window and the access level actually granted.
                                var overlayParent = new IntPtr(msg.GetAsInt(TorneNex.Messages.CommsMsg.HWNDTag));
                                //Older messages carry no access level
                                var level = msg.ContainsKey(CommsMsg.AccessLevelTag) ? (OverlayAccessLevel)msg.GetAsInt(CommsMsg.AccessLevelTag) : OverlayAccessLevel.ReadOnly;

                                // A zero id means no overlay; the reply then carries a zero
                                // acetate handle and ReadOnly, and no subscription is made.
                                var id = _controller.FindOverlayRequest(overlayParent, msg.GetAsBool(TorneNex.Messages.CommsMsg.ForceCreateTag));
                                var acetateWindow = IntPtr.Zero;
                                var sendLevel = OverlayAccessLevel.ReadOnly;

                                if (id != IntPtr.Zero)
                                {
                                    var overlay = _controller.GetOverlay(id);
                                    if (overlay != null)
                                    {
                                        acetateWindow = overlay.AcetateHWND;
                                    }

                                    // Finding an overlay also subscribes the client to its
                                    // AcetateCreated event. The level returned is the one granted,
                                    // and it can be lower than the one requested.
                                    sendLevel = RegisterForOverlayEvent(id, sender, level, "AcetateCreated");
                                }

                                var reply = CommsMessageFactory.FromParams(CommsMsg.FindOverlayWindow,
                                    null,
                                    CommsMsg.OverlayIdTag, id,
                                    CommsMsg.HWNDTag, overlayParent,
                                    CommsMsg.AcetateHWNDTag, acetateWindow,
                                    CommsMsg.AccessLevelTag, CommsMessage.ToString((int)sendLevel));
                                reply.SetResponseId(msg.Id);
                                sender.SendMessage(reply);
                            } break;
#endregion
                        #region CommsMsgType.ConfigureOverlay
                        case TorneNex.Messages.CommsMsgType.ConfigureOverlay:
                            {
                                // Stays false unless the sender has ReadWrite and the overlay
                                // exists; a Configure exception turns it back to false.
                                bool bStatus = false;

                                var overlayWindow = msg.GetAsIntPtr(CommsMsg.HWNDTag);

                                if (GetAccessLevelForOverlay(overlayWindow, sender) == OverlayAccessLevel.ReadWrite)
                                {
                                    var id = _controller.FindOverlayRequest(overlayWindow, false);
                                    var overlay = _controller.GetOverlay(id);

                                    bStatus = overlay != null;

                                    if (overlay != null)
                                    {
                                        bool bSetViewport = true;
                                        Rect viewport = Rect.Empty;
                                        // Missing list: Rect.Empty is applied. Exactly four
                                        // values: used as x, y, width, height, for example
                                        // [0,0,800,600]. Any other count: the current viewport is
                                        // left alone and the status is not affected.
                                        var nums = msg.GetDoubleList(CommsMsg.ViewportTag);
                                        if (nums != null)
                                        {
                                            //make sure the list contains 4 values
                                            if (nums.Count == 4)
                                            {
                                                //We ddn't use GetAsRect because we need to know if its ininitalized or not
                                                viewport = new Rect(nums[0], nums[1], nums[2], nums[3]);
                                            }
                                            else
                                            {
                                                bSetViewport = false;
                                            }
                                        }

                                        if (bSetViewport)
                                            overlay.SetViewport(viewport);

                                        // Options are read as an integer and cast to the flags
                                        // type, then applied even when the viewport was skipped.
                                        var opts = (TorneNex.OverlayOptions)msg.GetAsInt(CommsMsg.OptsTag);
                                        try
                                        {
                                            overlay.Configure(opts);
                                        }
                                        catch (Exception)
                                        {
                                            bStatus = false;
                                        }
                                    }
                                }

                                var reply = msg.CreateResponse();
                                reply.AddParam(CommsMsg.StatusTag, CommsMessage.ToString(bStatus));
                                sender.SendMessage(reply);
                            } break;
                        #endregion
                        #region CommsMsgType.OverlaySetViewport
                        // Same access and viewport parsing as ConfigureOverlay, but a list with a
                        // count other than four reports false. A missing list still applies
                        // Rect.Empty and reports true.
                        case TorneNex.Messages.CommsMsgType.OverlaySetViewport:
                            {
                                bool bStatus = false;

                                var overlayWindow = msg.GetAsIntPtr(CommsMsg.HWNDTag);

                                if (GetAccessLevelForOverlay(overlayWindow, sender) == OverlayAccessLevel.ReadWrite)
                                {
                                    var id = _controller.FindOverlayRequest(overlayWindow, false);
                                    var overlay = _controller.GetOverlay(id);

                                    bStatus = overlay != null;

                                    if (overlay != null)
                                    {
                                        bool bSetViewport = true;
                                        Rect viewport = Rect.Empty;
                                        var nums = msg.GetDoubleList(CommsMsg.ViewportTag);
                                        if (nums != null)
                                        {
                                            //make sure the list contains 4 values
                                            if (nums.Count == 4)
                                            {
                                                //We ddn't use GetAsRect because we need to know if its ininitalized or not
                                                viewport = new Rect(nums[0], nums[1], nums[2], nums[3]);
                                            }
                                            else
                                            {
                                                bSetViewport = false;
                                            }
                                        }

                                        if (bSetViewport)
                                            overlay.SetViewport(viewport);
                                        else
                                            bStatus = false;
                                    }
                                }

                                var reply = msg.CreateResponse();
                                reply.AddParam(CommsMsg.StatusTag, CommsMessage.ToString(bStatus));
                                sender.SendMessage(reply);
                            } break;
                        #endregion
                        #region CommsMsgType.OverlayRequest
                        // Overlay requests address the overlay by its id, not by window handle.
                        // Requests without a SubType are dropped.
                        case TorneNex.Messages.CommsMsgType.OverlayRequest:
                            {
                                if (msg.SubType == null) return;
                                var id = new IntPtr(msg.GetAsInt(CommsMsg.OverlayIdTag));

                                switch (msg.SubType)
                                {
                                    case CommsMsgSubType.GetTextForStrokes:
                                        {
                                            // Read-only request with no access check; a null
                                            // recognizer result is sent as an empty string.
                                            var strokes = msg.GetIntList(CommsMsg.StrokesTag);

                                            var text = _controller.GetTextForStrokes(id, strokes);

                                            var reply = CommsMessageFactory.FromParams(CommsMsg.OverlayRequest, CommsMsgSubType.GetTextForStrokes,
                                                CommsMsg.TextTag, text != null ? text : "");
                                            reply.SetResponseId(msg.Id);
                                            sender.SendMessage(reply);
                                        } break;
                                    case CommsMsgSubType.RemoveStrokes:
                                        {
                                            // Stroke removal needs ReadWrite; requests without it
                                            // are dropped without a reply.
                                            if (GetAccessLevelForOverlay(id, sender) != OverlayAccessLevel.ReadWrite) return;

                                            var strokes = msg.GetIntList(CommsMsg.StrokesTag);

                                            _controller.RemoveStrokes(id, strokes);

                                        } break;
                                    case CommsMsgSubType.GetAllStrokes:
                                        {
                                            var overlay = _controller.GetOverlay(id);
                                            // The reply is sent even for an unknown overlay, just
                                            // without a Strokes parameter. A known overlay with no
                                            // id list gets an empty Strokes value.
                                            var reply = CommsMessageFactory.FromParams(CommsMsg.OverlayRequest, CommsMsgSubType.GetAllStrokes);
                                            reply.SetResponseId(msg.Id);

                                            if (overlay != null)
                                            {
                                                var strokes = overlay.GetAllStrokeIds();
                                                if (strokes != null)
                                                {
                                                    reply.AddParam(CommsMsg.StrokesTag, CommsMessage.ToString(strokes));
                                                }
                                                else
                                                {
                                                    reply.AddParam(CommsMsg.StrokesTag, "");
                                                }
                                            }

                                            sender.SendMessage(reply);

                                        } break;
                                    case CommsMsgSubType.GetStroke:
                                        {
                                            var overlay = _controller.GetOverlay(id);
                                            // An unknown overlay or stroke id yields a reply with
                                            // no stroke parameters, so the caller can still match
                                            // it by response id.
                                            var reply = CommsMessageFactory.FromParams(CommsMsg.OverlayRequest, CommsMsgSubType.GetStroke);
                                            reply.SetResponseId(msg.Id);

                                            if (overlay != null)
                                            {
                                                var strokeId = msg.GetAsInt(TorneNex.Messages.CommsMsg.StrokeIdTag);

                                                var stroke = overlay.GetStroke(strokeId);
                                                if (stroke != null)
                                                {
                                                    int groupId = overlay.GetGroupForStroke(stroke);

                                                    // The stroke is serialized with its group id, in the
                                                    // same format AddStroke reads, so a stroke read here
                                                    // can be sent back.
                                                    AddStrokeParams(reply, stroke, groupId);
                                                }
                                            }

                                            sender.SendMessage(reply);

                                        }break;
                                    case CommsMsgSubType.AddStroke:
                                        {
                                            var overlay = _controller.GetOverlay(id);
                                            // Needs an existing overlay, ReadWrite access and at
                                            // least one point; otherwise the request is dropped
                                            // without a reply.
                                            if (overlay == null || GetAccessLevelForOverlay(id, sender) != OverlayAccessLevel.ReadWrite) return;

                                            var points = msg.GetAsPoints(TorneNex.Messages.CommsMsg.PointsTag);
                                            if (points == null || points.Count <= 0) return;

                                            var color = msg.GetAsColor(TorneNex.Messages.CommsMsg.ColorTag);
                                            var width = msg.GetAsDouble(TorneNex.Messages.CommsMsg.StrokeWidthTag);
                                            var calligraphic = msg.GetAsBool(TorneNex.Messages.CommsMsg.CalligraphicTag);
                                            var highlighter = msg.GetAsBool(TorneNex.Messages.CommsMsg.HighlighterTag);
                                            var dashStyle = msg.GetAsDoubleCollection(TorneNex.Messages.CommsMsg.DashStyleTag);

                                            //The Points sent are in HIMETRIC units
                                            // Convert from HIMETRIC units before passing to the overlay
                                            // HIMETRIC has 2540 units to the inch
                                            overlay.AddStroke(color, width, calligraphic, highlighter, points.ToInkPointsWithDivide(DPIUtils.DPIX,DPIUtils.DPIY), Matrix.Identity, dashStyle);
                                        } break;
                                }

                            } break;
                        #endregion
                        #region CommsMsgType.RegisterForOverlayEvent
                        case TorneNex.Messages.CommsMsgType.RegisterForOverlayEvent:
                            {
                                var id = msg.GetAsIntPtr(CommsMsg.OverlayIdTag);
                                var subType = msg.SubType;
                                // Any value other than ReadWrite, including undefined enum values,
                                // is treated as ReadOnly before registering.
                                var level = (OverlayAccessLevel)msg.GetAsInt(CommsMsg.AccessLevelTag);
                                if (level != OverlayAccessLevel.ReadWrite) level = OverlayAccessLevel.ReadOnly;

                                // The granted level is not reported back to this client.
                                RegisterForOverlayEvent(id, sender, level, subType);
                            } break;
                        #endregion
                        case CommsMsgType.UnRegisterForOverlayEvent:
                            {
                                // Removes one event type from this client's subscription; the
                                // entry is dropped only when no events remain.
                                var id = msg.GetAsIntPtr(CommsMsg.OverlayIdTag);

                                //This is so we can unregister a event to the console without changing our access level
                                var subType = msg.SubType;

                                lock (senders)
                                {
                                    // Unknown overlays are ignored with no reply.
                                    if (!senders.ContainsKey(id)) return;

                                    foreach (var data in senders[id])
                                    {
                                        if (data.Sender == sender)
                                        {
                                            data.UnListenForEvent(subType);

                                            if (!data.HasAttachedEvent)
                                            {
                                                // Safe to remove during the foreach only because the
                                                // loop breaks straight after; the overlay key goes
                                                // too when its list becomes empty.
                                                senders[id].Remove(data);

                                                //Check if there is anymore senders for this overlay
                                                //if not then remove the overlay from the list
                                                if (senders[id].Count == 0)
                                                    senders.Remove(id);
                                            }

                                            break;
                                        }
                                    }
                                }
                               
                               

                            }break;
                        default:
                            {
                                // Authenticated messages of an unhandled type are logged and get
                                // no reply.
                                Logger.Log(LogLevel.Error, "InkPipeComms:HandleIncomingMsg", "Received invalid request from the pipe");
                            } break;
                    }
                    
                }
            }
            catch (Exception e)
            {
                Logger.LogException("InkPipeComms:HandleIncomingMsg", e);
            }
        }

        /// <summary>
        /// Drops every overlay subscription for every client at once. It does not take the senders
        /// lock.
        /// </summary>
        public void ForceRemoveOverlay()
        {
            senders.Clear();
        }

        #region Overlay Private Members

        /// <summary>
        /// Returns the level stored for this client on this overlay, or ReadOnly when the overlay
        /// or client has no entry. Commands needing write access therefore fail until
        /// RegisterForOverlayEvent or FindOverlayWindow grants it.
        /// </summary>
        private OverlayAccessLevel GetAccessLevelForOverlay(IntPtr overlayId, CommsServerInstance sender)
        {
            if (senders.ContainsKey(overlayId))
            {
                lock (senders)
                {
                    foreach (var send in senders[overlayId])
                    {
                        if (send.Sender == sender)
                            return send.Level;
                    }
                }
            }

            return OverlayAccessLevel.ReadOnly;
        }

        /// <summary>
        /// True unless some other client already holds ReadWrite on the overlay. The caller's own
        /// ReadWrite entry does not block it, so re-requesting is allowed.
        /// </summary>
        private bool CanGetReadWriteAccessToOverlay(IntPtr overlayId, CommsServerInstance instance)
        {
            bool bExits = false;

            if (senders.ContainsKey(overlayId))
            {
                //This will check if anyone other then the current instance listening for an overlay has readwrite access
                lock (senders)
                {
                    foreach (var send in senders[overlayId])
                    {
                        // For example, with entries A: ReadWrite and B: ReadOnly, a request from B
                        // returns false and one from A returns true.
                        if (send.Level == OverlayAccessLevel.ReadWrite && send.Sender != instance)
                        {
                            bExits = true;
                            break;
                        }
                    }
                }
            }

            return !bExits;
        } 


        /// <summary>
        /// Record instance that will recieve overlay events
        /// Will also add a hook onto those overlay events in order to propagate those events.
        /// </summary>
        /// <param name="overlayId">The overlay to register for events on</param>
        /// <param name="sender">The instance that requested to register on the overlay</param>
        /// <returns></returns>
        private OverlayAccessLevel RegisterForOverlayEvent(IntPtr overlayId, CommsServerInstance sender, OverlayAccessLevel level, string eventType)
        {
            //If requesting ReadWrite see if anyone already has access
            var sendLevel = (level == OverlayAccessLevel.ReadOnly || CanGetReadWriteAccessToOverlay(overlayId, sender)) ? level : OverlayAccessLevel.ReadOnly;

            //See if already registered, if so modify the data
            bool bExists = false;
            if (senders.ContainsKey(overlayId))
            {
                lock (senders)
                {
                    foreach (var send in senders[overlayId])
                    {
                        if (send.Sender == sender)
                        {
                            bExists = true;
                            send.ListenForEvent(eventType);
                            // Existing entries are only ever upgraded: a client holding ReadWrite
                            // keeps it when it asks for ReadOnly, though the returned value is
                            // then ReadOnly.
                            if (sendLevel == OverlayAccessLevel.ReadWrite && send.Level != sendLevel)
                            {
                                send.UpdateLevel(sendLevel);
                            }
                            //This would be odd to have but if the caller forgot to start listing then remove the sender
                            if (!send.HasAttachedEvent)
                            {
                                // Removal inside the foreach is followed by the break below, so
                                // the modified list is not enumerated again.
                                senders[overlayId].Remove(send);

                                //Check if there is anymore senders for this overlay
                                //if not then remove the overlay from the list
                                if (senders[overlayId].Count == 0)
                                    senders.Remove(overlayId);
                            }

                            break;
                        }
                    }
                }
            }

            //Otherwise register
            if (!bExists)
            {
                // New subscriptions need a live overlay. For an unknown id nothing is stored, yet
                // the computed level is still returned.
                var overlay = _controller.GetOverlay(overlayId);
                if (overlay != null)
                {
                    var sendCom = new OverlayEventSender(overlayId, overlay, sender, sendLevel);

                    lock (senders)
                    {
                        // The overlay's list is created lazily on the first subscriber and removed
                        // again when its last subscriber goes.
                        if (!senders.ContainsKey(overlayId))
                            senders[overlayId] = new System.Collections.Generic.List<OverlayEventSender>();

                        senders[overlayId].Add(sendCom);
                        sendCom.ListenForEvent(eventType);


                        //This would be odd to have but if the caller forgot to start listing then remove the sender
                        if (!sendCom.HasAttachedEvent)
                        {
                            senders[overlayId].Remove(sendCom);

                            //Check if there is anymore senders for this overlay
                            //if not then remove the overlay from the list
                            if (senders[overlayId].Count == 0)
                                senders.Remove(overlayId);
                        }
                    }
                }
            }

            // The computed grant is returned, not the stored level, and FindOverlayWindow sends it
            // back to the client.
            return sendLevel;
            
        }
        #endregion

        #region Dictionary of current overlays being used by external clients
        //This maintains list of all clients currently using overlays, so if a event occurs we can send to those clients
        //Key = OverlayId of clients
        private Dictionary<IntPtr, List<OverlayEventSender>> senders = new Dictionary<IntPtr, List<OverlayEventSender>>();


        /// <summary>
        /// Delegate types declared for message handling.
        /// </summary>
        internal delegate void CommsMessageHandler(CommsMessage msg);
        private delegate void CommsMessageInvokeHandler(string msgXML);


        #endregion

        #region Events handled by VelleVio

        /// <summary>
        /// Window handle to the client that registered it as an add-in. Written under its own lock
        /// by RegisterAddin and by the Closing cleanup.
        /// </summary>
        Dictionary<IntPtr, CommsServerInstance> m_registeredClients = new Dictionary<IntPtr, CommsServerInstance>();

        
        
        
        /// <summary>
        /// Queued broadcast: every connected client gets the window's new ink state, with HasInk as
        /// the text True or False.
        /// </summary>
        internal void SendInkStateUpdate(IntPtr hWnd, bool bHasInk)
        {
            var msg = CommsMessageFactory.FromParams(CommsMsgType.InkChanged, null,
                CommsMsg.HWNDTag, hWnd,
                CommsMsg.HasInkTag, bHasInk ? "True" : "False");
            SendMessage(msg);
        }

        /// <summary>
        /// Unlike the broadcasts, this goes directly to the one client that registered the window,
        /// bypassing the send queue. Unregistered windows get nothing.
        /// </summary>
        internal void SendRegisteredMessage(IntPtr hWnd, Dictionary<string,string> msgData)
        {
            var msg = CommsMessageFactory.FromDataDictionary(msgData);

            if (m_registeredClients.ContainsKey(hWnd) == true)
            {
                m_registeredClients[hWnd].SendMessage(msg);
            }
        }
        #endregion

        /// <summary>
        /// Serializes a stroke in the parameter layout AddStroke accepts: id, color, width, type
        /// flags, optional dash array, points and group id.
        /// </summary>
        internal static void AddStrokeParams(CommsMessage msg, VellaNia.InkBase stroke, int groupId)
        {
            msg.AddParam(CommsMsg.StrokeIdTag, CommsMessage.ToString(stroke.Id));
            // Opacity becomes the alpha byte and the cast truncates; for example, opacity 0.5
            // gives 127.5 and then alpha 127.
            Color color = System.Windows.Media.Color.FromArgb((byte)(255.0*stroke.Opacity),stroke.Color.R,stroke.Color.G,stroke.Color.B);
            msg.AddParam(CommsMsg.ColorTag, CommsMessage.ToString(color));
            msg.AddParam(CommsMsg.StrokeWidthTag, CommsMessage.ToString(stroke.PenWidth));
            msg.AddParam(CommsMsg.CalligraphicTag, CommsMessage.ToString(stroke is CalligraphicInk));
            msg.AddParam(CommsMsg.HighlighterTag, CommsMessage.ToString(stroke is Highlighter));
            // Dash style is written only for Ink strokes that have a dash array; other strokes
            // omit the tag.
            if (stroke is Ink)
            {
                var s = stroke as Ink;
                if (s.DashArray != null)
                {
                    msg.AddParam(CommsMsg.DashStyleTag, CommsMessage.ToString(s.DashArray));
                }
                    
            }
           
            //Convert to HIMETRIC
            msg.AddParam(CommsMsg.PointsTag, CommsMessage.ToString(stroke.TransformedPoints.ToPointsWithMultiply(DPIUtils.DPIX,DPIUtils.DPIY)));
            // The group id passed in is written as given, with no check on its value.
            msg.AddParam(CommsMsg.GroupIdTag, CommsMessage.ToString(groupId));
        }


    }
    
}
