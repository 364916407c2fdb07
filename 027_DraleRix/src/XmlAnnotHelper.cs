/*
 * Static helpers read values out of annotation XML fragments (eraser width, tool type and point
 * list) and wrap a few native calls: a process check, screen-to-client conversion and window-title
 * lookup. Each fragment is put under a fresh root element so that text with several sibling
 * elements still loads, and XPath then finds the first matching top-level element. The methods
 * share no state and can be called in any order.
 */
using System;
using System.Windows;
using System.Xml;
using System.Collections.Generic;
using DraveZo;
using System.Diagnostics;
using System.Text;


namespace DraleRix
{
    public class XmlAnnotHelper
    {
        /// <summary>
        /// Returns 0 when the input is empty, has no top-level erase element or stroke-width
        /// attribute, or holds a non-integer width; malformed XML makes the InnerXml assignment
        /// throw XmlException.
        /// </summary>
        public static int GetEraserWidthFromXMLAnnotation(string annotationXML)
        {
            int eraserWidth = 0;
            if (string.IsNullOrEmpty(annotationXML))
                return eraserWidth;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment xFrag = doc.CreateDocumentFragment();
            xFrag.InnerXml = annotationXML;
            doc.DocumentElement.AppendChild(xFrag);
            var node = doc.SelectSingleNode("/SMARTToolChange/erase");
            if (node != null)
            {
                var attrs = node.Attributes;
                var attr = (XmlAttribute)attrs.GetNamedItem("stroke-width");
                if (attr != null)
                {
                    string strokeWidth = attr.Value;
                    bool lValue = int.TryParse(strokeWidth, out eraserWidth);
                    if (!lValue)
                        eraserWidth = 0;
                }
            }
            return eraserWidth;
        }

        /// <summary>
        /// Decides only by the text's start: "&lt;erase ..." gives eEraser and "&lt;polyline ..."
        /// gives ePen. Anything else, including leading whitespace, gives eInkTools.
        /// </summary>
        public static ToolType GetToolTypeFromXMLAnnotation(string annotationXML)
        {
            var toolType = ToolType.eInkTools;
            if (string.IsNullOrEmpty(annotationXML))
                return toolType;
            if (annotationXML.StartsWith("<erase"))
                toolType = ToolType.eEraser;
            else if (annotationXML.StartsWith("<polyline"))
                toolType = ToolType.ePen;
            return toolType;
        }

        public static List<Point> GetPointsFromXMLAnnotation(string annotationXML, ToolType toolType)
        {
            List<Point> pts = new List<Point>();
            if (string.IsNullOrEmpty(annotationXML))
                return pts;
            // Other tool types have no point list here, so the result is empty.
            if (toolType != ToolType.ePen && toolType != ToolType.eEraser && toolType != ToolType.eCalligraphicInk)
                return pts;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<SMARTXMLAnnotation></SMARTXMLAnnotation>");
            XmlDocumentFragment xFrag = doc.CreateDocumentFragment();
            xFrag.InnerXml = annotationXML;
            doc.DocumentElement.AppendChild(xFrag);
            // Pen and calligraphic ink read polyline; eraser reads erase.
            var node = toolType == ToolType.ePen || toolType == ToolType.eCalligraphicInk ?
                        doc.SelectSingleNode("/SMARTXMLAnnotation/polyline") :
                        doc.SelectSingleNode("/SMARTXMLAnnotation/erase");

            if (node != null)
            {
                XmlAttributeCollection attrs = node.Attributes;

                var attr = (XmlAttribute)attrs.GetNamedItem("points");

                if (attr != null)
                {
                    int iStart = 0, iStop = 0;

                    // Example: "1,2 3.5,4" becomes "1,2 3.5,4 ", which yields (1,2) and (3.5,4).
                    string xmlInnerText = attr.Value.Trim();
                    //Add one space at the end so the last coord will be added too
                    xmlInnerText += " ";


                    while (iStop != -1)
                    {
                        // The loop stops once no space remains after iStart; doubled spaces give
                        // empty tokens, which the comma check below skips.
                        iStop = xmlInnerText.IndexOf(' ', iStart);
                        if (iStop != -1)
                        {
                            string ptLine = xmlInnerText.Substring(iStart, iStop - iStart);
                            int iPos = ptLine.IndexOf(",", 0);

                            if (iPos != -1)
                            {
                                string sX = ptLine.Substring(0, iPos);
                                string sY = ptLine.Substring(iPos + 1);

                                // The invariant culture makes '.' the decimal separator whatever
                                // the locale; a non-numeric part throws FormatException.
                                Point pt = new Point(Convert.ToDouble(sX, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                                    Convert.ToDouble(sY, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                                pts.Add(pt);

                            }
                            iStart = iStop + 1;
                        }
                    }
                }
            }
            return pts;
        }

        public static bool IsBridgitRunning()
        {
            // Matches the process name without an extension.
            Process[] p = Process.GetProcessesByName("Bridgit");
            bool isRunning = p.Length > 0;
            return isRunning;
        }

        public static bool ConvertPointFromScreenToClient(IntPtr hWnd, ref Point pt)
        {
            // A zero handle returns false without calling into native code.
            if (hWnd.ToInt32() == 0)
                return false;

            // Coordinates are truncated to integers before conversion, and pt changes only when
            // the conversion succeeds.
            System.Drawing.Point logPt = new System.Drawing.Point((int)pt.X, (int)pt.Y);
            bool isConverted = NativeInteropMethods.ScreenToClient(hWnd, ref logPt);
            if (isConverted)
            {
                pt.X = logPt.X / DPIUtils.DPIX;
                pt.Y = logPt.Y / DPIUtils.DPIY;
            }
            return isConverted;

        }
        public static string GetWindowTitle(IntPtr hWnd)
        {
            // The 512 capacity is also passed as the maximum length, so longer titles come back
            // cut short.
            StringBuilder builder = new StringBuilder(512);
            NativeInteropMethods.GetWindowText(hWnd, builder, 512);
            string strWindowTitle = builder.ToString();
            return strWindowTitle;
        }

    }
}
