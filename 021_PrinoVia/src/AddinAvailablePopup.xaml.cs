using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Threading;
using DraveZo;

namespace PrinoVia
{
    /// <summary>
    /// Interaction logic for AddinAvailablePopup.xaml
    /// </summary>
    public partial class AddinAvailablePopup : Window
    {
        /// <summary>
        /// Builds and shows the popup at once; the dismiss timer is created here but only runs
        /// after StartTimer is called, so until then the popup stays up until clicked.
        /// </summary>
        public AddinAvailablePopup()
        {
            InitializeComponent();
            TranslateContents();

            // Let the declared object live for the duration of the pop-up.
            _timerDismiss = new DispatcherTimer();
            _timerDismiss.Interval = _openDuration;
            _timerDismiss.Tick += new EventHandler(_timerDismiss_Tick);

            // Register a name scope for the popup element
            NameScope.SetNameScope(this, new NameScope());
            // The storyboard below targets this window by name, so the window must be registered
            // in its own name scope before the storyboard is started.
            this.RegisterName(this.Name, this);

            // Create an animation for the AnimationValueProperty.
            DoubleAnimation doubleAnimation =
                      new DoubleAnimation(
                          0,
                          1,
                          new Duration(TimeSpan.FromMilliseconds(_animationDuration * 1000)));

            // Assign animation to the window that contains this object
            Storyboard.SetTarget(doubleAnimation, this);
            // The animation drives the AnimationValue dependency property from 0 to 1 over 0.5 s;
            // all movement, scaling and fading come from its change callback.
            Storyboard.SetTargetProperty(doubleAnimation,
                            new PropertyPath(AnimationValueProperty));

            // Create a storyboard to contain the animation
            _sb = new Storyboard();
            _sb.Children.Add(doubleAnimation);

            // Register an event handler for the end of the animation
            doubleAnimation.Completed += new EventHandler(animation_Completed);

            // Showing from the constructor means callers get a visible window back and must set
            // Target before the popup closes with animation.
            this.Show();
        }

        #region Properties

        public double AnimationValue
        {
            get { return (double)GetValue(AnimationValueProperty); }
            set { SetValue(AnimationValueProperty, value); }
        }

        public static readonly DependencyProperty AnimationValueProperty =
            DependencyProperty.Register("AnimationValue",
                          typeof(double),
                          typeof(AddinAvailablePopup),
                          new UIPropertyMetadata(0.0,
                                         new PropertyChangedCallback(AnimationValuePropertyChanged)));
        #endregion

        #region Methods

        /// <summary>
        /// Maps the 0..1 animation value to position, scale and opacity. Example: start (100,100),
        /// target (500,300), val 0.5 gives Left 300, Top 200, with scale and opacity 0.5.
        /// </summary>
        public static void AnimationValuePropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            double val = (double)args.NewValue;
            AddinAvailablePopup window = obj as AddinAvailablePopup;

            // Linear interpolation from where the window sat when the animation began toward
            // Target; an unset Target is (0,0), so the window would slide to the screen origin.
            window.Left = val * (window._target.X - window._start.X) + window._start.X;
            window.Top = val * (window._target.Y - window._start.Y) + window._start.Y;

            // Scale and opacity shrink as the window moves, reaching 0 at the target.
            val = 1.0 - val;
            window.xform.ScaleX = val;
            window.xform.ScaleY = val;
            window.Opacity = val;
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled while AnimateOnClose is set so the shrink can play first;
            // animation_Completed clears the flag before closing again, or this would loop.
            if (AnimateOnClose)
            {
                e.Cancel = true;
                AnimateToToolBar();
            }
        }

        /// <summary>
        /// The desintation of the window 
        /// </summary>
        public Point Target
        {
            set { this._target = value; }
        }
        private void AnimateToToolBar()
        {


            // The current position is captured at close time, so a window the user has moved still
            // animates from where it is.
            _start = new Point(this.Left, this.Top);
            _original = new Size(this.Width, this.Height);
            _sb.Begin();
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            AnimateOnClose = false;
            this.Close();
        }
        #endregion


        #region Properties

        /// <summary>
        /// If true animate to target on close.
        /// </summary>
        public bool AnimateOnClose
        {
            get;
            set;
        }

        #endregion
        #region IEvents: Notification of click/touch events on popup - kill the window.

        /// <summary>
        ///  An event handler for popup close click.
        /// </summary>
        void CloseImg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the click on the close icon does not also reach Window_MouseUp and
            // open help.
            e.Handled = true;
            AnimateOnClose = false;
            this.Close();
        }

        /// <summary>
        ///  An event handler for mouse up.
        /// </summary>
        void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Launch the VelleVio help for office plugin.
            System.Diagnostics.Process.Start(GetHelpURI().ToString());
            // Any click on the body opens help and then closes the popup at once, without the
            // shrink animation.
            AnimateOnClose = false;
            this.Close();
        }
        private Uri GetHelpURI()
        {
            string helpURL = TellaLin.GetHelpURL("OfficePlugIn");

            Uri hURI = new Uri(helpURL);
            return hURI;
        }

        private void TranslateContents()
        {
            this.textCapturePopup.Text = DraveZo.StringConstants.STR_OFFICE_OVERLAY_WARN;
            textCapturePopup2.Text = DraveZo.StringConstants.STR_OFFICE_OVERLAY_TOUCH;
            textCapturePopup3.Text = DraveZo.StringConstants.STR_OFFICE_OVERLAY_ONCE;

            // Set layout direction for RTL.
            LocalizationUtils loc = DraveZo.LocalizationUtils.GetInstance();
            // Check if current language requires RTL layout.
            if (loc.CheckLangRtoL())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Start the dismissal timer.
        /// </summary>
        public void StartTimer()
        {
            _timerDismiss.Start();
        }

        private void _timerDismiss_Tick(object sender, EventArgs e)
        {
            // Stopped first so the timer fires only once; closing through the timer is the only
            // path that animates.
            _timerDismiss.Stop();
            AnimateOnClose = true;
            this.Close();
        }
        #endregion

        // Animation duration: 500 ms.
        private static double _animationDuration = 0.5;
        /// <summary>
        /// Static fields start in textual order, but OpenDurationSeconds is a const and already
        /// holds its value here, so this gives 10 seconds.
        /// </summary>
        private static TimeSpan _openDuration = TimeSpan.FromSeconds(OpenDurationSeconds);

        // Open duration: 10 seconds. 
        private const double OpenDurationSeconds = 10.0;

        // Used to stop the pop-up after OpenDurationSeconds.
        private DispatcherTimer _timerDismiss;

        // Animation members.
        private Storyboard _sb;

        private Point _target;
        private Point _start;
        private Size _original;
    }
}
