namespace RenteMex.View.ToolbarMenu
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using RenteMex.View.ToolbarMain;
    using DraveZo;
    using System.Windows.Interop;
    using Microsoft.Win32;
    using DraleRix;
    using System.Runtime.InteropServices;
    using System.ComponentModel;

    /// <summary>
    /// Interaction logic for ToolbarMenu.xaml
    /// </summary>
    public partial class ToolbarMenu : Window
    {
        /// <summary>
        /// Registry key for Activation setting
        /// </summary>
        private const string RegValueVelleVioActivated = "VelleVioActivated";

        /// <summary>
        /// True if only HID mode is used
        /// </summary>
        private bool _hidModeOnly;

        /// <summary>
        /// Panel shown when no boards are attached
        /// </summary>
        private DefaultNoBoardsPanel defaultNoBoardsPanel;

        /// <summary>
        /// Panel shown when VelleVio is not active
        /// </summary>
        private DefaultNotActivePanel defaultNotActivePanel;

        /// <summary>
        /// True if MPPE is installed and activated
        /// </summary>
        private bool _isMPPEInstalledAndActivated;

        /// <summary>
        /// Panel shown when VelleVio is active
        /// </summary>
        protected IToolbarPanel _menuPanelActive;

        /// <summary>
        /// Panel shown when VelleVio is not active
        /// </summary>
        protected IToolbarPanel _menuPanelInactive;

        /// <summary>
        /// Panel shown under the active/inactive tools panel
        /// </summary>
        protected IToolbarInfoPanel _menuPanelInfo;

        /// <summary>
        /// Handle VelleVio on/off events
        /// </summary>
        public event VelleVioActivationChangeHandler VelleVioActivatedChanged;

        /// <summary>
        /// Handle clicking on the cursor button
        /// </summary>
        internal event ToolBarCursorBtnClickedHandler ToolBarCursorBtnClicked;

        /// <summary>
        /// Handle clicking on the calligraphic button
        /// </summary>
        internal event ToolBarCalligraphicClickedHandler ToolBarCalligraphicClicked;

        /// <summary>
        /// Handle clicking on one of the pen buttons
        /// </summary>
        internal event ToolBarPenBtnClickedHandler ToolBarPenBtnClicked;

        /// <summary>
        /// Handle clicking on the eraser button
        /// </summary>
        internal event ToolBarEraserClickedHandler ToolBarEraserClicked;

        /// <summary>
        /// Handle clicking on the highlighter button
        /// </summary>
        internal event ToolBarHighlighterClickedHandler ToolBarHighlighterClicked;

        /// <summary>
        /// Handle clicking on one of the menu item buttons
        /// </summary>
        internal event ToolBarMenuItemClickedHandler ToolBarMenuItemClicked;

        /// <summary>
        /// Handle to set if detailed ink thickness can be shown
        /// </summary>
        public bool IsDetailedInkThickness
        {
            set { defaultToolsPanel.IsDetailedInkThickness = value; }
        }

        /// <summary>
        /// Property that gets/sets the last ink tool
        /// </summary>
        public InkTool LastInkTool
        {
            get { return defaultToolsPanel.LastInkTool; }
            set { defaultToolsPanel.LastInkTool = value; }
        }

        /// <summary>
        /// Property that gets/sets the new ink tool
        /// </summary>
        public InkTool NewInkTool
        {
            get { return defaultToolsPanel.NewInkTool; }
            set { defaultToolsPanel.NewInkTool = value; }
        }

        /// <summary>
        /// Set HID mode only
        /// </summary>
        internal bool HIDModeOnly
        {
            set
            {
                _hidModeOnly = value;
            }
        }

        /// <summary>
        /// Constructor for toolbarmenu
        /// </summary>
        public ToolbarMenu()
        {
            this.AddSkinnedResource("RenteMex", "DraveZo", false);
            this.AddSkinnedResource("RenteMex", "ToolbarMenu", true);
            this.InitializeComponent();

            _isMPPEInstalledAndActivated = SettingsHelper.IsMPPEInstalledAndActivated(false);

            // When Snapshot is missing, the Capture button is collapsed, along with its separator
            // in the Unified skin. Clear All then gets a top margin to replace the lost spacing.
            if (!TellaLin.IsSnapshotInstalled(_isMPPEInstalledAndActivated ||
                                                      TellaLin.IsMeetingProInstalled()))
            {
                this.MenuBtnCapture.Visibility = System.Windows.Visibility.Collapsed;
                if (XAMLHelpers.GetCurrentSkinType() == SkinType.Unified)
                {
                    this.SeparatorBelowMenuBtnCapture.Visibility = System.Windows.Visibility.Collapsed;
                }

                this.MenuBtnClearAll.Margin = new System.Windows.Thickness(10, 10, 10, 0);
            }

            // Labels, fonts and flow direction are applied before the panels are wired, and they
            // are reapplied on every overlay mode update.
            TranslateContents();

            // Wire up default tool panel
            this.defaultToolsPanel.ToolBarCursorBtnClicked += new ToolBarCursorBtnClickedHandler(this.defaultToolsPanel_ToolBarCursorBtnClicked);
            this.defaultToolsPanel.ToolBarCalligraphicClicked += new ToolBarCalligraphicClickedHandler(this.defaultToolsPanel_ToolBarCalligraphicClicked);
            this.defaultToolsPanel.ToolBarPenBtnClicked += new ToolBarPenBtnClickedHandler(this.defaultToolsPanel_ToolBarPenBtnClicked);
            this.defaultToolsPanel.ToolBarEraserClicked += new ToolBarEraserClickedHandler(this.defaultToolsPanel_ToolBarEraserClicked);
            this.defaultToolsPanel.ToolBarHighlighterClicked += new ToolBarHighlighterClickedHandler(this.defaultToolsPanel_ToolBarHighlighterClicked);

            defaultNoBoardsPanel = new DefaultNoBoardsPanel();
            defaultNoBoardsPanel.VelleVioActivatedChanged += new VelleVioActivationChangeHandler(this.defaultNoBoardsPanel_VelleVioActivatedChanged);
            defaultNotActivePanel = new DefaultNotActivePanel();

            // Each setter calls ChangeGridToolsVisibility, so the inactive panel has to exist
            // before these assignments.
            this.MenuPanelActive = this.defaultToolsPanel;
            this.MenuPanelInactive = this.defaultNotActivePanel;

            // Any failure while querying boards is swallowed, and the cached value is left as it
            // was.
            SetHasBoards();
        }

        private void SetHasBoards()
        {
            try
            {
                // The result is stored as the string "True" or "False", and
                // ChangeGridToolsVisibility compares against "True".
                RenteMex.Properties.Settings.Default.HasBoards = BoardInfo.GetInstance().HasAttachedBoard().ToString();
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        /// <summary>
        /// Shutdown and clean up all internal components
        /// </summary>
        internal void Shutdown()
        {
            // This must be set before anything else so that the Closing handler lets the window
            // close once teardown has begun.
            this.ToolBarClosing = true;

            this.defaultToolsPanel.ToolBarCursorBtnClicked -= this.defaultToolsPanel_ToolBarCursorBtnClicked;
            this.defaultToolsPanel.ToolBarCalligraphicClicked -= this.defaultToolsPanel_ToolBarCalligraphicClicked;
            this.defaultToolsPanel.ToolBarPenBtnClicked -= this.defaultToolsPanel_ToolBarPenBtnClicked;
            this.defaultToolsPanel.ToolBarEraserClicked -= this.defaultToolsPanel_ToolBarEraserClicked;
            this.defaultToolsPanel.ToolBarHighlighterClicked -= this.defaultToolsPanel_ToolBarHighlighterClicked;
            this.defaultToolsPanel.Shutdown();

            // Handlers are detached before the panels are nulled. Otherwise the panels would keep
            // this menu reachable and could raise events into a torn-down window.
            this.defaultNoBoardsPanel.VelleVioActivatedChanged -= this.defaultNoBoardsPanel_VelleVioActivatedChanged;

            this.defaultNoBoardsPanel = null;
            this.defaultToolsPanel = null;
            this.defaultNotActivePanel = null;
            // MenuPanelActive and MenuPanelInactive fall back to their default panels when given
            // null, and those defaults were nulled just above. Each setter also calls
            // ChangeGridToolsVisibility, so this order leaves both fields null and the active
            // panel on screen unchanged.
            this.MenuPanelActive = null;
            this.MenuPanelInactive = null;
            // The MenuPanelInfo setter removes the current info panel from outerDockPanel before
            // clearing the field.
            this.MenuPanelInfo = null;
        }

        /// <summary>
        /// translate contents
        /// </summary>
        private void TranslateContents()
        {
            LocalizationUtils localUtils = LocalizationUtils.GetInstance();
            string locale = localUtils.GetLocale();

            switch (locale)
            {
                case "zh_TW":
                    this.FontFamily = new System.Windows.Media.FontFamily("MingLiu");
                    break;
                case "zh_CN":
                    this.FontFamily = new System.Windows.Media.FontFamily("SimSun");
                    break;
                case "ja":
                    this.FontFamily = new System.Windows.Media.FontFamily("MS Gothic");
                    break;
                case "ko":
                    this.FontFamily = new System.Windows.Media.FontFamily("Gulium");
                    break;
            }

            this.MenuBtnCapture.Label = StringConstants.STR_CAPTURE;
            this.MenuBtnClearAll.Label = StringConstants.STR_CLEARALLINK;
            this.MenuBtnOptions.Label = StringConstants.STR_OPTIONS;
            this.MenuBtnHelp.Label = StringConstants.STR_HELP;
            this.MenuBtnAbout.Label = StringConstants.STR_ABOUT;
            this.MenuBtnExit.Label = StringConstants.STR_EXIT;

            this.chkActivateVelleVio.Content = StringConstants.STR_ACTIVATEVELLEVIO;
            this.VelleVioRadioButton.Content = StringConstants.STR_VELLEVIO;
            this.MicrosoftInkRadioButton.Content = StringConstants.STR_MICROSOFT_INK;

            if (localUtils.CheckLangRtoL())
            {
                this.MenuItemsPanel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                this.groupBoxToolbar.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.MenuItemsPanel.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                this.groupBoxToolbar.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

            this.UpdateLayout();
        }

        ///<summary>
        /// Bool to hide/show Activate VelleVio chxkbox and Show or hide the group box frame and header field
        /// If false: show both the checkbox and group box. If true: hide both
        ///</summary> 
        public bool ShowActivateCheckBox
        {
            set
            {
                defaultToolsPanel.SetHeaderContent(value, StringConstants.STR_SMART_NOTE_TITLE);
            }
        }
        /// <summary>
        /// Value for chkActivateVelleVio.IsChecked property - mainly used for skinning.
        /// </summary>
        internal bool IsVelleVioActive
        {
            get
            {
                bool? isChecked = this.chkActivateVelleVio.IsChecked;
                // IsChecked is a nullable bool, and an indeterminate (null) checkbox counts as
                // inactive.
                return (isChecked.GetValueOrDefault() && isChecked.HasValue);
            }
            set
            {
                this.chkActivateVelleVio.IsChecked = value;
            }
        }

        /// <summary>
        /// Value for ToolbarRenderState. Used for minimizing and showing the toolTab.
        /// </summary>
        internal ToolbarDisplayState ToolbarRenderState
        {
            get { return dockPanelToolTab.ToolbarRenderState; }
            set { dockPanelToolTab.ToolbarRenderState = value; }
        }

        void defaultNoBoardsPanel_VelleVioActivatedChanged(OverlayMode newMode, bool bSaveValue = true, bool animate = true, bool applyToAllOverlays = false)
        {
            if (this.VelleVioActivatedChanged != null)
                VelleVioActivatedChanged(newMode, bSaveValue, animate, applyToAllOverlays);
        }

        /// <summary>
        /// reset all the tool buttons
        /// </summary>
        internal void ResetAllToolButtons()
        {
            defaultToolsPanel.ResetAllToolButtons();
        }

        /// <summary>
        /// Set the check state of the buttons
        /// </summary>
        /// <param name="tool">tool who's buttone we want to set</param>
        /// <param name="isChecked">true to set as checked, false if unchecked</param>
        internal void SetButtonIsChecked(InkTool tool, bool isChecked)
        {
            defaultToolsPanel.SetButtonIsChecked(tool, isChecked);
        }

        /// <summary>
        /// desc: handle chkActivateVelleVio Click event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event object param</param>
        private void chkActivateVelleVio_Click(object sender, RoutedEventArgs e)
        {
            ChangeGridToolsVisibility(this.chkActivateVelleVio.IsChecked.Value);

            if (this.VelleVioActivatedChanged != null)
            {
                OverlayMode newmode;
                OverlayMode newofficemode;
                // Writing or Awesome mode maps to Awesome when the checkbox is on and Writing when
                // it is off. Any other mode maps to User when on and Default when off. For
                // example, checking the box while in WritingMode raises AwesomeMode.
                newmode = ((OverlayMode == OverlayMode.WritingMode || OverlayMode == OverlayMode.AwesomeMode) ? OverlayMode.AwesomeMode : OverlayMode.UserMode);
                newofficemode = ((OverlayMode == OverlayMode.WritingMode || OverlayMode == OverlayMode.AwesomeMode) ? OverlayMode.WritingMode : OverlayMode.DefaultMode);
                // The event is raised with save enabled, animation enabled and the change limited
                // to this overlay.
                VelleVioActivatedChanged(this.chkActivateVelleVio.IsChecked.Value ? newmode : newofficemode, true, true, false);
            }

            // This assignment triggers IsInVelleVioActiveModeChanged, which calls
            // ChangeGridToolsVisibility again, but only when the value actually changes.
            IsInVelleVioActiveMode = this.chkActivateVelleVio.IsChecked.Value;
        }

        /// <summary>
        /// VelleVio or Ink radio button last clicked 
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event object param</param>
        private void chkActivateVelleVioRadio_Click(object sender, RoutedEventArgs e) // this is to mention VelleVio active or not.
        {
            // The checkbox mirrors the radio pair. Only the VelleVio radio button checks it, so
            // any other sender unchecks it.
            this.chkActivateVelleVio.IsChecked = (sender == this.VelleVioRadioButton);

            ChangeGridToolsVisibility(this.chkActivateVelleVio.IsChecked.Value);

            if (this.VelleVioActivatedChanged != null)
            {
                OverlayMode newmode;
                OverlayMode newofficemode;
                // This uses the same mode mapping as chkActivateVelleVio_Click, so both controls
                // raise identical modes for the same state.
                newmode = ((OverlayMode == OverlayMode.WritingMode || OverlayMode == OverlayMode.AwesomeMode) ? OverlayMode.AwesomeMode : OverlayMode.UserMode);
                newofficemode = ((OverlayMode == OverlayMode.WritingMode || OverlayMode == OverlayMode.AwesomeMode) ? OverlayMode.WritingMode : OverlayMode.DefaultMode);
                VelleVioActivatedChanged(this.chkActivateVelleVio.IsChecked.Value ? newmode : newofficemode, true, true, false);
            }

            IsInVelleVioActiveMode = this.chkActivateVelleVio.IsChecked.Value;
        }

        /// <summary>
        /// Value for defaultToolsPanel.CalligraphicChecked property - mainly used for skinning.
        /// </summary>
        internal bool IsCalligraphicChecked
        {
            get
            {
                return this.defaultToolsPanel.CalligraphicChecked;
            }
            set
            {
                this.defaultToolsPanel.CalligraphicChecked = value;
            }
        }

        /// <summary>
        /// DESC: handle all menu button events and pass on the button name
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event object param</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ToolBarMenuItemClicked != null)
            {
                // The event sends the button's x:Name, such as MenuBtnExit, so renaming a button
                // in XAML changes what listeners receive.
                string buttoname = ((MenuButton)sender).Name.ToString();
                ToolBarMenuItemClicked(buttoname);
            }
        }

        private bool GetAlwaysOnSetting(IRegistry registry = null)
        {
            // A test registry can be injected; otherwise the real Windows registry is used.
            IRegistry registryHandler = registry != null ? registry : new WindowsRegistry();

            object o = Settings.GetSettingValue(null, "ShowForegroundOnly", registryHandler);
            // Only an int value of exactly 1 counts as on. A missing value, another type or any
            // other number means off.
            return ((o != null) && (o is int) && ((int)o == 1));
        }

        /// <summary>
        /// Method that changes grid tools' visibility
        /// </summary>
        /// <param name="bIsVelleVioActivated">Is VelleVio currently activated</param>
        public void ChangeGridToolsVisibility(bool bIsVelleVioActivated)
        {
            IToolbarPanel contentPanel = null;

            // RecordingMode ignores the activation flag. The no-boards panel is used unless MPPE
            // is active, no board has been seen, and ShowForegroundOnly is 1; only in that case is
            // the active panel used.
            if (OverlayMode == OverlayMode.RecordingMode)
            {
                if (!_isMPPEInstalledAndActivated)
                {
                    contentPanel = defaultNoBoardsPanel;
                }
                else if (RenteMex.Properties.Settings.Default.HasBoards.Equals("True") || BoardInfo.GetInstance().HasAttachedBoard())
                {
                    contentPanel = defaultNoBoardsPanel;
                    // The value is written to the in-memory settings only, because nothing here
                    // calls Save.
                    RenteMex.Properties.Settings.Default.HasBoards = "True"; //save settings so we know next time
                }
                else if (!GetAlwaysOnSetting())
                {
                    contentPanel = defaultNoBoardsPanel;
                }
                else
                {
                    contentPanel = _menuPanelActive; // set it to be visible, so we gracefully fail when BoardsAttached is clicked
                }
            }
            else if (bIsVelleVioActivated)
            {
                contentPanel = _menuPanelActive;
            }
            else
            {
                contentPanel = _menuPanelInactive;
            }

            // A null panel, such as during Shutdown, leaves the current content in place.
            if (contentPanel != null)
            {
                activeContentPanel.Children.Clear();
                
                ActivationConfig rendererConfig = contentPanel.GetDesiredActivationConfig();
                // When the panel wants the checkbox, the original header grid with the radio
                // buttons and checkbox is reused. Otherwise it is replaced with a plain text
                // header.
                if (rendererConfig.bShowActivationCheckBox)
                {
                    groupBoxToolbar.Header = VelleVioActivationGroup;
                    chkActivateVelleVio.Content = rendererConfig.activationLabel;
                }
                else
                {
                    TextBlock header = new TextBlock();
                    header.Text = rendererConfig.activationLabel;
                    // A blank label gets no style, so an empty header does not take up the header
                    // style's spacing.
                    if (String.IsNullOrWhiteSpace(rendererConfig.activationLabel))
                    {
                        header.Style = null;
                    }
                    else
                    {
                        header.Style = this.FindResource("HeaderLabelStyle") as Style;
                    }

                    groupBoxToolbar.Header = header;
                }

                // Clear was called above, so this check matters only if GetUIComponent returns an
                // element that was added by the same pass.
                if (!activeContentPanel.Children.Contains(contentPanel.GetUIComponent()))
                {
                    activeContentPanel.Children.Add(contentPanel.GetUIComponent());
                }
            }
        }

        public void HideCoverRect()
        {
            this.BorderCoverRect.Visibility = Visibility.Collapsed;
            this.UpdateLayout();
        }

        public void ShowCoverRect()
        {
            this.BorderCoverRect.Visibility = Visibility.Visible;
            this.UpdateLayout();
        }

        /// <summary>
        /// Note: call this instead of Show()
        /// </summary>
        /// <param name="dockLocation">location in which this window will dock to</param>
        /// <param name="borderCoverOffset">offset of where to show the border cover rectangle</param>
        /// <param name="inkMenuSize">size of the overlay so we can draw the rectangle accordingly</param>
        public void Show(Dock dockLocation, double borderCoverOffset, Size inkMenuSize)
        {
            switch (dockLocation)
            {
                case Dock.Top:
                    this.BorderCoverRect.Height = 3.0;
                    // The cover spans the overlay tab width minus 2; a width of 1 or less
                    // collapses it to 0. For example, a tab width of 120 gives a 118-pixel cover.
                    this.BorderCoverRect.Width = inkMenuSize.Width > 1?inkMenuSize.Width-(2.0):0;
                    // The cover is shifted 1 pixel before the offset and corrected for the tab's
                    // left margin. At 125% vertical DPI it is raised 3 pixels instead of 2.
                    this.BorderCoverRect.Margin = new Thickness(borderCoverOffset - 1 - (this.dockPanelToolTab.Margin.Left), DPIUtils.DPIY == 1.25 ? -3 : -2, 0, 0);
                    this.BorderCoverRect.VerticalAlignment = VerticalAlignment.Top;
                    this.BorderCoverRect.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                
                case Dock.Bottom:
                    this.BorderCoverRect.Height = 8.0;
                    this.BorderCoverRect.Width = inkMenuSize.Width > 1 ? inkMenuSize.Width - (2.0) : 0;
                    this.BorderCoverRect.VerticalAlignment = VerticalAlignment.Bottom;
                    this.BorderCoverRect.HorizontalAlignment = HorizontalAlignment.Left;
                    this.BorderCoverRect.Margin = new Thickness(borderCoverOffset - 1 - (this.dockPanelToolTab.Margin.Left), 0, 0, -5);

                    break;
                
                case Dock.Left:
                    // For side docks the tab runs vertically, so the cover's height is derived
                    // from inkMenuSize.Width.
                    this.BorderCoverRect.Height = inkMenuSize.Width > 1 ? inkMenuSize.Width - (2.0) : 0;
                    this.BorderCoverRect.Width = 3.0;
                    this.BorderCoverRect.VerticalAlignment = VerticalAlignment.Top;
                    this.BorderCoverRect.HorizontalAlignment = HorizontalAlignment.Left;
                    this.BorderCoverRect.Margin = new Thickness( -3, borderCoverOffset - 1 - (this.dockPanelToolTab.Margin.Top), 0, 0);
                    break;

                case Dock.Right:
                    this.BorderCoverRect.Height = inkMenuSize.Width > 1 ? inkMenuSize.Width - (2.0) : 0;
                    this.BorderCoverRect.Width = 4.0;
                    this.BorderCoverRect.VerticalAlignment = VerticalAlignment.Top;
                    this.BorderCoverRect.HorizontalAlignment = HorizontalAlignment.Right;
                    this.BorderCoverRect.Margin = new Thickness(0, borderCoverOffset - 1 - (this.dockPanelToolTab.Margin.Top), -4, 0);
                    break;
            }

            // The cover rectangle is configured before the window is shown, so the first render is
            // already correct. Any Dock value outside the four cases leaves the previous cover
            // geometry.
            base.Show();
        }

        private void windowToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Window styles are set after load because the native handle only exists once the
            // window has been created.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            HandleRef hwndref = new HandleRef(this, hwnd);

            // Writes 1 to window long index -21 through the pointer-sized call, so it is stored
            // correctly in both 32-bit and 64-bit processes.
            NativeInteropMethods.SetWindowLongPtr(hwndref.Handle, -21, new IntPtr(1));
            // ORs 0x80 into the extended style at index -20 and keeps every style bit that is
            // already set.
            NativeInteropMethods.SetWindowLong(hwnd, NativeInteropMethods.GWL_EXSTYLE, NativeInteropMethods.GetWindowLong(hwnd, NativeInteropMethods.GWL_EXSTYLE) | 0x80);

        }

        internal bool ToolBarClosing
        {
            get;
            set;
        }

        /// <summary>
        /// The window can only close after Shutdown has set ToolBarClosing. Any other close
        /// request, such as a system close, is cancelled, so the window stays alive and can be
        /// shown again.
        /// </summary>
        private void windowToolBar_Closing(object sender, CancelEventArgs e)
        {
            if (ToolBarClosing == false)
            {
                e.Cancel = true;
            }
        }

        public static readonly DependencyProperty IsInWritingModeProperty = DependencyProperty.Register("IsInWritingMode", typeof(bool),
            typeof(ToolbarMenu), new PropertyMetadata(false, IsInWritingModeChanged));

        public bool IsInWritingMode
        {
            get { return (bool)GetValue(IsInWritingModeProperty); }
            set { SetValue(IsInWritingModeProperty, value); }
        }

        public static void IsInWritingModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        public static readonly DependencyProperty IsInVelleVioActiveModeProperty = DependencyProperty.Register("IsInVelleVioActiveMode", typeof(bool),
            typeof(ToolbarMenu), new PropertyMetadata(true, IsInVelleVioActiveModeChanged));

        public bool IsInVelleVioActiveMode
        {
            get { return (bool)GetValue(IsInVelleVioActiveModeProperty); }
            set { SetValue(IsInVelleVioActiveModeProperty, value); }
        }

        public static void IsInVelleVioActiveModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ToolbarMenu menu = (ToolbarMenu)obj;

            // The values arrive boxed, so != compares references. The surrounding guard is
            // therefore not a value comparison; the property system itself only raises this
            // callback on an actual change.
            if (args.NewValue!=args.OldValue)
            {
                menu.ChangeGridToolsVisibility((bool)args.NewValue);
            }
        }

        public static readonly DependencyProperty OverlayModeProperty = DependencyProperty.Register("OverlayMode", typeof(OverlayMode),
            typeof(ToolbarMenu), new PropertyMetadata(OverlayMode.UserMode, OverlayModeChanged));

        public OverlayMode OverlayMode
        {
            get { return (OverlayMode)GetValue(OverlayModeProperty); }
            set
            {
                // Setting the current value again does not reach OverlayModeChanged, so the menu
                // refresh is forced here instead. This means every assignment refreshes the menu,
                // whether or not the mode changed.
                if (OverlayMode == value)
                {
                    UpdateToolbarMenu(this);
                }
                else
                {
                    SetValue(OverlayModeProperty, value);
                }
            }
        }

        public static void OverlayModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is ToolbarMenu)
            {
                UpdateToolbarMenu(obj as ToolbarMenu);
            }
        }

        public static void UpdateToolbarMenu(ToolbarMenu tbMenu)
        {
            tbMenu.TranslateContents();

            // Default and Writing modes force the checkbox off, while User and Awesome modes force
            // it on. Any other mode, such as RecordingMode, leaves the checkbox as it was.
            if (tbMenu.OverlayMode == OverlayMode.DefaultMode || tbMenu.OverlayMode==OverlayMode.WritingMode)
            {
                if (tbMenu.IsVelleVioActive)
                {
                    tbMenu.IsVelleVioActive = false;
                }
            }
            else if (tbMenu.OverlayMode==OverlayMode.UserMode || tbMenu.OverlayMode==OverlayMode.AwesomeMode)
            {
                if (!tbMenu.IsVelleVioActive)
                {
                    tbMenu.IsVelleVioActive = true;
                }
            }
            tbMenu.ChangeGridToolsVisibility(tbMenu.IsVelleVioActive);
            // IsChecked.Value throws if the checkbox is ever indeterminate. The forcing above only
            // guarantees a value for the four listed modes.
            tbMenu.IsInVelleVioActiveMode = tbMenu.chkActivateVelleVio.IsChecked.Value;

            // The Exit button is shown only when there is no attached board, MPPE is installed and
            // activated, and the always-on setting is set. Otherwise it is collapsed.
            if ( !BoardInfo.GetInstance().HasAttachedBoard() && SettingsHelper.IsMPPEInstalledAndActivated(false)
                &&SettingsHelper.IsAlwaysOn(null))
            {
                tbMenu.AddExitBtn(true);
            }
            else
            {
                tbMenu.AddExitBtn(false);
            }
        }

        public static readonly DependencyProperty IsOfficeToolbarProperty = DependencyProperty.Register("IsOfficeToolbar", typeof(bool),
            typeof(ToolbarMenu), new PropertyMetadata(false, IsOfficeToolbarChanged));

        public bool IsOfficeToolbar
        {
            get { return (bool)GetValue(IsOfficeToolbarProperty); }
            set { SetValue(IsOfficeToolbarProperty, value); }
        }

        public static void IsOfficeToolbarChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Gets or sets the menu panel that will be displayed when VelleVio is active.
        /// </summary>
        public IToolbarPanel MenuPanelActive
        {
            get { return _menuPanelActive; }
            // Null restores the default tools panel, so _menuPanelActive is never null while
            // defaultToolsPanel exists. Setting the panel immediately re-renders the content area.
            set { _menuPanelActive = (value == null) ? (IToolbarPanel)defaultToolsPanel : (IToolbarPanel)value; ChangeGridToolsVisibility(this.IsVelleVioActive); }
        }

        /// <summary>
        /// Gets or sets the menu panel that will be displayed when VelleVio is not active.
        /// </summary>

        public IToolbarPanel MenuPanelInactive
        {
            get { return _menuPanelInactive; }
            set { _menuPanelInactive = (value == null) ? (IToolbarPanel)defaultNotActivePanel : (IToolbarPanel)value; ChangeGridToolsVisibility(this.IsVelleVioActive); }
        }

        /// <summary>
        /// Gets or sets a panel to be displayed under the active/inactive tools panel.
        /// </summary>
        public IToolbarInfoPanel MenuPanelInfo
        {
            get { return _menuPanelInfo; }
            set
            {
                if ((_menuPanelInfo != null) && (outerDockPanel.Children.Contains(_menuPanelInfo.GetUIComponent())))
                {
                    outerDockPanel.Children.Remove(_menuPanelInfo.GetUIComponent());
                }

                _menuPanelInfo = value;

                if (_menuPanelInfo != null)
                {
                    var thisElement = (FrameworkElement)_menuPanelInfo.GetUIComponent();
                    // The info panel is inserted at index 0 and docked Bottom, so it precedes the
                    // last child, which fills the remaining space.
                    outerDockPanel.Children.Insert(0, _menuPanelInfo.GetUIComponent());
                    DockPanel.SetDock(_menuPanelInfo.GetUIComponent(), Dock.Bottom);
                    // The width is pinned to ParentPanel so that wrapping text measures against a
                    // fixed width.
                    thisElement.Width = ParentPanel.Width; // this seems to help the wrapping when width is computed.
                    // A layout pass is forced so the ActualWidth values passed on the next line
                    // are current rather than zero.
                    this.UpdateLayout();
                    _menuPanelInfo.SetSizingInformation(this.ActualWidth,groupBoxToolbar.Margin.Left,groupBoxToolbar.ActualWidth , this.defaultToolsPanel.gridToolsColumnDef1.ActualWidth);
                }
            }
        }

        /// <summary>
        /// DESC: Update the AnnotationButtonMenu
        /// </summary>
        private void defaultToolsPanel_ToolBarHighlighterClicked(string buttonName)    // buttonName e.g. AnnotationButton (or) PointerButton
        {
            if (ToolBarHighlighterClicked != null)
            {
                ToolBarHighlighterClicked(buttonName);
            }
        }

        /// <summary>
        /// DESC: Update the Eraser Menu
        /// </summary>
        private void defaultToolsPanel_ToolBarEraserClicked(string buttonName)    // buttonName e.g. EraserButton (or) PointerButton
        {
            if (ToolBarEraserClicked != null)
            {
                ToolBarEraserClicked(buttonName);
            }
        }

        /// <summary>
        /// DESC: For handle color changing and also pointer button is checked.
        /// </summary>
        private void defaultToolsPanel_ToolBarPenBtnClicked(string buttonName, InkTool penTool)
        {
            if (ToolBarPenBtnClicked != null)
            {
                ToolBarPenBtnClicked(buttonName, penTool);
            }
        }

        /// <summary>
        /// DESC: when calligraphic btn is clicked
        /// </summary>
        /// <param name="penTool">pen tool of the clicked button</param>
        private void defaultToolsPanel_ToolBarCalligraphicClicked(InkTool penTool)
        {
            if (ToolBarCalligraphicClicked != null)
            {
                ToolBarCalligraphicClicked(penTool);
            }
        }
      
        /// <summary>
        /// DESC: when cursor btn is clicked.
        /// </summary>
        private void defaultToolsPanel_ToolBarCursorBtnClicked()
        {
            if (ToolBarCursorBtnClicked != null)
            {
                ToolBarCursorBtnClicked();
            }
        }


        /// <summary>
        /// When radio button is clicked
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event object param</param>
        private void VelleVioRadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton senderButton = sender as RadioButton;
            // IsChecked.Value throws if the radio button is indeterminate.
            this.IsVelleVioActive = senderButton.IsChecked.Value;
            this.ChangeGridToolsVisibility(this.IsVelleVioActive);
        }

        /// <summary>
        /// Any time on our touch or penTouch we see a stylus contact, we set our native method to alert the driver on a contact
        /// </summary>
        /// <param name="parms"></param>
        private void window_PreviewStylusDown(object sender, StylusDownEventArgs parms)
        {
            if (_hidModeOnly)
            {
                // The stylus contact is forwarded to the HID helper only when HID-only mode is
                // set.
                DraveZo.SBSDK.HIDHelper.SetLastContactEventFromStylusDown(parms);
            }
        }


        private void AddExitBtn(bool IsAdd)
        {
            if (IsAdd)
            {
                this.MenuBtnExit.Visibility = Visibility.Visible;
            }
            else
            {
                this.MenuBtnExit.Visibility = Visibility.Collapsed;
            }
        }
        public bool GetSavedVelleVioSelection(string processRegName)
        {           
            // This may be used to restore where the user was last time.

            if (!string.IsNullOrEmpty(processRegName))
            {
                string keyLocation = @"HKEY_CURRENT_USER\Software\SMART Technologies\VelleVio\UserAppSettings\" + processRegName;

                try
                {
                    // A missing key makes GetValue return null and a missing value returns the
                    // default of true, so only an explicitly stored value can turn VelleVio off
                    // for this application.
                    object result = Registry.GetValue(keyLocation, RegValueVelleVioActivated, true);
                    // The stored value is written from a bool, which the registry keeps as the
                    // string "True" or "False", and Convert.ToBoolean parses it back.
                    bool bPrevVelleVioActivated = result != null ? Convert.ToBoolean(result) : true;
                    return bPrevVelleVioActivated;
                }
                catch (Exception e)
                {
                    Logger.LogException("ToolBarMenu:GetSavedVelleVioSelection", e);
                    // Read failures are logged and fall back to active, which matches the default
                    // for an empty name.
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        public void SaveVelleVioSelection(string processRegName, bool bIsVelleVioActivated)
        {
            if (!string.IsNullOrEmpty(processRegName))
            {
                string keyLocation = @"HKEY_CURRENT_USER\Software\SMART Technologies\VelleVio\UserAppSettings\" + processRegName;

                try
                {
                    // The key is created if it is missing, and the value is stored per process
                    // under HKEY_CURRENT_USER.
                    Registry.SetValue(keyLocation, RegValueVelleVioActivated, bIsVelleVioActivated);
                }
                catch (Exception e)
                {
                    Logger.LogException("ToolBarMenu:SaveVelleVioSelection", e);
                }
            }
            else
            {
                // An empty name is logged and nothing is written.
                Logger.Log(LogLevel.Error, "ToolBarMenu:SaveVelleVioSelection", "Invalid parameter! processRegName = {0}", processRegName);
            }
        }
    }
}
