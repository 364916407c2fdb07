using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Media;
using System.Windows;
using DraveZo;

namespace DraveZo
{
	/// <summary>
	/// Static helpers that read SDK tool-change and annotation XML. Each call parses its input
	/// again, and a malformed fragment makes the XML parser throw to the caller.
	/// </summary>
	public static class ToolManagerHelper
	{
		/// <summary>
		/// This method parses the tool change XML and reports the meta source
		/// </summary>
		/// <param name="toolChangeXML">The tool change XML</param>
		/// <returns>The source of the tool, eg. Notebook or VelleVio</returns>
		public static string GetToolMetaDataSource(string toolChangeXML)
		{
			string metaSource = string.Empty;
			if (string.IsNullOrEmpty(toolChangeXML))
			{
				return string.Empty;
			}

			XmlDocument xmlDoc = new XmlDocument();
			// The payload may hold several sibling elements with no single root, so it is loaded
			// as a fragment under a fixed wrapper element. The XPath queries below depend on that
			// wrapper name.
			xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
			XmlDocumentFragment docFrag = xmlDoc.CreateDocumentFragment();
			docFrag.InnerXml = toolChangeXML;
			xmlDoc.DocumentElement.AppendChild(docFrag);

			// Only the first tool_meta_data child is read. A missing element or attribute gives an
			// empty string, not null.
			XmlNode toolNode = xmlDoc.SelectSingleNode("/SMARTToolChange/tool_meta_data");
			if (toolNode != null)
			{
				XmlAttributeCollection attribs = (XmlAttributeCollection)toolNode.Attributes;
				XmlAttribute attr = (XmlAttribute)attribs.GetNamedItem("source");
				if (attr != null)
				{
					metaSource = attr.Value;
				}
			}
			return metaSource;
		}

		/// <summary>
		/// This method parses the tool change XML and returns the meta mode (inking, eraser, etc)
		/// </summary>
		/// <param name="toolChangeXML">The tool change xml</param>
		/// <returns>The mode, eg. inking, eraser, etc.</returns>
		public static string GetToolMetaDataMode(string toolChangeXML)
		{
			string metaSource = string.Empty;
			if (string.IsNullOrEmpty(toolChangeXML))
			{
				return string.Empty;
			}

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
			XmlDocumentFragment docFrag = xmlDoc.CreateDocumentFragment();
			docFrag.InnerXml = toolChangeXML;
			xmlDoc.DocumentElement.AppendChild(docFrag);

			// Reads the same tool_meta_data element as GetToolMetaDataSource, but takes the mode
			// attribute.
			XmlNode toolNode = xmlDoc.SelectSingleNode("/SMARTToolChange/tool_meta_data");
			if (toolNode != null)
			{
				XmlAttributeCollection attribs = (XmlAttributeCollection)toolNode.Attributes;
				XmlAttribute attr = (XmlAttribute)attribs.GetNamedItem("mode");
				if (attr != null)
				{
					metaSource = attr.Value;
				}
			}
			return metaSource;
		}

		/// <summary>
		/// This method parses the tool change XML and returns the source of its meta element.
		/// </summary>
		/// <param name="toolChangeXML">The tool change XML</param>
		/// <returns>The meta source, or an empty string</returns>
		public static string GetMetaSource(string toolChangeXML)
		{
			return GetMetaAttribute(toolChangeXML, "source");
		}

		/// <summary>
		/// The named attribute of the tool change's meta element, or an empty string.
		/// </summary>
		private static string GetMetaAttribute(string toolChangeXML, string name)
		{
			string metaSource = string.Empty;
			if (string.IsNullOrEmpty(toolChangeXML))
			{
				return string.Empty;
			}

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
			XmlDocumentFragment docFrag = xmlDoc.CreateDocumentFragment();
			docFrag.InnerXml = toolChangeXML;
			xmlDoc.DocumentElement.AppendChild(docFrag);

			// This reads the meta element, not tool_meta_data. The two source attributes are
			// separate values.
			XmlNode metaNode = xmlDoc.SelectSingleNode("/SMARTToolChange/meta");
			if (metaNode != null)
			{
				XmlAttributeCollection attribs = (XmlAttributeCollection)metaNode.Attributes;
				XmlAttribute attr = (XmlAttribute)attribs.GetNamedItem(name);
				if (attr != null)
				{
					metaSource = attr.Value;
				}
			}
			return metaSource;
		}

