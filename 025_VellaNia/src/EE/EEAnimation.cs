using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Ink;

namespace VellaNia.EE
{
    /// <summary>
    /// An InkAnimationData object is a definition of a complete ink animation. It is made up of potential
    /// multiple timed ink strokes to animate, along with data on the speed of the animation (stroke-drawing speed
    /// and fade-out speed)
    /// </summary>
    class InkAnimationData
    {
        /// <summary>
        /// Use this for animation transitions. Strokes do not record their previous drawing trajectories, so if
        /// an ink animation is run and disappears, you should dispose of it (to allow the GC to reclaim the
        /// resources), then re-instate a new ink animation with the remaining strokes to animate.
        /// </summary>
        public void InitForAnimation()
        {
            // Each stroke gets a fresh Stroke seeded with its first point, so this must run before
            // the timer feeds the strokes to a canvas; a stroke with no points throws here.
            foreach (TimedStrokeData timedStroke in _strokes)
            {
                timedStroke.InitAnimation(this.PenData);
            }

        }

        /// <summary>
        /// Deep copy and shift all strokes by the given offset
        /// </summary>
        /// <returns></returns>
        public InkAnimationData Clone(Point size)
        {
            InkAnimationData clone = new InkAnimationData();
            clone.PenData = new PenData();
            clone.PenData.Color = this.PenData.Color;
            clone.PenData.Thickness = this.PenData.Thickness;
            clone.FadeTime = FadeTime;

            
            foreach (TimedStrokeData timedStroke in _strokes)
            {
                clone._strokes.Add(timedStroke.Clone(size));
            }

            return clone;
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} strokes", this.PenData.Color, _strokes.Count);
        }

