/*
 * Receives the events of the _ISBSDKBaseClassExEvents interface and hands each one on to a .NET
 * delegate. The sealed class implements every method of that interface. Each method reads its own
 * public delegate field; when the field is set, it calls that delegate with the arguments
 * unchanged, and otherwise it returns and the event is dropped. The delegate fields and the int
 * cookie are the only state. The internal constructor clears them all, after which code holding
 * the instance assigns handlers. No method touches any field but its own delegate, so the methods
 * need no particular order of calls.
 */
namespace SBSDKComWrapperLib {
    /// <summary>
    /// ClassInterfaceType.None gives COM callers no generated class interface, so they reach this
    /// object only through the interfaces it implements. FHidden marks the type as hidden in the
    /// type library.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _ISBSDKBaseClassExEvents_SinkHelper : SBSDKComWrapperLib._ISBSDKBaseClassExEvents {
        
        /// <summary>
        /// Each m_On...Delegate field holds the handler for one event method of the same name.
        /// Null, as set in the constructor, means that event is dropped. Assigning a combined
        /// multicast delegate makes the matching method call every handler in it, in order.
        /// </summary>
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnKeyboardEventHandler m_OnKeyboardDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYDownEventHandler m_OnXYDownDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYMoveEventHandler m_OnXYMoveDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYUpEventHandler m_OnXYUpDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYNonProjectedDownEventHandler m_OnXYNonProjectedDownDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYNonProjectedMoveEventHandler m_OnXYNonProjectedMoveDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYNonProjectedUpEventHandler m_OnXYNonProjectedUpDelegate;
        
        /// <summary>
        /// The only field whose delegate takes a string.
        /// </summary>
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXMLAnnotationEventHandler m_OnXMLAnnotationDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnNoToolEventHandler m_OnNoToolDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnPenEventHandler m_OnPenDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnEraserEventHandler m_OnEraserDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnRectangleEventHandler m_OnRectangleDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnLineEventHandler m_OnLineDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnCircleEventHandler m_OnCircleDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnPrintEventHandler m_OnPrintDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnNextEventHandler m_OnNextDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnPreviousEventHandler m_OnPreviousDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnClearEventHandler m_OnClearDelegate;
        
        /// <summary>
        /// This delegate takes no arguments, unlike every other field here.
        /// </summary>
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnSBSDKBoardStatusChangeEventHandler m_OnSBSDKBoardStatusChangeDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYDownRawEventHandler m_OnXYDownRawDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYMoveRawEventHandler m_OnXYMoveRawDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnXYUpRawEventHandler m_OnXYUpRawDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnDViTTrackerDataEventHandler m_OnDViTTrackerDataDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnDViTRawWidthHeightEventHandler m_OnDViTRawWidthHeightDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnDViTAspectRatioAndDeltaAnglesEventHandler m_OnDViTAspectRatioAndDeltaAnglesDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnDViTMultiPointerModeEventHandler m_OnDViTMultiPointerModeDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnRightMouseEventHandler m_OnRightMouseDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnMiddleMouseEventHandler m_OnMiddleMouseDelegate;
        
        public SBSDKComWrapperLib._ISBSDKBaseClassExEvents_OnFloatMouseEventHandler m_OnFloatMouseDelegate;
        
