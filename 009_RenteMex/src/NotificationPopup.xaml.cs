using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using DraveZo;
using System.Windows.Controls;

namespace RenteMex
{
    /// <summary>
    /// Implements a popup that can be assigned as an attached property to 
    /// other elements, or displayed standalone
    /// </summary>
    public partial class NotificationPopup : Popup
    {
        static double _hoverWidth = SystemParameters.MouseHoverWidth;
        static double _hoverHeight = SystemParameters.MouseHoverHeight;
        static TimeSpan _hoverTime = SystemParameters.MouseHoverTime;
        /// <summary>
        /// Uses the standard tooltip show duration as the default lifetime for popups opened by a
        /// click.
        /// </summary>
        static TimeSpan _openDuration = TimeSpan.FromMilliseconds((int)ToolTipService.ShowDurationProperty.DefaultMetadata.DefaultValue);
        /// <summary>
        /// Declared after the constant it uses; a const is resolved at compile time, so the order
        /// does not matter here.
        /// </summary>
        static TimeSpan _hoverOpenDuration = TimeSpan.FromSeconds(HoverOpenDurationSeconds);
        const int HoverOpenDurationSeconds = 30;
        
        DispatcherTimer _timer;
        DispatcherTimer _timerDismiss;

        public static DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(NotificationPopup));
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(NotificationPopup));
        public static DependencyProperty DismissWhenOpenedOnlyWhenCommonAncestorProperty = DependencyProperty.Register("DismissWhenOpenedOnlyWhenCommonAncestor", typeof(bool), typeof(NotificationPopup));
        public static DependencyProperty NotificationToolTipProperty;

        bool bTriggeredByHover = false;

        delegate void NotificationPopupOpenedHandler(NotificationPopup source);

        /// <summary>
        /// An event that is raised when any instance of this class is opened
        /// </summary>
        static event NotificationPopupOpenedHandler NotificationPopupOpened;

        /// <summary>
        /// The attached property is registered here rather than inline so that the change callback
        /// can hook and unhook the target's mouse handlers.
        /// </summary>
        static NotificationPopup()
        {
            PropertyMetadata toolTipPropertyMetadata = new PropertyMetadata(null, new PropertyChangedCallback(NotificationToolTipPropertyChanged));
            NotificationToolTipProperty = DependencyProperty.RegisterAttached("NotificationToolTip", typeof(NotificationPopup), typeof(UIElement), toolTipPropertyMetadata);
        }

        public NotificationPopup()
        {
            this.AddSkinnedResource("RenteMex", "DraveZo", false);
            this.AddSkinnedResource("RenteMex", "Toolbar", true);
            this.AddSkinnedResource("RenteMex", "VelleVio", false);
            InitializeComponent();
            _timer = new DispatcherTimer();
            _timer.Interval = _hoverTime;
            _timer.Tick += new EventHandler(_timer_Tick);

            _timerDismiss = new DispatcherTimer();
            _timerDismiss.Interval = _openDuration;
            _timerDismiss.Tick += new EventHandler(_timerDismiss_Tick);

            // Every instance subscribes to one static event, so each stays reachable until
            // Shutdown removes its handler.
            NotificationPopupOpened += new NotificationPopupOpenedHandler(NotificationPopup_NotificationPopupOpened);
        }

        /// <summary>
        /// Call when the popup is no longer needed; otherwise the static event keeps this instance
        /// alive and it keeps reacting to other popups opening.
        /// </summary>
        public void Shutdown()
        {
            _timerDismiss.Stop();
            NotificationPopupOpened -= new NotificationPopupOpenedHandler(NotificationPopup_NotificationPopupOpened);
        }

        void NotificationPopup_NotificationPopupOpened(NotificationPopup source)
        {
            // Only an open popup other than the sender is closed; the popup raising the event
            // leaves itself open.
            if (this.IsOpen && (source != this))
            {
                // Dismiss this popup upon opening of another popup
                // Dismiss it only if it shares a common ancestor with the popup being shown
                DependencyObject commonAncestor = (source.PlacementTarget != null && this.PlacementTarget != null) ? source.PlacementTarget.FindCommonVisualAncestor(this.PlacementTarget) : null;

                // With the flag false every other open popup closes; with it true only those
                // sharing a visual ancestor with the new popup close.
                if (DismissWhenOpenedOnlyWhenCommonAncestor == false || commonAncestor != null)
                {
                    _timerDismiss.Stop();
                    this.IsOpen = false;
                }
            }
        }

        void _timerDismiss_Tick(object sender, EventArgs e)
        {
            _timerDismiss.Stop();

            if (this.IsOpen)
                this.IsOpen = false;
        }

        /// <summary>
        /// Fires once the pointer has rested within the hover area for the system hover time.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();

            if (!this.IsOpen)
            {
                // Marks the popup as hover-opened so leaving the target closes it, unlike a
                // click-opened popup.
                bTriggeredByHover = true;

                // Wait 30 seconds before automatically dismissing the popup
                _timerDismiss.Interval = _hoverOpenDuration;
                _timerDismiss.Start();

                this.IsOpen = true;
            }
        }

        /// <summary>
        /// The content to display. This can be another FrameworkElement.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// The text to display. This will be the main content of the popup.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// When set to false (the default value), any open popup will be closed upon opening of 
        /// another popup. When set to true, it is closed only if it shares a common visual 
        /// ancestor with the popup being opened.
        /// </summary>
        public bool DismissWhenOpenedOnlyWhenCommonAncestor
        {
            get { return (bool)GetValue(DismissWhenOpenedOnlyWhenCommonAncestorProperty); }
            set { SetValue(DismissWhenOpenedOnlyWhenCommonAncestorProperty, value); }
        }

        /// <summary>
        /// Provides access to the popup's tooltip for the specified target.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static NotificationPopup GetNotificationToolTip(UIElement target)
        {
            return (NotificationPopup)target.GetValue(NotificationToolTipProperty);
        }

        /// <summary>
        /// Sets the popup to trigger upon hover over the specified target.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        public static void SetNotificationToolTip(UIElement target, NotificationPopup value)
        {
            target.SetValue(NotificationToolTipProperty, value);
        }

        /// <summary>
        /// Executed when the ToolTip dependency property value changes. When the new value is not null, 
        /// adds event handlers to the attached UIElement that trigger the popup to show. Otherwise, 
        /// removes the handlers.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void NotificationToolTipPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The old value is detached first so a target never drives two popups at once.
            NotificationPopup popup = (NotificationPopup)args.OldValue;

            if (popup != null)
            {
                // Detach old popup
                UIElement target = (UIElement)obj;
                popup.PlacementTarget = null;
                target.PreviewMouseUp -= new MouseButtonEventHandler(popup.target_MouseUp);
                target.PreviewMouseMove -= new MouseEventHandler(popup.target_PreviewMouseMove);
                target.MouseLeave -= new MouseEventHandler(popup.target_MouseLeave);
            }

            // Attach new popup
            popup = (NotificationPopup)obj.GetValue(NotificationToolTipProperty);
            if (popup != null)
            {
                UIElement target = (UIElement)obj;
                // An attached popup always opens below its target.
                popup.Placement = PlacementMode.Bottom;
                popup.PlacementTarget = target;
                target.PreviewMouseUp += new MouseButtonEventHandler(popup.target_MouseUp);
                target.PreviewMouseMove += new MouseEventHandler(popup.target_PreviewMouseMove);
                target.MouseLeave += new MouseEventHandler(popup.target_MouseLeave);
            }
        }

        private void target_MouseLeave(object sender, MouseEventArgs e)
        {
            _timer.Stop();

            // Only a hover-opened popup closes on leave; a click-opened popup stays until its
            // timer, a click on it, or another popup opening.
            if (bTriggeredByHover)
            {
                bTriggeredByHover = false;
                this.IsOpen = false;
            }
        }

        Point ptStart = new Point();

        /// <summary>
        /// The hover timer restarts each time the pointer moves beyond the system hover box from
        /// where timing began, e.g. 4 px wide: a move of 5 px restarts, a move of 3 px does not.
        /// </summary>
        private void target_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!this.IsOpen)
            {
                Point point = e.GetPosition((IInputElement)sender);

                if (Math.Abs(point.X - ptStart.X) > _hoverWidth || Math.Abs(point.Y - ptStart.Y) > _hoverHeight)
                {
                    // Restart wait timer
                    _timer.Stop();
                    ptStart = point;
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// A click always opens the popup and switches it to the shorter tooltip duration, even if
        /// it was hover-opened.
        /// </summary>
        private void target_MouseUp(object sender, MouseButtonEventArgs e)
        {
            bTriggeredByHover = false;
            // Restore dismissal in customized time
            _timerDismiss.Interval = _openDuration;

            _timerDismiss.Start();
            this.IsOpen = true;
        }

        private void parentPopup_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timerDismiss.Stop();
            this.IsOpen = false;
        }

        private void parentPopup_Closed(object sender, EventArgs e)
        {
            _timerDismiss.Stop();
        }

        /// <summary>
        /// Announces this opening to every other instance so they can close.
        /// </summary>
        private void parentPopup_Opened(object sender, EventArgs e)
        {
            if (NotificationPopupOpened != null)
                NotificationPopupOpened(this);
        }

        public void DismissPopupWhenEmpty()
        {
            if (this.IsOpen)
            {
                _timerDismiss.Stop();
                this.IsOpen = false;
            }
        }

    }
}
