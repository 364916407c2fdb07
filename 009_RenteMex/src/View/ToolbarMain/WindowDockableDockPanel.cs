/*
 * Extends a DockPanel with two dependency properties, WindowDock (a Dock, Top by default) and
 * ToolbarRenderState (a ToolbarDisplayState, ToolbarActive by default), so markup, styles or
 * bindings can attach these values to the panel. The panel's own code never reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenteMex.View.ToolbarMain
{
    internal class WindowDockableDockPanel : DockPanel
    {
        /// WindowDockProperty
        public static readonly DependencyProperty WindowDockProperty =
            DependencyProperty.Register("WindowDock", typeof(Dock),
                                        typeof(WindowDockableDockPanel), new UIPropertyMetadata(Dock.Top));

        /// WindowDock
        public Dock WindowDock
        {
            // The wrappers only call GetValue and SetValue, so values applied through bindings or
            // styles go straight to the property system without passing through these accessors.
            get { return (Dock)GetValue(WindowDockProperty); }
            set { SetValue(WindowDockProperty, value); }
        }

        /// <summary>
        /// Any instance not given a value reports ToolbarActive from this metadata.
        /// </summary>
        public static readonly DependencyProperty ToolbarRenderStateProperty =
            DependencyProperty.Register("ToolbarRenderState", typeof(ToolbarDisplayState),
                                        typeof(WindowDockableDockPanel), new UIPropertyMetadata(ToolbarDisplayState.ToolbarActive));

        public ToolbarDisplayState ToolbarRenderState
        {
            get { return (ToolbarDisplayState)GetValue(ToolbarRenderStateProperty); }
            set { SetValue(ToolbarRenderStateProperty, value); }
        }
    }
}
