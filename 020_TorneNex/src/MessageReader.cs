using System.Collections.Generic;
using System.Text;

namespace TorneNex
{
    /// <summary>
    /// Splits a byte stream into messages ending with a marker. It buffers partial data across
    /// reads and is not synchronised.
    /// </summary>
    public class MessageReader
    {
        public static string DefaultEndOfMessageMarker = "</message>";

        /// <summary>
        /// The string marker that delineates the end of a message.
        /// </summary>
        private string _endOfMessageMarker = null;

        /// <summary>
        /// Creates a reader that splits the communication stream into messages.
        /// </summary>
        /// <param name="endOfMessageMarker">The marker to use to identify the end of a
        /// message on the communication stream.</param>
        /// <remarks>In ASCII hex values the default marker is 0x3C 0x2F 0x6D 0x65 0x73 0x73 0x61 0x67 0x65 0x3E</remarks>
        public MessageReader(string endOfMessageMarker = null)
        {
            _endOfMessageMarker = endOfMessageMarker != null ? endOfMessageMarker : DefaultEndOfMessageMarker;
        }

        /// <summary>
        /// A list of buffered bytes read from the communications stream.
        /// </summary>
        private List<byte> _messageBytes = new List<byte>();

        /// <summary>
        /// Helper method to determine if the communications stream has bytes indicating
        /// the end fo the message or not.
        /// </summary>
        /// <returns>The index in the data stream just after the end of message mark or -1 when the message has not be found.</returns>
        private int FindEndOfMessageMark()
        {
            // The marker is matched as UTF-8 bytes, so matching is done on raw bytes and a
            // multi-byte character split between reads is never decoded half way.
            var tagBytes = Encoding.UTF8.GetBytes(_endOfMessageMarker);

            for (int i = 0; i < _messageBytes.Count; i++)
            {
                // If there are fewer bytes left in the buffer than the end of message marker
                // then no marker was found
                if ((i + tagBytes.Length) > _messageBytes.Count)
                {
                    return -1;
                }

                int j = 0;
                // Try to match the marker at this position
                for (; j < tagBytes.Length; j++)
                {
                    if (_messageBytes[i + j] != tagBytes[j])
                    {
                        break;
                    }
                }

                // If a match was found...
                if (j == tagBytes.Length)
                {
                    // The returned index points past the marker. For example, a marker at position
                    // 5 with 10 bytes returns 15, which is the length of the message including the
                    // marker.
                    return i + tagBytes.Length;
                }
            }
            return -1;
        }

        /// <summary>
        /// Add additional bytes read from the communcations stream to the buffer of bytes that
        /// are unprocessed (ie. part of an unfinished message).
        /// </summary>
        /// <param name="buffer">The buffer containing the data read from the comms stream</param>
        /// <param name="count">the amount of data in the buffer to add to the unfinished bytes buffer</param>
        public void AddData(byte[] buffer, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Only the first count bytes are copied, so the rest of a reused read buffer is
                // ignored.
                _messageBytes.Add(buffer[i]);
            }
        }

        /// <summary>
        /// Ask the reader for the next complete message that can be extracted from the byte stream.
        /// If the method returns true the caller knows that there is a complete message in the
        /// passed in message parameter. Otherwise message is null.
        ///
        /// Complete messages are removed from the internal buffer so the next time the method is
        /// called it will look for the next complete message.
        /// </summary>
        /// <param name="message">
        /// message will contain the string between the last message marker and the next end
        /// message marker including the end message marker if a complete message was found.
        /// </param>
        /// <returns>True if a complete message was found</returns>
        public bool GetCompleteMessage(out string message)
        {
            // Only one message is taken per call. Call repeatedly until false to drain several
            // messages that arrived in one read.
            int endOfMsgIndex = FindEndOfMessageMark();
            if (endOfMsgIndex >= 0)
            {
                // Get the bytes in the message
                byte[] bytes = _messageBytes.ToArray();

                // Convert the bytes into a string
                string parsedMsg = Encoding.UTF8.GetString(bytes, 0, endOfMsgIndex);
                // The trim removes whitespace between messages, which would otherwise lead the
                // next message's text.
                message = parsedMsg.Trim();

                // Remove the bytes up to and including the end of message tag
                _messageBytes.RemoveRange(0, endOfMsgIndex);
                return true;
            }
            else
            {
                message = null;
            }
            return false;
        }
    }
}
