/*
 * Turns a clickable label into one entry of a mutually exclusive navigation list. Every instance
 * subscribes to the shared static SelectLabel event, and a click raises it, so each instance sets
 * IsChecked to whether it is the clicked one. SelectedNavigationLabelChanged then notifies outside
 * listeners. DisplayPanel holds the panel that an entry stands for.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelviLio
{
    public class NavigationLabel : ClickableLabel
    {
        public static event SelectLabelHandler SelectLabel;
        public static event SelectLabelHandler SelectedNavigationLabelChanged;
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(NavigationLabel), new UIPropertyMetadata(false));
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public static readonly DependencyProperty DisplayPanelProperty = DependencyProperty.Register("DisplayPanel", typeof(ChangeDetectingStackPanel), typeof(SettingsDialog), new UIPropertyMetadata(null));

        public ChangeDetectingStackPanel DisplayPanel
        {
            get { return (ChangeDetectingStackPanel)GetValue(DisplayPanelProperty); }
            set { SetValue(DisplayPanelProperty, value); }
        }

        public NavigationLabel()
        {
            // The subscription is static, so every label created takes part in each later
            // selection, whether or not it is shown.
            SelectLabel += NavigationLabel_SelectLabel;
        }

        private void NavigationLabel_SelectLabel(NavigationLabel selectedLabel)
        {
            IsChecked = (selectedLabel == this);
        }

        protected override void OnClick()
        {
            base.OnClick();
            // No null check is needed here because the constructor subscribed this instance.
            // Listeners of the second event see every label's IsChecked already updated.
            SelectLabel(this);
            if (SelectedNavigationLabelChanged != null)
            {
                SelectedNavigationLabelChanged(this);
            }
        }

        public delegate void SelectLabelHandler(NavigationLabel selectedLabel);
    }
}
