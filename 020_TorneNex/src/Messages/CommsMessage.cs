using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using DraveZo;

namespace TorneNex.Messages
{
    /// <summary>
    /// One message on the VelleVio pipe: named string values (Type, SubType and AuthToken among
    /// them), its id and the id of the request it answers. Written as
    /// &lt;message id="2" responseId="0"&gt;&lt;param name="Type"&gt;...&lt;/param&gt;&lt;/message&gt;.
    /// </summary>
    public class CommsMessage : CommsColorWriter
    {
        public static class MessageType
        {
            public const string OverlayEvent = CommsStrings.MsgOverlayEvent;
        }

        /// <summary>
        /// The message the server writes when it has none to send.
        /// </summary>
        public static readonly CommsMessage Default = new CommsMessage() { Type = "" };

        private Dictionary<string, string> _data = new Dictionary<string, string>();

        public int Id { get; private set; }

        /// <summary>
        /// The id of the request this message answers; 0 when it answers none.
        /// </summary>
        public int ResponseId { get; private set; }

        public bool IsResponse
        {
            get { return ResponseId != 0; }
        }

        /// <summary>
        /// Whether the sender waits for the reply. Kept by the sender, not written.
        /// </summary>
        public bool WaitForResponse { get; set; }

        public string Type
        {
            get { return this[CommsStrings.ParamType]; }
            set { this[CommsStrings.ParamType] = value; }
        }

        public string SubType
        {
            get { return this[CommsStrings.ParamSubType]; }
            set { this[CommsStrings.ParamSubType] = value; }
        }

        public string AuthToken
        {
            get { return this[CommsStrings.ParamAuthToken]; }
            set { this[CommsStrings.ParamAuthToken] = value; }
        }

        /// <summary>
        /// The value of a key, null when missing; setting null removes the key.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string value;
                return _data.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                if (value == null)
                    _data.Remove(key);
                else
                    _data[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            return _data.ContainsKey(key);
        }

        public void AddParam(string key, string value)
        {
            this[key] = value;
        }

        public void SetId(int id)
        {
            Id = id;
        }

        public void SetResponseId(int responseId)
        {
            ResponseId = responseId;
        }

        /// <summary>
        /// A reply of the same type and sub type that answers this message.
        /// </summary>
        public CommsMessage CreateResponse()
        {
            var reply = new CommsMessage() { Type = Type, SubType = SubType };
            reply.SetResponseId(Id);
            return reply;
        }

        public Dictionary<string, string> CopyData()
        {
            return new Dictionary<string, string>(_data);
        }

        public string ToXMLString()
        {
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings() { OmitXmlDeclaration = true, NewLineHandling = NewLineHandling.Entitize }))
            {
                writer.WriteStartElement("message");
                writer.WriteAttributeString("id", ToString(Id));
                writer.WriteAttributeString("responseId", ToString(ResponseId));
                foreach (var param in _data)
                {
                    writer.WriteStartElement("param");
                    writer.WriteAttributeString("name", param.Key);
                    writer.WriteString(param.Value);
                    writer.WriteEndElement();
                }
                // Always "</message>", the end marker MessageReader splits the stream on.
                writer.WriteFullEndElement();
            }
            return xml.ToString();
        }

        /// <summary>
        /// -1 when the key is missing or not a whole number.
        /// </summary>
        public int GetAsInt(string key)
        {
            int value;
            return int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : -1;
        }

        public IntPtr GetAsIntPtr(string key)
        {
            long value;
            return long.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? new IntPtr(value) : IntPtr.Zero;
        }

        public bool GetAsBool(string key)
        {
            bool value;
            return bool.TryParse(this[key], out value) && value;
        }

        public double GetAsDouble(string key)
        {
            double value;
            return double.TryParse(this[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public Point GetAsPoint(string key)
        {
            var points = GetAsPoints(key);
            return (points != null && points.Count == 1) ? points[0] : new Point();
        }

        public Color GetAsColor(string key)
        {
            uint argb;
            string value = this[key];
            if (value == null || !uint.TryParse(value.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                return new Color();
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        /// <summary>
        /// The list readers give null when the key is missing.
        /// </summary>
        public List<int> GetIntList(string key)
        {
            return GetList(key, ',', s => int.Parse(s, CultureInfo.InvariantCulture));
        }

        public List<double> GetDoubleList(string key)
        {
            return GetList(key, ',', ParseDouble);
        }

        public DoubleCollection GetAsDoubleCollection(string key)
        {
            var values = GetDoubleList(key);
            return values != null ? new DoubleCollection(values) : null;
        }

        public List<Point> GetAsPoints(string key)
        {
            return GetList(key, ' ', s =>
            {
                var xy = s.Split(',');
                return new Point(ParseDouble(xy[0]), ParseDouble(xy[1]));
            });
        }

        private List<T> GetList<T>(string key, char separator, Func<string, T> parse)
        {
            string value = this[key];
            return value == null ? null : value.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(parse).ToList();
        }

        private static double ParseDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static string ToString(bool value)
        {
            return value.ToString();
        }

        public static string ToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToString(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static string ToString(Point value)
        {
            return ToString(value.X) + "," + ToString(value.Y);
        }

        public static string ToString(IEnumerable<int> values)
        {
            return String.Join(",", values.Select(v => ToString(v)));
        }

        public static string ToString(IEnumerable<double> values)
        {
            return String.Join(",", values.Select(v => ToString(v)));
        }

        public static string ToString(IEnumerable<Point> values)
        {
            return String.Join(" ", values.Select(v => ToString(v)));
        }
    }

    /// <summary>
    /// CommsMessage.ToString(Color), kept apart from the other ToString overloads: Mono, which has
    /// no PresentationCore, cannot resolve an overload of a name that has a Color one.
    /// </summary>
    public class CommsColorWriter
    {
        public static string ToString(Color value)
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", value.A, value.R, value.G, value.B);
        }
    }
}
