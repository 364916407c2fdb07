/*
 * Multi-value converter that sizes a TextBlock: values[0] is the available width as a double and
 * values[1] the TextBlock itself. A fixed 55 units are reserved from the width. It returns NaN so
 * the block auto-sizes when its text fits on one line within what is left, and otherwise returns
 * that reduced width. ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Drawing;

namespace PelviLio
{
    public class WidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
                          object parameter, System.Globalization.CultureInfo culture)
        {
            double maxWidth = (double)values[0];
            TextBlock strObj = values[1] as TextBlock;

            double actualWidth = strObj.ActualWidth;
            double actualHeight = strObj.ActualHeight;
            string fontFamily = strObj.FontFamily.ToString();
            double pix = strObj.FontSize;
            string theText = strObj.Text;

            // Measures with GDI+ at the block's font size in pixels and regular style, so the
            // TextBlock's weight and style are not considered; the 1x1 bitmap only supplies a
            // Graphics to measure with.
            System.Drawing.Font font = new System.Drawing.Font(fontFamily, (float)pix, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);

            System.Drawing.SizeF fStringSize;
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1))
            using (Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                fStringSize = graphics.MeasureString(theText, font);
            }

            // The block counts as single-line when its rendered height is no taller than one
            // measured line.
            bool bSingleLine = (actualHeight <= fStringSize.Height);

            // If the string is single line, and takes less then maxlength, then return width = NaN, the TBlock will auto-adjust
            const double iImageWidth = 55.0;
            // Example: maxWidth 300 becomes 245; a single-line block 200 wide returns NaN, and one
            // 260 wide or spanning two lines returns 245.
            maxWidth -= iImageWidth;
            if ((bSingleLine) && (actualWidth < maxWidth))
            {
                return double.NaN;
            }
            else
                return maxWidth;
        }

        public object[] ConvertBack(object value, Type[] targetType,
                                    object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        } 
    }
}
