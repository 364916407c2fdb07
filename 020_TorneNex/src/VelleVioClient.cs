/*
 * Wraps a pipe connection in a client that checks a license key, reports a connected/disconnected
 * flag to subscribers, and sends window-targeted requests. Init builds the ClientConnection and
 * forwards its state changes through _connection_ConnectionStateChanged to the public
 * ConnectionStatusChange event. Overlay lookups send a FindOverlayWindow request and wait up to
 * 5000 ms for the reply, then wrap the returned message in a VelleVioOverlay. The nested
 * VelleVioClientEx shares the client's connection and private _Message event, and registers with
 * the connection for "OverlayMessage" only while that event has subscribers.
 */
using System;
using System.Windows.Threading;
using System.Collections.Generic;
using TorneNex.Messages;
using System.Security;
using System.Security.Permissions;

namespace TorneNex
{
    public class VelleVioClient
    {
        #region Private Members
        private ClientConnection _connection;

        private event ConnectionStatusChangeHandler _connectionStatusChangeEvent;
        #endregion

        public VelleVioClient(string licenseKey)
        {
            Init(licenseKey, null);
        }

        internal VelleVioClient(string licenseKey, ICommunicationClient pipeClient)
        {
            Init(licenseKey, pipeClient);
        }

        /// <summary>
        /// The caller's key is only checked here; the connection itself is always given the fixed
        /// string "VALIDKEY".
        /// </summary>
        private void Init(string licenseKey, ICommunicationClient pipeClient)
        {
            if (!IsValidKey(licenseKey))
                throw new LicenseException("Invalid Key Specified");

            _connection = new ClientConnection("VALIDKEY", pipeClient);
            _connection.ConnectionStateChanged += _connection_ConnectionStateChanged;

            _clientEx = new VelleVioClientEx(this);
        }

        public event ConnectionStatusChangeHandler ConnectionStatusChange
        {
            add
            {
                // After the handler is added, the event is raised at once with the current state,
                // so a new subscriber learns the status without waiting for a change. Every
                // existing subscriber is called again as well.
                _connectionStatusChangeEvent += value;
                _connection_ConnectionStateChanged(_connection.ConnectionState);
            }

            remove
            {
                _connectionStatusChangeEvent -= value;
            }
        }

        public void Shutdown()
        {
            _connection.ConnectionStateChanged -= _connection_ConnectionStateChanged;
            _connection.Shutdown();
        }

        public bool Connected
        {
            get
            {
                try
                {
                    return (_connection != null && _connection.Connected);
                }
                catch (System.InvalidOperationException)
                {
                    // This could be thrown if the UI dispatcher is shutting down.
                    return false;
                }
            }
        }

        /// <summary>
        /// Always asks the server to create the overlay if none exists. Returns null when not
        /// connected, when the reply is missing or has a non-zero status, or when the overlay
        /// constructor rejects the reply.
        /// </summary>
        public IOverlay CreateOverlayForWindow(IntPtr hWnd, OverlayAccessLevel level)
        {
            IOverlay overlay = FindOverlayForWindow(hWnd, level, true);
            return overlay;
        }

        public IOverlayEx GetOverlayEx(IOverlay overlay)
        {
            // A null overlay passes through as null; an overlay that does not implement IOverlayEx
            // throws InvalidCastException.
            return (IOverlayEx)overlay;
        }

        public void InkDisable(IntPtr hWnd)
        {
            // The window handle goes out as its decimal string form. WaitForResponse is false, so
            // nothing waits for a reply.
            CommsMessage m = CommsMessageFactory.FromParams("InkDisable", null, "HWND", hWnd.ToString());
            m.WaitForResponse = false;
            _connection.SendMessageWithTimeout(m, 5000);
        }

        public void InkEnable(IntPtr hWnd)
        {
            CommsMessage m = CommsMessageFactory.FromParams("InkEnable", null, "HWND", hWnd.ToString());
            m.WaitForResponse = false;
            _connection.SendMessageWithTimeout(m, 5000);
        }

