using System;
using System.Collections.Generic;

namespace VelleVio
{
    /// <summary>
    /// A class used to queue messages during startup that cannot be sent until the MainWindow is created
    /// </summary>
    class PendingCommsMessage
    {
        public IntPtr HWND;
        public Dictionary<string, string> MSG;
        /// <summary>
        /// Set by the caller rather than at construction, so it records when the message was
        /// queued.
        /// </summary>
        public DateTime Timestamp;

        public PendingCommsMessage(IntPtr hWnd, Dictionary<string, string> msgData, DateTime timestamp)
        {
            HWND = hWnd;
            MSG = msgData;
            Timestamp = timestamp;
        }
    }
}
