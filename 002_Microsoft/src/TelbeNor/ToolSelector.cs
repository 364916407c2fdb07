/*
 * Turns board tool changes into PowerPoint ink commands run through MSOHandler.ExecuteMSO.
 * connector_ToolTypeChanged records the latest tool and color and drops repeats of the same pen or
 * highlighter. While AcceptToolChanges is on, it calls applyToolChange, and presentation mode
 * means at least one PresentationState is registered. In presentation mode every tool case does
 * nothing; otherwise the active window is activated when it owns the foreground, and the matching
 * command runs. Two flags make the color-choice bubble show once per switch between drawing tools
 * and the eraser, and the Office version read at construction selects the Office 2007 variants.
 */
using System;
using System.Collections.Generic;

using VelleVio.PPTToolbar;
using SBSDKUtilities;
using TorneNex;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.PowerPoint;

namespace TelbeNor
{
    public class ToolSelector
    {

        #region PowerpointAPI
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr GetParent(IntPtr hWnd);

        public delegate void ShowNotificationBubbleHandler(bool bEraser);

        public event ShowNotificationBubbleHandler ShowChooseColorBubble;

        /// <summary>
        /// Must be set before applyToolChange reaches a tool case that runs a command.
        /// </summary>
        public IMSOHandler MSOHandler { get; set; }

        /// <summary>
        /// Ignores duplicates; the number of registered presentations decides presentation mode in
        /// connector_ToolTypeChanged.
        /// </summary>
        internal void AddPresentation(PresentationState state)
        {
            if (!_presentations.Contains(state))
                _presentations.Add(state);
        }

        internal void RemovePresentation(PresentationState state)
        {
            _presentations.Remove(state);
        }

        /// <summary>
        /// Kept free of duplicates by AddXmlAnnotHandler.
        /// </summary>
        List<XmlAnnotWindowHandler> xmlAnnotHandlerList = new List<XmlAnnotWindowHandler>();
        List<PresentationState> _presentations = new List<PresentationState>();

        /// <summary>
        /// Last tool color seen; it is compared only when the last tool was a pen or highlighter.
        /// </summary>
        private Color m_lastToolColor = Color.Black;

        /// <summary>
        /// Office 2007 means a major version of 12 or 13: "12.0" splits to "12" and converts to 12.
        /// A major part that is not a number makes Convert.ToInt32 throw.
        /// </summary>
        public ToolSelector(Microsoft.Office.Interop.PowerPoint.Application application)
        {
            bIsXP = SBSDKHelper.IsWindowsXP();

            this._application = application;
            System.String version = _application.Version;
            String versionNumber = version.Split('.')[0];
            int iVersionNumber = Convert.ToInt32(versionNumber);
            if (iVersionNumber >= 12 && iVersionNumber < 14)
            {
                bIsOffice2007 = true;
            }
        }

        Microsoft.Office.Interop.PowerPoint.Application _application;
        SBSDKHelper.ToolType m_lastTool;
        /// <summary>
        /// True means the color-choice bubble is due on the next pen or highlighter switch; it is
        /// cleared after showing and re-armed by the eraser and cursor cases.
        /// </summary>
        bool m_bShowPenBubble = true;
        /// <summary>
        /// The same for the eraser bubble, re-armed by the pen, highlighter and cursor cases.
        /// </summary>
        bool m_bShowEraserBubble = true;

        private bool bIsOffice2007;
        private bool bIsXP;
        private bool acceptToolChanges;

        /// <summary>
        /// Turning this on applies the remembered tool at once, always treated as outside
        /// presentation mode; turning it off only stops later changes.
        /// </summary>
        public bool AcceptToolChanges
        {
            get { return acceptToolChanges; }
            set
            {
                acceptToolChanges = value;
                if (acceptToolChanges)
                    this.applyToolChange(false);
            }
        }

        /// <summary>
        /// Records every change even while AcceptToolChanges is off, so turning it on later applies
        /// the newest tool. Unless forced, a change is skipped only when the last tool was a pen or
        /// highlighter and both tool and color match; repeated eraser or cursor changes are always
        /// applied. Example: black pen then black pen is skipped, but red pen is applied.
        /// </summary>
        public void connector_ToolTypeChanged(int boardNumber, int pointerId, SBSDKHelper.ToolType toolType, System.Drawing.Color color, bool bForceUpdate)
        {

            if (!bForceUpdate)
            {
                if (m_lastTool == SBSDKUtilities.SBSDKHelper.ToolType.Pen || m_lastTool == SBSDKUtilities.SBSDKHelper.ToolType.Highlighter)
                {
                    if (m_lastTool == toolType && m_lastToolColor == color) return;
                }
            }


            m_lastTool = toolType;
            m_lastToolColor = color;

            if (AcceptToolChanges)
            {
                lock (_presentations)
                {
                    applyToolChange(_presentations.Count > 0);
                }
            }
        }

        /// <summary>
        /// Climbs GetParent until it returns zero and gives back the last non-zero handle; a window
        /// with no parent returns itself.
        /// </summary>
        private int GetTopLevelParent(IntPtr hWnd)
        {
            IntPtr parent, oldPtr;

            oldPtr = hWnd;
            parent = GetParent(oldPtr);
            while (parent != IntPtr.Zero)
            {
                oldPtr = parent;
                parent = GetParent(oldPtr);
            }
            return oldPtr.ToInt32();
        }

