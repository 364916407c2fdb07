/*
 * Converts a ToolbarDisplayState to a nullable bool for binding, true only for ToolbarDisabled,
 * and converts it back. A string parameter "Invert" swaps the result in both directions.
 */
using System;
using System.Windows.Data;

using RenteMex.View.ToolbarMain;

namespace RenteMex.View.ToolbarMenu
{
    class ToolbarStateToBoolConverter : IValueConverter
{
	public object Convert(object value, Type targetType,
		object parameter, System.Globalization.CultureInfo culture)
	{
		// Any other target type or value gives null. ToolbarActive and ToolbarWarning both map to
		// false, or to true with Invert.
		if ((targetType == typeof(System.Nullable<System.Boolean>)) &&
			(value != null) && (value is ToolbarDisplayState))
		{
			bool bInvert = ((null != parameter) && (parameter is string) && ((string)parameter == "Invert"));
			if ((ToolbarDisplayState)value == ToolbarDisplayState.ToolbarDisabled)
				return !bInvert;
			else
				return bInvert;

		}
		return null;
	}

	public object ConvertBack(object value, Type targetType,
		object parameter, System.Globalization.CultureInfo culture)
	{
		// true maps to ToolbarDisabled and false to ToolbarActive, swapped by Invert. A null or
		// non-bool value gives ToolbarActive, so ToolbarWarning is never produced.
		if (targetType == typeof(ToolbarDisplayState))
			{
			bool bInvert = ((null != parameter) && (parameter is string) && ((string)parameter == "Invert"));
			if ((value != null) && (value is bool))
				{
				if ((bool)value)
					return (bInvert ? ToolbarDisplayState.ToolbarActive : ToolbarDisplayState.ToolbarDisabled);
				else
					return (bInvert ? ToolbarDisplayState.ToolbarDisabled : ToolbarDisplayState.ToolbarActive);
				}
			else
				return ToolbarDisplayState.ToolbarActive;
		}
		return null;
    }
}
}
