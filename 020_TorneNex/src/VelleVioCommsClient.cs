/*
 * Maintains a named-pipe connection to a local server and turns the bytes it receives into
 * CommsMessage objects. Connect starts one worker thread that sleeps on an event and tries to open
 * the pipe each time it is signalled. After a connection is made, reads chain one after another:
 * each completed read is split into whole XML messages for OnMessage, and then the next read
 * starts. Every state change goes through SetConnectionState to the handler given at construction.
 * _stateLock keeps a read that fails from being overwritten by the worker's move to Connected.
 * Shutdown stops the worker and closes the pipe.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows;
using TorneNex.Messages;

namespace TorneNex
{
    internal class VelleVioCommsClient
    {
        /// <summary>
        /// There is one pipe per Windows session; for example, session 1 gives "vellevio-1".
        /// </summary>
        private const String pipeNameFormat = "vellevio-{0}";
        private ICommunicationClient client;

        private CommsConnectionStateHandler _connectionStateHandler;

        private bool bShuttingDown;

        private Encoding encoder = new UTF8Encoding();
        private Thread _connectThread;
        /// <summary>
        /// Auto-reset, so each Set wakes the worker for exactly one connection attempt.
        /// </summary>
        private AutoResetEvent _connectThreadWaitEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set when the worker thread leaves its loop. Shutdown waits on this.
        /// </summary>
        private ManualResetEvent _connectThreadExitEvent = new ManualResetEvent(false);
        /// <summary>
        /// Kept so that Shutdown can give a pending write time to finish before the pipe closes.
        /// </summary>
        private IAsyncResult _lastWrite;
        private readonly object _stateLock = new object();

        internal delegate void CommsConnectionStateHandler(ConnectionState state);

        internal delegate void CommsMessageHandler(CommsMessage msg);

        internal ConnectionState
            ConnectionState { get; set; }

        /// <summary>
        /// Read buffer of 0x7fff (32767) bytes. A message longer than this arrives over several
        /// reads and is pieced together by messageReader.
        /// </summary>
        private byte[] dataBytes = new byte[0x7fff];
        private MessageReader messageReader = new MessageReader(null);

        internal event CommsMessageHandler OnMessage;

        internal VelleVioCommsClient(CommsConnectionStateHandler connectionStateHandler, ICommunicationClient client = null)
        {
            this._connectionStateHandler = connectionStateHandler;
            // The state is set before the client is stored, so the handler sees NotConnected as
            // soon as it is constructed.
            SetConnectionState(ConnectionState.NotConnected);
            this.client = client;
        }

        private void SetConnectionState(ConnectionState state)
        {
            // After a broken or failed connection, moving straight to Connected restarts the read
            // loop before the new state is stored.
            if (this.ConnectionState == ConnectionState.ConnectionBroken || this.ConnectionState == ConnectionState.Failed)
            {
                if (state == ConnectionState.Connected)
                {
                    ReadNextData();
                }
            }
            this.ConnectionState = state;
            if (_connectionStateHandler != null)
            {
                _connectionStateHandler(state);
            }
        }

        internal void Shutdown()
        {
            // The flag is set before the worker is woken, so the loop sees it and exits instead of
            // trying to connect again.
            bShuttingDown = true;
            _connectThreadWaitEvent.Set();
            try
            {
                // A message sent just before Shutdown (an add-in's "addinshuttingdown") may still
                // be being written; it gets up to 500 ms to reach the pipe before the pipe closes.
                if (_lastWrite != null)
                {
                    _lastWrite.AsyncWaitHandle.WaitOne(500);
                }
                // If client is already null, the resulting exception is caught below, and the
                // Shutdown state is still reported.
                client.Close();
                _connectThreadExitEvent.WaitOne(500);
            }
            catch (Exception)
            {
            }
            SetConnectionState(ConnectionState.Shutdown);
        }

        internal void Connect()
        {
            // Only one worker thread is ever created. Later calls just signal it to try connecting
            // again.
            if(_connectThread==null)
            {
                _connectThread = new Thread(connectThread);
                _connectThread.Start();
            }
            
            _connectThreadWaitEvent.Set();
        }

        internal void Disconnect()
        {
            // Does nothing once shutdown has begun. Otherwise it reports ConnectionBroken and
            // drops the pipe, so the next Connect builds a new one.
            if (!bShuttingDown)
            {
                SetConnectionState(ConnectionState.ConnectionBroken);
                if (client != null)
                {
                    client.Close();
                }
                client = null;
            }
        }

        private void connectThread()
        {
            try
            {
                while (!bShuttingDown)
                {
                    // The 5000 ms timeout only lets the loop check bShuttingDown again. A
                    // connection attempt happens only after a signal from Connect or Shutdown.
                    if (_connectThreadWaitEvent.WaitOne(5000))
                    {
                        if (this.ConnectionState != ConnectionState.Connected)
                        {
                            string pipeName = String.Format(pipeNameFormat, Process.GetCurrentProcess().SessionId);

                            if (client == null)
                            {
                                // The server name "." is the local machine. A fresh client is
                                // built after any earlier one was dropped.
                                client = new NamedPipeClient(".", 
                                                                pipeName, 
                                                                PipeDirection.InOut, 
                                                                PipeOptions.Asynchronous);
                            }

                            try
                            {
                                // Waits up to 2000 ms for the server. On failure the client is
                                // dropped and Failed is reported, and the worker waits for the
                                // next Connect signal.
                                client.Connect(2000);
                            }
                            catch (Exception)
                            {
                                client = null;
                                SetConnectionState(ConnectionState.Failed);
                                continue;
                            }

                            SetConnectionState(ConnectionState.ConnectionEstablished);
                            // The first read starts before Connected is reported. If BeginRead
                            // fails, the state is ConnectionBroken and Connected is skipped. The
                            // check and the change are one step under the state lock, so a read
                            // that breaks the pipe in between is not overwritten by Connected.
                            ReadNextData();

                            lock (_stateLock)
                            {
                                if (this.ConnectionState != ConnectionState.ConnectionBroken)
                                {
                                    SetConnectionState(ConnectionState.Connected);
                                }
                            }
                        }

                    }
                }
            }
            finally
            {
                _connectThreadExitEvent.Set();
            }

        }

        private void ReadNextData()
        {
            try
            {
                // The read completes on a pool thread through ProcessReadResult, which starts the
                // next read, so reads keep going until one fails or returns zero.
                client.BeginRead(dataBytes, 0, 0x7fff, ProcessReadResult, null);
            }
            catch (Exception )
            {
                if (client != null)
                {
                    client.Close();
                }
                SetConnectionState(ConnectionState.ConnectionBroken);
            }
        }

        private void ProcessReadResult(IAsyncResult result)
        {
            try
            {
                // EndRead returns the number of bytes read. Zero means the other end closed the
                // pipe.
                int n = client.EndRead(result);

                messageReader.AddData(dataBytes, n);

                if (n > 0)
                {
                    String xml;
                    // Every complete message in the buffer is taken out, as one read can hold
                    // several.
                    while (messageReader.GetCompleteMessage(out xml))
                    {
                        // Each message is parsed and delivered on its own. A parse or handler
                        // exception is swallowed, so one bad message does not stop the rest or
                        // break the connection.
                        if(xml!=null)
                        {
                            try
                            {
                                var m = CommsMessageFactory.FromXML(xml);

                                if (OnMessage != null)
                                {
                                    OnMessage(m);
                                }

                            }
                            catch (Exception )
                            {
                            }
                        }

                    }
                }
                else if(n == 0)
                {
                    // Under the lock, so a zero-byte read during connection setup is not
                    // overwritten by the worker's Connected.
                    lock (_stateLock)
                    {
                        SetConnectionState(ConnectionState.ConnectionBroken);
                    }
                    client.Close();
                    client = null;
                    return;
                }

                // Runs only after a successful, non-empty read, which keeps the read chain going.
                ReadNextData();
            }
            catch (Exception )
            {
                // Any failure in the read path marks the connection broken and drops the client,
                // which stops the read chain.
                lock (_stateLock)
                {
                    SetConnectionState(ConnectionState.ConnectionBroken);
                }
                if (client != null)
                {
                    client.Close();
                }
                client = null;
            }
        }

        private void ProcessWriteResult(IAsyncResult result)
        {
            try
            {
                client.EndWrite(result);
            }
            catch (Exception)
            {
                // A failed write marks the connection broken and drops the pipe so that a later
                // Connect starts a new one.
                SetConnectionState(ConnectionState.ConnectionBroken);
                if (client != null)
                {
                    client.Close();
                }
                client = null;
            }
        }

        internal void SendMessage(CommsMessage message)
        {
            if (message == null)
                return;

            try
            {
                string xmlString = message.ToXMLString();
                // This is a character count, not a byte count. For example, "é" is 1 character but
                // 2 UTF-8 bytes, so the buffer is sized with GetByteCount.
                int bytesInMsg = xmlString.Length;
                int bytesNeeded = encoder.GetByteCount(xmlString);
                byte[] msgData = new byte[bytesNeeded];

                encoder.GetBytes(xmlString, 0, bytesInMsg, msgData, 0);

                // The write is asynchronous, and ProcessWriteResult handles its completion.
                _lastWrite = client.BeginWrite(msgData, 0, msgData.Length, ProcessWriteResult,null);               
                client.Flush();
 
            }
            catch (Exception )
            {
                // If a send fails here, the pipe is dropped but no state change is reported.
                if (client != null)
                {
                    client.Close();
                }
                client = null;
            }
        }
    }
}
