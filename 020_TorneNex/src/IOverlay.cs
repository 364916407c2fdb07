using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
namespace TorneNex
{
	/// <summary>
	/// Flags used to control various aspects of the VelleVioOverlay.
	/// </summary>
	[System.Flags]
	public enum OverlayOptions
	{
		/// <summary>
		/// Prevent selection on the overlay.
		/// </summary>
		PreventSelection = 0x1,
		SupressSelectionOnStartup = PreventSelection,

		/// <summary>
		/// Use no windows interactive drag rect, use internal Drag support.
		/// Do not use PreventDrag and PreventInteraction at the same time.
		/// </summary>
		PreventDrag = 0x2,
		DisableGroupDragging = PreventDrag,

		/// <summary>
		/// Prevent both selection and drag on the overlay.
		/// </summary>
		PreventInteraction = PreventDrag | PreventSelection,

		/// <summary>
		/// Disable the overlay toolbar.
		/// </summary>
		HideToolbar = 0x4,
		MinimalToolbar = HideToolbar,

		/// <summary>
		/// Prevent clicks from passing through the overlay.
		/// </summary>
		PreventClickthrough = 0x8,

		/// <summary>
		/// Produce gesture events
		/// </summary>
		ProduceGestureEvents = 0x10,
		GestureSupport = ProduceGestureEvents,

		/// <summary>
		/// Internal to VelleVio's overlays: gesture detection on the ink layer, the board's
		/// native hover, and registering the attached windows as touchable.
		/// </summary>
		DisableGestures = 0x20,
		DisableNativeHoverSupport = 0x40,
		Toplevel = 0x80,

		/// <summary>
		/// The PowerPoint add-in's slide-show acetate: show where the pointer is, filter the
		/// points of strokes, take board touch.
		/// </summary>
		DRAW_POINTER_POSITION = 0x100,
		FILTER_POINTS = 0x200,
		TOUCH_MODE = 0x400
	};

		/// <summary>
		/// The level of access for acquiring an overlay.
		/// </summary>
	public enum OverlayAccessLevel
	{
		/// <summary>
		/// Create or get an overlay for read only access.
		/// </summary>
		ReadOnly,

		/// <summary>
		/// Create or get an overlay for read/write access.
		/// </summary>
		ReadWrite,

		/// <summary>
		/// Read/write, which the server gives to one client per overlay.
		/// </summary>
		ACCESS_LEVEL_PROTECTED = ReadWrite
	};

	/// <summary>
	/// Callback delegate to receive strokes input over an overlay.
	/// </summary>
	/// <param name="stroke">Stroke added to overlay</param>
	/// <remarks>If subscribing to this event, you should be running as part of an add-in,
	/// In addition to attaching to this event the overlay must be created with OverlayAccessLevel.ReadWrite
	/// and configured with the OverlayOptions settings applicable to internal drag and vellevio toolbar visiblitity.</remarks>
	public delegate void StrokeHandler(Stroke stroke);

	/// <summary>
	/// Callback delegate when a overlay is closed externally.
	/// </summary>
	/// <param name="sender">IOverlay object reference</param>
	public delegate void OverlayClosedHandler(IOverlay sender);

	/// <summary>
	/// Callback delegate when a VelleVio Tool state has changed.
	/// </summary>
	/// <param name="overlayId">The id of the overlay</param>
	/// <param name="writeOverEnabled">WriteOver State</param>
	public delegate void WriteOverHandler(int overlayId, bool writeOverEnabled);

	/// <summary>
	/// Callback delegate when a group of strokes changes.
	/// </summary>
	/// <param name="group">Strokes added within a single event.</param>
	public delegate void StrokeGroupHandler(StrokeGroup group);

