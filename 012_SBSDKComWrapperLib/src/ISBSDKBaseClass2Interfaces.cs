#pragma warning disable 1591

namespace SBSDKComWrapperLib
{

    /// <summary>
    /// With ComImport and this GUID, casting a COM object to this type runs QueryInterface for that
    /// IID, and a failed query throws InvalidCastException. The value 4288 is TypeLibTypeFlags
    /// FDispatchable | FNonExtensible | FDual (4096 + 128 + 64). Because there is no InterfaceType
    /// attribute, the runtime treats the interface as dual. Early-bound calls then use vtable slots
    /// after the seven IUnknown and IDispatch slots, in declaration order. Reordering, inserting or
    /// removing a member shifts every later slot, and calls would reach the wrong native method.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("E2D48BF6-C4B2-410E-B543-5014B9D52CE0")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4288)))]
    public interface ISBSDKBaseClass2_2
    {
        
        /// <summary>
        /// The window handle travels as a 32-bit int, so a managed IntPtr handle has to go through
        /// ToInt32 before the call. A bool without MarshalAs marshals as VARIANT_BOOL, the default
        /// for COM interface methods. Late-bound callers reach this member through DispId 1, so the
        /// ids must also stay as they are.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKAttach([System.Runtime.InteropServices.InAttribute()] int hWnd, [System.Runtime.InteropServices.InAttribute()] bool bSendXMLAnnotations);
        
        /// <summary>
        /// Takes the same handle and flag as SBSDKAttach, plus a second window handle,
        /// hWndProcessData, also carried as an int. The arguments are positional, so swapping the
        /// two handles compiles without error.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKAttachWithMsgWnd([System.Runtime.InteropServices.InAttribute()] int hWnd, [System.Runtime.InteropServices.InAttribute()] bool bSendXMLAnnotations, [System.Runtime.InteropServices.InAttribute()] int hWndProcessData);
        
        /// <summary>
        /// Uses the same int handle form as the attach calls, so a handle converted once with
        /// ToInt32 can be kept and passed here unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKDetach([System.Runtime.InteropServices.InAttribute()] int hWnd);
        
        /// <summary>
        /// Returns a window handle as an int. Wrap it with new IntPtr(value) before handing it to
        /// APIs that take IntPtr.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetXYDestinationWnd();
        
        /// <summary>
        /// Takes no arguments and returns nothing. Whatever it does works only on state the COM
        /// object holds from earlier calls on the same instance.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKProcessData();
        
