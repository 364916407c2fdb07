using System.Linq;
using System.Text;
using TorneNex;
using Xunit;

namespace VelleVio.Tests
{
    public class MessageReaderTests
    {
        private static void Add(MessageReader reader, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            reader.AddData(bytes, bytes.Length);
        }

        [Fact]
        public void TwoMessagesInOneReadComeOutInTurn()
        {
            var reader = new MessageReader();
            string first, second, none;
            Add(reader, "<message id=\"1\"></message>\n<message id=\"2\"></message>");

            Assert.True(reader.GetCompleteMessage(out first));
            Assert.True(reader.GetCompleteMessage(out second));
            Assert.False(reader.GetCompleteMessage(out none));
            Assert.Equal("<message id=\"1\"></message>", first);
            Assert.Equal("<message id=\"2\"></message>", second);
        }

        [Fact]
        public void MessageSplitOverTwoReadsWaitsForItsEnd()
        {
            var reader = new MessageReader();
            string message;
            var bytes = Encoding.UTF8.GetBytes("<message>é</message>");
            reader.AddData(bytes, 10);

            Assert.False(reader.GetCompleteMessage(out message));
            var rest = bytes.Skip(10).ToArray();
            reader.AddData(rest, rest.Length);
            Assert.True(reader.GetCompleteMessage(out message));
            Assert.Equal("<message>é</message>", message);
        }
    }
}
