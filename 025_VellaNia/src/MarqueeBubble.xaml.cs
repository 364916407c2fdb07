/*
 * Shows a prompt centered over a parent area, raises MarqueeModeCancelled when its close image is
 * pressed, and then closes itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DraveZo;
using VellaNia;

namespace VellaNia
{
    public partial class MarqueeBubble : Window
    {
        public event MarqueeCancelledHandler MarqueeModeCancelled;
        Rect parentRect;

        public MarqueeBubble(Rect parentRect)
        {
            // Added before InitializeComponent so the skinned resources are present while the XAML
            // loads.
            this.AddSkinnedResource("VellaNia", "Bubble", true);
            InitializeComponent();
            this.parentRect = parentRect;
            this.TranslateContents();
        }

        private void TranslateContents()
        {
            textPrompt.Text = StringConstants.STR_MARQUEE_PROMPT;
            LocalizationUtils localizeUtils = LocalizationUtils.GetInstance();
            if (localizeUtils.CheckLangRtoL())
            {
                textPrompt.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                textPrompt.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centers on the parent rect: a 200 by 100 bubble over a parent at 0,0 sized 800 by
            // 600 gets Left 300 and Top 250.
            Left = parentRect.Left + parentRect.Width / 2 - this.Width / 2;
            Top = parentRect.Top + parentRect.Height / 2 - this.Height / 2;
        }

        private void CloseImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Listeners hear of the cancel before the window closes.
            if (MarqueeModeCancelled != null)
            {
                MarqueeModeCancelled();
            }
            this.Close();
        }
    }
}
