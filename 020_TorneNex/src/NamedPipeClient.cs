using System;
using System.IO.Pipes;

namespace TorneNex
{
    /// <summary>
    /// The client end of VelleVio's pipe. Byte mode (the default), as message-mode pipes throw
    /// under Mono; MessageReader splits the bytes into messages.
    /// </summary>
    internal class NamedPipeClient : ICommunicationClient
    {
        private NamedPipeClientStream _pipe;

        internal NamedPipeClient(string serverName, string pipeName, PipeDirection direction, PipeOptions options)
        {
            _pipe = new NamedPipeClientStream(serverName, pipeName, direction, options);
        }

        public void Connect(int timeout)
        {
            _pipe.Connect(timeout);
        }

        public IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return _pipe.BeginRead(buffer, offset, count, callback, state);
        }

        public int EndRead(IAsyncResult result)
        {
            return _pipe.EndRead(result);
        }

        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return _pipe.BeginWrite(buffer, offset, count, callback, state);
        }

        public void EndWrite(IAsyncResult result)
        {
            _pipe.EndWrite(result);
        }

        public void Flush()
        {
            _pipe.Flush();
        }

        public void Close()
        {
            _pipe.Close();
        }
    }
}
