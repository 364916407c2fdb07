using System;
using System.Collections.Generic;
using System.Drawing;
using SBSDKComWrapperLib;

namespace ViewerSBSDKUtilities
{
	/// <summary>
	/// Singleton of the attached boards' display rectangles, read from the SDK when first asked for and again on each board status change. Boards are numbered from 1
	/// to the board count.
	/// </summary>
	public class BoardInfo
	{
		private static BoardInfo _instance;

		private ISBSDKBaseClassEx sbSDKEx;
		private Dictionary<int, Rectangle> m_boardRects = new Dictionary<int, Rectangle>();

		private BoardInfo()
		{
			sbSDKEx = new SBSDKBaseClassEx();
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
				for (int i = sbSDKEx.SBSDKGetBoardCount(); i > 0; i--)
				{
					if (sbSDKEx.SBSDKGetBoardStatus(i) == _SBCSDK_BOARD_STATUS.SBC_BOARD_OPEN)
					{
						int top, left, bottom, right;
						sbSDKEx.SBSDKGetBoardDisplayRectangle(i, out top, out left, out bottom, out right);
						m_boardRects[i] = new Rectangle(left, top, right - left, bottom - top);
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
	}
}