        /// <summary>
        /// Set to 0 by the constructor and never read or written by any method of this class. It is
        /// public, so code holding the object can keep a value with it.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Like every event method below, this converts and checks nothing, and the argument
        /// reaches the handler as received. If the handler throws, the exception passes out of this
        /// method to its caller, since nothing here catches it. The return only ends the if block;
        /// with no handler the method falls through to its end with the same result.
        /// </summary>
        public void OnKeyboard(int a) {
            if ((this.m_OnKeyboardDelegate != null)) {
                this.m_OnKeyboardDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// The four ints are passed on in the order a, b, c, d. The Move and Up methods and the
        /// NonProjected and Raw variants have the same shape but use their own fields.
        /// </summary>
        public void OnXYDown(int a, int b, int c, int d) {
            if ((this.m_OnXYDownDelegate != null)) {
                this.m_OnXYDownDelegate(a, b, c, d);
                return;
            }
        }
        
        public void OnXYMove(int a, int b, int c, int d) {
            if ((this.m_OnXYMoveDelegate != null)) {
                this.m_OnXYMoveDelegate(a, b, c, d);
                return;
            }
        }
        
        public void OnXYUp(int a, int b, int c, int d) {
            if ((this.m_OnXYUpDelegate != null)) {
                this.m_OnXYUpDelegate(a, b, c, d);
                return;
            }
        }
        
        public void OnXYNonProjectedDown(int a, int b, int c, int d) {
            if ((this.m_OnXYNonProjectedDownDelegate != null)) {
                this.m_OnXYNonProjectedDownDelegate(a, b, c, d);
                return;
            }
        }
        
        public void OnXYNonProjectedMove(int a, int b, int c, int d) {
            if ((this.m_OnXYNonProjectedMoveDelegate != null)) {
                this.m_OnXYNonProjectedMoveDelegate(a, b, c, d);
                return;
            }
        }
        
        public void OnXYNonProjectedUp(int a, int b, int c, int d) {
            if ((this.m_OnXYNonProjectedUpDelegate != null)) {
                this.m_OnXYNonProjectedUpDelegate(a, b, c, d);
                return;
            }
        }
        
        /// <summary>
        /// A null or empty string reaches the handler as given, since nothing here tests it.
        /// </summary>
        public void OnXMLAnnotation(string a) {
            if ((this.m_OnXMLAnnotationDelegate != null)) {
                this.m_OnXMLAnnotationDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// OnNoTool through OnClear each pass one int to their own field. A handler assigned to one
        /// of them receives none of the others' events.
        /// </summary>
        public void OnNoTool(int a) {
            if ((this.m_OnNoToolDelegate != null)) {
                this.m_OnNoToolDelegate(a);
                return;
            }
        }
        
        public void OnPen(int a) {
            if ((this.m_OnPenDelegate != null)) {
                this.m_OnPenDelegate(a);
                return;
            }
        }
        
        public void OnEraser(int a) {
            if ((this.m_OnEraserDelegate != null)) {
                this.m_OnEraserDelegate(a);
                return;
            }
        }
        
        public void OnRectangle(int a) {
            if ((this.m_OnRectangleDelegate != null)) {
                this.m_OnRectangleDelegate(a);
                return;
            }
        }
        
        public void OnLine(int a) {
            if ((this.m_OnLineDelegate != null)) {
                this.m_OnLineDelegate(a);
                return;
            }
        }
        
        public void OnCircle(int a) {
            if ((this.m_OnCircleDelegate != null)) {
                this.m_OnCircleDelegate(a);
                return;
            }
        }
        
        public void OnPrint(int a) {
            if ((this.m_OnPrintDelegate != null)) {
                this.m_OnPrintDelegate(a);
                return;
            }
        }
        
        public void OnNext(int a) {
            if ((this.m_OnNextDelegate != null)) {
                this.m_OnNextDelegate(a);
                return;
            }
        }
        
        public void OnPrevious(int a) {
            if ((this.m_OnPreviousDelegate != null)) {
                this.m_OnPreviousDelegate(a);
                return;
            }
        }
        
        public void OnClear(int a) {
            if ((this.m_OnClearDelegate != null)) {
                this.m_OnClearDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// Called with no arguments, so the handler learns only that the event happened.
        /// </summary>
        public void OnSBSDKBoardStatusChange() {
            if ((this.m_OnSBSDKBoardStatusChangeDelegate != null)) {
                this.m_OnSBSDKBoardStatusChangeDelegate();
                return;
            }
        }
        
        /// <summary>
        /// The Raw methods use separate fields from OnXYDown, OnXYMove and OnXYUp. A handler set on
        /// one group does not see events sent to the other.
        /// </summary>
        public void OnXYDownRaw(int a, int b, int c, int d) {
            if ((this.m_OnXYDownRawDelegate != null)) {
                this.m_OnXYDownRawDelegate(a, b, c, d);
                return;
            }
        }
        
        public void OnXYMoveRaw(int a, int b, int c, int d) {
            if ((this.m_OnXYMoveRawDelegate != null)) {
                this.m_OnXYMoveRawDelegate(a, b, c, d);
                return;
            }
        }
        
        public void OnXYUpRaw(int a, int b, int c, int d) {
            if ((this.m_OnXYUpRawDelegate != null)) {
                this.m_OnXYUpRawDelegate(a, b, c, d);
                return;
            }
        }
        
        /// <summary>
        /// One int followed by three bytes. The delegate type must take the same types in the same
        /// order, so changing any parameter type here means changing the delegate type as well.
        /// </summary>
        public void OnDViTTrackerData(int a, byte b, byte c, byte d) {
            if ((this.m_OnDViTTrackerDataDelegate != null)) {
                this.m_OnDViTTrackerDataDelegate(a, b, c, d);
                return;
            }
        }
        
        public void OnDViTRawWidthHeight(int a, int b, int c) {
            if ((this.m_OnDViTRawWidthHeightDelegate != null)) {
                this.m_OnDViTRawWidthHeightDelegate(a, b, c);
                return;
            }
        }
        
        /// <summary>
        /// One int then five doubles, passed on in order a through f with no rounding or
        /// conversion.
        /// </summary>
        public void OnDViTAspectRatioAndDeltaAngles(int a, double b, double c, double d, double e, double f) {
            if ((this.m_OnDViTAspectRatioAndDeltaAnglesDelegate != null)) {
                this.m_OnDViTAspectRatioAndDeltaAnglesDelegate(a, b, c, d, e, f);
                return;
            }
        }
        
        /// <summary>
        /// The int and the bool are handed over as received. The handler alone decides what a true
        /// or false value means.
        /// </summary>
        public void OnDViTMultiPointerMode(int a, bool b) {
            if ((this.m_OnDViTMultiPointerModeDelegate != null)) {
                this.m_OnDViTMultiPointerModeDelegate(a, b);
                return;
            }
        }
        
        /// <summary>
        /// OnRightMouse, OnMiddleMouse and OnFloatMouse each take one int and behave like
        /// OnKeyboard, each with its own field.
        /// </summary>
        public void OnRightMouse(int a) {
            if ((this.m_OnRightMouseDelegate != null)) {
                this.m_OnRightMouseDelegate(a);
                return;
            }
        }
        
        public void OnMiddleMouse(int a) {
            if ((this.m_OnMiddleMouseDelegate != null)) {
                this.m_OnMiddleMouseDelegate(a);
                return;
            }
        }
        
        public void OnFloatMouse(int a) {
            if ((this.m_OnFloatMouseDelegate != null)) {
                this.m_OnFloatMouseDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// Internal, so only code in this assembly can create the helper. It sets the cookie to 0
        /// and every delegate to null, the values the fields would hold by default anyway. A new
        /// helper therefore drops every event until handlers are assigned to its fields.
        /// </summary>
        internal _ISBSDKBaseClassExEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnKeyboardDelegate = null;
            this.m_OnXYDownDelegate = null;
            this.m_OnXYMoveDelegate = null;
            this.m_OnXYUpDelegate = null;
            this.m_OnXYNonProjectedDownDelegate = null;
            this.m_OnXYNonProjectedMoveDelegate = null;
            this.m_OnXYNonProjectedUpDelegate = null;
            this.m_OnXMLAnnotationDelegate = null;
            this.m_OnNoToolDelegate = null;
            this.m_OnPenDelegate = null;
            this.m_OnEraserDelegate = null;
            this.m_OnRectangleDelegate = null;
            this.m_OnLineDelegate = null;
            this.m_OnCircleDelegate = null;
            this.m_OnPrintDelegate = null;
            this.m_OnNextDelegate = null;
            this.m_OnPreviousDelegate = null;
            this.m_OnClearDelegate = null;
            this.m_OnSBSDKBoardStatusChangeDelegate = null;
            this.m_OnXYDownRawDelegate = null;
            this.m_OnXYMoveRawDelegate = null;
            this.m_OnXYUpRawDelegate = null;
            this.m_OnDViTTrackerDataDelegate = null;
            this.m_OnDViTRawWidthHeightDelegate = null;
            this.m_OnDViTAspectRatioAndDeltaAnglesDelegate = null;
            this.m_OnDViTMultiPointerModeDelegate = null;
            this.m_OnRightMouseDelegate = null;
            this.m_OnMiddleMouseDelegate = null;
            this.m_OnFloatMouseDelegate = null;
        }
    }
}