        internal static CommsMessage FindOverlayForWindow(ClientConnection connection, IntPtr hWnd, OverlayAccessLevel level, bool forceCreate)
        {
            // A reply counts only when its status is 0 and it carries a message; any other reply
            // gives null.
            ResponseStatus response = connection.SendMessageWithTimeout(CreateFindOverlayWindowMessage(hWnd, level, forceCreate), 5000);
            if (response.Status == 0 && response.Message != null)
            {
                return response.Message;
            }
            return null;
        }

        #region Private methods
        private void _connection_ConnectionStateChanged(ConnectionState state)
        {
            // Only Connected maps to true; every other state, including ConnectionEstablished, is
            // reported as false.
            if (_connectionStatusChangeEvent != null)
                _connectionStatusChangeEvent(state == ConnectionState.Connected);
        }

        private bool IsValidKey(string key)
        {
            // For example, "VALID-01" passes, while "valid-01", "" and null are rejected.
            return !String.IsNullOrEmpty(key) && key.StartsWith("VALID");
        }
        #endregion

        private VelleVioClientEx _clientEx;
        public IVelleVioClientEx GetVelleVioClientEx()
        {
            return _clientEx;
        }

        private void MessageHandler(CommsMessage msg)
        {
            // Only "OverlayMessage" is forwarded to _Message, along with its subtype and a copy of
            // its data; every other type is dropped.
            switch(msg.Type)
            {
                case "OverlayMessage":
                    if (_Message != null)
                    {
                        _Message("OverlayMessage", msg.SubType, msg.CopyData());
                    }
                    break;
                default:
                    break;
            }
        }

        internal VelleVioOverlay FindOverlayForWindow(IntPtr hWnd, OverlayAccessLevel level, bool forceCreate = false)
        {
            VelleVioOverlay overlay = null;

            // Nothing is sent while disconnected. An ArgumentException from the overlay
            // constructor is swallowed, so a bad reply gives null instead of an exception.
            if (_connection.Connected)
            {
                CommsMessage msg = FindOverlayForWindow(_connection, hWnd, level, forceCreate);
                if (msg != null)
                {
                    try
                    {
                        overlay = new VelleVioOverlay(msg, _connection);
                    }
                    catch (System.ArgumentException)
                    {
                    }
                }
            }

            return overlay;
        } 

        public delegate void OnMessageHandler(string type, string subtype, Dictionary<string, string> msgData);
        private event OnMessageHandler _Message;
        private static CommsMessage CreateFindOverlayWindowMessage(IntPtr hWnd, OverlayAccessLevel level, bool forceCreate)
        {
            CommsMessage m;
            // The access level goes out as its integer value. WaitForResponse is true because the
            // caller needs the reply's overlay data.
            m = CommsMessageFactory.FromParams("FindOverlayWindow", null, "HWND", hWnd.ToString(), "ForceCreate", CommsMessage.ToString(forceCreate), "AccessLevel", CommsMessage.ToString((int)level));
            m.WaitForResponse = true;
            return m;
        }

        internal class VelleVioClientEx : IVelleVioClientEx
        {
            private VelleVioClient _client;
            
            internal VelleVioClientEx(VelleVioClient client)
            {
                _client = client;
            }

            public void SendSettingsMessage(String settingType)
            {
                CommsMessage m = CommsMessageFactory.FromParams("SettingUpdated", settingType);
                // Unlike the Ink calls, this does not change the factory's WaitForResponse
                // setting.
                _client._connection.SendMessageWithTimeout(m, 5000);
            }

            public event OnMessageHandler Message
            {
                add
                {
                    // The null check has to come before the handler is added. Registration happens
                    // only for the first subscriber, so the connection never holds MessageHandler
                    // twice.
                    if(_client._Message == null)
                        _client._connection.RegisterForMessage(_client.MessageHandler, "OverlayMessage");
                    _client._Message += value;
                }

                remove
                {
                    _client._Message -= value;
                    // Unregisters only once the last subscriber has left.
                    if (_client._Message == null)
                        _client._connection.UnRegisterForMessage(_client.MessageHandler, "OverlayMessage");
                }
            }

            public IOverlay FindOverlayForWindow(IntPtr hWnd, OverlayAccessLevel level, bool forceCreate = false)
            {
                 return _client.FindOverlayForWindow(hWnd, level, forceCreate);
            }
        }
    }
}
