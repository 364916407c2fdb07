/*
 * Shows a short-lived, non-activating bubble that points at a spot beside an attached window. The
 * constructor takes the target point and arrow side, and stores the attached window's rectangle in
 * DPI-independent units. Once loaded, the bubble moves so its arrow meets that point and is
 * clamped horizontally inside the parent. It then gets WS_EX_NOACTIVATE and fades out over two
 * seconds after a two-second delay, closing when the fade ends. BringBubbleAboveWMP raises it just
 * above a target window; HWND is zero before Loaded and again after the bubble closes.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using DraveZo;
using System.Windows.Interop;

namespace MelvoLio
{
    /// <summary>
    /// Interaction logic for VideoNotificationBubble.xaml
    /// </summary>
    public partial class VideoNotificationBubble : Window
    {
        private const double WindowLeftAdjustment = 1.01;
        private const double WindowTopAdjustment = 0.5;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        /// <summary>
        /// Holds the attached window's rectangle divided by the DPI factors, to match the units of
        /// Left and Top. Example: a physical left of 500 at DPIX 1.25 becomes 400.
        /// </summary>
        private Rect _parentRect;

        private IntPtr _hwnd = IntPtr.Zero;
        public IntPtr HWND
        {
            get { return _hwnd; }
        }
        private Dock _dock = Dock.Top;
        private readonly IntPtr _hWndAttached = IntPtr.Zero;
        
        private readonly INativeInterop _nativeInterop;

        /// <summary>
        /// ptLocation is where the arrow should point. It is only a starting position;
        /// Bubble_Loaded shifts it once the real size is known.
        /// </summary>
        public VideoNotificationBubble(Point ptLocation, Dock dock, IntPtr hWndAttached, INativeInterop nativeInterop, bool bShowBubbleArrow = true)
        {
            this.AddSkinnedResource("VellaNia", "Bubble", true);

            InitializeComponent();

            _nativeInterop= nativeInterop;

            Left = ptLocation.X;
            Top = ptLocation.Y;
            _hWndAttached = hWndAttached;
            _dock = dock;

            
            Rect rectParent = NativeInteropHelpers.GetWindowRectEx(_hWndAttached, _nativeInterop);
            _parentRect = new Rect((rectParent.Left / DPIUtils.DPIX), (rectParent.Top / DPIUtils.DPIY), (rectParent.Width / DPIUtils.DPIX), (rectParent.Height / DPIUtils.DPIY));

            DockPanel.SetDock(Arrow, _dock);

            // With the arrow hidden, a small margin on the docked side replaces it.
            if (!bShowBubbleArrow)
            {
                Arrow.Visibility = System.Windows.Visibility.Collapsed;
                switch (dock)
                {
                    case Dock.Top:
                        VideoBubbleWindow.Margin = new Thickness(0, 1, 0, 0);
                        break;
                    case Dock.Bottom:
                        VideoBubbleWindow.Margin = new Thickness(0, 0, 0, 4);
                        break;
                    case Dock.Left:
                        VideoBubbleWindow.Margin = new Thickness(1, 0, 0, 0);
                        break;
                    case Dock.Right:
                        VideoBubbleWindow.Margin = new Thickness(0, 0, 1, 0);
                        break;
                }
            }
            TranslateContents();
        }

        private void TranslateContents()
        {
            FlowDirection = LocalizationUtils.GetInstance().CheckLangRtoL() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            textNoti.Text = StringConstants.STR_VIDEO_NOTIFICATION;
        }



        /// <summary>
        /// This runs after layout, so ActualWidth and ActualHeight are real here. Example: Dock.Top
        /// with Left 500 and ActualWidth 200 gives 500 − 100 + 1.01 = 401.01. Dock.Left changes
        /// only Top, since the arrow is on the left edge at the point.
        /// </summary>
        private void Bubble_Loaded(object sender, RoutedEventArgs e)
        {
            double degree = 0;

            switch (_dock)
            {
                case Dock.Left:

                    Top = Top - ActualHeight / 2 - WindowTopAdjustment;
                    degree = 270;
                    break;

                case Dock.Right:

                    Left = Left - ActualWidth + borderBubble.Margin.Right;
                    Top = Top - ActualHeight / 2 + WindowTopAdjustment;
                    Arrow.Margin = new Thickness(0 - borderBubble.Margin.Right, 0, 0, 0);
                    degree = 90;
                    break;

                case Dock.Top:

                    Left = Left - ActualWidth / 2 + WindowLeftAdjustment;
                    break;

                case Dock.Bottom:

                    Left = Left - ActualWidth / 2 + WindowLeftAdjustment;
                    Top = Top - ActualHeight + borderBubble.Margin.Bottom + 1;
                    Arrow.Margin = new Thickness(0, 0 - borderBubble.Margin.Bottom - 0.6, 0, 0);
                    degree = 180;
                    break;
            }

            // Rotates the arrow about its own centre; Dock.Top keeps 0 degrees.
            Arrow.RenderTransform = new RotateTransform(degree, Arrow.ActualWidth / 2, Arrow.ActualHeight / 2);

            Rect windowRect = new Rect(Left, Top, Width, Height);

            // Only horizontal overflow is corrected. When the bubble moves, the arrow margin moves
            // by the same amount the other way, so the arrow still points at the original spot.
            // Example: parent right 1000, bubble left 900, width 200 gives Left = 800 and shifts
            // the arrow right by 100.
            if (!_parentRect.IsEmpty && !_parentRect.Contains(windowRect))
            {
                // adjust our view to be within the parent
                double deltaAdjustment = 0;
                if (windowRect.Right > _parentRect.Right)
                {
                    Left = _parentRect.Right - Width;
                    deltaAdjustment = windowRect.Right - _parentRect.Right;
                    Arrow.Margin = new Thickness(Arrow.Margin.Left + deltaAdjustment, Arrow.Margin.Top, Arrow.Margin.Right - deltaAdjustment, Arrow.Margin.Bottom);
                }

                if (windowRect.Left < _parentRect.Left)
                {
                    Left = _parentRect.Left;
                    deltaAdjustment = _parentRect.Left - windowRect.Left;
                    Arrow.Margin = new Thickness(Arrow.Margin.Left - deltaAdjustment, Arrow.Margin.Top, Arrow.Margin.Right + deltaAdjustment, Arrow.Margin.Bottom);
                }
            }
        
            // The handle exists only after the window has loaded, which is why HWND stays zero
            // until now.
            _hwnd = new WindowInteropHelper(this).Handle;

            // Adds WS_EX_NOACTIVATE to the existing extended styles, so the bubble does not take
            // activation from the window beneath it.
            NativeInteropMethods.SetWindowLong(_hwnd, NativeInteropMethods.GWL_EXSTYLE, NativeInteropMethods.GetWindowLong(_hwnd, NativeInteropMethods.GWL_EXSTYLE) | WS_EX_NOACTIVATE);

            // Fades from the current opacity to 0 over two seconds, starting after a two-second
            // delay; the Completed handler then closes the bubble.
            System.Windows.Media.Animation.DoubleAnimation opacityAnimation = new System.Windows.Media.Animation.DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(2.0)));
            opacityAnimation.BeginTime = TimeSpan.FromSeconds(2.0);
            opacityAnimation.Completed += new EventHandler(opacityAnimation_Completed);
            this.BeginAnimation(OpacityProperty, opacityAnimation);
        }

        /// <summary>
        /// Walks at most 5 windows upward from hWndBelow. The walk continues only while each window
        /// passed has a class name containing "VelleVio.exe", so the answer is true only when
        /// hWndAbove is separated from hWndBelow by this program's own windows.
        /// </summary>
        public bool IsWindowAboveOther(IntPtr hWndAbove, IntPtr hWndBelow)
        {
            bool bIsAbove = false;
            int nCount = 0;
            IntPtr nextWinPtr = hWndBelow;
            string strClassName = "VelleVio.exe";
            // strClassName starts as the marker, so the first step always runs. If GetClassName
            // throws, the previous name is kept and the walk goes on.
            while (nCount < 5 && strClassName.Contains("VelleVio.exe"))
            {
                nCount++;
                // GW_HWNDPREV steps to the window just above in the z-order.
                nextWinPtr = _nativeInterop.GetWindow(nextWinPtr, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);

                if (nextWinPtr == hWndAbove)
                {
                    bIsAbove = true;
                    break;
                }

                try
                {
                    StringBuilder bufferSB = new StringBuilder(128);
                    _nativeInterop.GetClassName(nextWinPtr, bufferSB, 128);

                    strClassName = bufferSB.ToString();
                }
                catch (Exception)
                {
                    //continue to get next window.
                }
            }
            return bIsAbove;
        }

        /// <summary>
        /// Nothing happens once _hwnd is zero, either before Loaded or after the bubble has closed.
        /// </summary>
        public void BringBubbleAboveWMP(IntPtr hWndTarget)
        {
            IntPtr hWb = _hwnd;
            if (hWb != IntPtr.Zero)
            {
                // When the attached window passes IsWMP12Window, up to 15 windows above it are
                // scanned. The highest passing child of the attached window becomes the target
                // instead of hWndTarget.
                if (NativeInteropHelpers.IsWMP12Window(_hWndAttached, _nativeInterop))
                {
                    IntPtr hWndTemp = _hWndAttached;

                    for (int i = 0; i < 15; i++)
                    {
                        hWndTemp = _nativeInterop.GetWindow(hWndTemp, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);

                        if (NativeInteropHelpers.IsWMP12Window(hWndTemp, _nativeInterop) && _nativeInterop.GetParent(hWndTemp) == _hWndAttached)
                        {
                            hWndTarget = hWndTemp;
                        }
                    }
                }

                // The window directly above the target in the z-order
                IntPtr hWb_Prev = _nativeInterop.GetWindow(hWndTarget, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);

                bool updateZOrder = false;
                if (!updateZOrder)
                    updateZOrder = !IsWindowAboveOther(hWb, hWndTarget);

                if (updateZOrder)
                {
                    NativeInteropMethods.SetWindowPosFlags NoMoveNoSizeZOrderActive = NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE | NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE | NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE;
                    NoMoveNoSizeZOrderActive |= NativeInteropMethods.SetWindowPosFlags.SWP_SHOWWINDOW;

                    // SetWindowPos puts the bubble just below hWb_Prev, which is directly above
                    // the target. The flags keep its position and size, avoid activation and make
                    // sure it is shown.
                    _nativeInterop.SetWindowPos(hWb, hWb_Prev, 0, 0, 0, 0, NoMoveNoSizeZOrderActive);
                }
            }
        }

        // Mouse event for invisible bubble
        private void Bubble_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing _hwnd before Close stops HWND readers and BringBubbleAboveWMP from using a
            // closed window.
            _hwnd = IntPtr.Zero;
            Close();
        }

        private void opacityAnimation_Completed(object sender, EventArgs e)
        {
            _hwnd = IntPtr.Zero;
            Close();
        }
    }
}
