using System;
using System.Collections.Generic;
using System.Windows;
using TorneNex.Messages;
using LorlaLia;
using VellaNia;

namespace VelleVio
{
    /// <summary>
    /// Subscribes to one overlay's events on behalf of a single client connection and relays each
    /// event to that client as an OverlayEvent message carrying this overlay's id.
    /// </summary>
    class OverlayEventSender
    {
        //The instance we are communicating with
        CommsServerInstance _instance = null;

        //The identifier for the overlay we're watching
        IntPtr _overlayId = IntPtr.Zero;

        //The overlay that we're watching
        SMARTDefaultOverlay _overlay = null;

        //If we have any attached events, the instance shouldn't go away
        int attachedEventCount = 0;
        
        //The permission level for this connection
        TorneNex.OverlayAccessLevel _level;

        /// <summary>
        /// Creates a new overlay event sender
        /// </summary>
        /// <param name="overlay">The overlay window we're listening to</param>
        public OverlayEventSender(IntPtr overlayId, SMARTDefaultOverlay overlay, CommsServerInstance instance, TorneNex.OverlayAccessLevel level)
        {
            _overlayId = overlayId;
            this._overlay = overlay;
            this._instance = instance;
            _level = level;
        }

        /// <summary>
        /// True iff we have events that are currently live
        /// </summary>
        public bool HasAttachedEvent
        {
            // Only tells whether the count is above zero; UnListenForEvent can drive the count
            // negative, which also reads as false here.
            get { return attachedEventCount > 0; }
        }

        /// <summary>
        /// The instance associated with this sender
        /// </summary>
        public CommsServerInstance Sender
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gets the access level for this connection
        /// </summary>
        public TorneNex.OverlayAccessLevel Level
        {
            get { return _level; }
        }

        /// <summary>
        /// Sets up forwarding of events
        /// </summary>
        /// <param name="eventName">The name of the event to listen for</param>
        /// <returns>True if the event was valid or false if invalid</returns>
        public bool ListenForEvent(string eventName)
        {
            // Unknown names fall through the switch and leave this false, with no subscription and
            // no change to the count.
            bool valid = false;

            switch (eventName)
            {
                case "StrokeGroup":
                    attachedEventCount++;
                    _overlay.Group += new GroupCompleteIdHandler(_overlay_Group);
                    valid = true;
                    break;
                case "WriteOver":
                    // Write-over exists only on the Office overlay; for any other overlay this
                    // case subscribes nothing, leaves the count alone and reports the name as
                    // invalid.
                    PrinoVia.OfficeOverlay officeOverlay = _overlay as PrinoVia.OfficeOverlay;
                    if (officeOverlay != null)
                    {
                        officeOverlay.WriteOverEnabled += new PrinoVia.WriteOverEnabledHandler(OverlayEventSender_WriteOverEnabled);
                        attachedEventCount++;
                        valid = true;
                    }
                    break;
                case "Gesture":
                    attachedEventCount++;
                    _overlay.Gesture += new GestureHandler(_overlay_Gesture);
                    valid = true;
                    break;
                case "Stroke":
                    attachedEventCount++;
                    _overlay.Stroke += new StrokeHandler(_overlay_Stroke);
                    valid = true;
                    break;
                case "Closed":
                    attachedEventCount++;
                    _overlay.Closing += new OverlayClosingHandler(_overlay_Closing);
                    valid = true;
                    break;
                case "AcetateCreated":
                    attachedEventCount++;
                    _overlay.AcetateCreated += new EventHandler(_overlay_AcetateCreated);
                    valid = true;
                    break;
            }

            return valid;
        }

        /// <summary>
        /// Stops the passing of a specific event
        /// </summary>
        /// <param name="eventName">The name of the event that we can stop listening for</param>
        /// <returns>True if the event was valid or false if invalid</returns>
        public bool UnListenForEvent(string eventName)
        {
            // Each recognised name decrements the count even when no handler was attached, because
            // removing a delegate that was never added is a no-op.
            bool valid = false;

            switch (eventName)
            {
                case "StrokeGroup":
                    // Removal works with a new delegate instance because delegates that wrap the
                    // same method on the same target compare equal.
                    _overlay.Group -= new GroupCompleteIdHandler(_overlay_Group);
                    attachedEventCount--;
                    valid = true;
                    break;
                case "WriteOver":
                    PrinoVia.OfficeOverlay officeOverlay = _overlay as PrinoVia.OfficeOverlay;
                    if (officeOverlay != null)
                    {
                        officeOverlay.WriteOverEnabled -= new PrinoVia.WriteOverEnabledHandler(OverlayEventSender_WriteOverEnabled);
                        attachedEventCount--;
                        valid = true;
                    }
                    break;
                case "Gesture":
                    _overlay.Gesture -= new GestureHandler(_overlay_Gesture);
                    attachedEventCount--;
                    valid = true;
                    break;
                case "Stroke":
                    _overlay.Stroke -= new StrokeHandler(_overlay_Stroke);
                    attachedEventCount--;
                    valid = true;
                    break;
                case "Closed":
                    _overlay.Closing -= new OverlayClosingHandler(_overlay_Closing);
                    attachedEventCount--;
                    valid = true;
                    break;
                case "AcetateCreated":
                    _overlay.AcetateCreated -= new EventHandler(_overlay_AcetateCreated);
                    attachedEventCount--;
                    valid = true;
                    break;
            }

            return valid;
        }

