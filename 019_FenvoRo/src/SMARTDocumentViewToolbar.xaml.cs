/*
 * A WPF toolbar that drives a SMARTDocumentViewControl: its buttons, menus and text boxes forward
 * open, save, print, zoom, rotate, page and dock requests to the viewer set through
 * SetViewerControl, and read back zoom and page values for display. Init runs once from Loaded; it
 * sets the dock layout and flow direction and creates a hidden tool menu window. The toolbar keeps
 * one InkTool per input type, which the tool menu edits through OffBoardToolChanged and which is
 * reset when the board state changes. Tool_Button_Click and ToolMenuBtn_OnStylusUp share timing
 * and stylus state that decide which input type's tool the menu shows.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using DraveZo;
using DraveZo.SBSDK;
using InputType = DraveZo.SBSDK.InputType;
using ViewerSBSDKUtilities;
using System.Collections.Generic;





namespace FenvoRo
{
    /// <summary>
    /// Interaction logic for SMARTDocumentViewToolbar.xaml
    /// </summary>
    public partial class SMARTDocumentViewToolbar : UserControl
    {
        
    
        /// <summary>
        /// Raised from TranslateUI with true when the current language reads right to left, so that
        /// listeners can mirror their own dialogs.
        /// </summary>
        public event RightToLeftChangeHandler OnRightToLeftChanged;
        /// <summary>
        /// Raised after every tool change from the tool menu, with the input type that was current
        /// when the menu was opened and the tool chosen.
        /// </summary>
        public event UpdateInputTypeToolChangeHandler InputTypeToolChanged;
       

        /// <summary>
        /// Registered without metadata; SetLocation writes it whenever the dock side changes
        /// between horizontal and vertical.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(SMARTDocumentViewToolbar));

        /// <summary>
        /// The tool shown and edited per input type; Init fills Unknown, Pen and Laser, and the
        /// tool menu can add or replace entries.
        /// </summary>
        private Dictionary<InputType, InkTool> m_InputTypeToolMapping = new Dictionary<InputType, InkTool>();

        // --- Sets whether a board is attached to the system (hides the pen menu if it is attached.)
        public bool HasBoardAttached
        {
            set
            {
                // The value is stored before the mapping is reset and the menu button updated.
                _hasBoardAttached = value;
                // Any board change discards tools picked per input type and restores the defaults.
                ResetInputToolMapping(); // Reset the Input type to Tool mapping
                // The tool menu button is shown only when both TellaLin checks pass and no board
                // is attached; otherwise it is collapsed and an open menu is closed through
                // ToolMenuShown.
                if (TellaLin.IsMeetingProPEInstalled()
                    && TornerenUtils.GetInstance().IsMPPEActivated(false)
                  && !_hasBoardAttached)
                {
                    this.ToolMenuBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    this.ToolMenuBtn.Visibility = Visibility.Collapsed;
                    if (this.ToolMenuShown)
                    {
                        this.ToolMenuShown = false;
                    }
                }
                UpdateLayout();

            }
        }

        public IntPtr ToolMenuHandle
        {
            // IntPtr.Zero until Init has created the tool menu window.
            get { return m_toolMenuHandle; }
        }

        public bool ToolMenuShown
        {
            get { return m_bToolMenuShown; }
            set
            {
                // Every set, true or false, refreshes m_hookTriggerTime, which makes
                // Tool_Button_Click ignore clicks for 0.4 s afterwards.
                m_bToolMenuShown = value;
                if (!m_bToolMenuShown)
                {
                    m_toolMenuWindow.Hide();
                }
                m_hookTriggerTime = DateTime.Now.Ticks;
            }
        }

        private IntPtr m_toolMenuHandle = IntPtr.Zero;
        private SMARTDocumentViewControl m_viewerControl;
        ToolMenuWindow m_toolMenuWindow;
        private bool _hasBoardAttached;
        private bool m_bToolMenuShown;
        /// <summary>
        /// DateTime ticks of the last ToolMenuShown set; compared against the click time in
        /// Tool_Button_Click.
        /// </summary>
        private long m_hookTriggerTime;
        /// <summary>
        /// Set by a stylus up on the tool button so the click that follows keeps the input type
        /// read from the stylus.
        /// </summary>
        private bool m_bIsStylus;

        /// <summary>
        /// The input type whose tool the menu currently shows; OffBoardToolChanged stores the
        /// chosen tool under it.
        /// </summary>
        private InputType m_currentInputType = InputType.Unknown;

        public SMARTDocumentViewToolbar()
        {
            //Load the common dictionary
            ResourceDictionary commonDictionary = XAMLHelpers.GetDictionary("FenvoRo", "SIDVCommon", false);
            // The dictionaries are merged before InitializeComponent so that resource lookups in
            // the XAML can find them; a null result is skipped.
            if (commonDictionary != null)
                this.Resources.MergedDictionaries.Add(commonDictionary);

            // Fix for 511436 - Load the ComboBoxStyle dictionary
            if (XAMLHelpers.GetCurrentSkinType() == SkinType.Corporate)
            {
                ResourceDictionary comboBoxDictionary = XAMLHelpers.GetDictionary("FenvoRo", "CorpComboBox", false);
                if (comboBoxDictionary != null)
                    this.Resources.MergedDictionaries.Add(comboBoxDictionary);
            }


            ResourceDictionary newDictionary = XAMLHelpers.GetDictionary("FenvoRo", "SMARTViewer", true);
            if (newDictionary != null)
                this.Resources.MergedDictionaries.Add(newDictionary);



            // Builds the named elements such as ToolMenuBtn, zoomTextBox and pageNumberTextBox
            // used below.
            InitializeComponent();
        }

        public void Init()
        {
            // Applies the dock side the parent DockPanel already gave the toolbar, so its size and
            // orientation match from the start.
            Dock nextDock = DockPanel.GetDock(this);
            SetLocation(nextDock);

            //Added to translate right to left language
            TranslateUI();



            // Create tool menu
            m_toolMenuWindow = new ToolMenuWindow();
            // The window is shown once off screen and hidden again: WindowInteropHelper.Handle
            // stays zero until a window has been shown, and the off-screen position keeps that
            // first show from being visible.
            m_toolMenuWindow.Top = -10000;
            m_toolMenuWindow.Left = -10000;
            m_toolMenuWindow.Show();
            m_toolMenuWindow.Hide();
            m_toolMenuWindow.OffBoardToolChanged += new OffBoardToolChangeHandler(m_toolMenuWindow_OffBoardToolChanged);
            m_toolMenuHandle = new WindowInteropHelper(m_toolMenuWindow).Handle;

            // Add/Create the default mapping from tool to Input Type.
            this.m_InputTypeToolMapping.Add(InputType.Unknown, new InkTool());
            this.m_InputTypeToolMapping.Add(InputType.Pen, new InkTool());
            InkTool lasertool = new InkTool();
            // The laser input type starts with a red pen tool of size 2, unlike the plain InkTool
            // used for Unknown and Pen.
            lasertool.SetPenTool(InkTool.Red, 2, false);
            this.m_InputTypeToolMapping.Add(InputType.Laser, lasertool);
        }

        public void Dispose()
        {
            // Unsubscribing with a new delegate instance still removes the handler, because
            // delegate removal compares target and method.
            m_toolMenuWindow.Dispose();
            m_toolMenuWindow.OffBoardToolChanged -= new OffBoardToolChangeHandler(m_toolMenuWindow_OffBoardToolChanged);
        }

        void m_toolMenuWindow_OffBoardToolChanged(InkTool tool)
        {
            // Changes made while the type is AlwaysDraw or WasUnknown are not stored in the
            // mapping but are still reported through InputTypeToolChanged below.
            if (m_currentInputType != InputType.AlwaysDraw && m_currentInputType != InputType.WasUnknown)
            {
                // The clone, not the menu's own instance, goes into the mapping, so the next
                // opening for this input type shows this tool.
                m_InputTypeToolMapping[m_currentInputType] = tool.Clone();
            }

            if (InputTypeToolChanged != null)
            {
                this.InputTypeToolChanged(m_currentInputType, tool);
            }
        }

        public void SetViewerControl(SMARTDocumentViewControl viewerControl)
        {
            m_viewerControl = viewerControl;
        }

        public void ResetUIForDocumentClosed()
        {
            // Clears the check marks of the three fit and facing menu items when no document is
            // open.
            tmiFitToPage.IsChecked = false;
            tmiFitToWidth.IsChecked = false;
            tmiFacing.IsChecked = false;
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }


        #region Zoom commands

        private string GetZoomText()
        {
            // Without a viewer the zoom box shows an empty string.
            if (m_viewerControl != null)
            {
                double bZoomVal = m_viewerControl.DocumentZoom;
                // The P0 format multiplies by 100 and drops decimals; some cultures put a space
                // before the percent sign, so spaces are removed: a zoom of 1.5 becomes "150%".
                string dZoomVal = String.Format("{0:P0}", bZoomVal);
                return dZoomVal == null ? "" : dZoomVal.Replace(" ", string.Empty);
            }
            return "";
        }
        #endregion
        #region Open/Save/Print

        private void Open_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.OpenDocument(null, false);
        }
        private void Open_With_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.OpenWithDocument();
        }

        private void Save_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.SaveFileAs();
        }

        private void Print_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.PrintDocument();
        }

        #endregion
        #region Zoom
        private void Zoom_In_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.IncreaseZoom();
        }

        private void Zoom_Out_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.DecreaseZoom();
        }

        #endregion

        private void Clockwise_Rotate_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.PageRotate(true);
        }

        private void Counterclockwise_Rotate_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.PageRotate(false);
        }

        private void SetLocation(Dock nextDock)
        {
            // Top and bottom give a horizontal bar with automatic width (NaN) and a fixed height
            // of 36; left and right give a vertical bar with automatic height and a width that
            // depends on the skin.
            if (nextDock == Dock.Top || nextDock == Dock.Bottom)
            {
                Orientation = Orientation.Horizontal;
                this.Width = double.NaN;
                this.Height = 36;
            }
            else
            {
                Orientation = Orientation.Vertical;
                //Fix for Bug 511436: If moved to left or right, increase width according to skin
                if (XAMLHelpers.GetCurrentSkinType() == SkinType.Corporate)
                    this.Width = 36;
                else
                    this.Width = 48;
                this.Height = double.NaN;
            }

            // The dock is set last, after the size, so the parent DockPanel lays out the toolbar
            // once with its new size.
            DockPanel.SetDock(this, nextDock);
        }

        private void Prev_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.PreviousPage();
        }

        private void Next_Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewerControl != null)
                m_viewerControl.NextPage();
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Unchecking the toggle when the menu closes lets the next click raise Checked again,
            // which is what opens the menu.
            DropDownToggle.IsChecked = false;
        }

        private void DropDownToggle_Checked(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state, or unchecking, does nothing.
            if (DropDownToggle.IsChecked.HasValue)
            {
                if (this.DropDownToggle.IsChecked.Value)
                {

                    // Open the menu.
                    foreach (UIElement item in DropDownToggle.ContextMenu.Items)
                    {
                        // An item is marked as current when its header equals the zoom box text,
                        // for example "150%" matches the header "150%".
                        if (item is ToggleMenuItem)
                        {
                            ((item as ToggleMenuItem)).IsCurrentSelection = ((item as ToggleMenuItem)).Header as string == zoomTextBox.Text;
                        }
                    }
                    DropDownToggle.ContextMenu.IsOpen = true;
                }
            }
        }

        #region UI Events
        private void zoomPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item with a non-null tag is acted on; each branch breaks out of
            // the loop.
            foreach (ComboBoxItem item in e.AddedItems)
            {
                if (m_viewerControl != null)
                {
                    string tag = (string)item.Tag;
                    if (tag != null)
                    {
                        if (tag == "Fit to Page")
                        {
                            // Both actions are queued on the dispatcher in order, so the zoom box
                            // is refreshed after the fit zoom has been applied.
                            Dispatcher.BeginInvoke(new Action(m_viewerControl.ZoomFitToPage));
                            Dispatcher.BeginInvoke(new Action(UpdateZoomPanelText));
                            break;
                        } // End, If fit to page
                        else if (tag == "Fit to Width")
                        {
                            Dispatcher.BeginInvoke(new Action(m_viewerControl.ZoomFitToWidth));
                            Dispatcher.BeginInvoke(new Action(UpdateZoomPanelText));
                            break;
                        } // End, if fit to width
                        else if (tag == "Facing")
                        {
                            ToggleComboBoxItem facing = item as ToggleComboBoxItem;
                            // The item toggles its own check state, and facing mode is queued with
                            // the new state.
                            if (facing.IsChecked == true)
                            {
                                facing.IsChecked = false;
                                Dispatcher.BeginInvoke(new Action<bool>(m_viewerControl.ZoomFacing), false);
                            }
                            else
                            {
                                facing.IsChecked = true;
                                Dispatcher.BeginInvoke(new Action<bool>(m_viewerControl.ZoomFacing), true);
                            }
                            // Marked handled so the facing toggle is not treated as further
                            // selection handling.
                            e.Handled = true;
                            break;
                        } // End, if facing
                        else
                        {
                            double newZoom = 100;
                            string numStr = tag;
                            // Any text from the percent sign on is dropped before parsing: the tag
                            // "150%" becomes 150 and SetZoom receives 1.5.
                            int idx = numStr.IndexOf("%");
                            if (idx != -1)
                                numStr = numStr.Substring(0, idx);
                            double.TryParse(numStr, out newZoom);
                            m_viewerControl.SetZoom(newZoom / (double)100);
                            break;
                        } // End, If not one of the above
                    } // End, If null tag
                } // End, if not null
            } // End, for each added item
        }

        private void UpdateZoomPanelText()
        {
            string zoomStr = GetZoomText();
            zoomTextBox.Text = zoomStr;
        }

        private void ToggleMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ToggleMenuItem item = sender as ToggleMenuItem;
            // The header is tried as a percentage first; only a header that does not parse falls
            // back to the tag.
            string text = item.Header as string;

            int numLen = text.IndexOf("%");
            if (numLen != -1)
                text = text.Substring(0, numLen);

            double percentZoom = 100;
            // If the selected item is a percent, then we change the zoom
            if (Double.TryParse(text, out percentZoom))
            {
                // A header that parses to zero or less makes no change and does not reach the tag
                // checks.
                if (percentZoom > 0)
                {
                    m_viewerControl.SetZoom(percentZoom / (double)100);
                    return;
                }
            }
            // Other wise, it was fit to width or fit to page
            else if (item.Tag != null)
            {
                string str = item.Tag as string;
                if (str == "Fit to Page")
                {
                    m_viewerControl.ZoomFitToPage();
                    return;
                }
                else if (str == "Fit to Width")
                {
                    m_viewerControl.ZoomFitToWidth();
                    return;
                }
                else if (str == "Facing")
                {
                    // Facing mode follows the item's check state; unlike the fit branches this
                    // does not return early, but nothing follows it.
                    m_viewerControl.ZoomFacing(item.IsChecked);
                }
            }
        }

        #region pageNo
        private void pageNumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Fix for 512603: Our key preview hook tightly couples Enter to input typing; so typing in the
            // page number text gets the Enter pressed up for start drawing in Meeting Pro.
            if (e.Text != null && (e.Text == "\r" || e.Text == "\n"))
            {
                // Enter arrives as "\r" or "\n" and applies the typed page number immediately
                // instead of waiting for focus to leave.
                SetPageNumberFromTextBox();
            }
        }

        private void pageNumberTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetPageNumberFromTextBox();
        }

        private void SetPageNumberFromTextBox()
        {
            int valueToSet = 0;
            if (Int32.TryParse(pageNumberTextBox.Text, out valueToSet))
            {
                // Page numbers are 1-based; values outside 1 to GetPageCount, and text that does
                // not parse, are ignored.
                if (valueToSet > 0 && valueToSet <= m_viewerControl.GetPageCount())
                {
                    m_viewerControl.JumpToPage(valueToSet);
                }
            }
            // The box is always rewritten with the viewer's current page, so rejected input is
            // replaced: "0" or "abc" is overwritten by the current page number.
            SetPageNumberLabels();
        }

        private void SetPageNumberLabels()
        {
            pageNumberTextBox.Text = m_viewerControl.CurrentPage.ToString();
        }
        #endregion
        #endregion

        #region Misc members

        // Calls a re-update of the zoom to prevent the zoom from falling out of sync with the displayed
        // text if a zoom is requested but not completed instantly (so we switch to the expected value after
        // it finally completes :)
        internal void UpdateZoom()
        {
            this.Dispatcher.BeginInvoke(new Action(UpdateZoomPanelText));
        }

        private void zoomTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text == "\n" || e.Text == "\r")
            {
                double resultZoom = 100;
                string text = zoomTextBox.Text;
                // "200%" is cut to "200", parsed, and if allowed sent as a zoom of 2.0.
                int idx = text.IndexOf("%");
                if (idx != -1)
                    text = text.Substring(0, idx);
                // The value must parse and pass DaltaTor.AllowedZoom. Otherwise the box
                // is reset to the viewer's real zoom.
                if (Double.TryParse(text, out resultZoom) && DaltaTor.AllowedZoom(resultZoom))
                {
                    m_viewerControl.SetZoom(resultZoom / 100);
                }
                else
                {
                    UpdateZoom();
                }
            }
        }
        #endregion

        public bool AllowDockChange
        {
            set
            {
                // Hides or shows the button that opens the dock menu; the current dock is left
                // unchanged.
                dockToggleButton.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void DockToggleMenuItem_Click(object sender, RoutedEventArgs e)
        {
            string dockTag = (sender as ToggleMenuItem).Tag as string;
            if (dockTag != null)
            {
                // Tags other than Left, Right and Bottom, including Top, dock the toolbar at the
                // top.
                Dock newDock = Dock.Top;
                if (dockTag == "Left")
                    newDock = Dock.Left;
                else if (dockTag == "Right")
                    newDock = Dock.Right;
                else if (dockTag == "Bottom")
                    newDock = Dock.Bottom;

                SetLocation(newDock);
            }
        }

        private void dockToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (dockToggleButton.IsChecked.HasValue)
            {
                if (this.dockToggleButton.IsChecked.Value)
                {
                    //Set the dock location for the in-context menu
                    Dock currentDock = DockPanel.GetDock(this);
                    foreach (UIElement item in dockToggleButton.ContextMenu.Items)
                    {
                        if (item is ToggleMenuItem)
                        {
                            // Tags are compared with Dock.ToString(), so the menu items need the
                            // tags "Left", "Right", "Top" and "Bottom", the same ones
                            // DockToggleMenuItem_Click reads.
                            if ((item as ToggleMenuItem).Tag as string == currentDock.ToString())
                            {
                                (item as ToggleMenuItem).IsCurrentSelection = true;
                                break;
                            }
                        }
                    }
                    // Open the menu.
                    dockToggleButton.ContextMenu.IsOpen = true;
                }
            }
        }

        private void ContextMenu_Closed_1(object sender, RoutedEventArgs e)
        {
            // Unchecking here lets the next click raise Checked and open the dock menu again.
            dockToggleButton.IsChecked = false;
        }

        private void TranslateUI()
        {
            // The flow direction follows the right-to-left check of the current language, and
            // listeners are told the same result.
            Boolean isRToL = LocalizationUtils.GetInstance().CheckLangRtoL();
            if (isRToL)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }

            // Pass flow direction to SmartViewerContorl to translate popup dialog box.
            if (OnRightToLeftChanged != null)
            {
                this.OnRightToLeftChanged(isRToL);
            }

            // The fit, facing and dock menu headers are set in code from StringConstants rather
            // than left as the XAML text.
            tmiFitToPage.Header = StringConstants.STR_VIEWER_FITPAGE;
            tmiFitToWidth.Header = StringConstants.STR_VIEWER_FITWIDTH;
            tmiFacing.Header = StringConstants.STR_VIEWER_FACING;
            tmiLeft.Header = StringConstants.STR_VIEWER_LEFT;
            tmiRight.Header = StringConstants.STR_VIEWER_RIGHT;
            tmiTop.Header = StringConstants.STR_VIEWER_TOP;
            tmiBottom.Header = StringConstants.STR_VIEWER_BOTTOM;
        }

        /// <summary>
        /// Toolbar UserControl loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again each time the toolbar is put back into a window: Init runs once.
            if (m_toolMenuWindow == null)
                Init();
        }

        private void Help_Button_Click(object sender, RoutedEventArgs e)
        {
            // The URL comes from TellaLin and is opened with the shell's default handler.
            string url = TellaLin.GetHelpURL(null);
            System.Diagnostics.Process.Start(url);
        }

        private void About_Button_Click(object sender, RoutedEventArgs e)
        {
            // If the about box cannot be launched through TellaLin, AboutBox.exe from the
            // application folder is started instead.
            bool flag = TellaLin.StartVelleVioAboutBox();
            if (!flag)
            {
                try
                {
                    string str = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AboutBox.exe");
                    System.Diagnostics.Process.Start(str);
                }
                catch (Exception)
                {
                    System.Diagnostics.Trace.WriteLine(AppDomain.CurrentDomain.BaseDirectory, "AboutBox.exe was not found under");
                }
            }
        }

        private void Tool_Button_Click(object sender, RoutedEventArgs e)
        {
            // DateTime ticks are 100 ns each, so 4,000,000 ticks is 0.4 s: a click within 0.4 s of
            // the last ToolMenuShown set is ignored.
            long t2 = System.DateTime.Now.Ticks;
            long diff = t2 - m_hookTriggerTime;

            if (diff > 4000000)
            {
                // After a stylus up the input type read from the stylus is kept once; a plain
                // mouse click resets it to Unknown.
                if (m_bIsStylus)
                {
                    m_bIsStylus = false;
                }
                else
                {
                    m_currentInputType = InputType.Unknown;
                }

                // The menu opens only when it is not already showing and the input type is not
                // AlwaysDraw.
                if (m_toolMenuWindow != null && !m_toolMenuWindow.IsVisible && m_currentInputType != InputType.AlwaysDraw)
                {
                    // The window is made visible before its position is computed, because
                    // FindToolMenuPosition only positions a visible menu.
                    m_toolMenuWindow.Visibility = Visibility.Visible;
                    m_toolMenuWindow.Topmost = true;

                    Point newToolMenuPosition = FindToolMenuPosition(e.Source as Button);
                    m_toolMenuWindow.Left = newToolMenuPosition.X;
                    m_toolMenuWindow.Top = newToolMenuPosition.Y;


                    // The tool for the current input type is loaded into the menu, so each input
                    // type opens with its own last tool.
                    InkTool tool = this.m_InputTypeToolMapping[m_currentInputType];
                    m_toolMenuWindow.SetToolMenuWindowUI(tool);
                    // The field is set directly instead of through ToolMenuShown, so opening does
                    // not refresh m_hookTriggerTime.
                    m_bToolMenuShown = true;

                }
            }
        }

        private Point FindToolMenuPosition(Button toolBtn)
        {
            Point result = new Point(0, 0);
            // Fix for 527981: We get zero width because the popup is not open
            Size toolMenuSize = new Size(m_toolMenuWindow.ActualWidth, m_toolMenuWindow.ActualHeight);
            // When the actual size is still zero, the window's set Width and Height are used
            // instead.
            if (toolMenuSize.Width == 0 || toolMenuSize.Height == 0)
            {
                toolMenuSize = new Size(m_toolMenuWindow.Width, m_toolMenuWindow.Height);
            }
            // When the menu is not visible the result stays at (0, 0).
            if (m_toolMenuWindow.IsVisible)
            {
                Dock dock = DockPanel.GetDock(this);
                // Get the position of the toolbar relative to the document viewer UI control and 
                // then convert it to the main coordinates.  Then we compensate for ink toolbar.
                result = (toolBtn.TransformToAncestor(this)).Transform(new Point(0, 0));

                result = PointToScreen(result);
                result = new Point(result.X / DPIUtils.DPIX, result.Y / DPIUtils.DPIY);
                // The menu is placed beside the toolbar on the side away from the dock edge; for
                // example, a screen point of (400, 100) with both DPI values 1.25 becomes (320,
                // 80), and docked at the top with Height 36 the Y value becomes 80 + 36 - 1.25 =
                // 114.75.
                switch (dock)
                {
                    case Dock.Top:
                        result.Y += this.Height - DPIUtils.DPIY;
                        break;
                    case Dock.Bottom:
                        // Docked at the bottom, the menu is moved up by its own height plus a gap
                        // of three DPIY units so it sits above the toolbar.
                        result.Y = (result.Y - toolMenuSize.Height) - (3 * DPIUtils.DPIY);
                        break;
                    case Dock.Left:
                        result.X += this.Width - DPIUtils.DPIX;
                        break;
                    case Dock.Right:
                        // Docked on the right, the menu is moved left by its own width plus a gap
                        // of three DPIX units.
                        result.X = (result.X - toolMenuSize.Width) - (3 * DPIUtils.DPIX);
                        break;

                }
            }
            return result;
        }

        private void ToolMenuBtn_OnStylusUp(object sender, StylusEventArgs e)
        {
            // This code get the currentInputType for each individual tool which allows each tool to
            // have its own stylus menu.  Additionally it sets the bIsStylus so that when we get the
            // mouse up it is not ignored because the m_hookTriggerTime is zero and we don't update the
            // currentInputType.
            m_currentInputType = HIDHelper.GetInputTypeFromStylusDevice(e.StylusDevice);
            m_bIsStylus = true;
            // The event is passed on to the control's own OnStylusUp after the state is recorded.
            base.OnStylusUp(e);
        }

        private void ResetInputToolMapping()
        {
            // Before Init the mapping is empty and nothing happens; afterwards Unknown, Pen and
            // Laser return to the same defaults Init creates, while other entries added by the
            // tool menu remain.
            if (this.m_InputTypeToolMapping.Count > 0)
            {
                this.m_InputTypeToolMapping[InputType.Unknown] = new InkTool();
                this.m_InputTypeToolMapping[InputType.Pen] = new InkTool();
                InkTool lasertool = new InkTool();
                lasertool.SetPenTool(InkTool.Red, 2, false);
                this.m_InputTypeToolMapping[InputType.Laser] = lasertool;
            }
        }
    }
}
