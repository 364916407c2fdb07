/*
 * Places a faint window over a given screen rect and reports each mouse press on it, in screen
 * coordinates, through MonitorWindowMouseDown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DraveZo;
using VellaNia.Tools;


namespace VellaNia
{
    public partial class MonitorWindow : Window
    {
        public event MonitorWindowMouseDownHandler MonitorWindowMouseDown;

        Rect m_rect = Rect.Empty;
        public Rect WindowRec
        {
            get { return m_rect; }
            set { m_rect = value; }
        }

        public MonitorWindow(Rect rect)
        {
            InitializeComponent();
            // The incoming rect goes through DPIUtils.DivideByDPI before it sets the window's
            // position and size.
            m_rect = DPIUtils.DivideByDPI(rect);
            SolidColorBrush initFill = new SolidColorBrush(Colors.LightSlateGray);
            // An opacity of 0.01 keeps the fill almost invisible while still painting a
            // background.
            initFill.Opacity = 0.01;
            ScreenWindow.Background = initFill;
            Top = m_rect.Top;
            Left = m_rect.Left;
            this.Width = m_rect.Width;
            this.Height = m_rect.Height;
        }

        /// <summary>
        /// When the user presses on the window, reports the screen position of the press
        /// through MonitorWindowMouseDown.
        /// </summary>
        /// <param name="e">mouse event arguments, used for the press position</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            System.Windows.Point pt1 = e.GetPosition(this);
            // Converts from window-relative to screen coordinates, so handlers need not know where
            // the window sits.
            System.Windows.Point pt = this.PointToScreen(pt1);
            if (MonitorWindowMouseDown != null)
            {
                MonitorWindowMouseDown(pt);
            }
        }
    }
}
