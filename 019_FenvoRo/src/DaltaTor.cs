namespace FenvoRo
{
    /// <summary>
    /// A collection of constants used throughout the library
    /// </summary>
    public class DaltaTor
    {
        /// <summary>
        /// Members are zoom percentages, so the integer value of each step is the percent shown.
        /// ZMin and ZMax alias the ends, and AllowedZoom reads its bounds from them.
        /// </summary>
        public enum ZoomSteps
        {
            ZMin = Z1, 
            Z1 = 1,
            Z3 = 3,
            Z5 = 5,
            Z10 = 10, 
            Z25 = 25,
            Z50 = 50,
            Z75 = 75,
            Z100 = 100,
            Z125 = 125,
            Z150 = 150,
            Z200 = 200,
            Z300 = 300,
            Z400 = 400,
            Z500 = 500,
            Z1000 = 1000,
            Z2000 = 2000,
            Z3000 = 3000,
            Z4000 = 4000,
            ZMax = Z4000,
        }

        /// <summary>
        /// Zoom value for AutoFit option, that is 0.
        /// </summary>
        public const double DefaultZoomValue = 0.0;

        /// <summary>
        /// Zoom values that the zoombox offers are 1 to 4000. 
        /// </summary>
        /// <param name="zoom">The zoom value.</param>
        /// <returns>True or false.</returns>
        public static bool AllowedZoom(double zoom)
        {
            // Both bounds are inclusive, so 1 and 4000 pass while DefaultZoomValue (0) fails.
            // Non-step values such as 33.3 still pass.
            return zoom >= (double)ZoomSteps.ZMin && zoom <= (double)ZoomSteps.ZMax;
        }

        // Highlighter constants (SB metadata stores colors in ARGB format).
        public const int HighlighterAlpha = 80;
        /// <summary>
        /// Opacity as a fraction from 0 to 1, kept apart from the ARGB alpha above.
        /// </summary>
        public const double HighlighterOpacity = 0.3;      // used for backward compat
    }
}
