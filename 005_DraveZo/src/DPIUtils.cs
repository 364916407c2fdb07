/*
 * Keeps the display's scale factors relative to 96 DPI in two static fields and uses them to
 * convert points, rectangle positions and stylus point collections between device pixels and
 * device-independent units. The factors come from the screen's device context through GDI, or from
 * the device transform of a WPF visual. One of the Init overloads must run before the conversions
 * reflect the display; until then both factors are 1 and every conversion returns its input
 * coordinates unchanged. Each Init finishes by calling SetToolbarOffset, which depends on the
 * factors just stored.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace DraveZo
{
    /// <summary>
    /// Default IDPISource. It reads the matrix WPF uses to map device-independent units to device
    /// pixels for the visual's presentation source. Init(Visual, ...) falls back to it when no
    /// source is passed.
    /// </summary>
    internal class DPISourceImpl : IDPISource
    {
        public Matrix GetDPIForVisual(Visual visual)
        {
            try
            {
                // PresentationSource.FromVisual returns null when the visual isn't connected to a
                // presentation source, for example before it is shown. The resulting exception is
                // caught below.
                return System.Windows.PresentationSource.FromVisual(visual).CompositionTarget.TransformToDevice;
            }
            catch (System.Exception)
            {
                // Identity has M11 = M22 = 1, so a failed lookup reads as plain 96 DPI scaling.
                return Matrix.Identity;
            }
        }
    }

    public class DPIUtils
    {
	    [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// GetDeviceCaps indexes for logical pixels per inch across the screen's width and height.
        /// </summary>
        private static readonly int LOGPIXELSX = 88;
        private static readonly int LOGPIXELSY = 90;

        /// <summary>
        /// Scale factors where 1 means 96 DPI. Starting at 1 makes conversions pass-through until
        /// Init runs.
        /// </summary>
        private static double _dpiX = 1;
        private static double _dpiY = 1;

        public static void Init()
        {
            // A zero window handle gives the device context for the whole screen, which is
            // released once both values are read. Example: 144 pixels per inch gives 144 / 96 =
            // 1.5.
            IntPtr screen = GetDC(IntPtr.Zero);
            int dpiScrX = GetDeviceCaps(screen, LOGPIXELSX);
            int dpiScrY = GetDeviceCaps(screen, LOGPIXELSY);
            _dpiX = dpiScrX / 96.0;
            _dpiY = dpiScrY / 96.0;
            ReleaseDC(IntPtr.Zero, screen);
            SetToolbarOffset();
        }

        public static void Init(System.Windows.Media.Visual visual, IDPISource dpiSource = null)
        {
            if (dpiSource == null)
            {
                dpiSource = new DPISourceImpl();
            }
            System.Windows.Media.Matrix matrix = dpiSource.GetDPIForVisual(visual);
            // M11 and M22 are the x and y scale parts of the device transform; at 150% scaling
            // both are 1.5.
            _dpiX = matrix.M11;
            _dpiY = matrix.M22;
            SetToolbarOffset();
        }

        public static void SetToolbarOffset()
        {
            // The caption button width is read from the system at call time, so the result depends
            // on the current window metrics as well as the stored factors.
            System.Drawing.Size captionButtonSize = System.Windows.Forms.SystemInformation.CaptionButtonSize;

            const double DPILargerDisplay = 1.5;
            const double RenteMexDefaultOffsetX = 320.0;
            // For this much larger DPI display, typical caption button width is 64
            // For Apps, this was compatible with toolbar default offset 345
            // For VelleVio, this was better at toolbar default offset 365
            const double RenteMexDefaultOffsetX_Enlarged = 345.0;
            const int DPILargerCaptionButtonWidth_SwitchedFromSmaller = 64;

            // for 100, 125, 150 zoom
            // Actual distance from right = 321 when loaded from registry.
            // Actual distance from right = 320 when switching DPI.
            // Not sure why.
            // Probably some side effect of WPF default behaviour when DPI changes.
            if (_dpiX == DPILargerDisplay && _dpiY == DPILargerDisplay &&
                captionButtonSize.Width == DPILargerCaptionButtonWidth_SwitchedFromSmaller)
            {
                // This switch happens only when both factors are exactly 1.5 and the caption
                // button is 64 wide. Any other combination keeps the current value, and nothing in
                // this class sets it back to 320.
                _dpiRenteMexDefaultOffsetX = RenteMexDefaultOffsetX_Enlarged;
            }

        }

        public static double DPIX { get { return _dpiX; } }
        public static double DPIY { get { return _dpiY; } }

        /// <summary>
        /// Starts at 320, the same as the non-enlarged constant; only SetToolbarOffset changes it.
        /// </summary>
        private static double _dpiRenteMexDefaultOffsetX = 320;

        public static double DPIRenteMexDefaultOffsetX { get { return _dpiRenteMexDefaultOffsetX; } }

        /// <summary>
        /// Device pixels to device-independent units: at factor 1.5, (300, 150) becomes (200, 100).
        /// </summary>
        public static System.Windows.Point DivideByDPI(System.Windows.Point p)
        {
            return new System.Windows.Point(p.X / DPIX, p.Y / DPIY);
        }

        public static System.Windows.Rect DivideByDPI(System.Windows.Rect r)
        {
            // Only the top-left corner is scaled; width and height pass through unchanged.
            return new System.Windows.Rect(r.Left / DPIX, r.Top / DPIY, r.Width, r.Height);
        }

        public static System.Windows.Input.StylusPointCollection DivideByDPI(System.Windows.Input.StylusPointCollection coll)
        {
            // Builds a new collection and leaves coll as it is; a null input yields an empty
            // collection. Only X and Y are carried over, so each new point gets the StylusPoint
            // constructor's default pressure.
            System.Windows.Input.StylusPointCollection spc = new System.Windows.Input.StylusPointCollection();

            if (coll != null)
            {
                foreach (System.Windows.Input.StylusPoint p in coll)
                {
                    spc.Add(new System.Windows.Input.StylusPoint(p.X / DPIX, p.Y / DPIY));
                }
            }

            return spc;
        }

        /// <summary>
        /// Inverse of the stylus DivideByDPI: at factor 1.5, (200, 100) becomes (300, 150).
        /// </summary>
        public static System.Windows.Input.StylusPointCollection MultiplyByDPI(System.Windows.Input.StylusPointCollection coll)
        {
            System.Windows.Input.StylusPointCollection spc = new System.Windows.Input.StylusPointCollection();

            if (coll != null)
            {
                foreach (System.Windows.Input.StylusPoint p in coll)
                {
                    spc.Add(new System.Windows.Input.StylusPoint(p.X * DPIX, p.Y * DPIY));
                }
            }

            return spc;
        }
    }
}
