using System;
using System.Collections.Generic;
using System.Drawing;
using SBSDKComWrapperLib;

namespace ViewerSBSDKUtilities
{
	/// <summary>
	/// Singleton of the attached boards (display rectangle, model, multi-touch mode), read from the
	/// SDK when first asked for and again on each board status change. Boards are numbered from 1
	/// to the board count.
	/// </summary>
	public class BoardInfo
	{
		private static BoardInfo _instance;

		private ISBSDKBaseClass2_3 sbSDK;
		private ISBSDKBaseClassEx sbSDKEx;
		private Dictionary<int, Rectangle> m_boardRects = new Dictionary<int, Rectangle>();
		private Dictionary<int, byte> m_boardModels = new Dictionary<int, byte>();
		private Dictionary<int, bool> m_multiTouch = new Dictionary<int, bool>();

		private BoardInfo()
		{
			sbSDK = new SBSDKBaseClass2();
			sbSDKEx = new SBSDKBaseClassEx();
			// The SDK answers SBSDKGetMultiPointerMode with this event.
			((_ISBSDKBaseClass2_3Events_Event)sbSDK).OnDViTMultiPointerMode += (board, bOn) => m_multiTouch[board] = bOn;
			helper_BoardStatusChanged();
		}

		public static BoardInfo GetInstance()
		{
			if (_instance == null)
			{
				_instance = new BoardInfo();
			}
			return _instance;
		}

		public void helper_BoardStatusChanged()
		{
			lock (m_boardRects)
			{
				m_boardRects.Clear();
				m_boardModels.Clear();
				for (int i = sbSDKEx.SBSDKGetBoardCount(); i > 0; i--)
				{
					if (sbSDKEx.SBSDKGetBoardStatus(i) == _SBCSDK_BOARD_STATUS.SBC_BOARD_OPEN)
					{
						int top, left, bottom, right;
						sbSDKEx.SBSDKGetBoardDisplayRectangle(i, out top, out left, out bottom, out right);
						m_boardRects[i] = new Rectangle(left, top, right - left, bottom - top);
						m_boardModels[i] = sbSDK.SBSDKGetBoardModelNumber(i);
						sbSDK.SBSDKGetMultiPointerMode(i);
					}
				}
			}
		}

		public bool HasAttachedBoard()
		{
			return m_boardRects.Count > 0;
		}

		/// <summary>
		/// The boards the rectangle overlaps by at least 20 by 20; thinner slivers do not count.
		/// </summary>
		public List<int> WindowLocation(Rectangle rectToIntersect)
		{
			List<int> windowBoards = new List<int>();
			lock (m_boardRects)
			{
				foreach (KeyValuePair<int, Rectangle> kvp in m_boardRects)
				{
					Rectangle r = Rectangle.Intersect(kvp.Value, rectToIntersect);
					if (r.Width >= 20 && r.Height >= 20)
					{
						windowBoards.Add(kvp.Key);
					}
				}
			}
			return windowBoards;
		}

		/// <summary>
		/// Boards that only work as HID devices: the UF55/UF65 (0xB1, 0xB0) and ED IFP (0xAD)
		/// models, and the SBID400 (0x67), Seville (0x9F) and NW2700 (0xA2) while multi-touch is off.
		/// </summary>
		public bool IsHIDModeOnly(int boardNum)
		{
			byte model;
			if (!m_boardModels.TryGetValue(boardNum, out model))
			{
				return false;
			}
			bool multiTouch;
			m_multiTouch.TryGetValue(boardNum, out multiTouch);
			return model == 0xAD || model == 0xB1 || model == 0xB0
				|| ((model == 0x67 || model == 0x9F || model == 0xA2) && !multiTouch);
		}
	}
}
