using System;
using System.Collections.Generic;
using System.Drawing;
using DraveZo.SBSDK;
using SBSDKComWrapperLib;
using System.Windows;
using Point = System.Windows.Point;

namespace DraleRix
{
    /// <summary>
    /// Singleton cache of attached boards. It is filled at construction and again on each
    /// CheckBoardChangedStatus, and is keyed by SBSDK board number from 1 upward.
    /// </summary>
    public class BoardInfo : DraveZo.SBSDK.IBoardDataSource
    {
        /// <summary>
        /// Used to hold the singleton instance
        /// </summary>
        static private BoardInfo _instance;

        /// <summary>
        /// Indicate whether there is attached SB 
        /// </summary>
        private bool _bBoardAttached;

        /// <summary>
        /// Cache the board-related information. The board number as the key
        /// </summary>
        Dictionary<int, BoardProperty> m_boardInfo = new Dictionary<int, BoardProperty>();


        /// <summary>
        /// Calligraphic ink settimg
        /// </summary>
        public bool CalligraphicInk { get; set; }

        private DateTime _lastAttachedBoardCheck = DateTime.Now;

        private SBSDKInstance _sbsdkInstance;

        /// <summary>
        /// Construct
        /// </summary>
        private BoardInfo(SBSDKInstance sbsdkInstance)
        {
            _sbsdkInstance = sbsdkInstance;
            // A null SDK instance is allowed: every query then returns an empty result, and the
            // cache stays empty.
            if (_sbsdkInstance != null)
            {
                _sbsdkInstance.MultiTouchChanged += new DViTMultiPointerModeHandler(_sbsdkInstance_MultiTouchChanged);
                _sbsdkInstance.PenIdEnabled += new PenIdEnabledHandler(_sbsdkInstance_PenIdEnabled);
            }
            // Get current board information
            GetBoardProperties();
        }

        internal static void Initialize(SBSDKInstance sbsdkInstance)
        {
            // The first SDK instance is kept. Later calls are ignored until Reset clears the
            // singleton.
            if (_instance == null)
            {
                _instance = new BoardInfo(sbsdkInstance);
            }
        }

        /// <summary>
        /// Reset
        /// </summary>
        static public void Reset()
        {
            if (_instance != null && _instance._sbsdkInstance != null)
            {
                // Only the multi-touch handler is removed. The next Initialize builds a new
                // instance that subscribes again.
                _instance._sbsdkInstance.MultiTouchChanged -= new DViTMultiPointerModeHandler(_instance._sbsdkInstance_MultiTouchChanged);
            }
            // Force the instance to be set to NULL. We would get the new instance from BoardFactory
            _instance = null;
        }

        /// <summary>
        /// Get instance
        /// </summary>
        /// <returns></returns>
        static public BoardInfo GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Interface
        /// Get attached SB rect
        /// </summary>
        /// <param name="boardNumber"></param>
        /// <returns></returns>
        public System.Drawing.Rectangle GetBoardRect(int boardNumber)
        {
            if (_sbsdkInstance == null)
            {
                return new System.Drawing.Rectangle(0, 0, 0, 0);
            }
            return _sbsdkInstance.GetBoardRect(boardNumber);
        }

        /// <summary>
        /// Interface
        /// Get board count - both attached and unattached!!!!
        /// </summary>
        /// <returns></returns>
        public int GetBoardCount()
        {
            if (_sbsdkInstance == null)
            {
                return 0;
            }
            return _sbsdkInstance.GetBoardCount();
        }

        /// <summary>
        /// Is the board attched - only attached board number
        /// </summary>
        /// <param name="boardNumber"></param>
        /// <returns></returns>
        public bool IsBoardAttached(int boardNumber)
        {
            if (_sbsdkInstance == null)
            {
                return false;
            }
            return _sbsdkInstance.IsBoardAttached(boardNumber);
        }

