using System;
using System.Collections.Generic;
using DraveZo;
using SBSDKComWrapperLib;
using ViewerSBSDKUtilities;
using Xunit;
using Point = System.Windows.Point;

namespace VelleVio.Tests
{
    [Collection("SBSDKDevice")]
    public class ViewerSBSDKUtilitiesTests
    {
        [Fact]
        public void ConnectorRaisesContactsOnItsWindowAndToolChanges()
        {
            SBSDKConnector c = new SBSDKConnector(new IntPtr(801), IntPtr.Zero);
            c.Init();
            c.SetSBSDKAttributes();
            List<string> got = new List<string>();
            c.SBContactStart += (id, pt) => got.Add("start " + id + " " + pt);
            c.SBContactEnd += (id, pt) => got.Add("end " + id + " " + pt);
            c.SBToolChange += (board, pointer, xml) => got.Add("tool " + board + " " + pointer);

            SBSDKDevice.RaiseContact(801, 5, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN, 10, 20);
            SBSDKDevice.RaiseContact(802, 6, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN, 10, 20);
            SBSDKDevice.RaiseContact(801, 5, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_UP, 11, 21);
            SBSDKDevice.RaiseToolChange(1, "<polyline/><tool_meta_data pointer_id=\"9\"/>");
            c.Disconnect();
            SBSDKDevice.RaiseContact(801, 7, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN, 10, 20);

            Assert.Equal(new[] { "start 5 " + new Point(10, 20), "end 5 " + new Point(11, 21), "tool 1 9" }, got);
        }

        [Fact]
        public void ToolManagerHelperReadsAnnotationPointsAndEraserWidth()
        {
            // A highlighter annotation is a polyline; an eraser reads the erase element.
            Assert.Equal(new[] { new Point(1, 2) }, ToolManagerHelper.GetPointsFromXMLAnnotation("<polyline points=\"1,2\"/><erase points=\"5,6\"/>", ToolType.Highlighter));
            Assert.Equal(new[] { new Point(5, 6) }, ToolManagerHelper.GetPointsFromXMLAnnotation("<polyline points=\"1,2\"/><erase points=\"5,6\"/>", ToolType.Eraser));
            Assert.Equal(12, ToolManagerHelper.GetEraserWidthFromToolChange("<erase stroke-width=\"12.7\"/>"));
            Assert.Equal(0, ToolManagerHelper.GetEraserWidthFromToolChange("<erase stroke-width=\"wide\"/>"));
        }
    }
}
