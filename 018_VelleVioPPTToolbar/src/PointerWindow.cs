/*
 * Shows a draggable arrow pointer in its own WPF window over the presentation window and keeps it
 * inside that window's bounds. Pressing the tail handle and moving the mouse shifts the whole
 * window by the mouse's relative movement. Pressing the tip handle does the same, and once a step
 * is large enough and a short wait has passed, it also rotates the arrow toward the drag direction
 * and moves the window so the tip sits at the last drag point. A DispatcherTimer hides the handles
 * and close buttons after five seconds without interaction, and mouse-down, mouse-up and
 * mouse-leave events restart that countdown. Screen points and the presentation rectangle are
 * divided by DPI factors read on Loaded, so all placement is done in device-independent units,
 * while SetPointerLocation and DisplayLeftArrow let the owner place and orient the arrow from
 * outside.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;


namespace VelleVio.PPTToolbar
{
    public partial class PointerWindow : Window
    {
        /// <summary>
        /// Eight arrow orientations. Within this file only Right, Down, Left and Up are ever
        /// assigned, by the constructor, RotateArrow and DisplayLeftArrow. The diagonal values are
        /// acted on only in SetPointerLocation, and AdjustPointerLocation leaves the window where
        /// it is for them.
        /// </summary>
        private enum PointerDirection
        {
            Right,
            Left,
            Up,
            Down,
            LeftUp,
            RightUp,
            LeftDown,
            RightDown
        }
        #region private const variables

        /// <summary>
        /// Inactivity span before the handles are hidden. The timer ticks every 100 ms, so the fade
        /// happens between 5000 and roughly 5100 ms after the last restart.
        /// </summary>
        private const int TimeHandleFadeMs = 5000;
        // Check to see if pointerwindow needs to rotate evey 200 milliseconds
        private const int RotateWaitTime = 200;
        /// <summary>
        /// The window is 132 by 132 units and the arrow canvas is 66 by 66, half of each side. The
        /// placement code subtracts these sizes, plus fixed tip offsets, from the tip coordinate to
        /// find the window's top-left corner.
        /// </summary>
        private const int PointerWindowWidth = 132;
        private const int PointerWindowHeight = 132;
        private const int PointerCanvasWidth = 66;
        private const int PointerCanvasHeight = 66;

        #endregion

        #region Event Handlers
        /// <summary>
        /// Raised by btnClose_Click with no arguments after the fade timer is stopped; nothing is
        /// raised when no handler is attached.
        /// </summary>
        public event CloseButtonClickHandler CloseButtonClicked;
        #endregion

        #region private members

        /// <summary>
        /// Polls every 100 ms rather than firing once, so restarting the countdown only needs a new
        /// m_HandleTimerStartTime. It ticks on the dispatcher thread, which lets its Tick handler
        /// change control opacity directly.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_handleFadeTimer;
        /// <summary>
        /// Moment the fade countdown last restarted; set by StartTimer and by both mouse-up
        /// handlers.
        /// </summary>
        private DateTime m_HandleTimerStartTime;
        /// <summary>
        /// Moment of the last tip mouse-down or arrow rotation. A new rotation is considered only
        /// when more than RotateWaitTime has passed since then.
        /// </summary>
        private DateTime m_rotateStartTime;
        /// <summary>
        /// Current arrow orientation. It starts as Right and selects the placement formula in
        /// AdjustPointerLocation and SetPointerLocation.
        /// </summary>
        private PointerDirection m_pointerDirection { get; set; }

        // this should be assigned to an instance of PPTToolbarHost so that
        // it can provide the necessary information about the open presentation
        // window
        private IPPTInfoProvider m_pptInfoProvider;


        /// <summary>
        /// Each flag is true from its handle's mouse-down until its mouse-up. The matching move
        /// handler does nothing while its flag is false, so moves without a press are ignored.
        /// </summary>
        private bool m_bIsTipDragging;
        private bool m_bIsTailDragging;

        // Tracking last point tail was dragged to caculate relative displacement 
        private Point m_lastTailDragPoint = new Point();
        /// <summary>
        /// Last tip position in device-independent screen units. It is both the reference for the
        /// next relative offset and the point where AdjustPointerLocation places the arrow tip.
        /// </summary>
        private Point m_lastTipDragPoint = new Point();

        private Point m_windowCenterPoint = new Point();
        // Dpi scaling factor
        private double m_dpiX = 1;
        /// <summary>
        /// Device pixels per device-independent unit on each axis, e.g. 1.5 at 144 DPI. Both stay 1
        /// until PPTPointer_Loaded reads them, so any drag handled before loading would use
        /// unscaled values.
        /// </summary>
        private double m_dpiY = 1;
        #endregion

        /// <summary>
        /// Presentation window bounds as returned by the info provider. Every use divides them by
        /// the DPI factors, so they are held in device pixels. They are fetched again on each
        /// handle press and in both placement methods, which replaces anything written through the
        /// setter.
        /// </summary>
        private Rect m_presentationWindowRect = new Rect();
        public Rect PresentationWindowRect
        {
            get { return m_presentationWindowRect; }
            set { m_presentationWindowRect = value; }
        }

        public PointerWindow(IPPTInfoProvider pptInfoProvider)
        {
            m_pptInfoProvider = pptInfoProvider;
            // InitializeComponent creates the named handle and button controls, so it has to run
            // before DisplayHandle and the visibility change below touch them.
            this.InitializeComponent();

            m_handleFadeTimer = new System.Windows.Threading.DispatcherTimer();
            m_handleFadeTimer.Tick += new EventHandler(handleFadeTimer_Tick);
            // Check at 100 Ms interval to see if 5 second fade away duration has passed
            m_handleFadeTimer.Interval = TimeSpan.FromMilliseconds(100);
           
            // The arrow starts pointing right, which is an orientation that shows the top close
            // button, so the bottom one is hidden to match. The fade timer is not started here;
            // StartTimer does that.
            m_pointerDirection = PointerDirection.Right;
            DisplayHandle();
            btnCloseBottom.Visibility = System.Windows.Visibility.Hidden;
            
        }

        /// <summary>
        /// Runs every 100 ms while the timer is on. It compares wall-clock time with the last
        /// restart instead of counting ticks, so a restart needs no timer reset.
        /// </summary>
        void handleFadeTimer_Tick(object sender, EventArgs e)
        {
            DateTime currentTime = DateTime.Now;
            if ((currentTime - m_HandleTimerStartTime).TotalMilliseconds > TimeHandleFadeMs)
            {
                // 5 seconds has elapsed since last interaction, start handle animation to fade away
                FadeAwayHandle();
            }

        }

        /// <summary>
        /// Make the pointer handle invisible
        /// </summary>
        private void FadeAwayHandle()
        {
            // Only opacity is changed; the controls keep their layout and visibility. The timer is
            // stopped so the check does not repeat until the countdown is restarted.
            thumbDragTip.Opacity = 0;
            buttonDragTail.Opacity = 0;
            btnClose.Opacity = 0;
            btnCloseBottom.Opacity = 0;
            m_handleFadeTimer.Stop();
        }

        /// <summary>
        /// Display the pointer handle
        /// </summary>
        private void DisplayHandle()
        {
            // Restores all four controls to full opacity. Visibility set by RotateArrow is left
            // alone, so whichever close button is hidden stays hidden.
            thumbDragTip.Opacity = 1;
            buttonDragTail.Opacity = 1;
            btnClose.Opacity = 1;
            btnCloseBottom.Opacity = 1;
        }

        /// <summary>
        /// Start the timer to see if pointer becomes inactive.  Fade away the handle if it is.
        /// </summary>
        public void StartTimer()
        {
            // Calling this again while the timer runs restarts the five-second countdown from now.
            m_HandleTimerStartTime = DateTime.Now;
            m_handleFadeTimer.Start();
        }

        /// <summary>
        /// Called when tail handle is clicked. 
        /// 1) The pointer handle becomes visible.
        /// 2) The timer for pointer handle fade away stops.
        /// 3) The drag handle is captured for dragging the pointer window
        /// </summary>
        private void buttonDragTail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stopping the timer keeps the handles from fading mid-drag; the mouse-up handler
            // starts it again.
            DisplayHandle();
            m_handleFadeTimer.Stop();
            // The bounds are refreshed on the press because the presentation window may have moved
            // since the last drag. The move handler then compares against this value without
            // fetching it again.
            m_presentationWindowRect = m_pptInfoProvider.GetPresentationRect();
            // PointToScreen returns device pixels, so dividing by the DPI factors puts the point
            // in the same units as Left and Top.
            m_lastTailDragPoint = buttonDragTail.PointToScreen(e.GetPosition(buttonDragTail));
            m_lastTailDragPoint.X = m_lastTailDragPoint.X / m_dpiX;
            m_lastTailDragPoint.Y = m_lastTailDragPoint.Y / m_dpiY;
            m_bIsTailDragging = true;
            // Capturing the mouse keeps MouseMove and MouseUp arriving at this button even when
            // the cursor outruns the window.
            buttonDragTail.CaptureMouse();
        }
        /// <summary>
        /// Update the location of the pointer window
        /// </summary>
        private void buttonDragTail_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bIsTailDragging)
            {

                Point newDragPoint = buttonDragTail.PointToScreen(e.GetPosition(buttonDragTail));
                newDragPoint.X = newDragPoint.X / m_dpiX;
                newDragPoint.Y = newDragPoint.Y / m_dpiY;
                double currentWindowTopLeftX = Left;
                double currentWindowTopLeftY = Top;
                double currentWindowWidth = ActualWidth;
                double currentWindowHeight = ActualHeight;

                // Caculate relative offset from last position
                double relativeOffsetX = newDragPoint.X - m_lastTailDragPoint.X;
                double relativeOffsetY = newDragPoint.Y - m_lastTailDragPoint.Y;
                // only move window if it is inside the presentation window
                if ((currentWindowTopLeftX + relativeOffsetX) > m_presentationWindowRect.Left / m_dpiX &&
                    (currentWindowTopLeftX + relativeOffsetX + currentWindowWidth) < m_presentationWindowRect.Right / m_dpiX)
                {
                    // Each axis is decided on its own and moves only if the whole window would
                    // stay strictly inside the DPI-scaled bounds. Example at factor 1.25 with
                    // bounds 0 to 1920 pixels (0 to 1536 units): Left 1400, width 132 and offset
                    // +10 give a right edge of 1542, so X stays put while Y can still move.
                    Left += relativeOffsetX;
                }
                if ((currentWindowTopLeftY + relativeOffsetY) > m_presentationWindowRect.Top / m_dpiY &&
                    (currentWindowTopLeftY + relativeOffsetY + currentWindowHeight) < m_presentationWindowRect.Bottom / m_dpiY)
                {
                    Top += relativeOffsetY;
                }
                // The last point is updated even when neither axis moved, so a blocked drag does
                // not build up an offset that would make the window jump later.
                m_lastTailDragPoint = newDragPoint;
            }
        }
        /// <summary>
        /// Start the timer to see if handle needs to fade away
        /// </summary>
        private void buttonDragTail_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the tail starts the fade countdown afresh and ends the drag.
            m_HandleTimerStartTime = DateTime.Now;
            m_handleFadeTimer.Start();
            m_bIsTailDragging = false;
            buttonDragTail.ReleaseMouseCapture();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            m_handleFadeTimer.Stop();
            // The null check lets the click pass quietly when no handler is subscribed.
            if (CloseButtonClicked != null)
            {
                CloseButtonClicked();
            }
        }
        /// <summary>
        /// Restore the pointer handle if mouse enters the arrow
        /// </summary>
        private void PointerWindowMouseEnter(object sender, MouseEventArgs e)
        {
            // Only the opacity is restored and the fade timer is not touched. After a completed
            // fade, the handles stay visible until a mouse-down, mouse-up or leave starts the
            // countdown again.
            DisplayHandle();
        }

        private void PointerWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click anywhere in the window shows the handles and restarts the countdown.
            DisplayHandle();
            StartTimer();
        }
        
        private void PointerWindowMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving starts the countdown, so the handles hide five seconds after the cursor goes
            // away.
            StartTimer();
        }

        private void thumbDragTip_DragDelta(object sender, DragDeltaEventArgs e)
        {

        }

        private void thumbDragTip_DragCompleted(object sender, DragCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Maps an angle in degrees to one of four orientations, measured clockwise from pointing
        /// right because screen Y grows downward. Each band rotates the canvas about its centre and
        /// sets the direction. It shows the top close button for Right and Up and the bottom one
        /// for Down and Left. Angles between bands, such as 40, change nothing, but the drag
        /// handler only passes 0, 90, 180 or 270, and each of these falls inside a band.
        /// </summary>
        private void RotateArrow(double angle)
        {
            if (angle > 57.5 && angle < 112.5)
            {
                PointerCanvas.RenderTransform = new RotateTransform(90, PointerCanvas.ActualWidth / 2, PointerCanvas.ActualHeight / 2);
                btnCloseBottom.Visibility = System.Windows.Visibility.Visible;
                btnClose.Visibility = System.Windows.Visibility.Hidden;
                m_pointerDirection = PointerDirection.Down;
            }
            else if (angle > 157.5 && angle < 202.5)
            {
                PointerCanvas.RenderTransform = new RotateTransform(180, PointerCanvas.ActualWidth / 2, PointerCanvas.ActualHeight / 2);
                btnCloseBottom.Visibility = System.Windows.Visibility.Visible;
                btnClose.Visibility = System.Windows.Visibility.Hidden;
                m_pointerDirection = PointerDirection.Left;
            }
            else if (angle > 247.5 && angle < 292.5)
            {
                PointerCanvas.RenderTransform = new RotateTransform(270, PointerCanvas.ActualWidth / 2, PointerCanvas.ActualHeight / 2);
                btnCloseBottom.Visibility = System.Windows.Visibility.Hidden;
                btnClose.Visibility = System.Windows.Visibility.Visible;
                m_pointerDirection = PointerDirection.Up;
            } else if (angle >= 337.5 || angle <= 22.5) {
                PointerCanvas.RenderTransform = new RotateTransform(0, PointerCanvas.ActualWidth / 2, PointerCanvas.ActualHeight / 2);
                btnCloseBottom.Visibility = System.Windows.Visibility.Hidden;
                btnClose.Visibility = System.Windows.Visibility.Visible;
                m_pointerDirection = PointerDirection.Right;
            }
        }
        /// <summary>
        /// Locate the pointer window base on the pointing direction of the pointer.  Avoid exceeding the left, right, up, and down edges
        /// of the presentation window.
        /// </summary>
        private void AdjustPointerLocation()
        {
            // Need to refresh the presentation window location becasue window can be moved by user
            m_presentationWindowRect = m_pptInfoProvider.GetPresentationRect();
            
            // Each case puts the tip at m_lastTipDragPoint, 49 units in from the window edge it
            // points at. Example for Right with the tip at (500, 300): Left = 500 - 132 + 49 = 417
            // and Top = 300 - 66 = 234, which centres the window vertically on the tip.
            switch (m_pointerDirection)
            {

                case PointerDirection.Right:
                Left = m_lastTipDragPoint.X - PointerWindowWidth + 49;
                Top = m_lastTipDragPoint.Y - PointerCanvasHeight;
                break;
                case PointerDirection.Down:
                Left = m_lastTipDragPoint.X - PointerCanvasWidth;
                Top = m_lastTipDragPoint.Y - PointerWindowHeight + 49;
                break;
                case PointerDirection.Left:
                Left = m_lastTipDragPoint.X - 49;
                Top = m_lastTipDragPoint.Y - PointerCanvasHeight;
                break;
                case PointerDirection.Up:
                Left = m_lastTipDragPoint.X - PointerCanvasWidth;
                Top = m_lastTipDragPoint.Y - 49;
                break;
                // RotateArrow never produces the diagonal directions, and for them the position is
                // kept as it was before the clamp below.
                default:
                break;

            }

            // The bounds are converted to device-independent units here so they can be compared
            // with Left, Top and the actual size.
            Rect presentationWindowRect = new Rect(m_presentationWindowRect.Left / m_dpiX, m_presentationWindowRect.Top / m_dpiY, 
                                                    m_presentationWindowRect.Width / m_dpiX, m_presentationWindowRect.Height / m_dpiY);
            // Clamping happens only when the top-left or bottom-right corner lies outside. Each
            // axis is then pulled back against the edge it crossed, with the left and top edges
            // checked first.
            if (!presentationWindowRect.Contains(new Point(Left, Top)) ||
                !presentationWindowRect.Contains(Left + ActualWidth, Top + ActualHeight))
            {
                if (Left < presentationWindowRect.Left)
                {
                    Left = presentationWindowRect.Left;
                }
                else if (Left + ActualWidth > presentationWindowRect.Right)
                {
                    Left = presentationWindowRect.Right - ActualWidth;
                }
                if (Top < presentationWindowRect.Top)
                {
                    Top = presentationWindowRect.Top;
                }
                else if (Top + ActualHeight > presentationWindowRect.Bottom)
                {
                    Top = presentationWindowRect.Bottom - ActualHeight;
                }
            }
        }

        /// <summary>
        /// Called when the drag handle tip is clicked. 
        /// 1) The pointer handle becomes visible.
        /// 2) The timer for pointer handle fade away stops.
        /// 3) The drag handle is captured for dragging the pointer arrow
        /// </summary>
        private void thumbDragTip_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DisplayHandle();
            m_handleFadeTimer.Stop();
            // Setting the rotate time here makes the first rotation wait RotateWaitTime after the
            // press, so small movements right after clicking do not turn the arrow.
            m_rotateStartTime = DateTime.Now;
            m_presentationWindowRect = m_pptInfoProvider.GetPresentationRect();
            m_lastTipDragPoint = thumbDragTip.PointToScreen(e.GetPosition(thumbDragTip));
            m_lastTipDragPoint.X = m_lastTipDragPoint.X / m_dpiX;
            m_lastTipDragPoint.Y = m_lastTipDragPoint.Y / m_dpiY;
            m_windowCenterPoint = new Point(Left + ActualWidth / 2, Top + ActualHeight / 2);
            m_bIsTipDragging = true;
            // Capture keeps the preview move and up events coming to the thumb while the cursor is
            // outside it.
            thumbDragTip.CaptureMouse();
        }
        
        private void thumbDragTip_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Relocate pointer window
            // Prevent dragging outside PowerPoint window.
            // Rotate the pointer arrow as needed.
            if (m_bIsTipDragging)
            {
                // The move and clamp steps match the tail drag; only the rotation step further
                // down is added.
                Point newDragPoint = thumbDragTip.PointToScreen(e.GetPosition(thumbDragTip));
                newDragPoint.X = newDragPoint.X / m_dpiX;
                newDragPoint.Y = newDragPoint.Y / m_dpiY;

                double currentWindowTopLeftX = Left;
                double currentWindowTopLeftY = Top;
                double currentWindowWidth = ActualWidth;
                double currentWindowHeight = ActualHeight;

                // Caculate relative offset from last position
                double relativeOffsetX = newDragPoint.X - m_lastTipDragPoint.X;
                double relativeOffsetY = newDragPoint.Y - m_lastTipDragPoint.Y;
                // only move window if it is inside the presentation window
                if ((currentWindowTopLeftX + relativeOffsetX) > m_presentationWindowRect.Left / m_dpiX &&
                    (currentWindowTopLeftX + relativeOffsetX + currentWindowWidth) < m_presentationWindowRect.Right / m_dpiX)
                {
                    Left += relativeOffsetX;
                }
                if ((currentWindowTopLeftY + relativeOffsetY) > m_presentationWindowRect.Top / m_dpiY &&
                    (currentWindowTopLeftY + relativeOffsetY + currentWindowHeight) < m_presentationWindowRect.Bottom / m_dpiY)
                {
                    Top += relativeOffsetY;
                }
                // The last point is updated before the rotation check, so relativeOffsetX and
                // relativeOffsetY are the step since the previous move event, not since the press.
                m_lastTipDragPoint = newDragPoint;

                // Rotate pointer window according to dragging direction
                if ((DateTime.Now - m_rotateStartTime).TotalMilliseconds > RotateWaitTime)
                {
                    // Rotation needs both the wait since the last rotation and a single step of at
                    // least 5 units on some axis. A slow drag whose steps all stay under 5 units
                    // never rotates the arrow.
                    if (Math.Abs(relativeOffsetX) >= 5 || Math.Abs(relativeOffsetY) >= 5)
                    {
                        double angle;
                        // The dominant axis of the step picks the angle, with Y pointing down, so
                        // 90 means down and 270 means up. Example: offset (6, -8) lands in the
                        // X>0, Y<0 branch, and 6 >= 8 is false, so the angle is 270 and the arrow
                        // points up.
                        if (relativeOffsetX == 0)
                        {
                            angle = relativeOffsetY > 0 ? 90 : 270;
                        }
                        else
                            if (relativeOffsetY == 0)
                            {
                                angle = relativeOffsetX > 0 ? 0 : 180;
                            }
                            else
                                if (relativeOffsetX > 0 && relativeOffsetY > 0)
                                {
                                    // Ties between the axes go horizontal here and in the next
                                    // branch. The downward-left branch gives ties to down, and the
                                    // upward-left one gives them to up.
                                    angle = relativeOffsetX >= relativeOffsetY ? 0 : 90;
                                } else if (relativeOffsetX > 0 && relativeOffsetY < 0)
                            {
                                angle = relativeOffsetX >= -relativeOffsetY ? 0 : 270;
                            }
                            else
                                if (relativeOffsetY > 0 && relativeOffsetX < 0)
                                {
                                    angle = relativeOffsetY >= -relativeOffsetX ? 90 : 180;
                                }
                                else
                                {
                                    // Both offsets are negative here, so the larger value is the
                                    // smaller move: (-3, -8) gives -3 >= -8 and points up, while
                                    // (-8, -3) points left.
                                    angle = relativeOffsetX >= relativeOffsetY ? 270 : 180;
                                }
                        // RotateArrow only changes the transform, direction and close buttons; the
                        // window position is corrected by the next call. Resetting
                        // m_rotateStartTime spaces out further turns by RotateWaitTime.
                        RotateArrow(angle);
                        // Readjust since rotation messes showing the drag handle in slighly wrong location
                        AdjustPointerLocation();
                        // Restart timer
                        m_rotateStartTime = DateTime.Now;
                       
                    }
                }
            }
        }

        /// <summary>
        /// Start the timer to see if handle needs to fade away.  Fixed the pointer window in place.
        /// </summary>
        private void thumbDragTip_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            thumbDragTip.PointToScreen(e.GetPosition(thumbDragTip));
            // Releasing the tip leaves the window where the last move put it and starts the fade
            // countdown.
            m_HandleTimerStartTime = DateTime.Now;
            m_handleFadeTimer.Start();
            m_bIsTipDragging = false;
            thumbDragTip.ReleaseMouseCapture();
        }

        /// <summary>
        /// Set the tip of the pointer window to the cooordinates given by x and y
        /// It is up to the caller to make sure (x,y) falls within presentation/slide show window
        /// </summary>
        public void SetPointerLocation(double x, double y, double dpiX, double dpiY)
        {
            // Unlike the drag handlers, this uses the dpiX and dpiY arguments instead of the
            // stored factors and clamps only against the left and top edges. The tip offsets here
            // are 33 for axis-aligned directions and 44 for diagonal ones, not the 49 used by
            // AdjustPointerLocation.
            m_presentationWindowRect = m_pptInfoProvider.GetPresentationRect();
            switch (m_pointerDirection)
            {
                case PointerDirection.Right:
                    {
                        // Example for Right with x = 800, y = 400 and bounds starting at 0: Left =
                        // 800 - 132 + 33 = 701 and Top = 400 - 66 = 334. With x = 50 the candidate
                        // Left is -49, which lies past the edge, so Left becomes the edge itself.
                        if (x - PointerWindowWidth + 33 < m_presentationWindowRect.Left / dpiX)
                        {
                            Left = m_presentationWindowRect.Left / dpiX;
                        }
                        else
                        {
                            Left = x - PointerWindowWidth + 33;
                        }
                        if (y - PointerCanvasHeight < m_presentationWindowRect.Top / dpiY)
                        {
                            Top = m_presentationWindowRect.Top / dpiY;
                        }
                        else
                        {
                            Top = y - PointerCanvasHeight;
                        }
                        break;
                    }
                // The diagonal cases place the tip 44 units in from both edges it points toward.
                case PointerDirection.RightDown:
                    {
                        if (x - PointerWindowWidth + 44 < m_presentationWindowRect.Left / dpiX)
                        {
                            Left = m_presentationWindowRect.Left / dpiX;
                        }
                        else
                        {
                            Left = x - PointerWindowWidth + 44;
                        }
                        if (y - PointerWindowHeight + 44 < m_presentationWindowRect.Top / dpiY)
                        {
                            Top = m_presentationWindowRect.Top / dpiY;
                        }
                        else
                        {
                            Top = y - PointerWindowHeight + 44;
                        }
                        break;
                    }
                case PointerDirection.Down:
                    {
                        // PointerWindowWidth / 2 is integer division giving 66, so the tested
                        // value equals the PointerCanvasWidth offset assigned below.
                        if (x - PointerWindowWidth / 2 < m_presentationWindowRect.Left / dpiX)
                        {
                            Left = m_presentationWindowRect.Left / dpiX;
                        }
                        else
                        {
                            Left = x - PointerCanvasWidth;
                        }
                        if (y - PointerWindowHeight + 33 < m_presentationWindowRect.Top / dpiY)
                        {
                            Top = m_presentationWindowRect.Top / dpiY;
                        }
                        else
                        {
                            Top = y - PointerWindowHeight + 33;
                        }
                        break;
                    }
                case PointerDirection.LeftDown:
                    {
                        if (x - 44 < m_presentationWindowRect.Left / dpiX)
                        {
                            Left = m_presentationWindowRect.Left / dpiX;
                        }
                        else
                        {
                            Left = x - 44;
                        }
                        if (y - PointerWindowHeight + 44 < m_presentationWindowRect.Top / dpiY)
                        {
                            Top = m_presentationWindowRect.Top / dpiY;
                        }
                        else
                        {
                            Top = y - PointerWindowHeight + 44;
                        }
                        break;
                    }
                case PointerDirection.Left:
                    {
                        if (x - 33 < m_presentationWindowRect.Left / dpiX)
                        {
                            Left = m_presentationWindowRect.Left / dpiX;
                        }
                        else
                        {
                            Left = x - 33;
                        }
                        if (y - PointerCanvasHeight < m_presentationWindowRect.Top / dpiY)
                        {
                            Top = m_presentationWindowRect.Top / dpiY;
                        }
                        else
                        {
                            Top = y - PointerCanvasHeight;
                        }
                        break;
                    }
                case PointerDirection.LeftUp:
                    {
                        if (x - 44 < m_presentationWindowRect.Left / dpiX)
                        {
                            Left = m_presentationWindowRect.Left / dpiX;
                        }
                        else
                        {
                            Left = x - 44;
                        }
                        if (y - 44 < m_presentationWindowRect.Top / dpiY)
                        {
                            Top = m_presentationWindowRect.Top / dpiY;
                        }
                        else
                        {
                            Top = y - 44;
                        }
                        break;
                    }
                case PointerDirection.Up:
                    {
                        if (x - PointerCanvasWidth < m_presentationWindowRect.Left / dpiX)
                        {
                            Left = m_presentationWindowRect.Left / dpiX;
                        }
                        else
                        {
                            Left = x - PointerCanvasWidth;
                        }
                        if (y - 33 < m_presentationWindowRect.Top / dpiY)
                        {
                            Top = m_presentationWindowRect.Top / dpiY;
                        }
                        else
                        {
                            Top = y - 33;
                        }
                        break;
                    }
                case PointerDirection.RightUp:
                    {
                        if (x - PointerWindowWidth + 44 < m_presentationWindowRect.Left / dpiX)
                        {
                            Left = m_presentationWindowRect.Left / dpiX;
                        }
                        else
                        {
                            Left = x - PointerWindowWidth + 44;
                        }
                        if (y - 44 < m_presentationWindowRect.Top / dpiY)
                        {
                            Top = m_presentationWindowRect.Top / dpiY;
                        }
                        else
                        {
                            Top = y - 44;
                        }
                        break;
                    }
            }
        }

        public void DisplayLeftArrow()
        {
            // The pivot (33, 33) is half of PointerCanvasWidth and PointerCanvasHeight. Only the
            // orientation and close buttons change, so the window is not moved.
            PointerCanvas.RenderTransform = new RotateTransform(180, 33, 33);
            btnCloseBottom.Visibility = System.Windows.Visibility.Visible;
            btnClose.Visibility = System.Windows.Visibility.Hidden;
            m_pointerDirection = PointerDirection.Left;
        }

        private void PPTPointer_Loaded(object sender, RoutedEventArgs e)
        {
            // Get current DPI setting
            PresentationSource source = PresentationSource.FromVisual(this);
            // FromVisual yields null while the window is not connected to a presentation source,
            // and in that case both factors stay at 1.
            if (source != null)
            {
                // TransformToDevice scales device-independent units to pixels, and its diagonal
                // entries are the per-axis factors, e.g. 1.25 at 120 DPI.
                Matrix m = source.CompositionTarget.TransformToDevice;
                m_dpiX = m.M11;
                m_dpiY = m.M22;
            }
        }

        private void btnClose_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Routes a mouse-up on the close button through the same path as a click. The null
            // arguments are not read by btnClose_Click.
            btnClose_Click(sender, null);
        }
    }
}
