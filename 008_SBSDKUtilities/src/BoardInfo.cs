using System;
using System.Collections.Generic;

namespace SBSDKUtilities
{
    using System.Drawing;
    using SBSDKComWrapperLib;
    using SBSDKProxyCommon;

    /// <summary>
    /// Singleton for board count, status and display rectangles. A 32-bit process uses the COM SDK
    /// directly; a 64-bit process must go through a proxy client.
    /// </summary>
    public class BoardInfo
    {
        private ISBSDKBaseClassEx sbSDKEx;

        private static BoardInfo _instance;
        private Dictionary<int, Rectangle> m_boardRects = new Dictionary<int, Rectangle>();
        private bool _bBoardAttached = false;
        private DateTime _lastAttachedBoardCheck = DateTime.Now;

        private SBSDKProxyClient _proxyClient;
      
        /// <summary>
        /// In 64-bit the proxy is required, and the constructor calls into it, so the first
        /// GetInstance call must pass one.
        /// </summary>
        private BoardInfo(SBSDKProxyClient proxy = null)
        {
            if (IntPtr.Size < 8)
            {
                sbSDKEx = new SBSDKBaseClassEx();
            }
            else
            {
                if (proxy == null)
                {
                    throw new ArgumentException("A SBSDKProxy instance must be passed when creating a 64 bit BoardInfo instance");
                }

                _proxyClient = proxy;
            }
           
            ResetBoardInfo();
        }

        public static void Initialize()
        {
            GetInstance();
        }

        /// <summary>
        /// Drops the singleton so the next GetInstance rebuilds the board list and rectangles.
        /// </summary>
        public static void Reset()
        {
            // Reset memory to null
            _instance = null;
        }

        private void helper_BoardStatusChanged()
        {
            ResetBoardInfo();
        }

        public static BoardInfo GetInstance(SBSDKProxyClient proxy = null)
        {
            if (_instance == null)
            {
                _instance = new BoardInfo(proxy);
                // Overwrites the proxy with the argument, so in 32-bit it ends up null unless one
                // was passed.
                _instance._proxyClient = proxy;
            }
            else if (proxy != null)
            {
                // No board status change reaches this process, so each caller's (live) proxy reads
                // the boards again.
                _instance._proxyClient = proxy;
                _instance.helper_BoardStatusChanged();
            }
            return _instance;
        }

        public Rectangle GetBoardRect(int boardNumber)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;

            if (IntPtr.Size < 8)
            {
                sbSDKEx.SBSDKGetBoardDisplayRectangle(boardNumber, out top, out left, out bottom, out right);
            }
            else
            {
                var r = _proxyClient.GetBoardRect(boardNumber);
                left = r.x;
                right = r.x + r.width;
                top = r.y;
                bottom = r.y + r.height;
            }

             // Converts edges to width and height; for example left 100 and right 1124 give width
             // 1024.
             return new Rectangle(left, top, right - left, bottom - top);
        }

        public int GetBoardCount()
        {
            if (IntPtr.Size < 8)
            {
                return sbSDKEx.SBSDKGetBoardCount();
            }
            else
            {
                return _proxyClient.GetBoardCount();
            }

        }

        public bool IsBoardAttached(int boardNumber)
        {
            if (IntPtr.Size < 8)
            {
                var status = sbSDKEx.SBSDKGetBoardStatus(boardNumber);
                return status == _SBCSDK_BOARD_STATUS.SBC_BOARD_OPEN;
            }
            else
            {
                var status = _proxyClient.GetBoardStatus(boardNumber);
                return status == SBSDKBoardStatus.Ok;
            }
        }
        
        /// <summary>
        /// Cached for 200 ms, so repeated calls within that window return the last result without
        /// querying the boards.
        /// </summary>
        public bool HasAttachedBoard()
        {
            // This method got slow because it is being called in a timer
            // to check for attached boards, even when no boards have been attached!
            DateTime now = DateTime.Now;
            if ((now - _lastAttachedBoardCheck).TotalMilliseconds < 200)
                return _bBoardAttached;

            bool attached = false;

            BoardInfo boardInfo = BoardInfo.GetInstance();

            // Board numbers run from the count down to 1, so boards are 1-based.
            for (int i = boardInfo.GetBoardCount(); i > 0; i--)
            {
                if (boardInfo.IsBoardAttached(i))
                {
                    attached = true;
                }                
            }

            _bBoardAttached = attached;
            _lastAttachedBoardCheck = DateTime.Now;

            return attached;
        }

        /// <summary>
        /// Rectangles are captured only for attached boards and only here, so WindowLocation
        /// reflects the board state at construction or the last reset.
        /// </summary>
        private void ResetBoardInfo()
        {
            m_boardRects.Clear();
            
            bool bAttached = false;
            
            for (int i = GetBoardCount(); i > 0; i--)
            {
                if (IsBoardAttached(i))
                {
                    bAttached = true;
                    Rectangle rect = GetBoardRect(i);
                    m_boardRects.Add(i, rect);
                }
            }
            _bBoardAttached = bAttached;     
            _lastAttachedBoardCheck = DateTime.Now;

        }

        /// <summary>
        /// Returns the board numbers whose rectangle overlaps the given rectangle by at least 20 by
        /// 20; thinner slivers do not count.
        /// </summary>
        public List<int> WindowLocation(Rectangle rectToIntersect)
        {
            List<int> windowBoards = new List<int>();

            foreach (KeyValuePair<int, Rectangle> kvp in m_boardRects)
            {
                Rectangle r = Rectangle.Intersect(kvp.Value, rectToIntersect);

                if (r.Width != 0 || r.Height != 0)
                {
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
