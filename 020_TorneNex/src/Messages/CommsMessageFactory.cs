using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace TorneNex.Messages
{
    public static class CommsMessageFactory
    {
        /// <summary>
        /// Reads one message as CommsMessage.ToXMLString writes it; throws on malformed XML.
        /// </summary>
        public static CommsMessage FromXML(string xml)
        {
            var root = XElement.Parse(xml, LoadOptions.PreserveWhitespace);
            var msg = new CommsMessage();
            msg.SetId((int?)root.Attribute("id") ?? 0);
            msg.SetResponseId((int?)root.Attribute("responseId") ?? 0);
            foreach (var param in root.Elements("param"))
            {
                msg.AddParam((string)param.Attribute("name"), param.Value);
            }
            return msg;
        }

        /// <summary>
        /// A message of a type and sub type (null for none), then key, value, key, value...;
        /// values are written in the invariant culture.
        /// </summary>
        public static CommsMessage FromParams(string type, string subType, params object[] keysAndValues)
        {
            var msg = new CommsMessage() { Type = type, SubType = subType };
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                msg.AddParam((string)keysAndValues[i], Convert.ToString(keysAndValues[i + 1], CultureInfo.InvariantCulture));
            }
            return msg;
        }

        public static CommsMessage FromDataDictionary(Dictionary<string, string> data)
        {
            var msg = new CommsMessage();
            foreach (var param in data)
            {
                msg.AddParam(param.Key, param.Value);
            }
            return msg;
        }
    }
}
