/*
 * Shows a small message window that explains why functionality is reduced, with the message picked
 * from a ProblemType. The constructor merges a skin-specific resource dictionary, loads the markup
 * and then fills in the localized message and OK button text. Only a Presentation prompt closes on
 * its own: once loaded it records its window handle, stays visible for five seconds, fades out
 * over one second and closes. Other prompts close through the OK button, and Handle stays zero for
 * them the whole time.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using DraveZo;
using System.Windows.Interop;

namespace SBSDKUtilities
{
    /// <summary>
    /// Interaction logic for ReducedFunctionalityPrompt.xaml
    /// </summary>
    public partial class ReducedFunctionalityPrompt : Window
    {
        /// <summary>
        /// Set once by the constructor and true only for Presentation; Window_Loaded reads it to
        /// decide whether to start the fade.
        /// </summary>
        private bool bShouldFade;

        public enum ProblemType
        {
            Activation,
            ReadOnly,
            Final,
            Presentation,
            NoMicrosoftInk,
            Other
        };

        public IntPtr Handle { get { return _hwnd; } }
        /// <summary>
        /// Filled only for a fading prompt and set back to zero before each Close call below, so a
        /// caller polling Handle sees zero once this code has closed the window.
        /// </summary>
        private IntPtr _hwnd = IntPtr.Zero;


        public ReducedFunctionalityPrompt(ProblemType problemType)
        {
            bShouldFade = (problemType == ProblemType.Presentation);

			// The skin is chosen from the install type, and the matching dictionary is merged only
			// when one is found, before InitializeComponent, so it is already in place when the
			// markup loads.
			SkinType skin = SettingsHelper.IsCorporateInstall() ? SkinType.Corporate : SkinType.SMART;
			ResourceDictionary rd = XAMLHelpers.GetDictionary(skin, "SBSDKUtilities", "SBSDKUtilities");

			if(rd != null)
			this.Resources.MergedDictionaries.Add(rd);

            InitializeComponent();

            TranslateContents(problemType);
        }

        private void TranslateContents(ProblemType problemType)
        {
            // Right-to-left languages mirror the whole window layout.
            this.FlowDirection = LocalizationUtils.GetInstance().CheckLangRtoL() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            // Other, and any value the switch does not match, keep this default text.
            string resourceString = StringConstants.STR_OFFICE_RF_OTHER;
            switch (problemType)
            {
                case ProblemType.Activation:
                    resourceString = StringConstants.STR_OFFICE_RF_ACTIVATION;
                    break;
                case ProblemType.Final:
                    resourceString = StringConstants.STR_OFFICE_RF_FINAL;
                    break;
                case ProblemType.ReadOnly:
                    resourceString = StringConstants.STR_OFFICE_RF_READONLY;
                    break;
                case ProblemType.Presentation:
                    resourceString = StringConstants.STR_OFFICE_PRES_RF;
                    break;
                case ProblemType.NoMicrosoftInk:
                    resourceString = StringConstants.STR_OFFICE_RF_NOMSINK;
                    break;
                default:
                    break;
            }

            this.textMsg.Text = resourceString;
            this.okButton.Content = StringConstants.STR_OK;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _hwnd = IntPtr.Zero;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (bShouldFade == true)
            {
                _hwnd = new WindowInteropHelper(this).Handle;

                // The animation targets opacity 0 over one second and starts five seconds after it
                // begins, so the prompt is fully visible for 5 s and gone at about 6 s, when
                // Completed closes it.
                DoubleAnimation fadeOutAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1)));
                fadeOutAnimation.BeginTime = TimeSpan.FromSeconds(5);
                fadeOutAnimation.Completed += new EventHandler(opacityAnimation_Completed);
                this.BeginAnimation(Window.OpacityProperty, fadeOutAnimation);
            }
        }

        private void opacityAnimation_Completed(object sender, EventArgs e)
        {
            _hwnd = IntPtr.Zero;
            this.Close();
        }
    }
}
