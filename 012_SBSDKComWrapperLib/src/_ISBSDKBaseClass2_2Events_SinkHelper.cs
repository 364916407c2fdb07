#pragma warning disable 1591

namespace SBSDKComWrapperLib
{
    /// <summary>
    /// FHidden marks the type as hidden in the type library. ClassInterfaceType.None means no class
    /// interface is generated, so COM sees the object only through the interfaces it implements,
    /// which here is the events interface.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public  sealed class _ISBSDKBaseClass2_2Events_SinkHelper : SBSDKComWrapperLib._ISBSDKBaseClass2_2Events
    {
        
        /// <summary>
        /// Each delegate field starts null and is read only by the method for the same event.
        /// Assigning a combined multicast delegate makes one incoming call run every handler in the
        /// order they were combined. Assigning a single delegate replaces whatever was there
        /// before.
        /// </summary>
        public _ISBSDKBaseClass2_2Events_OnFloatMouseEventHandler m_OnFloatMouseDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnKeyboardEventHandler m_OnKeyboardDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnMouseStateChangeEventHandler m_OnMouseStateChangeDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYHoverEventHandler m_OnXYHoverDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYNonProjectedHoverEventHandler m_OnXYNonProjectedHoverDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYHoverRawEventHandler m_OnXYHoverRawDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnMultiPointContactEventHandler m_OnMultiPointContactDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYDownEventHandler m_OnXYDownDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYMoveEventHandler m_OnXYMoveDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYUpEventHandler m_OnXYUpDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYNonProjectedDownEventHandler m_OnXYNonProjectedDownDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYNonProjectedMoveEventHandler m_OnXYNonProjectedMoveDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYNonProjectedUpEventHandler m_OnXYNonProjectedUpDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXMLAnnotationEventHandler m_OnXMLAnnotationDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnNoToolEventHandler m_OnNoToolDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnPenEventHandler m_OnPenDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnEraserEventHandler m_OnEraserDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnRectangleEventHandler m_OnRectangleDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnLineEventHandler m_OnLineDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnCircleEventHandler m_OnCircleDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnPrintEventHandler m_OnPrintDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnNextEventHandler m_OnNextDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnPreviousEventHandler m_OnPreviousDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnClearEventHandler m_OnClearDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnBoardStatusChangeEventHandler m_OnBoardStatusChangeDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXMLToolChangeEventHandler m_OnXMLToolChangeDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYDownRawEventHandler m_OnXYDownRawDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYMoveRawEventHandler m_OnXYMoveRawDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnXYUpRawEventHandler m_OnXYUpRawDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnDViTTrackerDataEventHandler m_OnDViTTrackerDataDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnDViTRawWidthHeightEventHandler m_OnDViTRawWidthHeightDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnDViTAspectRatioAndDeltaAnglesEventHandler m_OnDViTAspectRatioAndDeltaAnglesDelegate;
        
        public _ISBSDKBaseClass2_2Events_OnDViTMultiPointerModeEventHandler m_OnDViTMultiPointerModeDelegate;

        public _ISBSDKBaseClass2_2Events_OnRightMouseEventHandler m_OnRightMouseDelegate;

        public _ISBSDKBaseClass2_2Events_OnMiddleMouseEventHandler m_OnMiddleMouseDelegate;

        /// <summary>
        /// The constructor sets this to 0, and no method in this class reads or changes it
        /// afterwards. Its value is whatever code holding the instance stores here.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// This shows the pattern every method follows. A null field means the event is dropped.
        /// Otherwise the handler runs synchronously on the calling thread, and any exception it
        /// throws passes out of this method to the caller.
        /// </summary>
        public void OnFloatMouse (int a)
        {
            if ((this.m_OnFloatMouseDelegate != null))
            {
                this.m_OnFloatMouseDelegate(a);
                return;
            }
        }

        public void OnKeyboard (int a)
        {
            if ((this.m_OnKeyboardDelegate != null))
            {
                this.m_OnKeyboardDelegate(a);
                return;
            }
        }

        /// <summary>
        /// The enum value is forwarded as is, with no range check, so a value outside the named
        /// members reaches the handler unchanged.
        /// </summary>
        public void OnMouseStateChange (SBSDKComWrapperLib._SBCSDK_MOUSE_STATE a)
        {
            if ((this.m_OnMouseStateChangeDelegate != null))
            {
                this.m_OnMouseStateChangeDelegate(a);
                return;
            }
        }

        /// <summary>
        /// The four ints pass through in order with no conversion or scaling. For example, a call
        /// with (10, 20, 30, 40) invokes the handler with (10, 20, 30, 40).
        /// </summary>
        public void OnXYHover (int a, int b, int c, int d)
        {
            if ((this.m_OnXYHoverDelegate != null))
            {
                this.m_OnXYHoverDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// This event has its own field, separate from OnXYHover. A handler set only on
        /// m_OnXYHoverDelegate never sees calls arriving here.
        /// </summary>
        public void OnXYNonProjectedHover (int a, int b, int c, int d)
        {
            if ((this.m_OnXYNonProjectedHoverDelegate != null))
            {
                this.m_OnXYNonProjectedHoverDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// This is also a separate field. The raw variant is not routed to the plain hover handler,
        /// and the plain hover event is not routed here.
        /// </summary>
        public void OnXYHoverRaw (int a, int b, int c, int d)
        {
            if ((this.m_OnXYHoverRawDelegate != null))
            {
                this.m_OnXYHoverRawDelegate(a, b, c, d);
                return;
            }
        }

        public void OnMultiPointContact (int a)
        {
            if ((this.m_OnMultiPointContactDelegate != null))
            {
                this.m_OnMultiPointContactDelegate(a);
                return;
            }
        }

        /// <summary>
        /// Down, Move and Up each have an independent field. A handler attached only to move
        /// receives no down or up calls, and the sink keeps no state between them, so any pairing
        /// of these calls is left to the handlers.
        /// </summary>
        public void OnXYDown (int a, int b, int c, int d)
        {
            if ((this.m_OnXYDownDelegate != null))
            {
                this.m_OnXYDownDelegate(a, b, c, d);
                return;
            }
        }

        public void OnXYMove (int a, int b, int c, int d)
        {
            if ((this.m_OnXYMoveDelegate != null))
            {
                this.m_OnXYMoveDelegate(a, b, c, d);
                return;
            }
        }

        public void OnXYUp (int a, int b, int c, int d)
        {
            if ((this.m_OnXYUpDelegate != null))
            {
                this.m_OnXYUpDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// The non-projected down, move and up calls use their own three fields and never fall back
        /// to the XYDown, XYMove or XYUp handlers.
        /// </summary>
        public void OnXYNonProjectedDown (int a, int b, int c, int d)
        {
            if ((this.m_OnXYNonProjectedDownDelegate != null))
            {
                this.m_OnXYNonProjectedDownDelegate(a, b, c, d);
                return;
            }
        }

        public void OnXYNonProjectedMove (int a, int b, int c, int d)
        {
            if ((this.m_OnXYNonProjectedMoveDelegate != null))
            {
                this.m_OnXYNonProjectedMoveDelegate(a, b, c, d);
                return;
            }
        }

        public void OnXYNonProjectedUp (int a, int b, int c, int d)
        {
            if ((this.m_OnXYNonProjectedUpDelegate != null))
            {
                this.m_OnXYNonProjectedUpDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// The string is handed on exactly as received. A null or empty value reaches the handler
        /// unchanged, and nothing is parsed here.
        /// </summary>
        public void OnXMLAnnotation (string a)
        {
            if ((this.m_OnXMLAnnotationDelegate != null))
            {
                this.m_OnXMLAnnotationDelegate(a);
                return;
            }
        }

        /// <summary>
        /// This method and the int-argument methods after it share the same shape. Each is tied to
        /// its own field, so setting one handler never causes another event to be delivered.
        /// </summary>
        public void OnNoTool (int a)
        {
            if ((this.m_OnNoToolDelegate != null))
            {
                this.m_OnNoToolDelegate(a);
                return;
            }
        }

        public void OnPen (int a)
        {
            if ((this.m_OnPenDelegate != null))
            {
                this.m_OnPenDelegate(a);
                return;
            }
        }

        public void OnEraser (int a)
        {
            if ((this.m_OnEraserDelegate != null))
            {
                this.m_OnEraserDelegate(a);
                return;
            }
        }

        public void OnRectangle (int a)
        {
            if ((this.m_OnRectangleDelegate != null))
            {
                this.m_OnRectangleDelegate(a);
                return;
            }
        }

        public void OnLine (int a)
        {
            if ((this.m_OnLineDelegate != null))
            {
                this.m_OnLineDelegate(a);
                return;
            }
        }

        public void OnCircle (int a)
        {
            if ((this.m_OnCircleDelegate != null))
            {
                this.m_OnCircleDelegate(a);
                return;
            }
        }

        public void OnPrint (int a)
        {
            if ((this.m_OnPrintDelegate != null))
            {
                this.m_OnPrintDelegate(a);
                return;
            }
        }

        public void OnNext (int a)
        {
            if ((this.m_OnNextDelegate != null))
            {
                this.m_OnNextDelegate(a);
                return;
            }
        }

        public void OnPrevious (int a)
        {
            if ((this.m_OnPreviousDelegate != null))
            {
                this.m_OnPreviousDelegate(a);
                return;
            }
        }

        public void OnClear (int a)
        {
            if ((this.m_OnClearDelegate != null))
            {
                this.m_OnClearDelegate(a);
                return;
            }
        }

        /// <summary>
        /// This is the only method with no arguments, so its handler is invoked with none.
        /// </summary>
        public void OnBoardStatusChange ()
        {
            if ((this.m_OnBoardStatusChangeDelegate != null))
            {
                this.m_OnBoardStatusChangeDelegate();
                return;
            }
        }

        /// <summary>
        /// The int and the string are forwarded in that order, with a null string passed through as
        /// is.
        /// </summary>
        public void OnXMLToolChange (int a, string b)
        {
            if ((this.m_OnXMLToolChangeDelegate != null))
            {
                this.m_OnXMLToolChangeDelegate(a, b);
                return;
            }
        }

        /// <summary>
        /// The raw down, move and up calls mirror OnXYDown, OnXYMove and OnXYUp but are stored in
        /// separate fields.
        /// </summary>
        public void OnXYDownRaw (int a, int b, int c, int d)
        {
            if ((this.m_OnXYDownRawDelegate != null))
            {
                this.m_OnXYDownRawDelegate(a, b, c, d);
                return;
            }
        }

        public void OnXYMoveRaw (int a, int b, int c, int d)
        {
            if ((this.m_OnXYMoveRawDelegate != null))
            {
                this.m_OnXYMoveRawDelegate(a, b, c, d);
                return;
            }
        }

        public void OnXYUpRaw (int a, int b, int c, int d)
        {
            if ((this.m_OnXYUpRawDelegate != null))
            {
                this.m_OnXYUpRawDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// The three byte arguments are passed as bytes with no widening. For example, (5, 255, 0,
        /// 1) reaches the handler as exactly those values.
        /// </summary>
        public void OnDViTTrackerData (int a, byte b, byte c, byte d)
        {
            if ((this.m_OnDViTTrackerDataDelegate != null))
            {
                this.m_OnDViTTrackerDataDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// The three ints are forwarded in order, unchanged.
        /// </summary>
        public void OnDViTRawWidthHeight (int a, int b, int c)
        {
            if ((this.m_OnDViTRawWidthHeightDelegate != null))
            {
                this.m_OnDViTRawWidthHeightDelegate(a, b, c);
                return;
            }
        }

        /// <summary>
        /// The int and then the five doubles pass through in order with no rounding, so values such
        /// as NaN or infinity also reach the handler unchanged.
        /// </summary>
        public void OnDViTAspectRatioAndDeltaAngles (int a, double b, double c, double d, double e, double f)
        {
            if ((this.m_OnDViTAspectRatioAndDeltaAnglesDelegate != null))
            {
                this.m_OnDViTAspectRatioAndDeltaAnglesDelegate(a, b, c, d, e, f);
                return;
            }
        }

        /// <summary>
        /// The bool is forwarded as received.
        /// </summary>
        public void OnDViTMultiPointerMode (int a, bool b)
        {
            if ((this.m_OnDViTMultiPointerModeDelegate != null))
            {
                this.m_OnDViTMultiPointerModeDelegate(a, b);
                return;
            }
        }

        /// <summary>
        /// This follows the same null-checked forwarding as the other single-int events.
        /// </summary>
        public void OnRightMouse (int a)
        {
            if ((this.m_OnRightMouseDelegate != null))
            {
                this.m_OnRightMouseDelegate(a);
                return;
            }
        }

        /// <summary>
        /// This is the last event method. Like the rest, it silently ignores the call when
        /// m_OnMiddleMouseDelegate is null.
        /// </summary>
        public void OnMiddleMouse(int a)
        {
            if ((this.m_OnMiddleMouseDelegate != null))
            {
                this.m_OnMiddleMouseDelegate(a);
                return;
            }
        }

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create a sink. The
        /// assignments below match the default values fields already get, which means a new
        /// instance forwards nothing until a delegate field is set.
        /// </summary>
        internal _ISBSDKBaseClass2_2Events_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnFloatMouseDelegate = null;
            this.m_OnKeyboardDelegate = null;
            this.m_OnMouseStateChangeDelegate = null;
            this.m_OnXYHoverDelegate = null;
            this.m_OnXYNonProjectedHoverDelegate = null;
            this.m_OnXYHoverRawDelegate = null;
            this.m_OnMultiPointContactDelegate = null;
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
#pragma warning restore 1591
