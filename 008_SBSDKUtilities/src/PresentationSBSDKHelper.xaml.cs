using System;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.InteropServices;
using SBSDKProxyCommon;
using System.Windows.Threading;
using DraveZo;
using SBSDKUtilities.Model;
using RECT = DraveZo.RECT;

namespace SBSDKUtilities 
{
	/// <summary>
	/// This supporting class filters SBSDK events for custom, per-SBSDK-client AnnotationWindows.
	/// </summary>
	public partial class PresentationSBSDKHelper : Window
	{
		/// <summary>
		/// Pseudo board number used for tool changes and contacts that belong to every board; the
		/// attached-board filter in the tool-change handler always lets it through.
		/// </summary>
		private const int ALLBOARDSOPENLOOP = -8;

		#region Events
		public event ToolChangeEventHandler PointerTypeChanged;
		public event ProcessContactHandler Contact;
		#endregion

		#region Properties
		public IntPtr HWND
        {
			get  { return _hWnd; }
        }
		public List<int> AttachedBoardList
		{
			get { return m_attachedBoardList; }
			// Assigning a non-empty list replays the stored tool change of the first listed board
			// that has one, so a window that moves onto a board picks up that board's current
			// pointer at once.
			set
			{
				m_attachedBoardList = value;

				if (m_attachedBoardList != null && m_attachedBoardList.Count > 0)
				{
					// send the last toolchange to this AnnotationWindow for its first board.
					foreach (int boardNum in m_attachedBoardList)
					{
						if (_lastToolChangeForBoard.ContainsKey(boardNum))
						{
							SbsdkEvents_OnXMLToolChange(boardNum, _lastToolChangeForBoard[boardNum]);
							// Only one replay is sent, so if several attached boards have stored
							// tool changes, the one listed earliest wins.
							break;
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Constructor - takes window handle.
		/// </summary>
		/// <param name="hWndTargetWindow"></param>
		public PresentationSBSDKHelper(IntPtr hWndTargetWindow)
		{
			// store the handle
			_hWnd = hWndTargetWindow;

			InitializeComponent();

			// The helper must never be seen: it is made transparent and moved far off screen
			// before it is shown.
			this.Opacity = 0;
			this.Left = -10000;
			this.Top = -10000;

			// Show followed at once by Hide leaves the window hidden; the helper never stays
			// visible.
			Show();
			Hide();
        }

		/// <summary>
		/// Initialize the SBSDK proxy client. 
		/// </summary>
		public void Init()
		{
			// The board list is read only when not already connected, but DPIUtils is initialised
			// on every call.
			if (!_bConnected)
			{
				InitializeSBSDKProxyClient();

				System.Windows.Rect boundingRect = NativeInteropHelpers.GetWindowRectEx(_hWnd);
				// The window's screen rectangle decides which boards it overlaps; the result
				// becomes the attached board list.
				var lst = BoardInfo.GetInstance(proxyClient).WindowLocation(RectHelpers.RectangleFromRect(boundingRect));
				AttachedBoardList = lst;
			}
		    DPIUtils.Init();
		}

		/// <summary>
		/// Connect to the SBSDK, if we are not already connected
		/// </summary>
		public void Connect()
		{
			Init();
		}

		/// <summary>
		/// Disconnect from the SBSDK.
		/// </summary>
		public void Disconnect()
		{
			if (_bConnected)
			{
				proxyTimer.Stop();

				proxyClient.Disconnect();
				proxyClient = null;

				// remember whether we thought we were connected
				_bConnected = false;
			}
		}

		/// <summary>
		/// Register a window to receive SBSDK events. 
		/// </summary>
		/// <param name="hWnd">The window handle which wants to receive events; this window's location determines whether it gets board events</param>
		public bool RegisterWindow(IntPtr hWnd)
        {
			bool bReturn = false;

			// Attaching is skipped and false returned when there is no live proxy client, so
			// callers must connect first.
			if (_bConnected && proxyClient != null)
            {
				bReturn = true;
				proxyClient.AttachHWND(hWnd, SBSDKWindowOptions.SBSDKWO_Unhandled_Events | SBSDKWindowOptions.SBSDKWO_Contact 
					| SBSDKWindowOptions.SBSDKWO_XML_Events);
			}

			return bReturn;
		}

		/// <summary>
		/// Handle the proxy timer. This is really only needed to reconnect to the proxy if it goes away.
		/// Note that sometimes, we'll lose a connection to the proxy for an extended periodof time. Ideally, we
		/// should use IsClientConnectSessionValid to determined if the proxy no longer recognizes this client.
		/// In that state, we should attempt to disconnect and reconnect.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void proxyTimer_Tick(object sender, EventArgs e)
		{
			bool bShouldReconnect = false;
			try
			{
				// Any exception from the expiry check counts as a lost connection and forces a
				// reconnect.
				bShouldReconnect = proxyClient.ConnectionShouldExpire();
			}
			catch (Exception)
			{
				// normally we'd log the exception, but don't want to crowd the logs
				// when this call often fails!
				bShouldReconnect = true;
			}

			if (bShouldReconnect)
			{
				// clean things up first!!
				Disconnect();

				// try to reconnect!
				InitializeSBSDKProxyClient();
			}
		}

		/// <summary>
		/// Connects to TaldaTor and takes its contacts, tool changes and annotations; the windows
		/// are attached by RegisterWindow. The timer checks every 30 s that the proxy still sends (it
		/// sends a keep-alive every 10 s when idle).
		/// </summary>
		private void InitializeSBSDKProxyClient()
		{
			try
			{
				proxyClient = new SBSDKProxyClient();
				proxyClient.OnMultiPointContact += proxy_OnMultiPointContact;
				proxyClient.OnXMLToolChanged += SbsdkEvents_OnXMLToolChange;
				proxyClient.OnXMLAnnotation += SbsdkEvents_OnXMLAnnotation;
				if (proxyTimer == null)
				{
					proxyTimer = new DispatcherTimer(TimeSpan.FromSeconds(30), DispatcherPriority.Background, proxyTimer_Tick, Dispatcher);
				}
				proxyTimer.Start();
				_bConnected = true;
			}
			catch (Exception ex)
			{
				Logger.LogException("PresentationSBSDKHelper:InitializeSBSDKProxyClient", ex);
			}
		}

		/// <summary>
		/// This is the handler for the "forwardingmode" style SBSDK events. For "generic xaml apps" in VelleVio, these events
		/// are directed at us and forwarded back to client programs. 
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="iState"></param>
		/// <param name="lTimeStamp"></param>
		/// <param name="iId"></param>
		/// <param name="fX"></param>
		/// <param name="fY"></param>
		/// <param name="fVelocityX"></param>
		/// <param name="fVelocityY"></param>
		/// <param name="fWidth"></param>
		/// <param name="fHeight"></param>
		/// <param name="fPCAAngle"></param>
		/// <param name="fIntensity"></param>
		/// <param name="fPCAWidth"></param>
		/// <param name="fPCAHeight"></param>
		void proxy_OnMultiPointContact(int hWnd, ContactType iState, int lTimeStamp, int iId, float fX, float fY,
			float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight)
		{
			System.Drawing.Point pt = new System.Drawing.Point((int)fX, (int)fY);

			// SBSDK may return "client" coordinates, which will not play well when handling tap/drag in SB.
			// convert SBSDK "client" coordinates into screen coordinates
			NativeInteropMethods.ClientToScreen(new IntPtr(hWnd), ref pt);

			if (Contact != null)
			{
				// The screen point is passed on; every size, velocity and angle field goes out as zero.
				Contact(hWnd, iState, lTimeStamp, iId, pt.X, pt.Y, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f);
			}
		}

		/// <summary>
		///	sbscontrol supports a slightly different syntax for "setpointer".
		///	<Annotation>
		///		<Action Type="SetPointer" Mode="pen|finger|eraser" Width="5" Color="FF0000" Source="(application|software)"/>
		///	</Annotation>
		///	
		///	If there is a source, respect it.
		///	Any mode is exposed as a pen or "pen/finger" pointer. We need this because sbscontrol is more like
		///	"state" and doesn't fake pointers.
		/// </summary>
		private Dictionary<int, String> _lastToolChangeForBoard = new Dictionary<int, string>();
		private Dictionary<int, SBSDKAction> _lastToolChangeActionForPointer = new Dictionary<int, SBSDKAction>();
		void SbsdkEvents_OnXMLToolChange(int boardNum, string xmlTool)
		{
			// Empty messages and board 0 are dropped before anything is stored.
			if (string.IsNullOrEmpty(xmlTool))
				return;
			if (boardNum == 0)
				return;

			// remember the last toolchange for a board...
			_lastToolChangeForBoard[boardNum] = xmlTool;


			// examine toolchange. What begins as one "toolchange" xml message can translate into multiple forign pointers. For example:
			// <State Mode="none|pen" Width="21" Color="FF0000"  ... Source="global|notebook|software"/>
			// When "global, notebook" or no source, there's really just a "pen" (which might have come from the replay
			// but may also be the actual pen!!) 
			// when there's a "software" source, there's a mouse pointer and a pen pointer.

			int pointerID = ToolManagerHelper.GetPointerIDFromToolchange(xmlTool);

			// With no board list every tool change is ignored; otherwise only ALLBOARDSOPENLOOP or
			// an attached board gets through.
			if (m_attachedBoardList == null || (boardNum != ALLBOARDSOPENLOOP && !m_attachedBoardList.Contains(boardNum)))
			{
				// setting no pointer if we didn't get a valid board. This can occur if we find
				// That we're moved off of the board before we process a toolchange or contact.
				Logger.Log(LogLevel.Info, "XmlAnnotWindowHandler:SbsdkEvents_OnXMLToolChange", "Toolchange for board {0} being ignored", boardNum);
				return;
			}
				
			InkTool newTool = InkTool.FromXML(xmlTool);
			List<InputType> types = new List<InputType>();
			string mode = ToolManagerHelper.GetToolMetaDataMode(xmlTool);
			string source = ToolManagerHelper.GetToolMetaDataSource(xmlTool);
            
			// continue to allow "source++mode" interpretation instead of just mode
            if (!string.IsNullOrEmpty(mode))
            {
				if (mode == "pen")
				{
					types.Add(InputType.Pen);

					// source needs no null check on this path: GetToolMetaDataSource gives an empty
					// string, never null, when the source is missing.
					if (
						!ToolManagerHelper.IsToolChangeFromVelleVio(xmlTool) &&
						source.ToLower() == "software" &&
						!ToolManagerHelper.IsToolChangeFromNotebook(xmlTool))
					{
						// kluge #2 of this method: if VelleVio sees "setstate mode=pen source=software" and it
						// didn't set it that way, it's got to be a "mouse". Bring in a forement mouse and use
						// it as the third parameter of the toolchange!!
						types.Add(InputType.Mouse);
					}
				}
				if (mode == "finger")
				{
					types.Add(InputType.Finger);

					// for now, allow software source/finger pointer combination.
					// if VelleVio sees "setstate mode=finger source=software" and it
					// didn't set it that way, it's got to be a "mouse".
					if (!string.IsNullOrEmpty(source) && source.ToLower() == "software" &&
						!ToolManagerHelper.IsToolChangeFromVelleVio(xmlTool) &&
						!ToolManagerHelper.IsToolChangeFromNotebook(xmlTool))
                    {
						types.Add(InputType.Mouse);
                    }
                }
				if (mode == "eraser")
				{
					types.Add(InputType.Eraser);
				}
			}
			else if (!string.IsNullOrEmpty(source) && source.ToLower() == "software")
			{
				if (!ToolManagerHelper.IsToolChangeFromNotebook(xmlTool) &&
					!ToolManagerHelper.IsToolChangeFromVelleVio(xmlTool))
					types.Add(InputType.Mouse);

				types.Add(InputType.Pen);
			}
			else
			{
				// no mode and no software source: derive the pointer from the tool type
				switch (newTool.ToolType)
				{
					case ToolType.Eraser:
						types.Add(InputType.Eraser);
						break;
					case ToolType.Pen:
						types.Add(InputType.Pen);
						break;
					case ToolType.Mouse:
						// a mouse tool is handled as a "pen"
						types.Add(InputType.Pen);
						break;
				}

			}

			// if a SetState asks for a mouse, create a mouse pointer. We use
			// this in SMARTTouch to dipslay ink, even though the user can control the mouse.
			if (newTool.ToolType == ToolType.Mouse && !types.Contains(InputType.Mouse))
            {
				// a tool coming from a tool contact doesn't get a mouse input.
				if (source == null || source != "tool contact")
				{
					types.Add(InputType.Mouse);
				}
            }

			if (PointerTypeChanged != null)
			{
				PointerTypeChanged(boardNum, pointerID, newTool, types.ToArray());
			}
		}

		/// <summary>
		/// Simulate a "philwave" type event using simulated local coordinates.
		/// </summary>
		/// <param name="bstrXMLAnnotation"></param>
		void SbsdkEvents_OnXMLAnnotation(string bstrXMLAnnotation)
		{
			// Annotations are replayed as contacts only when there is a target window and a
			// Contact listener.
			if (_hWnd != IntPtr.Zero && Contact != null)
			{
				Stroke stroke = Stroke.FromXml(bstrXMLAnnotation);

				// for some reason, erase works slightly diffrerently betweeh SBSDK and VELLEVIO so we need to troubleshoot an issue where a line is left from a PointDown to next larger PointUp
				// simply, just try to interpolate points.
				if (stroke.ToolType == SBSDKHelper.ToolType.Eraser)
				{
					stroke.InterpolatePoints();
				}
				// philwave, bizaardly, doesn't generate pen up/down messages for erase strokes. instead, it treats it as a series of moves.
				// but, that's not enough. Now we have to generate a pendown first.
				// we simulate in this way so that we use the same processing path was would normally take for a penup/down annotation.
				// in addition, we need to simulate the setint context because we are not using philwave, where we get those themselves

				SbsdkEvents_OnXMLToolChange(ALLBOARDSOPENLOOP, bstrXMLAnnotation);

				int maxPoints = stroke.Points.Length;
				for (int idx = 0; idx < maxPoints; idx++)
				{
					System.Drawing.Point pt = new System.Drawing.Point((int)stroke.Points[idx].X, (int)stroke.Points[idx].Y);

					// convert the screen coordinate to our client area
					NativeInteropMethods.ScreenToClient(_hWnd, ref pt);

					// Client pixels are divided by the DPI factor; for example x = 300 at DPIX 1.5
					// gives 200.
					float screenX = (float)((double)pt.X / DPIUtils.DPIX), screenY = (float)((double)pt.Y / DPIUtils.DPIY);

					// first point; make it down
					if (idx == 0)
					{
						Contact(0, ContactType.SBCSDK_CONTACT_DOWN, ALLBOARDSOPENLOOP, ALLBOARDSOPENLOOP, screenX, screenY, 0, 0, 0, 0, 0, 0, 0, 0);

						// if the stroke is less than four points, we need to simulate a move, because Windows 8 doesn't do simple one-finger taps. It's supposed to be a drag!
						if(maxPoints < 4)
							Contact(0, ContactType.SBCSDK_CONTACT_MOVE, ALLBOARDSOPENLOOP, ALLBOARDSOPENLOOP, screenX, screenY, 0, 0, 0, 0, 0, 0, 0, 0);
					}

					// last point; make it up. We don't have handling here yet for multiple strokes in one annotation.
					if (idx == maxPoints - 1)
					{
						Contact(0, ContactType.SBCSDK_CONTACT_UP, ALLBOARDSOPENLOOP, ALLBOARDSOPENLOOP, screenX, screenY, 0, 0, 0, 0, 0, 0, 0, 0);
					}

					// simulate a move event; we go through the middleman so that the messages use normal SBSDK processing semantics
					if (idx > 0 && idx < maxPoints - 1)
					{
						Contact(0, ContactType.SBCSDK_CONTACT_MOVE, ALLBOARDSOPENLOOP, ALLBOARDSOPENLOOP, screenX, screenY, 0, 0, 0, 0, 0, 0, 0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Update the list of attached boards for the window handle we own!
		/// </summary>
		private RECT previousRect = new RECT();
		public void UpdateAttachedBoardList()
		{
			System.Windows.Rect boundingRect = NativeInteropHelpers.GetWindowRectEx(_hWnd);
			RECT r = new RECT();
			r._Left = (int)boundingRect.Left;
			r._Top = (int)boundingRect.Top;
			r._Right = (int)boundingRect.Right;
			r._Bottom = (int)boundingRect.Bottom;

			// don't do anything unless the window place has actually changed, this is a very expensive operation
			// to call SBSDK when it has not actually changed
			if (proxyClient != null)
			{
				if (
                    r._Left != previousRect._Left ||
					r._Top != previousRect._Top ||
					r._Bottom != previousRect._Bottom ||
					r._Right != previousRect._Right
					)
				{
					// Width and height come from absolute differences, so a rectangle with swapped
					// edges still gives a positive size.
					AttachedBoardList = BoardInfo.GetInstance(proxyClient).WindowLocation(new System.Drawing.Rectangle(r._Left, r._Top, Math.Abs(r._Left - r._Right), Math.Abs(r._Top - r._Bottom)));

					foreach (int boardNum in AttachedBoardList)
					{
						Logger.Log(LogLevel.Info, "XmlAnnotWindowHandler:UpdateAttachedBoardList", "Board IDs are now: {0}", boardNum);							
					}

					// remember the latest AnnotationWindow coordinates
					previousRect._Left = r._Left;
					previousRect._Top = r._Top;
					previousRect._Bottom = r._Bottom;
					previousRect._Right = r._Right;
				}
			}

		}

		#region Private Interface.

		#region Initializer
		private void InitializeComponent()
		{
			this.Height = 0D;
			this.Left = -20000D;
			this.Name = "PresentationSBSDKHelper";
			this.Opacity = 0D;
			this.ShowInTaskbar = false;
			this.Title = "PresentationSBSDKHelper";
			this.Top = 0D;
			this.Width = 112D;
			this.WindowStyle = System.Windows.WindowStyle.None;
		}
		#endregion

		#region Member Variables
		private SBSDKProxyClient proxyClient = null;
		private DispatcherTimer proxyTimer = null;
		private BoardInfo _boardInfoInstance = null;
		private IntPtr _hWnd = IntPtr.Zero;
		private List<int> m_attachedBoardList = null;
		private Boolean _bConnected = false;
		#endregion
		#endregion
	}
}