		/// <summary>
		/// This method parses to tool change XML to determine the source of the change.
		/// </summary>
		/// <param name="toolChangeXML">The tool override XML to parse</param>
		/// <returns>True if the XML is from Notebook, else false</returns>
		public static bool IsToolChangeFromNotebook(string toolChangeXML)
		{
			bool fromNotebook = false;

			// the meta source can either be 'VelleVio' or 'Notebook'
			string source = GetMetaSource(toolChangeXML);
			// The comparison is ordinal and case-sensitive, so "notebook" does not match.
			if (!string.IsNullOrEmpty(source) && source.Equals("Notebook"))
			{
				fromNotebook = true;
			}
			return fromNotebook;
		}

		/// <summary>
		/// This method parses to tool change XML to determine the source of the change.
		/// </summary>
		/// <param name="toolChangeXML">The tool change XML to parse</param>
		/// <returns>True if the source is from VelleVio, else false</returns>
		public static bool IsToolChangeFromVelleVio(string toolChangeXML)
		{
			bool fromVelleVio = false;

			// the meta source can either be 'VelleVio' or 'Notebook'
			string source = GetMetaSource(toolChangeXML);
			// The comparison is case-sensitive. An empty or missing source gives false here and
			// also false from IsToolChangeFromNotebook.
			if (!string.IsNullOrEmpty(source) && source.Equals("VelleVio"))
			{
				fromVelleVio = true;
			}
			return fromVelleVio;
		}

		/// <summary>
		/// This method parses a tool change XML and returns the pointer id encoded in the XML.
		/// </summary>
		/// <param name="toolChangeXML">The tool change XML</param>
		/// <returns>The pointer id (-1 for n/a)</returns>
		public static int GetPointerIDFromToolchange(string toolChangeXML)
		{
			// -1 means there is no pointer id: the input is empty, the attribute is missing, or it
			// is not an integer.
			int pointerId = -1;
			if (string.IsNullOrEmpty(toolChangeXML))
			{
				return pointerId;
			}

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
			XmlDocumentFragment docFrag = xmlDoc.CreateDocumentFragment();
			docFrag.InnerXml = toolChangeXML;
			xmlDoc.DocumentElement.AppendChild(docFrag);

			XmlNode toolNode = xmlDoc.SelectSingleNode("/SMARTToolChange/tool_meta_data");
			if (toolNode != null)
			{
				XmlAttributeCollection attribs = (XmlAttributeCollection)toolNode.Attributes;
				XmlAttribute attr = (XmlAttribute)attribs.GetNamedItem("pointer_id");
				if (attr != null)
				{
					string pidStr = attr.Value;
					bool ok = Int32.TryParse(pidStr, out pointerId);
					if (!ok)
					{
						// TryParse sets the out value to 0 on failure, so -1 has to be put back.
						pointerId = -1;
					}
				}
			}
			return pointerId;
		}

		/// <summary>
		/// Only values found in the XML are written, and everything else keeps the caller's value.
		/// The exception is isCalligraphic, which is reset to false whenever the input is
		/// non-empty. isCalligraphic is never set to true.
		/// </summary>
		public static void GetPenOptionsFromToolChange(string toolChangeXML, ref Color color, ref int width,
				ref bool isHighlighter, ref bool isCalligraphic, ref Dictionary<string, object> typedAttributes)
		{
			if (string.IsNullOrEmpty(toolChangeXML))
				return;

			isCalligraphic = false;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
			XmlDocumentFragment docFrag = xmlDoc.CreateDocumentFragment();
			docFrag.InnerXml = toolChangeXML;
			xmlDoc.DocumentElement.AppendChild(docFrag);

			XmlNode node = xmlDoc.SelectSingleNode("/SMARTToolChange/polyline");
			if (node != null)
			{
				XmlAttributeCollection attribs = (XmlAttributeCollection)node.Attributes;
				XmlAttribute attr = (XmlAttribute)attribs.GetNamedItem("stroke");
				if (attr != null)
				{
					// ColorConverter throws on an unrecognised colour string, and the exception is
					// not caught here.
					color = (Color)ColorConverter.ConvertFromString(attr.Value);
				}

				attr = (XmlAttribute)attribs.GetNamedItem("stroke-width");
				if (attr != null)
				{
					string strWidth = attr.Value;
					// Tries an integer first. A fractional width such as "3.7" falls back to a
					// double parse and is truncated to 3. A value that fails both parses becomes
					// 2. The double parse uses the invariant culture.
					bool ok = Int32.TryParse(strWidth, out width);
					if (!ok)
					{
						double tempWidth = 0;
						ok = double.TryParse(strWidth, System.Globalization.NumberStyles.Float,
							System.Globalization.CultureInfo.InvariantCulture, out tempWidth);
						width = ok ? (int)tempWidth : 2;
					}

				}

				attr = (XmlAttribute)attribs.GetNamedItem("hilighter");
				if (attr != null)
				{
					string strHilighter = attr.Value;
					int tempVal = 0;
					bool ok = Int32.TryParse(strHilighter, out tempVal);
					if (ok)
					{
						// The highlighter flag is only changed when the value is a whole number. 1
						// means true and any other integer means false.
						isHighlighter = (tempVal == 1);
					}
				}

				// The typed attributes are kept under their XML names: the dash array as a list of
				// doubles, the opacity as a double, the markers as text.
				foreach (XmlAttribute typed in attribs)
				{
					switch (typed.Name)
					{
						case "stroke-dasharray":
							typedAttributes[typed.Name] = typed.Value.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
								.Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToList();
							break;
						case "opacity":
							typedAttributes[typed.Name] = double.Parse(typed.Value, System.Globalization.CultureInfo.InvariantCulture);
							break;
						case "marker-start":
						case "marker-end":
							typedAttributes[typed.Name] = typed.Value;
							break;
					}
				}
			}
		}

