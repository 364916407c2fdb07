/*
 * Wraps a WPF context menu (LeftClickMenu) and the button (contextMenuBtn) that toggles it. The
 * constructor localizes the headers and font, then subscribes the control to its own
 * ExecuteCommand event, so a menu item click raises that event with the item's Tag and the command
 * is passed on to the injected IContextMenuHandlerSource. When a handler source is present, it
 * decides which items are enabled and where the menu opens. Callers pass global mouse-down screen
 * points to GlobalMouseDown, which closes the menu on outside clicks and records clicks on the
 * convert-to-text item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for ContextMenuControl.xaml
    /// </summary>
    public partial class ContextMenuControl : UserControl
    {

#region Event Handlers

        /// <summary>
        /// Raised by MenuItem_Click with the clicked item's Tag. The control is always one of its
        /// own subscribers, so any other subscriber runs alongside the handler-source call.
        /// </summary>
        public delegate void ExecuteCommandHandler(string commandId);
        public event ExecuteCommandHandler ExecuteCommand;

        /// <summary>
        /// May be null. Every method that uses it checks for null and falls back to default
        /// behaviour.
        /// </summary>
        public IContextMenuHandlerSource ContextMenuHandlerSource { get; set; }

#endregion

#region Members

        /// <summary>
        /// Screen point of the last mouse-down that landed on ConvertToTextMenuItem. It stays (0,0)
        /// until GlobalMouseDown records one and is read through
        /// GetInsertAsTextMenuItemClickPosition.
        /// </summary>
        private Point ptConvertToTextMenuClick = new Point(0, 0);

#endregion

#region Constructors

        /// <summary>
        /// Create a new instance of the context-menu control, translate its contents and
        /// subscribe it to its own ExecuteCommand event.
        /// </summary>
        public ContextMenuControl(IContextMenuHandlerSource contextMenuHandlerSource)
        {
            ContextMenuHandlerSource = contextMenuHandlerSource; 
            InitializeComponent();
            TranslateContents();

            // Subscribe self to handle ExecuteCommand event
            this.ExecuteCommand += new ExecuteCommandHandler(_contextMenu_ExecuteCommand);
        }

        /// <summary>
        /// Translates the strings displayed in the context menu
        /// </summary>
        private void TranslateContents()
        {
            // Translate the file menu items
            LocalizationUtils localizationUtils = LocalizationUtils.GetInstance();

            // set the Font to align with the UI strings
            switch (localizationUtils.GetLocale()) 
            {
                // Locales not listed here keep the inherited FontFamily.
                case "zh_TW":
                    FontFamily = new FontFamily("MingLiu");
                    break;
                case "zh_CN":
                    FontFamily = new FontFamily("SimSun");
                    break;
                case "ja":
                    FontFamily = new FontFamily("MS Gothic");
                    break;
                case "ko":
                    FontFamily = new FontFamily("Gulium");
                    break;
            }

            CopyMenuItem.Header = StringConstants.STR_COPY;
            CutMenuItem.Header = StringConstants.STR_CUT;
            DeleteMenuItem.Header = StringConstants.STR_DELETE;
            ConvertToTextMenuItem.Header = StringConstants.STR_CONVERT_TO_TEXT;
            SelectAllMenuItem.Header = StringConstants.STR_SELECTALL;
            DeselectAllMenuItem.Header = StringConstants.STR_DESELECTALL;
            MarqueeSelectMenuItem.Header = StringConstants.STR_CONTEXT_SELECTMULTIPLE;

            // Layout if RtoL
            if (localizationUtils.CheckLangRtoL())
            {
                // Only the menu's flow direction is switched. The control itself keeps its own.
                LeftClickMenu.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                LeftClickMenu.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

            // Forces a layout pass so the new font and headers are measured straight away.
            this.UpdateLayout();
        }

#endregion

#region Context Menu related methods

        /// <summary>
        /// Display the context menu, or dismiss it if it's already displayed.
        /// </summary>
        internal void Button_Click(object sender, RoutedEventArgs e)
        {
            // Uses IsVisible to toggle, so a second button click closes an open menu instead of
            // reopening it.
            if (LeftClickMenu.IsVisible)
            {
                DismissContextMenu();
            }
            else
            {
                DisplayContextMenu();
            }
        }

        /// <summary>
        /// Unlike Button_Click, this refreshes each menu item's enabled state before opening. It
        /// always opens the menu and never toggles it.
        /// </summary>
        internal void ShowContextMenu()
        {
            if (ContextMenuHandlerSource != null)
            {
	            // Each MenuItem is enabled according to CanExecuteCommand with its Tag. A Tag that
	            // is not a string is passed as null, and entries that are not MenuItems are left
	            // untouched.
	            foreach (var item in LeftClickMenu.Items)
	            {
	                if (item is MenuItem)
	                {
	                    if (item is Separator)
	                    {
	                        (item as MenuItem).IsEnabled = true;
	                    }
	                    else
	                    {
                            (item as MenuItem).IsEnabled = ContextMenuHandlerSource.CanExecuteCommand((item as MenuItem).Tag as string);
	                    }
	                }
	            }
            }

            DisplayContextMenu();
        }

        /// <summary>
        /// Causes the context menu to disappear.
        /// </summary>
        private void DismissContextMenu()
        {
            LeftClickMenu.IsOpen = false;
        }

        /// <summary>
        /// Makes the context menu appear just below the button.
        /// </summary>
        private void DisplayContextMenu()
        {
            // Default position: the button's left edge, one control height below the button's top.
            Point screenPoint = contextMenuBtn.PointToScreen(new Point(0, this.Height));

            if (ContextMenuHandlerSource != null)
            {
                bool bShouldOffsetY = false;
                // PointToScreen gives device pixels, so the button's size is scaled by
                // DPIUtils.DPIX and DPIY to put the rectangle in the same units.
                Rect button = new Rect(
                    contextMenuBtn.PointToScreen(new Point(0.0, 0.0)), new Size(contextMenuBtn.ActualWidth * DPIUtils.DPIX, contextMenuBtn.ActualHeight * DPIUtils.DPIY));

                Size menusize = new Size(LeftClickMenu.ActualWidth * DPIUtils.DPIX, LeftClickMenu.ActualHeight * DPIUtils.DPIY);
                // The handler source chooses the top-left corner. The returned bShouldOffsetY is
                // not used here.
                screenPoint = ContextMenuHandlerSource.GetTopLeftPosition(button, menusize, out bShouldOffsetY);
            }

            LeftClickMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            // A position from the handler source is used as it is. The default position is divided
            // by the DPI factor to turn device pixels back into offsets, for example a screen X of
            // 300 at DPIX 1.5 gives an offset of 200.
            LeftClickMenu.HorizontalOffset = ContextMenuHandlerSource != null ? screenPoint.X : screenPoint.X / DPIUtils.DPIX;
            LeftClickMenu.VerticalOffset = ContextMenuHandlerSource != null ? screenPoint.Y : screenPoint.Y / DPIUtils.DPIY;
            LeftClickMenu.IsOpen = true;
        }

#endregion

#region Public methods

        private void _contextMenu_ExecuteCommand(string commandId)
        {
            if (ContextMenuHandlerSource != null)
            {
                // Forwards the command id, which may be null, to the handler source's
                // ExcecuteCommand member.
                ContextMenuHandlerSource.ExcecuteCommand(commandId);
            }
        }

        internal Point GetInsertAsTextMenuItemClickPosition()
        {
            return ptConvertToTextMenuClick;
        }

        /// <summary>
        /// Expects a point in screen coordinates. The menu is closed only when the point hits
        /// neither the menu nor this control, so clicks on the button are left to Button_Click.
        /// </summary>
        internal void GlobalMouseDown(System.Windows.Point pt)
        {
            if (LeftClickMenu.IsVisible)
            {
                if (LeftClickMenu.InputHitTest(LeftClickMenu.PointFromScreen(pt)) == null)
                {
                    if (this.InputHitTest(this.PointFromScreen(pt)) == null)
                        DismissContextMenu();
                }
                else
                {
                    if (ConvertToTextMenuItem.InputHitTest(ConvertToTextMenuItem.PointFromScreen(pt)) != null)
                        ptConvertToTextMenuClick = new Point(pt.X, pt.Y);
                }
            }
        }

        /// <summary>
        /// Returns true only while the menu is visible and the screen point hits one of its
        /// elements.
        /// </summary>
        internal bool ContextMenuHitTest(System.Windows.Point pt)
        {
            if (LeftClickMenu.IsVisible)
            {
                if (LeftClickMenu.InputHitTest(LeftClickMenu.PointFromScreen(pt)) != null)
                {
                    return true;
                }
            }

            return false;
        }
#endregion

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem)
            {
                if (ExecuteCommand != null)
                {
                    ExecuteCommand((sender as MenuItem).Tag as string);
                }
            }

            // Runs even when the sender is not a MenuItem or nothing is subscribed, so every click
            // closes the menu.
            DismissContextMenu();
        }
    }
}
