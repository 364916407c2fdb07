using System;
using System.Collections.Generic;
using System.Drawing;
using DraleRix;
using DraveZo;
using SBSDKComWrapperLib;
using Xunit;
using Point = System.Windows.Point;

namespace VelleVio.Tests
{
    [Collection("SBSDKDevice")]
    public class DraleRixTests
    {
        [Fact]
        public void ToolChangeOnDeviceRaisesToolChangeWithToolType()
        {
            SBSDKInstance sdk = new SBSDKInstance(701, false);
            var got = new List<Tuple<int, int, ToolType>>();
            sdk.ToolChange += (board, pointer, tool, xml) => got.Add(Tuple.Create(board, pointer, tool));

            SBSDKDevice.RaiseToolChange(2, "<eraser_tool stroke-width=\"5\"/><tool_meta_data mode=\"pen\" pointer_id=\"12\"/>");
            SBSDKDevice.RaiseToolChange(1, "<no_tool/>");
            // Automatic tool changes from the driver (board 0) are dropped.
            SBSDKDevice.RaiseToolChange(0, "<polyline auto=\"yes\"/>");
            SBSDKDevice.RaiseToolChange(0, "<polyline stroke-width=\"2\"/>");

            Assert.Equal(new[] { Tuple.Create(2, 12, ToolType.Eraser), Tuple.Create(1, -1, ToolType.Selection), Tuple.Create(0, -1, ToolType.Pen) }, got);
        }

        [Fact]
        public void BoardRectReadsTheSdkEdgesInItsOrder()
        {
            SBSDKDevice.Boards.Clear();
            SBSDKDevice.Boards.Add(new SBSDKBoard(1920, 100, 3200, 900));
            Assert.Equal(new Rectangle(1920, 100, 1280, 800), new SBSDKInstance(702, false).GetBoardRect(1));
        }

        [Fact]
        public void AnnotationPointsAreReadForPenAndEraserOnly()
        {
            Assert.Equal(new[] { new Point(1, 2), new Point(3.5, 4) },
                XmlAnnotHelper.GetPointsFromXMLAnnotation("<polyline points=\" 1,2  3.5,4 \"/>", ToolType.ePen));
            Assert.Equal(new[] { new Point(5, 6) },
                XmlAnnotHelper.GetPointsFromXMLAnnotation("<polyline points=\"1,2\"/><erase points=\"5,6\"/>", ToolType.eEraser));
            Assert.Empty(XmlAnnotHelper.GetPointsFromXMLAnnotation("<polyline points=\"1,2\"/>", ToolType.Selection));
            Assert.Equal(ToolType.eInkTools, XmlAnnotHelper.GetToolTypeFromXMLAnnotation("<reward/>"));
        }
    }
}
