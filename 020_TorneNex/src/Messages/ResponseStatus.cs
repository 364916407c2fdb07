using System.Threading;

namespace TorneNex.Messages
{
    /// <summary>
    /// The outcome of a send, and the reply when one was awaited.
    /// </summary>
    internal class ResponseStatus
    {
        internal enum ResponseCode
        {
            OK = 0,
            Fail,
            Unauthorized
        }

        internal const ResponseCode Success = ResponseCode.OK;

        internal ResponseCode Status { get; set; }

        internal CommsMessage Message { get; set; }
    }

    /// <summary>
    /// A sender waiting for the reply to one message id.
    /// </summary>
    internal class PendingResponse
    {
        private int _timeoutMs;
        private ManualResetEvent _responseEvent = new ManualResetEvent(false);

        internal PendingResponse(int timeoutMs)
        {
            _timeoutMs = timeoutMs;
        }

        internal CommsMessage Response { get; private set; }

        internal void SetResponse(CommsMessage response)
        {
            Response = response;
            _responseEvent.Set();
        }

        /// <summary>
        /// True when the reply came within the timeout.
        /// </summary>
        internal bool WaitForResponse()
        {
            return _responseEvent.WaitOne(_timeoutMs);
        }
    }
}