        /// <summary>
        /// The result is copied as the enum's underlying integer, so the returned value may be one
        /// that _SBCSDK_TOOL_TYPE does not name. A switch over it should have a default branch.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        _SBCSDK_TOOL_TYPE SBSDKGetToolType([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// The three channels come back through out pointers. PreserveSig is not set, so a failing
        /// HRESULT from the COM side is thrown as an exception rather than returned. The out
        /// variables are then not to be read.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetToolColor([System.Runtime.InteropServices.InAttribute()] int iPointerID, out int red, out int green, out int blue);
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        float SBSDKGetToolOpacity([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// Has the same shape as SBSDKGetToolColor: a pointer ID in, and three int channels out.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetToolFillColor([System.Runtime.InteropServices.InAttribute()] int iPointerID, out int red, out int green, out int blue);
        
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        float SBSDKGetToolFillOpacity([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetToolWidth([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// The COM return value is converted from VARIANT_BOOL to a managed bool. The value is
        /// fetched again on every call, because nothing here caches it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKIsABoardConnected();
        
        /// <summary>
        /// This is a separate call from SBSDKGetBoardCount under its own dispatch id. Each count is
        /// read live, so the two may come from different moments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetConnectedBoardCount();
        
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetBoardCount();
        
        /// <summary>
        /// The argument is a pointer ID, as in the tool queries, not a board number as in
        /// SBSDKGetBoardStatus.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKIsBoardProjected([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// Maps a pointer ID to the board number that the board-number members take, such as
        /// SBSDKGetBoardStatus, SBSDKSetMultiPointerMode and SBSDKIsBoardDViT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetBoardNumberFromPointerID([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// The bool result comes back apart from the four version parts, which arrive through out
        /// parameters. Each out argument must be its own variable.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKGetSoftwareVersion(out int iMajor, out int iMinor, out int iUpdate, out int iBuild);
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetCurrentBoard();
        
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetCurrentTool();
        
        /// <summary>
        /// Takes a window handle as int, a _SBCSDK_MOUSE_EVENT_FLAG value and a pointer ID, in that
        /// fixed order.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetSendMouseEvents([System.Runtime.InteropServices.InAttribute()] int hAttachedWnd, [System.Runtime.InteropServices.InAttribute()] _SBCSDK_MOUSE_EVENT_FLAG iTools, [System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetSendXMLToolChanges([System.Runtime.InteropServices.InAttribute()] bool bSendXMLToolChanges);
        
        /// <summary>
        /// The BSTR returned by the COM object is copied into a managed string, and the marshaler
        /// frees the BSTR, so the caller frees nothing. A null BSTR becomes null.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string SBSDKGetXMLToolStr([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// Takes a board number, for example one obtained from SBSDKGetBoardNumberFromPointerID,
        /// not a pointer ID.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        _SBCSDK_BOARD_STATUS SBSDKGetBoardStatus([System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        /// <summary>
        /// This is a different member from SBSDKIsABoardConnected, with dispatch id 24 instead of
        /// 12.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKIsConnected();
        
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetMultiPointerMode([System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        /// <summary>
        /// The board number comes first and the bool second. The bool marshals as VARIANT_BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetMultiPointerMode([System.Runtime.InteropServices.InAttribute()] int iBoardNumber, [System.Runtime.InteropServices.InAttribute()] bool bOn);
        
        /// <summary>
        /// For the call, the managed string is copied into a newly allocated BSTR, which is freed
        /// once the call returns. A null string is passed as a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetToolXMLStr([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrXMLTool);
        
        /// <summary>
        /// Names the window by its title string instead of by a handle. The title is marshaled as a
        /// BSTR in the same way as SBSDKSetToolXMLStr.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKRegisterProjectedWindowByName([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrWindowTitle, [System.Runtime.InteropServices.InAttribute()] bool bSendXMLAnnotations);
        
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        _SBCSDK_PEN_TRAY_TOOL SBSDKGetPenTrayToolType([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKRegisterDataMonitor();
        
        /// <summary>
        /// Returns the same enum type that SBSDKSetMouseState takes. A value read here can
        /// therefore be stored and passed back later to restore the earlier state.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        _SBCSDK_MOUSE_STATE SBSDKGetMouseState();
        
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetMouseState([System.Runtime.InteropServices.InAttribute()] _SBCSDK_MOUSE_STATE mouseState);
        
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKIsBoardDViT([System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        /// <summary>
        /// The dispatch id jumps from 33 to 35 here, and no member has 34. Dispatch ids are
        /// therefore not positions, and late-bound code must use the listed numbers.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetDViTTrackerMode([System.Runtime.InteropServices.InAttribute()] int iBoardNumber, [System.Runtime.InteropServices.InAttribute()] bool bOn);
        
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSendMultiPointContacts([System.Runtime.InteropServices.InAttribute()] bool bOn);
        
        /// <summary>
        /// One index goes in. Fourteen values come out: a window handle, a contact state, a
        /// timestamp, an id and ten floats. The runtime passes a pointer for each out argument, so
        /// every one needs its own variable.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetContactData([System.Runtime.InteropServices.InAttribute()] int iIndex, out int hWnd, out _SBCSDK_CONTACT_STATE iState, out int lTimeStamp, out int iId, out float fX, out float fY, out float fVelocityX, out float fVelocityY, out float fWidth, out float fHeight, out float fPCAAngle, out float fIntensity, out float fPCAWidth, out float fPCAHeight);
    }
    
    /// <summary>
    /// This interface has its own GUID and is not derived from ISBSDKBaseClass2_2 in C#. A
    /// reference typed as ISBSDKBaseClass2_2 has to be cast again to reach this interface, which
    /// runs a separate QueryInterface. It uses the same 4288 dual-interface flags, so member order
    /// again fixes the vtable slots.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("2259FEF6-A594-479C-954A-64DF3399AF08")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4288)))]
    public interface ISBSDKBaseClass2_3
    {
        
        /// <summary>
        /// This is the first declared member, so its vtable slot comes right after the seven
        /// IUnknown and IDispatch slots. Members 1 to 37 below match ISBSDKBaseClass2_2 in order,
        /// id and signature.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKAttach([System.Runtime.InteropServices.InAttribute()] int hWnd, [System.Runtime.InteropServices.InAttribute()] bool bSendXMLAnnotations);
        
        /// <summary>
        /// Two int window handles and a bool, with the same order and marshaling as the matching
        /// member of ISBSDKBaseClass2_2.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKAttachWithMsgWnd([System.Runtime.InteropServices.InAttribute()] int hWnd, [System.Runtime.InteropServices.InAttribute()] bool bSendXMLAnnotations, [System.Runtime.InteropServices.InAttribute()] int hWndProcessData);
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKDetach([System.Runtime.InteropServices.InAttribute()] int hWnd);
        
        /// <summary>
        /// Returns a handle as int, like its counterpart. Convert it with new IntPtr before passing
        /// it to APIs that take IntPtr.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetXYDestinationWnd();
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKProcessData();
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        _SBCSDK_TOOL_TYPE SBSDKGetToolType([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// The three out channels are written by the COM side. If the call throws, they are not to
        /// be read.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetToolColor([System.Runtime.InteropServices.InAttribute()] int iPointerID, out int red, out int green, out int blue);
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        float SBSDKGetToolOpacity([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetToolFillColor([System.Runtime.InteropServices.InAttribute()] int iPointerID, out int red, out int green, out int blue);
        
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        float SBSDKGetToolFillOpacity([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetToolWidth([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKIsABoardConnected();
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetConnectedBoardCount();
        
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetBoardCount();
        
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKIsBoardProjected([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// Gives the board number used by the board-number members that this interface adds, such
        /// as SBSDKSendGestures, SBSDKCaptureContacts and SBSDKGetBoardIntSetting.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetBoardNumberFromPointerID([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKGetSoftwareVersion(out int iMajor, out int iMinor, out int iUpdate, out int iBuild);
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetCurrentBoard();
        
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetCurrentTool();
        
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetSendMouseEvents([System.Runtime.InteropServices.InAttribute()] int hAttachedWnd, [System.Runtime.InteropServices.InAttribute()] _SBCSDK_MOUSE_EVENT_FLAG iTools, [System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetSendXMLToolChanges([System.Runtime.InteropServices.InAttribute()] bool bSendXMLToolChanges);
        
        /// <summary>
        /// Returns a BSTR that is copied into a managed string and then freed by the marshaler. A
        /// null BSTR becomes null.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string SBSDKGetXMLToolStr([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        _SBCSDK_BOARD_STATUS SBSDKGetBoardStatus([System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKIsConnected();
        
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetMultiPointerMode([System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetMultiPointerMode([System.Runtime.InteropServices.InAttribute()] int iBoardNumber, [System.Runtime.InteropServices.InAttribute()] bool bOn);
        
        /// <summary>
        /// Takes no board number. SBSDKSetBoardToolXMLW further down takes the same kind of XML
        /// string for one given board.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetToolXMLStr([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrXMLTool);
        
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKRegisterProjectedWindowByName([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrWindowTitle, [System.Runtime.InteropServices.InAttribute()] bool bSendXMLAnnotations);
        
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        _SBCSDK_PEN_TRAY_TOOL SBSDKGetPenTrayToolType([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKRegisterDataMonitor();
        
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        _SBCSDK_MOUSE_STATE SBSDKGetMouseState();
        
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetMouseState([System.Runtime.InteropServices.InAttribute()] _SBCSDK_MOUSE_STATE mouseState);
        
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKIsBoardDViT([System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        /// <summary>
        /// Like the copy in ISBSDKBaseClass2_2, this follows id 33 and no member has id 34.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetDViTTrackerMode([System.Runtime.InteropServices.InAttribute()] int iBoardNumber, [System.Runtime.InteropServices.InAttribute()] bool bOn);
        
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSendMultiPointContacts([System.Runtime.InteropServices.InAttribute()] bool bOn);
        
        /// <summary>
        /// This is the older of the two SBSDKGetContactData overloads, with dispatch id 37. It has
        /// fifteen parameters and all fourteen outputs are out. C# picks between the overloads by
        /// argument count and by the out or ref modifier.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetContactData([System.Runtime.InteropServices.InAttribute()] int iIndex, out int hWnd, out _SBCSDK_CONTACT_STATE iState, out int lTimeStamp, out int iId, out float fX, out float fY, out float fVelocityX, out float fVelocityY, out float fWidth, out float fHeight, out float fPCAAngle, out float fIntensity, out float fPCAWidth, out float fPCAHeight);
        
        /// <summary>
        /// The board number is the last argument here, after the window handle and the gesture
        /// flag. SBSDKCaptureContacts puts it first, so the argument order differs between these
        /// two adjacent members.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSendGestures([System.Runtime.InteropServices.InAttribute()] int hWnd, [System.Runtime.InteropServices.InAttribute()] _SBCSDK_GESTURE_EVENT_FLAG iFlag, [System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        /// <summary>
        /// The board number comes first and the _SBCSDK_CAPTURE_FLAG value second.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKCaptureContacts([System.Runtime.InteropServices.InAttribute()] int iBoardNumber, [System.Runtime.InteropServices.InAttribute()] _SBCSDK_CAPTURE_FLAG iFlag);
        
        /// <summary>
        /// Takes a window handle as int and a bool that marshals as VARIANT_BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKAllowFocusForSDKContacts([System.Runtime.InteropServices.InAttribute()] int hWnd, [System.Runtime.InteropServices.InAttribute()] bool bAllowFocus);
        
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetBoardCapabilities([System.Runtime.InteropServices.InAttribute()] int iBoardNumber, [System.Runtime.InteropServices.InAttribute()] _SBCSDK_BOARD_CAPABILITIES iCapability);
        
        /// <summary>
        /// The returned SAFEARRAY becomes a System.Array whose element type and rank this
        /// declaration does not fix. Callers read it with GetValue or cast it. Its bounds come from
        /// the SAFEARRAY, so a loop should run from GetLowerBound(0) to GetUpperBound(0) instead of
        /// assuming zero.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.Array SBSDKGetAttachedWndList();
        
        /// <summary>
        /// Returns a single byte, so the result ranges from 0 to 255.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(43)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        byte SBSDKGetBoardModelNumber([System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        /// <summary>
        /// The setting comes first and the board number second. That is the reverse of members such
        /// as SBSDKSetMultiPointerMode, where the board number leads.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(44)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetBoardIntSetting([System.Runtime.InteropServices.InAttribute()] _SBCSDK_BOARD_INT_SETTING setting, [System.Runtime.InteropServices.InAttribute()] int iBoardNumber);
        
        /// <summary>
        /// Takes a setting enum and an int value but no board number, unlike
        /// SBSDKGetBoardIntSetting.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetApplicationSetting([System.Runtime.InteropServices.InAttribute()] _SBCSDK_APP_SETTING iSetting, [System.Runtime.InteropServices.InAttribute()] int iValue);
        
        [System.Runtime.InteropServices.DispIdAttribute(46)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SBSDKGetMyAppId();
        
        /// <summary>
        /// Marshaled like SBSDKGetAttachedWndList: a System.Array of unstated element type whose
        /// bounds come from the SAFEARRAY.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(47)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.Array SBSDKGetAttachedWndListEx();
        
        [System.Runtime.InteropServices.DispIdAttribute(48)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SBSDKGetCalligraphicInkDefault();
        
        /// <summary>
        /// Per-board counterpart of SBSDKSetToolXMLStr. The board number comes first, and the
        /// string is passed as a temporary BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(49)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSetBoardToolXMLW([System.Runtime.InteropServices.InAttribute()] int iBoardNumber, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrXMLTool);
        
        /// <summary>
        /// Takes a single _SBCSDK_TOOL_DETAIL value and no board number.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKSendToolChangesForAllBoards([System.Runtime.InteropServices.InAttribute()] _SBCSDK_TOOL_DETAIL iToolDetail);
        
        /// <summary>
        /// Returns an unsigned 32-bit value. An unchecked cast to int turns results of 2147483648
        /// and above into negative numbers, so keep it as uint when testing bits.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        uint SBSDKGetPenTrayState([System.Runtime.InteropServices.InAttribute()] int iPointerID);
        
        /// <summary>
        /// Later form of SBSDKGetContactData: the same leading values, by ref, with eleven floats.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(52)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SBSDKGetContactData([System.Runtime.InteropServices.InAttribute()] int iIndex, ref int hWnd, ref _SBCSDK_CONTACT_STATE iState, ref int lTimeStamp, ref int iId, ref float fX, ref float fY, ref float fTiltX, ref float fTiltY, ref float fAngle, ref float fPos1, ref float fPos2, ref float fRadii1, ref float fRadii2, ref float fPressure2, ref float fPressure3);
    }
}
#pragma warning restore 1591
