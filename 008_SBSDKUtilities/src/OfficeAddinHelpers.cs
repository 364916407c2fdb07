using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using DraveZo;

namespace SBSDKUtilities
{
    /// <summary>
    /// An ink line the PowerPoint add-in turns into a slide shape: points in client pixels, their
    /// bounds, colour, thickness and dashes.
    /// </summary>
    public class Line
    {
        public List<System.Windows.Point> points = new List<System.Windows.Point>();
        public Rect bounds = Rect.Empty;
        public System.Drawing.Color color;
        public float thickness;
        public List<double> dashArray;
        public int Id;

        public Line(System.Drawing.Color color)
        {
            this.color = color;
        }

        public void AddPoint(System.Windows.Point p)
        {
            points.Add(p);
            bounds.Union(p);
        }

        public void AddPoints(IEnumerable<System.Windows.Point> pts)
        {
            foreach (System.Windows.Point p in pts)
            {
                AddPoint(p);
            }
        }
    }

    public class SwipeData
    {
        /// <summary>
        /// UP goes to the next slide, any other direction to the previous one.
        /// </summary>
        public enum SwipeDirection { UP, DOWN }
    }

    /// <summary>
    /// The window searched for by caption, and the top-level window found.
    /// </summary>
    public class EnumWindowData
    {
        public string caption;
        public IntPtr hWnd;
    }

    /// <summary>
    /// ClientToScreen and ScreenToClient, as DraveZo's NativeInteropMethods has them.
    /// </summary>
    public class GeometryHelper : NativeInteropMethods
    {
    }

    /// <summary>
    /// DraveZo's NativeInteropMethods (GetClassName, GetWindowText, ...) with the window
    /// enumeration taking the callback type the add-ins pass.
    /// </summary>
    public class WindowsInteropUtils : NativeInteropMethods
    {
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
        [DllImport("user32.dll")]
        public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);
    }

    /// <summary>
    /// The PowerPoint add-in's notice that it works with reduced functionality, and why. Placed
    /// where the caller sets Left and Top, unless it sets another StartPosition.
    /// </summary>
    public class ReducedFunctionalityDialog : Form
    {
        public enum ProblemType
        {
            NONE,
            PRESENTATION_IS_MARKED_AS_READ_ONLY,
            PRESENTATION_IS_MARKED_AS_FINAL,
            PRESENTATION_IS_MARKED_WITHOUT_INK,
            SLIDE_SHOW_IS_GREYED_OUT_ON_XP,
            SOFTWARE_IS_USED_NON_FULLSCREEN
        }

        public ReducedFunctionalityDialog(ProblemType problemType)
        {
            // Office without ink tools (and the slide show on XP) has no ink; an Office copy not
            // activated is told so.
            string text = StringConstants.STR_OFFICE_RF_OTHER;
            switch (problemType)
            {
                case ProblemType.PRESENTATION_IS_MARKED_AS_READ_ONLY:
                    text = StringConstants.STR_OFFICE_RF_READONLY;
                    break;
                case ProblemType.PRESENTATION_IS_MARKED_AS_FINAL:
                    text = StringConstants.STR_OFFICE_RF_FINAL;
                    break;
                case ProblemType.PRESENTATION_IS_MARKED_WITHOUT_INK:
                case ProblemType.SLIDE_SHOW_IS_GREYED_OUT_ON_XP:
                    text = StringConstants.STR_OFFICE_RF_NOMSINK;
                    break;
                case ProblemType.SOFTWARE_IS_USED_NON_FULLSCREEN:
                    text = StringConstants.STR_OFFICE_RF_ACTIVATION;
                    break;
            }
            Button ok = new Button { Text = StringConstants.STR_OK, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0), Padding = new Padding(12) });
            Controls.Add(ok);
            AcceptButton = ok;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.Manual;
            Text = StringConstants.STR_VELLEVIO;
        }
    }
}