        public string ToXML()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "<InkAnimation FadeTime=\"{0}\">", this.FadeTime));
            sb.AppendLine(this.PenData.ToXML());

            foreach(TimedStrokeData timedStroke in _strokes)
            {
                sb.AppendLine(timedStroke.ToXML());
            }

            sb.AppendLine("</InkAnimation>");
            return sb.ToString();
        }

        public static InkAnimationData FromXml(XmlNode node)
        {
            InkAnimationData ret = new InkAnimationData();
            // Invariant culture keeps the decimal point fixed, so data written by ToXML reads back
            // the same under any locale.
            ret.FadeTime = double.Parse(node.Attributes["FadeTime"].Value, CultureInfo.InvariantCulture);

            // First child node of InkAnimation element should be a PenData element, so grab it
            XmlNode penNode = node.FirstChild;
            // This relies on PenData being the first child; whitespace or a comment before it
            // would be read as the pen and fail on the missing attributes.
            ret.PenData = PenData.FromXML(penNode);

            TimedStrokeData timedStroke;
            foreach (XmlNode timedstrokeNode in node.ChildNodes)
            {
                if (timedstrokeNode != penNode)
                {
                    timedStroke = TimedStrokeData.FromXml(timedstrokeNode);
                    ret._strokes.Add(timedStroke);
                }
            }
            return ret;
        }

        public PenData PenData { get; set; }
        /// <summary>
        /// Time in seconds after which an emitted stroke point is erased. Zero means the stroke never fades.
        /// </summary>
        public double FadeTime { get; set; }

        public List<TimedStrokeData> Strokes { get { return _strokes; } }
        private List<TimedStrokeData> _strokes = new List<TimedStrokeData>();

        public void AddStroke(TimedStrokeData stroke)
        {
            _strokes.Add(stroke);
        }
    }

    public class PenData
    {
        public Color Color { get; set; }
        public double Thickness { get; set; }
        public string ToXML()
        {
            return string.Format(CultureInfo.InvariantCulture, "<PenData Red=\"{0}\" Green=\"{1}\" Blue=\"{2}\" Width=\"{3}\" />",
                Color.R, Color.G, Color.B, Thickness);
        }
        public static PenData FromXML(XmlNode node)
        {
            return new PenData()
            {
                Thickness = double.Parse(node.Attributes["Width"].Value, CultureInfo.InvariantCulture),
                Color = Color.FromRgb(
                    byte.Parse(node.Attributes["Red"].Value),
                    byte.Parse(node.Attributes["Green"].Value),
                    byte.Parse(node.Attributes["Blue"].Value)
                )
            };
        }
    }

    public class TimedStrokeData
    {
        public class TimedPoint
        {
            public Point Point { get; set; }
            public double Timestamp { get; set; }

        }
        private List<TimedPoint> _strokeData = new List<TimedPoint>();
        /// <summary>
        /// Both indices start at -1, and InitAnimation sets lastSentIndex to 0 because the first
        /// point is already in the seeded Stroke.
        /// </summary>
        private int lastSentIndex = -1;
        private int lastErasedIndex = -1;

        public void AddPoint(Point pt, double timestamp)
        {
            TimedPoint tpoint = new TimedPoint();
            tpoint.Point = pt;
            tpoint.Timestamp = timestamp;
            _strokeData.Add(tpoint);
        }

        public TimedStrokeData Clone(Point offset)
        {
            TimedStrokeData clone = new TimedStrokeData();
            foreach (TimedPoint pt in _strokeData)
            {
                clone.AddPoint(new Point(pt.Point.X + offset.X, pt.Point.Y + offset.Y), pt.Timestamp);
            }
            return clone;
        }

        public override string ToString()
        {
            if (_strokeData.Count > 0)
            {
                return string.Format("{0} - {1}", _strokeData[0].Timestamp, _strokeData[0].Point.ToString());
            }

            return "Stroke";
        }

        /// <summary>
        /// This throws for a stroke with no points, which FromXml produces from an empty Data
        /// attribute.
        /// </summary>
        public double StartTime { get { return _strokeData[0].Timestamp; } }

        public bool StrokeAdded { get; set; }
        public bool AnimationComplete { get; set; }
        public Stroke Stroke { get; set; }

        public void InitAnimation(PenData penData)
        {
            lastSentIndex = 0;
            lastErasedIndex = -1;

            DrawingAttributes penAttributes = new DrawingAttributes();
            penAttributes.Color = penData.Color;
            penAttributes.Width = penData.Thickness;
            penAttributes.Height = penData.Thickness;
            penAttributes.FitToCurve = true;

            StylusPoint firstPoint = new StylusPoint(_strokeData[0].Point.X, _strokeData[0].Point.Y);
            StylusPointCollection pts = new StylusPointCollection(new[] { firstPoint });
            Stroke = new Stroke(pts, penAttributes);
            StrokeAdded = false;
            AnimationComplete = false;
        }

        public bool UpdateStrokeToTime(double timeValue, double fadeTime)
        {
            // Check to see how far we are up to in ink emission
            int newlySentIndex;
            // Points are emitted strictly before timeValue, in order, and the loop stops at the
            // first later timestamp, so timestamps must not decrease.
            for (newlySentIndex = lastSentIndex + 1; newlySentIndex < _strokeData.Count; newlySentIndex++)
            {
                if (_strokeData[newlySentIndex].Timestamp < timeValue)
                {
                    Stroke.StylusPoints.Add(new StylusPoint(_strokeData[newlySentIndex].Point.X,
                        _strokeData[newlySentIndex].Point.Y));
                }
                else
                {
                    break;
                }
            }
            // We will have incremented the index one step too far in the loop above
            lastSentIndex = newlySentIndex - 1;

            // If fade time is zero, inform the caller that this stroke has completed its animation
            if ((fadeTime == 0) && (lastSentIndex == (_strokeData.Count - 1)))
            {
                AnimationComplete = true;
            }

            // Check to see what trailing edge needs erasing
            if (fadeTime > 0)
            {
                int erasingUntil;
                for (erasingUntil = lastErasedIndex + 1; erasingUntil <= lastSentIndex; erasingUntil++)
                {
                    // FadeTime is in seconds and timestamps are in milliseconds. For example, with
                    // FadeTime 3 a point stamped 867.562 is erased once time passes 3867.562.
                    if (_strokeData[erasingUntil].Timestamp + fadeTime * 1000 < timeValue)
                    {
                        if (Stroke.StylusPoints.Count > 1)
                        {
                            // Removal is by value, so a repeated point removes one matching
                            // StylusPoint, which is not always the one at this index.
                            Stroke.StylusPoints.Remove(new StylusPoint(_strokeData[erasingUntil].Point.X,
                                _strokeData[erasingUntil].Point.Y));

                        }
                        else
                        {
                            // No more ink to erase - we're done
                            AnimationComplete = true;
                            return false;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                lastErasedIndex = erasingUntil - 1;
            }
            return true;
        }

        public string ToXML()
        {
            StringBuilder sb = new StringBuilder();

            foreach (TimedPoint tp in _strokeData)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} ", tp.Timestamp, tp.Point.X, tp.Point.Y));
            }

            // Data holds flat triples of "timestamp x y", each followed by a space, so the string
            // ends with a trailing space.
            return string.Format("<TimedStroke Data=\"{0}\"/>", sb.ToString());
        }

        public static TimedStrokeData FromXml(XmlNode strokeNode)
        {
            TimedStrokeData ret = new TimedStrokeData();
            string data = strokeNode.Attributes["Data"].Value;
            string[] values = data.Split(' ');
            // The trailing space makes Split return a final empty entry, which the emptiness check
            // skips. A count that is not a multiple of three throws out of range.
            for (int i = 0; i < values.Length; i += 3)
            {
                if (!string.IsNullOrEmpty(values[i].Trim()))
                {
                    double timestamp = double.Parse(values[i], CultureInfo.InvariantCulture);
                    double x = double.Parse(values[i + 1], CultureInfo.InvariantCulture);
                    double y = double.Parse(values[i + 2], CultureInfo.InvariantCulture);
                    ret.AddPoint(new Point(x, y), timestamp);
                }
            }
            return ret;
        }
    }
}