        /// <summary>
        /// Messages the client and disconnects the events of the closing overlay
        /// </summary>
        void _overlay_Closing()
        {
            //Tell the client that we're closing
            CommsMessage message = CommsMessageFactory.FromParams(CommsMessage.MessageType.OverlayEvent,
                "Closed", "OverlayId", _overlayId);
            // The message goes out before the handlers are removed, so the client hears about the
            // close even though this handler is itself detached during the call.
            _instance.SendMessage(message);

            //Unsubscribe the events
            DisconnectEvents();
        }

        /// <summary>
        /// Cleans up the connected events
        /// </summary>
        internal void DisconnectEvents()
        {
            //Then unsubscribe the actual events
            UnListenForEvent("StrokeGroup");
            // Every known name is unsubscribed whether or not it was listened for, so after this
            // call the count can be below zero.
            UnListenForEvent("WriteOver");
            UnListenForEvent("Gesture");
            UnListenForEvent("Stroke");
            UnListenForEvent("Closed");
            UnListenForEvent("AcetateCreated");
        }

        /// <summary>
        /// Passes along a stroke to the other application
        /// </summary>
        /// <param name="stroke">The in-progress stroke object</param>
        void _overlay_Stroke(InkBase stroke)
        {
            CommsMessage message = CommsMessageFactory.FromParams(CommsMessage.MessageType.OverlayEvent,
                "Stroke", "OverlayId", _overlayId);

            // Looks up the stroke's group at send time so the client can tie this stroke to a
            // later StrokeGroup message.
            int groupID = _overlay.GetGroupForStroke(stroke);

            InkPipeComms.AddStrokeParams(message, stroke, groupID);

            _instance.SendMessage(message);
        }

        /// <summary>
        /// Passes along a completed group of strokes
        /// </summary>
        /// <param name="strokes">The strokes in the completed group</param>
        void _overlay_Group(List<int> strokes)
        {
            // The group id is always sent as -1; the client gets only the list of stroke ids in
            // the group.
            CommsMessage message = CommsMessageFactory.FromParams(CommsMessage.MessageType.OverlayEvent,
                "StrokeGroup", "OverlayId", _overlayId,
                "GroupId", -1,
                "Strokes", CommsMessage.ToString(strokes));

            _instance.SendMessage(message);
        }

        void OverlayEventSender_WriteOverEnabled(bool bVelleVioEnabled)
        {
            // The key "WriteOver" appears both as the event name and as the parameter that carries
            // the enabled flag.
            CommsMessage message = CommsMessageFactory.FromParams(CommsMessage.MessageType.OverlayEvent,
                "WriteOver", "OverlayId", _overlayId,
                "WriteOver", CommsMessage.ToString(bVelleVioEnabled));

            _instance.SendMessage(message);
        }

        /// <summary>
        /// Sends a gesture across the wire
        /// </summary>
        /// <param name="gestureType">The type of gesture to pass</param>
        /// <param name="ptStart">The start location of the gesture</param>
        /// <param name="ptEnd">The end location of the gesture</param>
        void _overlay_Gesture(DraveZo.GestureType gestureType, Point ptStart, Point ptEnd)
        {
            CommsMessage message = CommsMessageFactory.FromParams(CommsMessage.MessageType.OverlayEvent,
                "Gesture", "OverlayId", _overlayId,
                "GestureType", gestureType.ToString(),
                "StartPoint", CommsMessage.ToString(ptStart),
                "EndPoint", CommsMessage.ToString(ptEnd));

            _instance.SendMessage(message);
        }

        /// <summary>
        /// Sends acetate creation notification across the wire
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The event arguments</param>
        void _overlay_AcetateCreated(object sender, EventArgs e)
        {
            CommsMessage message = CommsMessageFactory.FromParams(CommsMessage.MessageType.OverlayEvent,
                "AcetateCreated",
                "OverlayId", _overlayId,
                "AcetateHWND", _overlay.AcetateHWND);

            _instance.SendMessage(message);
        }

        /// <summary>
        /// Updates the Access Level
        /// </summary>
        /// <param name="allowedLevel">The new access level</param>
        internal void UpdateLevel(TorneNex.OverlayAccessLevel allowedLevel)
        {
            // Only the stored value changes; handlers that are already attached stay subscribed
            // whatever the new level allows.
            _level = allowedLevel;
        }
    }
}
