using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace FenvoRo
{
    //This class represents a menu item that can be toggled between 'Highlighted' and 'Current' states
    //and also provides notification to other similar items when one of them is highlighted so they can update themselves
    //as appropriate.

    internal class ToggleMenuItem : MenuItem
    {
        //This delegate is used to signal that this menu item is being highlighted so all other similar 
        //menu items can update their state.
        private delegate void ToggleMenuItemHighlighted();
        /// <summary>
        /// The event is static, so every instance subscribes to one shared list and raising it
        /// reaches all ToggleMenuItems, including the one being highlighted.
        /// </summary>
        private static event ToggleMenuItemHighlighted OnToggleMenuItemHighlighted;

        //This dependency property is responsible for updating UI elements to indicate this is the current selection
        //(e.g. it does not actually change the 'IsHighlighted' state in any way)
        public static readonly DependencyProperty IsCurrentSelectionProperty = DependencyProperty.Register("IsCurrentSelection", typeof(bool), typeof(ToggleMenuItem), new PropertyMetadata(false, OnIsCurrentSelectionChanged));

        public ToggleMenuItem()
        {
            // Each constructed item adds a handler that is never removed here, so the static event
            // keeps every item reachable for the life of the process.
            OnToggleMenuItemHighlighted += new ToggleMenuItemHighlighted(ToggleMenuItem_OnToggleMenuItemHighlighted);

            //subscribe to highlight changes so we can broadcast a single event
            DependencyPropertyDescriptor dependencyPropertyDescriptor =
                    DependencyPropertyDescriptor.FromProperty(MenuItem.IsHighlightedProperty, typeof(ToggleMenuItem));

            // AddValueChanged through a DependencyPropertyDescriptor holds a reference to this
            // item, which also keeps it from being collected.
            dependencyPropertyDescriptor.AddValueChanged(this, (sender, args) =>
            {
                // Only a change to highlighted raises the broadcast; losing the highlight leaves
                // IsCurrentSelection as it was.
                if (IsHighlighted)
                {
                    if (OnToggleMenuItemHighlighted != null) { OnToggleMenuItemHighlighted(); }
                }
            });
        }

        /// <summary>
        /// Runs on every item, so once any item is highlighted, all items drop their
        /// current-selection mark.
        /// </summary>
        void ToggleMenuItem_OnToggleMenuItemHighlighted()
        {
            //set the 'IsCurrentSelection' to false to remove the 'current state' ui
            IsCurrentSelection = false;
        }

        public bool IsCurrentSelection
        {
            get { return (bool)GetValue(IsCurrentSelectionProperty); }
            set { SetValue(IsCurrentSelectionProperty, value); }
        }

        private static void OnIsCurrentSelectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        }
    }
}
