#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using DraveZo;
using DraveZo.SBSDK;
using VelleVioOverlayBase;

#endregion Using directives

namespace BelnoRex
{
    /// <summary>
    /// Decides for each contact whether to inject a real mouse click, for example on the resize
    /// image or on areas with no input-taking child. Every other contact is passed down the chain
    /// as ink.
    /// </summary>
    class NoteSBSDKConsumer : SBSDKConsumer
    {
        IntPtr _registeredWindowHandle = IntPtr.Zero;
        private Window _registeredWindow;
        private Control _targetControl;

        public NoteSBSDKConsumer(SBSDKConsumer nextConsumerInChain, Action<int, Point> contactDownHandler, IOverlayHelper helper, Window registeredWindow, Control targetControl)
            : base(nextConsumerInChain)
        {

            // The window handle may not exist until the window has loaded. Until then
            // _registeredWindowHandle stays zero and coordinate conversion uses a zero target
            // handle.
            _contactDownHandler = contactDownHandler;
            _helper = helper;
            _registeredWindow = registeredWindow;
            if (_registeredWindow.IsLoaded)
            {
                _registeredWindowHandle = new WindowInteropHelper(_registeredWindow).Handle;
            }
            else
            {
                _registeredWindow.Loaded += new RoutedEventHandler(_registeredWindow_Loaded);
            }
            _targetControl = targetControl;
        }

        void _registeredWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _registeredWindowHandle = new WindowInteropHelper(_registeredWindow).Handle;
            // Unsubscribing with a new delegate instance works because delegates compare by target
            // and method, so the handler runs at most once.
            _registeredWindow.Loaded -= new RoutedEventHandler(_registeredWindow_Loaded);
        }

        Action<int, Point> _contactDownHandler;

        IOverlayHelper _helper;

        readonly Dictionary<int, bool> isMouseAssignedDown = new Dictionary<int, bool>();

        public bool ShouldSendAsMouse(int hWnd, int contactId, Point ptWindow)
        {
            // The remote annotation contact is never sent as a mouse and skips the hit testing
            // entirely.
            bool shouldSendAsMouse = contactId != RemoteAnnotationContactId;
            var isDown = false;
            // While a contact is already pressed as a mouse, hit testing is skipped, so it stays a
            // mouse until it is lifted.
            if (isMouseAssignedDown.ContainsKey(contactId))
            {
                isDown = isMouseAssignedDown[contactId];
            }

            if (!isDown && contactId != RemoteAnnotationContactId)
            {
                
                //if you're at a point where a child control is accepting input, don't intercept it
                //if you're in the title bar area, you want to intercept it (stickies)
                IInputElement hit = _registeredWindow.InputHitTest(ptWindow);
                
                //if the point is the resize button, don't send it as a mouse down
                if (hit != null)
                {
                    if (hit is Image && (hit as Image).Name == "imgResize")
                    {
                        // The resize grip gets a real mouse press (except for id 0), so the window's own
                        // resize handling runs.
                        return contactId != 0;
                    }
                }

                //sometimes the input hit tester returns the internals of the adorner at the point,
                //when we really just want to know that there is an Adorner there at all so we can
                //examine what is adorned. We check the visual parent until we find the Adorner and then
                //run the hittest on that
                if (hit != null && !(hit is Adorner) && hit is DependencyObject)
                {
                    // The hit test can return a visual inside an adorner. Walking up to the
                    // Adorner lets the adorned element be hit-tested in its place.
                    UIElement maybeAdorner = XAMLHelpers.FindParent<Adorner>(hit as DependencyObject);
                    if (maybeAdorner != null)
                    {
                        hit = maybeAdorner;
                    }
                }

                if (hit is Adorner)
                {
                    Adorner asAdorner = hit as Adorner;
                    if (asAdorner != null && asAdorner.AdornedElement != null)
                    {
                        // The point is re-tested in the adorned element's own coordinates. If
                        // nothing inside is hit, the element itself counts as the target.
                        hit = (asAdorner.AdornedElement.InputHitTest(_registeredWindow.TranslatePoint(ptWindow, asAdorner.AdornedElement)));
                        if (hit == null)
                        {
                            hit = asAdorner.AdornedElement;
                        }
                    }
                }
            
                if (hit is UIElement)
                {
                    
                    // When the hit element shares this control, or a Grid at or below the
                    // control's top edge, as its nearest common ancestor, it is treated as
                    // ink-layer content and the contact is kept as ink. The Y >= 0 check keeps the
                    // title bar area above the control in mouse mode.
                    DependencyObject commonParent = _targetControl.FindCommonVisualAncestor(hit as UIElement);

                    Point localPt = new Point();
                    // With hWnd 0 the local point stays at (0,0), which passes the Y >= 0 check.
                    if (hWnd != 0)
                    {
                        localPt = _targetControl.PointFromScreen(PointHelper.ConvertToScreen(new IntPtr(hWnd), ptWindow));
                    }

                    // If the point is over a child of our note's sizing grid (i.e. a button or editable content), we shouldn't consume it
                    if (commonParent == _targetControl ||
                        (commonParent is Grid && localPt.Y >= 0))
                    {
                        shouldSendAsMouse = false;
                    }
                }
            }

            //All pointer IDs AND the injected mouse log point(ID=0) should be sent as non-mouse events!
            if (contactId == 0) 
                return false;

            return shouldSendAsMouse;
        }

