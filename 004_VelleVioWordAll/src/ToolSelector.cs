/*
 * Translates tool changes reported by a board SDK callback into Word ink and selection commands.
 * connector_ToolTypeChanged stores the latest tool and colour, and applies them only while
 * AcceptToolChanges is true; setting that property to true replays the stored tool.
 * applyToolChange runs the matching ribbon command through MSOHandler, so MSOHandler must be
 * assigned first. Two flags raise the ShowChooseColorBubble event once per switch between drawing
 * tools and the eraser. A separate list holds XmlAnnotWindowHandler objects without duplicates.
 */
using Microsoft.Office.Interop.Word;
using SBSDKUtilities;
using DraveZo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace VelleVio_Word_All
{
    public class ToolSelector
    {
        public event ShowNotificationBubbleHandler ShowChooseColorBubble;
        public delegate void ShowNotificationBubbleHandler(bool bEraser);

        private Application _application;
        public IMSOHandler MSOHandler { get; set; }
        /// <summary>
        /// Last tool reported by the callback, which applyToolChange reads; it holds the enum
        /// default until the first report.
        /// </summary>
        SBSDKHelper.ToolType m_lastTool;
        Color m_lastToolColor = Color.Black;
        private bool acceptToolChanges;
        /// <summary>
        /// Setting true immediately replays the stored tool, so a tool picked while changes were
        /// blocked takes effect on unblock.
        /// </summary>
        public bool AcceptToolChanges
        {
            get { return acceptToolChanges; }
            set
            {
                acceptToolChanges = value;
                if (acceptToolChanges == true)
                {
                    applyToolChange();
                }
            }
        }

        /// <summary>
        /// Each flag is true when the next switch to its tool kind should raise the bubble event.
        /// </summary>
        private bool m_bShowPenBubble = true;
        private bool m_bShowEraserBubble = true;

        /// <summary>
        /// True when Word's major version is 12 or 13; it picks the pen command used for the ePen
        /// tool.
        /// </summary>
        private bool bIsOffice2007 = false;

        List<XmlAnnotWindowHandler> xmlAnnotHandlerList = new List<XmlAnnotWindowHandler>();

        public ToolSelector(Application application)
        {
            _application = application;
            string officeVersion = _application.Version;
            string output;
            int num;
            // Reads the major number before the first dot, so "12.0" gives 12 (flag set) and
            // "14.0" gives 14 (flag clear); a non-numeric prefix makes ToInt32 throw.
            output = officeVersion.Split('.')[0];
            num = System.Convert.ToInt32(output);
            if ((num >= 12) && (num < 14))
            {
                bIsOffice2007 = true;
            }

        }


        public void connector_ToolTypeChanged(int boardNumber, int pointerID, SBSDKHelper.ToolType toolType, Color color, bool bForceUpdate)
        {
            // A repeated report with the same tool and colour is ignored unless bForceUpdate is
            // set.
            if ((m_lastTool != toolType) || (m_lastToolColor != color) || bForceUpdate)
            {
                m_lastTool = toolType;
                m_lastToolColor = color;

				if (AcceptToolChanges)
				{
					applyToolChange();
				}
            }            
        }

        public void applyToolChange()
        {
            switch (m_lastTool)
            {
                // Selector
                case SBSDKHelper.ToolType.eNoPen:
                // Activation is retried once after 200 ms; a second failure is swallowed.
                try
                {
                    _application.ActiveWindow.Activate();
                }
                catch (Exception)
                {
                    Thread.Sleep(200);
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (Exception)
                    {

                    }
                }
                    
                // The command is retried once after 200 ms; if the retry also throws, the
                // exception leaves the method.
                try
                {
                    MSOHandler.ExecuteMSO("ObjectsSelect");
                }
                catch (Exception)
                {
                    Thread.Sleep(200);
                    MSOHandler.ExecuteMSO("ObjectsSelect");
                }

                MSOHandler.ExecuteMSO("ObjectsSelect");
                // Selecting resets both flags, so the next pen or eraser shows its bubble again.
                m_bShowPenBubble = true;
                m_bShowEraserBubble = true;
                    break;

                // Pen
                case SBSDKHelper.ToolType.ePen:
                    // Only ArgumentException is swallowed here; other activation failures
                    // propagate.
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (ArgumentException)
                    { }                    
                    // Versions 12 and 13 get the felt-tip command, all others the ballpoint
                    // command.
                    MSOHandler.ExecuteMSO(bIsOffice2007 ? "InkFeltTipPen" : "InkBallpointPen");
                    // The bubble fires once per run of drawing tools; choosing the eraser or
                    // selector re-arms it.
                    if (m_bShowPenBubble)
                    {
                        ShowChooseColorBubble(false);
                        m_bShowPenBubble = false;
                    }
                    m_bShowEraserBubble = true;
                    break;

                // Highlighter
                case SBSDKHelper.ToolType.eDashedPen:
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (ArgumentException)
                    { }
                    MSOHandler.ExecuteMSO("InkHighlighter");
                    if (m_bShowPenBubble)
                    {
                        ShowChooseColorBubble(false);
                        m_bShowPenBubble = false;
                    }
                    m_bShowEraserBubble = true;
                    break;

                // Eraser
                case SBSDKHelper.ToolType.eEraserPen:
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (ArgumentException)
                    { }
                    MSOHandler.ExecuteMSO("InkEraser");
                    // Passing true tells handlers the bubble is for the eraser.
                    if (m_bShowEraserBubble)
                    {
                        ShowChooseColorBubble(true);
                        m_bShowEraserBubble = false;
                    }
                    m_bShowPenBubble = true;
                    break;
                // Other tool types leave Word and both flags unchanged.
                default:
                    break;
            }
        }

        #region AbsolutSearch
        public void AddXmlAnnotHandler(XmlAnnotWindowHandler xmlAnnotHandler)
        {
            // The Contains check keeps each handler in the list at most once.
            if (!xmlAnnotHandlerList.Contains(xmlAnnotHandler))
            {
                xmlAnnotHandlerList.Add(xmlAnnotHandler);
            }
        }

        public void removeXmlAnnothandler(XmlAnnotWindowHandler xmlAnnotHandler)
        {
            // Removing a handler that is not in the list does nothing.
            if (xmlAnnotHandlerList.Contains(xmlAnnotHandler))
            {
                xmlAnnotHandlerList.Remove(xmlAnnotHandler);
            }
        }
        #endregion            

    }
}
