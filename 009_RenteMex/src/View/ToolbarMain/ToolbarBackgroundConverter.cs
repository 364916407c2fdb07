/*
 * Picks the toolbar background brush from a multi-binding that supplies orientation, dock side and
 * display state. Convert reads the values by runtime type rather than position. It then returns
 * one of the brushes assigned beforehand through the internal properties, chosen by display state
 * and then by dock side and orientation between the top and bottom variants. It converts only to
 * Brush and is one-way.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenteMex.View.ToolbarMain
{
    /// <summary>
    /// The background of the toolbar need to change a bit based on various states
    /// </summary>
    class ToolbarBackgroundConverter : IMultiValueConverter
    {
        /// <summary>
        /// These brushes are plain auto properties with no default value, so any left unassigned
        /// when a binding evaluates is null, and Convert returns that null.
        /// </summary>
        internal System.Windows.Media.Brush TopActive
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush BottomActive
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush LeftActive
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush RightActive
        {
            get;
            set;
        }
        
        internal System.Windows.Media.Brush TopDisabled
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush BottomDisabled
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush LeftDisabled
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush RightDisabled
        {
            get;
            set;
        }
        
        
        internal System.Windows.Media.Brush TopWarning
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush BottomWarning
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush LeftWarning
        {
            get;
            set;
        }
        internal System.Windows.Media.Brush RightWarning
        {
            get;
            set;
        }
        
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The target type must be exactly Brush; a target of SolidColorBrush, for example,
            // fails this test, as does a null values array, and both return null.
            if (targetType == typeof(Brush) && values != null)
            {
                bool      isVertical = false;
                Dock      dock = Dock.Top; // Defaults to Dock.Top
                ToolbarDisplayState activityState = ToolbarDisplayState.ToolbarActive; // Defaults to ToolbarActive
                // Values are matched by type, so their order in the binding does not matter. If
                // two values share a type the later one wins, and a type that is absent keeps its
                // default.
                foreach (Object o in values)
                {
                    if (o is bool)
                    {
                        isVertical = (bool)o;
                    }
                    else if (o is Dock)
                    {
                        dock = (Dock)o;
                    }
                    else if (o is ToolbarDisplayState)
                    {
                        activityState = (ToolbarDisplayState)o;
                    }
                }

                // Top and bottom variants swap when vertical. For example, Bottom dock with
                // horizontal gives BottomActive, and Bottom dock with vertical gives TopActive.
                // Left, Right and Top docks all take the default branch, so Left dock with
                // vertical gives BottomActive.
                if (activityState == ToolbarDisplayState.ToolbarActive)
                {
                    switch (dock)
                    {
                        case Dock.Bottom:
                            return isVertical ? TopActive : BottomActive;
                        default:
                            return isVertical ? BottomActive : TopActive;
                    }
                }
                else if (activityState == ToolbarDisplayState.ToolbarDisabled)
                {
                    switch (dock)
                    {
                        case Dock.Bottom:
                            return isVertical ? TopDisabled : BottomDisabled;
                        default:
                            return isVertical ? BottomDisabled : TopDisabled;
                    }
                }
                else if (activityState == ToolbarDisplayState.ToolbarWarning)
                {
                    switch (dock)
                    {
                        case Dock.Bottom:
                            return isVertical ? TopWarning : BottomWarning;
                        default:
                            return isVertical ? BottomWarning : TopWarning;
                    }
                }
            }
            // Reached for a display state outside the three handled ones, as well as for a wrong
            // target type or a null values array.
            return null;
        }
        
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // A brush cannot be mapped back to the three inputs, so only one-way bindings are
            // supported.
            throw new NotSupportedException();
        }
    }
}
