/*
 * Enables zoom-out only while the flag in values[0] is true and the zoom factor in values[1] is
 * above 0.01 (1%). A non-bool flag counts as false and a non-double zoom as 0. A null in either
 * slot, or a non-bool target, yields null.
 */
using System;
using System.Windows.Data;

namespace FenvoRo
{
    class ZoomDecreaseConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(bool))
            {
                if (values[0] != null && values[1] != null)
                {
                    bool show = (values[0] is bool) ? ((bool)values[0]) : false;
                    double zoom = (values[1] is double) ? (double)values[1] : (double)0;
                    return (show && ((zoom * 100.0d) > 1.0d));
                }
            }
            return null;
        }

        public object[] ConvertBack(object values, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion IMultiValueConverter Members
    }
}
