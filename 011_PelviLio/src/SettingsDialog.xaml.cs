/*
 * Settings window that hosts four pages behind navigation labels and shows whichever label is
 * checked. OK and Apply call ApplyChanges on every page that reports changes. Content scale
 * follows window size against a 730×700 baseline and never drops below 1.0. A static client is
 * shared by all dialog instances: the first constructor creates it, and closing any dialog shuts
 * it down and clears it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TorneNex;
using System.ComponentModel;
using DraveZo;


namespace PelviLio
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog 
    {
        #region Constants

        // Minimum scale and initial/minimum window size
        private const double MinUIScaleValue = 1.0;
        /// <summary>
        /// Baseline size for scaling. For example, 1095×700 gives ratios 1.5 and 1.0, so the scale
        /// becomes 1.0.
        /// </summary>
        private const double DefaultWindowWidth = 730;
        private const double DefaultWindowHeight = 700;
        /// <summary>
        /// Used only as a floor when the initial height is clamped to the work area.
        /// </summary>
        private const double DefaultWindowMinHeight = 471;

        #endregion Constants

        public SettingsDialog()
        {
            // Runs before InitializeComponent and creates the client only when none exists, so
            // later dialogs reuse the existing one.
            InitCommsConnection();
            InitializeComponent();
            // Every label gets its own new page, and that page object lives as long as the dialog.
            navLabelStartupConfig.DisplayPanel = new StartupConfig();
            navLabelInkandNotes.DisplayPanel = new InkNotesSettings();
            navLabelPPTConfig.DisplayPanel = new PowerPointSettings();
            navLabelTroubleShooting.DisplayPanel = new Troubleshooting();
            navLabelStartupConfig.IsChecked = true;

            // The subscription goes through the NavigationLabel type, so a selection change on any
            // label re-runs UpdateMainPanel for this dialog.
            NavigationLabel.SelectedNavigationLabelChanged += new NavigationLabel.SelectLabelHandler(NavigationLabel_SelectedNavigationLabelChanged);
            // Shows the page of whichever navigation label starts checked.
            UpdateMainPanel();

            TranslateUI();

            // With a 650-pixel work area, a height of 700 becomes 650. With a 400-pixel work area
            // it becomes 471, which still exceeds the work area.
            if (Height > SystemParameters.WorkArea.Height)
            {
                Height = SystemParameters.WorkArea.Height;
                if(Height < DefaultWindowMinHeight)
                {
                    Height = DefaultWindowMinHeight;
                }
            }
        }

        private void TranslateUI()
        {
            // The flow direction follows the current language before the localized captions are
            // assigned.
            var isRtol = LocalizationUtils.GetInstance().CheckLangRtoL();
            FlowDirection = (isRtol) ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
            Title = StringConstants.STR_SETTINGS_TITLE;
            lblTitle.Content = StringConstants.STR_SETTINGS_TITLE;
            lblOK.Content = StringConstants.STR_OK;
            lblCancel.Content = StringConstants.STR_CANCEL;
            lblApply.Content = StringConstants.STR_SETTINGS_APPLY;
            navLabelInkandNotes.Content = StringConstants.STR_SETTINGS_INKANDNOTES_TITLE;
            navLabelStartupConfig.Content = StringConstants.STR_SETTINGS_NAV_LBL_GENERAL;
            navLabelPPTConfig.Content = StringConstants.STR_SETTINGS_NAV_LBL_OFFICE;
            navLabelTroubleShooting.Content = StringConstants.STR_SETTINGS_NAV_LBL_TROUBLESHOOTING;
        }

        #region Dependency Properties

        /// <summary>
        /// This value determines the Scaling value of the Control Panel
        /// </summary>
        public double ScaleValue
        {
            get { return (double)GetValue(ScaleValueProperty); }
            set { SetValue(ScaleValueProperty, value); }
        }

        /// <summary>
        /// The default is 1.0. WPF runs the coerce callback before the change callback, so change
        /// handlers only ever see coerced values.
        /// </summary>
        public static readonly DependencyProperty ScaleValueProperty =
            DependencyProperty.Register("ScaleValue", typeof(double), typeof(SettingsDialog),
                new UIPropertyMetadata(1.0, new PropertyChangedCallback(OnScaleValueChanged), new CoerceValueCallback(OnCoerceScaleValue)));

        private static void OnScaleValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SettingsDialog dialog = o as SettingsDialog;
            if (dialog != null)
                dialog.OnScaleValueChanged((double)e.OldValue, (double)e.NewValue);
        }
        private static object OnCoerceScaleValue(DependencyObject o, object value)
        {
            SettingsDialog dialog = o as SettingsDialog;
            if (dialog != null)
                return dialog.OnCoerceScaleValue((double)value);
            else
                return Math.Max(MinUIScaleValue, (double)value);
        }
        protected virtual void OnScaleValueChanged(double oldValue, double newValue) { }

        protected virtual double OnCoerceScaleValue(double value)
        {
            // NaN maps to 1.0, and anything below 1.0 is raised, so 0.8 becomes 1.0 and content
            // never shrinks below design size.
            if (double.IsNaN(value))
                return MinUIScaleValue;
            return Math.Max(MinUIScaleValue, value);
        }
        #endregion Dependency Properties

        /// <summary>
        /// Shared by every dialog instance; it is created when none exists and shut down and
        /// cleared whenever any dialog closes.
        /// </summary>
        static TorneNex.VelleVioClient _client = null;
        /// <summary>
        /// Null before the first dialog is constructed and after any dialog closes.
        /// </summary>
        internal static VelleVioClient Client { get { return _client; } }

        private System.Windows.Controls.Panel _currentSelectedPanel;

        private void NavigationLabel_SelectedNavigationLabelChanged(NavigationLabel selectedLabel)
        {
            UpdateMainPanel();
        }

        private void UpdateMainPanel()
        {
            // Every child is visited, so if several labels are checked, the last one's page wins.
            // If none is checked with a page, the displayed content stays as it was.
            foreach (NavigationLabel label in stackPanelNavLinks.Children)
            {
                if ((label.IsChecked) && (label.DisplayPanel != null))
                {
                    scrollablePanel.Content = label.DisplayPanel;
                    _currentSelectedPanel = label.DisplayPanel;
                }
            }
        }


        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            bool complete = true;
           
            foreach (NavigationLabel label in stackPanelNavLinks.Children)
            {
                if (label.DisplayPanel != null && label.DisplayPanel.IsChanged)
                {
                   // The non-short-circuit &= calls ApplyChanges on every changed page, even after
                   // one has returned false.
                   complete &=  label.DisplayPanel.ApplyChanges();
                }
            }

            // If any page fails, the dialog stays open, but pages that succeeded keep their
            // applied changes.
            if (complete)
            {
                Close();
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike OK, Apply ignores each page's result and never closes the dialog.
            foreach (NavigationLabel label in stackPanelNavLinks.Children)
            {
                if (label.DisplayPanel != null && label.DisplayPanel.IsChanged)
                {
                    label.DisplayPanel.ApplyChanges();
                }
            }
        }

        #region COMMS         

        private void InitCommsConnection()
        {
            // Can't raise events without a Client instance!
            if (_client == null)
            {
                _client = new TorneNex.VelleVioClient("VALIDKEY");
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_client != null)
            {
                // The instance is cleared after shutdown, so a later dialog creates a new one.
                _client.Shutdown();
                _client = null;
            }
        }

        #endregion COMMS

        private void SettingsDialogGrid_SizeChanged(object sender, EventArgs e)
        {
            // The smaller ratio is used so content fits both dimensions: 1460×700 gives 2.0 and
            // 1.0, so the scale is 1.0.
            var widthScale = this.ActualWidth / DefaultWindowWidth;
            var heightScale = this.ActualHeight / DefaultWindowHeight;
            var minScale = Math.Min(widthScale,heightScale);
            // The static coerce callback is called directly and delegates to the instance override
            // when SettingsDialogWindow is a SettingsDialog. Setting ScaleValue then coerces the
            // value a second time.
            ScaleValue = (double)OnCoerceScaleValue(SettingsDialogWindow, minScale);
        }
    }
}
