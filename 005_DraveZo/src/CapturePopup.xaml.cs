using System;
using System.Windows;
using System.Windows.Threading;
using DraveZo;

namespace DraveZo
{
    /// <summary>
    /// A widget that's displayed after the user takes a screenshot of the desktop (not the PowerPoint app)
    /// It tells the user that the screenshot has been saved and where.
    /// </summary>
    public partial class CapturePopup : Window
    {
        #region Constants
        /// <summary>
        /// The amount of time the popup is visible
        /// </summary>
        private const double OpenDurationSeconds = 5; // in seconds
        /// <summary>
        /// Open Duration
        /// </summary>
        private static TimeSpan _openDuration = TimeSpan.FromSeconds(OpenDurationSeconds);
        #endregion

        #region Data members
        /// <summary>
        /// The timer to automatically dismiss the popup
        /// </summary>
        private DispatcherTimer _timerDismiss;
        #endregion

        #region Public Methods
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="text">Text to display</param>
        /// <param name="left">Left pixel location on window</param>
        /// <param name="top">Top pixel location on window</param>
        public CapturePopup(string text, double left, double top)
        {
            #region set skin
            // The black skin is the default; a corporate install swaps in the corporate skin
            // before the dictionary is loaded.
            SkinType skinType = SkinType.SKIN_BLACK_DX9;
            if (SettingsHelper.IsCorporateInstall())
            {
                skinType = SkinType.SKIN_CORPORATE_DX9;
            }


            ResourceDictionary resources = XAMLHelpers.GetDictionary(skinType,
                                                                     "SBSDKUtilities",
                                                                     "SBSDKUtilities");
            // If the skin dictionary cannot be found, the window keeps its default styles instead
            // of failing.
            if (null != resources)
            {
                // The skin is merged before InitializeComponent so the XAML's resource lookups can
                // resolve against it.
                Resources.MergedDictionaries.Add(resources);
            }
            #endregion

            InitializeComponent();

            // Left and Top hold the target centre point for now; the Loaded handler shifts them by
            // half the window size once that size is known.
            Left = left;
            Top = top;

            TranslateContents(text);

            // The timer is created here but only started on Loaded, so the five seconds count from
            // when the window is shown.
            _timerDismiss = new DispatcherTimer();
            _timerDismiss.Interval = _openDuration;
            _timerDismiss.Tick += new EventHandler(_timerDismiss_Tick);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Translate contents
        /// </summary>
        /// <param name="text">Text to translate</param>
        private void TranslateContents(string text)
        {
            
            textCapturePopup.Text = text;

            // RTL automatically already handles Right to Left text. However, "." does not map to the right side.
            // It does for English but not Hebrew so we need to modify the flow direction manually.
            LocalizationUtils lu = LocalizationUtils.GetInstance();
            // The flow direction is set both ways so the text block never keeps a direction
            // inherited from elsewhere.
            if (lu.CheckLangRtoL())
            {
                textCapturePopup.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                textCapturePopup.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// On Window loaded, find the actual window width and height and reposition the text box so
        /// that the center of the text box points at the specified left,top
        /// start the timer for auto-close
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">e</param>
        private void CapturePopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // reposition
            Left -= this.ActualWidth / 2;
            // ActualWidth and ActualHeight are zero before layout, which is why centring waits for
            // Loaded. For example, a 200 by 60 window aimed at 500,300 ends up at 400,270.
            Top -= this.ActualHeight / 2;
            _timerDismiss.Start();
        }

        /// <summary>
        /// Dismiss the Popup
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">e</param>
        private void _timerDismiss_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps a queued tick from calling Close a second time.
            _timerDismiss.Stop();
            Close();
        }
        #endregion
    }
}
