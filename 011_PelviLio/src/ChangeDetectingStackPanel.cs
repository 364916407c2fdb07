/*
 * Base panel for settings pages: a bindable IsChanged flag, false by default, marks unsaved edits,
 * and ApplyChanges, which pages override to persist their values, returns true by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelviLio
{
    public class ChangeDetectingStackPanel : StackPanel  
    {
        public static readonly DependencyProperty IsChangedProperty = DependencyProperty.Register("IsChanged", typeof(bool), typeof(ChangeDetectingStackPanel), new UIPropertyMetadata(false));

        public bool IsChanged
        {
            get { return (bool)GetValue(IsChangedProperty); }
            set { SetValue(IsChangedProperty, value); }
        }

        internal virtual bool ApplyChanges() { return true; }
    }
}
