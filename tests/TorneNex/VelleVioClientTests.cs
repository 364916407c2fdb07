using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TorneNex;
using TorneNex.Messages;
using Xunit;

namespace VelleVio.Tests
{
    /// <summary>
    /// Tests that serve VelleVio's pipe share this collection, so they never run side by side, and
    /// run it alone: Mono runs pipe reads and writes on the thread pool, and with the pool held by
    /// other tests a reply can miss the tests' timed waits.
    /// </summary>
    [CollectionDefinition("VelleVioPipe", DisableParallelization = true)]
    public class VelleVioPipeCollection
    {
    }

    [Collection("VelleVioPipe")]
    public class VelleVioClientTests
    {
        [Fact]
        public void EveryMessageOfOneReadReachesTheClient()
        {
            var handlerAdded = new ManualResetEventSlim();
            var received = new CountdownEvent(2);
            using (var server = new NamedPipeServerStream("vellevio-" + Process.GetCurrentProcess().SessionId,
                PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                var serverTask = Task.Run(() =>
                {
                    server.WaitForConnection();
                    var reader = new MessageReader();
                    var buffer = new byte[4096];
                    string xml;
                    while (!reader.GetCompleteMessage(out xml))
                        reader.AddData(buffer, server.Read(buffer, 0, buffer.Length));
                    var reply = CommsMessageFactory.FromXML(xml).CreateResponse();
                    reply.AddParam(CommsMsg.AuthTokenTag, "AUTH");
                    Write(server, reply.ToXMLString());
                    handlerAdded.Wait(5000);
                    Write(server, CommsMessageFactory.FromParams(CommsMsgType.OverlayMessage, "first").ToXMLString()
                        + CommsMessageFactory.FromParams(CommsMsgType.OverlayMessage, "second").ToXMLString());
                });

                var client = new VelleVioClient("VALIDKEY");
                try
                {
                    client.GetVelleVioClientEx().Message += (type, subType, data) => received.Signal();
                    handlerAdded.Set();
                    Assert.True(received.Wait(5000));
                }
                finally
                {
                    client.Shutdown();
                }
            }
        }

        internal static void Write(NamedPipeServerStream server, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            server.Write(bytes, 0, bytes.Length);
            server.Flush();
        }
    }
}
