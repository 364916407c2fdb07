/*
 * Connects the toolbar view's button and menu events to the pen SDK and to app-level actions, and
 * runs a screen capture of an attached window. Tool buttons read the last contact type and board
 * number, turn the button into a color, width or eraser size, and send the tool either to each
 * board under the toolbar's attached rectangle or, when none is found, through a single board-less
 * call on ToolChanger. ProcessToolChange works in the other direction: it shows an SDK-side tool
 * change in the toolbar and tracks which input types hold ink tools, so that a previous tool can
 * be redrawn. A capture sets bCaptureInProgress and hides the toolbar, and the visibility handler
 * then queues DoCapture, which builds launch arguments from the registry or from defaults and
 * waits for an image on the clipboard. Close unhooks the view events that AttachMenuEvents hooked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.IO;
using System.Diagnostics;

using RenteMex.View.ToolbarMain;
using ObtaDor;
using DraveZo;
using UTAPI;
using DraleRix;
using DraveZo.SBSDK;
using Microsoft.Win32;

namespace RenteMex
{
    /// <summary>
    /// Holds the toolbar view, the handle of the window being annotated and captured, and the
    /// per-input-type tool state that ProcessToolChange keeps between calls.
    /// </summary>
    public class ToolBarPresenter
    {
        /// <summary>
        /// Name placed in the capture notification when the captured image goes to the document
        /// viewer.
        /// </summary>
        private const string DOC_VIEWER_NAME = "VelleVio Document Viewer";
        /// <summary>
        /// Key read from the 32-bit view of HKLM in DoCapture; the two subkeys below it are tried
        /// in order, MPPE first and then Notebook.
        /// </summary>
        private const string SCREEN_CAPTURE_KEY = @"Software\SMART Technologies\Screen Capture";
        private const string MPPE_SUBKEY = @"MeetingProPE";
        private const string NB_SUBKEY = @"Notebook";
        /// <summary>
        /// Value names read under either subkey; the argument template is a composite format string
        /// that receives left, top, width and height as {0} to {3}.
        /// </summary>
        private const string EXE_PATH = @"ExePath";
        private const string ARGUMENT_TEMPLATE = @"ArgumentTemplate";

        /// <summary>
        /// View whose ToolBarMenu events are hooked; Close sets it to null, and after that
        /// ProcessToolChange returns at once.
        /// </summary>
        private ToolbarControl m_toolbarControl;

        //setter
        public ISBSDKToolChanger ToolChanger { get; set; }

        /// <summary>
        /// Write-only; the handle names the window that a capture brings forward and measures, and
        /// whose process name goes into telemetry.
        /// </summary>
        public IntPtr WndToCaptureHandle
        {
            set { this.m_hWndToCapture = value; }
        }

        /// <summary>
        /// IntPtr.Zero means no window is attached: OnCapture returns at once and the visibility
        /// handler never queues a capture.
        /// </summary>
        protected IntPtr m_hWndToCapture = IntPtr.Zero;

        /// <summary>
        /// Set by OnCapture and cleared near the end of DoCapture; while it is set, the toolbar
        /// collapsing is what triggers DoCapture.
        /// </summary>
        private bool bCaptureInProgress;

        /// <summary>
        /// Last tool type seen for each input type, seeded in the constructor with Finger, Pen and
        /// Mouse as UnSet; ProcessToolChange writes it and ShouldShowInputType counts the ink tools
        /// in it.
        /// </summary>
        private Dictionary<InputType, ToolType> inputTypeTool = new Dictionary<InputType, ToolType>();
        /// <summary>
        /// Tool from the previous ProcessToolChange call, used for the overlay timestamp check and
        /// for redrawing that tool when m_bNeedShowBack is set.
        /// </summary>
        private InkTool m_previousTool;
        /// <summary>
        /// Receives the calligraphic toggle request; Close sets it to null.
        /// </summary>
        private IMenuRequestHandler _requestHandler;

        /// <summary>
        /// Raised from the Exit menu item; the presenter does not close anything itself.
        /// </summary>
        public event AskExitAppHandler ExitAppAsked;

        /// <summary>
        /// AttachMenuEvents runs here, so the view and its ToolBarMenu must already exist; the
        /// three seeded entries are what ShouldShowInputType counts until ProcessToolChange changes
        /// them.
        /// </summary>
        public ToolBarPresenter(IMenuRequestHandler requestHandler, ToolbarControl toolbarView, IntPtr hWndToCapture)
        {
            _requestHandler = requestHandler;
            this.m_toolbarControl = toolbarView;
            this.m_hWndToCapture = hWndToCapture;
            AttachMenuEvents();
            inputTypeTool.Add(InputType.Finger, ToolType.UnSet);
            inputTypeTool.Add(InputType.Pen, ToolType.UnSet);
            inputTypeTool.Add(InputType.Mouse, ToolType.UnSet);
        }

        /// <summary>
        /// Events are detached before m_toolbarControl is cleared, because DetachMenuEvents reads
        /// that field; after this the handle is Zero, so capture requests do nothing.
        /// </summary>
        public void Close()
        {
            _requestHandler = null;
            DetachMenuEvents();
            ToolChanger = null;
            WndToCaptureHandle = IntPtr.Zero;
            m_toolbarControl = null;
        }

        /// <summary>
        /// Hooks six ToolBarMenu events and the control's IsVisibleChanged. It is already called
        /// from the constructor, and because += adds a delegate again, a second call would run each
        /// handler twice.
        /// </summary>
        public void AttachMenuEvents()
        {
            m_toolbarControl.ToolBarMenu.ToolBarCursorBtnClicked += ProcessCursorOperation;
            m_toolbarControl.ToolBarMenu.ToolBarPenBtnClicked += ProcessPenOperation;
            m_toolbarControl.ToolBarMenu.ToolBarHighlighterClicked += ProcessHighlighterOperation;
            m_toolbarControl.ToolBarMenu.ToolBarEraserClicked += ProcessEraserOperation;

            m_toolbarControl.ToolBarMenu.ToolBarCalligraphicClicked += ProcessCalligraphicOperation;

            m_toolbarControl.ToolBarMenu.ToolBarMenuItemClicked += ProcessMenuItemOperation;

            m_toolbarControl.IsVisibleChanged += m_toolbarControl_IsVisibleChanged;
        }

        /// <summary>
        /// Mirrors AttachMenuEvents; when ToolBarMenu is null nothing is removed, including the
        /// IsVisibleChanged handler.
        /// </summary>
        public void DetachMenuEvents()
        {
            if (m_toolbarControl.ToolBarMenu != null)
            {
                m_toolbarControl.ToolBarMenu.ToolBarCursorBtnClicked -= ProcessCursorOperation;
                m_toolbarControl.ToolBarMenu.ToolBarPenBtnClicked -= ProcessPenOperation;
                m_toolbarControl.ToolBarMenu.ToolBarHighlighterClicked -= ProcessHighlighterOperation;
                m_toolbarControl.ToolBarMenu.ToolBarEraserClicked -= ProcessEraserOperation;

                m_toolbarControl.ToolBarMenu.ToolBarCalligraphicClicked -= ProcessCalligraphicOperation;

                m_toolbarControl.ToolBarMenu.ToolBarMenuItemClicked -= ProcessMenuItemOperation;

                m_toolbarControl.IsVisibleChanged -= m_toolbarControl_IsVisibleChanged;
            }
        }

        /*Needed Init operation for engine*/
        private void ProcessCursorOperation()
        {
            // Puts the last contact's input type into Selection mode with zero width and no color.
            // The contact-type helper fills boardNum by reference and also returns the input type
            // used for the SDK calls.
            int boardNum = 0;
            List<int> boardIds = this.GetAttachedBoardList(m_toolbarControl.AttachedWindowRect);
            SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var inputType = SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var isMouseInput = (inputType == InputType.Mouse);
            if (this.ToolChanger != null)
            {
                // Each board that GetAttachedBoardList finds under the toolbar's attached
                // rectangle gets its own SetSBSDKToolEx call with that board id.
                foreach (int brdId in boardIds)
                {
                    this.ToolChanger.SetSBSDKToolEx(brdId, inputType, ToolType.Selection, boardNum, 0, PenColor.NoColor, false);
                }

                // When no board lies under the window, one SetSBSDKTool call without a board id is
                // sent instead; the other tool handlers follow the same pattern.
                if (boardIds == null || boardIds.Count == 0)
                {
                    this.ToolChanger.SetSBSDKTool(inputType, ToolType.Selection, 0, PenColor.NoColor, false); ;
                }
            }

            //hover state
            if (isMouseInput)
            {
                // Only mouse input updates the toolbar here, marking Selection as the mouse's tool
                // with black and zero width.
                m_toolbarControl.SetToolTypeForInputTypes(true, ToolType.Selection, Colors.Black, 0, true, InputType.Mouse);
            }
        }

        /// <summary>
        /// Starts from the pen tool's own color and width, lets a known button name replace one of
        /// them, and sends the result as a Pen tool. Color buttons set both the WPF color used for
        /// telemetry and the SDK PenColor. Any other button name keeps the tool's values, and its
        /// color is mapped by GetPenColorFromInkToolPenColor.
        /// </summary>
        private void ProcessPenOperation(String buttonName, InkTool penTool)
        {
            int boardNum = 0;
            List<int> boardIds = this.GetAttachedBoardList(m_toolbarControl.AttachedWindowRect);
            SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var inputType = SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var isMouseInput = (inputType == InputType.Mouse);

            Color penColorAdjusted = penTool.PenColor;
            int penWidthSBSDK = penTool.PenWidth;
            PenColor penColorSBSDK = GetPenColorFromInkToolPenColor(penTool.PenColor);
            switch (buttonName)
            {
                case "buttonPenColorBlack":
                    penColorAdjusted = InkTool.Black;
                    penColorSBSDK = PenColor.Black;
                    break;
                case "buttonPenColorRed":
                    penColorAdjusted = InkTool.Red;
                    penColorSBSDK = PenColor.Red;
                    break;
                case "buttonPenColorGreen":
                    penColorAdjusted = InkTool.Green;
                    penColorSBSDK = PenColor.Green;
                    break;
                case "buttonPenColorBlue":
                    penColorAdjusted = InkTool.Blue;
                    penColorSBSDK = PenColor.Blue;
                    break;
                // Width buttons turn a PenSize into the SDK width through ToolManagerHelper and
                // leave the color as it was.
                case "buttonPenWidthThinner":
                    penWidthSBSDK = ToolManagerHelper.GetSBPenWidthFromInkTool(PenSize.Thinner);
                    break;
                case "buttonPenWidthThin":
                    penWidthSBSDK = ToolManagerHelper.GetSBPenWidthFromInkTool(PenSize.Thin);
                    break;
                case "buttonPenWidthThick":
                    penWidthSBSDK = ToolManagerHelper.GetSBPenWidthFromInkTool(PenSize.Thick);
                    break;
                case "buttonPenWidthThicker":
                    penWidthSBSDK = ToolManagerHelper.GetSBPenWidthFromInkTool(PenSize.Thicker);
                    break;
                default:
                    break;
            }
            if (this.ToolChanger != null)
            {
                foreach (int brdId in boardIds)
                {
                    this.ToolChanger.SetSBSDKToolEx(brdId, inputType, ToolType.Pen, boardNum, penWidthSBSDK, penColorSBSDK, false);
                }
                if (boardIds == null ||boardIds.Count == 0)
                {
                    this.ToolChanger.SetSBSDKTool(inputType, ToolType.Pen, penWidthSBSDK, penColorSBSDK, false);
                }
            }

            //Telemetry
            if (IntPtr.Size < 8)
            {
                Event evnt = new Event(UTEnum.Events.eSetPen, UTEnum.Methods.mLocal);
                if (isMouseInput)
                {
                    evnt.push(UTEnum.Params.eInputType, "Mouse");
                }
                else if (inputType == InputType.Finger)
                {
                    evnt.push(UTEnum.Params.eInputType, "Finger");
                }
                else if (inputType == InputType.Pen)
                {
                    evnt.push(UTEnum.Params.eInputType, "Pen");
                }
                else
                {
                    evnt.push(UTEnum.Params.eInputType, "Undefined");
                }
                // The logged color is the WPF Color string and the logged width is the SDK width.
                evnt.push(UTEnum.Params.eColor, penColorAdjusted.ToString());
                evnt.push(UTEnum.Params.eWidth, penWidthSBSDK.ToString());
                evnt.push(UTEnum.Params.eAppName, GetAppNameOfAttachedWnd());
                evnt.log();
            }
        }

        /// <summary>
        /// The highlighter is sent as ToolType.Pen with the fixed InkTool.HighlighterWidthConst
        /// width and true as the last argument, where the plain pen calls pass false. An unknown
        /// button name leaves the color at InkTool.Black, which maps to PenColor.Black.
        /// </summary>
        private void ProcessHighlighterOperation(String buttonName)
        {
            int boardNum = 0;
            List<int> boardIds = this.GetAttachedBoardList(m_toolbarControl.AttachedWindowRect);
            SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var inputType = SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var isMouseInput = (inputType == InputType.Mouse);

            Color hilighterColorAdjusted = InkTool.Black;
            switch (buttonName)
            {
                case "buttonHighlighterYellow":
                    hilighterColorAdjusted = InkTool.HighlighterYellow;
                    break;
                case "buttonHighlighterGreen":
                    hilighterColorAdjusted = InkTool.HighlighterGreen;
                    break;
                default:
                    break;
            }
            if (this.ToolChanger != null)
            {
                foreach (int brdId in boardIds)
                {
                    this.ToolChanger.SetSBSDKToolEx(brdId, inputType, ToolType.Pen, boardNum, InkTool.HighlighterWidthConst, GetPenColorFromInkToolPenColor(hilighterColorAdjusted), true);
                }
                if (boardIds == null || boardIds.Count == 0)
                {
                    this.ToolChanger.SetSBSDKTool(inputType, ToolType.Pen, InkTool.HighlighterWidthConst, GetPenColorFromInkToolPenColor(hilighterColorAdjusted), true);
                }
            }

            //Telemetry
            Event evnt = new Event(UTEnum.Events.eSetHighlighter, UTEnum.Methods.mLocal);
            if (isMouseInput)
            {
                evnt.push(UTEnum.Params.eInputType, "Mouse");
            }
            else if (inputType == InputType.Finger)
            {
                evnt.push(UTEnum.Params.eInputType, "Finger");
            }
            else if (inputType == InputType.Pen)
            {
                evnt.push(UTEnum.Params.eInputType, "Pen");
            }
            else
            {
                evnt.push(UTEnum.Params.eInputType, "Undefined");
            }
            evnt.push(UTEnum.Params.eColor, hilighterColorAdjusted.ToString());
            evnt.push(UTEnum.Params.eAppName, GetAppNameOfAttachedWnd());
            evnt.log();
        }

        private void ProcessEraserOperation(String buttonName)
        {
            int boardNum = 0;
            List<int> boardIds = this.GetAttachedBoardList(m_toolbarControl.AttachedWindowRect);
            SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var inputType = SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var isMouseInput = (inputType == InputType.Mouse);

            // The size defaults to large, so an unknown button name still gives the large eraser;
            // ToolManagerHelper turns the size into an SDK width, and the eraser carries no color.
            InkTool.InkEraserSize eraserSize = InkTool.InkEraserSize.EraserLarge;
            switch (buttonName)
            {
                case "buttonEraserSmall":
                    eraserSize = InkTool.InkEraserSize.EraserSmall;
                    break;
                case "buttonEraserMedium":
                    eraserSize = InkTool.InkEraserSize.EraserMedium;
                    break;
                case "buttonEraserLarge":
                    eraserSize = InkTool.InkEraserSize.EraserLarge;
                    break;
                default:
                    break;
            }
            var widthSBSDK = ToolManagerHelper.GetSBEraserWidthFromInkTool(eraserSize);
            if (this.ToolChanger != null)
            {
                foreach (int brdId in boardIds)
                {
                    this.ToolChanger.SetSBSDKToolEx(brdId, inputType, ToolType.Eraser, boardNum, widthSBSDK, PenColor.NoColor, false);
                }
                if (boardIds == null || boardIds.Count == 0)
                {
                    this.ToolChanger.SetSBSDKTool(inputType, ToolType.Eraser, widthSBSDK, PenColor.NoColor, false);
                }
            }

            //Telemetry
            Event evnt = new Event(UTEnum.Events.eSetEraser, UTEnum.Methods.mLocal);
                if (isMouseInput)
                {
                    evnt.push(UTEnum.Params.eInputType, "Mouse");
                }
                else if (inputType == InputType.Finger)
                {
                    evnt.push(UTEnum.Params.eInputType, "Finger");
                }
                else if (inputType == InputType.Pen)
                {
                    evnt.push(UTEnum.Params.eInputType, "Pen");
                }
                else
                {
                    evnt.push(UTEnum.Params.eInputType, "Undefined");
                }
                // Telemetry records the name of the size enum, not the SDK width.
                evnt.push(UTEnum.Params.eWidth, eraserSize.ToString());
                evnt.push(UTEnum.Params.eAppName, GetAppNameOfAttachedWnd());
                evnt.log();

        }

        /// <summary>
        /// Passes the tool's CalligraphicInk flag to the request handler as "setcalligraphic", then
        /// reapplies the same pen through PerformPenOperation with the tool's own width and color.
        /// Its telemetry logs the SDK PenColor name, where the pen button handler logs the WPF
        /// color.
        /// </summary>
        private void ProcessCalligraphicOperation(InkTool penTool)
        {
            int boardNum = 0;
            this.GetAttachedBoardList(m_toolbarControl.AttachedWindowRect);
            SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var inputType = SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var isMouseInput = (inputType == InputType.Mouse);

            int penWidthSBSDK = penTool.PenWidth;
            PenColor penColorSBSDK = GetPenColorFromInkToolPenColor(penTool.PenColor);

            if (_requestHandler != null)
            {
                _requestHandler.MenuActionRequest("setcalligraphic", penTool.CalligraphicInk);    
            }
            
            this.PerformPenOperation(penTool);

            Event evnt = new Event(UTEnum.Events.eSetCalligraphicPen, UTEnum.Methods.mLocal);
            if (penTool.CalligraphicInk == true)
            {
                evnt.push(UTEnum.Params.eToggle, "enabled");
            }
            else
            {
                evnt.push(UTEnum.Params.eToggle, "disabled");
            }
                    
            if (isMouseInput)
            {
                evnt.push(UTEnum.Params.eInputType, "Mouse");
            }
            else if (inputType == InputType.Finger)
            {
                evnt.push(UTEnum.Params.eInputType, "Finger");
            }
            else if (inputType == InputType.Pen)
            {
                evnt.push(UTEnum.Params.eInputType, "Pen");
            }
            else
            {
                evnt.push(UTEnum.Params.eInputType, "Undefined");
            }
            evnt.push(UTEnum.Params.eColor, penColorSBSDK.ToString());
            evnt.push(UTEnum.Params.eWidth, penWidthSBSDK.ToString());
            evnt.push(UTEnum.Params.eAppName, GetAppNameOfAttachedWnd());
            evnt.log();
        }

        /// <summary>
        /// Sends the pen tool's width and mapped color as a Pen to each attached board. When no
        /// board is found, the board-less call is made only for input that is not mouse, whereas
        /// the pen button handler sends it for every input type.
        /// </summary>
        private void PerformPenOperation(InkTool penTool)
        {
            int boardNum = 0;
            List<int> boardIds = this.GetAttachedBoardList(m_toolbarControl.AttachedWindowRect);
            SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var inputType = SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref boardNum);
            var isMouseInput = (inputType == InputType.Mouse);

            Color penColor = penTool.PenColor;
            int penWidthSBSDK = penTool.PenWidth;
            PenColor penColorSBSDK = GetPenColorFromInkToolPenColor(penTool.PenColor);
            if (this.ToolChanger != null)
            {
                foreach (int brdId in boardIds)
                {
                    this.ToolChanger.SetSBSDKToolEx(brdId, inputType, ToolType.Pen, boardNum, penWidthSBSDK, penColorSBSDK, false);
                }
                if (boardIds == null || boardIds.Count == 0)
                {
                    if (!isMouseInput)
                        this.ToolChanger.SetSBSDKTool(inputType, ToolType.Pen, penWidthSBSDK, penColorSBSDK, false);
                }
            }
        }

        /// <summary>
        /// Maps by exact Color equality against the six InkTool constants; any other color, even a
        /// close one, gives PenColor.NoColor.
        /// </summary>
        private PenColor GetPenColorFromInkToolPenColor(System.Windows.Media.Color penColor)
        {
            var penColorSBSDK = PenColor.NoColor;

            if (penColor == InkTool.Black)
            {
                penColorSBSDK = PenColor.Black;
            }
            else if (penColor == InkTool.Red)
            {
                penColorSBSDK = PenColor.Red;
            }
            else if (penColor == InkTool.Green)
            {
                penColorSBSDK = PenColor.Green;
            }
            else if (penColor == InkTool.Blue)
            {
                penColorSBSDK = PenColor.Blue;
            }
            else if (penColor == InkTool.HighlighterYellow)
            {
                penColorSBSDK = PenColor.HighlighterYellow;
            }
            else if (penColor == InkTool.HighlighterGreen)
            {
                penColorSBSDK = PenColor.HighlighterGreen;
            }

            return penColorSBSDK;
        }

        /// <summary>
        /// Counts the entries in inputTypeTool whose tool is Pen, Eraser or Highlighter and returns
        /// true when more than one holds such a tool. For example, Finger=Pen, Pen=Eraser and
        /// Mouse=UnSet give 2, so true; Finger=Pen with the rest UnSet gives 1, so false.
        /// </summary>
        private bool ShouldShowInputType()
        {
            var ret = false;
            var counter = 0;
            foreach (var keyItem in inputTypeTool)
            {
                if ((keyItem.Value == ToolType.Pen) || (keyItem.Value == ToolType.Eraser) ||
                    (keyItem.Value == ToolType.Highlighter))
                {
                    counter++;
                }
            }

            if (counter > 1)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Shows in the toolbar a tool chosen on the SDK side, for the given input types. When the
        /// flyout has no board ids, it records the tool for each input type and steps m_showCount
        /// and m_bNeedShowBack; otherwise it resets that state. It then calls the toolbar setter
        /// for the new tool type, and while m_bNeedShowBack is set it also redraws the previous
        /// tool for m_previousInputType.
        /// </summary>
        public void ProcessToolChange(int boardNum, InkTool tool, params InputType[] inputTypes)
        {
            bool isOverlay = false;
            bool firstShow = true;
            if (m_toolbarControl == null)
            {
                return;
            }
            // On the first call the previous tool is the new tool itself, so the timestamps are
            // equal and isOverlay starts out true.
            if (m_previousTool == null)
            {
                m_previousTool = tool;
            }
            // isOverlay is true when the incoming tool is not newer than the previous one; only
            // the selection setter receives it.
            if (m_previousTool.CreationTimestamp >= tool.CreationTimestamp)
            {
                isOverlay = true;
            }
            if (this.m_toolbarControl.FlyoutState.BoardIds == null
                || this.m_toolbarControl.FlyoutState.BoardIds.Count == 0)
            {
                foreach (var item in inputTypes)
                {
                    // BarTap contacts are never recorded in inputTypeTool.
                    if (item != InputType.BarTap)
                    {
                        inputTypeTool[item] = tool.ToolType;
                    }
                }

                // Trace with Finger and Pen: Finger picks a pen, giving one ink tool, so firstShow
                // is false, the count is 1 and Finger is remembered. Pen then picks an eraser,
                // giving two ink tools with the count at 1 and the flag clear, so m_bNeedShowBack
                // becomes true and the count becomes 2. A third change with two ink tools clears
                // the flag and makes the count 3, so the redraw happens only on the step from 1 to
                // 2.
                firstShow = ShouldShowInputType();
                if (!firstShow)
                {
                    // inputTypes[0] requires at least one input type; with one ink tool or none
                    // active, the first given type is the one redrawn later.
                    m_previousInputType = inputTypes[0];
                    m_bNeedShowBack = false;
                    m_showCount = 1;
                }
                else
                {
                    if (!m_bNeedShowBack && m_showCount == 1)
                    {
                        m_bNeedShowBack = true;
                    }
                    else
                    {
                        m_bNeedShowBack = false;
                    }
                    m_showCount++;
                }
            }
            else
            {
                // Once the flyout reports board ids, the tracked tools and the show-back state are
                // reset, but only if something has been counted since the last reset.
                if (m_showCount > 0)
                {
                    inputTypeTool[InputType.Finger] = ToolType.UnSet;
                    inputTypeTool[InputType.Pen] = ToolType.UnSet;
                    inputTypeTool[InputType.Mouse] = ToolType.UnSet;
                    inputTypeTool[InputType.Unknown] = ToolType.UnSet;
                    m_previousInputType = InputType.UnKnown;
                    m_bNeedShowBack = false;
                    m_showCount = 0;
                }
            }

            // The corporate flag and the PenOutOfTray result go to the selection, pen and
            // highlighter setters, and the eraser setter takes neither; other tool types change
            // nothing in the toolbar.
            var isCorporate = SettingsHelper.IsCorporateInstall();
            var groupButtonShow = ToolManager.GetInstance().PenOutOfTray(boardNum);
            if (tool.ToolType == ToolType.Selection)
            {
                m_toolbarControl.SBSetSelectionTool(isCorporate, groupButtonShow, isOverlay, inputTypes);
            }
            else if (tool.ToolType == ToolType.Pen)
            {
                this.m_toolbarControl.SBSetPenTool(tool, firstShow, isCorporate, groupButtonShow, inputTypes);
            }
            else if (tool.ToolType == ToolType.Highlighter)
            {
                this.m_toolbarControl.SBSetHighlighterTool(tool, firstShow, isCorporate, groupButtonShow, inputTypes);
            }
            else if (tool.ToolType == ToolType.Eraser)
            {
                this.m_toolbarControl.SBSetEraserTool(tool, firstShow, inputTypes);
            }

            // The redraw passes false for both the corporate flag and the group-button flag,
            // whatever their current values.
            if (m_bNeedShowBack)
            {
                if (m_previousTool.ToolType == ToolType.Pen)
                {
                    this.m_toolbarControl.SBSetPenTool(m_previousTool, firstShow, false, false, m_previousInputType);
                }
                else if (m_previousTool.ToolType == ToolType.Highlighter)
                {
                    this.m_toolbarControl.SBSetHighlighterTool(m_previousTool, firstShow, false, false, m_previousInputType);
                }
                else if (m_previousTool.ToolType == ToolType.Eraser)
                {
                    this.m_toolbarControl.SBSetEraserTool(m_previousTool, firstShow, m_previousInputType);
                }
            }
            // Stored last, so the next call compares against this tool and can redraw it.
            m_previousTool = tool;

        }

        /// <summary>
        /// Dispatches by item name, and unknown names do nothing; whatever the name, the context
        /// menu is closed afterwards.
        /// </summary>
        private void ProcessMenuItemOperation(String menuItemName)
        {
            switch (menuItemName)
            {
                case "MenuBtnCapture":
                    this.OnCapture();
                    break;
                case "MenuBtnUndo":
                    this.OnUndo();
                    break;
                case "MenuBtnRedo":
                    this.OnRedo();
                    break;
                case "MenuBtnClearAll":
                    this.OnClearAll();
                    break;
                case "MenuBtnOptions":
                    this.OnOptions();
                    break;
                case "MenuBtnHelp":
                    this.OnHelp();
                    break;
                case "MenuBtnAbout":
                    this.OnAboutVelleVio();
                    break;
                case "MenuBtnWhereAmI":
                    this.m_toolbarControl.ShowWhereAmI();
                    break;
                case "MenuBtnExit":
                    this.OnExitVelleVio();
                    break;
            }
            m_toolbarControl.ShowContextMenu(false, false);
        }

        /// <summary>
        /// Queues DoCapture through the dispatcher instead of calling it, so it runs later on the
        /// dispatcher and not inside this handler. It fires only when a handle is set, a capture is
        /// pending and the control is Collapsed.
        /// </summary>
        private void m_toolbarControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (m_hWndToCapture != IntPtr.Zero && bCaptureInProgress)
            {
                if (m_toolbarControl.Visibility == Visibility.Collapsed)
                {
                    m_toolbarControl.Dispatcher.BeginInvoke(new Action(DoCapture));
                }
            }
        }

        /// <summary>
        /// Requires an attached handle. It marks a capture as pending, closes the context menu,
        /// asks the window tracker to bring the attached window forward, and polls
        /// GetForegroundWindow up to five times with 40 ms sleeps, about 200 ms at most. It goes on
        /// whether or not the window came forward.
        /// </summary>
        private void OnCapture()
        {
            if (m_hWndToCapture == IntPtr.Zero)
            {
                return;
            }
            bCaptureInProgress = true;

            //close context menu first
            this.m_toolbarControl.ShowContextMenu(false, false);

            IWindowTrackerHelpers windowTackerHelpers = new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers());
            windowTackerHelpers.SetAttachedWndToForegroundWindow(m_hWndToCapture);

            for (var retryTimes = 0; retryTimes < 5; retryTimes++)
            {
                if (NativeInteropMethods.GetForegroundWindow() == m_hWndToCapture)
                {
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(40);
                }
            }

            #region Hide the Toolbar, Capture the screen
            // get parent Window of xaml control 
            Window outerWnd = XAMLHelpers.FindParent<Window>(m_toolbarControl);
            // A toolbar hosted in a Window named "NoteWindow" is not hidden, and DoCapture is
            // called directly. For any other host the toolbar is hidden, and this branch makes no
            // capture call of its own, leaving it to m_toolbarControl_IsVisibleChanged.
            var parentWindowName = outerWnd == null ? "" : outerWnd.Name;
            bool isNoteWindowFront = !String.IsNullOrEmpty(parentWindowName) && parentWindowName.Equals("NoteWindow");
            if (!isNoteWindowFront)
            {
                m_toolbarControl.HideToolbar(outerWnd, true);
                // Change WindowTracker Overlay to topmost for capture
                m_toolbarControl.UpdateOverlayZOrder();

                //Minimal delay to allow toolbar to hide. not applicably for notebook
                System.Threading.Thread.Sleep(100);

                // For a window that IsIEWindow reports, a further 500 ms wait is added before
                // returning.
                if (NativeInteropHelpers.IsIEWindow(m_hWndToCapture))
                {
                    System.Threading.Thread.Sleep(500);
                    return;
                }
            }
            else
            {
                DoCapture();
            }
            #endregion
        }

        /// <summary>
        /// Chooses the launch arguments in order: the MPPE subkey's template when that component is
        /// installed, then the Notebook subkey's template, then a built-in default. It clears the
        /// clipboard, starts the snapshot through TellaLin and waits for an image, then restores
        /// the toolbar, logs telemetry and clears bCaptureInProgress. The image is handled here
        /// only when neither MPPE nor Notebook is installed.
        /// </summary>
        private void DoCapture()
        {
            // get parent Window of xaml control 
            Window outerWnd = XAMLHelpers.FindParent<Window>(m_toolbarControl);
            var parentWindowName = outerWnd == null ? "" : outerWnd.Name;
            bool isNoteWindowFront = !String.IsNullOrEmpty(parentWindowName) && parentWindowName.Equals("NoteWindow");
            //grab canvas rect
            Rect rectForWindow = NativeInteropHelpers.GetWindowRectEx(m_hWndToCapture);

            String sRegistryArgTemplate = "";
            String sLaunchString = "";
            String sExePath = "";
            bool bMeetingProInstalled = SettingsHelper.IsMPPEInstalledAndActivated(true) || TellaLin.IsMeetingProInstalled();

            #region check Meeting Activator for args
            if (bMeetingProInstalled)
            {
                try
                {
                    // The 32-bit registry view is opened explicitly, so the same key is read
                    // whatever the process bitness. Any exception leaves sLaunchString empty, and
                    // the Notebook key is tried next.
                    RegistryKey RK_ScreenCapture = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(SCREEN_CAPTURE_KEY + "\\" + MPPE_SUBKEY);
                    if (RK_ScreenCapture != null)
                    {
                        sExePath = (string)RK_ScreenCapture.GetValue(EXE_PATH, "");
                        sRegistryArgTemplate = (string)RK_ScreenCapture.GetValue(ARGUMENT_TEMPLATE, "");

                        if (!String.IsNullOrEmpty(sRegistryArgTemplate))
                        {
                            // With Left 100, Top 50, Right 900 and Bottom 650, the template
                            // receives 100, 50, 800 and 600.
                            sLaunchString = String.Format(sRegistryArgTemplate, rectForWindow.Left, rectForWindow.Top, rectForWindow.Right - rectForWindow.Left, rectForWindow.Bottom - rectForWindow.Top);
                        }
                    }
                }
                catch (Exception)
                {
                    //log here if needed, meantime use default args
                }
            }

                // Also reached when MPPE is installed but its key, its template or the formatting
                // failed; in that case a Notebook template replaces sExePath as well.
                if (String.IsNullOrEmpty(sLaunchString))
                {

                    try
                    {
                        RegistryKey RK_ScreenCapture = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(SCREEN_CAPTURE_KEY + "\\" + NB_SUBKEY);
                        if (RK_ScreenCapture != null)
                        {
                            sExePath = (string)RK_ScreenCapture.GetValue(EXE_PATH, "");
                            sRegistryArgTemplate = (string)RK_ScreenCapture.GetValue(ARGUMENT_TEMPLATE, "");

                            if (!String.IsNullOrEmpty(sRegistryArgTemplate))
                            {
                                sLaunchString = String.Format(sRegistryArgTemplate, rectForWindow.Left, rectForWindow.Top, rectForWindow.Right - rectForWindow.Left, rectForWindow.Bottom - rectForWindow.Top);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //log here if needed, meantime use default args
                    }
                }
            #endregion

            // Built-in defaults, traced with the same rectangle: with MPPE installed the result is
            // -points -"100,50,800,600", otherwise it is BUT_AREA_CAPTURE -x100 -y50 -w800 -h600.
            if (String.IsNullOrEmpty(sLaunchString))
            {

                if (bMeetingProInstalled)
                {
                    sLaunchString = String.Format(@"-points -""{0},{1},{2},{3}""",
                                              rectForWindow.Left,
                                              rectForWindow.Top,
                                              rectForWindow.Right - rectForWindow.Left,
                                              rectForWindow.Bottom - rectForWindow.Top);
                }
                else
                {
                    // Default to area capture
                    sLaunchString = String.Format("BUT_AREA_CAPTURE -x{0} -y{1} -w{2} -h{3}",
                                              rectForWindow.Left,
                                              rectForWindow.Top,
                                              rectForWindow.Right - rectForWindow.Left,
                                              rectForWindow.Bottom - rectForWindow.Top);
                }
            }

            // Do region capture
            if (!String.IsNullOrEmpty(sLaunchString))
            {
                // Clearing first means the ContainsImage checks below only see an image placed
                // after the snapshot starts.
                System.Windows.Forms.Clipboard.Clear();

                TellaLin.StartSnapshot(true, sLaunchString, bMeetingProInstalled);

                // Polls up to five times with 200 ms sleeps, about one second at most; if no image
                // arrives, the method carries on and may stop at the clipboard check further down.
                for (var times = 0; times < 5; times++)
                {
                    if (System.Windows.Forms.Clipboard.ContainsImage())
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                }
            }
            // Restore the toolbar
            if (!isNoteWindowFront)
            {
                // Shows the toolbar again, only when it was hidden, that is, for a host other than
                // NoteWindow.
                m_toolbarControl.HideToolbar(outerWnd, false);
            }

            //Telemetry
            Event evnt = new Event(UTEnum.Events.eScreenCapture, UTEnum.Methods.mLocal);
            evnt.push(UTEnum.Params.eAppName, GetAppNameOfAttachedWnd());
            evnt.log();
            //Telemetry end

            bCaptureInProgress = false;
            // Once the flag is clear, later visibility changes no longer queue a capture. With
            // MPPE or Notebook installed, the method ends here without touching the clipboard
            // image, and only the toolbar window's z-order is updated for a host other than
            // NoteWindow.
            if (bMeetingProInstalled || 
                TellaLin.IsNotebookInstalled())
            {
                if (!isNoteWindowFront)
                {
                    m_toolbarControl.UpdateWindowZOrder();
                }
                return;   // Don't need to do anything else
            }

            // Without an image nothing is saved or shown.
            if (!System.Windows.Forms.Clipboard.ContainsImage())
            {
                return;
            }

            // With the document viewer installed, the image is saved to a temporary file, and its
            // path, wrapped in quotes, is passed to TellaLin.StartDocumentViewer; the notification
            // names DOC_VIEWER_NAME.
            if (TellaLin.IsDocumentViewerInstalled())
            {
                String sNotification = String.Format(StringConstants.STR_NOTIFY_CAPTURE_TO, DOC_VIEWER_NAME);
                ShowCaptureNotificationDialog(sNotification, rectForWindow);

                String tempSavePath = TemporaryFile.GetTemporarySMARTDocFile();
                System.Drawing.Image imageClip = System.Windows.Forms.Clipboard.GetImage();
                imageClip.Save(tempSavePath);

                //Send to Docviewer
                String sScreenCapSaveLocation = String.Format("\"{0}\"", tempSavePath);
                TellaLin.StartDocumentViewer(false, sScreenCapSaveLocation);
            }
            else
            {
                // Otherwise the user picks a file. A cancelled dialog leaves FileName empty and
                // nothing is saved; the notification shows the path in quotes, while the image is
                // saved to the path without them.
                System.Windows.Forms.SaveFileDialog saveToDialog = new System.Windows.Forms.SaveFileDialog();
                saveToDialog.Title = StringConstants.STR_SAVEAS_CAPTURE;
                saveToDialog.Filter = StringConstants.STR_SAVEAS_GRAPHICS;
                saveToDialog.ShowDialog();
                if (!String.IsNullOrEmpty(saveToDialog.FileName))
                {
                    String sScreenCapSaveLocation = String.Format("\"{0}\"", saveToDialog.FileName);
                    String sNotification = String.Format(StringConstants.STR_NOTIFY_CAPTURE_TO, sScreenCapSaveLocation);
                    ShowCaptureNotificationDialog(sNotification, rectForWindow);

                    System.Drawing.Image imageClip = System.Windows.Forms.Clipboard.GetImage();
                    imageClip.Save(saveToDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Centres the popup on the captured window: each edge is divided by its DPI factor and the
        /// midpoint is taken. With DPIX at 2, Left 200 and Right 1000 become 100 and 500, giving
        /// 300; the variables named width and height hold the scaled right and bottom edges.
        /// </summary>
        private void ShowCaptureNotificationDialog(string text, Rect rcWndToCapture)
        {
            double posX = rcWndToCapture.Left / DPIUtils.DPIX;
            double width = rcWndToCapture.Right / DPIUtils.DPIX;
            double posY = rcWndToCapture.Top / DPIUtils.DPIY;
            double height = rcWndToCapture.Bottom / DPIUtils.DPIY;
            double posX_Middle = posX + ((width - posX) / 2);
            double posY_Middle = posY + ((height - posY) / 2);

            CapturePopup popup = new CapturePopup(text, posX_Middle, posY_Middle);
            if (Application.Current != null)  //!= null for unit test
            {
                popup.Owner = Application.Current.MainWindow; // so that popup window is on the same monitor as toolbar window
            }
            popup.Show();
        }

        /// <summary>
        /// Undo and redo reach the toolbar as named menu actions with no arguments.
        /// </summary>
        private void OnUndo()
        {
            m_toolbarControl.PerformMenuAction("undo", new object[0]);
        }

        private void OnRedo()
        {
            m_toolbarControl.PerformMenuAction("redo", new object[0]);
        }

        /// <summary>
        /// Clear all also logs telemetry with the attached app name.
        /// </summary>
        private void OnClearAll()
        {
            m_toolbarControl.PerformMenuAction("clearall", new object[0]);
            //Telemetry
            Event evnt = new Event(UTEnum.Events.eClearAll, UTEnum.Methods.mLocal);
            evnt.push(UTEnum.Params.eAppName, GetAppNameOfAttachedWnd());
            evnt.log();
        }

        private void OnOptions()
        {

            //Using TellaLin to launch settings
            bool bOpenPanelSuccess = TellaLin.StartPelviLio();
            // If the launcher fails, the fallback starts PelviLio.exe from the application
            // folder. A failure there is logged and not rethrown.
            if (!bOpenPanelSuccess)
            {
                // Start app directly if failed to start with Launcher.
                try
                {
                    // open main panel
                    String sProcessPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"PelviLio.exe");
                    System.Diagnostics.Process.Start(sProcessPath);
                }
                catch (Exception optionPanelException)
                {
                    Logger.LogException("ToolBarPresenter:OnOptions:StartPelviLio", optionPanelException);
                }
            }
        }

        private void OnHelp()
        {
            //Using TellaLin to launch help url
            String helpUrl = TellaLin.GetHelpURL();
            // Opens the URL returned by TellaLin.GetHelpURL, then logs telemetry with the attached
            // app name.
            Process.Start(helpUrl);
            //Telemetry
            Event evnt = new Event(UTEnum.Events.eVelleVioHelp, UTEnum.Methods.mLocal);
            evnt.push(UTEnum.Params.eAppName, GetAppNameOfAttachedWnd());
            evnt.log();
        }

        private void OnAboutVelleVio()
        {

            //Using TellaLin to launch "about box"
            bool bShowAboutBoxSuccessed = TellaLin.StartVelleVioAboutBox();
            // Same fallback as the options item: the launcher first, then AboutBox.exe in the
            // application folder. Telemetry is logged whether or not either of them started.
            if (!bShowAboutBoxSuccessed)
            {
                // try to open "about box" directly
                try
                {
                    String sAboutBoxPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AboutBox.exe");
                    System.Diagnostics.Process.Start(sAboutBoxPath);
                }
                catch (Exception tmpException)
                {
                    Logger.LogException("ToolBarPresenter:OnAboutVelleVio", tmpException);
                }
            }
            //Telemetry
            Event evnt = new Event(UTEnum.Events.eVelleVioAbout, UTEnum.Methods.mLocal);
            evnt.push(UTEnum.Params.eAppName, GetAppNameOfAttachedWnd());
            evnt.log();
        }

        /// <summary>
        /// Raises ExitAppAsked only when a handler is subscribed.
        /// </summary>
        private void OnExitVelleVio()
        {
            if (ExitAppAsked != null)
            {
                ExitAppAsked();
            }
        }

        /// <summary>
        /// Asks BoardInfo which boards lie under the given rectangle; the tool handlers treat an
        /// empty list as no board and fall back to the board-less SDK call.
        /// </summary>
        private List<int> GetAttachedBoardList(Rect windowRect)
        {
            List<int> boardIds = BoardInfo.GetInstance().WindowLocation(windowRect);
            return boardIds;
        }
        // Return the app name even if app is not running by using the window handle
        private string GetAppNameOfAttachedWnd()
        {
            // Any exception while reading the process information, or an empty name, gives
            // "UnknownAppName", which the telemetry events then carry.
            try
            {
                ProcessInfo processInfo = new ProcessInfo(m_hWndToCapture);
                string sUserFriendlyName = processInfo.GetProcessRegistryName();
                if (!string.IsNullOrEmpty(sUserFriendlyName))
                {
                    return sUserFriendlyName;
                }
            }
            catch (Exception)
            {
            }
            return "UnknownAppName";
        }

        /// <summary>
        /// Input type whose previous tool is redrawn when m_bNeedShowBack is set; UnKnown after a
        /// reset.
        /// </summary>
        private InputType m_previousInputType = InputType.UnKnown;
        /// <summary>
        /// True only on the call where a second ink tool first appears beside one already counted.
        /// </summary>
        private bool m_bNeedShowBack = false;
        /// <summary>
        /// 0 after a reset and 1 while at most one ink tool is tracked; each further call with two
        /// or more ink tools raises it.
        /// </summary>
        private int m_showCount = 0;
    }
}
