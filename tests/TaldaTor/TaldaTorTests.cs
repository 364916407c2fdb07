using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using SBSDKComWrapperLib;
using SBSDKProxyCommon;
using TaldaTor;
using Xunit;

namespace VelleVio.Tests
{
    /// <summary>
    /// TaldaTor's service hosted in the test process as Program.Main hosts it (hidden form, message
    /// loop), over net.tcp on a free local port, with the SDK stand-in; clients call it over WCF.
    /// </summary>
    [Collection("SBSDKDevice")]
    public class TaldaTorTests
    {
        static readonly Lazy<Form1> UiForm = new Lazy<Form1>(() =>
        {
            Form1 form = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                form = new Form1();
                SBSDKProxy.FormInstance = form;
                // The handle is made before the loop runs, so services can be opened on this thread.
                IntPtr handle = form.Handle;
                ready.Set();
                Application.Run(form);
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ready.WaitOne();
            return form;
        });

        /// <summary>
        /// Opens a service of its own for a test, on the form's thread, and gives its address. Under
        /// Mono a net.tcp listener can drop a connection made while one it served before is closing.
        /// </summary>
        internal static Uri OpenHost()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Uri address = new Uri("net.tcp://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/vellevioservices_sbsdk");
            free.Stop();
            UiForm.Value.Invoke(new MethodInvoker(() =>
            {
                ServiceHost host = new ServiceHost(typeof(SBSDKProxy), address);
                host.AddServiceEndpoint(typeof(ISBSDKProxy), SBSDKProxyAddress.CreateBinding(address, 8388608), SBSDKProxyAddress.EndpointName);
                host.Open();
            }));
            return address;
        }

        [CallbackBehavior(UseSynchronizationContext = false)]
        class Client : ISBSDKProxyCallback
        {
            readonly BlockingCollection<string> received = new BlockingCollection<string>();
            public readonly DuplexChannelFactory<ISBSDKProxy> Factory;
            public readonly ISBSDKProxy Proxy;

            public Client(Uri host)
            {
                Factory = new DuplexChannelFactory<ISBSDKProxy>(new InstanceContext(this),
                    SBSDKProxyAddress.CreateBinding(host, 8388608), SBSDKProxyAddress.Endpoint(host));
                Proxy = Factory.CreateChannel();
            }

            public void XMLToolChange(int board, string xml) { received.Add("tool " + board + " " + xml); }
            public void ContactData(int hWnd, short state, int time, int id, float x, float y) { received.Add(string.Join(" ", "contact", hWnd, state, id, x, y)); }
            public void XMLAnnotation(string xml) { received.Add("annotation " + xml); }
            public void KeepAlive() { }

            public string Next(int ms = 5000)
            {
                string s;
                return received.TryTake(out s, ms) ? s : null;
            }
        }

        [Fact]
        public void RegisteredWindowGetsBoardsAndAnnotations()
        {
            SBSDKDevice.Boards.Clear();
            SBSDKDevice.Boards.Add(new SBSDKBoard(0, 0, 1920, 1080));
            SBSDKDevice.Boards.Add(new SBSDKBoard(1920, 100, 3200, 900) { Status = _SBCSDK_BOARD_STATUS.SBC_BOARD_NOT_RESPONDING });
            Client c = new Client(OpenHost());
            long id = c.Proxy.CreateSBSDKInstance(5001, SBSDKSetupOptions.None);
            Assert.True(c.Proxy.RegisterHWND(id, new IntPtr(501), SBSDKWindowOptions.Annotations));
            Assert.True(c.Proxy.CheckConnection(id));

            Assert.Equal(2, c.Proxy.GetBoardCount());
            Assert.Equal(SBSDKBoardStatus.Ok, c.Proxy.GetBoardStatus(1));
            Assert.Equal(SBSDKBoardStatus.SBSDK_BoardNotAvailable, c.Proxy.GetBoardStatus(2));
            RECT r = c.Proxy.GetBoardRect(2);
            Assert.Equal(new[] { 1920, 100, 1280, 800 }, new[] { r.x, r.y, r.width, r.height });

            SBSDKDevice.RaiseXMLAnnotation(501, "<polyline points=\"1,2\"/>");
            Assert.Equal("annotation <polyline points=\"1,2\"/>", c.Next());
            c.Proxy.Disconnect(id);
            Assert.False(c.Proxy.CheckConnection(id));
        }

