#pragma warning disable 1591

namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Board queries of the SDK's SBSDKBaseClassEx class. The out parameters of
    /// SBSDKGetBoardDisplayRectangle come in top, left, bottom, right order.
    /// </summary>
    [ComImport, Guid("54EE21D3-6D4B-473B-BB82-0034DF1D2F1E")]
    public interface ISBSDKBaseClassEx
    {
        [DispId(10)] int SBSDKGetBoardCount();
        [DispId(12)] int SBSDKGetBoardNumberFromPointerID([In] int iPointerID);
        [DispId(23)] _SBCSDK_BOARD_STATUS SBSDKGetBoardStatus([In] int iBoardNumber);
        [DispId(28)] bool SBSDKGetBoardDisplayRectangle([In] int iBoardNumber, out int piTop, out int piLeft, out int piBottom, out int piRight);
    }

    /// <summary>
    /// Events of ISBSDKBaseClass2_3 that callers subscribe to with +=.
    /// </summary>
    public interface _ISBSDKBaseClass2_3Events_Event
    {
        event _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler OnXMLAnnotation;
        event _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler OnBoardStatusChange;
        event _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler OnXMLToolChange;
        event _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler OnMultiPointContact;
        event _ISBSDKBaseClass2_3Events_OnBoardCapabilitiesEventHandler OnBoardCapabilities;
        event _ISBSDKBaseClass2_3Events_OnWindowStateEventHandler OnWindowState;
        event _ISBSDKBaseClass2_3Events_OnDViTMultiPointerModeEventHandler OnDViTMultiPointerMode;
    }

    /// <summary>Event interface of the SDK, as its sink helper implements it.</summary>
    public interface _ISBSDKBaseClassExEvents
    {
        void OnKeyboard(int a);
        void OnXYDown(int a, int b, int c, int d);
        void OnXYMove(int a, int b, int c, int d);
        void OnXYUp(int a, int b, int c, int d);
        void OnXYNonProjectedDown(int a, int b, int c, int d);
        void OnXYNonProjectedMove(int a, int b, int c, int d);
        void OnXYNonProjectedUp(int a, int b, int c, int d);
        void OnXMLAnnotation(string a);
        void OnNoTool(int a);
        void OnPen(int a);
        void OnEraser(int a);
        void OnRectangle(int a);
        void OnLine(int a);
        void OnCircle(int a);
        void OnPrint(int a);
        void OnNext(int a);
        void OnPrevious(int a);
        void OnClear(int a);
        void OnSBSDKBoardStatusChange();
        void OnXYDownRaw(int a, int b, int c, int d);
        void OnXYMoveRaw(int a, int b, int c, int d);
        void OnXYUpRaw(int a, int b, int c, int d);
        void OnDViTTrackerData(int a, byte b, byte c, byte d);
        void OnDViTRawWidthHeight(int a, int b, int c);
        void OnDViTAspectRatioAndDeltaAngles(int a, double b, double c, double d, double e, double f);
        void OnDViTMultiPointerMode(int a, bool b);
        void OnRightMouse(int a);
        void OnMiddleMouse(int a);
        void OnFloatMouse(int a);
    }

    public delegate void _ISBSDKBaseClassExEvents_OnKeyboardEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnXYDownEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnXYMoveEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnXYUpEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnXYNonProjectedDownEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnXYNonProjectedMoveEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnXYNonProjectedUpEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnXMLAnnotationEventHandler(string a);
    public delegate void _ISBSDKBaseClassExEvents_OnNoToolEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnPenEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnEraserEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnRectangleEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnLineEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnCircleEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnPrintEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnNextEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnPreviousEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnClearEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnSBSDKBoardStatusChangeEventHandler();
    public delegate void _ISBSDKBaseClassExEvents_OnXYDownRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnXYMoveRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnXYUpRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClassExEvents_OnDViTTrackerDataEventHandler(int a, byte b, byte c, byte d);
    public delegate void _ISBSDKBaseClassExEvents_OnDViTRawWidthHeightEventHandler(int a, int b, int c);
    public delegate void _ISBSDKBaseClassExEvents_OnDViTAspectRatioAndDeltaAnglesEventHandler(int a, double b, double c, double d, double e, double f);
    public delegate void _ISBSDKBaseClassExEvents_OnDViTMultiPointerModeEventHandler(int a, bool b);
    public delegate void _ISBSDKBaseClassExEvents_OnRightMouseEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnMiddleMouseEventHandler(int a);
    public delegate void _ISBSDKBaseClassExEvents_OnFloatMouseEventHandler(int a);

    /// <summary>Event interface of the SDK, as its sink helper implements it.</summary>
    public interface _ISBSDKBaseClass2_2Events
    {
        void OnFloatMouse(int a);
        void OnKeyboard(int a);
        void OnMouseStateChange(_SBCSDK_MOUSE_STATE a);
        void OnXYHover(int a, int b, int c, int d);
        void OnXYNonProjectedHover(int a, int b, int c, int d);
        void OnXYHoverRaw(int a, int b, int c, int d);
        void OnMultiPointContact(int a);
        void OnXYDown(int a, int b, int c, int d);
        void OnXYMove(int a, int b, int c, int d);
        void OnXYUp(int a, int b, int c, int d);
        void OnXYNonProjectedDown(int a, int b, int c, int d);
        void OnXYNonProjectedMove(int a, int b, int c, int d);
        void OnXYNonProjectedUp(int a, int b, int c, int d);
        void OnXMLAnnotation(string a);
        void OnNoTool(int a);
        void OnPen(int a);
        void OnEraser(int a);
        void OnRectangle(int a);
        void OnLine(int a);
        void OnCircle(int a);
        void OnPrint(int a);
        void OnNext(int a);
        void OnPrevious(int a);
        void OnClear(int a);
        void OnBoardStatusChange();
        void OnXMLToolChange(int a, string b);
        void OnXYDownRaw(int a, int b, int c, int d);
        void OnXYMoveRaw(int a, int b, int c, int d);
        void OnXYUpRaw(int a, int b, int c, int d);
        void OnDViTTrackerData(int a, byte b, byte c, byte d);
        void OnDViTRawWidthHeight(int a, int b, int c);
        void OnDViTAspectRatioAndDeltaAngles(int a, double b, double c, double d, double e, double f);
        void OnDViTMultiPointerMode(int a, bool b);
        void OnRightMouse(int a);
        void OnMiddleMouse(int a);
    }

    public delegate void _ISBSDKBaseClass2_2Events_OnFloatMouseEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnKeyboardEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnMouseStateChangeEventHandler(_SBCSDK_MOUSE_STATE a);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYHoverEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYNonProjectedHoverEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYHoverRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnMultiPointContactEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYDownEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYMoveEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYUpEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYNonProjectedDownEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYNonProjectedMoveEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYNonProjectedUpEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXMLAnnotationEventHandler(string a);
    public delegate void _ISBSDKBaseClass2_2Events_OnNoToolEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnPenEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnEraserEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnRectangleEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnLineEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnCircleEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnPrintEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnNextEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnPreviousEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnClearEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnBoardStatusChangeEventHandler();
    public delegate void _ISBSDKBaseClass2_2Events_OnXMLToolChangeEventHandler(int a, string b);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYDownRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYMoveRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnXYUpRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_2Events_OnDViTTrackerDataEventHandler(int a, byte b, byte c, byte d);
    public delegate void _ISBSDKBaseClass2_2Events_OnDViTRawWidthHeightEventHandler(int a, int b, int c);
    public delegate void _ISBSDKBaseClass2_2Events_OnDViTAspectRatioAndDeltaAnglesEventHandler(int a, double b, double c, double d, double e, double f);
    public delegate void _ISBSDKBaseClass2_2Events_OnDViTMultiPointerModeEventHandler(int a, bool b);
    public delegate void _ISBSDKBaseClass2_2Events_OnRightMouseEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_2Events_OnMiddleMouseEventHandler(int a);

    /// <summary>
    /// Dispatch event interface the SDK raises (sink: _ISBSDKBaseClass2_3Events_SinkHelper). The DispId
    /// values that are given have to match the SDK type library.
    /// </summary>
    [ComImport, Guid("27EA596B-A82F-4BD3-B011-6E43729FC650"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISBSDKBaseClass2_3Events
    {
        void OnFloatMouse(int a);
        void OnKeyboard(int a);
        void OnMouseStateChange(_SBCSDK_MOUSE_STATE a);
        void OnXYHover(int a, int b, int c, int d);
        void OnXYNonProjectedHover(int a, int b, int c, int d);
        void OnXYHoverRaw(int a, int b, int c, int d);
        [DispId(35)] void OnMultiPointContact(int a);
        void OnGestureDown(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g);
        void OnGestureMove(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g);
        void OnGestureUp(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g);
        void OnBoardCapabilities(int a, _SBCSDK_BOARD_CAPABILITIES b, int c);
        void OnWindowState(_SBCSDK_WINDOW_STATE a, int b, int c, int d);
        void OnXYDown(int a, int b, int c, int d);
        void OnXYMove(int a, int b, int c, int d);
        void OnXYUp(int a, int b, int c, int d);
        void OnXYNonProjectedDown(int a, int b, int c, int d);
        void OnXYNonProjectedMove(int a, int b, int c, int d);
        void OnXYNonProjectedUp(int a, int b, int c, int d);
        [DispId(7)] void OnXMLAnnotation(string a);
        void OnNoTool(int a);
        void OnPen(int a);
        void OnEraser(int a);
        void OnRectangle(int a);
        void OnLine(int a);
        void OnCircle(int a);
        void OnPrint(int a);
        void OnNext(int a);
        void OnPrevious(int a);
        void OnClear(int a);
        [DispId(18)] void OnBoardStatusChange();
        [DispId(19)] void OnXMLToolChange(int a, string b);
        void OnXYDownRaw(int a, int b, int c, int d);
        void OnXYMoveRaw(int a, int b, int c, int d);
        void OnXYUpRaw(int a, int b, int c, int d);
        void OnDViTTrackerData(int handID, byte viTXLocation, byte viTYLocation, byte viTStatus);
        void OnDViTRawWidthHeight(int totalWidth, int ditVideoControl, int aspectRatioFlags);
        void OnDViTAspectRatioAndDeltaAngles(int type, double aspectRatio, double deltaAngleLeftX, double deltaAngleLeftY, double deltaAngleRightX, double deltaAngleRightY);
        void OnDViTMultiPointerMode(int ditMultiPointerModeCount, bool isFullDithMultiPointerMode);
        void OnRightMouse(int dwState);
        void OnMiddleMouse(int dwState);
    }

    public delegate void _ISBSDKBaseClass2_3Events_OnFloatMouseEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnKeyboardEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnMouseStateChangeEventHandler(_SBCSDK_MOUSE_STATE a);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYHoverEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYNonProjectedHoverEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYHoverRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnGestureDownEventHandler(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g);
    public delegate void _ISBSDKBaseClass2_3Events_OnGestureMoveEventHandler(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g);
    public delegate void _ISBSDKBaseClass2_3Events_OnGestureUpEventHandler(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g);
    public delegate void _ISBSDKBaseClass2_3Events_OnBoardCapabilitiesEventHandler(int a, _SBCSDK_BOARD_CAPABILITIES b, int c);
    public delegate void _ISBSDKBaseClass2_3Events_OnWindowStateEventHandler(_SBCSDK_WINDOW_STATE a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYDownEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYMoveEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYUpEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYNonProjectedDownEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYNonProjectedMoveEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYNonProjectedUpEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler(string a);
    public delegate void _ISBSDKBaseClass2_3Events_OnNoToolEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnPenEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnEraserEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnRectangleEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnLineEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnCircleEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnPrintEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnNextEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnPreviousEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnClearEventHandler(int a);
    public delegate void _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler();
    public delegate void _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler(int a, string b);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYDownRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYMoveRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnXYUpRawEventHandler(int a, int b, int c, int d);
    public delegate void _ISBSDKBaseClass2_3Events_OnDViTTrackerDataEventHandler(int handID, byte viTXLocation, byte viTYLocation, byte viTStatus);
    public delegate void _ISBSDKBaseClass2_3Events_OnDViTRawWidthHeightEventHandler(int totalWidth, int ditVideoControl, int aspectRatioFlags);
    public delegate void _ISBSDKBaseClass2_3Events_OnDViTAspectRatioAndDeltaAnglesEventHandler(int type, double aspectRatio, double deltaAngleLeftX, double deltaAngleLeftY, double deltaAngleRightX, double deltaAngleRightY);
    public delegate void _ISBSDKBaseClass2_3Events_OnDViTMultiPointerModeEventHandler(int ditMultiPointerModeCount, bool isFullDithMultiPointerMode);
    public delegate void _ISBSDKBaseClass2_3Events_OnRightMouseEventHandler(int dwState);
    public delegate void _ISBSDKBaseClass2_3Events_OnMiddleMouseEventHandler(int dwState);
    /// <summary>
    /// Values are positional and match the SDK. The CONTACT_STATE_* names are a later spelling of
    /// the same states.
    /// </summary>
    public enum _SBCSDK_CONTACT_STATE
    {
        SBCSDK_CONTACT_NONE, SBCSDK_CONTACT_DOWN, SBCSDK_CONTACT_MOVE, SBCSDK_CONTACT_UP, SBCSDK_CONTACT_HOVER,
        CONTACT_STATE_DOWN = SBCSDK_CONTACT_DOWN, CONTACT_STATE_UPDATED = SBCSDK_CONTACT_MOVE, CONTACT_STATE_UP = SBCSDK_CONTACT_UP
    }

    public enum _SBCSDK_MOUSE_EVENT_FLAG
    {
        SBCME_DEFAULT, SBCME_ALWAYS, SBCME_NEVER, SBCME_ALWAYS_2,
        SBCSDK_MOUSE_EVENTS_OS_SENDS_CONDITIONALLY = SBCME_DEFAULT, SBCSDK_MOUSE_EVENTS_OS_SENDS_ALWAYS = SBCME_ALWAYS,
        SBCSDK_MOUSE_EVENTS_OS_SENDS_NEVER = SBCME_NEVER
    }

    public enum _SBCSDK_GESTURE_EVENT_FLAG
    {
        SBC_GEF_DEFAULT, SBC_GEF_SEND_THROUGH_SDK, SBC_GEF_SEND_THROUGH_OS, SBC_GEF_SEND_ALL_THROUGH_SDK, SBC_GEF_SEND_NONE,
        SBCSDK_GESTURE_MODE_ON = SBC_GEF_DEFAULT, SBCSDK_GESTURE_MODE_OFF = SBC_GEF_SEND_NONE,
        SBCSDK_GESTURE_OS_RECOGNITION_PASSTHROUGH = SBC_GEF_SEND_THROUGH_OS
    }

    /// <summary>
    /// Only SBC_BOARD_OPEN (attached) is zero.
    /// </summary>
    public enum _SBCSDK_BOARD_STATUS
    {
        SBC_BOARD_OPEN, SBC_BOARD_CLOSED, SBC_BOARD_DEVICE_IN_USE, SBC_BOARD_DEVICE_NOT_FOUND, SBC_BOARD_DEVICE_NOT_PRESENT,
        SBC_BOARD_NO_DATA, SBC_BOARD_ANALYZING_DATA, SBC_BOARD_NOT_RESPONDING, SBC_BOARD_DISABLED, SBC_BOARD_USB_UNPLUGGED,
        SBCSDK_BD_STATUS_ATTACHED_WIN32_KNOWN_TO_CSDK, SBCSDK_BD_STATUS_DETACHED_WIN32_IDF_MISSING,
        SBCSDK_BD_STATUS_ATTACHED = SBC_BOARD_OPEN
    }

    public enum _SBCSDK_BOARD_CAPABILITIES { SBCSDK_BOARD_CAPABILITY_MULTI, SBCSDK_CAPABILITIES_PEN_ID }
    public enum _SBCSDK_BOARD_INT_SETTING { SBCSDK_BOARD_SETTING_PTR_CONTACTS_DRIVER_ENABLED }
    public enum _SBCSDK_APP_SETTING { SBCSDK_SETTING_OVERLAY_INK_INSTALLED, SBCSDK_SETTING_OVERLAY_INK_ENABLED, SBCSDK_SETTING_OVERLAY_INK_PRIORITY }
    public enum _SBCSDK_TOOL_DETAIL { SBCSDK_TOOL_DETAIL_ALLPROPERTIES }
    public enum _SBCSDK_WINDOW_STATE { SBCSDK_WND_STATE_ATTACHED, SBCSDK_WND_STATE_DETACHED }
    public enum _SBCSDK_TOOL_TYPE { }
    public enum _SBCSDK_PEN_TRAY_TOOL { }
    public enum _SBCSDK_MOUSE_STATE { }
    public enum _SBCSDK_CAPTURE_FLAG { }
    public enum _SBCSDK_GESTURE_TYPE { }
}
#pragma warning restore 1591
