/*
 * Settings page for ink notes. It loads opacity, drop shadows, delete-after-convert and detailed
 * ink thickness from the settings store into its controls, tracks edits through IsChanged and
 * writes them back in ApplyChanges. Loading also migrates a legacy startup mode and reads the
 * toolbar mode. After saving, the dialog's client is sent settings messages when its extended
 * interface is available, and a usage event records the new values.
 */
using System;
using System.Windows;

using DraveZo;
using TorneNex;
using UTAPI;


namespace PelviLio
{
    /// <summary>
    /// Interaction logic for InkNotesSettings.xaml
    /// </summary>
    public partial class InkNotesSettings : ChangeDetectingStackPanel
    {
        private bool _bIsVelleVioRunning;
        /// <summary>
        /// Stays false until LoadCurrentSettings finishes, so control events raised while loaded
        /// values are pushed into the controls do not mark the page as changed.
        /// </summary>
        private bool _bSettingsLoaded = false;

		// Ink defaults values
        private int _noteOpacity = 100;
        private bool _useDropShadows = true;
        private StartupMode _mode = 0;
        private ToolbarState _tbState;

        private bool _deleteAfterInjection = false;

        private bool _detailedInkThickness = false;

        
        public InkNotesSettings()
        {
            InitializeComponent();
            LoadCurrentSettings();
        }

        /// <summary>
        /// A caller may pass another IRegistry to read from; with null the Windows registry is
        /// used.
        /// </summary>
        private void LoadCurrentSettings(IRegistry registry = null)
        {
            DraveZo.IRegistry reg = registry != null ? registry : new WindowsRegistry();

            object mode = DraveZo.Settings.GetSettingValue(null, "StartupMode", reg);
            if (mode != null && mode is int)
            {
                _mode = (StartupMode)mode;
            }
            // A stored legacy mode is migrated in place: the startup mode is rewritten as
            // SIMPLE_INK and the toolbar mode as ORIGINAL_TOOLBAR.
            if (_mode == StartupMode.LEGACY_INK_MODE)
            {
                _mode = StartupMode.SIMPLE_INK;
                DraveZo.Settings.SetSetting(null, "StartupMode", (int)_mode, false, reg);
                DraveZo.Settings.SetSetting(null, "ToolbarMode", (int)ToolbarState.ORIGINAL_TOOLBAR, false, reg);
            }

            // Read after the migration, so a migrated install picks up the toolbar value just
            // written.
            mode = DraveZo.Settings.GetSettingValue(null, "ToolbarMode", reg);
            if (mode != null && mode is int)
            {
                _tbState = (ToolbarState)mode;
            }


            _bIsVelleVioRunning = TellaLin.IsAppRunningStatic("VelleVio", true);

            object val = DraveZo.Settings.GetSettingValue("SMART Note", "Opacity", reg);
            if (val != null && val is int)
            {
                _noteOpacity = (int)val;
            }
            // Maps the stored percentage to one of four combo entries: 25→0, 50→1, 75→2, 100→3.
            // Values in between truncate (60→1), and 125 wraps to 0 through the modulo.
            comboDefaultOpacity.SelectedIndex = ((_noteOpacity - 25) / 25) % 4;


            // A missing DropShadows value or an integer 0 turns shadows off; any other stored
            // value, including a non-integer one, leaves them on.
            _useDropShadows = true;
            object ds = DraveZo.Settings.GetSettingValue(null, "DropShadows", reg);
            if (ds != null && ds is int && ((int)ds == 0))
            {
                _useDropShadows = false;
            }
            else if (ds == null)
            {
                _useDropShadows = false;
            }

            chkDropShadows.IsChecked = _useDropShadows;


            object bDel = DraveZo.Settings.GetSettingValue(null, "DeleteAfterConvertToText", reg);
            // This flag and the detailed ink thickness flag are on only for an integer value of
            // exactly 1.
            _deleteAfterInjection = bDel != null && bDel is int && (int)bDel == 1;

            chkDeleteAfterInjection.IsChecked = _deleteAfterInjection;

            object detailedInkThickness = DraveZo.Settings.GetSettingValue(null, "DetailedInkThickness", reg);
            _detailedInkThickness = detailedInkThickness != null &&  detailedInkThickness is int && (int)detailedInkThickness == 1;
            chkDetailedInkThickness.IsChecked = _detailedInkThickness;
         

            TranslateUI(_bIsVelleVioRunning);

            _bSettingsLoaded = true;
        }