		public static int GetEraserWidthFromToolChange(string toolChangeXML)
		{
			int eraserWidth = 0;
			if (string.IsNullOrEmpty(toolChangeXML))
				return eraserWidth;

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
			XmlDocumentFragment docFrag = xmlDoc.CreateDocumentFragment();
			docFrag.InnerXml = toolChangeXML;
			xmlDoc.DocumentElement.AppendChild(docFrag);

			// Prefers an eraser_tool element and falls back to erase. Width is 0 when neither
			// element or the attribute is present, and also when the value does not parse.
			XmlNode node = xmlDoc.SelectSingleNode("/SMARTToolChange/eraser_tool");
			if (node == null)
			{
				node = xmlDoc.SelectSingleNode("/SMARTToolChange/erase");
			}
			if (node != null)
			{
				XmlAttributeCollection attribs = (XmlAttributeCollection)node.Attributes;
				XmlAttribute attr = (XmlAttribute)attribs.GetNamedItem("stroke-width");
				if (attr != null)
				{
					string strWidth = attr.Value;
					bool ok = Int32.TryParse(strWidth, out eraserWidth);
					if (!ok)
					{
						double tempWidth = 0;
						ok = double.TryParse(strWidth, System.Globalization.NumberStyles.Float,
							System.Globalization.CultureInfo.InvariantCulture, out tempWidth);
						eraserWidth = ok ? (int)tempWidth : 0;
					}
				}
			}
			return eraserWidth;
		}

