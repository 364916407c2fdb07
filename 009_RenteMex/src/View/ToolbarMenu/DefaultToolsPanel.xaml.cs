/*
 * A WPF toolbar panel that lets the user pick the cursor, pen, highlighter or eraser, and keeps
 * its toggle buttons in step with a shared InkTool held in lastInkTool. Clicks on buttons, rows or
 * the pen-width slider update lastInkTool and then raise one of the ToolBar events so outside code
 * can apply the change. The Set/Unset helpers make the checked buttons match a tool: callers first
 * call ResetAllToolButtons, then check the buttons for the chosen tool, then call
 * SetInkRowHighlighted. Pen width is shown either as four width buttons or as a slider with step
 * buttons, chosen by IsDetailedInkThickness. The bSliderValueIsSet flag keeps programmatic slider
 * moves from being reported as user changes.
 */
namespace RenteMex.View.ToolbarMenu
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Media.Animation;
    using DraveZo;

    /// <summary>
    /// Interaction logic for DefaultToolsPanel.xaml
    /// </summary>
    public partial class DefaultToolsPanel : UserControl, IToolbarPanel, IToolbarInfoPanel
    {
        #region Fields
        /// <summary>
        /// The tool state that the buttons mirror: every click handler reads its current color,
        /// width, eraser size and calligraphic flag and writes the new choice back here before
        /// raising an event.
        /// </summary>
        private InkTool lastInkTool = new InkTool();
        /// <summary>
        /// Only stored and returned through NewInkTool; no handler here reads or writes it.
        /// </summary>
        private InkTool newInkTool = new InkTool();

        /// <summary>
        /// Each event is raised only when a handler is attached. The pen and calligraphic events
        /// also pass lastInkTool; the others pass the name of the button that was clicked or
        /// matched.
        /// </summary>
        public event ToolBarCursorBtnClickedHandler ToolBarCursorBtnClicked;
        public event ToolBarCalligraphicClickedHandler ToolBarCalligraphicClicked;
        public event ToolBarPenBtnClickedHandler ToolBarPenBtnClicked;
        public event ToolBarEraserClickedHandler ToolBarEraserClicked;
        public event ToolBarHighlighterClickedHandler ToolBarHighlighterClicked;
        /// <summary>
        /// True only while code sets SliderInkThickness.Value itself, so
        /// SliderInkThickness_ValueChanged records the value but sends nothing.
        /// </summary>
        private bool bSliderValueIsSet = false;
        private bool isDetailedInkThickness;
        /// <summary>
        /// Last rounded slider position seen by SliderInkThickness_ValueChanged. It starts at 1, so
        /// an event that rounds to 1 before any other value is ignored.
        /// </summary>
        private int oldSliderValue = 1;
        #endregion

        public DefaultToolsPanel()
        {
            // The dictionary is merged before InitializeComponent so that resources it provides
            // are already in this.Resources when the XAML is loaded.
            ResourceDictionary defaultToolsDict = XAMLHelpers.GetDictionary("RenteMex", "ToolbarMenu", true); //Always localized
            if (null != defaultToolsDict)
            {
                this.Resources.MergedDictionaries.Add(defaultToolsDict);
            }
            // The activation config is built here and the same instance is later returned by
            // GetDesiredActivationConfig and changed by SetHeaderContent.
            _activationConfig = new ActivationConfig();
            _activationConfig.activationLabel = StringConstants.STR_ACTIVATEVELLEVIO;
            _activationConfig.bShowActivationCheckBox = true;
            InitializeComponent();
            // This must run after InitializeComponent, because it writes to named elements that
            // InitializeComponent creates.
            this.TranslateContents();
        }

        #region Properties

        public InkTool LastInkTool
        {
            get { return lastInkTool; }
            set
            {
                lastInkTool = value;
            }
        }

        public InkTool NewInkTool
        {
            get { return newInkTool; }
            set
            {
                newInkTool = value;
            }
        }

        /// <summary>
        /// Set Detailed or Simple Ink Thickness
        /// true  – Detailed
        /// false – Simple
        /// </summary>
        public bool IsDetailedInkThickness
        {
            set
            {
                isDetailedInkThickness = value;
                // Detailed mode hides the four width buttons and shows the slider with its
                // decrease and increase buttons. The slider is loaded from the pen width with the
                // guard flag set, so the load is not reported as a user change.
                if (isDetailedInkThickness)
                {
                    buttonPenWidthThinner.Visibility = Visibility.Collapsed;
                    buttonPenWidthThin.Visibility = Visibility.Collapsed;
                    buttonPenWidthThick.Visibility = Visibility.Collapsed;
                    buttonPenWidthThicker.Visibility = Visibility.Collapsed;

                    buttonWidthDecrease.Visibility = Visibility.Visible;
                    buttonWidthIncrease.Visibility = Visibility.Visible;
                    SliderInkThickness.Visibility = Visibility.Visible;
                    // The handler is attached only in detailed mode, so the slider reports nothing
                    // while it is hidden in simple mode.
                    SliderInkThickness.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderInkThickness_ValueChanged);
                    bSliderValueIsSet = true;
                    // The guard flag is cleared right after the set, so only the ValueChanged
                    // raised by this assignment is silenced.
                    SliderInkThickness.Value = ToolManagerHelper.GetSliderValueFromSB(lastInkTool.PenWidth);
                    bSliderValueIsSet = false;
                }
                else
                {
                    buttonPenWidthThinner.Visibility = Visibility.Visible;
                    buttonPenWidthThin.Visibility = Visibility.Visible;
                    buttonPenWidthThick.Visibility = Visibility.Visible;
                    buttonPenWidthThicker.Visibility = Visibility.Visible;

                    buttonWidthDecrease.Visibility = Visibility.Collapsed;
                    buttonWidthIncrease.Visibility = Visibility.Collapsed;
                    SliderInkThickness.Visibility = Visibility.Collapsed;
                    // Removing with a new delegate works because delegates to the same method on
                    // the same instance compare equal.
                    SliderInkThickness.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderInkThickness_ValueChanged);
                    
                    // Back in simple mode, the buttons are cleared and then re-checked from
                    // lastInkTool, so the width buttons show its current width instead of whatever
                    // was checked before.
                    ResetAllToolButtons();
                    SetButtonIsChecked(lastInkTool, true);
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Remove registered events and event handlers
        /// </summary>
        public void Shutdown()
        {
            // Remove registration of ValueChanged so that the message will not be sent to MT
            //      when change detail and amber mode.
            if (isDetailedInkThickness)
            {
                // The handler is attached only in detailed mode, so it is detached only when that
                // mode is active.
                SliderInkThickness.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderInkThickness_ValueChanged);
            }
        }

        #endregion

        #region Internal helpers

        private void TranslateContents()
        {
            LocalizationUtils localInstance = LocalizationUtils.GetInstance();
            string sLocale = localInstance.GetLocale();
            // Only these five locales change anything here; any other locale keeps the inherited
            // font and margin.
            switch (sLocale)
            {
                case LocalizationUtils.ZH_TW:
                    this.FontFamily = new FontFamily("MingLiu");
                    break;
                case LocalizationUtils.ZH_CN:
                    this.FontFamily = new FontFamily("SimSun");
                    break;
                case LocalizationUtils.JA:
                    this.FontFamily = new FontFamily("MS Gothic");
                    break;
                case LocalizationUtils.KO:
                    this.FontFamily = new FontFamily("Gulium");
                    break;
                case LocalizationUtils.RU:
                    // For this locale only the calligraphic check box is moved 60 units left; the
                    // font is left alone.
                    this.chkBoxCalligraphic.Margin = new Thickness(-60, 0, 0, 0);
                    break;
            }

            // Label texts are set in code after the XAML loads, so they replace whatever the XAML
            // gave.
            this.labelCursor.Content = StringConstants.STR_CURSOR;
            this.labelPen.Content = StringConstants.STR_PEN;
            this.labelHighlight.Content = StringConstants.STR_HIGHLIGHTER;
            this.chkBoxCalligraphic.Content = StringConstants.STR_CALLIGRAPHIC;
            this.labelEraser.Content = StringConstants.STR_ERASER;
            // Forces a layout pass so the new font and texts are measured right away.
            this.UpdateLayout();
        }

        public void SetHeaderContent(bool bShowCheckbox, string label)
        {
            // Changes the shared config object in place, so any caller that already holds the
            // instance from GetDesiredActivationConfig sees the new values.
            _activationConfig.bShowActivationCheckBox = bShowCheckbox;
            _activationConfig.activationLabel = label;
        }

        public bool CalligraphicChecked
        {
            get
            {
                // An indeterminate (null) check state counts as unchecked.
                return this.chkBoxCalligraphic.IsChecked ?? false;
            }
            set
            {
                CheckCalligraphicBox(value);
            }
        }

        /// <summary>
        /// Sets the box and the flag on lastInkTool together. Setting IsChecked from code does not
        /// raise Click, so ToolBarCalligraphicClicked is not raised.
        /// </summary>
        public void CheckCalligraphicBox(bool bChecked)
        {
            SetButtonIsChecked(this.chkBoxCalligraphic, bChecked);
            this.lastInkTool.SetCalligraphicInk(bChecked);
        }

        #endregion

        #region Mouse Events

        /// <summary>
        /// A click on a row, not on a button, selects that row's tool with the settings lastInkTool
        /// already holds. An empty string from the hit test means no row was hit, and nothing
        /// changes.
        /// </summary>
        private void gridTools_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition(this.gridTools);
            Color clrPenColor;
            PenSize penWidth;
            Color clrHighLighterColor;
            InkTool.InkEraserSize eraserColor;
            String strToolType = this.HitTestSelectRow(pt);
            switch (strToolType)
            {
                case "cursor":
                    {
                        // The cursor case matches CursorButton_Click: the event is raised before
                        // lastInkTool becomes the selection tool.
                        this.ResetAllToolButtons();
                        this.SetInkRowHighlighted(ToolType.CURSOR);
                        if (null != this.ToolBarCursorBtnClicked)
                        {
                            this.ToolBarCursorBtnClicked();
                        }
                        this.lastInkTool.SetSelectionTool();
                        this.SetButtonIsChecked(this.buttonCursor, true);
                    }
                    break;
                case "pen":
                    {
                        // Color and width are read before ResetAllToolButtons so the same values
                        // can be re-checked. lastInkTool is not changed; the event gets the button
                        // name for its current pen color.
                        clrPenColor = this.lastInkTool.PenColor;
                        penWidth = ToolManagerHelper.GetInkToolPenWidthFromSB(this.lastInkTool.PenWidth);
                        this.ResetAllToolButtons();
                        this.SetInkRowHighlighted(ToolType.PEN);
                        this.SetPenColorButtonIsChecked(clrPenColor, true);
                        this.SetPenWidthButtonIsChecked(penWidth, true);
                        this.SetButtonIsChecked(this.chkBoxCalligraphic, lastInkTool.CalligraphicInk);
                        if (null != this.ToolBarPenBtnClicked)
                        {
                            this.ToolBarPenBtnClicked(this.MappingColorToButton(clrPenColor).Name, this.lastInkTool);
                        }
                    }
                    break;
                case "highlighter":
                    {
                        // If the stored highlighter color matches neither highlighter button,
                        // MappingColorToButton falls back to the black pen button, and that name
                        // is the one sent.
                        clrHighLighterColor = this.lastInkTool.HighLighterColor;
                        this.ResetAllToolButtons();
                        this.SetInkRowHighlighted(ToolType.HIGHLIGHTER);
                        if (null != this.ToolBarHighlighterClicked)
                        {
                            this.ToolBarHighlighterClicked(this.MappingColorToButton(clrHighLighterColor).Name);
                        }
                        this.SetButtonIsChecked(this.MappingColorToButton(clrHighLighterColor), true);
                        break;
                    }
                case "eraser":
                    {
                        // The current eraser size picks the button to re-check and the name to
                        // send; lastInkTool is not changed.
                        eraserColor = this.lastInkTool.EraserSize;
                        this.ResetAllToolButtons();
                        this.SetInkRowHighlighted(ToolType.ERASER);
                        if (null != this.ToolBarEraserClicked)
                        {
                            this.ToolBarEraserClicked(this.MappingEraserSizeToButton(eraserColor).Name);
                        }
                        this.SetButtonIsChecked(this.MappingEraserSizeToButton(eraserColor), true);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rows are tested top-down in the order cursor, pen, highlighter, eraser, and the first
        /// match wins. It returns "" when none match.
        /// </summary>
        private string HitTestSelectRow(Point pt)
        {
            string result = "";
            if (this.HitTestSpecificRectangle(this.cursorRow, pt))
            {
                result = "cursor";
            }
            else if (this.HitTestSpecificRectangle(this.penRow, pt))
            {
                result = "pen";
            }
            else if (this.HitTestSpecificRectangle(this.highlighterRow, pt))
            {
                result = "highlighter";
            }
            else if (this.HitTestSpecificRectangle(this.eraserRow, pt))
            {
                result = "eraser";
            }
            return result;
        }

        private bool HitTestSpecificRectangle(Rectangle row, Point pt)
        {
            // The point goes from grid coordinates to screen and back into the row's own
            // coordinates, so the test works whatever the row's offset inside the grid is.
            Point dPoint = row.PointFromScreen(this.gridTools.PointToScreen(pt));
            Rect rectRow = row.RenderedGeometry.Bounds;
            // Only Y is checked, with strict bounds. For a row 30 high, Y = 15 hits, while Y = 0
            // and Y = 30 miss.
            if (dPoint.Y > 0 &&  dPoint.Y < rectRow.Height)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Internal Helper
        /// <summary>
        /// Maps a color to its pen or highlighter button. Any color not listed falls back to the
        /// black pen button, so the result is never null.
        /// </summary>
        private ToggleButton MappingColorToButton(Color color)
        {
            ToggleButton result = buttonPenColorBlack;
            if (color == InkTool.Black)
            {
                result = buttonPenColorBlack;
            }
            else if (color == InkTool.Blue)
            {
                result = buttonPenColorBlue;
            }
            else if (color == InkTool.Green)
            {
                result = buttonPenColorGreen;
            }
            else if (color == InkTool.Red)
            {
                result = buttonPenColorRed;
            }
            else if (color == InkTool.HighlighterGreen)
            {
                result = buttonHighlighterGreen;
            }
            else if (color == InkTool.HighlighterYellow)
            {
                result = buttonHighlighterYellow;
            }
            return result;
        }

        /// <summary>
        /// The width buttons go from thinnest to thickest. An unlisted size falls back to
        /// buttonPenWidthThin.
        /// </summary>
        private ToggleButton MappingColorWidthToButton(PenSize penWidth)
        {
            ToggleButton result = buttonPenWidthThin;
            if (penWidth == PenSize.THIN_INKTOOL)
            {
                result = buttonPenWidthThinner;
            }
            else if (penWidth == PenSize.NORMAL_SBWIDTH)
            {
                result = buttonPenWidthThin;
            }
            else if (penWidth == PenSize.THICK_INKTOOL)
            {
                result = buttonPenWidthThick;
            }
            else if (penWidth == PenSize.THICKEST_SBWIDTH)
            {
                result = buttonPenWidthThicker;
            }
            return result;
        }

        /// <summary>
        /// An unlisted eraser size falls back to the small eraser button.
        /// </summary>
        private ToggleButton MappingEraserSizeToButton(InkTool.InkEraserSize eraserSize)
        {
            ToggleButton result = buttonEraserSmall;
            if (eraserSize == InkTool.InkEraserSize.SMALL)
            {
                result = buttonEraserSmall;
            }
            else if (eraserSize == InkTool.InkEraserSize.MEDIUM)
            {
                result = buttonEraserMedium;
            }
            else if (eraserSize == InkTool.InkEraserSize.LARGE)
            {
                result = buttonEraserLarge;
            }
            return result;
        }

        /// <summary>
        /// Unchecks every tool button but leaves the calligraphic box and the row states alone.
        /// Callers set those after this call.
        /// </summary>
        internal void ResetAllToolButtons()
        {
            this.SetButtonIsChecked(this.buttonCursor, false);
            this.UnsetPenColorButtons();
            this.UnsetPenWidthButtons();
            this.UnsetHighlighterButtons();
            this.UnsetEraserButtons();
        }

        /// <summary>
        /// IsEnabled on the row rectangles marks the active row: all four are disabled and then
        /// only the matching row is enabled. A ToolType not listed leaves every row disabled.
        /// </summary>
        internal void SetInkRowHighlighted(ToolType inkToolType)
        {
            this.cursorRow.IsEnabled = this.penRow.IsEnabled = this.highlighterRow.IsEnabled = this.eraserRow.IsEnabled = false;
            switch (inkToolType)
            {
                case ToolType.CURSOR:
                    {
                        this.cursorRow.IsEnabled = true;
                    }
                    break;
                case ToolType.PEN:
                    {
                        this.penRow.IsEnabled = true;
                    }
                    break;
                case ToolType.HIGHLIGHTER:
                    {
                        this.highlighterRow.IsEnabled = true;
                    }
                    break;
                case ToolType.ERASER:
                    {
                        this.eraserRow.IsEnabled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks or unchecks the buttons that show a whole tool. In detailed mode the pen width
        /// goes to the slider, with the guard flag set, instead of to the width buttons.
        /// </summary>
        internal void SetButtonIsChecked(InkTool inkTool, bool bCheck)
        {
            switch (inkTool.ToolType)
            {
                case ToolType.CURSOR:
                    {
                        this.SetButtonIsChecked(this.buttonCursor, bCheck);
                    }
                    break;
                case ToolType.PEN:
                    {
                        this.SetPenColorButtonIsChecked(inkTool.PenColor, bCheck);
                        if (isDetailedInkThickness)
                        {
                            bSliderValueIsSet = true;
                            SliderInkThickness.Value = ToolManagerHelper.GetSliderValueFromSB(inkTool.PenWidth);
                            bSliderValueIsSet = false;
                        }
                        else
                        {
                            this.SetPenWidthButtonIsChecked(ToolManagerHelper.GetInkToolPenWidthFromSB(inkTool.PenWidth), bCheck);
                        }
                        this.SetButtonIsChecked(this.chkBoxCalligraphic, inkTool.CalligraphicInk);
                    }
                    break;
                case ToolType.HIGHLIGHTER:
                    {
                        this.SetHighlighterButtonIsChecked(inkTool.HighLighterColor, bCheck);
                        // With the highlighter checked, the calligraphic box is cleared. It shows
                        // the tool's calligraphic flag only when the highlighter is being
                        // unchecked.
                        this.SetButtonIsChecked(this.chkBoxCalligraphic, (!bCheck) && inkTool.CalligraphicInk);
                    }
                    break;
                case ToolType.ERASER:
                    {
                        this.SetEraserButtonIsChecked(inkTool.EraserSize, bCheck);
                    }
                    break;
            }
            // The row is highlighted only when checking. Unchecking leaves the row states as they
            // were.
            if (bCheck)
            {
                this.SetInkRowHighlighted(inkTool.ToolType);
            }
        }

        internal void SetButtonIsChecked(ToggleButton button, bool bCheck)
        {
            // Writes only when the state differs, so a button that already matches sees no
            // property change.
            if (button.IsChecked != bCheck)
            {
                button.IsChecked = bCheck;
            }
        }

        /// <summary>
        /// When the pen row has a style, an uncheck is skipped if at most one color button is
        /// checked, so an uncheck never leaves the styled pen row with no color selected.
        /// </summary>
        internal void SetPenColorButtonIsChecked(Color penColor, bool bCheck)
        {
            if (!bCheck && this.penRow.Style != null &&
                this.GetButtonIsCheckedCount(buttonPenColorBlack, buttonPenColorRed, buttonPenColorGreen, buttonPenColorBlue) <= 1)
            {
                return;
            }

            if (penColor == InkTool.Black)
            {
                this.SetButtonIsChecked(this.buttonPenColorBlack, bCheck);
            }
            else if (penColor == InkTool.Red)
            {
                this.SetButtonIsChecked(this.buttonPenColorRed, bCheck);
            }
            else if (penColor == InkTool.Green)
            {
                this.SetButtonIsChecked(this.buttonPenColorGreen, bCheck);
            }
            else if (penColor == InkTool.Blue)
            {
                this.SetButtonIsChecked(this.buttonPenColorBlue, bCheck);
            }
            else
            {
                // A color that is not one of the four pen colors, when checking, clears all color
                // buttons so none is shown as selected.
                if (bCheck)
                {
                    this.UnsetPenColorButtons();
                }
            }
        }

        private void UnsetPenColorButtons()
        {
            this.SetButtonIsChecked(this.buttonPenColorBlack, false);
            this.SetButtonIsChecked(this.buttonPenColorBlue, false);
            this.SetButtonIsChecked(this.buttonPenColorGreen, false);
            this.SetButtonIsChecked(this.buttonPenColorRed, false);
        }

        internal void SetPenWidthButtonIsChecked(PenSize penWidth, bool bCheck)
        {
            // Same rule as for colors: when the pen row has a style, an uncheck is skipped if at
            // most one width button is checked.
            if (!bCheck && this.penRow.Style != null && 
                this.GetButtonIsCheckedCount(this.buttonPenWidthThinner, this.buttonPenWidthThin, this.buttonPenWidthThick, this.buttonPenWidthThicker) <= 1)
            {
                return;
            }

            switch (penWidth)
            {
                case PenSize.THIN_INKTOOL:
                    {
                        this.SetButtonIsChecked(this.buttonPenWidthThinner, bCheck);
                    }
                    break;
                case PenSize.NORMAL_SBWIDTH:
                    {
                        this.SetButtonIsChecked(this.buttonPenWidthThin, bCheck);
                    }
                    break;
                case PenSize.THICK_INKTOOL:
                    {
                        this.SetButtonIsChecked(this.buttonPenWidthThick, bCheck);
                    }
                    break;
                // Any size not listed checks or unchecks the thicker button.
                case PenSize.THICKEST_SBWIDTH:
                default:
                    {
                        this.SetButtonIsChecked(this.buttonPenWidthThicker, bCheck);
                    }
                    break;
            }
        }

        private void UnsetPenWidthButtons()
        {
            this.SetButtonIsChecked(this.buttonPenWidthThinner, false);
            this.SetButtonIsChecked(this.buttonPenWidthThin, false);
            this.SetButtonIsChecked(this.buttonPenWidthThick, false);
            this.SetButtonIsChecked(this.buttonPenWidthThicker, false);
        }

        internal void SetHighlighterButtonIsChecked(Color highlighterColor, bool bCheck)
        {
            if (highlighterColor == InkTool.HighlighterYellow)
            {
                this.SetButtonIsChecked(this.buttonHighlighterYellow, bCheck);
            }
            else if (highlighterColor == InkTool.HighlighterGreen)
            {
                this.SetButtonIsChecked(this.buttonHighlighterGreen, bCheck);
            }
            else
            {
                if (bCheck)
                {
                    this.SetButtonIsChecked(this.buttonHighlighterGreen, false);
                    this.SetButtonIsChecked(this.buttonHighlighterYellow, false);
                }
            }
        }

        private void UnsetHighlighterButtons()
        {
            this.SetButtonIsChecked(this.buttonHighlighterGreen, false);
            this.SetButtonIsChecked(this.buttonHighlighterYellow, false);
        }

        /// <summary>
        /// A size not listed changes no button.
        /// </summary>
        internal void SetEraserButtonIsChecked(InkTool.InkEraserSize eraserSize, bool bCheck)
        {
            switch (eraserSize)
            {
                case InkTool.InkEraserSize.SMALL:
                    {
                        this.SetButtonIsChecked(this.buttonEraserSmall, bCheck);
                    }
                    break;
                case InkTool.InkEraserSize.MEDIUM:
                    {
                        this.SetButtonIsChecked(this.buttonEraserMedium, bCheck);
                    }
                    break;
                case InkTool.InkEraserSize.LARGE:
                    {
                        this.SetButtonIsChecked(this.buttonEraserLarge, bCheck);
                    }
                    break;
            }
        }
        private void UnsetEraserButtons()
        {
            this.SetButtonIsChecked(this.buttonEraserSmall, false);
            this.SetButtonIsChecked(this.buttonEraserMedium, false);
            this.SetButtonIsChecked(this.buttonEraserLarge, false);
        }

        /// <summary>
        /// Counts how many of four buttons are checked. A null button counts as zero, so the result
        /// is 0 to 4.
        /// </summary>
        internal int GetButtonIsCheckedCount(ToggleButton b1, ToggleButton b2, ToggleButton b3, ToggleButton b4)
        {
            int i1 = b1 != null && b1.IsChecked.Value ? 1 : 0;
            int i2 = b2 != null && b2.IsChecked.Value ? 1 : 0;
            int i3 = b3 != null && b3.IsChecked.Value ? 1 : 0;
            int i4 = b4 != null && b4.IsChecked.Value ? 1 : 0;
            return i1 + i2 + i3 + i4;
        }
        #endregion

        #region Button Events
        /// <summary>
        /// The event is raised before lastInkTool is switched, and the clicked button is checked
        /// last, after the reset has cleared it.
        /// </summary>
        private void CursorButton_Click(object sender, RoutedEventArgs e)
        {
            this.ResetAllToolButtons();
            this.SetInkRowHighlighted(ToolType.CURSOR);
            if (null != this.ToolBarCursorBtnClicked)
            {
                this.ToolBarCursorBtnClicked();
            }
            this.lastInkTool.SetSelectionTool();
            this.SetButtonIsChecked((ToggleButton)sender, true);
        }

        /// <summary>
        /// One handler serves all four color and four width buttons. The button's name picks which
        /// value changes, and the other value is taken from lastInkTool.
        /// </summary>
        private void PenButton_Click(object sender, RoutedEventArgs e)
        {
            Color nextPenColor = this.lastInkTool.PenColor;
            PenSize nextPenWidth = ToolManagerHelper.GetInkToolPenWidthFromSB(this.lastInkTool.PenWidth);
            String strButton = ((ToggleButton)sender).Name.ToString();
	        switch (strButton)
	        {
                case "buttonPenColorBlack":
                    {
			            nextPenColor = InkTool.Black;
			        }
			        break;
                case "buttonPenColorRed":
                    {
				        nextPenColor = InkTool.Red;
			        }
			        break;
                case "buttonPenColorGreen":
                    {
				        nextPenColor = InkTool.Green;
			        }
			        break;
                case "buttonPenColorBlue":
                    {
				        nextPenColor = InkTool.Blue;
			        }
			        break;
                case "buttonPenWidthThinner":
                    {
				        nextPenWidth = PenSize.THIN_INKTOOL;
			        }
			        break;
                case "buttonPenWidthThin":
                    {
				        nextPenWidth = PenSize.NORMAL_SBWIDTH;
			        }
			        break;
                case "buttonPenWidthThick":
                    {
				        nextPenWidth = PenSize.THICK_INKTOOL;
			        }
				    break;								
                case "buttonPenWidthThicker":
                    {
				        nextPenWidth = PenSize.THICKEST_SBWIDTH;
			        }
				    break;								
	        }
            // After the reset only the clicked button is checked, so the other group is refilled
            // below. For example, clicking buttonPenWidthThick on a black pen leaves 0 color
            // buttons checked, so black is checked again. Clicking a color leaves 0 width buttons,
            // so the current width is checked.
            this.ResetAllToolButtons();
            this.SetButtonIsChecked((ToggleButton)sender, true);
            this.SetInkRowHighlighted(ToolType.PEN);
            if (this.GetButtonIsCheckedCount(this.buttonPenColorBlack, this.buttonPenColorRed, this.buttonPenColorGreen, this.buttonPenColorBlue) == 0)
            {
                this.SetPenColorButtonIsChecked(this.lastInkTool.PenColor, true);
            }
            if (this.GetButtonIsCheckedCount(this.buttonPenWidthThinner, this.buttonPenWidthThin, this.buttonPenWidthThick, this.buttonPenWidthThicker) == 0)
            {
                this.SetPenWidthButtonIsChecked(nextPenWidth, true);
            }
            this.SetButtonIsChecked(this.chkBoxCalligraphic, lastInkTool.CalligraphicInk);
            // The width is converted back to the stored form before it is saved. The calligraphic
            // flag is kept as it was.
            this.lastInkTool.SetPenTool(nextPenColor, ToolManagerHelper.GetSBPenWidthFromInkTool(nextPenWidth), this.lastInkTool.CalligraphicInk);
            if (null != this.ToolBarPenBtnClicked)
            {
                // The clicked button's name tells handlers which control changed.
                this.ToolBarPenBtnClicked(strButton, this.lastInkTool);
            }
        }

        private void HighlighterButton_Click(object sender, RoutedEventArgs e)
        {
            Color nextHighlighterColor = this.lastInkTool.HighLighterColor;
            String strButton = ((ToggleButton)sender).Name.ToString();
            // Any other button name keeps the current highlighter color.
            if (strButton == "buttonHighlighterYellow")
            {
                nextHighlighterColor = InkTool.HighlighterYellow;
            }
            else if (strButton == "buttonHighlighterGreen")
            {
                nextHighlighterColor = InkTool.HighlighterGreen;
            }
            this.ResetAllToolButtons();
            this.SetInkRowHighlighted(ToolType.HIGHLIGHTER);
            this.lastInkTool.SetHighlighterTool(nextHighlighterColor);
            if (null != this.ToolBarHighlighterClicked)
            {
                this.ToolBarHighlighterClicked(strButton);
            }
            this.SetButtonIsChecked((ToggleButton)sender, true);
            // Choosing the highlighter always clears the calligraphic box, though lastInkTool's
            // flag is left alone.
            this.SetButtonIsChecked(this.chkBoxCalligraphic, false);
        }

        private void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            InkTool.InkEraserSize nextEraserSize = this.lastInkTool.EraserSize;
            String strButton = ((ToggleButton)sender).Name.ToString();
            // A name not listed keeps the current eraser size.
            switch (strButton)
            {
                case "buttonEraserSmall":
                    {
                        nextEraserSize = InkTool.InkEraserSize.SMALL;
                    }
                    break;
                case "buttonEraserMedium":
                    {
                        nextEraserSize = InkTool.InkEraserSize.MEDIUM;
                    }
                    break;
                case "buttonEraserLarge":
                    {
                        nextEraserSize = InkTool.InkEraserSize.LARGE;
                    }
                    break;
            }
            this.ResetAllToolButtons();
            this.SetInkRowHighlighted(ToolType.ERASER);
            this.lastInkTool.SetEraserTool(nextEraserSize);
            if (null != this.ToolBarEraserClicked)
            {
                this.ToolBarEraserClicked(strButton);
            }
            // The clicked button is checked after the reset, so it stays the only checked eraser
            // button.
            this.SetButtonIsChecked((ToggleButton)sender, true);
        }

        private void CalligraphicCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Click runs after the box has toggled, so IsChecked already holds the new state.
            bool nextCalligraphic = this.chkBoxCalligraphic.IsChecked.Value;
            this.SetInkRowHighlighted(ToolType.PEN);
            // When another tool was active, its buttons are unchecked first so they do not stay
            // checked next to the pen buttons. The pen's color and width are then checked from
            // lastInkTool.
            if (lastInkTool.ToolType != ToolType.PEN)
            {
                this.SetButtonIsChecked(this.lastInkTool, false);
            }
            this.SetPenColorButtonIsChecked(this.lastInkTool.PenColor, true);
            this.SetPenWidthButtonIsChecked(ToolManagerHelper.GetInkToolPenWidthFromSB(this.lastInkTool.PenWidth), true);
            lastInkTool.SetCalligraphicInk(nextCalligraphic);
            //Notify the control of button click event.
            if (null != this.ToolBarCalligraphicClicked)
            {
                ToolBarCalligraphicClicked(lastInkTool);
            }
        }

        #endregion

        #region IToolbarPanel Members

        /// <summary>
        /// The panel hosts itself: the control is the element the toolbar places.
        /// </summary>
        public FrameworkElement GetUIComponent()
        {
            return this;
        }

        public IMenuRequestHandler MenuRequestHandler
        {
            // The value passed in is ignored.
            set { }
        }

        #endregion

        #region IToolbarInfoPanel Members
        protected ActivationConfig _activationConfig;
        public ActivationConfig GetDesiredActivationConfig()
        {
            return _activationConfig;
        }
        #endregion

        /// <summary>
        /// This panel takes no action on the sizing values.
        /// </summary>
        public void SetSizingInformation(double windowWidth, double toolsPanelLeft, double toolsPanelWidth, double labelWidth)
        {
        }

        #region Detail Mode
        /// <summary>
        /// Each step button moves the slider by 1 inside the 1 to 8 range. For example, at 8 the
        /// increase does nothing, and at 3 the decrease sets 2. The change reaches lastInkTool
        /// through SliderInkThickness_ValueChanged.
        /// </summary>
        private void DetailPenWidthButton_Click(object sender, RoutedEventArgs e)
        {
            String strButton = ((Button)sender).Name.ToString();
            switch (strButton)
            {
                case "buttonWidthDecrease":
                    {
                        if (SliderInkThickness.Value <= 1)
                        {
                            return;
                        }
                        SliderInkThickness.Value -= 1;
                        break;
                    }
                case "buttonWidthIncrease":
                    {
                        if (SliderInkThickness.Value >= 8)
                        {
                            return;
                        }
                        SliderInkThickness.Value += 1;
                        break;
                    }

            }

        }

        private void SliderInkThickness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The value is rounded half up to an integer. For example, 3.4 gives Floor(3.9) = 3
            // and 3.5 gives Floor(4.0) = 4. Moves that stay within the same integer are dropped.
            int nSliderValue = (int)Math.Floor(e.NewValue + 0.5);
            if (oldSliderValue == nSliderValue)
            {
                return;
            }
            // It is updated before the guard check, so a programmatic set also records its
            // position, and a later user move to that same integer is ignored.
            oldSliderValue = nSliderValue;
            if (bSliderValueIsSet)
            {
                // If the value of slider is set programmatically, don't need the send message
                // back to EW or MT or EH to change the thickness. Return here.
                return;
            }
            Color nextPenColor = lastInkTool.PenColor;
            this.ResetAllToolButtons();
            // The slider integer becomes a pen size, then the stored width. The color and
            // calligraphic flag are kept from lastInkTool.
            PenSize nextPenWidth = ToolManagerHelper.GetInkToolPenFromSliderValue(nSliderValue);
            this.lastInkTool.SetPenTool(nextPenColor, ToolManagerHelper.GetSBPenWidthFromInkTool(nextPenWidth), this.lastInkTool.CalligraphicInk);
            this.SetInkRowHighlighted(ToolType.PEN);
            // This is the same cleanup as in CalligraphicCheckBox_Click: another tool's buttons
            // are unchecked before the pen buttons are checked.
            if (lastInkTool.ToolType != ToolType.PEN)
            {
                this.SetButtonIsChecked(this.lastInkTool, false);
            }

            this.SetPenColorButtonIsChecked(this.lastInkTool.PenColor, true);
            this.SetPenWidthButtonIsChecked(ToolManagerHelper.GetInkToolPenWidthFromSB(this.lastInkTool.PenWidth), true);
            if (null != this.ToolBarPenBtnClicked)
            {
                // A null button name tells handlers the change came from the slider and not from a
                // named button.
                this.ToolBarPenBtnClicked(null, this.lastInkTool);
            }
        }

        #endregion

    }
}
