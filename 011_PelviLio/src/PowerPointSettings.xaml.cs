/*
 * Settings panel for the PowerPoint toolbar, the Office ink choice, pen/eraser popups, navigation
 * gestures and presenter mode. The constructor reads each stored value through Settings into the
 * XAML controls and then applies localized text. The Checked and SelectionChanged handlers mark
 * the panel changed only once loading has finished. ApplyChanges writes the control states back
 * under the same setting names, logs a settings event and clears IsChanged.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using DraveZo;
using VelleVio.PPTToolbar;

using UTAPI;

namespace PelviLio
{
    /// <summary>
    /// Interaction logic for PowerPointSettings.xaml
    /// </summary>
    public partial class PowerPointSettings : ChangeDetectingStackPanel
    {
        #region Private Members
        /// <summary>
        /// Stays false while LoadCurrentSettings fills the controls, so the Checked and
        /// SelectionChanged events raised by that filling do not set IsChanged.
        /// </summary>
        private bool _bSettingsLoaded = false;
        PPTToolbarMode _mode;
        Settings.OFFICEOVERLAYMODE _overlayMode;
        bool _bDisableNavigationGestures;
        bool _bHideOfficePenEraserPopups;
        /// <summary>
        /// Stored value for enabled navigation gestures; any other integer is read as disabled.
        /// </summary>
        private const int PPT_NAV_GESTURES_ENABLED = 1;
        #endregion

        public PowerPointSettings()
        {
            InitializeComponent();
            LoadCurrentSettings();
        }


        #region private methods
       /// <summary>
       /// Callers can pass in an IRegistry to read from; with null the Windows registry is used.
       /// ApplyChanges writes without passing a registry.
       /// </summary>
       private void LoadCurrentSettings(IRegistry registry = null)
       {
           IRegistry reg = (registry == null) ? new WindowsRegistry() : registry;

           // Every read checks that the value is an int before casting, so a missing or
           // differently typed value leaves the field at its default.
           Object obj = Settings.GetSettingValue(null, "PowerPointToolbarMode", reg);

           if (obj != null && obj is int)
           {
               // The value is a set of flags. Example: a stored value with the
               // HorizontalOrientation bit set selects combo index 0, and one without it selects
               // index 1.
               _mode = (PPTToolbarMode)(int)obj;
           }

           // Check the show toolbar checkbox unless the mode hides the toolbar.
           chkShowPPTToolbar.IsChecked = (_mode & PPTToolbarMode.HideToolbar) != PPTToolbarMode.HideToolbar;

           // Set the combo box index according the current setting.
           comboOrientation.SelectedIndex = (_mode & PPTToolbarMode.HorizontalOrientation) > 0 ? 0 : 1;

           obj = Settings.GetSettingValue(null, "OfficeAcetateMode", reg);
           if (obj != null && obj is int)
           {
               _overlayMode = (Settings.OFFICEOVERLAYMODE)obj;
           }
           // Only OVERLAY_DISABLED selects the MS ink button; every other stored value selects the
           // VelleVio button.
           if (_overlayMode == Settings.OFFICEOVERLAYMODE.OVERLAY_DISABLED)
           {
               rbtUseMSInk.IsChecked = true;

           }
           else
           {
               rbtUseVelleVio.IsChecked = true;
           }

            //Office Pen and Eraser Popups
           Settings.OFFICPENERASERPOPUPMODE officepenErasermode = Settings.OFFICPENERASERPOPUPMODE.OFFICPENERASERPOPUP_DISABLED;
           obj = Settings.GetSettingValue(null, "OfficePenEraserPopupMode", reg);
           if (obj != null && obj is int)
           {
               officepenErasermode = (Settings.OFFICPENERASERPOPUPMODE)obj;
           }
           // The box is checked only when the stored mode is exactly OFFICPENERASERPOPUP_ENABLED;
           // a missing value counts as disabled.
           _bHideOfficePenEraserPopups = officepenErasermode == Settings.OFFICPENERASERPOPUPMODE.OFFICPENERASERPOPUP_ENABLED;
           chkHideOfficePenEraserPopups.IsChecked = _bHideOfficePenEraserPopups;

           obj = Settings.GetSettingValue(null, "PPTNavigationGesturesEnabled", reg);
           // A missing or non-integer value counts as gestures enabled, which leaves the disable
           // box unchecked.
           if (obj == null || !(obj is int))
           {
               _bDisableNavigationGestures = false;
           }
           else
           {
               int nGestureState = (int)obj;
               // Example: stored 1 gives false (box unchecked), while stored 0 or 2 gives true
               // (box checked).
               _bDisableNavigationGestures = (nGestureState != PPT_NAV_GESTURES_ENABLED);
           }
           chkDisableNavigationGestures.IsChecked = _bDisableNavigationGestures;

           //Presenter mode
           obj = Settings.GetSettingValue(null, "PPTUsePresenterMode", reg);
           // Only an integer equal to 1 checks the box. Otherwise the code leaves the box
           // untouched, so it keeps its XAML state.
           bool mode = obj != null && obj is int && (int)obj == 1;
           
           if (mode)
           {
               chkUsePresenterMode.IsChecked = true;
           }

           TranslateUI();

           // From here on, control events count as user edits.
           _bSettingsLoaded = true;
       }

       private void TranslateUI()
       {
           // When CheckLangRtoL returns true, the panel flows right to left.
           bool isLtoR = DraveZo.LocalizationUtils.GetInstance().CheckLangRtoL();

           this.FlowDirection = (isLtoR == true) ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;

           txtShowPPTToolbar.Text = DraveZo.StringConstants.STR_SETTINGS_PPT_SHOWTOOLBAR_TITLE;
           lblOrientation.Content = DraveZo.StringConstants.STR_SETTINGS_PPT_ORIENTATION;
           comboItemHorizontal.Content = DraveZo.StringConstants.STR_SETTINGS_PPT_HORIZONTAL;
           comboItemVertical.Content = DraveZo.StringConstants.STR_SETTINGS_PPT_VERTICAL;
           grpUseVelleVioInOffice.Text = DraveZo.StringConstants.STR_SETTINGS_MSEDITMODE_GBX;
           chkUseVelleVio.Text = DraveZo.StringConstants.STR_SETTINGS_MSEDITMODE_VELLEVIO_CHK;
           txtUseVelleVio.Text = DraveZo.StringConstants.STR_SETTINGS_MSEDITMODE_VELLEVIO_LBL;
           chkUseMSInk.Text = DraveZo.StringConstants.STR_SETTINGS_MSEDITMODE_MSINK_CHK;
           txtUseMSInK.Text = DraveZo.StringConstants.STR_SETTINGS_MSEDITMODE_MSINK_LBL;
           txtHideOfficePenEraserPopups.Text = DraveZo.StringConstants.STR_SETTINGS_HIDEOFFICEPENERASERPOPUPS_CHK;
           tbHideOfficePenEraserPopups.Text = DraveZo.StringConstants.STR_SETTINGS_HIDEOFFICEPENERASERPOPUPS_LBL;
           lblHelp.Content = DraveZo.StringConstants.STR_HELP;


           tbShowPPTToolbar.Text = DraveZo.StringConstants.STR_SETTINGS_PPT_SHOWTOOLBAR_TEXT;
           txtDisableNavigationGestures.Text = DraveZo.StringConstants.STR_SETTINGS_PPT_DISABLENAV_TITLE;
           tbDisableNavigationGestures.Text = DraveZo.StringConstants.STR_SETTINGS_PPT_DISABLENAV_TEXT;
           txtUsePresenterMode.Text = DraveZo.StringConstants.STR_SETTINGS_PPT_USEPRESENTERVIEW_TITLE;
           tbUsePresenterMode.Text = DraveZo.StringConstants.STR_SETTINGS_PPT_USEPRESENTERVIEW_TEXT;

       }

        #endregion


        #region Public Methods

        internal override bool ApplyChanges()
        {
            Object obj = Settings.GetSettingValue(null, "PowerPointToolbarMode");

            PPTToolbarMode mode = PPTToolbarMode.ShowToolbar;

            // If the box isn't checked then we should hide the toolbar.
            if (chkShowPPTToolbar.IsChecked != null && chkShowPPTToolbar.IsChecked == false)
                mode = PPTToolbarMode.HideToolbar;
            else
                mode = PPTToolbarMode.ShowToolbar;

            // This mirrors the load mapping, where index 0 goes with the horizontal bit. Example:
            // box unchecked and index 0 gives HideToolbar | HorizontalOrientation.
            mode |= (comboOrientation.SelectedIndex == 0) ? PPTToolbarMode.HorizontalOrientation : PPTToolbarMode.VerticalOrientation;

            Settings.SetSetting(null, "PowerPointToolbarMode", (int)mode);

            Settings.OFFICEOVERLAYMODE overlayMode = Settings.OFFICEOVERLAYMODE.OVERLAY_DISABLED;
            if (rbtUseVelleVio.IsChecked != null && rbtUseVelleVio.IsChecked == true)
            {
                overlayMode = Settings.OFFICEOVERLAYMODE.OVERLAY_ENABLED;
            }
            Settings.SetSetting(null, "OfficeAcetateMode", (int)overlayMode);

            // The popup setting is written only when the MS ink option is chosen; with the overlay
            // enabled, the previously stored value stays as it was.
            if (overlayMode != Settings.OFFICEOVERLAYMODE.OVERLAY_ENABLED)
            {
               Settings.OFFICPENERASERPOPUPMODE  officePenEraserPopupMode = Settings.OFFICPENERASERPOPUPMODE.OFFICPENERASERPOPUP_DISABLED;
                if (chkHideOfficePenEraserPopups.IsChecked != null && chkHideOfficePenEraserPopups.IsChecked == true)
                {
                    officePenEraserPopupMode = Settings.OFFICPENERASERPOPUPMODE.OFFICPENERASERPOPUP_ENABLED;
                }
                Settings.SetSetting(null, "OfficePenEraserPopupMode", (int)officePenEraserPopupMode);
            }

            // This is the inverse of the load check. Checked writes 0, which is read back as
            // disabled, and unchecked writes 1, the enabled value.
            Settings.SetSetting(null, "PPTNavigationGesturesEnabled", (chkDisableNavigationGestures.IsChecked == true) ? 0 : 1);

            // An indeterminate state is saved as 0.
            bool bUsePresenterView = chkUsePresenterMode.IsChecked == null ? false : chkUsePresenterMode.IsChecked.Value;
            Settings.SetSetting(null, "PPTUsePresenterMode", bUsePresenterView ? 1 : 0);

            // Logs the names of the chosen toolbar mode and overlay mode.
            Event revent = new Event(UTEnum.Events.DLG_SETTINGS, UTEnum.Methods.END);
            revent.push(UTEnum.Params.VALUE, mode.ToString());
            revent.push(UTEnum.Params.TOOLBAR_USAGE_MODE, overlayMode.ToString());
            revent.log();

            // After all values are written the panel is marked unchanged, and the method reports
            // success on every path.
            IsChanged = false;
            return true;
        }

        #endregion

        #region Change Notification Handling
        // To keep track of changes this handler must be added to all user-interface elements that
        // are defined in the Xaml code.

        #region Check Box Controls
        private void chkButton_Checked(object sender, RoutedEventArgs e)
        {
            // This handler is shared by the check boxes; changes count only after loading.
            if (_bSettingsLoaded == true)
            {
                IsChanged = true;
            }
        }
        #endregion

        /// <summary>
        /// Selecting either radio button marks the panel changed after loading.
        /// </summary>
        private void rbtUseVelleVio_Checked(object sender, RoutedEventArgs e)
        {
            if (_bSettingsLoaded == true)
            {
                IsChanged = true;
            }
        }

        private void rbtUseMSInk_Checked(object sender, RoutedEventArgs e)
        {
            if (_bSettingsLoaded == true)
            {
                IsChanged = true;
            }
        }

        #endregion

        #region Event Handlers

        private void ClickableLabel_Click(object sender, EventArgs ea)
        {
            // Opens the help address looked up for this page with the system handler, then logs
            // the click.
            string helpUrl = DraveZo.TellaLin.GetHelpURL("PowerPointSettings");
            System.Diagnostics.Process.Start(helpUrl);

            UTAPI.Event revent = new UTAPI.Event(UTEnum.Events.GENERIC_CLICK, UTEnum.Methods.END);
            revent.push(UTEnum.Params.NAME, "VelleVio Settings");
            revent.log();
        }

        #endregion

        private void comboOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Orientation changes made during loading are ignored, like the other controls.
            if (_bSettingsLoaded == true)
            {
                IsChanged = true;
            }
        }


        #region properties
        #endregion
        
    }
}
