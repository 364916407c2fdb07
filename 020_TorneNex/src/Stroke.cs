/*
 * Holds one ink stroke: its color, width, highlighter and calligraphic flags, an optional dash
 * pattern, its points, and the ids of the stroke and its group. A stroke is made in one of three
 * ways. The public constructor starts an empty stroke that grows through AddPoint. FromData builds
 * a fully specified stroke. FromMessage rebuilds a stroke received in a CommsMessage.
 * AppendToMessage writes a stroke into a message under the same parameter names that FromMessage
 * reads.
 */
using System.Collections.Generic;
using TorneNex.Messages;

namespace TorneNex
{
    public class Stroke
    {
        System.Windows.Media.Color _color;
        double _strokeWidth;
        bool _highlighter;
        bool _calligraphic;
        int _id;
        int _groupId;
        List<double> _dashArray;
        System.Windows.Media.PointCollection _points;

        public System.Windows.Media.Color Color
        {
            get { return _color; }
        }

        public double StrokeWidth
        {
            get { return _strokeWidth; }
        }

        public bool Highlighter
        {
            get { return _highlighter; }
            set { _highlighter = value; }
        }

        public bool Calligraphic
        {
            get { return _calligraphic; }
            set { _calligraphic = value; }
        }

        public int Id
        {
            get { return _id; }
        }

        public int GroupId
        {
            get { return _groupId; }
        }

        public List<double> DashArray
        {
            get { return _dashArray; }
            set { _dashArray = value; }
        }

        public System.Windows.Media.PointCollection Points
        {
            get { return _points; }
        }

        /// <summary>
        /// Called only by FromMessage, which assigns every field itself; until that happens _points
        /// is null.
        /// </summary>
        private Stroke() {}

        /// <summary>
        /// On this route Id and GroupId stay 0, and the dash array stays null until it is set
        /// through DashArray.
        /// </summary>
        public Stroke(System.Windows.Media.Color color, double strokeWidth)
        {
            _color = color;
            _strokeWidth = strokeWidth;
            _points = new System.Windows.Media.PointCollection();
        }

        public void AddPoint(System.Windows.Point pt)
        {
            // Covers an instance made by the private constructor, whose point collection is
            // created only inside FromMessage.
            if (_points != null)
            {
                _points.Add(pt);
            }
        }

        /// <summary>
        /// A null message gives null. An absent or empty dash list becomes null, and absent points
        /// become an empty collection, so Points is never null on this path.
        /// </summary>
        internal static Stroke FromMessage(CommsMessage msg)
        {
            Stroke stroke = null;
            if (msg != null)
            {
                stroke = new Stroke();
			    stroke._id = msg.GetAsInt("StrokeId");
                stroke._color = msg.GetAsColor("Color");
                stroke._strokeWidth = msg.GetAsDouble("StrokeWidth");
                stroke._highlighter = msg.GetAsBool("Highlighter");
                stroke._calligraphic = msg.GetAsBool("Calligraphic");
                var dashStyle = msg.GetAsDoubleCollection("DashStyle");
                stroke._dashArray = ((dashStyle != null) && (dashStyle.Count > 0)) ? new List<double>(dashStyle) : null;
                var pointsList = msg.GetAsPoints("Points");
                if (pointsList != null)
                {
                    stroke._points = new System.Windows.Media.PointCollection(pointsList);
                }
                else
                {
                    stroke._points = new System.Windows.Media.PointCollection();
                }
                stroke._groupId = msg.GetAsInt("GroupId");
            }
            return stroke;
        }

        /// <summary>
        /// Unlike FromMessage, a non-null but empty dashArray is kept as an empty list rather than
        /// turned into null. Points and dashes are copied into new collections, so later changes to
        /// the caller's lists don't reach the stroke.
        /// </summary>
        public static Stroke FromData(int strokeId, int groupId, System.Windows.Media.Color color, double strokeWidth, bool highlighter, bool calligraphic, IEnumerable<System.Windows.Point> pts, List<double> dashArray)
        {
            var stroke = new Stroke(color, strokeWidth);
            stroke._id = strokeId;
            stroke._groupId = groupId;
            stroke._highlighter = highlighter;
            stroke._calligraphic = calligraphic;
            stroke._points = new System.Windows.Media.PointCollection(pts);
            if (dashArray != null)
                stroke._dashArray = new List<double>(dashArray);
            else
                stroke._dashArray = null;
            return stroke;
        }

        /// <summary>
        /// Writes at most one stroke per message: if the message already has a StrokeId, nothing is
        /// added and the result is false. DashStyle is left out when there is no dash array, and
        /// FromMessage reads that back as null.
        /// </summary>
        internal bool AppendToMessage(CommsMessage msg)
        {
            if (msg.ContainsKey("StrokeId") == false)
            {
                msg.AddParam("StrokeId", CommsMessage.ToString(_id));
                msg.AddParam("Color", CommsMessage.ToString(_color));
                msg.AddParam("StrokeWidth", CommsMessage.ToString(_strokeWidth));
                msg.AddParam("Calligraphic", CommsMessage.ToString(_calligraphic));
                msg.AddParam("Highlighter", CommsMessage.ToString(_highlighter));
                msg.AddParam("Points", CommsMessage.ToString(_points));
                if (_dashArray != null)
                {
                    msg.AddParam("DashStyle", CommsMessage.ToString(_dashArray));
                }
                msg.AddParam("GroupId", CommsMessage.ToString(_groupId));
                return true;
            }
            return false;
        }

    }
}
