/*
 * A WPF settings panel that loads startup, toolbar, always-on ink, hide-for-video and mini-toolbar
 * options from the registry into its controls, marks itself changed as the user edits them, and
 * writes them back in ApplyChanges, sending a settings message to a connected VelleVioClient for
 * most keys. A DispatcherTimer runs only while the panel is loaded and polls every three seconds
 * whether VelleVio is running, relabelling the start/stop button, which then either asks the
 * client to shut down or starts the app. The handlers ignore control changes until
 * _bSettingsLoaded is set at the end of loading, so the values set by code during loading don't
 * count as edits. Two small classes put GetSystemMetrics and file existence and version lookups
 * behind interfaces.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using System.Timers;
using System.Runtime.InteropServices;
using DraveZo;
using System.Resources;
using System.IO;
using System.Runtime.Remoting;
using TorneNex;
namespace PelviLio
{
    /// <summary>
    /// Interaction logic for StartupConfig.xaml
    /// </summary>
    public partial class StartupConfig : ChangeDetectingStackPanel
    {
        /// <summary>
        /// Cached result of the last process check; btnStartStop_Click decides between stop and
        /// start from it, so it can lag the real state by up to one timer interval.
        /// </summary>
        private bool                _bIsVelleVioRunning;
        private bool                _bSettingsLoaded;
        /// <summary>
        /// The user's own hide-for-video choice, kept apart from the checkbox because the checkbox
        /// is forced on while Hide toolbars is selected; it is restored into the box when Show
        /// toolbars is picked.
        /// </summary>
        private bool                _bIsHideToolbarsForVideoChecked  = true;
        /// <summary>
        /// True when code ticked the video checkbox only because Hide toolbars is selected;
        /// chkButton_Checked reads it so that forced tick is not saved as the user's choice, then
        /// clears it.
        /// </summary>
        private bool                _bIsHideToolbarsForVideoForcedChecked = false;
        /// <summary>
        /// Read once during loading; it decides whether the always-on options are shown and whether
        /// ApplyChanges writes ShowForegroundOnly.
        /// </summary>
        private bool                _bIsMPPEInstalledAndActivated = false;
        private StartupMode         _mode;
        private ToolbarState        _tbState;
        private bool                _showForegroundOnly;
        private DispatcherTimer     _timer;

        #region Ctor & Methods

        public  StartupConfig()
        {
            _timer = new DispatcherTimer();
            _timer.Tick     += new EventHandler(_timer_Tick);
            _timer.Interval = TimeSpan.FromSeconds(3);

            InitializeComponent();
			// Loading must follow InitializeComponent because it sets the named XAML controls.
			LoadCurrentSettings();
		}
        private void _timer_Tick(object sender, EventArgs e)
        {
				// Polling refreshes the cached running flag as well as the label text.
				_bIsVelleVioRunning = TellaLin.IsAppRunningStatic("VelleVio", true);
                lblStartStop.Text = _bIsVelleVioRunning == true ? StringConstants.STR_SETTINGS_LAUNCH_BUTTON_STOP : StringConstants.STR_SETTINGS_LAUNCH_BUTTON_START;
        }

        /// <summary>
        /// A caller may pass its own IRegistry; null means the real WindowsRegistry. Only these
        /// reads and the StartHidden reset use it, because ApplyChanges passes null to Settings.
        /// </summary>
        private void    LoadCurrentSettings(IRegistry registry = null)
        {
            IRegistry iRegistryUserSettings = registry != null ? registry : new WindowsRegistry();

			_bIsMPPEInstalledAndActivated = SettingsHelper.IsMPPEInstalledAndActivated(false);

            object settingValueAsINT;

            // read the startup mode from current config
			settingValueAsINT = Settings.GetSettingValue(null, "StartupMode", iRegistryUserSettings );
			// A missing or non-int value leaves _mode at its current value, which is the enum
			// default on first load.
			if (settingValueAsINT != null && settingValueAsINT is int)
            {
                _mode = (StartupMode) (int)settingValueAsINT;
            }

            // see if we have a mix of the startup options and go back to a default state
            if (_mode.Equals(StartupMode.StartHidden))
            {
                // A stored StartHidden is rewritten at once as StartupMode None plus ToolbarMode
                // Hiding, without waiting for ApplyChanges; the ToolbarMode read below then picks
                // up Hiding.
                _mode = StartupMode.None;
                Settings.SetSetting(null, "StartupMode", (int)_mode, false, iRegistryUserSettings);
				Settings.SetSetting(null, "ToolbarMode", (int)ToolbarState.Hiding, false, iRegistryUserSettings);
			}

           // The box is ticked for None; ApplyChanges stores StartWithWindows when it is unticked,
           // so the two stay consistent.
           chkLaunchAtStartup.IsChecked = _mode.Equals(StartupMode.None);

			// tool bar state
			settingValueAsINT = Settings.GetSettingValue(null, "ToolbarMode", iRegistryUserSettings );
			if (settingValueAsINT != null && settingValueAsINT is int)
            {
				_tbState = (ToolbarState)(int)settingValueAsINT;
            }

			rbHideToolbars.IsChecked = _tbState.Equals(ToolbarState.Hiding);
			// Any state other than Hiding, including None or an unread value, selects Show
			// toolbars.
			rbShowToolbars.IsChecked = !_tbState.Equals(ToolbarState.Hiding);

			// Gets ink always on settings
			// Shown only when MPPE is installed and activated
			if (!_bIsMPPEInstalledAndActivated)
			{
				InkAlwaysOnOptions.Visibility = Visibility.Collapsed;
			}
			else
			{
				// Defaults to off; only a stored value of exactly 1 turns foreground-only on.
				_showForegroundOnly = false;
				settingValueAsINT = Settings.GetSettingValue(null, "ShowForegroundOnly", iRegistryUserSettings );
				if (settingValueAsINT != null && settingValueAsINT is int)
				{
					if ((int)settingValueAsINT == 1)
						_showForegroundOnly = true;
				}
				rbForegroundOnly.IsChecked = _showForegroundOnly;
				rbInkNotAlwaysOn.IsChecked = !_showForegroundOnly;
			}


			_bIsVelleVioRunning = TellaLin.IsAppRunningStatic("VelleVio", true);

            // HideToolbarsForVideo setting
			settingValueAsINT = Settings.GetSettingValue(null, "HideToolbarsForVideo", iRegistryUserSettings);
            // Only an explicit stored 0 turns the option off; a missing or non-int value leaves it
            // ticked.
            if (settingValueAsINT != null && settingValueAsINT is int && (int)settingValueAsINT == 0)
            {
					_bIsHideToolbarsForVideoChecked = false;
					chkHideToolbarsVideo.IsChecked = false;

					// Example: stored 0 with Hide toolbars selected gives a ticked box with the
					// forced flag set, while the saved preference stays false for when Show
					// toolbars is picked.
					if (rbHideToolbars.IsChecked == true)
					{
						_bIsHideToolbarsForVideoForcedChecked = true;
						chkHideToolbarsVideo.IsChecked = true;
					}
			}
			else
			{
					chkHideToolbarsVideo.IsChecked = true;
			}

			// mini toolbar setting
			settingValueAsINT = Settings.GetSettingValue(null, "MiniToolbar", iRegistryUserSettings );

			// Only a stored 1 enables the mini toolbar; a missing value or any other number leaves
			// it off.
			Boolean fMiniToolbar = settingValueAsINT != null && settingValueAsINT is int && (int) settingValueAsINT == 1;

			chkMiniToolbar.IsChecked = fMiniToolbar;

			// TranslateUI also sets the start/stop label from the running flag read just above.
			TranslateUI(_bIsVelleVioRunning);

            // Set last so Checked events raised by the IsChecked assignments above don't mark the
            // panel as changed.
            _bSettingsLoaded = true;
		}

		private void	TranslateUI(bool bIsVelleVioRunning)
		{
			// The layout follows the language direction reported by LocalizationUtils before any
			// text is assigned.
			Boolean l_isRightToLeft = LocalizationUtils.GetInstance().CheckLangRtoL();
			this.FlowDirection = l_isRightToLeft?FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            txtLaunchAtStartup.Text                 = StringConstants.STR_SETTINGS_LAUNCH_LOGIN_TITLE;
            tbLaunchAtStartup.Text                  = StringConstants.STR_SETTINGS_LAUNCH_LOGIN_TEXT;
			lblStartStop.Text                       = bIsVelleVioRunning == true ? DraveZo.StringConstants.STR_SETTINGS_LAUNCH_BUTTON_STOP : DraveZo.StringConstants.STR_SETTINGS_LAUNCH_BUTTON_START;
			txtMiniToolbar.Text                     = StringConstants.STR_SETTINGS_MINI_TOOLBAR_TITLE;
			tbMiniToolbar.Text                      = StringConstants.STR_SETTINGS_MINI_TOOLBAR_TEXT;

            VelleVioALwaysOnOptionsGroup.Text       = StringConstants.STR_SETTINGS_ALWAYSON_GROUP_LBL;
			rbInkNotAlwaysOnTxt.Text                = StringConstants.STR_SETTINGS_ALWAYSON_OPTION_FIRST;
			rbInkAlwaysOnTxt.Text                   = StringConstants.STR_SETTINGS_ALWAYSON_OPTION_SECOND;
            descpInKAlwaysOnTxt.Text                = StringConstants.STR_SETTINGS_ALWAYSON_OPTION_SECOND_DESC;
			
            RenteMexShowHideOptionsGroup.Text= StringConstants.STR_SETTINGS_HIDE_TOOLBAR_GROUP_TITLE;
            rbToolbarHideTxt.Text                   = StringConstants.STR_SETTINGS_HIDE_TOOLBAR_TEXT;
            rbToolbarShowTxt.Text                   = StringConstants.STR_SETTINGS_SHOW_TOOLBAR_TEXT;

            txtHideToolbarsVideo.Text               = StringConstants.STR_SETTINGS_HIDE_TOOLBAR_VIDEO_TITLE;
            tbHideToolbarsVideo.Text                = StringConstants.STR_SETTINGS_HIDE_TOOLBAR_VIDEO_TEXT;
            lblHelp.Content                         = StringConstants.STR_HELP;
		}

        /// <summary>
        /// Marks the panel changed for any checkbox after loading. For chkHideToolbarsVideo, a tick
        /// forced by the Hide toolbars radio button is skipped once and not recorded as the user's
        /// preference; the flag is cleared either way, so the next tick is treated as the user's
        /// own.
        /// </summary>
        private void    chkButton_Checked(object sender, RoutedEventArgs e)
        {
            if (_bSettingsLoaded == true)
            {

                IsChanged = true;

                // special case for Show/hide video
                string theSenderName = ((CheckBox)sender).Name.ToString();
                switch (theSenderName)
                {
                    case "chkHideToolbarsVideo":
                        if (_bIsHideToolbarsForVideoForcedChecked == false)
                        {
                            _bIsHideToolbarsForVideoChecked = (chkHideToolbarsVideo.IsChecked != null && chkHideToolbarsVideo.IsChecked == true);
                        }

                        _bIsHideToolbarsForVideoForcedChecked = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only rbShowToolbars gets special handling. The video box becomes Hide-checked OR the
        /// saved preference; example: Show chosen, hide false, preference false, so the box is
        /// unticked and the forced flag false.
        /// </summary>
        private void rb_AlwaysOn_Checked(object sender, RoutedEventArgs e)
        {
            if (_bSettingsLoaded == true)
            {
                IsChanged = true;

                string theSenderName = ((RadioButton)sender).Name.ToString();
                switch (theSenderName)
                {
                    case "rbShowToolbars":
                        if (rbShowToolbars.IsChecked != null)
                        {
                            // The cast throws if rbHideToolbars.IsChecked is null; only
                            // rbShowToolbars is checked for null.
                            _bIsHideToolbarsForVideoForcedChecked = (bool)rbHideToolbars.IsChecked;
                            chkHideToolbarsVideo.IsChecked = (bool)rbHideToolbars.IsChecked || _bIsHideToolbarsForVideoChecked;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Mirror of rb_AlwaysOn_Checked for rbHideToolbars: when it is checked the forced flag is
        /// set and the video box is ticked whatever the saved preference.
        /// </summary>
        private void rb_NotAlwaysOn_Checked(object sender, RoutedEventArgs e)
        {
            if (_bSettingsLoaded == true)
            {
                IsChanged = true;

                string theSenderName = ((RadioButton)sender).Name.ToString();
                switch (theSenderName)
                {
                    case "rbHideToolbars":
                        if (rbHideToolbars.IsChecked != null)
                        {
                            _bIsHideToolbarsForVideoForcedChecked = (bool)rbHideToolbars.IsChecked;
                            chkHideToolbarsVideo.IsChecked = (bool)rbHideToolbars.IsChecked || _bIsHideToolbarsForVideoChecked;
                        }
                        break;
                }
            }
        }

        #endregion Ctor & Methods

        #region PreferencesPanel overrides

		/// <summary>
		/// Reads the old StartupMode and ToolbarMode before overwriting them, so it can tell which
		/// changes need the running app to be told.
		/// </summary>
		internal override bool ApplyChanges() // update registry
		{
			object settingValueAsINT;

			StartupMode oldMode = StartupMode.None;
			settingValueAsINT = Settings.GetSettingValue(null, "StartupMode", null);
			if (settingValueAsINT != null && settingValueAsINT is int)
				oldMode = (StartupMode)(int)settingValueAsINT;

			StartupMode mode = StartupMode.None;
			// An unticked box stores StartWithWindows; a ticked or null box stores None.
			if (chkLaunchAtStartup.IsChecked != null && !(bool)chkLaunchAtStartup.IsChecked)
				mode = StartupMode.StartWithWindows;
			Settings.SetSetting(null, "StartupMode", (int)mode, false, null);

			VelleVioClient localSettingsClient = SettingsDialog.Client;
			IVelleVioClientEx localSettingsClientEx = localSettingsClient != null ? localSettingsClient.GetVelleVioClientEx() : null;

			// Example: old mode had the StartWithWindows flag, the new one does not, and no client
			// is connected, so the app is started directly instead of being messaged; in every
			// other case a StartupMode message is sent when a client extension exists.
			if ((oldMode & StartupMode.StartWithWindows) == StartupMode.StartWithWindows
				&& (mode & StartupMode.StartWithWindows) != StartupMode.StartWithWindows
				&& (localSettingsClient == null || !localSettingsClient.Connected))
			{
				 TellaLin.StartVelleVio();
			}
			else if (localSettingsClientEx != null)
			{
				localSettingsClientEx.SendSettingsMessage("StartupMode");
			}

            ToolbarState oldToolbarMode = ToolbarState.None;
			settingValueAsINT = Settings.GetSettingValue(null, "ToolbarMode", null);
			if (settingValueAsINT != null && settingValueAsINT is int)
				oldToolbarMode = (ToolbarState)(int)settingValueAsINT;

			// A null or false Hide radio button stores None.
			ToolbarState newToolbarMode = ToolbarState.None;
			if (rbHideToolbars.IsChecked != null)
            {
				if ((bool)rbHideToolbars.IsChecked)
					newToolbarMode = ToolbarState.Hiding;
            }

			if (_bIsMPPEInstalledAndActivated)
			{
				// ToolbarState is used here only as an on/off marker; it is stored as 1 for
				// foreground-only and 0 otherwise.
				ToolbarState tbMode = ToolbarState.None;
				if (rbForegroundOnly.IsChecked != null)
				{
					if ((bool)rbForegroundOnly.IsChecked)
						tbMode = ToolbarState.Hiding;
				}
				Settings.SetSetting(null, "ShowForegroundOnly", (tbMode == ToolbarState.Hiding) ? 1 : 0, false, null);

				if (localSettingsClientEx != null)
				{
					localSettingsClientEx.SendSettingsMessage("ShowForegroundOnly");
				}
			}

			// ToolbarMode is always written, but the client is told only when the value differs
			// from the one read before.
			Settings.SetSetting(null, "ToolbarMode", (int)newToolbarMode, false, null);
			if (newToolbarMode != oldToolbarMode)
			{
				if (localSettingsClientEx != null)
				{
					localSettingsClientEx.SendSettingsMessage("ToolbarMode");
				}
            }

            bool fHide = (chkHideToolbarsVideo.IsChecked != null && (bool)chkHideToolbarsVideo.IsChecked);
            // HideToolbarsForVideo and MiniToolbar are written on every apply; only MiniToolbar is
            // followed by a message, and that message is sent even when unchanged.
            Settings.SetSetting(null, "HideToolbarsForVideo", fHide ? 1 : 0, false, null);

			bool fMiniToolbar = (chkMiniToolbar.IsChecked != null && (bool)chkMiniToolbar.IsChecked);
			Settings.SetSetting(null, "MiniToolbar", fMiniToolbar ? 1 : 0, false, null);
			if (localSettingsClientEx != null)
			{
				localSettingsClientEx.SendSettingsMessage("MiniToolbar");
			}

            // Logs a usage event carrying the chosen startup mode's name.
            UTAPI.Event uniEvent = new UTAPI.Event(UTEnum.Events.POS_SETTINGS_GENERAL, UTEnum.Methods.BUTTON_CLICK);
            uniEvent.push(UTEnum.Params.STARTUP_MODE,mode.ToString());
            uniEvent.log();

            // Clears the change flag and always reports success.
            IsChanged = false;

            return true;
        }

        #endregion PreferencesPanel overrides

        /// <summary>
        /// Opens the help address returned for StartupSettings by starting it as a process, then
        /// logs a help-center usage event.
        /// </summary>
        private void ClickableLabel_Click(object sender, EventArgs ea)
        {
            string url = TellaLin.GetHelpURL("StartupSettings");
			
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.FileName = url;
			Process.Start(startInfo);

			UTAPI.Event uniEvent = new UTAPI.Event(
				UTEnum.Events.POS_HELPCENTER,
				UTEnum.Methods.BUTTON_CLICK
				);
			uniEvent.push(
				UTEnum.Params.POS_HELPTOPICS_TITLE,"Inkwell Settings");
            
			uniEvent.log();
        }

        private void parentStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer runs only while the panel is loaded, so polling stops when it leaves the
            // visual tree.
            if (_timer != null)
            {
                 _timer.Start();
            }
        }

        private void parentStackPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        private void btnStartStop_Click(object sender, RoutedEventArgs e)
        {
			// Uses the cached flag; when running but no client or client extension exists, nothing
			// is sent and no event is logged.
			if (_bIsVelleVioRunning == true)
			{
				VelleVioClient localSettingsClient = SettingsDialog.Client;
				// send message for shutdown via standard VelleVioClient
				if (localSettingsClient != null)
				{
					IVelleVioClientEx localSettingsClientEx = localSettingsClient.GetVelleVioClientEx();
					if (localSettingsClientEx != null)
					{
						localSettingsClientEx.SendSettingsMessage("Shutdown");
						UTAPI.Event UTEvent = new UTAPI.Event(UTEnum.Events.POS_PELVILIO, UTEnum.Methods.BUTTON_CLICK);
						UTEvent.push(UTEnum.Params.PELVILIO_LAUNCH_STOP, "0");
						UTEvent.log();
					}
				}
			}
			else
			{
				// Starts the app and logs "1"; the stop branch logs "0".
				TellaLin.StartVelleVio();
				UTAPI.Event UTEvent = new UTAPI.Event(UTEnum.Events.POS_PELVILIO, UTEnum.Methods.BUTTON_CLICK);
				UTEvent.push(UTEnum.Params.PELVILIO_LAUNCH_STOP, "1");
				UTEvent.log();
	        }
        }

        private void comboDefaultOpacity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			// Selection changes count as edits only after loading.
			if (_bSettingsLoaded == true)
			{
				IsChanged = true;
			}
        }

    }

	public class SystemMetric : ISystemMetric
	{
		/// <summary>
		/// The tablet-PC metric index, for callers to pass to GetWindowsSystemMetrics.
		/// </summary>
		public const int SM_TABLETPC = 86;

		[DllImport("user32.dll")]
		private static extern int GetSystemMetrics(int nIndex);

		/// <summary>
		/// Passes the index straight to the user32 GetSystemMetrics call and returns its result
		/// unchanged.
		/// </summary>
		public int GetWindowsSystemMetrics(int iMetric)
		{
			return GetSystemMetrics(iMetric);
		}
	}

	public class FileInformation : IFileInformation
	{
		public bool FileExists(string pathToFile)
		{
			return File.Exists(pathToFile);
		}

		/// <summary>
		/// Returns the file's major version number, or 0 when the file does not exist.
		/// </summary>
		public int GetFileMajorPart(string pathToFile)
		{
			if(FileExists(pathToFile))
				return System.Diagnostics.FileVersionInfo.GetVersionInfo(pathToFile).FileMajorPart;
			else
				return 0;
		}
	}
}
