using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DraveZo;

namespace RenteMex
{
    /// <summary>
    /// Interaction logic for CapturePopup.xaml
    /// </summary>
    public partial class CapturePopup : Window
    {
        /// <summary>
        /// Five seconds from the moment the window is loaded and centred, not from construction.
        /// </summary>
        static TimeSpan _openDuration = TimeSpan.FromSeconds(5);
        const double OpenDurationSeconds = 5;
        DispatcherTimer _timerDismiss;

        /// <summary>
        /// A simple popup window for displaying some text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public CapturePopup(string text, double left, double top)
        {
            this.AddSkinnedResource("RenteMex", "Toolbar", true);
            InitializeComponent();
            Left = left;
            Top = top;
            TranslateContents(text);

            _timerDismiss = new DispatcherTimer();
            _timerDismiss.Interval = _openDuration;
            _timerDismiss.Tick += new EventHandler(_timerDismiss_Tick);
        }

        /// <summary>
        /// Translate the text in the field, according to the current
        /// UI language
        /// </summary>
        /// <param name="text"></param>
        private void TranslateContents(string text)
        {
            textCapturePopup.Text = text;

            LocalizationUtils localUtil = LocalizationUtils.GetInstance();
            if (localUtil.CheckLangRtoL())
                textCapturePopup.FlowDirection = FlowDirection.RightToLeft;
            else
                textCapturePopup.FlowDirection = FlowDirection.LeftToRight;
        }

        private void CapturePopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Left and Top were set to the requested point, so shifting by half the rendered size
            // centres the window on that point; ActualWidth and ActualHeight are only known once
            // loaded.
            Left -= this.ActualWidth / 2;
            Top -= this.ActualHeight / 2;

            _timerDismiss.Start();
        }

        /// <summary>
        /// The timer is stopped before closing so it cannot tick again on a closed window.
        /// </summary>
        void _timerDismiss_Tick(object sender, EventArgs e)
        {
            _timerDismiss.Stop();
            this.Close();
        }


    }
}