        InputType GetInputTypeForContact(int contactId)
        {
            return _helper.GetInputTypeForPointerId(contactId); 
          
        }

        public override void OnContactDown(int hWnd, int contactId, Point pt)
        {
            //first check if this point overlaps a child control in the sticky window
            //this would be a point we allow to/require hittest
            isMouseAssignedDown[contactId] = false;
            Point ptWindow = hWnd == 0 ? pt : PointHelper.ConvertPointCoords(new IntPtr(hWnd), _registeredWindowHandle, pt);
            // When hWnd is 0 the id is passed as 0, which forces the ink path through the id-0
            // rule.
            if (ShouldSendAsMouse(hWnd, hWnd == 0 ? 0 : contactId, ptWindow))
            {
                isMouseAssignedDown[contactId] = true;
                //fake a point from the pointer as a mouse point
                //set the id so that on up, if we're still detecting it as an InjectPoint
                //we can send the up as a mouse up
                DraveZo.SBSDK.SBSDKContactTypeHelper.GetInstance(null).SetLastMouseEventGeneratedInputInfo(_helper.GetInputTypeForPointerId(contactId),contactId);
                Point ptGlobal = PointHelper.ConvertToScreen(new IntPtr(hWnd), pt);

                SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTDOWN, ptGlobal);
            }
            else
            {
                if (_contactDownHandler != null)
                {
                    _contactDownHandler(contactId, pt);
                }
                base.OnContactDown(hWnd, contactId, pt);
            }
        }


        /// <summary>
        /// These fields are shared by every contact, not kept per contact, so simultaneous
        /// mouse-mode contacts affect each other's throttling.
        /// </summary>
        bool m_bLastPointContained;
        Point m_lastContainedPoint;
        int m_numOfSkipPoints;
        
        public override void OnContactMove(int hWnd, int contactId, Point pt)
        {
            if (hWnd != 0)
            {
                // The converted point is thrown away. pt stays in the coordinates of the event
                // window.
                PointHelper.ConvertPointCoords(new IntPtr(hWnd), _registeredWindowHandle, pt);
            }
            if (isMouseAssignedDown.ContainsKey(contactId) && isMouseAssignedDown[contactId])
            {
                //delay if skip counter is not above 5
                //if the last point is within range of the new point, delay as well
                if (m_bLastPointContained)
                {
                    // Once it is entered, only every sixth move is considered, and a move is
                    // forwarded only after a jump of more than 40 on either axis.
                    if (m_numOfSkipPoints > 5)
                    {
                        if (Math.Abs(m_lastContainedPoint.X - pt.X) > 40 || Math.Abs(m_lastContainedPoint.Y - pt.Y) > 40)
                        {
                            base.OnContactMove(hWnd, contactId, pt);
                            m_lastContainedPoint = pt;
                        }
                        m_numOfSkipPoints = 0;
                    }
                    else
                    {
                        m_numOfSkipPoints++;
                        return;
                    }    
                }
                m_bLastPointContained = false;

                Point ptGlobal = PointHelper.ConvertToScreen(new IntPtr(hWnd), pt);

                SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_MOVE, ptGlobal);
            }
            else
            {
                base.OnContactMove(hWnd, contactId, pt);
            }
        }

        public override void OnContactUp(int hWnd, int contactId, Point pt)
        {
            //The TryToAssignMouseInput set the hWnd to zero if this detects a mouse input point
            //ignore the hWnd and just check against ourselves.
            if (hWnd != 0)
            {
                PointHelper.ConvertPointCoords(new IntPtr(hWnd), _registeredWindowHandle, pt);
            }
            if (isMouseAssignedDown.ContainsKey(contactId) && isMouseAssignedDown[contactId])
            {
                // The skip counter is reset on every mouse up, so the next mouse-mode contact
                // starts with no throttling carried over.
                m_numOfSkipPoints = 0;
                
                Point ptGlobal = PointHelper.ConvertToScreen(new IntPtr(hWnd), pt);

                SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTUP, ptGlobal);
            }
            else
            {
                base.OnContactUp(hWnd, contactId, pt);
            }
            // Cleared after either path, so the next down for the same id starts in ink mode until
            // ShouldSendAsMouse decides otherwise.
            isMouseAssignedDown[contactId] = false;
        }
    }

    /// <summary>
    /// Thins out jumps in each contact. A move of more than 100 in X or 70 in Y from the last point
    /// starts a skip run, and up to 5 points in a row may then be dropped.
    /// </summary>
    class SkipState
    {
        private const int MaxPtsSkipped = 5;
        private const double MaxXDiff = 100;
        private const double MaxYDiff = 70;

        public void Reset(Point ptStart)
        {
            skipCount = 0;
            _lastPoint = ptStart;
        }

        public bool ShouldSkip(Point ptNext)
        {
            // After 5 skipped points the run ends and the point is accepted whatever the distance.
            // Example: 5 far-away points in a row are dropped and the 6th is drawn.
            if (skipCount >= MaxPtsSkipped)
            {
                _lastPoint = ptNext;
                skipCount = 0;
                return false;
            }

            if (skipCount > 0)
            {
                // During a run, points are compared with the last point before the jump. More than
                // 30 away means still jumping, so the point is skipped. Within 30 means the pen
                // has returned, so the run ends and the point is drawn.
                if (PointHelper.GetApproxDistance(_preSkipPoint, ptNext) > 30)
                {
                    _lastPoint = ptNext;
                    skipCount++;
                    return true;
                }

                _lastPoint = ptNext;
                skipCount = 0;
                return false;
            }

            var dx = Math.Abs(_lastPoint.X - ptNext.X);
            var dy = Math.Abs(_lastPoint.Y - ptNext.Y);
            // Example: from (0,0), a move to (101,0) or (0,71) is skipped, while a move to
            // (100,70) is drawn.
            var shouldSkip = dx > MaxXDiff || dy > MaxYDiff;
            if (shouldSkip)
            {
                // The anchor is saved only when a run starts, so later points in the same run are
                // all measured against it.
                _preSkipPoint = _lastPoint;
                _lastPoint = ptNext;
                skipCount++;
                return true;
            }
            else
            {
                _lastPoint = ptNext;
                skipCount = 0;
                return false;
            }
            
        }

        public Point _preSkipPoint;

        public Point _lastPoint;
        public int skipCount;
    }
}
