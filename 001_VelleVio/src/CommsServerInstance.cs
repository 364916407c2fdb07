/*
 * Runs one side of a named-pipe channel on a background thread. The pipe name comes from the
 * application session id, and the thread blocks until a client connects. A chain of asynchronous
 * reads then feeds bytes into a MessageReader and raises MessageReceived for each complete
 * message, while outgoing messages are serialized to XML, UTF-8 encoded and written
 * asynchronously. ServerStatusChanged reports Waiting at start, Connected after a connection, and
 * Closing once reading and writing are both marked closed or an exception ends the thread.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using DraveZo;
using TorneNex;
using TorneNex.Messages;

namespace VelleVio
{
  internal class CommsServerInstance 
  {
    /// <summary>
    /// The slot is filled with App.ApplicationSessionId, so each session listens on its own pipe
    /// name.
    /// </summary>
    private const string pipeNameFormat = "vellevio-{0}";

    /// <summary>
    /// Passed as the maximum server instance count, so up to 16 servers may share one pipe name.
    /// </summary>
    internal const int MaxInstances = 16;

    /// <summary>
    /// Both events are manual-reset and serverThread waits on both, so the connection is torn down
    /// only after reading and writing have each been marked closed.
    /// </summary>
    internal ManualResetEvent readClosedEvent;

    internal ManualResetEvent writeClosedEvent;

    internal event ServerStatusChangeHandler ServerStatusChanged;

    internal event MessageRecvHandler MessageReceived;

    internal string AuthToken { get; set; }

    private UTF8Encoding encoder = new UTF8Encoding();

    /// <summary>
    /// Keeps leftover bytes between reads, so a message split across reads is returned only once
    /// complete.
    /// </summary>
    private MessageReader messageReader = new MessageReader(null);

    internal CommsServerInstance()
    {
      readClosedEvent = new ManualResetEvent(false);
      writeClosedEvent = new ManualResetEvent(false);
    }

    internal void StartInstance()
    {
      Thread thread = new Thread(serverThread);
      thread.IsBackground = true;
      thread.Start();
    }

    internal void SendMessage(CommsMessage message)
    {
      try
      {
        string messageString;
        if (message != null)
        {
          messageString = message.ToXMLString();
        }
        else
        {
          // A null message sends CommsMessage.Default instead; the read-closing paths rely on this
          // by passing null.
          messageString = CommsMessage.Default.ToXMLString();
        }
        int cchars = messageString.Length;
        int cbytes = encoder.GetByteCount(messageString);

        byte[] data = new byte[cbytes];

        Logger.Log(LogLevel.Debug, "CommsServerInstance:SendMessage", "Starting Async Write: {0}", messageString);

        encoder.GetBytes(messageString, 0, cchars, data, 0);

        // _pipeServer is null before serverThread assigns it and after a write failure; in those
        // cases the encoded message is silently dropped.
        if (_pipeServer != null)
        {
          _pipeServer.BeginWrite(data, 0, data.Length, WriteCallback, null);
          _pipeServer.Flush();
        }
      }
      catch (Exception)
      {
        // Any failure marks writing closed, which lets serverThread leave its wait once reading is
        // closed too.
        _pipeServer = null;
        writeClosedEvent.Set();
      }
    }


    internal NamedPipeServerStream _pipeServer;


    internal enum ServerState 
    {
      Waiting,
      Connected,
      Closing
    }

    ServerState _state;
    public ServerState State
    {
      get
      {
        return _state;
      }
    }


    private void serverThread()
    {
      // let's fire off a waiting state
      if (ServerStatusChanged != null)
      {
        ServerStatusChanged(this, ServerState.Waiting);
      }

      string uniquePipeName = string.Format(pipeNameFormat, App.ApplicationSessionId);

      try
      {
        using (NamedPipeServerStream pipeServer = new NamedPipeServerStream(uniquePipeName, PipeDirection.InOut, MaxInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
        {
          _pipeServer = pipeServer;

          Logger.Log(LogLevel.Debug, "CommsServerInstance:serverThread", "Waiting for a connection");

          pipeServer.WaitForConnection();
      

          Logger.Log(LogLevel.Debug, "CommsServerInstance:serverThread", "Connection recv'd");

          _state = ServerState.Connected;

          SendState();

          StartReadOperation();

          WaitHandle.WaitAll(new WaitHandle[] { readClosedEvent, writeClosedEvent });

          Thread.Sleep(200);
        }
      }
      catch (Exception)
      {
      }

      // Also reached through the empty catch, so a failure to create the pipe or to connect still
      // reports Closing.
      _state = ServerState.Closing;

      SendState();
    }



    private void SendState()
    {
      if (ServerStatusChanged != null)
      {
        ServerStatusChanged(this, _state);
      }
    }


    private void StartReadOperation()
    {
      try
      {
        Logger.Log(LogLevel.Debug, "CommsServerInstance:StartReadOperation", "Starting Async read");

        // A fresh buffer for each read is passed as the async state, so ReadCallback gets back the
        // same array that was filled.
        byte[] data = new byte[32767];
        if (_pipeServer != null)
        {
          _pipeServer.BeginRead(data, 0, 32767, ReadCallback, data);
        }
      }
      catch (Exception)
      {
        readClosedEvent.Set();
        SendMessage(null);
      }
    }




    private void ReadCallback(IAsyncResult result)
    {
      try
      {
        byte[] buffer = result.AsyncState as byte[];

        // read the buffer
        int bytesCount = _pipeServer.EndRead(result);

        // Only one read is pending at a time because each successful read re-arms itself; zero
        // bytes means the client closed its end.
        if (bytesCount > 0)
        {
          messageReader.AddData(buffer, bytesCount);

          string message;
          while (messageReader.GetCompleteMessage(out message))
          {
            // got a message
            Logger.Log(LogLevel.Debug, "CommsServerInstance:ReadCallback", "Finished Async Read: {0}", message);

            if (MessageReceived != null)
            {
              MessageReceived(this, message);
            }
          }

          StartReadOperation();
        }
        else if (bytesCount == 0)
        {
          readClosedEvent.Set();
          SendMessage(null);
        }

      }
      catch (Exception)
      {
        readClosedEvent.Set();

        SendMessage(null);
      }
    }



    private void WriteCallback(IAsyncResult result)
    {
      try
      {
        _pipeServer.EndWrite(result);

        Logger.Log(LogLevel.Debug, "CommsServerInstance:WriteCallback", "Finished Async Write");
      }
      catch (Exception)
      {
        // Clearing the field makes later SendMessage calls skip writing.
        _pipeServer = null;
        writeClosedEvent.Set();
      }

    }




    public void Close()
    {
      if (_pipeServer != null)
        {
          // Works on a local copy because the callbacks may clear _pipeServer concurrently;
          // failures during disconnect or close are ignored.
          NamedPipeServerStream pipeServer = _pipeServer;

          try
          {
            if (pipeServer.IsConnected)
            {
              pipeServer.Disconnect();
            }

            pipeServer.Close();
          }
          catch (Exception)
          {
          }
        }

        Logger.Log(LogLevel.Debug, "CommsServerInstance:Close", "Pipe server closed");
    }

  }
}
