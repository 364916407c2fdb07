/*
 * Shows a notification bubble with localized text, centered on a given point, that fades out and
 * closes itself. Loading recenters the window, then starts an opacity animation whose completion
 * closes it; a mouse click closes it sooner. When a target window handle is given, a one-shot
 * timer lets the bubble move directly above that window in the z-order once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using DraveZo;
using System.Windows.Threading;

namespace VelleVio
{
    /// <summary>
    /// Interaction logic for TransparentNBNotificationBubble.xaml
    /// </summary>
    public partial class TransparentNBNotificationBubble : Window
    {
        /// <summary>
        /// Null whenever no timer is pending; StartTimer and StopTimer keep at most one alive.
        /// </summary>
        DispatcherTimer timer;

        /// <summary>
        /// Filled in on load, since the window has no handle before then.
        /// </summary>
        IntPtr _hWnd = (IntPtr)0x00;
        IntPtr _hWndTransparentNB = (IntPtr)0x00;

        //center the text in (left, top)
        public TransparentNBNotificationBubble(double left, double top, IntPtr hWndTransparentNB)
        {
            this.AddSkinnedResource("VellaNia", "Bubble", true);
            InitializeComponent();
            this.Left = left;
            this.Top = top;
            _hWndTransparentNB = hWndTransparentNB;

            TranslateContents();
        }

        private void TranslateContents()
        {
            FlowDirection = LocalizationUtils.GetInstance().CheckLangRtoL() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            textMsg.Text = StringConstants.STR_TRANSPARENT_NB_NOTIFICATION;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The constructor stores the center point, and ActualWidth is only known after layout,
            // so centering happens here: a 200x80 bubble at (500,300) moves to (400,260).
            Left -= (this.ActualWidth / 2);
            Top -= (this.ActualHeight / 2);

            _hWnd = new WindowInteropHelper(this).Handle;

            DoubleAnimation opacityAnimation = new DoubleAnimation(0.0, new Duration(TimeSpan.FromSeconds(1.0)));
            // Opacity holds for five seconds, then drops to zero over one second, so the bubble
            // closes at about six seconds.
            opacityAnimation.BeginTime = new TimeSpan?(TimeSpan.FromSeconds(5.0));
            opacityAnimation.Completed += new EventHandler(opacityAnimation_Completed);

            this.BeginAnimation(Window.OpacityProperty, opacityAnimation);

            // Without a target handle there is nothing to reorder against.
            if (_hWndTransparentNB != IntPtr.Zero)
            {
                StartTimer();
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            StopTimer();
        }

        void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }

        void opacityAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        void StartTimer()
        {
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Tick += new EventHandler(timer_Tick);
                timer.Interval = TimeSpan.FromMilliseconds(300);
                timer.Start();
            }
        }

        void StopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= new EventHandler(timer_Tick);
                timer = null;
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire only once.
            StopTimer();
            UpdateZOrder();
        }

        void UpdateZOrder()
        {
            if (_hWndTransparentNB != IntPtr.Zero)
            {
                //get the handle of previous window
                IntPtr hWndPrevious = NativeInteropMethods.GetWindow(_hWndTransparentNB, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
                // A zero result means no window sits above the target, so there is nothing to
                // insert after.
                if (hWndPrevious != IntPtr.Zero)
                {
                    // Keeps the current size and position and does not take focus, so the zero
                    // coordinates below are ignored.
                    NativeInteropMethods.SetWindowPosFlags nUnusedOptions =
                        NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE |
                        NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE |
                        NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE |
                        NativeInteropMethods.SetWindowPosFlags.SWP_SHOWWINDOW;

                    // Inserting after the window above the target places the bubble between them,
                    // directly above the target.
                    NativeInteropMethods.SetWindowPos(_hWnd, hWndPrevious, 0, 0, 0, 0, nUnusedOptions);
                }
            }
        }
    }
}
