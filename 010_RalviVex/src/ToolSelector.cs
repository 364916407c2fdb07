using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using SBSDKUtilities;
using Microsoft.Office.Interop.Excel;

namespace RalviVex
{
    public class ToolSelector
    {
        #region Handlers

        /// <summary>
        /// Raised with true for the eraser and false for pen or highlighter.
        /// </summary>
        public event ShowNotificationBubbleHandler ShowChooseColorBubble;
        public delegate void ShowNotificationBubbleHandler(bool bEraser); //Eraser or not

        #endregion Handlers

        #region Public Getter/Setter Properites
        /// <summary>
        /// Gets or sets the Handler to the MSO. This can be used to turn on or off the MS Ink Annotations
        /// </summary>
        /// <value>The MSO handle.</value>
        public IMSOHandler MSOHandler { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [accept tool changes]. if, true, the AnnotGraphFrame will choose the last Tool the user selected
        /// </summary>
        /// <value><c>true</c> if [accept tool changes]; otherwise, <c>false</c>.</value>
        public bool AcceptToolChanges
        {
            get
            {
                return acceptToolChanges;
            }
            set
            {
                acceptToolChanges = value;
                if (acceptToolChanges)
                {
                    // Turning the flag on immediately applies the last stored tool; turning it off
                    // changes nothing.
                    applyToolChange();
                }
            }
        }
        #endregion

        #region Privates
        private Color m_lastToolColor = Color.Black;
        private Application _application;
        private SBSDKHelper.ToolType m_lastTool = SBSDKHelper.ToolType.Selection;
        private bool bIsOffice2007;
        private bool acceptToolChanges;
        private bool m_bShowPenBubble = true;
        private bool m_bShowEraserBubble = true;
        #endregion

        #region Constructors
        public ToolSelector(Application application)
        {
            _application = application;
            string strVer = _application.Version;
            string str = strVer.Split('.')[0];
            int nVer = Convert.ToInt32(str);
            // Only major versions 12 and 13 count as 2007; any later version uses the ballpoint
            // pen command. Convert.ToInt32 throws if the part before the first dot is not numeric.
            if (nVer >= 12 && nVer < 14)   //Excel 2007
                bIsOffice2007 = true;
        }
        #endregion Constructors


        #region EventHandlers
        public void connector_ToolTypeChanged(int boardNumber, int pointerID, SBSDKHelper.ToolType toolType, Color color, bool bForceUpdate)
        {
            // The tool and colour are always stored, even when changes are not accepted, so a
            // later applyToolChange or AcceptToolChanges = true applies the latest one.
            m_lastTool = toolType;
            m_lastToolColor = color;

            //if the AcceptToolChanged = true, then instantly change the tool
            if (AcceptToolChanges)
            {
                applyToolChange();
            }
        }
        //
        //Added this function to avoid changing tool back to 'Pen' or 'Eraser'
        //in Combined drawing mode
        public void applyToolChangeIfNotSelection()
        {
            // Used in combined drawing mode so a stored Selection does not re-run the select
            // command.
            if (m_lastTool != SBSDKHelper.ToolType.Selection)
                applyToolChange();
        }
        /// <summary>
        /// Sends the ink command for the last stored tool. MSOHandler must be set before any call;
        /// unknown tool types do nothing.
        /// </summary>
        public void applyToolChange()
        {
            switch (m_lastTool)
            {
                case SBSDKHelper.ToolType.Selection:
                    try
                    {
                        MSOHandler.ExecuteMSO("ObjectsSelect");
                    }
                    catch (Exception e)
                    {
                        // A failed first attempt is retried once after a 600 ms pause; if the
                        // retry also throws, the exception propagates to the caller.
                        System.Threading.Thread.Sleep(600);
                        MSOHandler.ExecuteMSO("ObjectsSelect");
                    }
                    
                    // ObjectsSelect is always sent once more after the try/catch, so on success it
                    // runs twice and after a retry three times.
                    MSOHandler.ExecuteMSO("ObjectsSelect");
                    // Going back to selection re-arms both hints, so the next pen or eraser pick
                    // shows its hint again.
                    m_bShowPenBubble = true;
                    m_bShowEraserBubble = true;
                    break;
                case SBSDKHelper.ToolType.Pen:
                    try
                    {
                        // Activation errors are ignored so the ink command is still sent when
                        // there is no usable active window.
                        _application.ActiveWindow.Activate();
                    }
                    catch (Exception e)
                    {
                        
                    }
                    
                    // The pen command differs by version: felt-tip for 2007, ballpoint otherwise.
                    MSOHandler.ExecuteMSO(bIsOffice2007 ? "InkFeltTipPen" : "InkBallpointPen");
                    // Show the pen bubble only once, not every time the tool is selected
                    if (m_bShowPenBubble)
                    {
                        // Throws a NullReferenceException if nobody has subscribed to
                        // ShowChooseColorBubble; the flag is cleared only after the raise returns.
                        ShowChooseColorBubble(false);
                        m_bShowPenBubble = false;
                    }
                    // After Pen->Eraser->Pen, the eraser bubble should be shown next time the tool is changed to Eraser
                    m_bShowEraserBubble = true;
                    break;
                case SBSDKHelper.ToolType.Eraser:
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (Exception e)
                    {

                    }
                    
                    MSOHandler.ExecuteMSO("InkEraser");
                    // Show the eraser bubble only once, not every time the tool is selected
                    if (m_bShowEraserBubble)
                    {
                        ShowChooseColorBubble(true);
                        m_bShowEraserBubble = false;
                    }
                    // After Eraser->Pen->Eraser, the pen bubble should be shown next time the tool is changed to Pen
                    m_bShowPenBubble = true;
                    break;
                // The highlighter shares the pen hint and flag, so after a pen hint a highlighter
                // pick shows none, and the reverse also holds.
                case SBSDKHelper.ToolType.Highlighter:
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (Exception e)
                    {

                    }
                    
                    MSOHandler.ExecuteMSO("InkHighlighter");
                    // Show the pen bubble only once, not every time the tool is selected
                    if (m_bShowPenBubble)
                    {
                        ShowChooseColorBubble(false);
                        m_bShowPenBubble = false;
                    }
                    // After Pen->Eraser->Pen, the eraser bubble should be shown next time the tool is changed to Eraser
                    m_bShowEraserBubble = true;
                    break;
                default:
                    break;
            }
        }
        //
        public void applySelectionToolChange()
        {
            // only change to the selection tool if the last one is not 'Seletion'
            if (m_lastTool != SBSDKHelper.ToolType.Selection)
            {
                // The tool is recorded as Selection before the commands are sent, so it stays
                // Selection even if they throw. The hint flags are not reset here, unlike in
                // applyToolChange.
                m_lastTool = SBSDKHelper.ToolType.Selection;

                try
                {
                    MSOHandler.ExecuteMSO("ObjectsSelect");
                }
                catch (Exception e)
                {
                    System.Threading.Thread.Sleep(600);
                    MSOHandler.ExecuteMSO("ObjectsSelect");
                }

                MSOHandler.ExecuteMSO("ObjectsSelect");
            }
        }

        List<XmlAnnotWindowHandler> xmlAnnotHandlerList = new List<XmlAnnotWindowHandler>();
        public void AddXmlAnnotHandler(XmlAnnotWindowHandler xmlAnnotHandler)
        {
            // A handler is added only once; adding it again has no effect.
            if (!xmlAnnotHandlerList.Contains(xmlAnnotHandler))
            {
                xmlAnnotHandlerList.Add(xmlAnnotHandler);
            }
        }

        public void removeXmlAnnothandler(XmlAnnotWindowHandler xmlAnnotHandler)
        {
            // Removing a handler that is not in the list has no effect.
            if (xmlAnnotHandlerList.Contains(xmlAnnotHandler))
            {
                xmlAnnotHandlerList.Remove(xmlAnnotHandler);
            }
        }

        #endregion

    }
}
