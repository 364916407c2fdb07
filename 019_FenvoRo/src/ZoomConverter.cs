/*
 * Turns a zoom factor into either a font size or a percentage string, chosen by the binding's
 * target type, using the current culture's P0 format. The font size is 9 when the formatted text,
 * spaces included, is longer than six characters, and 11 otherwise. For example, 1.5 formatting as
 * "150 %" (5 chars) gives 11, while 123.45 formatting as "12,345 %" gives 9.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;

namespace FenvoRo
{
    /// <summary>
    /// Special converter for the zoom control which allows for dynamic scaling of the
    /// control based on the string length
    /// </summary>
    class ZoomConverter : IValueConverter
    {
        const int MaxStrLen12pt = 6;

        private static TextBox _zoomTextBox;
        public static TextBox ZoomTextBox
        {
            set
            {
                _zoomTextBox = value;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(double))
            {
                string zoomStr = string.Format("{0:P0}", (double)value);

                if (zoomStr.Length > MaxStrLen12pt)
                {
                    return 9.0;
                }
                else
                {
                    return 11.0;
                }
            }
            else if (targetType == typeof(string))
            {
                if (_zoomTextBox != null)
                {
                    // Each string conversion also selects all text in the registered box, if one
                    // was set.
                    _zoomTextBox.SelectAll();
                }
                return (string.Format("{0:P0}", (double)value) ?? string.Empty).Replace(" ", string.Empty);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

}
