/*
 * Presents a tool panel with cursor, pen, highlighter and eraser rows, and keeps their toggle
 * buttons in step with one remembered InkTool, lastInkTool. A click on a button or on a row
 * follows the same path. It reads the current setting from lastInkTool, clears every toggle with
 * ResetAllToolButtons, enables only the chosen row and checks the matching button. It then updates
 * lastInkTool and raises the tool-specific event, followed by OffBoardToolChanged. The
 * IsDetailedInkThickness setter swaps the four fixed width buttons for a slider with step buttons
 * and hooks or unhooks the slider handler, which Shutdown unhooks again. ResetInkToolUI clears
 * buttons and rows and starts over with a fresh InkTool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using DraveZo;
using RenteMex;

namespace FenvoRo
{
    public partial class DefaultToolsPanel : UserControl
    {
        /// <summary>
        /// Raised when the cursor tool is chosen, by the cursor button or by a click on the cursor
        /// row; it carries no arguments.
        /// </summary>
        public event ToolBarCursorBtnClickedHandler ToolBarCursorBtnClicked;
        /// <summary>
        /// Raised only from CalligraphicCheckBox_Click, with lastInkTool as it stands.
        /// </summary>
        public event ToolBarCalligraphicClickedHandler ToolBarCalligraphicClicked;
        /// <summary>
        /// Raised with a button name and lastInkTool: the clicked button's name, or the current
        /// color button's name for a row click, or null when the slider changed the width.
        /// </summary>
        public event ToolBarPenBtnClickedHandler ToolBarPenBtnClicked;
        /// <summary>
        /// Raised with the name of the eraser button that matches the chosen size.
        /// </summary>
        public event ToolBarEraserClickedHandler ToolBarEraserClicked;
        /// <summary>
        /// Raised with the name of the highlighter button for the chosen color.
        /// </summary>
        public event ToolBarHighlighterClickedHandler ToolBarHighlighterClicked;
        /// <summary>
        /// Raised at the end of each cursor, pen, highlighter or eraser button click and of each
        /// mouse-up on the grid, even one that hits no row; the slider and calligraphic paths do
        /// not raise it.
        /// </summary>
        public event OffBoardToolChangeHandler OffBoardToolChanged;

        /// <summary>
        /// While true, SliderInkThickness_ValueChanged still records the rounded value but does not
        /// change lastInkTool, the buttons or raise any event.
        /// </summary>
        private bool bSliderValueIsSet;
        /// <summary>
        /// Holds the last value given to IsDetailedInkThickness; it decides whether pen width is
        /// shown by the slider or by the width buttons, and whether Shutdown must unhook the slider
        /// handler.
        /// </summary>
        private bool isDetailedInkThickness;
        /// <summary>
        /// Remembers the current tool plus its last color, width and eraser size; handlers read it
        /// first so selecting a tool restores the settings last used for it.
        /// </summary>
        private InkTool lastInkTool = new InkTool();
        /// <summary>
        /// Last rounded slider value handled; it starts at 1, so a first change that still rounds
        /// to 1 does nothing.
        /// </summary>
        int oldSliderValue = 1;
        /// <summary>
        /// Write-only switch between the two ways of showing pen width.
        /// </summary>
        public bool IsDetailedInkThickness
        {
            set
            {
                isDetailedInkThickness = value;
                if (isDetailedInkThickness)
                {
                    buttonPenWidthThinner.Visibility = Visibility.Collapsed;
                    buttonPenWidthThin.Visibility = Visibility.Collapsed;
                    buttonPenWidthThick.Visibility = Visibility.Collapsed;
                    buttonPenWidthThicker.Visibility = Visibility.Collapsed;

                    buttonWidthDecrease.Visibility = Visibility.Visible;
                    buttonWidthIncrease.Visibility = Visibility.Visible;
                    SliderInkThickness.Visibility = Visibility.Visible;
                    // The handler is attached only in detailed mode, so the slider can change the
                    // tool only while it is visible.
                    SliderInkThickness.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderInkThickness_ValueChanged);
                    this.bSliderValueIsSet = true;
                    this.bSliderValueIsSet = false;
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
                    // Removing with a new delegate instance works because delegates with the same
                    // target and method compare equal.
                    SliderInkThickness.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderInkThickness_ValueChanged);

                    // Clearing first and then checking from lastInkTool makes the width buttons,
                    // which were hidden until now, show the current pen width and highlights the
                    // current tool's row.
                    ResetAllToolButtons();
                    SetButtonIsChecked(lastInkTool, true);
                }
            }
        }

        // Constructor
        public DefaultToolsPanel()
        {
            // The shared toolbar dictionary is added before InitializeComponent, so its resources
            // are in place while the XAML content loads; a null result just leaves the panel
            // without it.
            ResourceDictionary rd = XAMLHelpers.GetDictionary("FenvoRo", "ToolbarMenu", true);
            if (rd != null)
            {
                this.Resources.MergedDictionaries.Add(rd);
            }

            InitializeComponent();
            // Height of the tool grid is fixed in code once the XAML content exists.
            gridTools.Height = 140;
            // Runs after InitializeComponent because the named labels exist only from then on.
            TranslateContents();
        }

        // Public methods
        public void Shutdown()
        {
            // Unhooks the slider handler only when detailed mode was last switched on, matching
            // where the setter attached it.
            if (isDetailedInkThickness)
                SliderInkThickness.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderInkThickness_ValueChanged);
        }

        // Private Methods
        private void TranslateContents()
        {
            // Picks a font family for some East Asian locales; ru and any other locale keep the
            // inherited font.
            LocalizationUtils localizationUtils = LocalizationUtils.GetInstance();
            string locale = localizationUtils.GetLocale();

            switch (locale)
            {
                case "ru":
                    break;
                case "zh_TW":
                    FontFamily = new FontFamily("MingLiu");
                    break;
                case "zh_CN":
                    FontFamily = new FontFamily("SimSun");
                    break;
                case "ja":
                    FontFamily = new FontFamily("MS Gothic");
                    break;
                case "ko":
                    FontFamily = new FontFamily("Gulium");
                    break;
            }

            // Label text comes from StringConstants, so the captions follow the strings set for
            // the locale.
            labelCursor.Content = StringConstants.STR_CURSOR;
            labelPen.Content = StringConstants.STR_PEN;
            labelHighlight.Content = StringConstants.STR_HIGHLIGHTER;
            labelEraser.Content = StringConstants.STR_ERASER;
            // Forces a layout pass so the new font and text are measured at once.
            UpdateLayout();
        }

        /// <summary>
        /// Lets a click anywhere on a row select that tool with its remembered settings. The point
        /// is taken relative to gridTools and matched to a row by HitTestSelectRow; an empty result
        /// matches no case, yet OffBoardToolChanged is still raised with lastInkTool unchanged.
        /// </summary>
        private void gridTools_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Point mouseUpPos = e.GetPosition(gridTools);
            string recSelected = HitTestSelectRow(mouseUpPos);
            switch (recSelected)
            {
                case "cursor":
                    ResetAllToolButtons();
                    SetInkRowHighlighted(ToolType.Cursor);

                    if (ToolBarCursorBtnClicked != null)
                        ToolBarCursorBtnClicked();
                    // As in CursorButton_Click, the cursor event fires before lastInkTool switches
                    // to the selection tool.
                    lastInkTool.SetSelectionTool();
                    SetButtonIsChecked(this.buttonCursor, true);
                    break;

                case "pen":
                    // Color and width come from lastInkTool and are not changed here; only
                    // ToolType becomes Pen.
                    Color penColor = lastInkTool.PenColor;

                    // GetInkToolPenWidthFromSB turns the stored width into a PenSize for the
                    // button lookup.
                    PenSize penWidth = ToolManagerHelper.GetInkToolPenWidthFromSB(lastInkTool.PenWidth);
                    ResetAllToolButtons();
                    SetInkRowHighlighted(ToolType.Pen);
                    SetPenColorButtonIsChecked(penColor, true);
                    // In detailed mode the width buttons are hidden, but this still checks one of
                    // them.
                    SetPenWidthButtonIsChecked(penWidth, true);

                    if (ToolBarPenBtnClicked != null)
                        ToolBarPenBtnClicked(MappingColorToButton(penColor).Name, lastInkTool);
                    lastInkTool.ToolType = ToolType.Pen;
                    break;

                case "highlighter":
                    // The highlighter color is mapped to its button both for the event name and
                    // for the check; an unknown color lands on the black pen button.
                    Color highlighterColor = lastInkTool.HighLighterColor;
                    ResetAllToolButtons();
                    SetInkRowHighlighted(ToolType.Highlighter);

                    if (ToolBarHighlighterClicked != null)
                        ToolBarHighlighterClicked(MappingColorToButton(highlighterColor).Name);
                    SetButtonIsChecked(MappingColorToButton(highlighterColor), true);
                    lastInkTool.ToolType = ToolType.Highlighter;
                    break;

                case "eraser":
                    // MappingEraserSizeToButton returns the small eraser button for any size other
                    // than the three it lists.
                    InkTool.InkEraserSize eraserSize = lastInkTool.EraserSize;
                    ResetAllToolButtons();
                    SetInkRowHighlighted(ToolType.Eraser);

                    if (ToolBarEraserClicked != null)
                        ToolBarEraserClicked(MappingEraserSizeToButton(eraserSize).Name);
                    SetButtonIsChecked(MappingEraserSizeToButton(eraserSize), true);
                    lastInkTool.ToolType = ToolType.Eraser;
                    break;
            }

            if (OffBoardToolChanged != null)
                OffBoardToolChanged(lastInkTool);
        }

        /// <summary>
        /// Tests the rows in a fixed order, cursor, pen, highlighter, eraser, and returns the first
        /// match, or an empty string when none matches; since only height is compared, the order
        /// decides where rows overlap.
        /// </summary>
        private string HitTestSelectRow(Point pt)
        {
            string strGestureRow = "";
            if (this.HitTestSpecificRectangle(cursorRow, pt)) strGestureRow = "cursor";
            else if (this.HitTestSpecificRectangle(penRow, pt)) strGestureRow = "pen";
            else if (this.HitTestSpecificRectangle(highlighterRow, pt)) strGestureRow = "highlighter";
            else if (this.HitTestSpecificRectangle(eraserRow, pt)) strGestureRow = "eraser";

            return strGestureRow;
        }

        private bool HitTestSpecificRectangle(Rectangle row, Point pt)
        {
            // The grid-relative point is moved into the row's own coordinates through screen
            // space. Only Y is compared and both edges are excluded; for a row 30 high, local Y of
            // 0.5 or 29.9 is a hit, 0 or 30 is not.
            Point rowPoint = row.PointFromScreen(gridTools.PointToScreen(pt));
            Rect layoutSlotSize = row.RenderedGeometry.Bounds;
            if (rowPoint.Y > 0 && rowPoint.Y < layoutSlotSize.Height)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the toggle for one of the four pen colors or the two highlighter colors, and the
        /// black pen button when the color matches none of them.
        /// </summary>
        private ToggleButton MappingColorToButton(Color color)
        {
            ToggleButton button = buttonPenColorBlack;
            if (color == InkTool.Black)
                button = buttonPenColorBlack;
            else if (color == InkTool.Blue)
                button = buttonPenColorBlue;
            else if (color == InkTool.Green)
                button = buttonPenColorGreen;
            else if (color == InkTool.Red)
                button = buttonPenColorRed;
            else if (color == InkTool.HighlighterGreen)
                button = buttonHighlighterGreen;
            else if (color == InkTool.HighlighterYellow)
                button = buttonHighlighterYellow;
            return button;
        }

        /// <summary>
        /// Maps a PenSize to its width button, with the thin button for any value outside the four
        /// listed.
        /// </summary>
        private ToggleButton MappingColorWidthToButton(PenSize penWidth)
        {
            ToggleButton button = buttonPenWidthThin;

            if (penWidth == PenSize.Thinner)
                button = buttonPenWidthThinner;
            else if (penWidth == PenSize.Thin)
                button = buttonPenWidthThin;
            else if (penWidth == PenSize.Thick)
                button = buttonPenWidthThick;
            else if (penWidth == PenSize.Thicker)
                button = buttonPenWidthThicker;
            return button;
        }

        /// <summary>
        /// Maps an eraser size to its button, with the small button for any value outside the three
        /// listed.
        /// </summary>
        private ToggleButton MappingEraserSizeToButton(InkTool.InkEraserSize eraserSize)
        {
            ToggleButton button = buttonEraserSmall;
            if (eraserSize == InkTool.InkEraserSize.Small)
                button = buttonEraserSmall;
            else if (eraserSize == InkTool.InkEraserSize.Medium)
                button = buttonEraserMedium;
            else if (eraserSize == InkTool.InkEraserSize.Large)
                button = buttonEraserLarge;
            return button;
        }

        /// <summary>
        /// Unchecks every toggle in the panel and leaves the row highlight alone. The Unset helpers
        /// call SetButtonIsChecked directly, so the single-check guard in the pen color and width
        /// setters does not apply and all buttons clear.
        /// </summary>
        public void ResetAllToolButtons()
        {
            SetButtonIsChecked(buttonCursor, false);
            UnsetPenColorButtons();
            UnsetPenWidthButtons();
            UnsetHighlighterButtons();
            UnsetEraserButtons();
        }

        internal void SetInkRowHighlighted(ToolType inkToolType)
        {
            // Rows use IsEnabled as their highlight flag: all four go off, then at most one goes
            // back on. ToolType.Null or any other unlisted value leaves all four off, which
            // ResetInkToolUI uses.
            cursorRow.IsEnabled = penRow.IsEnabled = highlighterRow.IsEnabled = eraserRow.IsEnabled = false;

            switch (inkToolType)
            {
                case ToolType.Cursor:
                    cursorRow.IsEnabled = true;
                    break;

                case ToolType.Pen:
                    penRow.IsEnabled = true;
                    break;

                case ToolType.Highlighter:
                    highlighterRow.IsEnabled = true;
                    break;

                case ToolType.Eraser:
                    eraserRow.IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Checks or unchecks the buttons that describe a whole InkTool and, only when checking,
        /// highlights its row. In detailed mode the slider shows the width, so for a pen only the
        /// color button is touched.
        /// </summary>
        public void SetButtonIsChecked(InkTool inkTool, bool bCheck)
        {
            switch (inkTool.ToolType)
            {
                case ToolType.Cursor:
                    SetButtonIsChecked(buttonCursor, bCheck);
                    break;

                case ToolType.Pen:
                    SetPenColorButtonIsChecked(inkTool.PenColor, bCheck);
                    if (isDetailedInkThickness)
                    {
                        bSliderValueIsSet = true;
                        bSliderValueIsSet = false;
                    }
                    else
                        SetPenWidthButtonIsChecked(ToolManagerHelper.GetInkToolPenWidthFromSB(inkTool.PenWidth), bCheck);
                    break;

                case ToolType.Highlighter:
                    SetHighlighterButtonIsChecked(inkTool.HighLighterColor, bCheck);
                    break;

                case ToolType.Eraser:
                    SetEraserButtonIsChecked(inkTool.EraserSize, bCheck);
                    break;
            }

            // Unchecking leaves the rows as they are; the callers that uncheck set the row
            // themselves.
            if (bCheck)
                SetInkRowHighlighted(inkTool.ToolType);
        }

        /// <summary>
        /// IsChecked is a nullable bool; it is written only when it differs from bCheck or is null,
        /// so a button already in the wanted state is left alone.
        /// </summary>
        internal void SetButtonIsChecked(ToggleButton button, bool bCheck)
        {
            if (button.IsChecked != bCheck || button.IsChecked == null)
                button.IsChecked = bCheck;
        }

        /// <summary>
        /// When unchecking while the pen row has a style, the call returns if at most one color
        /// button is checked, so a lone checked color stays; for example, with only red checked, a
        /// request to uncheck red does nothing. Checking with a color other than the four clears
        /// every color button.
        /// </summary>
        internal void SetPenColorButtonIsChecked(Color penColor, bool bCheck)
        {
            // Prevent the syncronized unset action.
            if (bCheck == false && penRow.Style != null && GetButtonIsCheckedCount(buttonPenColorBlack, buttonPenColorRed, buttonPenColorGreen, buttonPenColorBlue) <= 1)
            {
                return;
            }

            if (penColor == InkTool.Black)
                SetButtonIsChecked(buttonPenColorBlack, bCheck);
            else if (penColor == InkTool.Red)
                SetButtonIsChecked(buttonPenColorRed, bCheck);
            else if (penColor == InkTool.Green)
                SetButtonIsChecked(buttonPenColorGreen, bCheck);
            else if (penColor == InkTool.Blue)
                SetButtonIsChecked(buttonPenColorBlue, bCheck);
            else if (bCheck)
                UnsetPenColorButtons();
        }

        private void UnsetPenColorButtons()
        {
            SetButtonIsChecked(buttonPenColorBlack, false);
            SetButtonIsChecked(buttonPenColorBlue, false);
            SetButtonIsChecked(buttonPenColorGreen, false);
            SetButtonIsChecked(buttonPenColorRed, false);
        }

        /// <summary>
        /// Uses the same guard as the color setter, applied to the four width buttons. Any PenSize
        /// other than Thinner, Thin or Thick falls through default to the thicker button.
        /// </summary>
        internal void SetPenWidthButtonIsChecked(PenSize penWidth, bool bCheck)
        {
            // Prevent the syncronized unset action.
            if (bCheck == false && penRow.Style != null &&
                GetButtonIsCheckedCount(buttonPenWidthThinner, buttonPenWidthThin, buttonPenWidthThick, buttonPenWidthThicker) <= 1)
            {
                return;
            }

            switch (penWidth)
            {
                case PenSize.Thinner:
                    SetButtonIsChecked(buttonPenWidthThinner, bCheck);
                    break;

                case PenSize.Thin:
                    SetButtonIsChecked(buttonPenWidthThin, bCheck);
                    break;

                case PenSize.Thick:
                    SetButtonIsChecked(buttonPenWidthThick, bCheck);
                    break;

                case PenSize.Thicker:
                default:
                    SetButtonIsChecked(buttonPenWidthThicker, bCheck);
                    break;
            }
        }

        private void UnsetPenWidthButtons()
        {
            SetButtonIsChecked(buttonPenWidthThinner, false);
            SetButtonIsChecked(buttonPenWidthThin, false);
            SetButtonIsChecked(buttonPenWidthThick, false);
            SetButtonIsChecked(buttonPenWidthThicker, false);
        }

        /// <summary>
        /// Checking with a color other than yellow or green clears both highlighter buttons;
        /// unchecking such a color does nothing.
        /// </summary>
        internal void SetHighlighterButtonIsChecked(Color highlighterColor, bool bCheck)
        {
            if (highlighterColor == InkTool.HighlighterYellow)
                SetButtonIsChecked(buttonHighlighterYellow, bCheck);
            else if (highlighterColor == InkTool.HighlighterGreen)
                SetButtonIsChecked(buttonHighlighterGreen, bCheck);
            else if (bCheck)
            {
                SetButtonIsChecked(buttonHighlighterGreen, false);
                SetButtonIsChecked(buttonHighlighterYellow, false);
            }
        }

        private void UnsetHighlighterButtons()
        {
            SetButtonIsChecked(buttonHighlighterGreen, false);
            SetButtonIsChecked(buttonHighlighterYellow, false);
        }

        /// <summary>
        /// Sizes outside the three listed change nothing.
        /// </summary>
        internal void SetEraserButtonIsChecked(InkTool.InkEraserSize eraserSize, bool bCheck)
        {
            switch (eraserSize)
            {
                case InkTool.InkEraserSize.Small:
                    SetButtonIsChecked(buttonEraserSmall, bCheck);
                    break;

                case InkTool.InkEraserSize.Medium:
                    SetButtonIsChecked(buttonEraserMedium, bCheck);
                    break;

                case InkTool.InkEraserSize.Large:
                    SetButtonIsChecked(buttonEraserLarge, bCheck);
                    break;
            }
        }

        private void UnsetEraserButtons()
        {
            SetButtonIsChecked(buttonEraserSmall, false);
            SetButtonIsChecked(buttonEraserMedium, false);
            SetButtonIsChecked(buttonEraserLarge, false);
        }

        /// <summary>
        /// Counts how many of the four toggles are checked, treating a null button as unchecked;
        /// the result is 0 to 4.
        /// </summary>
        internal int GetButtonIsCheckedCount(ToggleButton b1, ToggleButton b2, ToggleButton b3, ToggleButton b4)
        {
            return (b1 != null && b1.IsChecked.Value ? 1 : 0) +
                    (b2 != null && b2.IsChecked.Value ? 1 : 0) +
                    (b3 != null && b3.IsChecked.Value ? 1 : 0) +
                    (b4 != null && b4.IsChecked.Value ? 1 : 0);
        }

        /// <summary>
        /// Clears all toggles, highlights the cursor row, notifies listeners, switches lastInkTool
        /// to selection, then checks the clicked button and announces the new tool.
        /// </summary>
        private void CursorButton_Click(object sender, RoutedEventArgs e)
        {
            this.ResetAllToolButtons();
            this.SetInkRowHighlighted(ToolType.Cursor);

            if (ToolBarCursorBtnClicked != null)
                ToolBarCursorBtnClicked();

            lastInkTool.SetSelectionTool();
            SetButtonIsChecked((ToggleButton)sender, true);

            if (OffBoardToolChanged != null)
                OffBoardToolChanged(lastInkTool);
        }

        /// <summary>
        /// Serves all four color and all four width buttons: the sender's name picks whether color
        /// or width changes, and the other keeps its remembered value. For example, clicking
        /// buttonPenWidthThick with a red pen gives red at Thick.
        /// </summary>
        private void PenButton_Click(object sender, RoutedEventArgs e)
        {
            Color penColor = lastInkTool.PenColor;
            PenSize penWidth = ToolManagerHelper.GetInkToolPenWidthFromSB(lastInkTool.PenWidth);
            string strBtnNm = ((ToggleButton)sender).Name.ToString();
            switch (strBtnNm)
            {
                case ("buttonPenColorBlack"):
                    penColor = InkTool.Black;
                    break;

                case ("buttonPenColorRed"):
                    penColor = InkTool.Red;
                    break;

                case ("buttonPenColorGreen"):
                    penColor = InkTool.Green;
                    break;

                case ("buttonPenColorBlue"):
                    penColor = InkTool.Blue;
                    break;

                case ("buttonPenWidthThinner"):
                    penWidth = PenSize.Thinner;
                    break;

                case ("buttonPenWidthThin"):
                    penWidth = PenSize.Thin;
                    break;

                case ("buttonPenWidthThick"):
                    penWidth = PenSize.Thick;
                    break;

                case ("buttonPenWidthThicker"):
                    penWidth = PenSize.Thicker;
                    break;
            }

            // After the reset only the clicked button is checked, so one group is empty.
            this.ResetAllToolButtons();
            SetButtonIsChecked((ToggleButton)sender, true);
            this.SetInkRowHighlighted(ToolType.Pen);
            // An empty color group is refilled from lastInkTool.PenColor, which still holds the
            // old color; this equals penColor whenever a width button was clicked.
            if (GetButtonIsCheckedCount(buttonPenColorBlack, buttonPenColorRed, buttonPenColorGreen, buttonPenColorBlue) == 0)
                SetPenColorButtonIsChecked(lastInkTool.PenColor, true);
            // An empty width group is refilled from penWidth, the remembered width when a color
            // button was clicked.
            if (GetButtonIsCheckedCount(buttonPenWidthThinner, buttonPenWidthThin, buttonPenWidthThick, buttonPenWidthThicker) == 0)
                SetPenWidthButtonIsChecked(penWidth, true);

            // The width is turned back into its stored form with GetSBPenWidthFromInkTool; the
            // calligraphic setting carries over unchanged.
            lastInkTool.SetPenTool(penColor, ToolManagerHelper.GetSBPenWidthFromInkTool(penWidth), lastInkTool.CalligraphicInk);

            if (ToolBarPenBtnClicked != null)
                ToolBarPenBtnClicked(strBtnNm, lastInkTool);

            if (OffBoardToolChanged != null)
                OffBoardToolChanged(lastInkTool);
        }

        /// <summary>
        /// An unknown sender name keeps the remembered highlighter color.
        /// </summary>
        private void HighlighterButton_Click(object sender, RoutedEventArgs e)
        {
            Color highlighterColor = lastInkTool.HighLighterColor;
            string btName = ((ToggleButton)sender).Name.ToString();
            if (btName == "buttonHighlighterYellow")
                highlighterColor = InkTool.HighlighterYellow;
            else if (btName == "buttonHighlighterGreen")
                highlighterColor = InkTool.HighlighterGreen;

            this.ResetAllToolButtons();
            this.SetInkRowHighlighted(ToolType.Highlighter);
            // lastInkTool is updated before the event and before the clicked button is checked.
            lastInkTool.SetHighlighterTool(highlighterColor);

            if (ToolBarHighlighterClicked != null)
                ToolBarHighlighterClicked(btName);

            SetButtonIsChecked((ToggleButton)sender, true);

            if (OffBoardToolChanged != null)
                OffBoardToolChanged(lastInkTool);
        }

        /// <summary>
        /// An unknown sender name keeps the remembered eraser size.
        /// </summary>
        private void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            InkTool.InkEraserSize eraserSize = lastInkTool.EraserSize;
            string btName = ((ToggleButton)sender).Name.ToString();
            switch (btName)
            {
                case ("buttonEraserSmall"):
                    eraserSize = InkTool.InkEraserSize.Small;
                    break;
                case ("buttonEraserMedium"):
                    eraserSize = InkTool.InkEraserSize.Medium;
                    break;
                case ("buttonEraserLarge"):
                    eraserSize = InkTool.InkEraserSize.Large;
                    break;
            }

            this.ResetAllToolButtons();
            this.SetInkRowHighlighted(ToolType.Eraser);
            // lastInkTool is updated before the event and before the clicked button is checked.
            lastInkTool.SetEraserTool(eraserSize);

            if (ToolBarEraserClicked != null)
                ToolBarEraserClicked(btName);

            SetButtonIsChecked((ToggleButton)sender, true);

            if (OffBoardToolChanged != null)
                OffBoardToolChanged(lastInkTool);
        }

        /// <summary>
        /// Highlights the pen row and re-checks the pen color and width from lastInkTool without a
        /// full reset; if the current tool is not the pen, its own buttons are unchecked first.
        /// lastInkTool, ToolType included, is passed on unchanged.
        /// </summary>
        private void CalligraphicCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.SetInkRowHighlighted(ToolType.Pen);
            if (lastInkTool.ToolType != ToolType.Pen) SetButtonIsChecked(lastInkTool, false);
            SetPenColorButtonIsChecked(lastInkTool.PenColor, true);
            SetPenWidthButtonIsChecked(ToolManagerHelper.GetInkToolPenWidthFromSB(lastInkTool.PenWidth), true);
            if (ToolBarCalligraphicClicked != null)
                ToolBarCalligraphicClicked(lastInkTool);
        }

        /// <summary>
        /// Steps the slider by one within 1 to 8: at 8 an increase does nothing, at 3 a decrease
        /// sets 2. The change reaches lastInkTool through SliderInkThickness_ValueChanged.
        /// </summary>
        private void DetailPenWidthButton_Click(object sender, RoutedEventArgs e)
        {
            string btName = ((Button)sender).Name.ToString();
            switch (btName)
            {
                case ("buttonWidthDecrease"):
                    if (SliderInkThickness.Value > 1)
                        SliderInkThickness.Value -= 1;
                    break;
                case ("buttonWidthIncrease"):
                    if (SliderInkThickness.Value < 8)
                        SliderInkThickness.Value += 1;
                    break;
            }
        }

        private void SliderInkThickness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Rounds half up: 2.5 gives 3 and 2.49 gives 2. A move that keeps the same rounded
            // value returns early, so dragging acts only when the whole step changes.
            int sliderValue = (int)Math.Floor(e.NewValue + 0.5);
            if (oldSliderValue == sliderValue)
                return;
            oldSliderValue = sliderValue;

            // A new rounded value, when not set from code, makes the pen current with the mapped
            // width, re-checks the pen buttons and raises the pen event with a null name.
            if (!bSliderValueIsSet)
            {
                ResetAllToolButtons();
                // GetInkToolPenFromSliderValue maps the step to a PenSize; it is stored, then read
                // back through GetInkToolPenWidthFromSB for the width buttons.
                PenSize penWidth = ToolManagerHelper.GetInkToolPenFromSliderValue(sliderValue);
                lastInkTool.SetPenTool(lastInkTool.PenColor, ToolManagerHelper.GetSBPenWidthFromInkTool(penWidth), lastInkTool.CalligraphicInk);
                SetInkRowHighlighted(ToolType.Pen);
                if (lastInkTool.ToolType != ToolType.Pen) SetButtonIsChecked(lastInkTool, false);
                SetPenColorButtonIsChecked(lastInkTool.PenColor, true);
                SetPenWidthButtonIsChecked(ToolManagerHelper.GetInkToolPenWidthFromSB(lastInkTool.PenWidth), true);
                if (ToolBarPenBtnClicked != null)
                    ToolBarPenBtnClicked(null, lastInkTool);
            }
        }


        /// <summary>
        /// Clears all buttons, turns every row off through ToolType.Null and replaces lastInkTool
        /// with a new InkTool, so the next row click uses its initial settings. The slider and
        /// oldSliderValue keep their values.
        /// </summary>
        public void ResetInkToolUI()
        {
            ResetAllToolButtons();
            SetInkRowHighlighted(ToolType.Null);
            lastInkTool = new InkTool();
        }
    }
}
