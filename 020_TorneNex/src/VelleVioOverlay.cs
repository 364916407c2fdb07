/*
 * Client-side handle for one server overlay attached to a window. It turns IOverlay calls into
 * CommsMessages sent through a ClientConnection, addressed by overlay id or by attached window
 * handle, and most ink and viewport calls require ReadWrite access. Events are shared with the
 * server by subscriber count: the first handler added registers OnMessage and asks the server for
 * that event, and removing the last handler undoes both. OnMessage routes incoming messages by
 * subtype to those events or to the acetate handle. When the connection drops the overlay id is
 * cleared, and on reconnect DoReconnect finds the overlay again and replays its configuration and
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneNex.Messages;
using System.Windows;

namespace TorneNex
{
    class VelleVioOverlay : IOverlay, IOverlayEx
    {
        
        /// <summary>
        /// Server id of the overlay; 0 means there is none, which is the state after a disconnect
        /// until DoReconnect finds the overlay again.
        /// </summary>
        int _overlayId = 0;
        int _attachedHwnd = 0;
        /// <summary>
        /// Window reported by the AcetateCreated message; 0 while unknown, and HWND then falls back
        /// to the attached window.
        /// </summary>
        int _acetateHwnd = 0;
        ClientConnection _client = null;
        ConnectionState _currentConnectionState = ConnectionState.NotConnected;
        /// <summary>
        /// Stays ReadWrite unless the FindOverlayWindow message supplies an access level other than
        /// -1.
        /// </summary>
        OverlayAccessLevel _level = OverlayAccessLevel.ReadWrite;
        /// <summary>
        /// Options and viewport from the last Configure call, together with the last SetViewport
        /// call, kept so that DoReconnect can send them again.
        /// </summary>
        int _configOptions = 0;
        System.Windows.Rect _lastViewport = System.Windows.Rect.Empty;
        /// <summary>
        /// Set when a connection that was Connected is lost, so the next Connected state triggers
        /// DoReconnect; cleared once the overlay is found again.
        /// </summary>
        bool bReconnectRequired = false;


        /// <summary>
        /// Only a FindOverlayWindow message fills the ids; any other type, or a null message,
        /// leaves them at 0 and ends in the ArgumentException below.
        /// </summary>
        internal VelleVioOverlay(CommsMessage message, ClientConnection client)
        {
            if (message != null)
            {
                switch (message.Type)
                {
                    case "FindOverlayWindow":
                        _overlayId = message.GetAsInt("OverlayId");
                        _attachedHwnd = message.GetAsInt("HWND");
                        _acetateHwnd = message.GetAsInt("AcetateHWND");
                        int access = message.GetAsInt("AccessLevel");
                        if (access != -1)
                            _level = (OverlayAccessLevel)access;
                        // A negative acetate handle means there is none, so treat it as zero
                        if (_acetateHwnd < 0)
                            _acetateHwnd = 0;        
                        break;
                 }
            }
            // Both the overlay id and the attached handle must be positive; the acetate handle may
            // be missing.
            if ((_overlayId <= 0) || (_attachedHwnd <= 0))
                throw new ArgumentException("Cannot create a VelleVioOverlay from this message");

            _client = client;
            _client.ConnectionStateChangedPriority += new VelleVioCommsClient.CommsConnectionStateHandler(_client_ConnectionStateChanged);

            // Required so we can get the acetate hWnd
            _client.RegisterForOverlayMessage(OnMessage, _overlayId, "AcetateCreated");
            // Get the current value of the connection state, as we won't get informed
            // of any changes until the state changes again later.
            try
            {
                // If reading Connected throws, the state stays NotConnected.
                _currentConnectionState = _client.Connected ? ConnectionState.Connected : ConnectionState.NotConnected;
            }
            catch(Exception) {}

        }

        /// <summary>
        /// Undoes the AcetateCreated registration and the state handler added by the constructor,
        /// then drops the client. Calls that check for a null client afterwards return false, null
        /// or an empty list without sending anything.
        /// </summary>
        internal void Shutdown()
        {
            if (_client != null)
            {
                _client.UnRegisterForOverlayMessage(OnMessage, _overlayId, "AcetateCreated");
                _client.ConnectionStateChangedPriority -= new VelleVioCommsClient.CommsConnectionStateHandler(_client_ConnectionStateChanged);
            }
            _client = null;
        }

        #region IOverlay interface
        public int AttachedHWND
        {
            get { return _attachedHwnd; }
        }

        public int HWND
        {
            // Prefers the acetate window when one is known: with attached 100 and acetate 0 it
            // gives 100, and after AcetateCreated reports 200 it gives 200.
            get { return (_acetateHwnd == 0 ? _attachedHwnd : _acetateHwnd); }
        }

        public bool ReadOnly
        {
            get { return (_level == OverlayAccessLevel.ReadOnly); }
        }

        public bool Configure(OverlayOptions options, System.Windows.Rect viewport)
        {
            // A read-only overlay gets false without anything being sent; the int overload does no
            // access check of its own.
            if (_level == OverlayAccessLevel.ReadWrite)
                return Configure((int)options, viewport);
            return false;
        }

        public bool SetViewport(System.Windows.Rect viewport)
        {
            if (_level == OverlayAccessLevel.ReadWrite)
            {
                // Stored before any other check, so even a rejected or unsent viewport is the one
                // that a reconnect replays.
                _lastViewport = viewport;
                if (_client != null)
                {
                    // A negative Left or Top is refused without sending. Rect.Empty passes this
                    // test because its Left is positive infinity, and it is then sent with no
                    // Viewport entry.
                    if (viewport.Left < 0 || viewport.Top < 0)
                        return false;
                    var reqDict = new Dictionary<string, string>();
                    reqDict["Type"] = "OverlaySetViewport";
                    reqDict["HWND"] = _attachedHwnd.ToString();
                    // The viewport is sent as left, top, width and height: a Rect at (10,20) sized
                    // 300 by 200 yields the values 10, 20, 300 and 200 in that order.
                    if (!viewport.IsEmpty)
                        reqDict["Viewport"] = String.Format("{0},{1},{2},{3}", CommsMessage.ToString(viewport.Left), CommsMessage.ToString(viewport.Top), CommsMessage.ToString(viewport.Width), CommsMessage.ToString(viewport.Height));
                    // Send this message, and wait for a response
                    var msg = CommsMessageFactory.FromDataDictionary(reqDict);
                    msg.WaitForResponse = true; // We want to wait for a response
                    var response = _client.SendMessageWithTimeout(msg);
                    // The result is the Status flag in the reply; any response status other than
                    // Success gives false.
                    if (response.Status == ResponseStatus.Success)
                        return response.Message.GetAsBool("Status");
                }
            }
            return false;
        }
 
        /// <summary>
        /// Returns true as soon as the request is handed to the client; the reply is not checked.
        /// </summary>
        public bool ClearInk()
        {
            if ((_level == OverlayAccessLevel.ReadWrite) && (_client != null))
            {
                var reqDict = new Dictionary<string, string>();
                reqDict["Type"] = "ClearInk";
                reqDict["HWND"] = _attachedHwnd.ToString();
                // Send this message, and don't wait for a response
                var msg = CommsMessageFactory.FromDataDictionary(reqDict);
                msg.WaitForResponse = false; // We don't want to wait for a response
                var response = _client.SendMessageWithTimeout(msg);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs no write access. Returns the reply's Text value, or null when there is no client
        /// or the request does not succeed.
        /// </summary>
        public string GetTextForStrokes(List<int> strokes)
        {
            if (_client != null)
            {
                var msg = CommsMessageFactory.FromParams("OverlayRequest", "GetTextForStrokes", "OverlayId", _overlayId, "Strokes", CommsMessage.ToString(strokes));
                msg.WaitForResponse = true; // We want to wait for a response
                var response = _client.SendMessageWithTimeout(msg);
                if (response.Status == ResponseStatus.Success)
                    return response.Message["Text"];
            }
            return null;
        }

        /// <summary>
        /// Fetches the id list first and then each stroke with its own GetStroke request, so N
        /// strokes cost N + 1 round trips. A failed id request gives null, while having no client
        /// gives an empty list. A stroke whose own request fails is skipped rather than failing the
        /// whole call.
        /// </summary>
        public List<Stroke> GetAllStrokes()
        {
            var strokesList = new List<Stroke>();
            if (_client != null)
            {
                // We just want all the strokeIds
                var msg = CommsMessageFactory.FromParams("OverlayRequest", "GetAllStrokes", "OverlayId", _overlayId);
                msg.WaitForResponse = true; // We want to wait for a response
                var response = _client.SendMessageWithTimeout(msg);
                if (response.Status == ResponseStatus.Success)
                {
                    var ids = response.Message.GetIntList("Strokes");
                    if (ids != null)
                    {
                        foreach (var strokeId in ids)
                        {
                            var stroke = GetStroke(strokeId);
                            if (stroke != null)
                                strokesList.Add(stroke);
                        }
                    }
                }
                else
                {
                    // Error
                    return null;
                }
            }
            return strokesList;
        }

        /// <summary>
        /// Returns null for any reply that is not Success. Its only caller, GetAllStrokes, has
        /// already checked that _client is set.
        /// </summary>
        Stroke GetStroke(int strokeId)
        {
            var msg = CommsMessageFactory.FromParams("OverlayRequest", "GetStroke", "OverlayId", _overlayId, "StrokeId", strokeId);
            msg.WaitForResponse = true; // We want to wait for a response
            var response = _client.SendMessageWithTimeout(msg);
            if (response.Status == ResponseStatus.Success)
            {
                var stroke = TorneNex.Stroke.FromMessage(response.Message);
                if (stroke != null)
                    return stroke;
            }
            return null;
        }

        /// <summary>
        /// The reply is ignored, so the caller gets no sign of whether the strokes were removed.
        /// </summary>
        public void RemoveStrokes(List<int> strokes)
        {
            if ((_client != null) && (_level == OverlayAccessLevel.ReadWrite))
            {
                var msg = CommsMessageFactory.FromParams("OverlayRequest", "RemoveStrokes", "OverlayId", _overlayId, "Strokes", CommsMessage.ToString(strokes));
                _client.SendMessageWithTimeout(msg);
            }
        }

        public void AddStroke(Stroke stroke)
        {
            // The stroke's fields are added to the same message as the request. If AppendToMessage
            // refuses because the message already holds a StrokeId, nothing is sent.
            if ((_client != null) && (stroke != null) && (_level == OverlayAccessLevel.ReadWrite))
            {
                var msg = CommsMessageFactory.FromParams("OverlayRequest", "AddStroke", "OverlayId", _overlayId);
                if (stroke.AppendToMessage(msg))
                    _client.SendMessageWithTimeout(msg);
            }
        }


        /// <summary>
        /// Sends the same RemoveStrokes request as RemoveStrokes, with a one-element list.
        /// </summary>
        public void RemoveStroke(int strokeId)
        {
            if ((_client != null) && (_level == OverlayAccessLevel.ReadWrite))
            {
                var msg = CommsMessageFactory.FromParams("OverlayRequest", "RemoveStrokes", "OverlayId", _overlayId, "Strokes", CommsMessage.ToString(new int[] { strokeId }));
                _client.SendMessageWithTimeout(msg);
            }
        }

        /// <summary>
        /// Backing delegate for Closed; null means there are no subscribers, and the add and remove
        /// accessors test this to decide when to contact the server.
        /// </summary>
        event OverlayClosedHandler _closedEvent;
        public event OverlayClosedHandler Closed
        {
            // Flyweight the registration to the server as the .NET API registration doesn't maintain the same event reference
            // each time you register or unregister
            add
            {
                // Only the first subscriber triggers registration, because later ones find the
                // delegate already non-null.
                if(_closedEvent == null)
                {
                    _client.RegisterForOverlayMessage(OnMessage, _overlayId, "Closed");
                    SendEventMessage(true, "Closed");
                }
                _closedEvent += value;
            }
            remove
            {
                // The handler is removed first, so the check below can tell whether this was the
                // last subscriber.
                _closedEvent -= value;
                if (_closedEvent == null)
                {
                    _client.UnRegisterForOverlayMessage(OnMessage, _overlayId, "Closed");
                    SendEventMessage(false, "Closed");

                }
            }
        }

        /// <summary>
        /// Backing delegate for Stroke, using the same rule as _closedEvent: null means
        /// unsubscribed.
        /// </summary>
        event StrokeHandler _strokeEvent;
        public event StrokeHandler Stroke
        {
            // Flyweight the registration to the server as the .NET API registration doesn't maintain the same event reference
            // each time you register or unregister
            add
            {
                if (_strokeEvent == null)
                {
                    _client.RegisterForOverlayMessage(OnMessage, _overlayId, "Stroke");
                    SendEventMessage(true, "Stroke");
                }
                _strokeEvent += value;
            }
            remove
            {
                _strokeEvent -= value;
                if (_strokeEvent == null)
                {
                    _client.UnRegisterForOverlayMessage(OnMessage, _overlayId, "Stroke");
                    SendEventMessage(false, "Stroke");

                }
            }
        }

        /// <summary>
        /// The message type chooses between registering and unregistering, the subtype names the
        /// event, and the overlay id selects the overlay; the reply is ignored.
        /// </summary>
        private void SendEventMessage(bool bRegister, string eventName)
        {
            var msg = CommsMessageFactory.FromParams(bRegister ? "RegisterForOverlayEvent" : "UnRegisterForOverlayEvent", eventName, "OverlayId", _overlayId);
            _client.SendMessageWithTimeout(msg);
        }

        /// <summary>
        /// Backing delegate for StrokeGroup, using the same null-means-unsubscribed rule.
        /// </summary>
        event StrokeGroupHandler _strokeGroupEvent;
        public event StrokeGroupHandler StrokeGroup
        {
            // Flyweight the registration to the server as the .NET API registration doesn't maintain the same event reference
            // each time you register or unregister
            add
            {
                if (_strokeGroupEvent == null)
                {
                    _client.RegisterForOverlayMessage(OnMessage, _overlayId, "StrokeGroup");
                    SendEventMessage(true, "StrokeGroup");
                }
                _strokeGroupEvent += value;
            }
            remove
            {
                _strokeGroupEvent -= value;
                if (_strokeGroupEvent == null)
                {
                    _client.UnRegisterForOverlayMessage(OnMessage, _overlayId, "StrokeGroup");
                    SendEventMessage(false, "StrokeGroup");

                }
            }
        }

        /// <summary>
        /// Backing delegate for WriteOver, using the same null-means-unsubscribed rule.
        /// </summary>
        event WriteOverHandler _writeOverEvent;
        public event WriteOverHandler WriteOver
        {
            // Flyweight the registration to the server as the .NET API registration doesn't maintain the same event reference
            // each time you register or unregister
            add
            {
                if (_writeOverEvent == null)
                {
                    _client.RegisterForOverlayMessage(OnMessage, _overlayId, "WriteOver");
                    SendEventMessage(true, "WriteOver");

                }
                _writeOverEvent += value;
            }
            remove
            {
                _writeOverEvent -= value;
                if (_writeOverEvent == null)
                {
                    _client.UnRegisterForOverlayMessage(OnMessage, _overlayId, "WriteOver");
                    SendEventMessage(false, "WriteOver");

                }
            }
        }

        /// <summary>
        /// Backing delegate for Gesture, using the same null-means-unsubscribed rule.
        /// </summary>
        event GestureHandler _gesture;
        public event GestureHandler Gesture
        {
            // Flyweight the registration to the server as the .NET API registration doesn't maintain the same event reference
            // each time you register or unregister
            add
            {
                if (_gesture == null)
                {
                    _client.RegisterForOverlayMessage(OnMessage, _overlayId, "Gesture");
                    SendEventMessage(true, "Gesture");

                }
                _gesture += value;
            }
            remove
            {
                _gesture -= value;

                if (_gesture == null)
                {
                    _client.UnRegisterForOverlayMessage(OnMessage, _overlayId, "Gesture");
                    SendEventMessage(false, "Gesture");
                }
            }
        }

        public bool SetToolbarState(int tbState)
        {
            return SendToolbarMessage(tbState);
        }

        /// <summary>
        /// Fails without sending on a read-only overlay. A missing reply, a reply that is not
        /// Success, or a reply with no message all count as failure.
        /// </summary>
        private bool SendToolbarMessage(int tbState)
        {
            bool success = false;
            if (_level == OverlayAccessLevel.ReadWrite)
            {            
                var msg = CommsMessageFactory.FromParams("Toolbar", null, "HWND", _attachedHwnd, "ToolbarState", tbState);
                msg.WaitForResponse = true; // We want to wait for a response
                ResponseStatus response = _client.SendMessageWithTimeout(msg);
                if ((response != null) && (response.Status == ResponseStatus.Success) && (response.Message != null))
                    success = response.Message.GetAsBool("Status");
            }
            return success;
        }

        /// <summary>
        /// Addressed by the attached window handle, with no access check, unlike the ink and
        /// viewport calls.
        /// </summary>
        public void WindowRegistered(bool bWasRegistered)
        {
            // Send this message, and don't wait for a response
            var msg = CommsMessageFactory.FromParams("WindowRegistered", "WindowRegistered", "HWND", _attachedHwnd, "Register", CommsMessage.ToString(bWasRegistered));
            _client.SendMessageWithTimeout(msg);
        }

        /// <summary>
        /// The caller's subtype goes into the message unchanged, addressed by the attached window
        /// handle; there is no access check.
        /// </summary>
        public void SendOverlayMessage(string subtype)
        {
            var msg = CommsMessageFactory.FromParams("OverlayMessage", subtype, "HWND", _attachedHwnd);
            _client.SendMessageWithTimeout(msg);
        }
        #endregion

        /// <summary>
        /// Sends the add-in's process id together with the attached window handle; no reply is
        /// read.
        /// </summary>
        public void RegisterAddin(int processId)
        {
            var msg = CommsMessageFactory.FromParams("RegisterAddin", null, "ProcessID", processId, "HWND", _attachedHwnd);
            _client.SendMessageWithTimeout(msg);
        }

        /// <summary>
        /// Options and viewport are stored before anything else, even when there is no client, so a
        /// later reconnect replays the latest values. Unlike SetViewport, this sends a negative
        /// viewport as given, and it sends an empty one with no Viewport entry.
        /// </summary>
        public bool Configure(int options, System.Windows.Rect viewport)
        {
            _configOptions = options;
            _lastViewport = viewport;
            if (_client != null)
            {
                var reqDict = new Dictionary<string, string>();
                reqDict["Type"] = "ConfigureOverlay";
                reqDict["HWND"] = _attachedHwnd.ToString();
                reqDict["Opts"] = CommsMessage.ToString(options);
                if (!viewport.IsEmpty)
                    reqDict["Viewport"] = String.Format("{0},{1},{2},{3}", CommsMessage.ToString(viewport.Left), CommsMessage.ToString(viewport.Top), CommsMessage.ToString(viewport.Width), CommsMessage.ToString(viewport.Height));
                // Send this message, and wait for a response
                var msg = CommsMessageFactory.FromDataDictionary(reqDict);
                msg.WaitForResponse = true; // We want to wait for a response
                var response = _client.SendMessageWithTimeout(msg);
                if (response.Status == ResponseStatus.Success)
                    return response.Message.GetAsBool("Status");
            }
            return false;
        }
 
        
        /// <summary>
        /// Pairs with EndGroup: this sends ForceGrouping true, and EndGroup sends false.
        /// </summary>
        public void StartGroup()
        {
            // Send this message, and don't wait for a response
            var msg = CommsMessageFactory.FromParams("OverlayGroupingState", null, "HWND", _attachedHwnd, "ForceGrouping", CommsMessage.ToString(true));
            _client.SendMessageWithTimeout(msg);
        }

        public void EndGroup()
        {
            // Send this message, and don't wait for a response
            var msg = CommsMessageFactory.FromParams("OverlayGroupingState", null, "HWND", _attachedHwnd, "ForceGrouping", CommsMessage.ToString(false));
            _client.SendMessageWithTimeout(msg);
        }

        /// <summary>
        /// Pairs with EnablePointFiltering: it sends the same message with the flag set to false.
        /// </summary>
        public void DisablePointFiltering()
        {
            // Send this message, and don't wait for a response
            var msg = CommsMessageFactory.FromParams("PointFiltering", null, "HWND", _attachedHwnd, "EnablePointFiltering", CommsMessage.ToString(false));
            _client.SendMessageWithTimeout(msg);
        }

        public void EnablePointFiltering()
        {
            // Send this message, and don't wait for a response
            var msg = CommsMessageFactory.FromParams("PointFiltering", null, "HWND", _attachedHwnd, "EnablePointFiltering", CommsMessage.ToString(true));
            _client.SendMessageWithTimeout(msg);
        }


        /// <summary>
        /// Called by the client for each subtype registered for this overlay; an unknown or missing
        /// subtype is ignored. Stroke and StrokeGroup messages are parsed only when someone is
        /// subscribed.
        /// </summary>
        private void OnMessage(CommsMessage msg)
        {
            if ((msg != null) && (msg.SubType != null))
            {
                switch (msg.SubType)
                {
                    case "Closed":
                        if (_closedEvent != null)
                        {
                            _closedEvent(this);
                        }
                        break;

                    case "Stroke":
                        if (_strokeEvent != null)
                        {
                            var stroke = TorneNex.Stroke.FromMessage(msg);
                            _strokeEvent(stroke);
                        }
                        break;

                    case "StrokeGroup":
                        if (_strokeGroupEvent != null)
                        {
                            var group = TorneNex.StrokeGroup.FromMessage(msg);
                            _strokeGroupEvent(group);
                        }
                        break;

                    case "WriteOver":
                        if (_writeOverEvent != null)
                            _writeOverEvent(_overlayId, msg.GetAsBool("WriteOver"));
                        break;

                    case "Gesture":
                        if (_gesture != null)
                            _gesture(msg["GestureType"], msg.GetAsPoint("StartPoint"), msg.GetAsPoint("EndPoint"));
                        break;

                    case "AcetateCreated":
                        // A message with no AcetateHWND key resets the handle to 0, so HWND falls
                        // back to the attached window.
                        _acetateHwnd = msg.ContainsKey("AcetateHWND") ? msg.GetAsIntPtr("AcetateHWND").ToInt32() : 0;
                        break;

                    default:
                        break;
                }
            }
        }
        

        /// <summary>
        /// Acts in two cases. Losing a connection that was Connected drops the overlay, and
        /// becoming Connected after such a loss starts DoReconnect; other changes are ignored.
        /// </summary>
        void _client_ConnectionStateChanged(ConnectionState state)
        {
            if (_currentConnectionState == ConnectionState.Connected && state != ConnectionState.Connected)
            {
                // We're disconnected from the server, and the overlay is invalid
                bReconnectRequired = true;
                // Client registrations are keyed by overlay id, so they are removed under the old
                // id before it is cleared to 0.
                if (_overlayId > 0)
                    UpdateClientRegistrations(false);
                _overlayId = 0;
            }
            else if (state == ConnectionState.Connected && bReconnectRequired)
            {
                // Attempt to reconnect with up to 5 goes...
                DoReconnect();
            }
        }

        /// <summary>
        /// Returns whether the overlay was found within the tries.
        /// </summary>
        private bool DoReconnect()
        {
            bool success = false;
            for (int i = 0; i < 5; i++)
            {
                // Looks up the overlay again for the same window and access level; the reply can
                // carry a new overlay id and window handle.
                var response = VelleVioClient.FindOverlayForWindow(_client, new IntPtr(_attachedHwnd), _level, true);
                // we've got a response, sort it out
                if ((response != null) && (response.Type == "FindOverlayWindow"))
                {
                    _overlayId = response.GetAsInt("OverlayId");
                    _attachedHwnd = response.GetAsInt("HWND");
                }

                // Success is judged by the id alone, which the disconnect set to 0, so a reply
                // without a positive id counts as a failed try.
                if (_overlayId > 0)
                {
                    success = true;
                    bReconnectRequired = false;
                    break;
                }

                // Waits 200 ms after each failed try, so five failures take about one second and
                // end with bReconnectRequired still set.
                System.Threading.Thread.Sleep(200);
            }

            // Replays state only on success. Configure goes first so the overlay is set up before
            // the event subscriptions are restored. Client-side message registrations are made
            // again under the new overlay id, then the server-side requests are resent.
            if (_overlayId > 0)
            {
                UpdateClientRegistrations(true);
                // Reconfigure the overlay with the state it was
                Configure(this._configOptions, this._lastViewport);

                // Check if we're registered for any events, and request them
                foreach (string name in SubscribedEvents())
                    SendEventMessage(true, name);
            }

            return success;
        }

        /// <summary>
        /// The overlay events that have subscribers, in the order they are requested again after
        /// a reconnect.
        /// </summary>
        private List<string> SubscribedEvents()
        {
            // Gesture is listed before WriteOver here, which differs from the order in which the
            // events are declared.
            var names = new List<string>();
            if (_closedEvent != null) names.Add("Closed");
            if (_strokeEvent != null) names.Add("Stroke");
            if (_strokeGroupEvent != null) names.Add("StrokeGroup");
            if (_gesture != null) names.Add("Gesture");
            if (_writeOverEvent != null) names.Add("WriteOver");
            return names;
        }

        /// <summary>
        /// Adds or removes the client-side OnMessage registration for each subscribed event under
        /// the current _overlayId.
        /// </summary>
        private void UpdateClientRegistrations(bool bRegister)
        {
            var names = SubscribedEvents();
            // AcetateCreated comes first and is included regardless of subscribers, matching the
            // constructor's unconditional registration.
            names.Insert(0, "AcetateCreated");
            foreach (var name in names)
            {
                if (bRegister)
                    _client.RegisterForOverlayMessage(OnMessage, _overlayId, name);
                else
                    _client.UnRegisterForOverlayMessage(OnMessage, _overlayId, name);
            }
        }
    }
}
