using System;
using System.Collections.Generic;
using System.Windows;
using TorneNex.Messages;
using Xunit;

namespace VelleVio.Tests
{
    public class CommsMessageTests
    {
        [Fact]
        public void MessageWithIdsAndTypedValuesReadsBackEqualFromXml()
        {
            var points = new List<Point> { new Point(1.5, -2), new Point(0.1, 3) };
            var msg = CommsMessageFactory.FromParams(CommsMsgType.OverlayRequest, CommsMsgSubType.GetStroke,
                CommsMsg.OverlayIdTag, new IntPtr(4100), CommsMsg.StrokeIdTag, 7);
            msg.SetId(12);
            msg.AuthToken = "AUTH";
            msg.AddParam(CommsMsg.StrokeWidthTag, CommsMessage.ToString(0.1 + 0.2));
            msg.AddParam(CommsMsg.HighlighterTag, CommsMessage.ToString(true));
            msg.AddParam(CommsMsg.StrokesTag, CommsMessage.ToString(new List<int> { 3, 5, 8 }));
            msg.AddParam(CommsMsg.PointsTag, CommsMessage.ToString(points));
            msg.AddParam(CommsMsg.TextTag, "a < b & \"c\" </message>\r\n ");

            var back = CommsMessageFactory.FromXML(msg.ToXMLString());
            var reply = CommsMessageFactory.FromXML(msg.CreateResponse().ToXMLString());

            Assert.Equal(msg.CopyData(), back.CopyData());
            Assert.Equal(12, back.Id);
            Assert.False(back.IsResponse);
            Assert.Equal("AUTH", back.AuthToken);
            Assert.Equal(CommsMsgSubType.GetStroke, back.SubType);
            Assert.Equal(new IntPtr(4100), back.GetAsIntPtr(CommsMsg.OverlayIdTag));
            Assert.Equal(7, back.GetAsInt(CommsMsg.StrokeIdTag));
            Assert.Equal(0.1 + 0.2, back.GetAsDouble(CommsMsg.StrokeWidthTag));
            Assert.True(back.GetAsBool(CommsMsg.HighlighterTag));
            Assert.Equal(new List<int> { 3, 5, 8 }, back.GetIntList(CommsMsg.StrokesTag));
            Assert.Equal(points, back.GetAsPoints(CommsMsg.PointsTag));
            Assert.Equal(-1, back.GetAsInt(CommsMsg.AccessLevelTag));
            Assert.True(reply.IsResponse);
            Assert.Equal(12, reply.ResponseId);
            Assert.Equal(CommsMsgType.OverlayRequest, reply.Type);
        }
    }
}
