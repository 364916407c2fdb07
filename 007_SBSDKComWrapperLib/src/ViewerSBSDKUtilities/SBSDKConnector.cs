using System;
using System.Windows;
using DraveZo;
using SBSDKComWrapperLib;

namespace ViewerSBSDKUtilities
{
	/// <summary>
	/// The document viewer's link to the board SDK: attaches one window and raises the SDK's
	/// contacts on it, its tool changes and its board status changes as events.
	/// </summary>
	public class SBSDKConnector
	{
		public event BoardStatusChangeHandler BoardStatusChanged;
		public event ToolChangeHandler SBToolChange;
		public event SBInkStartHandler SBContactStart;
		public event SBInkMoveHandler SBContactMove;
		public event SBInkEndHandler SBContactEnd;

		private ISBSDKBaseClass2_3 sbSDK;
		private _ISBSDKBaseClass2_3Events_Event sbSDKEvents;
		private int m_hWndAttach;
		private int m_hWndMain;
		private int sbSDKMessageID;

		/// <summary>
		/// Contacts are taken on hWndAttach, or on the main window when hWndAttach is zero.
		/// </summary>
		public SBSDKConnector(IntPtr hWndMain, IntPtr hWndAttach)
		{
			m_hWndAttach = (hWndAttach == IntPtr.Zero ? hWndMain : hWndAttach).ToInt32();
			m_hWndMain = hWndMain.ToInt32();
			sbSDK = new SBSDKBaseClass2();
			sbSDKEvents = (_ISBSDKBaseClass2_3Events_Event)sbSDK;
		}

		public void Init()
		{
			sbSDKEvents.OnMultiPointContact += sbSDKEvents_OnMultiPointContact;
			sbSDKEvents.OnXMLToolChange += sbSDKEvents_OnXMLToolChange;
			sbSDKEvents.OnBoardStatusChange += sbSDKEvents_OnBoardStatusChange;
			// The SDK posts its registered message to the main window when data waits; the main
			// window's hook then has it processed, which raises the events.
			try
			{
				sbSDKMessageID = NativeInteropMethods.RegisterWindowMessageA("SBSDK_NEW_MESSAGE");
			}
			catch (DllNotFoundException)
			{
				/* No user32 (not Windows): the SDK raises its events without the message. */
			}
			catch (EntryPointNotFoundException)
			{
			}
			if (sbSDKMessageID != 0)
			{
				HookupWndProc(new IntPtr(m_hWndMain));
			}
			sbSDK.SBSDKAttachWithMsgWnd(m_hWndAttach, false, m_hWndMain);
		}

		private void HookupWndProc(IntPtr hWnd)
		{
			System.Windows.Interop.HwndSource source = System.Windows.Interop.HwndSource.FromHwnd(hWnd);
			if (source != null)
			{
				source.AddHook(WndProc);
			}
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == sbSDKMessageID)
			{
				sbSDK.SBSDKProcessData();
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Contacts and tool changes come through the SDK, with the board's mouse events sent
		/// conditionally as DraleRix does; the boards' current tools are asked for once.
		/// </summary>
		public void SetSBSDKAttributes()
		{
			sbSDK.SBSDKSendMultiPointContacts(true);
			sbSDK.SBSDKSetSendXMLToolChanges(true);
			sbSDK.SBSDKSetSendMouseEvents(m_hWndAttach, _SBCSDK_MOUSE_EVENT_FLAG.SBCSDK_MOUSE_EVENTS_OS_SENDS_CONDITIONALLY, -1);
			sbSDK.SBSDKSendToolChangesForAllBoards(_SBCSDK_TOOL_DETAIL.SBCSDK_TOOL_DETAIL_ALLPROPERTIES);
		}

		public void Disconnect()
		{
			sbSDKEvents.OnMultiPointContact -= sbSDKEvents_OnMultiPointContact;
			sbSDKEvents.OnXMLToolChange -= sbSDKEvents_OnXMLToolChange;
			sbSDKEvents.OnBoardStatusChange -= sbSDKEvents_OnBoardStatusChange;
			sbSDK.SBSDKDetach(m_hWndAttach);
		}

		void sbSDKEvents_OnMultiPointContact(int iCount)
		{
			for (int i = 0; i < iCount; i++)
			{
				int hWnd, iTimeStamp, iId;
				_SBCSDK_CONTACT_STATE iState;
				float fX, fY, f;
				sbSDK.SBSDKGetContactData(i, out hWnd, out iState, out iTimeStamp, out iId, out fX, out fY, out f, out f, out f, out f, out f, out f, out f, out f);
				// Contacts on other windows of the process are not ours.
				if (hWnd != m_hWndAttach)
				{
					continue;
				}
				Point pt = new Point(fX, fY);
				if (iState == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN && SBContactStart != null)
				{
					SBContactStart(iId, pt);
				}
				else if (iState == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_MOVE && SBContactMove != null)
				{
					SBContactMove(iId, pt);
				}
				else if (iState == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_UP && SBContactEnd != null)
				{
					SBContactEnd(iId, pt);
				}
			}
		}

		void sbSDKEvents_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
		{
			if (SBToolChange != null)
			{
				SBToolChange(iBoardNumber, ToolManagerHelper.GetPointerIDFromToolchange(bstrXMLTool), bstrXMLTool);
			}
		}

		void sbSDKEvents_OnBoardStatusChange()
		{
			if (BoardStatusChanged != null)
			{
				BoardStatusChanged();
			}
		}
	}
}