        [Fact]
        public void SetSBSDKToolReachesSdkAsToolXml()
        {
            Client c = new Client(OpenHost());
            long id = c.Proxy.CreateSBSDKInstance(5002, SBSDKSetupOptions.None);
            c.Proxy.SetSBSDKTool(id, TouchInputType.InputType_Pen, SBSDKToolType.SBSDK_Pen, Color.FromArgb(255, 0, 128), 5, true);
            Assert.Equal("<polyline stroke=\"#ff0080\" stroke-width=\"5\" hilighter=\"1\" opacity=\"0.50\" />  <meta source=\"VelleVio\" /><tool_meta_data mode=\"pen\" />", SBSDKDevice.ToolXml);
            c.Proxy.SetSBSDKTool(id, TouchInputType.InputType_Finger, SBSDKToolType.SBSDK_Eraser, Color.Black, 0, false);
            Assert.Equal("<eraser_tool stroke-width=\"30\"/>  <meta source=\"VelleVio\" /><tool_meta_data mode=\"finger\" />", SBSDKDevice.ToolXml);
            c.Proxy.Disconnect(id);
        }

        [Fact]
        public void ContactAndToolChangeReachTheRightClient()
        {
            Uri host = OpenHost();
            Client a = new Client(host), b = new Client(host);
            long ia = a.Proxy.CreateSBSDKInstance(5003, SBSDKSetupOptions.None);
            long ib = b.Proxy.CreateSBSDKInstance(5004, SBSDKSetupOptions.None);
            a.Proxy.RegisterHWND(ia, new IntPtr(601), SBSDKWindowOptions.None);
            b.Proxy.RegisterHWND(ib, new IntPtr(602), SBSDKWindowOptions.None);

            SBSDKDevice.RaiseContact(601, 7, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN, 10, 20);
            Assert.Equal("contact 601 1 7 10 20", a.Next());
            // Contact 7 holds a's stream: another contact, and a tool change of its pointer, are
            // dropped for a; b has no stream and gets the tool change.
            SBSDKDevice.RaiseContact(601, 8, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN, 30, 40);
            string toolChange = "<polyline/><tool_meta_data source=\"tool contact\" pointer_id=\"8\"/>";
            SBSDKDevice.RaiseToolChange(0, toolChange);
            Assert.Equal("tool 0 " + toolChange, b.Next());
            Assert.Null(a.Next(500));
            Assert.Null(b.Next(0));

            // After 5 s without a claim the other contact takes the stream over.
            Thread.Sleep(5100);
            SBSDKDevice.RaiseContact(601, 8, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN, 30, 40);
            Assert.Equal("contact 601 1 8 30 40", a.Next());
            a.Proxy.Disconnect(ia);
            b.Proxy.Disconnect(ib);
        }

        [Fact]
        public void DeadClientIsDroppedByKeepAlive()
        {
            Uri host = OpenHost();
            Client live = new Client(host), dead = new Client(host);
            long il = live.Proxy.CreateSBSDKInstance(5005, SBSDKSetupOptions.None);
            long id = dead.Proxy.CreateSBSDKInstance(5006, SBSDKSetupOptions.None);
            dead.Factory.Abort();

            DateTime until = DateTime.Now.AddSeconds(30);
            while (live.Proxy.CheckConnection(id) && DateTime.Now < until)
            {
                Thread.Sleep(500);
            }
            Assert.False(live.Proxy.CheckConnection(id));
            Assert.True(live.Proxy.CheckConnection(il));
            live.Proxy.Disconnect(il);
        }
    }
}