	/// <summary>
	/// Common functionality exposed by VelleVio Overlay windows
	/// </summary>
	public interface IOverlay
	{
		/// <summary>
		/// Event raised when the overlay closes externally.
		/// </summary>
		/// <remarks>If subscribing to this event, you should be running as part of an add-in,
		/// In addition to attaching to this event the overlay must be created with OverlayAccessLevel.ReadWrite</remarks>
		event OverlayClosedHandler Closed;

		/// <summary>
		/// Event raised when a new stroke is added to an overlay.
		/// </summary>
		/// <remarks>If subscribing to this event, you should be running as part of an add-in,
		/// In addition to attaching to this event the overlay must be created with OverlayAccessLevel.ReadWrite
		/// and configured with the OverlayOptions settings applicable to internal drag and vellevio toolbar visibility.</remarks>
		event StrokeHandler Stroke;

		/// <summary>
		/// Event raised when a group of strokes is added to an overlay.
		/// </summary>
		/// <remarks>If subscribing to this event, you should be running as part of an add-in,
		/// In addition to attaching to this event the overlay must be created with OverlayAccessLevel.ReadWrite
		/// and configured with the OverlayOptions settings applicable to internal drag and vellevio toolbar visiblitity.</remarks>
		event StrokeGroupHandler StrokeGroup;

		/// <summary>
		/// Obtain the window handle of the window that this overlay is attached to.
		/// </summary>
		/// <returns>windows handle</returns>
		int AttachedHWND { get;}

		/// <summary>
		/// Obtain the window handle of the overlay window, can be used with Microsoft .Net ElementHost class
		/// </summary>
		/// <returns>window handle</returns>
		int HWND { get;}

		/// <summary>
		/// Obtain the read only state of this object, readonly true when AccessLevel of ReadOnly used to retrieve it
		/// </summary>
		bool ReadOnly { get;}

		/// <summary>
		/// Configures the overlay options for the overlay object, including if it is visible and enabled.
		/// </summary>
		/// <param name="options">A combination of OverlayOptions flags used to set the state of the overlay.</param>
		/// <param name="viewport">Defines the offset for the overlay relative to the attached window</param>
		/// <returns>True if successful, false if not</returns>
		bool Configure(OverlayOptions options, Rect viewport);

		/// <summary>
		/// Adjust the viewport relationship of the overlay relative to the attached window
		/// </summary>
		/// <param name="viewport">The new viewport to use.</param>
		/// <returns>True if successful, No possible return value if unsuccessful</returns>
		bool SetViewport(Rect viewport);

		/// <summary>
		/// Returns text recognized for a list of stroke ids
		/// </summary>
		/// <param name="strokes">A list of strokeIds.</param>
		/// <returns>Recognized text for the strokes</returns>
		string GetTextForStrokes( List<int> strokes );

		/// <summary>
		/// Removes a list of strokes from the overlay by strokeId.
		/// </summary>
		/// <param name="strokes">A list of stroke ids to remove</param>
		void RemoveStrokes( List<int> strokes );

		/// <summary>
		/// Removes one stroke from the overlay.
		/// </summary>
		/// <param name="strokeId">The stroke id of the stroke.</param>
		void RemoveStroke( int strokeId );

		/// <summary>
		/// Removes all stroke from the overlay.
		/// </summary>
		/// <returns>true if successful, false if not</returns>
		bool ClearInk();
	}

	/// <summary>
	/// Extended interface for add-in support, and interaction between applications and VelleVio
	/// </summary>
	/// <remarks>Callbacks in this interface are not supported or expected to be implemented 
	/// by SDK developers.  This interface is reserved for VelleVio provided add-ins only.</remarks>
	public interface IOverlayEx
	{
		/// <summary>
		/// Event raised when overlay must go into write over mode.
		/// </summary>
		/// <remarks>If subscribing to this event, you should be running as part of an add-in,
		/// In addition to attaching to this event the overlay must be created with OverlayAccessLevel.ReadWrite
		/// and configured with the OverlayOptions settings applicable to internal drag and vellevio toolbar visibility.</remarks> 
		event WriteOverHandler WriteOver;
		/// <summary>
		/// The gesture type comes as a string, so compare it with the exact text the service sends.
		/// The points are WPF Point values in double coordinates.
		/// </summary>
		event GestureHandler Gesture;

