// Stand-in for the SMART Board SDK's COM classes: SBSDKBaseClass2 (the ISBSDKBaseClass2_3 object
// and its events) and SBSDKBaseClassEx. A plain managed model of the board device, no driver: it
// keeps the boards, the windows attached and the tool last set, and raises the SDK's contact,
// tool-change and XML-annotation events when driven through SBSDKDevice.Raise*.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SBSDKComWrapperLib
{
    /// <summary>One board of the device: its status and its display rectangle (screen edges).</summary>
    public class SBSDKBoard
    {
        public _SBCSDK_BOARD_STATUS Status;
        public int Left, Top, Right, Bottom;

        public SBSDKBoard(int left, int top, int right, int bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
    }

    /// <summary>The board device that every SDK object of the process talks to. Board numbers
    /// start at 1, as the SDK's do: board n is Boards[n - 1].</summary>
    public static class SBSDKDevice
    {
        public static readonly List<SBSDKBoard> Boards = new List<SBSDKBoard> { new SBSDKBoard(0, 0, 1920, 1080) };

        /// <summary>The tool XML last set through the SDK or picked up on a board.</summary>
        public static string ToolXml { get; internal set; }

        internal static readonly List<SBSDKBaseClass2> Objects = new List<SBSDKBaseClass2>();
        internal static readonly Dictionary<int, int> PointerBoards = new Dictionary<int, int>();
        static int nextAppId;

        internal static int NewAppId() { return ++nextAppId; }

        internal static SBSDKBaseClass2[] Live()
        {
            lock (Objects) return Objects.ToArray();
        }

        internal static SBSDKBoard Board(int boardNumber)
        {
            return boardNumber >= 1 && boardNumber <= Boards.Count ? Boards[boardNumber - 1] : null;
        }

        internal static _SBCSDK_BOARD_STATUS Status(int boardNumber)
        {
            SBSDKBoard b = Board(boardNumber);
            return b != null ? b.Status : _SBCSDK_BOARD_STATUS.SBC_BOARD_DEVICE_NOT_FOUND;
        }

        internal static int BoardOfPointer(int pointerId)
        {
            int board;
            lock (PointerBoards) return PointerBoards.TryGetValue(pointerId, out board) ? board : -1;
        }

        /// <summary>A contact on a board over window hWnd: every SDK object with that window attached gets it.</summary>
        public static void RaiseContact(int hWnd, int id, _SBCSDK_CONTACT_STATE state, float x, float y, int boardNumber = 1)
        {
            lock (PointerBoards) PointerBoards[id] = boardNumber;
            foreach (SBSDKBaseClass2 sdk in Live().Where(o => o.sendContacts && o.attached.ContainsKey(hWnd)))
            {
                sdk.RaiseContact(new object[] { hWnd, state, Environment.TickCount, id, x, y });
            }
        }

        /// <summary>A tool picked on a board: it becomes the current tool and every SDK object asking for tool changes gets it.</summary>
        public static void RaiseToolChange(int boardNumber, string xmlTool)
        {
            ToolXml = xmlTool;
            foreach (SBSDKBaseClass2 sdk in Live().Where(o => o.sendToolChanges))
            {
                sdk.RaiseToolChange(boardNumber, xmlTool);
            }
        }

        /// <summary>An annotation drawn over window hWnd, for the SDK objects that attached it with annotations on.</summary>
        public static void RaiseXMLAnnotation(int hWnd, string xmlAnnotation)
        {
            foreach (SBSDKBaseClass2 sdk in Live().Where(o => o.attached.ContainsKey(hWnd) && o.attached[hWnd]))
            {
                sdk.RaiseXMLAnnotation(xmlAnnotation);
            }
        }
    }

    /// <summary>The SDK object of one application: the windows it attached and its event switches.</summary>
    public class SBSDKBaseClass2 : ISBSDKBaseClass2_3, _ISBSDKBaseClass2_3Events_Event
    {
        internal readonly Dictionary<int, bool> attached = new Dictionary<int, bool>();
        internal bool sendContacts, sendToolChanges;
        readonly int appId = SBSDKDevice.NewAppId();
        object[] contact;

        public event _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler OnXMLAnnotation;
        public event _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler OnBoardStatusChange;
        public event _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler OnXMLToolChange;
        public event _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler OnMultiPointContact;
        public event _ISBSDKBaseClass2_3Events_OnBoardCapabilitiesEventHandler OnBoardCapabilities;
        public event _ISBSDKBaseClass2_3Events_OnWindowStateEventHandler OnWindowState;
        public event _ISBSDKBaseClass2_3Events_OnDViTMultiPointerModeEventHandler OnDViTMultiPointerMode;

        public SBSDKBaseClass2()
        {
            lock (SBSDKDevice.Objects) SBSDKDevice.Objects.Add(this);
        }

        internal void RaiseContact(object[] data)
        {
            contact = data;
            if (OnMultiPointContact != null) OnMultiPointContact(1);
        }

        internal void RaiseToolChange(int boardNumber, string xmlTool)
        {
            if (OnXMLToolChange != null) OnXMLToolChange(boardNumber, xmlTool);
        }

        internal void RaiseXMLAnnotation(string xml)
        {
            if (OnXMLAnnotation != null) OnXMLAnnotation(xml);
        }

        public void SBSDKAttach(int hWnd, bool bSendXMLAnnotations) { lock (attached) attached[hWnd] = bSendXMLAnnotations; }
        public void SBSDKAttachWithMsgWnd(int hWnd, bool bSendXMLAnnotations, int hWndProcessData) { SBSDKAttach(hWnd, bSendXMLAnnotations); }

        public void SBSDKDetach(int hWnd) { lock (attached) attached.Remove(hWnd); }

        public void SBSDKGetContactData(int iIndex, out int hWnd, out _SBCSDK_CONTACT_STATE iState, out int lTimeStamp, out int iId, out float fX, out float fY, out float fVelocityX, out float fVelocityY, out float fWidth, out float fHeight, out float fPCAAngle, out float fIntensity, out float fPCAWidth, out float fPCAHeight)
        {
            hWnd = (int)contact[0]; iState = (_SBCSDK_CONTACT_STATE)contact[1]; lTimeStamp = (int)contact[2]; iId = (int)contact[3];
            fX = (float)contact[4]; fY = (float)contact[5];
            fVelocityX = fVelocityY = fWidth = fHeight = fPCAAngle = fIntensity = fPCAWidth = fPCAHeight = 0;
        }

        public void SBSDKGetContactData(int iIndex, ref int hWnd, ref _SBCSDK_CONTACT_STATE iState, ref int lTimeStamp, ref int iId, ref float fX, ref float fY, ref float fTiltX, ref float fTiltY, ref float fAngle, ref float fPos1, ref float fPos2, ref float fRadii1, ref float fRadii2, ref float fPressure2, ref float fPressure3)
        {
            float f;
            SBSDKGetContactData(iIndex, out hWnd, out iState, out lTimeStamp, out iId, out fX, out fY, out f, out f, out f, out f, out f, out f, out f, out f);
        }

        public void SBSDKSendMultiPointContacts(bool bOn) { sendContacts = bOn; }
        public void SBSDKSetSendXMLToolChanges(bool bSendXMLToolChanges) { sendToolChanges = bSendXMLToolChanges; }
        public void SBSDKSetToolXMLStr(string bstrXMLTool) { SBSDKDevice.ToolXml = bstrXMLTool; }
        public void SBSDKSetBoardToolXMLW(int iBoardNumber, string bstrXMLTool) { SBSDKDevice.ToolXml = bstrXMLTool; }
        public string SBSDKGetXMLToolStr(int iPointerID) { return SBSDKDevice.ToolXml; }

        public void SBSDKSendToolChangesForAllBoards(_SBCSDK_TOOL_DETAIL iToolDetail)
        {
            for (int i = 1; i <= SBSDKDevice.Boards.Count && SBSDKDevice.ToolXml != null; i++) RaiseToolChange(i, SBSDKDevice.ToolXml);
        }

        public bool SBSDKIsABoardConnected() { return SBSDKGetConnectedBoardCount() > 0; }
        public int SBSDKGetConnectedBoardCount() { return SBSDKDevice.Boards.Count(b => b.Status == _SBCSDK_BOARD_STATUS.SBC_BOARD_OPEN); }
        public int SBSDKGetBoardCount() { return SBSDKDevice.Boards.Count; }
        public _SBCSDK_BOARD_STATUS SBSDKGetBoardStatus(int iBoardNumber) { return SBSDKDevice.Status(iBoardNumber); }
        public bool SBSDKIsConnected() { return SBSDKDevice.Boards.Count > 0; }
        public int SBSDKGetMyAppId() { return appId; }

        public int SBSDKGetBoardNumberFromPointerID(int iPointerID) { return SBSDKDevice.BoardOfPointer(iPointerID); }

        /// <summary>Every window attached on the device: rows of handle, flags (0) and owner's app id.</summary>
        public Array SBSDKGetAttachedWndListEx()
        {
            List<int[]> rows = new List<int[]>();
            foreach (SBSDKBaseClass2 sdk in SBSDKDevice.Live()) lock (sdk.attached) rows.AddRange(sdk.attached.Keys.Select(h => new[] { h, 0, sdk.appId }));
            int[,] list = new int[rows.Count, 3];
            for (int i = 0; i < rows.Count; i++) for (int j = 0; j < 3; j++) list[i, j] = rows[i][j];
            return list;
        }

        public Array SBSDKGetAttachedWndList() { lock (attached) return attached.Keys.ToArray(); }

        // Not modelled by the stand-in: no effect, or the SDK's empty answer.
        public int SBSDKGetXYDestinationWnd() { return 0; }
        public void SBSDKProcessData() { }
        public _SBCSDK_TOOL_TYPE SBSDKGetToolType(int iPointerID) { return 0; }
        public void SBSDKGetToolColor(int iPointerID, out int red, out int green, out int blue) { red = green = blue = 0; }
        public float SBSDKGetToolOpacity(int iPointerID) { return 1; }
        public void SBSDKGetToolFillColor(int iPointerID, out int red, out int green, out int blue) { red = green = blue = 0; }
        public float SBSDKGetToolFillOpacity(int iPointerID) { return 0; }
        public int SBSDKGetToolWidth(int iPointerID) { return 0; }
        public bool SBSDKIsBoardProjected(int iPointerID) { return true; }
        public bool SBSDKGetSoftwareVersion(out int iMajor, out int iMinor, out int iUpdate, out int iBuild) { iMajor = iMinor = iUpdate = iBuild = 0; return false; }
        public int SBSDKGetCurrentBoard() { return 1; }
        public void SBSDKGetCurrentTool() { }
        public void SBSDKSetSendMouseEvents(int hAttachedWnd, _SBCSDK_MOUSE_EVENT_FLAG iTools, int iPointerID) { }
        public void SBSDKGetMultiPointerMode(int iBoardNumber) { }
        public void SBSDKSetMultiPointerMode(int iBoardNumber, bool bOn) { }
        public void SBSDKRegisterProjectedWindowByName(string bstrWindowTitle, bool bSendXMLAnnotations) { }
        public _SBCSDK_PEN_TRAY_TOOL SBSDKGetPenTrayToolType(int iPointerID) { return 0; }
        public void SBSDKRegisterDataMonitor() { }
        public _SBCSDK_MOUSE_STATE SBSDKGetMouseState() { return 0; }
        public void SBSDKSetMouseState(_SBCSDK_MOUSE_STATE mouseState) { }
        public bool SBSDKIsBoardDViT(int iBoardNumber) { return false; }
        public void SBSDKSetDViTTrackerMode(int iBoardNumber, bool bOn) { }
        public void SBSDKSendGestures(int hWnd, _SBCSDK_GESTURE_EVENT_FLAG iFlag, int iBoardNumber) { }
        public void SBSDKCaptureContacts(int iBoardNumber, _SBCSDK_CAPTURE_FLAG iFlag) { }
        public void SBSDKAllowFocusForSDKContacts(int hWnd, bool bAllowFocus) { }
        public void SBSDKGetBoardCapabilities(int iBoardNumber, _SBCSDK_BOARD_CAPABILITIES iCapability) { }
        public byte SBSDKGetBoardModelNumber(int iBoardNumber) { return 0; }
        public int SBSDKGetBoardIntSetting(_SBCSDK_BOARD_INT_SETTING setting, int iBoardNumber) { return 0; }
        public void SBSDKSetApplicationSetting(_SBCSDK_APP_SETTING iSetting, int iValue) { }
        public bool SBSDKGetCalligraphicInkDefault() { return false; }
        public uint SBSDKGetPenTrayState(int iPointerID) { return 0; }
    }

    /// <summary>The SDK's board queries: count, status and display rectangle of the device's boards.</summary>
    public class SBSDKBaseClassEx : ISBSDKBaseClassEx
    {
        public int SBSDKGetBoardCount() { return SBSDKDevice.Boards.Count; }
        public int SBSDKGetBoardNumberFromPointerID(int iPointerID) { return SBSDKDevice.BoardOfPointer(iPointerID); }
        public _SBCSDK_BOARD_STATUS SBSDKGetBoardStatus(int iBoardNumber) { return SBSDKDevice.Status(iBoardNumber); }

        public bool SBSDKGetBoardDisplayRectangle(int iBoardNumber, out int piTop, out int piLeft, out int piBottom, out int piRight)
        {
            SBSDKBoard b = SBSDKDevice.Board(iBoardNumber);
            piTop = b != null ? b.Top : 0; piLeft = b != null ? b.Left : 0;
            piBottom = b != null ? b.Bottom : 0; piRight = b != null ? b.Right : 0;
            return b != null;
        }
    }
}
