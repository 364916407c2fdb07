/*
 * Wraps the COM SBSDK objects for the rest of the program: it turns SDK callbacks into this
 * class's events, keeps a cached list of the windows each application has attached, and builds the
 * XML tool strings it sends back to the SDK. The constructor subscribes to the SDK events and
 * hooks the registered SDK message on the given event window, so that message drives
 * SBSDKProcessData. It then starts a two-second monitoring timer. Board status changes are
 * debounced through a 500 ms timer that re-applies ink setup before raising BoardStatusChange.
 * Window state events patch the cache one entry at a time, and a full reload follows once changes
 * have been quiet for over a second. RegisterWindowInternal checks that cache to refuse windows
 * another application already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DraveZo;
using DraveZo.SBSDK;
using SBSDKComWrapperLib;

[assembly: InternalsVisibleTo("VelleVio.Tests")]

namespace DraleRix
{
	/// <summary>
	/// take the Native SBSDK interface and makes it a bit more friendly and gives clear names to events etc
	/// </summary>
	internal class SBSDKInstance
	{
		/// <summary>
		/// Attribute added to a coloured polyline tool only when the driver's calligraphic ink
		/// default is on; see ConstructToolXML.
		/// </summary>
		private const string calligraphicXML = "class=\"calligraphicink\"";
		/// <summary>
		/// Returns the same id in every process that registers the same name; the constructor
		/// treats a 0 result as no message and skips the window hook.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int RegisterWindowMessageA([MarshalAs(UnmanagedType.LPStr)] string lpString);

		#region Public Delegates

		/// <summary>
		/// Raised once for each contact read in sbSDKEvents_OnMultiPointContact, with board number,
		/// tool, contact state and position.
		/// </summary>
		internal event ContactHandler Contact;
		internal event ToolChangeHandler ToolChange;
		/// <summary>
		/// Forwards the SDK's annotation string unchanged, always with null as the second argument.
		/// </summary>
		internal event XMLAnnotationHandler XMLAnnot;
		/// <summary>
		/// Raised only from the debounced board status timer, after ink setup has been retried.
		/// </summary>
		internal event BoardStatusChangeHandler BoardStatusChange;
		internal event DViTMultiPointerModeHandler MultiTouchChanged;
		/// <summary>
		/// Raised with the board number and whether the pen id capability value was 1.
		/// </summary>
		internal event PenIdEnabledHandler PenIdEnabled;

		#endregion

		#region private data members

		private ISBSDKBaseClass2_3 sbSDK;
        private ISBSDKBaseClassEx sbSDKEx;
		private _ISBSDKBaseClass2_3Events_Event sbSDKEvents;
		/// <summary>
		/// Compared with the app id on every window state event to tell this process's windows from
		/// other applications'; refreshed there if the SDK reports a new id.
		/// </summary>
		private int mySBSDKAppId = 0;
		internal event WindowRegistrationUpdatedHandler WindowRegistrationUpdated;
		/// <summary>
		/// Whether setupSBSDKForInk last succeeded; cleared when no board is connected, so the next
		/// board status tick sets the SDK up again.
		/// </summary>
		private bool m_bConfiguredForInk = false;
		private System.Windows.Threading.DispatcherTimer serviceMonitoringTimer;
		private System.Windows.Threading.DispatcherTimer _windowStateTimer;
		private System.Windows.Threading.DispatcherTimer _boardStatusChangeTimer;
		/// <summary>
		/// Window that receives SDK messages; it is passed to every attach call and is the window
		/// hooked for sbSDKMessageID.
		/// </summary>
		private int _hWndEvents = 0;
		/// <summary>
		/// Last tool XML per board number, kept so ResendLastToolChange can replay it through the
		/// normal tool change path.
		/// </summary>
		private Dictionary<Int32, String> m_lastToolChange; 
		/// <summary>
		/// Set after the first successful gesture setup in RegisterWindowInternal, so tool changes
		/// for all boards are requested only once.
		/// </summary>
		private bool m_bFirstRegister = false;
		/// <summary>
		/// The caller's request from the constructor; decides whether setupSBSDKForInk writes the
		/// overlay ink settings.
		/// </summary>
		private bool m_bConfigureForInk = false; 
		/// <summary>
		/// Board number to pen id active flag, filled from the pen id capability event and read
		/// when deciding whether to add pointer_id to tool XML.
		/// </summary>
		private Dictionary<int, bool> m_penIDBoards;
		internal delegate void WindowRegistrationUpdatedHandler(Int32 hWnd, bool bWasRegistered);
		/// <summary>
		/// Connection state at the previous monitor tick, so only a connected-to-disconnected
		/// transition schedules a board status change.
		/// </summary>
		bool m_bLastConnectedState = false;
		/// <summary>
		/// Default tool XML indexed by the numeric ToolType value, so its order must match
		/// ToolType's values below LAST.
		/// </summary>
		private String[] toolXml = new String[] { "<polyline stroke=\"#000000\" stroke-width=\"2\"/>", "<eraser_tool stroke-width=\"5\"/>", "<no_tool/>" };
		/// <summary>
		/// Counts monitor ticks; the full window list reload runs at four or more, about every
		/// eight seconds while connected.
		/// </summary>
		int _countSinceLastAttachedWindowUpdate = 0;

		/// <summary>
		/// One row of the SDK's attached window list: window handle, flags and owning app id.
		/// </summary>
		public class AttachedWndData
		{
			internal Int32 hWnd;
			internal Int32 iFlags;
			internal Int32 iAppId;
			/// <summary>
			/// Equality looks only at hWnd, so a row also compares equal to a bare Int32 or IntPtr
			/// handle regardless of flags or owner.
			/// </summary>
			override public bool Equals(System.Object obj)
			{
				if (obj == null)
				{
					return false;
				}
				else if (obj is AttachedWndData)
				{
					return (obj as AttachedWndData).hWnd == this.hWnd;
				}
				else if (obj is Int32)
				{
                    return ((Int32)obj) == this.hWnd;
				}
                else if (obj is IntPtr)
                {
                    return ((IntPtr)obj).ToInt32() == this.hWnd;
                }
				return false;
			}
			/// <summary>
			/// Uses the handle as the hash, which matches Equals comparing only hWnd.
			/// </summary>
			public override int GetHashCode()
			{
				return hWnd;
			}
		}
		/// <summary>
		/// Cache of attached windows across all applications; fully replaced by the parameterless
		/// UpdateAttachedWindowList and patched by window state events.
		/// </summary>
		private List<AttachedWndData> m_SBSDKattachedWindows = new List<AttachedWndData>();
		/// <summary>
		/// Time of the last window state event, read by the window state timer to wait for a quiet
		/// second before reloading.
		/// </summary>
		private DateTime _lastWindowStateChange = DateTime.Now;
		/// <summary>
		/// Stays 0 if the message could not be registered, which disables the WndProc hook.
		/// </summary>
		private int sbSDKMessageID;

		#endregion 

		/// <summary>
		/// Creates the SDK objects, hooks their events to hWndEvents's message loop and starts the
		/// monitoring timers; bConfigureForInk makes board setup announce the overlay ink.
		/// </summary>
		internal SBSDKInstance(int hWndEvents, bool bConfigureForInk)
		{
			_hWndEvents = hWndEvents;
			m_bConfigureForInk = bConfigureForInk;
			m_lastToolChange = new Dictionary<Int32, String>();
			m_penIDBoards = new Dictionary<int, bool>();
			try
			{
				// A missing user32 or entry point is caught below and leaves the id at 0.
				sbSDKMessageID = RegisterWindowMessageA("SBSDK_NEW_MESSAGE");
			}
			catch (DllNotFoundException)
			{
				/* No user32 (not Windows): the SDK raises its events without the message. */
			}
			catch (EntryPointNotFoundException)
			{
			}

			// The cast to the events interface works because the event source is the same COM
			// object as sbSDK.
			sbSDK = new SBSDKBaseClass2();
			sbSDKEx = new SBSDKBaseClassEx();
			sbSDKEvents = (_ISBSDKBaseClass2_3Events_Event)sbSDK;
			sbSDKEvents.OnXMLAnnotation += sbSDKEvents_OnXMLAnnotation;
			sbSDKEvents.OnBoardStatusChange += sbSDKEvents_OnBoardStatusChange;
			sbSDKEvents.OnXMLToolChange += sbSDKEvents_OnXMLToolChange;
			sbSDKEvents.OnMultiPointContact += sbSDKEvents_OnMultiPointContact;
			sbSDKEvents.OnBoardCapabilities += sbSDKEvents_OnBoardCapabilities;
			sbSDKEvents.OnWindowState += sbSDKEvents_OnWindowState;
			sbSDKEvents.OnDViTMultiPointerMode += sbSDKEvent_OnDviTMultiPointerMode;
			// Read after the handlers are attached and before any window cache work, since the
			// cache compares app ids against this value.
			mySBSDKAppId = sbSDK.SBSDKGetMyAppId();
			if (sbSDKMessageID != 0)
			{
				HookupWndProc(new IntPtr(hWndEvents));
			}

			// These are DispatcherTimers, so their ticks run on the dispatcher of the thread that
			// builds this instance.
			serviceMonitoringTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
			serviceMonitoringTimer.Tick += serviceMonitoringTimer_Tick;
			_windowStateTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
			_windowStateTimer.Tick += _windowStateTimer_Tick;
			_boardStatusChangeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
			_boardStatusChangeTimer.Tick += _boardStatusChangeTimer_Tick;

			// Init turns on contact and tool change delivery and loads the window cache before the
			// ink setup and connection checks below.
			Init();
			if (sbSDK.SBSDKIsABoardConnected())
			{
				// Only done when a board is present now; otherwise the board status timer does it
				// later, when a board appears.
				m_bConfiguredForInk = setupSBSDKForInk();
			}
			m_bLastConnectedState = sbSDK.SBSDKIsConnected();
			serviceMonitoringTimer.Start();
		}

		#region Private Methods

		/// <summary>
		/// Only the pen id capability is handled. A value of 1 marks the board active and any other
		/// value marks it inactive. The flag is recorded only while a PenIdEnabled handler is
		/// attached.
		/// </summary>
		private void sbSDKEvents_OnBoardCapabilities(int iBoardNumber, _SBCSDK_BOARD_CAPABILITIES iCapability, int iValue)
		{
			switch (iCapability)
			{
				case _SBCSDK_BOARD_CAPABILITIES.SBCSDK_CAPABILITIES_PEN_ID:
					if (this.PenIdEnabled != null)
					{
						if (iValue == 1)
						{
							m_penIDBoards[iBoardNumber] = true;
							this.PenIdEnabled(iBoardNumber,true);
						}
						else
						{
							m_penIDBoards[iBoardNumber] = false;
							this.PenIdEnabled(iBoardNumber,false);
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Failures from the SDK calls are swallowed, so construction continues even if contacts,
		/// tool changes or the window list cannot be set up.
		/// </summary>
		private void Init()
		{
			try
			{
				sbSDK.SBSDKSendMultiPointContacts(true);
				sbSDK.SBSDKSetSendXMLToolChanges(true);
				UpdateAttachedWindowList();
			}
			catch (System.Runtime.InteropServices.COMException)
			{ }
			catch (System.Exception)
			{ }
		}

		void sbSDKEvents_OnXMLAnnotation(string bstrXMLAnnotation)
		{
			if (this.XMLAnnot != null)
			{
				this.XMLAnnot(bstrXMLAnnotation, null);
			}
		}

		/// <summary>
		/// Reads each contact by index from 0 to iCount-1, reusing the same locals, and forwards
		/// only board, tool, state and x/y; a count of 0 reads nothing. Tilt, angle, radii and
		/// pressure are read but not passed on.
		/// </summary>
		void sbSDKEvents_OnMultiPointContact(int iCount)
		{
			///////////////////////////////////////////
			// Go through the array, and push into the new interface
			Int32 iBoardNumber = 0;
			_SBCSDK_CONTACT_STATE iState = 0;
			Int32 iID = 0;
            Int32 iTool = 1;
            float fTiltX = 0.0f;
            float fTiltY = 0.0f;
            Single fX = 0.0f;
            Single fY = 0;
            Single fAngle1 = 0;
            Single fPos1 = 0;
            Single fPos2 = 0;
            Single fRadii1 = 0;
            Single fRadii2 = 0;
            Single fPressure2 = 0;
            Single fPressure3 = 0;

			for (int i = 0; i < iCount; i++)
			{
                this.sbSDK.SBSDKGetContactData(i, ref iBoardNumber, ref iState, ref iID, ref iTool, ref fX, ref fY, ref fTiltX, ref fTiltY, ref fAngle1, ref fPos1, ref fPos2, ref fRadii1, ref fRadii2, ref fPressure2, ref fPressure3);
				System.Windows.Point contactPoint = new System.Windows.Point(fX, fY);
				if (this.Contact != null)
				{
					this.Contact(iBoardNumber, iTool, iState, contactPoint);
				}
			}
		}

		/////// New toolchange / XML annotation methods

		internal void RaiseToolChange(Int32 boardId, Int32 contactId, ToolType toolType, String xmlAnnotation)
		{
			if (this.ToolChange != null)
			{
				this.ToolChange(boardId, contactId, toolType, xmlAnnotation);
			}
		}

		void sbSDKEvents_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
		{
			///////////////////////////////////////////
			// Now, let's parse the string into a known format: an apilib ToolChangeEventArgs class, or an input enum, as a bare minimum

			// Automatic toolchanges come through with the SDK's Polyline tool even though the exp panel isn't set for ink.
			// To ignore these toolchanges from a touchpanel toolchange for a board with Overlay Ink installed, we actually need the tool definition
			// to check for the "auto" flag. We also should ignore it from the SDK.
			// We depend on the SDK returning something besides "NULL" or an empty string when we query it.
			System.Diagnostics.Debug.WriteLine("OnXMLToolChange (" + iBoardNumber + "):  " + bstrXMLTool);
			// Board 0 tool changes carrying auto="yes" are dropped before anything else, so they
			// are neither recorded for replay nor raised.
			if (iBoardNumber == 0)
			{
				// Strip out auto no matter what.  This is really only for the driver, and we aren't sure why we need to strip out auto - but its been here
				// now for years and we dont't want to remove it.
				if (bstrXMLTool.Contains("auto=\"yes\""))
				{
					return;
				}
			}
			else
			{
				// Strip out input_type of mouse or input_type undefined values for anything besides the driver board, because that is unnecessary for our purposes.
				bstrXMLTool = bstrXMLTool.Replace("input_type=\"mouse\"", "");
				bstrXMLTool = bstrXMLTool.Replace("input_type=\"undefined\"", "");
			}

			// Only tool strings for which ToolManagerHelper finds no meta-data source are stored
			// for replay; the string stored is the one already stripped above.
			if (String.IsNullOrEmpty(ToolManagerHelper.GetToolMetaDataSource(bstrXMLTool)))
			{
				m_lastToolChange[iBoardNumber] = bstrXMLTool;
			}

			ToolType tool = ToolType.UNDEFINED;

			// A null or empty string raises no ToolChange at all. Otherwise the tool is chosen by
			// prefix, so an unknown element is still raised, as UNDEFINED.
			if (!String.IsNullOrEmpty(bstrXMLTool))
			{
				if (bstrXMLTool.StartsWith("<no_tool"))
				{
                    tool = ToolType.HAND;
				}
				else if (bstrXMLTool.StartsWith("<eraser"))
				{
                    tool = ToolType.ERASER;
				}
				else if (bstrXMLTool.StartsWith("<polyline"))
				{
                    tool = ToolType.PEN;
				}
				else
				{
                    tool = ToolType.UNDEFINED;
				}

				int contactID = ToolManagerHelper.GetPointerIDFromToolchange(bstrXMLTool);

				if (this.ToolChange != null)
				{
					this.ToolChange(iBoardNumber, contactID, tool, bstrXMLTool);
				}
			}
		}

		void sbSDKEvent_OnDviTMultiPointerMode(int boardNum, bool bOn)
		{
			if (this.MultiTouchChanged != null)
			{
				this.MultiTouchChanged(boardNum, bOn);
			}
		}

		/// <summary>
		/// Runs every two seconds. For example, if the SDK is connected at one tick and not at the
		/// next, a board status change is queued once, and later disconnected ticks queue nothing
		/// more.
		/// </summary>
		void serviceMonitoringTimer_Tick(object sender, EventArgs e)
		{
			if (this.sbSDK.SBSDKIsConnected())
			{
				m_bLastConnectedState = true;
			}
			else
			{
				if (m_bLastConnectedState == true)
				{
					// Queued through MainThreadInvoker so it goes through the same debounce timer
					// as an SDK-raised status change.
					MainThreadInvoker.BeginInvoke((Action)sbSDKEvents_OnBoardStatusChange);
				}
				m_bLastConnectedState = false;
			}

			// The counter keeps rising while disconnected, so the first connected tick after a
			// reconnect reloads the list at once.
			if (++_countSinceLastAttachedWindowUpdate >= 4 && m_bLastConnectedState != false)
			{
				UpdateAttachedWindowList();
				_countSinceLastAttachedWindowUpdate = 0;
			}
		}

		/// <summary>
		/// Fires 500 ms after the last status event. Any exception is logged rather than thrown,
		/// and the timer is disabled afterwards, so it runs once for each burst of events.
		/// </summary>
		void _boardStatusChangeTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				if (!this.sbSDK.SBSDKIsABoardConnected())
				{
					m_bConfiguredForInk = false;
				}
				else if (m_bConfiguredForInk == false)
				{
					m_bConfiguredForInk = setupSBSDKForInk();
				}

				if (this.BoardStatusChange != null)
				{
					this.BoardStatusChange();
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex.ToString());
				Logger.LogException("SBSDKInstance:sbSDKEvents_OnBoardStatusChange", ex);

			}
			_boardStatusChangeTimer.IsEnabled = false;
		}

		/// <summary>
		/// Each event restarts the 500 ms wait. For example, three events 100 ms apart give a
		/// single tick 500 ms after the third.
		/// </summary>
		void sbSDKEvents_OnBoardStatusChange()
		{
			// wait for a timer to fire, to let sbsdk settle
			_boardStatusChangeTimer.Stop();
			_boardStatusChangeTimer.Start();
		}


		#endregion

		/// <summary>
		/// Returns false without attaching when there is no SDK object or the cache shows another
		/// app holding hWnd. Otherwise it attaches with SDK messages routed to _hWndEvents, then
		/// sets mouse and gesture delivery. A COMException during gesture setup is logged and the
		/// method still returns true.
		/// </summary>
		internal bool RegisterWindowInternal(Int32 hWnd, Boolean bAcceptsXMLAnnot = true,
			SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
		{
			if (this.sbSDK == null)
			{
				// can't do anything
				return false;
			}

			if (isAlreadySBSDKAttachedByOther(hWnd))
			{
				return false;
			}

			// Attach our main app window to SBSDK
			this.sbSDK.SBSDKAttachWithMsgWnd(hWnd, bAcceptsXMLAnnot, this._hWndEvents);

			// Default maps to conditional mouse events; only MouseAlways and MouseNever change it.
			_SBCSDK_MOUSE_EVENT_FLAG sbcsdkMouseEventFlags = _SBCSDK_MOUSE_EVENT_FLAG.SBCSDK_MOUSE_EVENTS_OS_SENDS_CONDITIONALLY;
			if (contactProperties == SBSDKWindowContactProperties.MouseAlways)
			{
				sbcsdkMouseEventFlags = _SBCSDK_MOUSE_EVENT_FLAG.SBCSDK_MOUSE_EVENTS_OS_SENDS_ALWAYS;
			}
			else if (contactProperties == SBSDKWindowContactProperties.MouseNever)
			{
				sbcsdkMouseEventFlags = _SBCSDK_MOUSE_EVENT_FLAG.SBCSDK_MOUSE_EVENTS_OS_SENDS_NEVER;
			}

			this.sbSDK.SBSDKSetSendMouseEvents(hWnd, sbcsdkMouseEventFlags, -1);

			// Make sure touch stuff is handled correctly
			try
			{
				// Default and any value not listed below keep gestures fully on.
				_SBCSDK_GESTURE_EVENT_FLAG gestureFlags = _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_MODE_ON;
				if (gestureProperties == SBSDKWindowGestureProperties.SendNone)
				{
					gestureFlags = _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_MODE_OFF;
				}
				else if (gestureProperties == SBSDKWindowGestureProperties.SendThroughOS)
				{
					// SBSDKDefaultGesture.OS vs. SBSDKDefaultGesture.Off is configured differently per OS
					gestureFlags = _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_OS_RECOGNITION_PASSTHROUGH;
				}
				else if (gestureProperties == SBSDKWindowGestureProperties.OSSpecificDefault)
				{
					if (Constants.IsWindowsXP())
					{
						// SBSDK 2.3 changes the way windows XP detects gestures. The only options available is to not receive gestures or
						// to receive all gestures -- OS recognition passthrough. 
						// with SBSDK 3.0, OSD gestures are unavailable.
						gestureFlags = _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_OS_RECOGNITION_PASSTHROUGH;
					}
					else
					{
						gestureFlags = _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_MODE_OFF;
					}
				}

				this.sbSDK.SBSDKSendGestures(hWnd, gestureFlags, -1);

				// Make sure we have the latest tool info if this is the first register
				if (m_bFirstRegister == false)
				{
					// Requests tool details for every board so ToolChange listeners receive the
					// current tools after the first window is registered.
					this.sbSDK.SBSDKSendToolChangesForAllBoards(_SBCSDK_TOOL_DETAIL.SBCSDK_TOOL_DETAIL_ALLPROPERTIES);
					m_bFirstRegister = true;
				}
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());
			}
			return true;
		}

		/// <summary>
		/// Nothing is removed from the local cache here; a later window state event or reload
		/// updates it.
		/// </summary>
		internal void UnregisterWindowInternal(Int32 hWnd)
		{
			if (this.sbSDK != null)
			{
				sbSDK.SBSDKDetach(hWnd);
			}
		}

		/// <summary>
		/// This generates the XML polyline to send based on inputType, pen width, pen color, and if it should be highlight.
		/// </summary>
		/// <param name="inputType"></param>
		/// <param name="width"></param>
		/// <param name="color"></param>
		/// <param name="isHighlighter"></param>
		internal void SetSBSDKTool(InputType inputType, ToolType tool, Int32 width = 0, PenColor color = PenColor.None, Boolean isHighlighter = false)
		{
			// Passes -1 as the pointer id and leaves the board number at 0, so no pointer_id is
			// added; an empty result is not sent.
			String toolStr = this.ConstructToolXML(inputType, tool, -1, width, color, isHighlighter);

			if (!String.IsNullOrEmpty(toolStr))
			{
				this.sbSDK.SBSDKSetToolXMLStr(toolStr);
			}
		}

		internal void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, Int32 pointerID = -1, Int32 width = 0, PenColor color = PenColor.None, Boolean isHighlighter = false)
		{
			String toolStr = this.ConstructToolXML(inputType, tool, pointerID, width, color, isHighlighter, boardNum);
			// The tool XML is built for this board, so DASH boards get their pointer_id.
			SetSBSDKToolEx(boardNum, toolStr);
		}

		internal void SetSBSDKToolEx(int boardNum, String toolXML)
		{
			if (!string.IsNullOrEmpty(toolXML))
			{
				this.sbSDK.SBSDKSetBoardToolXMLW(boardNum, toolXML);
			}
		}

		/// <summary>
		/// Replays through sbSDKEvents_OnXMLToolChange, so ToolChange fires again with the stored
		/// string; a board with no stored string does nothing.
		/// </summary>
		internal void ResendLastToolChange(Int32 boardNum)
		{
			String tool = "";
			if (m_lastToolChange.TryGetValue(boardNum, out tool))
			{
				this.sbSDKEvents_OnXMLToolChange(boardNum, tool);
			}
		}

		/// <summary>
		/// Returns an empty string if there is no SDK object or tool is not below LAST. For
		/// example, Pen input, PEN, width 3, Red, no highlighter, calligraphic off gives a red
		/// polyline with stroke-width 3, then the meta element, then tool_meta_data
		/// mode="pen"/&gt;.
		/// </summary>
		private String ConstructToolXML(InputType inputType, ToolType tool, Int32 pointerID = -1, Int32 width = 0, PenColor color = PenColor.None, Boolean isHighlighter = false, int boardNum = 0)
		{
			string xml = String.Empty;
			if (this.sbSDK != null && tool < ToolType.LAST)
			{
				xml = this.toolXml[(int)tool];
				// A width of 0 or less keeps the default XML from toolXml, colour included.
				if (width > 0)
				{
					// Without a colour only PEN and ERASER get the new width; HAND keeps its
					// default XML.
					if (color == PenColor.None)
					{
						if (tool == ToolType.PEN)
						{
							xml = string.Format("<polyline stroke-width=\"{0}\"/>", width);
						}
						else if (tool == ToolType.ERASER)
						{
							xml = string.Format("<eraser_tool stroke-width=\"{0}\"/>", width);
						}
					}
					else
					{
						// When a colour is given the result is always a polyline, even for an
						// eraser tool.
						String isHighLighter = "";
						String colorString = "";
						if (isHighlighter)
						{
							isHighLighter = " hilighter=\"1\" opacity=\"0.50\"";
						}

						// Colours not listed here leave colorString empty, so stroke is written as
						// an empty attribute.
						switch (color)
						{
						case PenColor.Black:
							colorString = "#000000";
							break;
						case PenColor.Red:
							colorString = "#ff0000";
							break;
						case PenColor.Green:
							colorString = "#009300";
							break;
						case PenColor.Blue:
							colorString = "#0000ff";
							break;
						case PenColor.Yellow:
							colorString = "#ffff00";
							break;
						case PenColor.Highlighter:
							colorString = "#00ff00";
							break;
						}


						xml = String.Format("<polyline stroke=\"{0}\" stroke-width=\"{1}\"{2} {3}/>", colorString, width, isHighLighter, this.GetBoardDriversCalligraphicInkSetting() ? calligraphicXML : "");
					}
				}

				// Every tool except HAND gets the meta element, appended after the tool element
				// rather than inside it.
				if (tool != ToolType.HAND)
				{
					xml = xml + "  <meta source=\"VelleVio\" />";
				}
				String inputTypeValue = null;
				// Send input type as well:
				if (inputType == InputType.Pen || inputType == InputType.SPen)
				{
					inputTypeValue = "pen";
				}
				else if (inputType == InputType.Finger)
				{
					inputTypeValue = "finger";
				}

				// Input types other than Pen, SPen and Finger add no tool_meta_data element.
				if (inputTypeValue != null)
				{
					xml += "<tool_meta_data mode=\"" + inputTypeValue + "\"";
					if (boardNum > 0 && IsDashBoard(boardNum))
					{
						// We don't mess with XML for non-driver boards yet, with the exception of DASH boards, which are finger touch only.
						// DASH boards supply a pointerID incorrectly for marking.  For example, for board id 2, it would supply 0 - which seems to be the contact id
						// and not the pointer_id.  Because of this, the pointer_id for DASH boards need to use a reserved base + the board number.
						// In addition, this generated pointerid does not match what SBSDK gets.  For that reason we will always
						// specify pointer_id in the XML.
						int modifiedPointerID = boardNum + 256;
						// For example, board 2 gives pointer_id 258, whatever pointerID was
						// passed.
						xml = xml + " pointer_id=\"" + modifiedPointerID.ToString() + "\"";
					}
					// This checks for the IsCapabilityPenIdActive flag to determine if we can actually send the pointer ID 
					else if (pointerID > -1)
					{
						Boolean isPenIdActive = false;
						// The pointer id is added only if the SDK maps it to a board whose pen id
						// flag is true; boards never reported stay out.
						if (m_penIDBoards.TryGetValue(this.GetBoardIdFromPointerId(pointerID), out isPenIdActive))
						{
							if (isPenIdActive == true)
							{
								xml = xml + " pointer_id=\"" + pointerID.ToString() + "\"";
							}
						}
					}
					xml = xml + "/>";
				}
			}
			return xml;
		}

		/// <summary>
		/// This in turn calls into SBSDK to get the information we need.
		/// </summary>
		/// <param name="boardNum"></param>
		/// <returns></returns>
		internal byte GetModelNumber(int boardNum)
		{
			// Returns 0 if the SDK call throws.
			byte iModelNumber = 0;
			try
			{
				iModelNumber = this.sbSDK.SBSDKGetBoardModelNumber(boardNum);
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());

			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}

			return iModelNumber;
		}

		internal bool IsTouchRecognitionEnabled(int boardNum)
		{
			Boolean touchesDriver = false;
			try
			{
				// Only a setting value of 1 counts as enabled; any other value, or a failure,
				// gives false.
				touchesDriver = this.sbSDK.SBSDKGetBoardIntSetting(_SBCSDK_BOARD_INT_SETTING.SBCSDK_BOARD_SETTING_PTR_CONTACTS_DRIVER_ENABLED, boardNum) == 1 ? true : false;
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());

			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}

			return touchesDriver;
		}

		/// <summary>
		/// Gets the Calligraphic Ink setting from the board
		/// </summary>
		/// <returns>True if Board driver draws Calligraphic Ink</returns>
		internal bool GetBoardDriversCalligraphicInkSetting()
		{
			bool isCalligraphicInkOn = false;
			try
			{
				// A failure gives false, so ConstructToolXML then leaves out the calligraphic
				// attribute.
				isCalligraphicInkOn = this.sbSDK.SBSDKGetCalligraphicInkDefault();
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());

			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}

			return isCalligraphicInkOn;
		}

		internal void GetBoardCapabilities(int iBoardNumber, _SBCSDK_BOARD_CAPABILITIES iCapability)
		{

			try
			{
				// The return value of the SDK call is discarded; errors are only written to debug
				// output.
				this.sbSDK.SBSDKGetBoardCapabilities(iBoardNumber, iCapability);

			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());

			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}
		}

        /// <summary>
        /// For board numbers of 0 or less the model stays 0 and is compared as is.
        /// </summary>
        private Boolean IsDashBoard(int boardNum)
        {
            byte iModelNumber = 0;
            if (boardNum > 0)
            {
                iModelNumber = GetModelNumber(boardNum);
            }
            if ((iModelNumber == BoardModels.SB_MODEL_DASH) || (iModelNumber == BoardModels.SB_MODEL_DASH2))
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Returns -1 only when there is no SDK object; otherwise the SDK's answer is passed back
		/// unchanged.
		/// </summary>
		internal Int32 GetBoardIdFromPointerId(int pointerId)
		{
			if(this.sbSDK != null)
			{
				return this.sbSDK.SBSDKGetBoardNumberFromPointerID(pointerId);
			}
			return -1;
		}

		internal System.Drawing.Rectangle GetBoardRect(int boardNumber)
		{
            // having some issues with driver and SBSDKGetBoardDisplayRectangle (may replace Int32 with Object)
			int dtLeft = 0, dtTop = 0, dtRight = 0, dtBottom= 0;
			try
			{
                // The SDK fills top, left, bottom, right in that order. For example, left 0, top
                // 0, right 1920, bottom 1080 gives a 1920 by 1080 rectangle; a failure leaves all
                // four at 0 and returns an empty rectangle.
                this.sbSDKEx.SBSDKGetBoardDisplayRectangle(boardNumber, out dtTop, out dtLeft, out dtBottom, out dtRight);
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());

			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}

			return new System.Drawing.Rectangle(dtLeft, dtTop, dtRight - dtLeft, dtBottom - dtTop);
		}

		internal int GetBoardCount()
		{
            int iBoardCount = 0;
			try
			{
				// Returns 0 if the call throws.
				iBoardCount = this.sbSDKEx.SBSDKGetBoardCount();

			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());

			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}

            return iBoardCount;
		}

		internal Boolean IsBoardAttached(int boardNumber)
		{
			// Starts as a detached status, so a failed query reports the board as not attached.
			_SBCSDK_BOARD_STATUS status = _SBCSDK_BOARD_STATUS.SBCSDK_BD_STATUS_DETACHED_WIN32_IDF_MISSING;
			try
			{
				status = this.sbSDKEx.SBSDKGetBoardStatus(boardNumber);

			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}

			return status == _SBCSDK_BOARD_STATUS.SBCSDK_BD_STATUS_ATTACHED
                        || status == _SBCSDK_BOARD_STATUS.SBCSDK_BD_STATUS_ATTACHED_WIN32_KNOWN_TO_CSDK;
		}

		internal void GetMultiTouchProperty(int boardNumber)
		{
            try
            {
                // The SDK's answer is discarded; this only issues the query.
                this.sbSDK.SBSDKGetMultiPointerMode(boardNumber);
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                System.Diagnostics.Debug.WriteLine(comException.ToString());
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.ToString());
            }
		}

		internal uint GetPenTrayState(int iPointerID)
		{
			uint trayFlags = 0;
			try
			{
				// Returns 0, no flags, if the call throws.
				trayFlags = this.sbSDK.SBSDKGetPenTrayState(iPointerID);
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}
			return trayFlags;
		}

		internal Boolean IsPenUp(int iPointerID)
		{
			uint trayState = GetPenTrayState(iPointerID);
			// True when any of the bits valued 2 through 64 is set. For example, state 1 gives
			// false and state 9 gives true because of bit 8.
			bool isErasable = ( (uint)trayState & 2u) == 2u
				|| ( (uint)trayState & 4u ) == 4u
				|| ( (uint)trayState & 8u) == 8u
				|| ( (uint)trayState & 16u ) == 16u 
				|| ( (uint)trayState & 32u) == 32u
				|| ( (uint)trayState & 64u) == 64u;

			return isErasable;
		}

		void sbSDKEvents_OnWindowState(_SBCSDK_WINDOW_STATE iState, int hWnd, int iFlags, int iAppId)
		{
			try
			{
				// When the event's app id differs because this process's own id has changed, the
				// id is refreshed and the whole list reloaded, and no registration event is raised
				// for this call.
				if (iAppId != mySBSDKAppId)
				{
					// If I'm a driver board, make sure I update my mySBSDKAppId
					Int32 iMyPid = sbSDK.SBSDKGetMyAppId();
					if (mySBSDKAppId != iMyPid)
					{
						mySBSDKAppId = iMyPid;
						UpdateAttachedWindowList();
						return;
					}
				}

				_lastWindowStateChange = DateTime.Now;
				UpdateAttachedWindowList(iState, hWnd, iFlags, iAppId);

				// Only windows owned by other applications raise WindowRegistrationUpdated;
				// attached means the attached state and everything else counts as not registered.
				if (iAppId != mySBSDKAppId && this.WindowRegistrationUpdated != null)
				{
					this.WindowRegistrationUpdated(hWnd, iState == _SBCSDK_WINDOW_STATE.SBCSDK_WND_STATE_ATTACHED);
				}
				_windowStateTimer.Start();
			}
			catch (Exception ex)
			{
				Logger.LogException("SBSDKInstance:sbSDKEvents_OnWindowState", ex);
				// The exception is logged and then thrown again to the SDK event caller.
				throw ex;
			}
		}

		/// <summary>
		/// Checked every 500 ms. The reload runs and the timer stops only once more than a second
		/// has passed since the last window state event.
		/// </summary>
		void _windowStateTimer_Tick(object sender, EventArgs e)
		{
			if ((DateTime.Now - _lastWindowStateChange).TotalMilliseconds > 1000.0)
			{
				UpdateAttachedWindowList();
				_windowStateTimer.Stop();
			}
		}

		delegate Boolean UpdateAttachedWindowListDelegate();

		void UpdateAttachedWindowList(_SBCSDK_WINDOW_STATE iState, int hWnd, int iFlags, int iAppId)
		{
			if (iState == _SBCSDK_WINDOW_STATE.SBCSDK_WND_STATE_DETACHED)
			{
				// Matches on both handle and app id, so the same handle attached by another app is
				// left in place.
				IEnumerable<AttachedWndData> range = from s in m_SBSDKattachedWindows
													 where (s.hWnd == hWnd && s.iAppId == iAppId)
													 select s;
				foreach (AttachedWndData item in range)
				{
					m_SBSDKattachedWindows.Remove(item);
					// Stops after the first removal, because changing the list would break the
					// running query enumeration; one entry goes per detach event.
					break;
				}
			}
			else
			{
				// Every non-detach state appends a row without checking for an existing one, so
				// repeats add duplicates until the next full reload.
				AttachedWndData wndData = new AttachedWndData();
				wndData.hWnd = hWnd;
				wndData.iAppId = iAppId;
				wndData.iFlags = iFlags;
				m_SBSDKattachedWindows.Add(wndData);
			}
		}

		/// <summary>
		/// True when the cache has a row for hWnd whose app id is not this process's.
		/// </summary>
		internal bool isAlreadySBSDKAttachedByOther(int hWnd)
		{
			AttachedWndData[] ourWndData = (from s in m_SBSDKattachedWindows
											where s.hWnd == hWnd && s.iAppId != mySBSDKAppId
											select s).ToArray<AttachedWndData>();

			return (ourWndData != null && ourWndData.Length > 0);
		}

		/// <summary>
		/// True when the cache has a row for hWnd owned by this process's app id.
		/// </summary>
		internal bool isAlreadySBSDKAttachedByInstance(int hWnd)
		{
			AttachedWndData[] ourWndData = (from s in m_SBSDKattachedWindows
											where s.hWnd == hWnd && s.iAppId == mySBSDKAppId
											select s).ToArray<AttachedWndData>();

			return (ourWndData != null && ourWndData.Length > 0);
		}

		private Boolean UpdateAttachedWindowList()
		{
			try
			{
				System.Array attachedWndList = this.sbSDK.SBSDKGetAttachedWndListEx();
				// Expects an N by 3 array whose columns are handle, flags and app id. A wrong
				// column count returns false and keeps the old cache.
				if (attachedWndList.Rank == 2)
				{
					Int32 iSize = attachedWndList.GetLength(0);
					if(attachedWndList.GetLength(1) != 3)
					{
						return false;
					}
					lock (m_SBSDKattachedWindows)
					{
						// The cache is cleared and rebuilt as one step inside the lock on the list
						// itself.
						m_SBSDKattachedWindows.Clear();
						for (int i = 0; i < iSize; i++)
						{

							AttachedWndData wndData = new AttachedWndData();
							wndData.hWnd = (Int32)attachedWndList.GetValue(i, 0);
							wndData.iFlags = (Int32)attachedWndList.GetValue(i, 1);
							wndData.iAppId = (Int32)attachedWndList.GetValue(i, 2);

							m_SBSDKattachedWindows.Add(wndData);
						}
					}
					return true;
				}
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				
			}
			catch (System.Exception)
			{
				
			}
			// A result that is not two-dimensional, or any exception, also leaves the old cache
			// and still returns true.
			return true;
		}

		/// <summary>
		/// A negative index returns the number of cached rows. A valid row with property 0, 1 or 2
		/// returns handle, flags or app id. For example, (5, 0) with three rows returns -1, like
		/// any other out-of-range input.
		/// </summary>
		private Int32 QueryAttachedWindowList(Int32 index, Int32 propertyIndex)
		{
			if( index < 0) 
			{
				return m_SBSDKattachedWindows.Count;
			}
			else if (index < m_SBSDKattachedWindows.Count && (propertyIndex < 3 && propertyIndex >= 0) && index >= 0)
			{
				AttachedWndData wndThing = m_SBSDKattachedWindows[index];

				switch (propertyIndex)
				{
					case 0:
						return wndThing.hWnd;
					case 1:
						return wndThing.iFlags;
					case 2:
						return wndThing.iAppId;
					default:
						break;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns false on any exception so the board status timer tries again. XML tool changes
		/// are switched on even when no ink setup was requested.
		/// </summary>
		private bool setupSBSDKForInk()
		{
			try
			{
				// Overlay
				if (m_bConfigureForInk == true)
				{
					this.sbSDK.SBSDKSetApplicationSetting(_SBCSDK_APP_SETTING.SBCSDK_SETTING_OVERLAY_INK_INSTALLED, 1);
					//Force Requested INK MODE :
					this.sbSDK.SBSDKSetApplicationSetting(_SBCSDK_APP_SETTING.SBCSDK_SETTING_OVERLAY_INK_ENABLED, 1);
					// Priority 1 when SettingsHelper reports a corporate install, otherwise 0.
					Int32 overlayPriority = SettingsHelper.IsCorporateInstall() ? 1 : 0;
					this.sbSDK.SBSDKSetApplicationSetting(_SBCSDK_APP_SETTING.SBCSDK_SETTING_OVERLAY_INK_PRIORITY, overlayPriority);
				}

				this.sbSDK.SBSDKSetSendXMLToolChanges(true);

				return true;
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				System.Diagnostics.Debug.WriteLine(comException.ToString());
				return false;
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
				return false;
			}

		}

		/// <summary>
		/// Hooked on the event window. The registered SDK message makes the SDK process its queued
		/// data, which raises the SDK events on this thread. The message is never marked handled,
		/// so other hooks still see it.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == sbSDKMessageID)
			{
				if (this.sbSDK != null)
				{
					sbSDK.SBSDKProcessData();
				}
			}
			return IntPtr.Zero;
		}

		public void HookupWndProc(IntPtr hWnd)
		{
			// FromHwnd gives null for a window that is not an HwndSource in this process, and then
			// no hook is added.
			HwndSource source = HwndSource.FromHwnd(hWnd);

			if (source != null)
			{
				source.AddHook(new HwndSourceHook(WndProc));
			}
		}
	}
}