		/// <summary>
		/// This carries the outcome of a window registration request. When bWasRegistered is false,
		/// the window was not registered.
		/// </summary>
		void WindowRegistered( bool bWasRegistered );

		/// <summary>
		/// Used to send messages about Window registration etc, Not Supported or recommended for general use.
		/// </summary>
		/// <param name="subtype">Internal subtype</param>
		void SendOverlayMessage(String subtype);

		/// <summary>
		/// Register an add-in with VelleVio to receive overlay management callbacks.
		/// </summary>
		/// <remarks> If you have multiple processes generating windows, each one that you want to own the overlays for those 
		/// windows must Register() with VelleVio.  This function is only needed by smart Applications.</remarks>
		void RegisterAddin(int processId);

		/// <summary>
		/// Configures the overlay options for the overlay object, including if it is visible and enabled.
		/// </summary>
		/// <param name="options">A combination of OverlayOptions flags to configure how the overlay behaves.</param>
		/// <param name="viewport">Defines the offset for the overlay relative to the attached window</param>
		/// <returns>True if successful, false if not</returns>
		bool Configure(OverlayOptions options, Rect viewport);

		/// <summary>
		/// Returns a copy of all the strokes contained in the overlay
		/// </summary>
		/// <returns>List of all strokes</returns>
		List<Stroke> GetAllStrokes();

		/// Add a stroke to this overlay.  The stroke is copied to the overlay.
		void AddStroke( Stroke stroke );

		/// <summary>
		/// Change the state of the VelleVio toolbar associated with this overlay.
		/// </summary>
		bool SetToolbarState(int tbState);

		/// <summary>
		/// Used to start an atomic group of stroke events, no strokeGroup callbacks will occur until a call to EndGroup.
		/// </summary>
		/// <remarks>StartGroup and EndGroup calls must match to ensure correct logic functioning internally.</remarks>
		void StartGroup();

		/// <summary>
		/// Ends the group of strokes started with StartGroup, this may raise a single or multiple strokeGroup callbacks for all strokes added before StartGroup call.
		/// </summary>
		/// <remarks>StartGroup and EndGroup calls must match to ensure correct logic functioning internally.</remarks>
		void EndGroup();

		/// <summary>
		/// Disables recognition and recorgization of strokes as gestures and shapes on the specified overlay, will only take effect the next time the overlay is used
		/// </summary>
		void DisablePointFiltering();

		/// <summary>
		/// Enables recognition and recorgization of strokes as gestures and shapes on the specified overlay
		/// This will also restore the behavior of things like the Pen tool's calligraphic property
		/// </summary>
		void EnablePointFiltering();
	}

	/// <summary>
	/// Interface VelleVio provides to Applications
	/// </summary>
	public interface IVelleVioClientEx
	{
		/// <summary>
		/// Reserved methods for applications to directly talk to VelleVio
		/// </summary>
		event VelleVioClient.OnMessageHandler Message;

		/// <summary>
		/// Sends a setting update message to the application.
		/// </summary>
		/// <param name="settingType"> 
		/// "Zoom" sends the current VelleVio zoom level (double), no extra parameters
		/// </param>
		void SendSettingsMessage(string settingType);

		/// <summary>
		/// Locator for an overlay, by window handle and access level
		/// </summary>
		/// <param name="hWnd">The window handle that owns the overlay.</param>
		/// <param name="level">Access level</param>
		/// <param name="forceCreate">If there is no overlay, and a read/write level overlay is requested, true will create one, false will not.</param>
		/// <returns>IOverlay</returns>
		IOverlay FindOverlayForWindow(System.IntPtr hWnd, OverlayAccessLevel level, bool forceCreate = false);
	}
}