        /// <summary>
        /// Get the touch recognition setting from board setting
        /// </summary>
        /// <param name="boardNumber"></param>
        /// <returns></returns>
        public bool IsTouchRecognitionEnabled(int boardNumber)
        {
            if (_sbsdkInstance == null)
            {
                return false;
            }
            return _sbsdkInstance.IsTouchRecognitionEnabled(boardNumber);
        }

        /// <summary>
        /// Get the board model
        /// </summary>
        /// <param name="boardNum"></param>
        /// <returns></returns>
        public byte BoardModelNumber(int boardNum)
        {
            if (_sbsdkInstance == null)
            {
                return 0;
            }
            return _sbsdkInstance.GetModelNumber(boardNum);
        }

        /// <summary>
        /// Get the drivers ink setting
        /// </summary>
        /// <returns></returns>
        public bool IsCalligraphicInk()
        {
            if (_sbsdkInstance == null)
            {
                return false;
            }
            return _sbsdkInstance.GetBoardDriversCalligraphicInkSetting();
        }

        /// <summary>
        /// Does attach at least one single board?
        /// </summary>
        /// <returns></returns>
        public bool HasAttachedBoard()
        {
            // If the last check was within 200 milliseconds, skip the SBSDK check
            // The actual simulation result indicates we have at least 150+ millisecond 
            // overhead for this function call. The requirement is a board must be seen
            // within 1 second after it is attached.
            DateTime nowTime = DateTime.Now;
            // Calls within 200 ms of the last check return the cached flag. The answer comes from
            // the cache filled by GetBoardProperties, not from a fresh SBSDK query, so a newly
            // attached board shows up only after CheckBoardChangedStatus refreshes the cache.
            if ((nowTime - _lastAttachedBoardCheck).TotalMilliseconds < 200)
            {
                return _bBoardAttached;
            }
            
            bool result = false;
            // An empty cache means no attached board, because only attached boards are added to
            // it.
            if (m_boardInfo.Count > 0)
            {
                result = true;
            }
            _bBoardAttached = result;
            _lastAttachedBoardCheck = DateTime.Now;
            return result;
        }

        /// <summary>
        /// Check all required board status and save it
        /// </summary>
        private void GetBoardProperties()
        {
            // Lock the dictionary
            lock (m_boardInfo)
            {
                m_boardInfo.Clear();
                bool bAttached = false;
                // Boards are numbered from 1 up to the count, so index 0 is never queried. The
                // count includes unattached boards, and those are skipped below.
                for (int i = GetBoardCount(); i > 0; i--)
                {
                    BoardProperty boardProperty = new BoardProperty();
                    if (IsBoardAttached(i))
                    {
                        bAttached = true;
                        // Save all important parameters
                        // Mdoel number
                        byte boardModel = BoardModelNumber(i);
                        boardProperty.ModelNumber = boardModel;
                        Rectangle boardRectangle = GetBoardRect(i);
                        boardProperty.BoardRect = DraveZo.RectHelpers.RectFromRectangle(boardRectangle);
                        boardProperty.TouchRecognitionEnabled = IsTouchRecognitionEnabled(i);
                        // Multi-touch starts off false and is set only by the MultiTouchChanged
                        // callback. The capability and multi-touch property requests below are
                        // what prompt that callback.
                        boardProperty.MultiTouchEnabled = false;
                        boardProperty.CalligraphicInk = IsCalligraphicInk();
                        // After this call, the first entry "CalligraphicInk" may not be true. so we need keep it
                        // here
                        CalligraphicInk = boardProperty.CalligraphicInk;
                        // The board is stored before the SBSDK requests, so a callback for this
                        // board number finds the entry and can update it.
                        m_boardInfo.Add(i, boardProperty);
                        if (_sbsdkInstance != null)
                        {
                            // Get multi-touch for each board we are interested
                            _sbsdkInstance.GetBoardCapabilities(i, _SBCSDK_BOARD_CAPABILITIES.SBCSDK_BOARD_CAPABILITY_MULTI);
                            if (boardModel == BoardModels.SB_MODEL_SEVILLE)
                            {
                                // Get all Seville boards' multi-touch property and update it when firing out the property change event
                                _sbsdkInstance.GetMultiTouchProperty(i);
                            }
                        }
                    }
                }
                // Refreshing also resets the HasAttachedBoard cache, so the next call within 200
                // ms returns this result.
                _bBoardAttached = bAttached;
                _lastAttachedBoardCheck = DateTime.Now;
            }
        }

