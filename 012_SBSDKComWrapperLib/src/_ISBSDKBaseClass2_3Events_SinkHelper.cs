/*
 * Receives callbacks through the _ISBSDKBaseClass2_3Events interface and passes each one on to a
 * matching public delegate field. Every interface method reads its own field. When the field is
 * set, the method calls it with the arguments unchanged and in the same order. When the field is
 * null, the call does nothing and returns. Only code in the same assembly can create the helper,
 * because the constructor is internal; that code then assigns the delegates it wants to be called.
 * The only other state is the public integer m_dwCookie, which the class sets to zero and never
 * reads.
 */
namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None stops COM interop from generating a class interface, so COM callers
    /// can reach the object only through the interfaces it implements. FHidden marks the type as
    /// hidden in the type library.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _ISBSDKBaseClass2_3Events_SinkHelper : _ISBSDKBaseClass2_3Events
    {
        /// <summary>
        /// There is one field per interface method, and each method invokes only its own field.
        /// Assigning a field is therefore the whole subscription, and setting it back to null stops
        /// delivery. The fields are public and mutable, so any holder of the instance can replace a
        /// handler at any time.
        /// </summary>
        public _ISBSDKBaseClass2_3Events_OnFloatMouseEventHandler m_OnFloatMouseDelegate;
        public _ISBSDKBaseClass2_3Events_OnKeyboardEventHandler m_OnKeyboardDelegate;
        public _ISBSDKBaseClass2_3Events_OnMouseStateChangeEventHandler m_OnMouseStateChangeDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYHoverEventHandler m_OnXYHoverDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYNonProjectedHoverEventHandler m_OnXYNonProjectedHoverDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYHoverRawEventHandler m_OnXYHoverRawDelegate;
        public _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler m_OnMultiPointContactDelegate;
        public _ISBSDKBaseClass2_3Events_OnGestureDownEventHandler m_OnGestureDownDelegate;
        public _ISBSDKBaseClass2_3Events_OnGestureMoveEventHandler m_OnGestureMoveDelegate;
        public _ISBSDKBaseClass2_3Events_OnGestureUpEventHandler m_OnGestureUpDelegate;
        public _ISBSDKBaseClass2_3Events_OnBoardCapabilitiesEventHandler m_OnBoardCapabilitiesDelegate;
        public _ISBSDKBaseClass2_3Events_OnWindowStateEventHandler m_OnWindowStateDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYDownEventHandler m_OnXYDownDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYMoveEventHandler m_OnXYMoveDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYUpEventHandler m_OnXYUpDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYNonProjectedDownEventHandler m_OnXYNonProjectedDownDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYNonProjectedMoveEventHandler m_OnXYNonProjectedMoveDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYNonProjectedUpEventHandler m_OnXYNonProjectedUpDelegate;
        public _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler m_OnXMLAnnotationDelegate;
        public _ISBSDKBaseClass2_3Events_OnNoToolEventHandler m_OnNoToolDelegate;
        public _ISBSDKBaseClass2_3Events_OnPenEventHandler m_OnPenDelegate;
        public _ISBSDKBaseClass2_3Events_OnEraserEventHandler m_OnEraserDelegate;
        public _ISBSDKBaseClass2_3Events_OnRectangleEventHandler m_OnRectangleDelegate;
        public _ISBSDKBaseClass2_3Events_OnLineEventHandler m_OnLineDelegate;
        public _ISBSDKBaseClass2_3Events_OnCircleEventHandler m_OnCircleDelegate;
        public _ISBSDKBaseClass2_3Events_OnPrintEventHandler m_OnPrintDelegate;
        public _ISBSDKBaseClass2_3Events_OnNextEventHandler m_OnNextDelegate;
        public _ISBSDKBaseClass2_3Events_OnPreviousEventHandler m_OnPreviousDelegate;
        public _ISBSDKBaseClass2_3Events_OnClearEventHandler m_OnClearDelegate;
        public _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler m_OnBoardStatusChangeDelegate;
        public _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler m_OnXMLToolChangeDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYDownRawEventHandler m_OnXYDownRawDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYMoveRawEventHandler m_OnXYMoveRawDelegate;
        public _ISBSDKBaseClass2_3Events_OnXYUpRawEventHandler m_OnXYUpRawDelegate;
        public _ISBSDKBaseClass2_3Events_OnDViTTrackerDataEventHandler m_OnDViTTrackerDataDelegate;
        public _ISBSDKBaseClass2_3Events_OnDViTRawWidthHeightEventHandler m_OnDViTRawWidthHeightDelegate;
        public _ISBSDKBaseClass2_3Events_OnDViTAspectRatioAndDeltaAnglesEventHandler m_OnDViTAspectRatioAndDeltaAnglesDelegate;
        public _ISBSDKBaseClass2_3Events_OnDViTMultiPointerModeEventHandler m_OnDViTMultiPointerModeDelegate;
        public _ISBSDKBaseClass2_3Events_OnRightMouseEventHandler m_OnRightMouseDelegate;
        public _ISBSDKBaseClass2_3Events_OnMiddleMouseEventHandler m_OnMiddleMouseDelegate;
        /// <summary>
        /// Set to zero in the constructor and not touched by any other member of this class. It is
        /// public, so the code that owns the helper can store and read an integer alongside it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Pattern shared by every method below: read the field, skip if it is null, otherwise
        /// invoke it with the same arguments. If the field holds a combined delegate, each target
        /// runs in turn. An exception thrown by a handler propagates out of this method to whoever
        /// raised the event.
        /// </summary>
        public void OnFloatMouse(int a)
        {
            if (this.m_OnFloatMouseDelegate != null)
            {
                this.m_OnFloatMouseDelegate(a);
            }
        }

        public void OnKeyboard(int a)
        {
            if (this.m_OnKeyboardDelegate != null)
            {
                this.m_OnKeyboardDelegate(a);
            }
        }

        /// <summary>
        /// The enum value is forwarded as received, with no range check. A value outside the
        /// declared members of _SBCSDK_MOUSE_STATE still reaches the handler.
        /// </summary>
        public void OnMouseStateChange(_SBCSDK_MOUSE_STATE a)
        {
            if (this.m_OnMouseStateChangeDelegate != null)
            {
                this.m_OnMouseStateChangeDelegate(a);
            }
        }

        /// <summary>
        /// The four ints go to the handler by position. For example, OnXYHover(10, 20, 1, 0) calls
        /// m_OnXYHoverDelegate(10, 20, 1, 0); nothing is reordered, offset or clamped.
        /// </summary>
        public void OnXYHover(int a, int b, int c, int d)
        {
            if (this.m_OnXYHoverDelegate != null)
            {
                this.m_OnXYHoverDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// Same forwarding as OnXYHover, but through a separate field, so a handler attached to one
        /// hover variant never sees calls made to the other.
        /// </summary>
        public void OnXYNonProjectedHover(int a, int b, int c, int d)
        {
            if (this.m_OnXYNonProjectedHoverDelegate != null)
            {
                this.m_OnXYNonProjectedHoverDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// A third hover variant with its own field. All three hover methods share a signature but
        /// stay fully independent.
        /// </summary>
        public void OnXYHoverRaw(int a, int b, int c, int d)
        {
            if (this.m_OnXYHoverRawDelegate != null)
            {
                this.m_OnXYHoverRawDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// The single int is forwarded unchanged; zero and negative values are passed through like
        /// any other.
        /// </summary>
        public void OnMultiPointContact(int a)
        {
            if (this.m_OnMultiPointContactDelegate != null)
            {
                this.m_OnMultiPointContactDelegate(a);
            }
        }

        /// <summary>
        /// Seven arguments (ints, a gesture type and two floats) pass through without conversion,
        /// so the floats keep whatever values the caller sent.
        /// </summary>
        public void OnGestureDown(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g)
        {
            if (this.m_OnGestureDownDelegate != null)
            {
                this.m_OnGestureDownDelegate(a, b, c, d, e, f, g);
            }
        }

        /// <summary>
        /// Nothing here checks that a Down arrived before a Move. Each call is forwarded on its
        /// own, so any sequencing must be enforced by the handlers.
        /// </summary>
        public void OnGestureMove(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g)
        {
            if (this.m_OnGestureMoveDelegate != null)
            {
                this.m_OnGestureMoveDelegate(a, b, c, d, e, f, g);
            }
        }

        /// <summary>
        /// Up is not tied to an earlier Down in this class. An Up with no matching Down is still
        /// delivered.
        /// </summary>
        public void OnGestureUp(int a, int b, _SBCSDK_GESTURE_TYPE c, int d, int e, float f, float g)
        {
            if (this.m_OnGestureUpDelegate != null)
            {
                this.m_OnGestureUpDelegate(a, b, c, d, e, f, g);
            }
        }

        /// <summary>
        /// The capabilities enum sits between two ints, and the argument order is kept exactly as
        /// declared.
        /// </summary>
        public void OnBoardCapabilities(int a, _SBCSDK_BOARD_CAPABILITIES b, int c)
        {
            if (this.m_OnBoardCapabilitiesDelegate != null)
            {
                this.m_OnBoardCapabilitiesDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Unlike the XY methods, the enum comes first here, followed by three ints, all forwarded
        /// unchanged.
        /// </summary>
        public void OnWindowState(_SBCSDK_WINDOW_STATE a, int b, int c, int d)
        {
            if (this.m_OnWindowStateDelegate != null)
            {
                this.m_OnWindowStateDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// The Down, Move and Up methods for plain, non-projected and raw input use nine distinct
        /// fields. Attaching a handler to one of them does not deliver calls made to the others.
        /// </summary>
        public void OnXYDown(int a, int b, int c, int d)
        {
            if (this.m_OnXYDownDelegate != null)
            {
                this.m_OnXYDownDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// Called once per move notification. No coalescing or throttling happens here, so the
        /// handler runs as often as this method is called.
        /// </summary>
        public void OnXYMove(int a, int b, int c, int d)
        {
            if (this.m_OnXYMoveDelegate != null)
            {
                this.m_OnXYMoveDelegate(a, b, c, d);
            }
        }

        public void OnXYUp(int a, int b, int c, int d)
        {
            if (this.m_OnXYUpDelegate != null)
            {
                this.m_OnXYUpDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// Same shape as OnXYDown, but routed to the non-projected field.
        /// </summary>
        public void OnXYNonProjectedDown(int a, int b, int c, int d)
        {
            if (this.m_OnXYNonProjectedDownDelegate != null)
            {
                this.m_OnXYNonProjectedDownDelegate(a, b, c, d);
            }
        }

        public void OnXYNonProjectedMove(int a, int b, int c, int d)
        {
            if (this.m_OnXYNonProjectedMoveDelegate != null)
            {
                this.m_OnXYNonProjectedMoveDelegate(a, b, c, d);
            }
        }

        public void OnXYNonProjectedUp(int a, int b, int c, int d)
        {
            if (this.m_OnXYNonProjectedUpDelegate != null)
            {
                this.m_OnXYNonProjectedUpDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// The string is handed over as is. A null or empty string is forwarded rather than
        /// filtered out.
        /// </summary>
        public void OnXMLAnnotation(string a)
        {
            if (this.m_OnXMLAnnotationDelegate != null)
            {
                this.m_OnXMLAnnotationDelegate(a);
            }
        }

        /// <summary>
        /// Each method from here through OnClear takes one int and forwards it in the same way,
        /// each through its own field.
        /// </summary>
        public void OnNoTool(int a)
        {
            if (this.m_OnNoToolDelegate != null)
            {
                this.m_OnNoToolDelegate(a);
            }
        }

        public void OnPen(int a)
        {
            if (this.m_OnPenDelegate != null)
            {
                this.m_OnPenDelegate(a);
            }
        }

        public void OnEraser(int a)
        {
            if (this.m_OnEraserDelegate != null)
            {
                this.m_OnEraserDelegate(a);
            }
        }

        public void OnRectangle(int a)
        {
            if (this.m_OnRectangleDelegate != null)
            {
                this.m_OnRectangleDelegate(a);
            }
        }

        public void OnLine(int a)
        {
            if (this.m_OnLineDelegate != null)
            {
                this.m_OnLineDelegate(a);
            }
        }

        public void OnCircle(int a)
        {
            if (this.m_OnCircleDelegate != null)
            {
                this.m_OnCircleDelegate(a);
            }
        }

        public void OnPrint(int a)
        {
            if (this.m_OnPrintDelegate != null)
            {
                this.m_OnPrintDelegate(a);
            }
        }

        public void OnNext(int a)
        {
            if (this.m_OnNextDelegate != null)
            {
                this.m_OnNextDelegate(a);
            }
        }

        public void OnPrevious(int a)
        {
            if (this.m_OnPreviousDelegate != null)
            {
                this.m_OnPreviousDelegate(a);
            }
        }

        public void OnClear(int a)
        {
            if (this.m_OnClearDelegate != null)
            {
                this.m_OnClearDelegate(a);
            }
        }

        /// <summary>
        /// The only callback with no parameters; the delegate is invoked with no arguments.
        /// </summary>
        public void OnBoardStatusChange()
        {
            if (this.m_OnBoardStatusChangeDelegate != null)
            {
                this.m_OnBoardStatusChangeDelegate();
            }
        }

        /// <summary>
        /// An int and a string are passed on in that order. This method never inspects the string,
        /// so a null value reaches the handler.
        /// </summary>
        public void OnXMLToolChange(int a, string b)
        {
            if (this.m_OnXMLToolChangeDelegate != null)
            {
                this.m_OnXMLToolChangeDelegate(a, b);
            }
        }

        /// <summary>
        /// Raw Down, Move and Up mirror the plain XY methods exactly, differing only in which field
        /// they read.
        /// </summary>
        public void OnXYDownRaw(int a, int b, int c, int d)
        {
            if (this.m_OnXYDownRawDelegate != null)
            {
                this.m_OnXYDownRawDelegate(a, b, c, d);
            }
        }

        public void OnXYMoveRaw(int a, int b, int c, int d)
        {
            if (this.m_OnXYMoveRawDelegate != null)
            {
                this.m_OnXYMoveRawDelegate(a, b, c, d);
            }
        }

        public void OnXYUpRaw(int a, int b, int c, int d)
        {
            if (this.m_OnXYUpRawDelegate != null)
            {
                this.m_OnXYUpRawDelegate(a, b, c, d);
            }
        }
        /// <summary>
        /// The three byte arguments stay bytes, so the handler receives values from 0 to 255 with
        /// no widening or scaling done here.
        /// </summary>
        public void OnDViTTrackerData(int handID, byte viTXLocation, byte viTYLocation, byte viTStatus)
        {
            if (this.m_OnDViTTrackerDataDelegate != null)
            {
                this.m_OnDViTTrackerDataDelegate(handID, viTXLocation, viTYLocation, viTStatus);
            }
        }
        /// <summary>
        /// Three ints are forwarded in declared order; the handler's parameter order must match,
        /// because C# binds the arguments by position.
        /// </summary>
        public void OnDViTRawWidthHeight(int totalWidth, int ditVideoControl, int aspectRatioFlags)
        {
            if (this.m_OnDViTRawWidthHeightDelegate != null)
            {
                this.m_OnDViTRawWidthHeightDelegate(totalWidth, ditVideoControl, aspectRatioFlags);
            }
        }
        /// <summary>
        /// An int followed by five doubles, forwarded in the declared order, so the handler sees
        /// doubles with no rounding from this method.
        /// </summary>
        public void OnDViTAspectRatioAndDeltaAngles(int type, double aspectRatio, double deltaAngleLeftX,
                    double deltaAngleLeftY, double deltaAngleRightX, double deltaAngleRightY)
        {
            if (this.m_OnDViTAspectRatioAndDeltaAnglesDelegate != null)
            {
                this.m_OnDViTAspectRatioAndDeltaAnglesDelegate(type, aspectRatio, deltaAngleLeftX,
                                deltaAngleLeftY, deltaAngleRightX, deltaAngleRightY);
            }
        }
        /// <summary>
        /// The count and the flag are passed as received; the two values are not checked against
        /// each other.
        /// </summary>
        public void OnDViTMultiPointerMode(int ditMultiPointerModeCount, bool isFullDithMultiPointerMode)
        {
            if (this.m_OnDViTMultiPointerModeDelegate != null)
            {
                this.m_OnDViTMultiPointerModeDelegate(ditMultiPointerModeCount, isFullDithMultiPointerMode);
            }
        }
        /// <summary>
        /// The int is forwarded untouched, and any bits it holds reach the handler as they came.
        /// </summary>
        public void OnRightMouse(int dwState)
        {
            if (this.m_OnRightMouseDelegate != null)
            {
                this.m_OnRightMouseDelegate(dwState);
            }
        }
        /// <summary>
        /// Same as OnRightMouse, but through a separate field, so the two button handlers can be
        /// attached independently.
        /// </summary>
        public void OnMiddleMouse(int dwState)
        {
            if (this.m_OnMiddleMouseDelegate != null)
            {
                this.m_OnMiddleMouseDelegate(dwState);
            }
        }

        /// <summary>
        /// Only code in this assembly can construct the helper. Every delegate starts null and the
        /// cookie starts at zero, so until fields are assigned, each incoming callback returns
        /// without doing anything. These assignments repeat the default values C# already gives to
        /// fields.
        /// </summary>
        internal _ISBSDKBaseClass2_3Events_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnFloatMouseDelegate = null;
            this.m_OnKeyboardDelegate = null;
            this.m_OnMouseStateChangeDelegate = null;
            this.m_OnXYHoverDelegate = null;
            this.m_OnXYNonProjectedHoverDelegate = null;
            this.m_OnXYHoverRawDelegate = null;
            this.m_OnMultiPointContactDelegate = null;
            this.m_OnGestureDownDelegate = null;
            this.m_OnGestureMoveDelegate = null;
            this.m_OnGestureUpDelegate = null;
            this.m_OnBoardCapabilitiesDelegate = null;
            this.m_OnWindowStateDelegate = null;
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
            this.m_OnBoardStatusChangeDelegate = null;
            this.m_OnXMLToolChangeDelegate = null;
            this.m_OnXYDownRawDelegate = null;
            this.m_OnXYMoveRawDelegate = null;
            this.m_OnXYUpRawDelegate = null;
            this.m_OnDViTTrackerDataDelegate = null;
            this.m_OnDViTRawWidthHeightDelegate = null;
            this.m_OnDViTAspectRatioAndDeltaAnglesDelegate = null;
            this.m_OnDViTMultiPointerModeDelegate = null;
            this.m_OnRightMouseDelegate = null;
            this.m_OnMiddleMouseDelegate = null;
        }
    }
}
