/*
 * Shows recognized handwriting text in a small window placed near a given point and kept inside a
 * parent rectangle. The constructor sets the text and builds two storyboards. Window_Loaded
 * centres the window on the point and clamps it into the parent area. AnimateToScreenPoint hides
 * the prompt and close controls and slides the window to a target point. When the vertical slide
 * ends, the opacity fades to zero and AnimationCompleted fires. Pressing the close image raises
 * RecognitionCancelled instead, and a left-button press anywhere else lets the user drag the
 * window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DraveZo;

namespace VellaNia
{
    public partial class TextRecognitionBubble : Window
    {
        /// <summary>
        /// Travel speed in pixels per second used to turn the slide distance into a duration; the
        /// duration is never less than one second.
        /// </summary>
        private const double AnimationSpeedRatio = 1600;

        public event AnimationCompletedHandler AnimationCompleted;
        public event RecognitionCancelledHandler RecognitionCancelled;

        /// <summary>
        /// Both storyboards are built once in InitializeAnimation and reused; AnimateToScreenPoint
        /// only rewrites the From, To and Duration of the moving storyboard.
        /// </summary>
        private Storyboard _storyboardMoving;
        private Storyboard _storyboardFadeOut;

        /// <summary>
        /// Bounds the window is pushed back into on load; an empty Rect turns the clamping off.
        /// </summary>
        private Rect parentRect;
        private Rect bubbleRect;


        /// <summary>
        /// read only property, box of this recognized bubble window
        /// </summary>
        public Rect TextRecognitionBubbleRect
        {
            // Reads as an all-zero rect until Window_Loaded has run and set the placed bounds.
            get
            {
                return this.bubbleRect;
            }
        }

        /// <summary>
        /// create a window that shows the recognition result
        /// </summary>
        /// <param name="recognizedText">the recognized text</param>
        /// <param name="fromPoint">where to display the window</param>
        /// <param name="parentRect">area that the window should not exceed</param>
        public TextRecognitionBubble(string recognizedText, Point fromPoint, Rect parentRect)
        {
            this.AddSkinnedResource("VellaNia", "Bubble",true);
            InitializeComponent();

            //the owner window is sometimes lost, so assign owner in the following way
			if (Application.Current != null)
				this.Owner = Application.Current.MainWindow;
			
            // The raw point is stored first; Window_Loaded shifts it later, once Width and Height
            // are known.
            Left = fromPoint.X;
            Top = fromPoint.Y;

            this.parentRect = parentRect;

            bubbleRect = new Rect(0,0,0,0);

            TranslateContents(recognizedText);
            // Must run after Left and Top are set, because the moving animations take their
            // initial From values from them.
            InitializeAnimation();
        }

        private void TranslateContents(string recognizedText)
        {
            textPrompt.Text = StringConstants.STR_INSERT_PROMPT;
            textRecognized.Text = recognizedText;

            LocalizationUtils utils = LocalizationUtils.GetInstance();
            // Both text blocks follow the current language direction, so right-to-left languages
            // read correctly in the prompt and the result.
            if (utils.CheckLangRtoL())
            {
                textPrompt.FlowDirection = FlowDirection.RightToLeft;
                textRecognized.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                textPrompt.FlowDirection = FlowDirection.LeftToRight;
                textRecognized.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        private void InitializeAnimation()
        {
            DoubleAnimation daX = new DoubleAnimation();
            daX.From = Left;
            Storyboard.SetTarget(daX, this);
            Storyboard.SetTargetProperty(daX, new PropertyPath(LeftProperty));

            DoubleAnimation daY = new DoubleAnimation();
            daY.From = Top;
            // Only the vertical animation signals completion; both axes get the same duration, so
            // its end marks the end of the slide and starts the fade.
            daY.Completed += moving_Completed;
            Storyboard.SetTarget(daY, this);
            Storyboard.SetTargetProperty(daY, new PropertyPath(TopProperty));

            _storyboardMoving = new Storyboard();
            _storyboardMoving.Children.Add(daX);
            _storyboardMoving.Children.Add(daY);

            DoubleAnimation da = new DoubleAnimation();
            da.From = 1;
            da.To = 0;
            // Fade-out lasts half a second, from fully opaque to transparent; its Completed
            // handler raises AnimationCompleted.
            da.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            da.Completed += animation_Completed;
            Storyboard.SetTarget(da, this);
            Storyboard.SetTargetProperty(da, new PropertyPath(OpacityProperty));

            _storyboardFadeOut = new Storyboard();
            _storyboardFadeOut.Children.Add(da);
        }

        /// <summary>
        /// Runs once the layout size is known, so Width and Height can be used to re-centre the
        /// window and keep it inside parentRect.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //adjust the position of the window to the top center of the given point
            Left -= (Width / 2 - closeImage.Width / 2);
            // Example: Width 200 and a close image 20 wide give Left -= 90; Height 100 gives Top
            // -= 50.
            Top -= (Height / 2);

            //move this window back inside the parent
            //if it goes beyond the parentRect
            bubbleRect = new Rect(Left, Top, Width, Height);
            // The edge tests use bubbleRect as taken before any adjustment; only Left and Top are
            // changed by the clamping.
            if (!parentRect.IsEmpty && !parentRect.Contains(bubbleRect))
            {
                if (bubbleRect.Right > parentRect.Right)
                {
                    Left = parentRect.Right - Width ;
                }
                // Checked after the right edge, so when the window is wider than parentRect its
                // left edge wins and lines up with parentRect.Left.
                if (bubbleRect.Left < parentRect.Left)
                {
                    Left = parentRect.Left ;
                }

                if (bubbleRect.Bottom > parentRect.Bottom)
                {
                    Top = parentRect.Bottom - Height ;
                }
                // Checked after the bottom edge, so a window taller than parentRect ends up with
                // its top aligned to parentRect.Top.
                if (bubbleRect.Top < parentRect.Top)
                {
                    Top = parentRect.Top;
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove lets the user reposition the bubble by holding the left button anywhere
                // that does not handle the press first.
                DragMove();
            }
        }

        private void CloseImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the routed MouseDown from bubbling further to parent
            // handlers.
            e.Handled = true;
            if (RecognitionCancelled != null)
            {
                RecognitionCancelled();
            }
        }

        /// <summary>
        /// The From values are read again here because Window_Loaded and dragging may have moved
        /// the window since the storyboard was built.
        /// </summary>
        public void AnimateToScreenPoint(Point toPoint)
        {
            //enable and disable the appropriate visual controls
            textPrompt.Visibility = Visibility.Collapsed;
            // Hidden keeps the space these elements take up, while the prompt is collapsed, so the
            // bubble shrinks to the recognized text.
            closeImage.Visibility = Visibility.Hidden;
            separatorArc.Visibility = Visibility.Hidden;

            //assign the right boundaries to storyboards
           (_storyboardMoving.Children[0] as DoubleAnimation).From = Left;
           (_storyboardMoving.Children[1] as DoubleAnimation).From = Top;
           (_storyboardMoving.Children[0] as DoubleAnimation).To = toPoint.X;
           (_storyboardMoving.Children[1] as DoubleAnimation).To = toPoint.Y - closeImage.Width / 2;

            // speed of animation: AnimationSpeedRatio (pixel/second), lasting at least one second
           double distance = Math.Sqrt((toPoint.X - Left) * (toPoint.X - Left) + (toPoint.Y - Top) * (toPoint.Y - Top));
           // Distance runs from the current Left/Top to toPoint. Example: 800 px gives 0.5 s,
           // raised to 1 s; 3200 px gives 2 s.
           double duration = distance / AnimationSpeedRatio;
            if (duration < 1)
            {
                duration = 1;
            }
           (_storyboardMoving.Children[0] as DoubleAnimation).Duration = new Duration(TimeSpan.FromSeconds(duration));
           (_storyboardMoving.Children[1] as DoubleAnimation).Duration = new Duration(TimeSpan.FromSeconds(duration));

            //Start Animation
            _storyboardMoving.Begin();
        }

        /// <summary>
        /// Chains the fade after the slide, so the window disappears only once it has reached the
        /// target point.
        /// </summary>
        private void moving_Completed(object sender, EventArgs e)
        {
            _storyboardFadeOut.Begin();
        }

        /// <summary>
        /// Final step of the sequence; the controller listens for it to inject the text and close
        /// the bubble.
        /// </summary>
        private void animation_Completed(object sender, EventArgs e)
        {
            if (AnimationCompleted != null)
            {
                AnimationCompleted();
            }
        }
    }
}
