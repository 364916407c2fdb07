using System.Windows;

using DraveZo;
using DraleRix;
using TorneNex;

using ObtaDor;

namespace VelleVioOverlayBase
{
    /// <summary>
    /// This callback delegate reports a visibility state to the consumer.
    /// </summary>
    /// <param name="visible">The visibility state.</param>
    public delegate void VisibilityCallback( bool visible );

    /// <summary>
    /// The Overlay interface.  All overlays will implment this.
    /// </summary>
    public interface IOverlay
    {
        /// <summary>
        /// Get the OverlayInfo
        /// </summary>
        /// <returns></returns>
        OverlayInfo GetOverlayInfo();

        /// <summary>
        /// Creates an instance of an overlay suitable for the given window handle and process
        /// info
        /// </summary>
        /// <param name="helper">The OverlayHelper</param>
        /// <param name="processInfo">The process info instance</param>
        /// <param name="windowTracker">The window tracker</param>
        /// <returns>IOverlay instance, or Null if this overlay is not suitable for this window</returns>
        IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker);

        /// <summary>
        /// Show this overlay and all of its UI
        /// </summary>
        void Show();

        /// <summary>
        /// Hide the overlay and all of its UI
        /// </summary>
        void Hide();

        /// <summary>
        /// Close the overlay.
        /// </summary>
        void Close();

        /// <summary>
        /// Set the toolbar state
        /// </summary>
        void SetToolbarState(ToolbarState state);

        /// <summary>
        /// Set the overlay mode
        /// </summary>
        void SetOverlayMode(OverlayMode mode);

        /// <summary>
        /// Clear any ink that may be drawn on this overlay.
        /// </summary>
        void ClearInk();

        /// <summary>
        /// Return whether or not there is any ink drawn to the overlay
        /// </summary>
        /// <returns>True if there is ink, false if not</returns>
        bool HasVisibleInk();

        /// <summary>
        /// Called when NBTransparent mode changes between visible and hidden
        /// </summary>
        void OnNBTransparentModeChanged();

        /// <summary>
        /// A setting has been changed.
        /// </summary>
        /// <param name="settingSubtype">The subtype</param>
        /// <param name="newValue">The new value</param>
        void SettingUpdated(string settingSubtype, object newValue);

        /// <summary>
        /// A chance to load up configured options and apply them to this overlay
        /// </summary>
        /// <param name="opts">OverlayOptions containing the configured options</param>
        void Configure(OverlayOptions opts);
        /// <summary>
        /// A chance to specify a viewable sub-region of the attached window to be displayed on the overlay
        /// </summary>
        /// <param name="viewport"></param>
        void SetViewport(Rect viewport);

        /// <summary>
        /// Shows that VelleVio is changing the link.
        /// </summary>
        void ShowVelleVioIsChangingLink();

        /// <summary>
        /// Shows the VelleVio is changing bubble.
        /// </summary>
        void ShowVelleVioIsChangingBubble( VisibilityCallback callback );
    }
}
