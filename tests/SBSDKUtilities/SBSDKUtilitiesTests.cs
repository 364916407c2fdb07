using System;
using System.Collections.Concurrent;
using System.Drawing;
using SBSDKComWrapperLib;
using SBSDKProxyCommon;
using SBSDKUtilities;
using Xunit;

namespace VelleVio.Tests
{
    /// <summary>
    /// 008's proxy client against TaldaTor's service, hosted in this process as TaldaTorTests host
    /// it, one service a test; the client finds it through the address setting. The add-ins'
    /// windows that turn these events into tools and input are WPF and don't load under Mono.
    /// </summary>
    [Collection("SBSDKDevice")]
    public class SBSDKUtilitiesTests
    {
        readonly BlockingCollection<string> got = new BlockingCollection<string>();

        SBSDKProxyClient Connect(int hWnd)
        {
            Environment.SetEnvironmentVariable(SBSDKProxyAddress.Setting, TaldaTorTests.OpenHost().ToString());
            SBSDKProxyClient client = new SBSDKProxyClient();
            client.OnMultiPointContact += (h, state, t, id, x, y, vx, vy, w, ht, a, i, pw, ph) => got.Add(string.Join(" ", h, state, id, x, y));
            client.OnXMLToolChanged += (board, xml) => got.Add(board + " " + xml);
            client.OnXMLAnnotation += xml => got.Add(xml);
            client.AttachHWND(new IntPtr(hWnd), SBSDKWindowOptions.Annotations);
            return client;
        }

        string Next()
        {
            string s;
            return got.TryTake(out s, 5000) ? s : null;
        }

        [Fact]
        public void ClientReadsBoardsAndGetsContactsButNoHover()
        {
            SBSDKDevice.Boards.Clear();
            SBSDKDevice.Boards.Add(new SBSDKBoard(0, 0, 1920, 1080));
            SBSDKDevice.Boards.Add(new SBSDKBoard(1920, 0, 3840, 1080));
            SBSDKProxyClient client = Connect(801);
            Rectangle window = new Rectangle(1900, 10, 500, 500);
            Assert.Equal(2, BoardInfo.GetInstance(client).GetBoardCount());
            Assert.Equal(new[] { 2, 1 }, BoardInfo.GetInstance(client).WindowLocation(window));
            SBSDKDevice.Boards[1].Status = _SBCSDK_BOARD_STATUS.SBC_BOARD_NOT_RESPONDING;
            Assert.Equal(new[] { 1 }, BoardInfo.GetInstance(client).WindowLocation(window));

            SBSDKDevice.RaiseContact(801, 3, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN, 10, 20);
            SBSDKDevice.RaiseContact(801, 3, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_HOVER, 11, 21);
            SBSDKDevice.RaiseContact(801, 3, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_UP, 12, 22);
            Assert.Equal("801 SBCSDK_CONTACT_DOWN 3 10 20", Next());
            Assert.Equal("801 SBCSDK_CONTACT_UP 3 12 22", Next());
            client.Disconnect();
        }

        [Fact]
        public void ToolChangeAndAnnotationXmlReachTheClientEvents()
        {
            SBSDKProxyClient client = Connect(802);
            SBSDKDevice.RaiseToolChange(1, "<polyline stroke=\"#ff0000\"/>");
            SBSDKDevice.RaiseXMLAnnotation(802, "<erase points=\"1,2 9,2\"/>");
            Assert.Equal("1 <polyline stroke=\"#ff0000\"/>", Next());
            Assert.Equal("<erase points=\"1,2 9,2\"/>", Next());
            client.Disconnect();
        }
    }
}