        private void TranslateUI(bool bIsVelleVioRunning)
        {
            bool isRToL = LocalizationUtils.GetInstance().CheckLangRtoL();
            this.FlowDirection = isRToL ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;

            txtDropShadows.Text = StringConstants.STR_SETTINGS_DROP_SHADOW_CHECK;
            tbDropShadows.Text = StringConstants.STR_SETTINGS_DROP_SHADOW_LBL;
            txtOpacityTitle.Text = StringConstants.STR_SETTINGS_OPACITY_LBL;
            tbOpacity.Text = StringConstants.STR_SETTINGS_OPACITY_TEXT;
            txtDeleteAfterInjection.Text = StringConstants.STR_SETTINGS_DELETEAFTERCONVERT_LBL;
            tbDeleteAfterInjection.Text = StringConstants.STR_SETTINGS_DELETEAFTERCONVERT_TEXT;
            txtDetailedInkThinkness.Text = StringConstants.STR_SETTINGS_DETAILED_INKTHICKNESS_LBL;
            tbDetailedInkThickness.Text = StringConstants.STR_SETTINGS_DETAILED_INKTHICKNESS_TEXT;
            lblHelp.Content = StringConstants.STR_HELP;
        }

        /// <summary>
        /// Persists every control on the page whichever one changed, then clears IsChanged and
        /// returns true.
        /// </summary>
        internal override bool ApplyChanges()
        {
            // StartupMode belongs to the StartupConfig page; it is only reported here.
            StartupMode newMode = _mode;

            VelleVioClient sic = SettingsDialog.Client;
            IVelleVioClientEx sicExt = sic.GetVelleVioClientEx();

            // Inverse of the load mapping: index 0..3 becomes 25, 50, 75 or 100.
            int newOpacity = (comboDefaultOpacity.SelectedIndex * 25) + 25;
            DraveZo.Settings.SetSetting("SMART Note", "Opacity", newOpacity, false);

            bool bNewDropShadows = chkDropShadows.IsChecked ?? false;
            DraveZo.Settings.SetSetting(null, "DropShadows", bNewDropShadows ? 1 : 0, false, null);
            // When the extended client is absent the values are still stored, but no settings
            // message is sent.
            if (sicExt != null)
            {
                sicExt.SendSettingsMessage("DropShadows");
            }

            bool bDel = chkDeleteAfterInjection.IsChecked ?? false;
            DraveZo.Settings.SetSetting(null, "DeleteAfterConvertToText", bDel ? 1 : 0, false, null);

            bool bNewDHT = chkDetailedInkThickness.IsChecked != null && (bool)chkDetailedInkThickness.IsChecked ? true : false;
            DraveZo.Settings.SetSetting(null, "DetailedInkThickness", bNewDHT ? 1 : 0, false, null);
            if (sicExt != null)
            {
                sicExt.SendSettingsMessage("DetailedInkThickness");
            }

            // The event records startup mode, opacity, drop shadows and delete-after-convert as
            // strings.
            Event inkNotesSettingsEvent = new Event(UTEnum.Events.INKNOTES_SETTINGS, UTEnum.Methods.LOG);
            inkNotesSettingsEvent.push(UTEnum.Params.INAPP_STARTUP_MODE, newMode.ToString());
            inkNotesSettingsEvent.push(UTEnum.Params.NEW_NOTE_OPACITY, newOpacity.ToString());
            inkNotesSettingsEvent.push(UTEnum.Params.USE_DROP_SHADOWS, bNewDropShadows.ToString());
            inkNotesSettingsEvent.push(UTEnum.Params.DELETE_AFTER_CONVERTLAYER, bDel.ToString());
            inkNotesSettingsEvent.log();

            IsChanged = false;

            return true;
        }

        /// <summary>
        /// Opens this page's help URL with the default handler and logs the click as a usage event.
        /// </summary>
        private void ClickableLabel_Click(object sender, EventArgs ea)
        {
            string url = TellaLin.GetHelpURL("InkNotesSettings");
            System.Diagnostics.Process.Start(url);

            Event helpLaunchedUsageEvent = new Event(UTEnum.Events.USR_MEDIA_PANEL, UTEnum.Methods.LOG);
            helpLaunchedUsageEvent.push(UTEnum.Params.BUTTON, "VelleVio Settings");
            helpLaunchedUsageEvent.log();
        }
        /// <summary>
        /// Shared by the check boxes; marks the page changed only after loading has finished.
        /// </summary>
        private void chkButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_bSettingsLoaded == true)
            {
                IsChanged = true;
            }
        }

        private void comboDefaultOpacity_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_bSettingsLoaded == true)
            {
                IsChanged = true;
            }
        }
    }
}