        /// <summary>
        /// Convert window rectangle to board location
        /// </summary>
        /// <param name="rectToIntersect"></param>
        /// <returns></returns>
        public List<int> WindowLocation(Rect rectToIntersect)
        {
            List<int> boardLocation = new List<int>();

            // Find the intersection with all connected SB
            foreach (KeyValuePair<int, BoardProperty> boardInfo in m_boardInfo)
            {
                Rect intersection = Rect.Intersect(boardInfo.Value.BoardRect, rectToIntersect);
                // A rectangle that only touches a board edge gives zero width or height. An
                // overlap smaller than 10 by 10 (for example 300 by 8) is also ignored, so a
                // window just grazing a board is not counted.
                if (intersection.Width != 0 || intersection.Height != 0)
                {
                    if (intersection.Width >= 10 && intersection.Height >= 10)
                    {
                        boardLocation.Add(boardInfo.Key);
                    }
                }
            }

            return boardLocation;
        }

        /// <summary>
        /// Convert window point to board location
        /// </summary>
        /// <param name="ptToIntersect"></param>
        /// <returns></returns>
        public List<int> WindowLocation(Point ptToIntersect)
        {
            List<int> boardLocation = new List<int>();

            // Find the intersection with all connected SB
            foreach (KeyValuePair<int, BoardProperty> boardInfo in m_boardInfo)
            {
                // A point on a shared edge lies in both rectangles, so it can return two boards.
                if (boardInfo.Value.BoardRect.Contains(ptToIntersect))
                {
                    boardLocation.Add(boardInfo.Key);
                }
            }

            return boardLocation;
        }

        /// <summary>
        /// Is the custom window intersected with Seville?
        /// </summary>
        /// <param name="windowRect"></param>
        /// <returns></returns>
        public bool IsBoardSeville(Rect windowRect)
        {
            return IsBoardModelInList(BoardModels.SB_MODEL_SEVILLE, WindowLocation(windowRect));
        }

        /// <summary>
        /// Is the point on a Seville?
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool IsBoardSeville(Point pt)
        {
            return IsBoardModelInList(BoardModels.SB_MODEL_SEVILLE, WindowLocation(pt));
        }

        /// <summary>
        /// Is the point on a SBID400/NW2700?
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool IsBoardSBID400(Point pt)
        {
            List<int> boardLocation = WindowLocation(pt);
            return IsBoardModelInList(BoardModels.SB_MODEL_SBID400, boardLocation) || IsBoardModelInList(BoardModels.SB_MODEL_NW2700, boardLocation);
        }