        /// <summary>
        /// Runs the command for m_lastTool. Outside presentation mode, the foreground window must
        /// be the top-level ancestor of PowerPoint's active window. If it is not, only the Activate
        /// calls are skipped and the command still runs. Any exception during that check, such as
        /// reading ActiveWindow, ends the call with nothing changed.
        /// </summary>
        public void applyToolChange(bool isPresentationMode)
        {
            // With no registered presentation on Windows XP, nothing is applied.
            if (_presentations.Count == 0 && bIsXP)
                return;

            bool bApplySucceded = true;

            //Check and only apply tool change when PPT is in foreground (Differs per mode)
            if (!isPresentationMode)
            {
                IntPtr current = GetForegroundWindow();

                try
                {
                    if (current.ToInt32() != GetTopLevelParent(new IntPtr(_application.ActiveWindow.HWND)))
                    {

                        bApplySucceded = false;
                    }
                }
                catch (Exception e)
                {
                    return;
                }
            }

            // Each case acts only outside presentation mode, so in presentation mode the switch
            // does nothing.
            switch (m_lastTool)
            {
                case SBSDKUtilities.SBSDKHelper.ToolType.Cursor:

                    //Clear what ever was selected
                    if (!isPresentationMode)
                    {
                        if (!bIsOffice2007)
                        {
                            try
                            {
                                // On an exception the command is retried once after 800 ms; a
                                // second failure propagates.
                                MSOHandler.ExecuteMSO("ObjectsSelect");
                            }
                            catch (Exception ee)
                            {
                                System.Threading.Thread.Sleep(800);

                                MSOHandler.ExecuteMSO("ObjectsSelect");
                            }

                        }
                        // Runs on every version, after the attempt above on versions other than
                        // 2007; both bubbles are then re-armed.
                        MSOHandler.ExecuteMSO("ObjectsSelect");
                        m_bShowPenBubble = true;
                        m_bShowEraserBubble = true;
                    }
                    break;
                case SBSDKUtilities.SBSDKHelper.ToolType.Pen:


                    if (!isPresentationMode)
                    {
                        if (bApplySucceded)
                            _application.ActiveWindow.Activate();

                        // Office 2007 gets the felt-tip pen command; other versions get the
                        // ballpoint pen.
                        if (bIsOffice2007)
                        {
                            MSOHandler.ExecuteMSO("InkFeltTipPen");
                        }
                        else
                        {
                            MSOHandler.ExecuteMSO("InkBallpointPen");
                        }


                        // The bubble shows only on the first pen or highlighter switch since the
                        // last eraser or cursor change; the eraser bubble is re-armed either way.
                        if (m_bShowPenBubble)
                        {
                            ShowChooseColorBubble(false);
                            m_bShowPenBubble = false;
                        }

                        m_bShowEraserBubble = true;
                    }


                    break;

                case SBSDKUtilities.SBSDKHelper.ToolType.Eraser:

                    if (!isPresentationMode)
                    {
                        // Apply tool change if possible
                        if (bApplySucceded)
                        {
                            // An ArgumentException from Activate is ignored, so the eraser command
                            // still runs.
                            try
                            {
                                _application.ActiveWindow.Activate();
                            }
                            catch (System.ArgumentException)
                            {
                            }
                        }

                        MSOHandler.ExecuteMSO("InkEraser");
                        // The eraser bubble passes true, and the pen bubble is then re-armed.
                        if (m_bShowEraserBubble)
                        {
                            ShowChooseColorBubble(true);
                            m_bShowEraserBubble = false;
                        }
                        m_bShowPenBubble = true;
                    }

                    break;

                case SBSDKUtilities.SBSDKHelper.ToolType.Highlighter:

                    if (!isPresentationMode)
                    {
                        // Apply tool change if possible
                        if (bApplySucceded)
                        {
                            try
                            {
                                _application.ActiveWindow.Activate();
                            }
                            catch (System.ArgumentException)
                            {
                            }
                        }

                        MSOHandler.ExecuteMSO("InkHighlighter");


                        // Shares the pen bubble flag, so switching from pen to highlighter shows
                        // no second bubble.
                        if (m_bShowPenBubble)
                        {
                            ShowChooseColorBubble(false);
                            m_bShowPenBubble = false;
                        }

                        m_bShowEraserBubble = true;
                    }

                    break;
            }

        }

        public void AddXmlAnnotHandler(XmlAnnotWindowHandler xmlAnnotHandler)
        {
            // Duplicates are ignored, and removing an absent handler does nothing.
            if (!xmlAnnotHandlerList.Contains(xmlAnnotHandler))
                xmlAnnotHandlerList.Add(xmlAnnotHandler);
        }

        public void removeXmlAnnothandler(XmlAnnotWindowHandler xmlAnnotHandler)
        {
            if (xmlAnnotHandlerList.Contains(xmlAnnotHandler))
                xmlAnnotHandlerList.Remove(xmlAnnotHandler);
        }


        #endregion

    }
}
