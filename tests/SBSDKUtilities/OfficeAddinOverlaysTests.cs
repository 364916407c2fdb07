using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using SBSDKUtilities;
using TorneNex;
using TorneNex.Messages;
using Xunit;

namespace VelleVio.Tests
{
    /// <summary>
    /// The Word and Excel add-ins' join to VelleVio's Office overlay, over the real VelleVioClient
    /// to a pipe server that answers as VelleVio does.
    /// </summary>
    [Collection("VelleVioPipe")]
    public class OfficeAddinOverlaysTests
    {
        [Fact]
        public void RegisteredWindowTellsVelleVioTheAddinServesItUntilShutdown()
        {
            var sent = new BlockingCollection<string>();
            using (var server = new NamedPipeServerStream("vellevio-" + Process.GetCurrentProcess().SessionId,
                PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                Task.Run(() =>
                {
                    server.WaitForConnection();
                    var reader = new MessageReader();
                    var buffer = new byte[4096];
                    string xml;
                    int read;
                    while ((read = server.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        reader.AddData(buffer, read);
                        while (reader.GetCompleteMessage(out xml))
                        {
                            CommsMessage msg = CommsMessageFactory.FromXML(xml);
                            sent.Add(msg.Type + " " + msg.SubType);
                            CommsMessage reply = msg.CreateResponse();
                            reply.AddParam(CommsMsg.AuthTokenTag, "AUTH");
                            reply.AddParam("OverlayId", "1");
                            reply.AddParam("HWND", "42");
                            if (msg.Type == "Authenticate" || msg.Type == "FindOverlayWindow" || msg.Type == "Toolbar")
                                VelleVioClientTests.Write(server, reply.ToXMLString());
                        }
                    }
                });

                var overlays = new OfficeAddinOverlays(() => false);
                var joined = new ManualResetEventSlim();
                overlays.Add(new IntPtr(42), (overlay, overlayEx) => joined.Set());
                Assert.True(joined.Wait(5000));
                overlays.Shutdown();
                string all = "";
                string line;
                while (sent.TryTake(out line, 2000))
                    all += line + "\n";
                Assert.Contains("RegisterAddin \nWindowRegistered WindowRegistered\n", all);
                Assert.Contains("OverlayMessage resetofficepenstab\nOverlayMessage addinshuttingdown\n", all);
            }
        }
    }
}
