using System.Windows;
using System.Windows.Controls;

namespace FenvoRo
{
    //This class represents a combo box item that can be toggled between 'Selected' and 'Unselected' states
    //similar to the implementation of ToggleMenuItem.

    internal class ToggleComboBoxItem : ComboBoxItem
    {
        //This dependency property is responsible for updating UI elements to indicate this is the current selection
        //(e.g. it does not actually change the 'IsHighlighted' state in any way)
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToggleComboBoxItem), new PropertyMetadata(false, OnIsCheckedChanged));

        /// <summary>
        /// Separate from ComboBoxItem.IsSelected; it only carries a visual mark, and there is no
        /// broadcast, so clearing other items is up to the caller.
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Empty callback; setting IsChecked has no effect beyond the property value itself.
        /// </summary>
        private static void OnIsCheckedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        }
    }
}