        /// <summary>
        /// Check if a window is attached to the SB of the specified model
        /// </summary>
        /// <param name="boardModel"></param>
        /// <param name="boardList"></param>
        /// <returns></returns>
        public bool IsBoardModelInList(byte boardModel, List<int> boardList)
        {
            if (boardList.Count > 0)
            {
                foreach (int boardNumber in boardList)
                {
                    // Every number in the list must be a key of the cache. Lists from
                    // WindowLocation always meet this, but any other number throws
                    // KeyNotFoundException.
                    byte model = m_boardInfo[boardNumber].ModelNumber;
                    if (model == boardModel)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// C4 4 series board with pen touch enabled
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool IsBoardSB4SeriesWithMultiTouch(Point pt)
        {
            bool result = false;
            List<int> boards = WindowLocation(pt);
            if (boards.Count > 0)
            {
                foreach (int boardNumber in boards)
                {
                    byte model = m_boardInfo[boardNumber].ModelNumber;
                    // The condition is met if any board under the point is one of these models and
                    // has multi-touch on.
                    if (model == BoardModels.SB_MODEL_SBID400 || model == BoardModels.SB_MODEL_SEVILLE || model == BoardModels.SB_MODEL_NW2700)
                    {
                        if (m_boardInfo[boardNumber].MultiTouchEnabled)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// check if the SB is SB400
        /// </summary>
        /// <param name="windowRect"></param>
        /// <returns></returns>
        public bool IsSB400SingleTouch(Rect windowRect)
        {
            List<int> boardLocation = WindowLocation(windowRect);
            bool result = false;
            if (boardLocation.Count > 0)
            {
                foreach (int boardNumber in boardLocation)
                {
                    byte model = m_boardInfo[boardNumber].ModelNumber;
                    // Returns true if any overlapped board of these models has multi-touch off,
                    // even when another overlapped board has it on.
                    if (model == BoardModels.SB_MODEL_SBID400 || model == BoardModels.SB_MODEL_SEVILLE || model == BoardModels.SB_MODEL_NW2700)
                    {
                        if (!m_boardInfo[boardNumber].MultiTouchEnabled)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        public bool IsBoardOnlySupportMouse(Rect windowRect)
        {
            List<int> boardLocation = WindowLocation(windowRect);
            bool result = false;
            if (boardLocation.Count > 0)
            {
                foreach (int boardNumber in boardLocation)
                {
                    if (IsBoardOnlySupportMouse(boardNumber))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Is this board number belong to the board only supports mouse?
        /// </summary>
        /// <param name="boardNum"></param>
        /// <returns></returns>
        public bool IsBoardOnlySupportMouse(int boardNum)
        {
            bool result = false;
            
            if (m_boardInfo.ContainsKey(boardNum))
            {
                byte model = m_boardInfo[boardNum].ModelNumber;
                // Seville counts as mouse-only only while its multi-touch is off. SBID400 and
                // NW2700 are always mouse-only here, whatever their multi-touch setting.
                if (model == BoardModels.SB_MODEL_PROJECTOR_UF75WI
                    || model == BoardModels.SB_MODEL_SBID400 || model == BoardModels.SB_MODEL_NW2700
                    || (model == BoardModels.SB_MODEL_SEVILLE && !m_boardInfo[boardNum].MultiTouchEnabled)
                   )
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Is this board number belong to the board only supports HID?
        /// Note: UF75 also supports HID and non-HID mode. But we don't list it in the below list 
        /// </summary>
        /// <param name="boardNum"></param>
        /// <returns></returns>
        public bool IsHIDModeOnly(int boardNum)
        {
            bool result = false;

            if (m_boardInfo.ContainsKey(boardNum))
            {
                byte model = m_boardInfo[boardNum].ModelNumber;
                if (model == BoardModels.SB_MODEL_ED_IFP || model == BoardModels.SB_MODEL_4055 || model == BoardModels.SB_MODEL_4065 // UF65/UF55
                    || ((model == BoardModels.SB_MODEL_SBID400 || model == BoardModels.SB_MODEL_SEVILLE || model == BoardModels.SB_MODEL_NW2700)
                    // SB400, Seville or NW2700, when it does not support MT 
                    && !m_boardInfo[boardNum].MultiTouchEnabled))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Board status has been changed
        /// </summary>
        /// <returns></returns>
        public BoardChangedStatus CheckBoardChangedStatus(out int boardNum)
        {
            // Only one status is returned. With several changes, the last board checked in the
            // loop wins, and a board count change takes priority over the rest.
            BoardChangedStatus boardStatus = BoardChangedStatus.UnChanged;
            BoardProperty oldSB = null;

            boardNum = 0;
            // Save all board information before refreshing the new information
            Dictionary<int, BoardProperty> oldBoardInfo = new Dictionary<int, BoardProperty>();
            // Only the references are copied, not the BoardProperty objects. This comparison still
            // works because GetBoardProperties builds new objects instead of changing the old
            // ones.
            oldBoardInfo.Clear();
            foreach (KeyValuePair<int, BoardProperty> boardInfo in m_boardInfo)
            {
                oldBoardInfo.Add(boardInfo.Key, boardInfo.Value);
            }
            GetBoardProperties();
            // Check board count
            if (oldBoardInfo.Count != m_boardInfo.Count)
            {
                boardStatus = BoardChangedStatus.BoardCountChanged;
            }
            else
            {
                foreach (KeyValuePair<int, BoardProperty> boardInfo in m_boardInfo)
                {
                    // The count matches but a key is missing, so one board was replaced by
                    // another. This is reported as a count change.
                    if (oldBoardInfo.TryGetValue(boardInfo.Key, out oldSB))
                    {
                        if (oldSB.TouchRecognitionEnabled != boardInfo.Value.TouchRecognitionEnabled)
                        {
                            boardStatus = BoardChangedStatus.TouchRecognitionChanged;
                            boardNum = boardInfo.Key;
                        }
                        else if (!oldSB.BoardRect.Equals(boardInfo.Value.BoardRect))
                        {
                            boardStatus = BoardChangedStatus.BoardOrientChanged;
                            boardNum = boardInfo.Key;
                        }
                        else if (oldSB.CalligraphicInk != boardInfo.Value.CalligraphicInk)
                        {
                            boardStatus = BoardChangedStatus.CalligraphicInkChanged;
                            // Board number doesn't matter
                        }
                    }
                    else
                    {
                        boardStatus = BoardChangedStatus.BoardCountChanged;
                    }
                }
            }
            return boardStatus;
        }

        /// <summary>
        /// SB_MultiTouchHandler function event handler. This function gets SBSDK multi-touch callback
        /// and records that the multi-touch capability has been changed
        /// </summary>
        /// <param name="boardNum">board number</param>
        /// <param name="isOn">multi-touch on/off</param>
        private void _sbsdkInstance_MultiTouchChanged(int boardNum, bool isOn)
        {
            // Callbacks for boards not in the cache are dropped. A board attached after the last
            // refresh gets its setting only after the next capability request.
            if (m_boardInfo.ContainsKey(boardNum))
            {
                m_boardInfo[boardNum].MultiTouchEnabled = isOn;
            }
        }

        /// <summary>
        /// SB_PenIdEnabledHandler function event handler. This function gets SBSDK pen id enabled callback
        /// and records that the pen id setting has been changed
        /// </summary>
        /// <param name="boardNum">board number</param>
        /// <param name="isEnabled">pen id is enabled/disabled</param>
        private void _sbsdkInstance_PenIdEnabled(int boardNum, bool isEnabled)
        {
            if (m_boardInfo.ContainsKey(boardNum))
            {
                m_boardInfo[boardNum].PenIdEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Check if a board supports Touch Recognition
        /// </summary>
        /// <param name="boardNum"></param>
        /// <returns></returns>
        public bool SupportsTouchRecognition(int boardNum)
        {
            bool result = false;
            if (m_boardInfo.ContainsKey(boardNum))
            {
                result = m_boardInfo[boardNum].TouchRecognitionEnabled;
            }
            return result;
        }

        /// <summary>
        /// Check if a board has touch aware corners
        /// </summary>
        /// <param name="boardNum"></param>
        /// <returns></returns>
        public bool SupportsTouchInput(int boardNum)
        {
            bool result = false;
            if (m_boardInfo.ContainsKey(boardNum))
            {
                byte boardModel = m_boardInfo[boardNum].ModelNumber;
                // The models listed here report no touch input. Every other cached model,
                // including unknown ones, counts as touch-capable.
                if (boardModel == BoardModels.SB_MODEL_SYMPODIUM
                    || boardModel == BoardModels.SB_MODEL_SYMPODIUM_ID250
                    || boardModel == BoardModels.SB_MODEL_SYMPODIUM_ID350
                    || boardModel == BoardModels.SB_MODEL_SYMPODIUM_ID370
                    || boardModel == BoardModels.SB_MODEL_SYMPODIUM_ID420
                    || boardModel == BoardModels.SB_MODEL_SMART_SLATE_WS100
                    || boardModel == BoardModels.SB_MODEL_SMART_SLATE_WS200
                    || boardModel == BoardModels.SB_MODEL_PODIUM_PHASE1_18
                    || boardModel == BoardModels.SB_MODEL_PODIUM_PHASE1_24
                    || boardModel == BoardModels.SB_MODEL_PODIUM_PHASE2_18
                    || boardModel == BoardModels.SB_MODEL_PODIUM_PHASE2_24
                    || boardModel == BoardModels.SB_MODEL_PROJECTOR_UF75WI
                    || boardModel == BoardModels.SB_MODEL_VIPER)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Is One Touch Reward enabled?
        /// </summary>
        /// <param name="boardNum"></param>
        /// <returns></returns>
        public bool SupportsOneTouchReward(int boardNum)
        {
            bool result = false;
            if (m_boardInfo.ContainsKey(boardNum))
            {
                // The model is read live from the SDK, not from the cache. This dereferences
                // _sbsdkInstance without a null check; it only runs when the cache is non-empty.
                byte boardModel = _sbsdkInstance.GetModelNumber(boardNum);
                if (this.SupportsTouchRecognition(boardNum))
                {
                    // Only 6 series, 7 series and newer hardware supports One Touch Reward
                    if (boardModel == BoardModels.SB_MODEL_MAGNUS)   // 6070
                    {
                        return true;
                    }
                    else if (boardModel == BoardModels.SB_MODEL_CARRERA || // 7070
                            boardModel == BoardModels.SB_MODEL_DASH ||      // 7055
                            boardModel == BoardModels.SB_MODEL_DASH2)       // UFX7055
                    {
                        return true;
                    }
                    else if (boardModel == BoardModels.SB_MODEL_CARRERA_IFP) // UF75
                    {
                        return true;
                    }
                }
                return false;
            }

            return result;
        }
        
        /// <summary>
        /// Whether this board supports Pen-ID.
        /// </summary>
        /// <param name="boardNumber"></param>
        /// <returns></returns>
        public bool SupportsPenId(int boardNumber)
        {
            bool result = false;
            if (m_boardInfo.ContainsKey(boardNumber))
            {
                result = m_boardInfo[boardNumber].PenIdEnabled;
            }
            return result;
        }

        /// <summary>
        /// Get the list that presents the connected boards.
        /// </summary>
        /// <returns></returns>
        public List<int> GetConnectedBoardList()
        {
            List<int> boardList = new List<int>();
            Dictionary<int, BoardProperty>.KeyCollection keys =
            m_boardInfo.Keys;
            foreach (int key in keys)
            {
                boardList.Add(key);
            }
            return boardList;
        }
        
        /// <summary>
        /// Get the driver ink setting
        /// </summary>
        /// <returns></returns>
        public bool GetDriversCalligraphicInk()
        {
            // Once Initialize has run, this returns the value cached at the last refresh rather
            // than asking the driver.
            if (_instance != null)
            {
                return _instance.CalligraphicInk;
            }
            if (_sbsdkInstance == null)
            {
                return false;
            }
            return _sbsdkInstance.GetBoardDriversCalligraphicInkSetting();
        }
    }

    public class BoardProperty
    {
        public byte ModelNumber
        {
            get;
            set;
        }

        public bool TouchRecognitionEnabled
        {
            get;
            set;
        }

        public Rect BoardRect
        {
            get;
            set;
        }

        public bool MultiTouchEnabled
        {
            get;
            set;
        }

        public bool CalligraphicInk
        {
            get;
            set;
        }

        public bool PenIdEnabled
        {
            get;
            set;
        }
    }
}