		/// <summary>
		/// Only Pen, Highlighter and Eraser are handled; any other tool gives an empty list. Eraser
		/// reads the erase element, and the others read polyline.
		/// </summary>
		public static List<Point> GetPointsFromXMLAnnotation(string annotationXML, ToolType toolType)
		{
			List<Point> pts = new List<Point>();
			if (string.IsNullOrEmpty(annotationXML))
				return pts;

			if (toolType != ToolType.Pen && toolType != ToolType.Highlighter && toolType != ToolType.Eraser)
				return pts;

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<SMARTXMLAnnotation></SMARTXMLAnnotation>");
			XmlDocumentFragment docFrag = xmlDoc.CreateDocumentFragment();
			docFrag.InnerXml = annotationXML;
			xmlDoc.DocumentElement.AppendChild(docFrag);

			XmlNode node = toolType == ToolType.Eraser ? xmlDoc.SelectSingleNode("/SMARTXMLAnnotation/erase") :
				xmlDoc.SelectSingleNode("/SMARTXMLAnnotation/polyline");
			if (node != null)
			{
				XmlAttributeCollection attribs = (XmlAttributeCollection)node.Attributes;
				XmlAttribute attr = (XmlAttribute)attribs.GetNamedItem("points");
				if (attr != null)
				{
					int iStart = 0;
					int iEnd = 0;
					string ptsString = attr.Value.Trim();
					// A trailing space is added so the last pair also ends in a delimiter. For
					// example, "1,2 3.5,4" gives (1,2) and (3.5,4).
					ptsString += " ";
					while (iEnd != -1)
					{
						iEnd = ptsString.IndexOf(' ', iStart);
						if (iEnd != -1)
						{
							string coord = ptsString.Substring(iStart, iEnd - iStart);
							int iComma = coord.IndexOf(",", 0);
							// A token without a comma is skipped. Repeated spaces produce empty
							// tokens, and these are skipped the same way.
							if (iComma != -1)
							{
								string xCoord = coord.Substring(0, iComma);
								string yCoord = coord.Substring(iComma + 1);

								// The invariant culture keeps "." as the decimal separator. A
								// non-numeric coordinate throws FormatException.
								Point pt = new Point(Convert.ToDouble(xCoord, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
									Convert.ToDouble(yCoord, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
								pts.Add(pt);
							}
							iStart = iEnd + 1;
						}
					}
				}
			}
			return pts;
		}

		public static ToolType GetToolTypeFromXMLAnnotation(string annotationXML)
		{
			ToolType toolType = ToolType.None;
			if (string.IsNullOrEmpty(annotationXML))
				return toolType;

			// Only the first characters are checked, so leading whitespace or an XML declaration
			// gives None. Polyline maps to Pen even for highlighter strokes.
			if (annotationXML.StartsWith("<erase"))
			{
				toolType = ToolType.Eraser;
			}
			else if (annotationXML.StartsWith("<polyline"))
			{
				toolType = ToolType.Pen;
			}
			return toolType;
		}

		/// <summary>
		/// Determines what type of input was used to generate a tool change xml
		/// </summary>
		/// <param name="toolChangeXML">The tool change xml</param>
		/// <returns>The input type</returns>
		public static SBSDK.InputType GetInputTypeFromToolchange(string toolChangeXML)
		{
			SBSDK.InputType inputType = SBSDK.InputType.Unknown;
			string inputTypeString = GetMetaInputType(toolChangeXML);

			// Matching is case-insensitive. "mouse" maps to NotBoard, and unknown or missing
			// values stay Unknown.
			if (!string.IsNullOrEmpty(inputTypeString))
			{
				if (inputTypeString.Equals("pen", StringComparison.OrdinalIgnoreCase))
				{
					inputType = SBSDK.InputType.Pen;
				}
				else if (inputTypeString.Equals("finger", StringComparison.OrdinalIgnoreCase))
				{
					inputType = SBSDK.InputType.Touch;
				}
				else if (inputTypeString.Equals("mouse", StringComparison.OrdinalIgnoreCase))
				{
					inputType = SBSDK.InputType.NotBoard;
				}
			}

			return inputType;
		}
	
		/// <summary>
		/// The input_type attribute of the tool change's meta element, or an empty string.
		/// </summary>
		public static string GetMetaInputType(string toolChangeXML)
		{
			return GetMetaAttribute(toolChangeXML, "input_type");
		}

		// Board pen widths of the four pen sizes, thinnest first; the thickness slider runs over
		// the same widths.
		private static readonly int[] SBPenWidths = { 2, 3, 5, 8 };
		// Board eraser widths of the small, medium and large erasers.
		private static readonly int[] SBEraserWidths = { 20, 40, 80 };

		public static int GetSBPenWidthFromInkTool(PenSize penSize)
		{
			return SBPenWidths[(int)penSize];
		}

		/// <summary>
		/// The thinnest pen size whose width is at least the board width.
		/// </summary>
		public static PenSize GetInkToolPenWidthFromSB(int width)
		{
			return (PenSize)SizeIndex(SBPenWidths, width);
		}

		/// <summary>
		/// The index of the first width at least the given one; the last index when all are below.
		/// </summary>
		private static int SizeIndex(int[] widths, int width)
		{
			int i = 0;
			while (i < widths.Length - 1 && width > widths[i])
			{
				i++;
			}
			return i;
		}

		public static int GetSliderValueFromSB(int width)
		{
			return Math.Max(1, Math.Min(SBPenWidths[SBPenWidths.Length - 1], width));
		}

		public static PenSize GetInkToolPenFromSliderValue(int sliderValue)
		{
			return GetInkToolPenWidthFromSB(sliderValue);
		}

		/// <summary>
		/// Other, like Medium, gives the medium width.
		/// </summary>
		public static int GetSBEraserWidthFromInkTool(InkTool.InkEraserSize eraserSize)
		{
			return eraserSize == InkTool.InkEraserSize.Other ? SBEraserWidths[1] : SBEraserWidths[(int)eraserSize];
		}

		public static InkTool.InkEraserSize GetInkToolEraserSizeFromSB(this int width)
		{
			return (InkTool.InkEraserSize)SizeIndex(SBEraserWidths, width);
		}

		public static Color GetInkToolColorFromPenColor(this PenColor penColor)
		{
			switch (penColor)
			{
				case PenColor.Red: return InkTool.Red;
				case PenColor.Green: return InkTool.Green;
				case PenColor.Blue: return InkTool.Blue;
				case PenColor.Yellow: return InkTool.HighlighterYellow;
				case PenColor.Highlighter: return InkTool.HighlighterGreen;
				default: return InkTool.Black;
			}
		}
	}
}
