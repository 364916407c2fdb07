using TorneNex.Messages;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TorneNex
{
    /// <summary>
    /// Owns one comms client and one background thread that delivers server events. Handler calls
    /// happen on that thread, not on the caller's thread.
    /// </summary>
    internal class ClientConnection
    {
        internal delegate void MessageHandler(CommsMessage msg);

        private event MessageHandler Message = null;
        internal event VelleVioCommsClient.CommsConnectionStateHandler ConnectionStateChanged = null;
        internal event VelleVioCommsClient.CommsConnectionStateHandler ConnectionStateChangedPriority = null;

        private VelleVioCommsClient _commsClient = null;
        private bool shuttingDown = false;
        private int _nextMessageId = 1;
        /// <summary>
        /// Keyed by message id. A response arriving on the comms callback is matched to its waiting
        /// sender through this map.
        /// </summary>
        private Dictionary<int, PendingResponse> _pendingResponses = new Dictionary<int, PendingResponse>();
        private Dictionary<string, MessageHandler> _registeredHandlers = new Dictionary<string, MessageHandler>();
        private Dictionary<Tuple<int, string>, MessageHandler> _registeredOverlayHandlers = new Dictionary<Tuple<int, string>, MessageHandler>();
        private System.Threading.Thread eventPassingThread = null;
        private ManualResetEvent connectWaitEvent = new ManualResetEvent(false);
        private string _authToken = null;
        private string _licenseKey = null;
        private Queue<CommsMessage> _msgQueue = new Queue<CommsMessage>();
        private AutoResetEvent _pendingMsgEvent = new AutoResetEvent(false);

        /// <summary>
        /// Blocks for at most 1000 ms waiting for the first Connected state. If the server is slow
        /// the constructor returns anyway, still unauthenticated, and sends other than Authenticate
        /// return Unauthorized until it connects.
        /// </summary>
        internal ClientConnection(string licenseKey, ICommunicationClient client = null)
        {
            _licenseKey = licenseKey;

            // Create the Comms client object if it doesn't already exist
            if (_commsClient == null)
            {
                _commsClient = new VelleVioCommsClient(OnConnectionStateChanged, client);

                // Register for incoming comms messages
                _commsClient.OnMessage += _commsClient_OnMessage;

                // Start trying to connect
                _commsClient.Connect();
                // The wait result is ignored, so a timeout here is not an error. Reconnection
                // continues through state changes.
                connectWaitEvent.WaitOne(1000);
            }

            // Start the background thread that will process incoming events
            eventPassingThread = new System.Threading.Thread(new System.Threading.ThreadStart(EventPassingThread));
            // Started after the comms client exists, so queued events always have a connection
            // behind them. The thread runs until Shutdown sets shuttingDown.
            eventPassingThread.Start();
        }

        /// <summary>
        /// Register a message handler with the connection to recieve messages from the server
        /// </summary>
        /// <param name="handler">The handler to call when a message is recieived</param>
        /// <param name="messageType">The type of the message the handler should be called for (pass null to register with catch all enpoint)</param>
        /// <returns>True if the handler was register successfully</returns>
        internal bool RegisterForMessage(MessageHandler handler, string messageType = null)
        {
            if (messageType == null)
            {
                Message += handler;
            }
            else
            {
                // Only one handler per message type. Registering again replaces the earlier
                // handler instead of adding to it.
                lock (_registeredHandlers)
                {
                    _registeredHandlers[messageType] = handler;
                }
            }
            return true;
        }

        /// <summary>
        /// Un-register a message handler with the connection to stop recieve messages from the server
        /// </summary>
        /// <param name="handler">The handler to unregister</param>
        /// <param name="messageType">The type of the message that the handler is registered to recieve (pass null for the catch all endpoint)</param>
        /// <returns>True if the handler was unregistered</returns>
        internal bool UnRegisterForMessage(MessageHandler handler, string messageType = null)
        {
            if (messageType == null)
            {
                Message -= handler;
            }
            else
            {
                // Removes whatever handler is registered for the type, even when it is not the one
                // passed in.
                lock (_registeredHandlers)
                {
                    return _registeredHandlers.Remove(messageType);
                }
            }
            return true;
        }

        /// <summary>
        /// Register a message handler to receive messages from the server for a particular
        /// overlay instance of a particular message type
        /// </summary>
        /// <param name="handler">The handler to called when the message is recieved from the server</param>
        /// <param name="overlayId">The id of the overlay the handler is interested in</param>
        /// <param name="messageType">The type of overlay message that is of interest to the handler</param>
        /// <returns>True if the handler was registered</returns>
        internal bool RegisterForOverlayMessage(MessageHandler handler, int overlayId, string messageType)
        {
            // Overlay ids of zero or below and null types are rejected, so those keys can never
            // match an incoming overlay event.
            if (overlayId > 0 && messageType != null)
            {
                Tuple<int, string> tuple = new Tuple<int, string>(overlayId, messageType);
                lock (_registeredOverlayHandlers)
                {
                    _registeredOverlayHandlers[tuple] = handler;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Un-register a message handler for a particular overlay instance
        /// </summary>
        /// <param name="handler">The handler tro unregister</param>
        /// <param name="overlayId">The id of the overlay that the handler is currently registered for</param>
        /// <param name="messageType">The type of overlay message that the handler is currently registered to recieve</param>
        /// <returns>True if the handler was unregistered</returns>
        internal bool UnRegisterForOverlayMessage(MessageHandler handler, int overlayId, string messageType)
        {
            // Removal goes by overlay id and type only; the handler argument is not compared.
            Tuple<int, string> tuple = new Tuple<int, string>(overlayId, messageType);
            lock (_registeredOverlayHandlers)
            {
                return _registeredOverlayHandlers.Remove(tuple);
            }
        }

        /// <summary>
        /// Handle connection state changes and try to establish communication
        /// with the VelleVio Board Server.
        /// </summary>
        /// <param name="state">The new connection state</param>
        private void OnConnectionStateChanged(ConnectionState state)
        {
            if (state == ConnectionState.ConnectionEstablished)
            {
                return;
            }
            else if (state == ConnectionState.Connected)
            {
                // Authenticate blocks for up to 5000 ms inside this callback. The reply must
                // therefore arrive through _commsClient_OnMessage while this call is still
                // waiting.
                Authenticate();
                // Released after authentication is attempted, so the constructor's wait covers
                // sign-in as well as the socket connect.
                connectWaitEvent.Set();
            }
            else if (state == ConnectionState.ConnectionBroken || state == ConnectionState.Failed)
            {
                _authToken = null;
                if (_commsClient != null)
                {
                    // Reconnects on every break or failure. The loop stops only when Shutdown
                    // changes the client state.
                    _commsClient.Connect();
                }
            }
            else
            {
                _authToken = null;
            }

            // Call the priority state change handler before any other connection state change handlers.
            if (ConnectionStateChangedPriority != null)
            {
                // Priority listeners always run before ordinary listeners. This ordering holds
                // even when authentication has just failed.
                ConnectionStateChangedPriority(state);
            }

            // Notify the clients of the state change
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(state);
            }
        }

        /// <summary>
        /// Indicates whether the connection is connected to the host machine
        /// </summary>
        internal bool Connected
        {
            get
            {
                if ((_commsClient == null) || (_commsClient.ConnectionState == ConnectionState.Shutdown))
                {
                    // Throws instead of returning false once shut down. Use ConnectionState when a
                    // state is needed without an exception.
                    throw new InvalidOperationException((_commsClient == null ? "Checking the connected state of a non-existant connection" : "Cannot access the Connected state of a VelleVioClient that has been shutdown."));
                }
                return _commsClient.ConnectionState == ConnectionState.Connected;
            }
        }

        /// <summary>
        /// Get the current connection state.
        /// </summary>
        internal ConnectionState ConnectionState
        {
            get
            {
                if (_commsClient == null)
                {
                    return ConnectionState.NotConnected;
                }
                else
                {
                    return this._commsClient.ConnectionState;
                }
            }
        }

        /// <summary>
        /// Call to shutdown the client. This should only be done when the client
        /// is no longer needed.
        /// </summary>
        internal void Shutdown()
        {
            shuttingDown = true;
            if (_commsClient != null)
            {
                _commsClient.Shutdown();
            }
            // Wakes the event thread at once so it sees shuttingDown, without waiting for the 2000
            // ms poll.
            _pendingMsgEvent.Set();
        }

        private bool Authenticate()
        {
            if (_commsClient != null)
            {
                // If we are connected Authenticate to the Board Server. Even if an error occurs with Authenticating
                // still notify the listenters of the change in connection state
                CommsMessage message = CommsMessageFactory.FromParams("Authenticate", null, "Key", _licenseKey != null ? _licenseKey : "");
                message.WaitForResponse = true;
                ResponseStatus status = SendMessageWithTimeout(message, 5000);
                if (status.Status == ResponseStatus.ResponseCode.OK)
                {
                    // Record the token in the Authentication response. This will be used in subsequent
                    // messages sent to the server.
                    _authToken = status.Message.ContainsKey("AuthToken") ? status.Message["AuthToken"] : null;
                    // A blank or whitespace token counts as a failed sign-in. _authToken stays
                    // null and later sends return Unauthorized.
                    if (string.IsNullOrWhiteSpace(_authToken))
                    {
                        _authToken = null;
                    }
                }
            }
            return _authToken != null;
        }

        /// <summary>
        /// Send a message to the VelleVio Board Server. When the message waits for a response
        /// the caller is blocked until the response arrives or the timeout expires.
        ///
        /// Although the timeout of the message is specifiable by the caller it is reccommended that timeout
        /// value used be a fairly small number to improve user experience.
        ///
        /// If the timeout occurs the connection is dropped and a failed status without a message is returned.
        /// </summary>
        /// <param name="message">The message to send</param>
        /// <param name="timeoutMs">The timeout in milliseconds for the response message after sending the request</param>
        /// <returns>The status of the request and the response message, if any</returns>
        internal ResponseStatus SendMessageWithTimeout(CommsMessage message, int timeoutMs = 5000)
        {
            // Check if the Authenticate request was successfull during connection setup
            if (_authToken == null && message.Type != "Authenticate")
            {
                // Returned without sending anything. Only Authenticate may go out before a token
                // exists.
                return new ResponseStatus() { Status = ResponseStatus.ResponseCode.Unauthorized, Message = null };
            }

            // Generate a message id
            int id = Interlocked.Increment(ref _nextMessageId);
            // Ids come from Interlocked.Increment, so the first id is 2 and concurrent senders
            // never share an id.
            message.SetId(id);
            message.AuthToken = _authToken;

            // Register an object to be signaled when the response for this message is received
            PendingResponse pending = null;
            if (message.WaitForResponse)
            {
                pending = new PendingResponse(timeoutMs);
                // Registered before sending, so a very fast reply still finds its pending entry.
                lock (_pendingResponses)
                {
                    _pendingResponses[id] = pending;
                }
            }

            // Send request
            _commsClient.SendMessage(message);

            // Wait for response
            CommsMessage responseMsg = null;
            ResponseStatus.ResponseCode status = ResponseStatus.ResponseCode.OK;
            if (pending != null)
            {
                // Blocks the caller for up to timeoutMs, using the value given to PendingResponse.
                if (pending.WaitForResponse())
                {
                    responseMsg = pending.Response;
                }
                else
                {
                    // timeout occurred
                    _commsClient.Disconnect();
                    status = ResponseStatus.ResponseCode.Fail;
                }
                // Removed whether or not a reply came. A reply that arrives later finds no entry
                // and is discarded.
                lock (_pendingResponses)
                {
                    _pendingResponses.Remove(id);
                }
            }

            // Messages sent without WaitForResponse report OK once SendMessage returns, with a
            // null Message.
            return new ResponseStatus() { Status = status, Message = responseMsg };
        }

        private void _commsClient_OnMessage(CommsMessage message)
        {
            CommsMessage msg = message as CommsMessage;
            if (msg != null)
            {
                if (msg.IsResponse)
                {
                    // send the response to the request sender that's waiting for it
                    PendingResponse pending = null;
                    // A reply for an id no longer waiting is dropped. It is not queued as an
                    // event.
                    lock (_pendingResponses)
                    {
                        _pendingResponses.TryGetValue(msg.ResponseId, out pending);
                    }
                    if (pending != null)
                    {
                        pending.SetResponse(msg);
                        return;
                    }
                }
                else
                {
                    lock (_msgQueue)
                    {
                        _msgQueue.Enqueue(msg);
                    }
                    // Events are only queued here, so slow handlers never stall the comms callback
                    // or delay replies to waiting senders.
                    _pendingMsgEvent.Set();
                }
            }
        }

        private void ProcessEvent(CommsMessage msg)
        {
            bool handled = false;
            string msgType = msg.Type;

            if (msgType == "OverlayEvent")
            {
                Tuple<int, string> overlayMsg = new Tuple<int, string>(msg.GetAsInt("OverlayId"), msg.SubType);
                // A handler for a specific overlay takes precedence. Its generic type handler and
                // the catch-all then do not see the message.
                MessageHandler overlayHandler = FindHandler(_registeredOverlayHandlers, overlayMsg);
                if (overlayHandler != null)
                {
                    handled = true;
                    overlayHandler(msg);
                }
            }

            if (!handled)
            {
                MessageHandler typeHandler = FindHandler(_registeredHandlers, msgType);
                if (typeHandler != null)
                {
                    handled = true;
                    typeHandler(msg);
                }
            }

            // If no handler was registered for this message fall back
            // to the catch all message type registered with a 'null' message type
            if (!handled && Message != null)
            {
                // The catch-all runs only when no specific handler matched.
                Message(msg);
            }
        }

        /// <summary>
        /// Reads a handler under the lock that registration takes, so a registration or removal
        /// on another thread cannot change the map during the lookup.
        /// </summary>
        private static MessageHandler FindHandler<TKey>(Dictionary<TKey, MessageHandler> handlers, TKey key)
        {
            MessageHandler handler;
            lock (handlers)
            {
                handlers.TryGetValue(key, out handler);
            }
            return handler;
        }

        /// <summary>
        /// EventPassingThread is the entry point of the thread that will be passing events to the clients.
        /// It will be blocked on the _pendingMsgEvent and wake up when incoming messages need to be passed
        /// on to clients.
        /// </summary>
        private void EventPassingThread()
        {
            while (!shuttingDown)
            {
                // Process all buffered messages
                while (_msgQueue.Count > 0)
                {
                    CommsMessage msg = null;
                    lock (_msgQueue)
                    {
                        msg = _msgQueue.Dequeue();
                    }
                    ProcessEvent(msg);
                }

                // Sleep until a new message has arrived then check again for more messages to process
                try
                {
                    // The 2000 ms timeout makes the loop recheck shuttingDown even if no signal
                    // ever arrives.
                    this._pendingMsgEvent.WaitOne(2000);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
