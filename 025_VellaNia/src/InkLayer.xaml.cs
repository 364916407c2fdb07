namespace VellaNia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using DraveZo;
    using DraveZo.SBSDK;
    using DraveZo.Extensions;
    using TorneNex;
    using VellaNia.Eraser;
    using VellaNia.Model;
    using VellaNia.Tools;

    using InkPoint = VellaNia.Model.InkPoint;

    public delegate void ParentWindowResizeNeededHandler(
                                                ExpansionRelativeLocation moveDirection, 
                                                int expansionFactor);

    public class InkLayer : Canvas, IViewportManager
    {
        #region Member Variables
        /// <summary>
        /// Divisor for the acceleration factor in PredictWindowExpansion. A queue of N points
        /// scales the movement by N/20.
        /// </summary>
        private const int NumberOfStoredPointsPerQueue = 20;

        private const int MouseContactId = -5;
        private const int TouchContactId = -8;

        /// <summary>
        /// Double tap: the two tap end times must be less than 200 ms apart, and both the X and Y
        /// gaps must be under 50.
        /// </summary>
        private const double DoubleTapTime = 200;
        private const double DoubleTapMaxDistance = 50;
        /// <summary>
        /// Also the age after which the gesture timer releases a pending tap as a single tap.
        /// </summary>
        private const double PressAndHoldGestureTiming = 400;
        private const double PressAndHoldMaxYMove = 80;
        private const double PressAndHoldMaxXMove = 400;
        /// <summary>
        /// A contact with more than 40 sampled points is never a tap.
        /// </summary>
        private const int TapPointMax = 40;
        /// <summary>
        /// Compared against squared step lengths (see DistanceBetweenPoints), so each step between
        /// samples must be shorter than 10 units.
        /// </summary>
        private const double TapMaxDistance = 100;

        private Window parentWindow;
        private IntPtr hWndParentWindow = IntPtr.Zero;
        private int _nextStrokeIndex;
        private Dictionary<int, StreamDrawingState> _drawingStates = new Dictionary<int, StreamDrawingState>();

        internal event VisibleInkStateChangeHandler VisibleInkStateChanged;
        public event SendMouseLeftClickRequiredHandler SendMouseLeftClickRequired;
        internal event GroupCompleteHandler Group;
        internal event StrokeHandler Stroke;
        internal event GestureHandler SingleTouchGesture;
        public event ParentWindowResizeNeededHandler OverlayWindowResizeNeeded;

        private static DispatcherTimer usageTrackingTimer;
        private static int m_iUTAnnotationCounter;
        private static int m_iUTAnnotationSelectionCounter;
        private int m_iUTAnnotationCounterLocal;
        private DispatcherTimer autoGroupTimer;
        private bool m_bTextRecognitionAvailable;
        private IViewportManager _viewportManager;
        private OverlayOptions _configOptions;
        private bool m_bMarqueeMode;
        private DispatcherTimer _gestureDetectTimer;
        private DispatcherTimer _flickTimer;
        private SolidColorBrush m_preBKSolidColorBrush;
        private MarqueeBubble m_marqueeMsgBox;
        private bool m_bStrokeSelected;

        private List<StrokeAdorner> m_StrokeAdornerList = new List<StrokeAdorner>();
        private List<InkBase> _strokes = new List<InkBase>();
        private List<Group> activeGroups = new List<Group>();
        private Dictionary<InkBase, Group> strokesGroup = new Dictionary<InkBase, Group>(); // For quick search.

        //// For ink update after erasing
        private HashSet<InkBase> _modifiedStrokes = new HashSet<InkBase>();

        private Dictionary<int, EraserAdorner> _eraserAdorners = new Dictionary<int, EraserAdorner>();

        private bool _enablePointFiltering = true;

        private List<MonitorWindow> monitorWindowList = new List<MonitorWindow>();

        private List<int> _capturedDevices = new List<int>();

        // Marquee select
        private Point m_StartPt = new Point(0, 0);

        #region Flick Gesture Member Variables
        private List<GestureInfo> _pendingTapGestures = new List<GestureInfo>();
        private List<FlickData> _flicks = new List<FlickData>();
        #endregion
        #endregion

        #region Construction and Initializaiton

        public InkLayer()
        {
            OverlayAppName = "unknownApp";

            _viewportManager = this;

            _consumer = new GenericConsumer(
                                            null,
                                            OnContactDown,
                                            OnContactMove,
                                            OnContactUp);

            Loaded += new RoutedEventHandler(InkLayer_Loaded);

            autoGroupTimer = new DispatcherTimer();
            autoGroupTimer.Tick += new EventHandler(OnAutoGroupTimerEvent);
            autoGroupTimer.Interval = new TimeSpan(0, 0, 1);

            // The usage timer is static and shared by every InkLayer in the process. It is only
            // created by the first instance, and only in a 32-bit process, where IntPtr.Size is 4.
            if (usageTrackingTimer == null)
            {
                // Initate Usage Tracking timer to report usage statistics only if the current process is 32 bit (IntPtr.Size = 32-bit), once a day.
                if (IntPtr.Size < 8)
                {
                    usageTrackingTimer = new DispatcherTimer();
                    usageTrackingTimer.Tick += new EventHandler(OnUsageTrackingTimerEvent);
                    usageTrackingTimer.Interval = new TimeSpan(24, 0, 0);
                    usageTrackingTimer.Start();
                }
            }

            m_bTextRecognitionAvailable = HWRUtils.GetInstance().Available;

            // Initialize the Flick Timer to 10ms and attach an event hadler.
            _flickTimer = new DispatcherTimer();
            _flickTimer.Interval = TimeSpan.FromMilliseconds(10);
            _flickTimer.Tick += new EventHandler(_flickTimer_Tick);

            // Initialize the Gesture Timer to 20ms and attache an event handler
            _gestureDetectTimer = new DispatcherTimer();
            _gestureDetectTimer.Interval = TimeSpan.FromMilliseconds(20);
            _gestureDetectTimer.Tick += new EventHandler(_gestureDetectTimer_Tick);

            this.ClipToBounds = true;
        }

        internal IViewportManager ViewportManager
        {
            set { _viewportManager = value != null ? value : this; }
        }
        #endregion
        //For keeping track of time for Auto-Group.
        private void OnAutoGroupTimerEvent(Object source, EventArgs e)
        {
            List<Group> groupsToRemove = new List<Group>();
            foreach (Group curGroup in activeGroups)
            {
                if (curGroup.ShouldTimeOut())
                {
                    groupsToRemove.Add(curGroup);
                }
            }

            foreach (Group timedoutGroup in groupsToRemove)
            {
                if (Group != null)
                {
                    Group(timedoutGroup.Strokes);
                }
                // The remove group should happen after firing a group complete event so that the tasks correlated to grouping 
                // can be performed before the group is removed from the list.
                activeGroups.Remove(timedoutGroup);
            }

        }
       
        #region General Properties

        /// <summary>
        /// Return the SBSDK consumer that drives this.
        /// </summary>
        public SBSDKConsumer Consumer
        {
            get { return _consumer; }
        }

        /// <summary>
        /// The object that will be used to retrieve the current tool for a pointer id during the ongoing ink drag action.
        /// </summary>
        public IToolSource ToolSource
        {
            get { return _toolSource; }
            set { _toolSource = value; }
        }

        /// <summary>
        /// The object that will be used to retrieve the current login,deviceID,serialID information
        /// </summary>
        public IBoardDataSource BoardDataSource
        {
            get { return _boardDataSource; }
            set { _boardDataSource = value; }
        }

        private void InkLayer_Loaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                parentWindow = XAMLHelpers.FindParent<Window>(this);

                if (parentWindow != null)
                {
                    hWndParentWindow = new WindowInteropHelper(parentWindow).Handle;
                }
            }
            catch (Exception)
            {
                // Avoid exception when loading in NoteWindow
            }
        }

        /// <summary>
        /// Return a list of all strokes currently added to the canvas
        /// </summary>
        public IEnumerable<InkBase> Strokes
        {
            // Returns a copy, so callers may add or remove strokes while they enumerate it.
            get { return _strokes.Clone(); }
        }        

        #endregion

        #region Private Methods

        /// <summary>
        /// Convert a point from global coordinates to local coordinates.
        /// </summary>
        /// <param name="point">The point in global coordinates</param>
        /// <param name="hWnd">The hWnd for the ink layer window this point is from.  Used to determine the offset from the main ink layer</param>
        /// <returns>The point in local coordinates</returns>
        private Point _ConvertToLocal(int hWnd, Point ptSrc)
        {
            // Conversion only happens once the parent window and its handle are known (after
            // Loaded) and the event carries a window handle. Otherwise the point is assumed to be
            // local already.
            if (hWnd != 0 && parentWindow != null && hWndParentWindow != IntPtr.Zero)
            {
                IntPtr hWndEvent = new IntPtr(hWnd);
                var pt = ptSrc.PointToDrawingPoint();
                NativeInterop.GetInstance().ClientToScreen(hWndEvent, ref pt);

                Point ptDest = pt.DrawingPointToPoint();
                // PointFromScreen needs a window that has been presented. Until then the screen
                // point is used as if it were window-relative.
                if (parentWindow.IsLoaded)
                {
                    ptDest = parentWindow.PointFromScreen(ptDest);
                }
                return parentWindow.TranslatePoint(ptDest, this);
            }

            return ptSrc;
        }

        /// <summary>
        /// Return the drawing state for a pointer, creating a new drawing state if one does not exist yet.
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns></returns>
        private StreamDrawingState _GetStreamState(int contactId)
        {
            // A new state takes the highlighter tool of an existing state (the first one in the
            // dictionary), so a new contact starts with the same highlighter.
            lock (_drawingStates)
            {
                if (!_drawingStates.ContainsKey(contactId))
                {
                    StreamDrawingState firstState = _drawingStates.Count > 0 ? _drawingStates.Values.First() : null;
                    _drawingStates[contactId] = new StreamDrawingState(SingleTouchGesture, firstState != null ? firstState.HighlighterTool : null);
                }

                return _drawingStates[contactId];
            }
        }

        /// <summary>
        /// Perform hit test on a point (assumed to be in this canvas' coordinate system)
        /// on the stroke adorners.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private StrokeControlButtonType StrokeAdornerHitTest(Point point, int pointerId)
        {
            foreach (StrokeAdorner adorner in m_StrokeAdornerList)
            {
                StrokeControlButtonType buttonType = adorner.AdornerButtonsHitTest(this.TranslatePoint(point, adorner));
                if (buttonType != StrokeControlButtonType.None)
                {
                    return buttonType;
                }
            }

            return StrokeControlButtonType.None;
        }

        /// <summary>
        /// A stroke with no points is not grouped, and neither the visible-ink nor the Stroke event
        /// is raised for it.
        /// </summary>
        private void CompleteStroke(InkBase theStroke)
        {
            if (theStroke.Points.Count > 0)
            {
                // In forced grouping, every stroke joins the one current group until
                // ForceGrouping(false) clears it. Auto-grouping is bypassed.
                if (_forceGrouping)
                {
                    if (_currGroup == null)
                    {
                        _currGroup = new Group(theStroke);
                        activeGroups.Add(_currGroup);
                    }
                    else
                    {
                        _currGroup.AddStroke(theStroke, true);
                    }

                    // Dictionary.Add throws on a stroke that is already mapped. The first group
                    // mapping is kept and the exception is dropped.
                    try
                    {
                        strokesGroup.Add(theStroke, _currGroup);
                    }
                    catch (ArgumentException)
                    {
                        // Added to swallow the repeat Stroke IDs.
                    }
                }
                else
                {
                    DoAutoGroup(theStroke);
                }
                CheckAndSendVisibleInkState();

                // Send Stroke event 
                if (Stroke != null)
                {
                    Stroke(theStroke);
                }
            }
        }

        /// <summary>
        /// Only the first active group that accepts the stroke receives it. If none accepts it, a
        /// new single-stroke group is started.
        /// </summary>
        private void DoAutoGroup(InkBase theStroke)
        {
            bool bAddedToGroup = false;
            foreach (Group curGroup in activeGroups)
            {
                if (curGroup.AddStroke(theStroke, false))
                {
                    bAddedToGroup = true;
                    try
                    {
                        strokesGroup.Add(theStroke, curGroup);
                    }
                    catch (ArgumentException)
                    { // Added to swallow the repeat Stroke IDs.
                    }
                    break;
                }
            }

            if (!bAddedToGroup)
            {
                var newGroup = new Group(theStroke);
                if (!strokesGroup.ContainsKey(theStroke))
                {
                    strokesGroup.Add(theStroke, newGroup);
                }

                activeGroups.Add(newGroup);
            }
        }

        void theStrokeAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            StrokeAdorner theStrokeAdorner = sender as StrokeAdorner;
            theStrokeAdorner.IsClipEnabled = true;
        }

        /// <param name="theAdorner">An adorner wrapping around 1 ore more strokes</param>
        private void AddStrokeAdorner(StrokeAdorner theAdorner)
        {
            //hook Load event to clip to canvas during rendering
            theAdorner.Loaded += new RoutedEventHandler(theStrokeAdorner_Loaded);

            // Add adorner to the adorner layer
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                adornerLayer.Add(theAdorner);
            }

            m_StrokeAdornerList.Add(theAdorner);
        }

        /// <summary>
        /// Deselect a group that was selected
        /// </summary>
        /// <param name="theGroup"></param>
        private void DeselectGroup(Group theGroup)
        {
            // Unselect this group
            if (m_StrokeAdornerList.Count > 0)
            {
                // If there are more than one selected strokes, don't remove the adorner.
                if (m_StrokeAdornerList[0].Groups.Count > 1)
                {
                    // Only remove this group from the existing adorner
                    m_StrokeAdornerList[0].RemoveGroup(theGroup);
                    // Re-invalidate the adorner
                    m_StrokeAdornerList[0].InvalidateVisual();
                }
                else
                {
                    // Only one group is selected. Remove the adorner
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                    if (adornerLayer != null)
                    {
                        m_StrokeAdornerList[0].StopRecognition();
                        adornerLayer.Remove(m_StrokeAdornerList[0]);
                    }
                    m_StrokeAdornerList.Clear();
                }
            }
        }

        /// <summary>
        /// Toggle the selection status of a stroke
        /// </summary>
        /// <param name="stroke"></param>
        private void ToggleGroupSelection(Group group, bool bNeedToggle = true)
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                // There is already one or more strokes selected.
                // Check to see if this stroke is already selected. if so, just unselect it.
                if (!m_StrokeAdornerList[0].Groups.Contains(group))
                {
                    m_StrokeAdornerList[0].AddGroup(group);
                    m_StrokeAdornerList[0].InvalidateVisual();
                    // Counts selections for the daily usage report and is reset by the usage
                    // timer.
                    m_iUTAnnotationSelectionCounter++;
                }
                else
                {
                    // This is already selected, toggle it
                    if (bNeedToggle)
                    {
                        DeselectGroup(group);
                    }
                }
            }
            else
            {
                StrokeAdorner adorner = new StrokeAdorner(this, group, ToolChanger, m_bTextRecognitionAvailable, true);
                AddStrokeAdorner(adorner);
                m_iUTAnnotationSelectionCounter++;
            }
        }

        #endregion

        #region Event Handlers

        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            StylusPointCollection stylusPoints = e.GetStylusPoints(this);
            int numStylusPoints = stylusPoints != null ? stylusPoints.Count : 0;
            if (numStylusPoints > 0)
            {
                StylusPoint stylusPoint = stylusPoints[0];
                Point pt = stylusPoint.ToPoint();
                // Some points are left to mouse promotion instead of stylus handling. The base
                // handler still runs so the event keeps routing.
                if (IgnoreStylusDevice(pt))
                {
                    base.OnStylusDown(e);
                    return;
                }

                // Capture is released only after the last tracked stylus lifts, so several
                // contacts can draw at once.
                if (!_capturedDevices.Contains(e.StylusDevice.Id))
                {
                    _capturedDevices.Add(e.StylusDevice.Id);
                }

                Stylus.Capture(this);
                HIDHelper.GetInputTypeFromStylusDown(e);

                InklayerSBInkStart(e.StylusDevice.Id, pt);

                // WPF may batch several points into the down event. They are replayed as moves
                // with window expansion held back until the batch is done.
                if (numStylusPoints > 1)
                {
                    StreamDrawingState drawingState = _GetStreamState(e.StylusDevice.Id);

                    // This must be set so the window doesn't resize until we are done
                    drawingState.PreventMoveDueToExpansion = true;
                    for (int i = 1; i < numStylusPoints; i++)
                    {
                        InklayerSBInkMove(e.StylusDevice.Id, stylusPoints[i].ToPoint());
                    }

                    // Back to false to allow resizing again.
                    drawingState.PreventMoveDueToExpansion = false;
                }
            }

            base.OnStylusDown(e);
        }

        protected override void OnStylusMove(StylusEventArgs e)
        {
            StylusPointCollection stylusPoints = e.GetStylusPoints(this);
            if ((stylusPoints != null) && (stylusPoints.Count > 0))
            {
                if (IgnoreStylusDevice(stylusPoints[0].ToPoint()))
                {
                    base.OnStylusMove(e);
                    return;
                }
            }
 
            // stylusPoints may be null here, and the foreach then throws. The ignore check above
            // only runs when points exist.
            StreamDrawingState drawingState = _GetStreamState(e.StylusDevice.Id);

            // This must be set so the window doesn't resize until we are done
            drawingState.PreventMoveDueToExpansion = true;
            foreach (StylusPoint stylusPoint in stylusPoints)
            {
                InklayerSBInkMove(e.StylusDevice.Id, stylusPoint.ToPoint());
            }

            // Back to false to allow resizing again.
            drawingState.PreventMoveDueToExpansion = false;
            base.OnStylusMove(e);
        }

        // Up
        protected override void OnStylusUp(StylusEventArgs e)
        {
            StylusPointCollection stylusPoints = e.GetStylusPoints(this);
            int numStylusPoints = stylusPoints != null ? stylusPoints.Count : 0;
            if (numStylusPoints > 0)
            {
                if (IgnoreStylusDevice(stylusPoints[0].ToPoint()))
                {
                    base.OnStylusUp(e);
                    return;
                }

                StreamDrawingState drawingState = _GetStreamState(e.StylusDevice.Id);

                // This must be set so the window doesn't resize until we are done
                drawingState.PreventMoveDueToExpansion = true;
                // All points but the last are moves. The last one ends the stroke.
                for (int i = 0; i < numStylusPoints - 1; i++)
                {
                    InklayerSBInkMove(e.StylusDevice.Id, stylusPoints[i].ToPoint());
                }
                InklayerSBInkEnd(e.StylusDevice.Id, stylusPoints[numStylusPoints - 1].ToPoint());

                // Back to false to allow resizing again.
                drawingState.PreventMoveDueToExpansion = false;
            }

            // Runs even when no points arrived, so the device is always dropped from the capture
            // list.
            _capturedDevices.Remove(e.StylusDevice.Id);
            if (_capturedDevices.Count == 0)
            {
                Stylus.Capture(null);
            }

            base.OnStylusUp(e);
        }

        protected bool IgnoreStylusDevice(Point pt)
        {
            if ((_boardDataSource != null) && _boardDataSource.IsBoardSB4SeriesWithMultiTouch(pt))
            {
                // If this is a point on the whiteboard and the whiteboard is SB4 series, then ignore the stylus for now in favor of mouse simulation -- see SB4x multi-touch support
                return true;
            }

            return false;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (disableMouse)
            {
                return;
            }

            Point mousePosition = e.GetPosition(this);
            // The right click is sent to the screen while the window is hidden, so it reaches
            // whatever lies beneath, and the window is shown again afterwards. NoteWindow does not
            // pass it on.
            if (e.ChangedButton.Equals(MouseButton.Right))
            {
                // If drawing on Acetate and Right click is made => then don't do anything + don't send right click to host.
                if (parentWindow.Name != "NoteWindow") //we do not want to send right click event in noteWindow
                {
                    parentWindow.Hide();
                    SendInputUtils.DoSendRightClick(PointToScreen(e.GetPosition(this)));
                    parentWindow.Show();
                }
            }
            else if (e.StylusDevice == null || IgnoreStylusDevice(mousePosition))
            {
                Mouse.Capture(this);
                InklayerSBInkStart(MouseContactId, e.GetPosition(this));
                // Move and up events are handled only after a left-side down, which this flag
                // records.
                m_bMouseMode = true;
            }

            e.Handled = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (disableMouse)
            {
                return;
            }

            Point mousePosition = e.GetPosition(this);
            if (e.StylusDevice == null || IgnoreStylusDevice(mousePosition))
            {
                if (m_bMouseMode)
                {
                    InklayerSBInkMove(MouseContactId, mousePosition);
                    e.Handled = true;
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (disableMouse)
            {
                return;
            }

            Point mousePosition = e.GetPosition(this);
            if (e.StylusDevice == null || IgnoreStylusDevice(mousePosition))
            {
                if (m_bMouseMode)
                {
                    InklayerSBInkEnd(MouseContactId, e.GetPosition(this));
                    Mouse.Capture(null);
                    e.Handled = true;
                    m_bMouseMode = false;
                }
            }
            base.OnMouseUp(e);
        }


        #endregion

        #region Called by Acetate Layer in PresentationMonitor

        #region Public Members Variables

        public ISBSDKToolChanger ToolChanger {get; set;}

        /// <summary>
        /// By default this is set to false.  Setting it to true means that strokes drawn with leave a flick behind
        /// that when released will flick the strokes
        /// </summary>
        public bool EnableFlicks { get; set; }

        public string OverlayAppName {get; set;}

        private bool bHasVisibleInk;
        public bool HasVisibleInk
        {
            get
            {
                return bHasVisibleInk;
            }
        }

        private bool disableMouse;
        public bool DisableMouse
        {
            set
            {
                disableMouse = value;
            }
        }

        private bool m_bMouseMode;
        protected GenericConsumer _consumer;
        private IToolSource _toolSource;
        private IBoardDataSource _boardDataSource;

        private bool _allowAcetateToResizeParent = false;

        public bool AllowAcetateToResizeParent
        {
            get { return _allowAcetateToResizeParent; }
            set { _allowAcetateToResizeParent = value; }
        }

        #endregion

        /// <summary>
        /// Apply options to the InkLayer.
        /// </summary>
        /// <param name="opts">Spedify options using OverlayOptions enum</param>
        public void Configure(TorneNex.OverlayOptions opts)
        {
            // Replaces all earlier options, so the caller must pass every flag it still wants.
            _configOptions = opts;

            // If there is a selected strokes group, then clear selection.
            if ((opts & OverlayOptions.SupressSelectionOnStartup) != 0)
            {
                ClearSelection();
            }
        }

        /// <summary>
        /// Clear the current selection contents and remove the dashed-line adorner
        /// </summary>
        public void ClearSelection()
        {
            // There is already one or more strokes selected.
            // Check to see if this stroke is already selected. if so, just unselect it.
            if (m_StrokeAdornerList.Count > 0)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                {
                    foreach (StrokeAdorner adorner in m_StrokeAdornerList)
                    {
                        adorner.Loaded -= new RoutedEventHandler(theStrokeAdorner_Loaded);
                        adorner.StopRecognition();
                        adornerLayer.Remove(adorner);
                    }
                }
                m_StrokeAdornerList.Clear();
            }
        }

        public void SetPointFilteringEnabled(bool enablePointFiltering)
        {
            _enablePointFiltering = enablePointFiltering;
        }

        private bool _forceGrouping = false;
        private Group _currGroup = null;
        public void ForceGrouping(bool forceGrouping)
        {
            _forceGrouping = forceGrouping;
            if(!forceGrouping)
            {
                _currGroup = null;
            }
        }

        /// <summary>
        /// Add a new stroke that is represented by 'inkPoints' to the board using the specified clor, pen width, and whether it is highlighter
        /// </summary>
        /// <param name="color">Color of the stroke</param>
        /// <param name="penWidth">The width of the pen to use</param>
        /// <param name="isCalligraphic">Whether this is a callregraphic tool</param>
        /// <param name="isHighlighter">True if the tool used to create this ink is a highlighter</param>
        /// <param name="inkPoints">A list of inkpoints to add</param>
        /// <param name="matrix">Any transformations to apply to the ink</param>
        /// <param name="dashArray">An optional parameter to use a custom DashArray</param>
        public void AddStroke(Color color, double penWidth, bool isCalligraphic, bool isHighlighter, IEnumerable<InkPoint> inkPoints, Matrix matrix, DoubleCollection dashArray = null)
        {
            // The SDK contact id is reused for each call, so this state is recreated only once and is then
            // reused.
            StreamDrawingState streamState = _GetStreamState(StreamDrawingState.SDKContactId);
            Color rgbColor = Color.FromRgb(color.R, color.G, color.B);
            InkTool selectedTool = new InkTool();
            if (isHighlighter)
            {
                selectedTool.SetHighlighterTool(rgbColor);
            }
            else
            {
                selectedTool.SetPenTool(rgbColor, (int)penWidth, isCalligraphic);
            }

            // Replays the given points as a synthetic down/move/up sequence so the stroke goes
            // through the normal pen path: it gets an id, is added to the canvas and is grouped.
            // The first point is fed both to the down and to the first move. An empty inkPoints
            // throws at First().
            PenContactDown(streamState, StreamDrawingState.SDKContactId, selectedTool, inkPoints.First().PointData);
            foreach (InkPoint point in inkPoints)
            {
                PenContactMove(streamState, StreamDrawingState.SDKContactId, point.PointData);
            }
            PenContactUp(streamState, StreamDrawingState.SDKContactId, inkPoints.Last().PointData);
            // Opacity and transform are applied after PenContactUp, so they act on the completed
            // stroke. Only the alpha of the colour ends up here, because the tool was built from
            // RGB alone.
            streamState.ActiveStroke.Opacity = (color.A / (double)0xff);

            // Assigns a custom dasharay to the ink created.
            if ((streamState.ActiveStroke is Ink) && (dashArray!=null))
            {
                (streamState.ActiveStroke as Ink).DashArray = dashArray;
            }

            streamState.ActiveStroke.ApplyTransform(matrix);
        }

        /// <summary>
        /// Remove all strokes from the canvas and clear out all lists of strokes
        /// </summary>
        public void ClearAll()
        {
            // Goes backwards because removing the strokes of an adorner also removes the adorner
            // from m_StrokeAdornerList.
            for(int i=m_StrokeAdornerList.Count - 1; i >= 0; i--)
            {
                RemoveStrokeAdornerAndItsStrokes(m_StrokeAdornerList[i]);
            }

            // Clear the whole array list
            lock (_strokes)
            {
                int iStrokeCount = _strokes.Count;
                // Goes backwards because RemoveStroke deletes from _strokes during the loop.
                for (int i = iStrokeCount - 1; i >= 0; --i)
                {
                    RemoveStroke(_strokes[i]);
                }
            }

            strokesGroup.Clear();
            activeGroups.Clear();
            _strokes.Clear();
            this.Children.Clear();

            // Stroke ids start again from 1 after a clear.
            _nextStrokeIndex = 0;
            CheckAndSendVisibleInkState();
        }

        /// <summary>
        /// Cleanup - This one needs to be called when you 'don't want to use' this instance of inklayer.  
        /// Oherwise strokes will start to get renumbered.
        /// </summary>
        public void Close()
        {
            if (IntPtr.Size < 8)
                LogAnnotationInfo();

            ClearAll();

            autoGroupTimer.Stop();
            // The static timer is stopped for every instance, not just this one, and another
            // instance's constructor may create it again.
            if (usageTrackingTimer != null)
            {
                usageTrackingTimer.Stop();
                usageTrackingTimer.Tick -= new EventHandler(OnUsageTrackingTimerEvent);
                usageTrackingTimer = null;
            }
        }

        private void LogAnnotationInfo()
        {
            if (IntPtr.Size < 8)
            {
                // Duration logging
                UTAPI.Event utEvent = new UTAPI.Event(UTEnum.Events.ANNOTATIONS_EVENT, UTEnum.Methods.NULL);
                utEvent.push(UTEnum.Params.INPUTVALUE, OverlayAppName);
                utEvent.push(UTEnum.Params.OUTPUTVALUE, m_iUTAnnotationCounterLocal.ToString());
                utEvent.log();
            }
        }

        /// <summary>
        /// Retrieve the group ID of a particular stroke
        /// </summary>
        /// <param name="stroke">The stroke whose group you are looking for</param>
        /// <returns></returns>
        public int GetGroupForStroke(InkBase stroke)
        {
            int groupID=-1;

            if (strokesGroup.ContainsKey(stroke))
            {
                groupID = strokesGroup[stroke].Id;
            }

            return groupID;
        }

        /// <summary>
        /// Fetch the IDs of all strokes currently on the board
        /// </summary>
        /// <returns></returns>
        // Returns stroke IDs ordered by their group ID.
        public List<int> GetStrokeList()
        {
            List<int> orderedStrokeIDs = new List<int>();
            // Strokes are ordered by group id. Ungrouped strokes are missing from this list.
            IEnumerable<InkBase> orderedStrokes = strokesGroup.OrderBy(pair => pair.Value.Id).Select(pair => pair.Key);

            foreach (InkBase stroke in orderedStrokes)
            {
                orderedStrokeIDs.Add(stroke.Id);
            }
            return orderedStrokeIDs;
        }

        // There are cases where selection is dropped if the recognition adorner 
        // is shown, and mouse clicks outside the ink layer. Need to pass the message back.
        public void GlobalMouseDown(Point point, bool bIsActualMouseClick, bool bIsRenteMexClick = false)
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                m_StrokeAdornerList[0].GlobalMouseDown(point, bIsActualMouseClick, bIsRenteMexClick);
            }
        }

        /// <summary>
        /// Do not use this API
        /// </summary>
        public void StopTextRecognition()
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                 m_StrokeAdornerList[0].StopRecognition();
            }
        }

        /// <summary>
        /// Move all ink by a certain amount.  This is used in PM when the browser contents move along with the page - ink needs to be kept in the same context.
        /// </summary>
        /// <param name="offsetX">X offset to move the ink</param>
        /// <param name="offsetY">Y offset to move the ink</param>
        public void MoveInk(double offsetX, double offsetY)
        {
            // The offset is applied to every stroke, whether or not it is grouped or selected.
            Matrix m = new Matrix();
            m.Translate(offsetX, offsetY);
            foreach (InkBase stroke in this.Strokes)
            {
                stroke.ApplyTransform(m);
            }

            foreach (StrokeAdorner adorner in m_StrokeAdornerList)
            {
                adorner.MoveAdornedStrokes(offsetX, offsetY);
            }
            // Path geometry invalidation hasn't been handled.
        }

        /// <summary>
        /// Transform all ink by the specified matrix.
        /// </summary>
        /// <param name="mat">Matrix to transform the ink</param>
        public void TransformAnnotations(Matrix mat)
        {
            foreach (InkBase stroke in this.Strokes)
            {
                stroke.ApplyTransform(mat);
            }
        }

        /// <summary>
        /// Moves any ink that may fall off the edge of the browser when the browser is zoomed.
        /// This is used in place of MoveInk because the offsets are scatterized,
        /// so some strokes may move different amounts than others.
        /// </summary>
        /// <param name="viewportX">The current distance from the left to the screen to the left side of the browser</param>
        /// <param name="viewportY">The current distance from the top to the screent o the top side of the browser</param>
        /// <param name="pageWidth">The width of the browser page</param>
        /// <param name="pageHeight">The height of the browser page</param>
        public void OnBrowserZoomChanged(double viewportX, double viewportY, double pageWidth, double pageHeight)
        {
            foreach (InkBase stroke in this.Strokes)
            {
                // Each stroke is pushed back to the nearest page edge on its own. Example: Left =
                // -30 and viewportX = 10 gives -20 < 0, so dx = 20.
                Rect bounds = stroke.GetTransformedBounds();

                // Calculate any necessary change in X or Y
                double dx = 0;
                double dy = 0;

                if (bounds.Left + viewportX < 0)
                {
                    dx = -bounds.Left - viewportX;
                }
                else if (bounds.Right + viewportX > (pageWidth))
                {
                    dx = pageWidth - (bounds.Right + viewportX);
                }

                if (bounds.Top + viewportY < 0)
                {
                    dy = -bounds.Top - viewportY;
                }
                else if (bounds.Bottom + viewportY > (pageHeight))
                {
                    dy = pageHeight - (bounds.Bottom + viewportY);
                }

                // Move the ink, if necessary.
                if (strokesGroup.ContainsKey(stroke))
                {
                    Group stokeGroup = strokesGroup[stroke];
                    MoveSelectedStrokes(new Point(dx, dy), new Group[] { stokeGroup });
                }
            }
        }

        /// <summary>
        /// Perform a hit test on all the current strokes -- return the one that was hit
        /// First _filtered stroke_ that is hit.
        /// </summary>
        /// <param name="point">The point to check for a hit</param>
        /// <returns></returns>
        // usually use coordinates on canvas
        private Group StrokeHitTest(Point point)
        {
            Group group = null;
            IInputElement uiElement = InputHitTest(point);
            // A hit on the canvas background means no stroke was hit.
            if (uiElement != this)
            {
                foreach (InkBase stroke in _strokes)
                {
                    foreach (UIElement strokeElement in stroke.Element)
                    {
                        // The element hit and the stroke's own finer test must both pass.
                        if (uiElement == strokeElement && stroke.ValidateHitTest(point))
                        {
                            // A stroke still being drawn has no group yet. Completing it now gives
                            // it one, so it can be dragged.
                            if (!strokesGroup.ContainsKey(stroke))
                            {
                                // Complete stroke immediately since active stroke has been hit tested.
                                CompleteStroke(stroke);
                            }

                            // getting the group before the complete-stroke event handler has a chance to process the stroke is a race condition.
                            // validate it here
                            if (!strokesGroup.ContainsKey(stroke))
                            {
                                break;
                            }

                            group = strokesGroup[stroke];
                            break;
                        }
                    }
                }
            }
            return group;
        }

        /// <summary>
        /// Handle a message sent to ink layer in a consumer.  Used by SB ink state machine or PM ink layer state machine for PM
        /// </summary>
        /// <param name="hWnd">The hWnd of the window sending this message</param>
        /// <param name="contactId">The ID of the contact this event is generated by</param>
        /// <param name="pt">The points of this ink</param>
        /// <returns></returns>
        protected virtual bool OnContactUp(int hWnd, int contactId, Point pt)
        {
            Point point = _ConvertToLocal(hWnd, pt);
            InklayerSBInkEnd(contactId, point);

            return true;
        }

        protected virtual bool OnContactMove(int hWnd, int contactId, Point pt)
        {
            Point point = _ConvertToLocal(hWnd, pt);
            InklayerSBInkMove(contactId, point);

            return true;
        }

        protected bool OnContactDown(int hWnd, int contactId, Point pt)
        {
            // Errors from point conversion or ink start are dropped here, but not in OnContactMove
            // or OnContactUp.
            try
            {
                Point point = _ConvertToLocal(hWnd, pt);
                InklayerSBInkStart(contactId, point);
            }
            catch(Exception)
            {
                // Avoid exception when loading in NoteWindow
            }

            return true;
        }

        /// <summary>
        /// Determines whether a tap event should be denied based upon the internal state of the ink layer.  In the case
        /// that a tap is currently being dragged event that is not an erase tool cannot currently be done, thus the contact
        /// actions should be denied to stop strokes from being wrongly drawn.
        /// </summary>
        /// <returns> true - The following contact event should be ignored.  False - Do not ignore the following contact event. </returns>
        private bool ContactShouldBeIgnored()
        {
            // Any contact that is down or dragging blocks gesture detection for the others.
            foreach (StreamDrawingState dragStreamState in _drawingStates.Values)
            {
                // As long as the ink layer has ink dragging going on, regardless of the concurrent source of the contact events,
                // other contact key downs that aren't erase should be denied from hit testing the strokes
                if (dragStreamState.ContactDown || dragStreamState.IsDragging)
                {
                    return true;
                }
            }
            return false;
        }

        public void InklayerSBInkStart(int contactId, Point point)
        {
            // While a marquee rectangle exists, only the contact that started it is accepted.
            if (m_bMarqueeMode && m_MarqueeSelectionRect!=null && contactId != m_MarqueeContactId)
            {
                // Reject the new starting point upon marquee selecting
                return;
            }

            StreamDrawingState state = _GetStreamState(contactId);
            // Contacts that start outside the viewport are forwarded as a real mouse press, and
            // later moves and the up for this contact are proxied as well. Touch contacts are not
            // forwarded.
            if (!_viewportManager.InViewPort(point))
            {
                point = PointToScreen(point);
                if (ToolChanger != null && contactId != TouchContactId)
                {
                    ToolChanger.SendMouseInput(SendInputUtils.MouseEventFlags.LeftDown, point);
                    state.StartProxying();
                }
                return;
            }
            
            InkTool workingTool = _toolSource != null ? _toolSource.GetToolForPointerId(contactId) : null;

            // The point must be saved this way to prevent referencing problems with the Expansion Prediction.
            state.LastValidMove = new Point(point.X, point.Y);

            if (workingTool == null)
            {
                // With no tool source, or no tool for this pointer, contacts act as the selection
                // tool.
                workingTool = InkTool.SelectionTool;
            }
            
            if (workingTool != null)
            {
                switch (workingTool.ToolType)
                {
                    case ToolType.Selection:
                    {
                        StrokeControlButtonType buttonClicked = StrokeAdornerHitTest(point, contactId);

                        // There is a case that even the cursor is int of the recognition-adorner button area, the selection rect will still be remained insteand of being cancelled.
                        // Add ignore check for "recognition-adorner button" case.
                        if (buttonClicked == StrokeControlButtonType.None || buttonClicked == StrokeControlButtonType.Recognition)
                        {
                            Group hitTestGroup = null;

                            // Reason: Because of recognition, a dragging action on the recognized text can still have it.
                            //        We need to figure out if we actually hit any strokes in the adorner first
                            if (buttonClicked == StrokeControlButtonType.Recognition)
                            {
                                if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Count > 0)
                                {
                                    hitTestGroup = m_StrokeAdornerList[0].Groups[0];
                                }
                            }

                            if (hitTestGroup == null)
                            {
                                hitTestGroup = StrokeHitTest(point);
                            }

                            // See if this contact has hit any of the strokes.  If it has, start dragging.
                            // Otherwise, start a label
                            if ((_configOptions & OverlayOptions.DisableGestures) == 0)
                            {
                                // Gesture detection runs unless DisableGestures is set, and then
                                // only on empty space or when group dragging is disabled.
                                if ((hitTestGroup != null && (_configOptions & OverlayOptions.DisableGroupDragging) > 0) || hitTestGroup == null)
                                {
                                    if (!ContactShouldBeIgnored())
                                    {
                                        state.BeginGestureDetect(point);
                                    }
                                }
                            }

                            if (hitTestGroup == null && buttonClicked != StrokeControlButtonType.Recognition)
                            {
                                // If the marquee mode is on and marquee selection rect is generated, we need to worry about:
                                // a. Someone may click outside the presentation area - need to clear the selection rect.
                                //
                                if (m_bMarqueeMode)
                                {
                                    m_marqueeMsgBox.Close();
                                    m_MarqueeContactId = contactId;
                                    StartMarqueeSelection(point);
                                }
                                else
                                {
                                    if (ToolChanger != null)
                                    {
                                        // Use the annotation chooser hack only when not in a NoteWindow
                                        bool useTools = false;
                                        // A NoteWindow keeps its tool. Any other named window is
                                        // switched back to selection. An unnamed window is
                                        // switched too, because useTools stays false.
                                        if (!string.IsNullOrEmpty(parentWindow.Name))
                                        {
                                            // Only use the selection tool when drawing into a normal window, not a NoteWindow
                                            useTools = parentWindow.Name.Equals("NoteWindow");
                                        }

                                        if (!useTools)
                                        {
                                            ToolChanger.SetToolForInputStream(contactId, ToolType.Selection, 0, PenColor.None, false);
                                            ToolChanger.SetSBSDKTool(DraveZo.SBSDK.InputType.Unknown, ToolType.Selection, 0, PenColor.None, false);
                                        }
                                    }
                                }

                                // Returns before ToolTypeOfPreviousContact is updated.
                                return;
                            }
                            else
                            {
                                state.StartDragging(point, hitTestGroup);
                            }
                        }
                        else
                        {
                            state.PotentialAdornerClick = true;
                        }
                        break;
                    }
                    case ToolType.Eraser:
                    {
                        // draw an eraser adorner
                        EraserAdorner eraserAD;
                        // One eraser adorner per contact. It is reused if the contact went down
                        // again before its up cleared it.
                        if (_eraserAdorners.ContainsKey(contactId))
                        {
                            eraserAD = _eraserAdorners[contactId];
                        }
                        else
                        {
                            eraserAD = new EraserAdorner(this, contactId);
                            eraserAD.EraserWidth = ToolManagerHelper.GetSBEraserWidthFromInkTool(workingTool.EraserSize);
                            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                            if (adornerLayer != null)
                            {
                                adornerLayer.Add(eraserAD);
                            }
                            _eraserAdorners.Add(contactId, eraserAD);
                        }

                        // Clear selection strokes when eraser is selected
                        ClearSelection();
                        eraserAD.CurrentPoint = point;
                        // Erase any strokes that need erasing.
                        List<InkBase> erasedStrokes = state.StartErasing(_strokes, point, workingTool);
                        if (erasedStrokes != null)
                        {
                            UpdateInkDislayElememts(erasedStrokes);
                            AddToModifiedStrokes(erasedStrokes);
                        }

                        break;
                    }
                    default:
                    {
                        // The current tool is some sort of pen, draw a stroke.
                        PenContactDown(state, contactId, workingTool, point);

                        break;
                    }
                }
            }

            // Later move and up events use this to tell that the contact switched tools
            // mid-stroke.
            state.ToolTypeOfPreviousContact = workingTool.ToolType;
        }

        private void PenContactDown(StreamDrawingState state, int contactId, InkTool tool, Point point)
        {
            // Complete this stroke
            InkBase activeStroke = state.StartDrawing(contactId, tool, point, _enablePointFiltering);
            if (activeStroke != null)
            {
                // A stroke without elements gets no id and is not added to the list. Selection is
                // cleared only when a real stroke starts.
                if (activeStroke.Element != null)
                {
                    ClearSelection();
                    // Stroke ids grow from 1 and restart only in ClearAll.
                    activeStroke.Id = Interlocked.Increment(ref _nextStrokeIndex);
                    _strokes.Add(activeStroke);
                    activeStroke.AddToCanvas(this);
                }
            }
        }

        /// <summary>
        /// Determines whether or not the next point will cause the window to expand and returns the 
        /// </summary>
        /// <param name="points">The most recent points to try to interpret the size change</param>
        /// <param name="lastPoint">The last point added</param>
        /// <returns>An enum stating the msg to send indicated the window expansion message</returns>
        private ExpansionRelativeLocation PredictWindowExpansion(Queue<Point> points, Point lastPoint, out int windowExpansionFactor)
        {

            if (points == null || points.Count == 0)
            {   
                windowExpansionFactor = 1;
                return ExpansionRelativeLocation.None;
            }

            ExpansionRelativeLocation moveDirection = ExpansionRelativeLocation.None;
            // The oldest point in the queue is compared with the newest point.
            var check = points.Peek();
            // should be some number between 0 and 1
            double accelerationFactor = (double)points.Count/(double)NumberOfStoredPointsPerQueue;
            double changeInX = (lastPoint.X - check.X) * accelerationFactor;
            double changeInY = (lastPoint.Y - check.Y) * accelerationFactor;
            if (lastPoint.X > this.ActualWidth - 20)  // Расширение вправо
            {
                // With exactly two points, the right edge triggers even without rightward
                // movement.
                if (changeInX > 0 || points.Count == 2)
                {
                    moveDirection = ExpansionRelativeLocation.Right;
                }
            }
            else if (lastPoint.X < 20)                 // Расширение влево
            {

                if (changeInX < 0)
                {
                    moveDirection = ExpansionRelativeLocation.Left;
                }
            }
            if (lastPoint.Y > this.ActualHeight - 65)  // Расширение вниз
            {
                if (changeInY > 0)
                {
                    switch (moveDirection)
                    {
                        case ExpansionRelativeLocation.Left:
                            moveDirection = ExpansionRelativeLocation.DownLeft;
                            break;
                        case ExpansionRelativeLocation.Right:
                            moveDirection = ExpansionRelativeLocation.DownRight;
                            break;
                        default:
                            moveDirection = ExpansionRelativeLocation.Down;
                            break;
                    }
                }
            }
            else if (lastPoint.Y < 20)                // Расширение вверх
            {
                if (changeInY < 0)
                {
                    switch (moveDirection)
                    {
                        case ExpansionRelativeLocation.Left:
                            moveDirection = ExpansionRelativeLocation.UpLeft;
                            break;
                        case ExpansionRelativeLocation.Right:
                            moveDirection = ExpansionRelativeLocation.UpRight;
                            break;
                        default:
                            moveDirection = ExpansionRelativeLocation.Up;
                            break;
                    }
                }
            }

            // Modifies scroll factor to suit the distance traveled
            windowExpansionFactor = 1;
            switch (moveDirection)
            {
                case ExpansionRelativeLocation.Up:
                case ExpansionRelativeLocation.Down:
                    // vertical expansion doesn't need any scrolling modifications
                    break;
                default:
                    {
                        // Horizontal and diagonal growth uses 2 + |changeInX|/50, truncated.
                        // Example: changeInX = 60 gives 3. The result is never below 2, so the
                        // zero check never triggers.
                        windowExpansionFactor = (int)(2 + (Math.Abs(changeInX) / 50));
                        if (windowExpansionFactor == 0)
                        {
                            windowExpansionFactor = 1;
                        }

                        break;
                    }
            }

            // same as above but also takes into account y offset
            switch (moveDirection)
            {
                case ExpansionRelativeLocation.Left:
                case ExpansionRelativeLocation.Right:
                    break;
                default:
                    // For vertical and diagonal growth, the Y factor (1 + |changeInY|/50) wins
                    // only if it is larger. Example: changeInY = 30 gives 1.
                    var expansionFactor = (int)(1 + (Math.Abs(changeInY) / 50));
                    if (expansionFactor == 0)
                    {
                        expansionFactor = 1;
                    }
                    else if (expansionFactor > windowExpansionFactor)
                    {
                        windowExpansionFactor = expansionFactor;
                    }
                    break;
            }

            return moveDirection;
        }

        private void UpdateInkDislayElememts(List<InkBase> modifiedStrokes)
        {
            List<UIElement> elementsToRemove = null;
            foreach (InkBase stroke in modifiedStrokes)
            {
                // Old elements are captured before RedrawPath replaces them, so the new ones can
                // go at the same z-order index.
                elementsToRemove = new List<UIElement>(stroke.Element);
                if (stroke.RedrawPath())
                {
                    int strokeIndex = elementsToRemove != null && elementsToRemove.Count > 0 ? this.Children.IndexOf(elementsToRemove.ElementAt(0)) : -1;
                    foreach (UIElement element in elementsToRemove)
                    {
                        this.Children.Remove(element);
                    }

                    stroke.InsertToCanvas(this, strokeIndex);
                }
            }
        }

        private void MoveSelectedStrokes(Point ptOffset, params Group[] groupsToMove)
        {
            if (groupsToMove != null && groupsToMove.Length > 0)
            {
                double dLength = ptOffset.GetApproxLength();
                // Offsets of about 3 units or less are dropped. The adorner is still redrawn.
                if (dLength > 3)
                {
                    double dx = ptOffset.X;
                    double dy = ptOffset.Y;

                    // All groups share one clamp taken from their combined bounds, so they move
                    // together.
                    Rect rcToConsider = Rect.Empty;
                    foreach (Group group in groupsToMove)
                    {
                        if (rcToConsider.IsEmpty)
                        {
                            rcToConsider = group.Bounds;
                        }
                        else
                        {
                            rcToConsider.Union(group.Bounds);
                        }
                    }

                    // Check if any movement should be capped due to the strokes being on an edge of the screen.
                    WillStrokeBeMovedOut(rcToConsider, ref dx, ref dy);

                    Matrix mat = new Matrix();
                    mat.Translate(dx, dy);


                    // If this is at least a 3 pixel change
                    foreach (Group group in groupsToMove)
                    {
                        List<InkBase> strokes = group.Strokes;
                        foreach (InkBase stroke in strokes)
                        {
                            stroke.ApplyTransform(mat);
                        }
                    }
                }

                if (m_StrokeAdornerList.Count > 0)
                {
                    m_StrokeAdornerList[0].InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Takes in a point (in coordinates on the canvas) and determines whether that point in on the 
        /// presentation surface (the point is in the viewport). If its in the viewport the function returns
        /// true
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool InViewPort(Point point)
        {
            // A layer with no size has no viewport, so every contact counts as outside.
            if (Double.IsNaN(ActualWidth) || Double.IsNaN(ActualHeight) || ActualHeight == 0 || ActualWidth == 0)
                return false;

            // Edges are excluded: points with X or Y equal to 0 or to the size are outside.
            return (point.X < ActualWidth && point.Y < ActualHeight && point.X > 0 && point.Y > 0);
        }

        public void InklayerSBInkMove(int contactId, Point point)
        {
            // While a marquee rectangle exists, moves from other contacts are dropped, as in a
            // two-finger zoom.
            if (m_bMarqueeMode && m_MarqueeSelectionRect!=null && contactId != m_MarqueeContactId)
            {
                // Filter out the invalid move event during marquee selection - when customer uses two fingers to zoom in/out the main window
                return;
            }

            InkTool workingTool = _toolSource != null ? _toolSource.GetToolForPointerId(contactId) : null;
            StreamDrawingState state = _GetStreamState(contactId);

            if (workingTool == null)
            {
                workingTool = InkTool.SelectionTool;
            }

            // This contact started outside the viewport, so the whole stream goes to the mouse
            // until its up.
            if (state.ProxyingStreamToMouse)
            {
                point = PointToScreen(point);
                if (ToolChanger != null)
                {
                    ToolChanger.SendMouseInput(SendInputUtils.MouseEventFlags.Move, point);
                }
                return;
            }
 
            if (!_viewportManager.InViewPort(point))
            {
                // Drawing tools that leave the viewport end their stroke with a NaN point, and the
                // move is still processed below.
                if (workingTool.ToolType == ToolType.Highlighter ||
                    workingTool.ToolType == ToolType.Pen ||
                    workingTool.ToolType == ToolType.Eraser)
                {

                    // This may happen with Empty Selection Tap case.
                    // If the Touch leaves an empty area to a non-empty area, like a Pen
                    // InklayerSBInkMove will try to do drawing.
                    // Once something goes wrong, we use End command -> Eraser Tool will not erase anything.
                    InklayerSBInkEnd(contactId, new Point(double.NaN, double.NaN));
                }
            }

            state.LastValidMove = new Point(point.X, point.Y);
            switch (workingTool.ToolType)
            {
                case ToolType.Selection:
                {
                    if (state.PotentialAdornerClick)
                    {
                        if (StrokeAdornerHitTest(point, contactId) == StrokeControlButtonType.None)
                        {
                            state.PotentialAdornerClick = false;
                        }
                    }
                    else if (state.IsDragging)
                    {
                            Point offSet = state.ContinueDragging(point);
                            // With DisableGroupDragging set, ContinueDragging still runs, but
                            // nothing moves.
                            if ((offSet.X != 0 || offSet.Y != 0) && (_configOptions & OverlayOptions.DisableGroupDragging) == 0)
                            {
                                if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Contains(state.DraggingGroup))
                                {
                                    // If the dragging group is part of a selected strokes group, then drag the whole selected strokes group together.
                                    MoveSelectedStrokes(offSet, m_StrokeAdornerList[0].Groups.ToArray());
                                }
                                else
                                {
                                    MoveSelectedStrokes(offSet, state.DraggingGroup);
                                }

                            }
                        }
                        else if (m_bMarqueeMode && m_MarqueeSelectionRect != null)
                        {
                            Rect selectionRect = UpdateDragSelectionRect(m_StartPt, point);
                            m_bStrokeSelected = CheckStrokesIntersects(selectionRect);
                        }
                        else
                        {
                            state.GestureContinue(point);
                        }

                        break;
                    }
                case ToolType.Pen:
                case ToolType.Highlighter:
                    {
                        // The contact began as an eraser. A tool change mid-contact does not start
                        // drawing.
                        if (state.ToolTypeOfPreviousContact == ToolType.Eraser)
                        {
                            return;
                        }

                        PenContactMove(state, contactId, point);
                        break;
                    }
                case ToolType.Eraser:
                    {
                            // Assuming PenUp cannot happen without PenDown.
                            // Which means, the _eraserAdorners.ContainsKey(penId) is true.
                            if (state.ContactDown)
                            {
                                if (_eraserAdorners.ContainsKey(contactId))
                                {
                                    EraserAdorner eraserAD = _eraserAdorners[contactId];
                                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);

                                    if (eraserAD != null && adornerLayer != null)
                                    {
                                        eraserAD.CurrentPoint = point;
                                        adornerLayer.Update(this);
                                    }
                                }
                                List<InkBase> erasedStrokes = state.ContinueErasing(point);
                                // Update related displayed elemenets
                                if (erasedStrokes != null)
                                {
                                    UpdateInkDislayElememts(erasedStrokes);
                                    AddToModifiedStrokes(erasedStrokes);
                                }
                            }

                            break;
                    }
            }

            state.ToolTypeOfPreviousContact = workingTool.ToolType;
        }

        private void PenContactMove(StreamDrawingState state, int contactId, Point point)
        {
            bool invalidatedClipGeometry = false;
            // Window growth is asked only when the state reports the move as accepted.
            if (state.ContinueAction(contactId, point, out invalidatedClipGeometry))
            {
                if (_allowAcetateToResizeParent)
                {
                    // If ink is currently being drawn then see if the window should be resized and do so
                    int movingFactor = 0;

                    var moveDirection = PredictWindowExpansion(state.MostRecentPoints, point, out movingFactor);
                    // Within a batch (PreventMoveDueToExpansion), growth up or left is dropped,
                    // and diagonals are cut down to Down or Right.
                    if (moveDirection != ExpansionRelativeLocation.None && OverlayWindowResizeNeeded != null && !ShouldPreventExpansion(state, ref moveDirection))
                    {
                        OverlayWindowResizeNeeded(moveDirection, movingFactor);
                        state.IsUntransformedPointNeeded = true;
                    }
                }
            }

            // The stroke is added to the canvas again when its clip geometry was rebuilt.
            if (invalidatedClipGeometry && (state.ActiveStroke != null) && (state.ActiveStroke.Element != null))
            {
                state.ActiveStroke.AddToCanvas(this);
            }
        }

        /// <summary>
        /// Returns the combined boolean value on whether the resize can be sent on the
        /// </summary>
        /// <param name="state"></param>
        /// <param name="resizeMsgType"></param>
        /// <returns></returns>
        private bool ShouldPreventExpansion(StreamDrawingState state, ref ExpansionRelativeLocation movingDirection)
        {
            // There are no positive movements.
            if (movingDirection == ExpansionRelativeLocation.None)
            {
                return true;
            }

            if (state.PreventMoveDueToExpansion)
            {
                // We don't want to expand upwards or to the left
                switch (movingDirection)
                {
                    case ExpansionRelativeLocation.Left:
                    case ExpansionRelativeLocation.Up:
                    case ExpansionRelativeLocation.UpLeft:
                        return true;

                    case ExpansionRelativeLocation.DownLeft:
                        movingDirection = ExpansionRelativeLocation.Down;
                        return false;

                    case ExpansionRelativeLocation.UpRight:
                        movingDirection = ExpansionRelativeLocation.Right;
                        return false;
                }
            }

            return false;
        }

        private void AddToModifiedStrokes(IEnumerable<InkBase> strokes)
        {
            if (strokes == null)
            {
                return;
            }

            foreach (InkBase stroke in strokes)
            {
                _modifiedStrokes.Add(stroke);
            }
        }

        //usually use coordinates on canvas
        private StrokeControlButtonType StrokeAdornerButtonAction(Point point)
        {
            foreach (StrokeAdorner adorner in m_StrokeAdornerList)
            {
                // usually use coordinates on adorner
                StrokeControlButtonType buttonClicked = adorner.AdornerButtonsHitTest(TranslatePoint(point, adorner));

                // Only the first adorner with a button under the point acts.
                if (buttonClicked == StrokeControlButtonType.RecogText)
                {
                    adorner.OnInsertStrokesAsText(InsertAsTextOptionType.convertToAsciiText);

                    return StrokeControlButtonType.RecogText;
                }
                else if (buttonClicked == StrokeControlButtonType.Delete)
                {
                    adorner.OnDeleteStrokes();

                    return StrokeControlButtonType.Delete;
                }
                else if (buttonClicked == StrokeControlButtonType.Cut)
                {
                    adorner.OnCutStrokes();

                    return StrokeControlButtonType.Cut;
                }
                else if (buttonClicked == StrokeControlButtonType.MarqueeSelect)
                {
                    BeginMarqueeSelect();

                    return StrokeControlButtonType.MarqueeSelect;
                }
                else if (buttonClicked == StrokeControlButtonType.ContextMenu)
                {
                    adorner.ClickContextMenuHandle();
                    return StrokeControlButtonType.ContextMenu;
                }
                else if (buttonClicked == StrokeControlButtonType.Recognition)
                {
                    return StrokeControlButtonType.Recognition;
                }
            }

            return StrokeControlButtonType.None;
        }

        private void TapDetected(GestureInfo info)
        {
            GestureInfo detectedGesture = null;

            lock (_pendingTapGestures)
            {
                // The double tap is checked before press-and-hold for each pending tap. Both use
                // end times, so a second tap within 200 ms and 50 units counts as a double tap,
                // not a right click.
                foreach (GestureInfo pendingGesture in _pendingTapGestures)
                {
                    // Check for double tap.  If this finished within as certain timeframe and the distance between their centers is short enough, then
                    // we want to perform the double-click.
                    if (((info.PtEnd.Timestamp.Subtract(pendingGesture.PtEnd.Timestamp).TotalMilliseconds) < DoubleTapTime) &&
                        ((Math.Abs(info.PtEnd.Point.Y - pendingGesture.PtEnd.Point.Y) < DoubleTapMaxDistance) &&
                        (Math.Abs(info.PtEnd.Point.X - pendingGesture.PtEnd.Point.X) < DoubleTapMaxDistance)))
                    {
                        _pendingTapGestures.Remove(pendingGesture);
                        // The pending tap leaves the list, and the loop stops right after, so the
                        // foreach is not disturbed.
                        detectedGesture = new GestureInfo{GestureType = GestureType.DoubleTap, PtStart = pendingGesture.PtStart, PtEnd = info.PtEnd};
                        break;
                    }

                    // Check for a press and hold gesture.  if this finished finished Within a certain time and were not moving too far away we needed to
                    // notify a rightclick has occurred
                    if (((info.PtEnd.Timestamp.Subtract(pendingGesture.PtEnd.Timestamp).TotalMilliseconds) < PressAndHoldGestureTiming) &&
                        ((Math.Abs(info.PtEnd.Point.Y - pendingGesture.PtEnd.Point.Y) < PressAndHoldMaxYMove) &&
                        (Math.Abs(info.PtEnd.Point.X - pendingGesture.PtEnd.Point.X) < PressAndHoldMaxXMove)))
                    {
                        _pendingTapGestures.Remove(pendingGesture);
                        detectedGesture = new GestureInfo { GestureType = GestureType.RightClick, PtStart = pendingGesture.PtEnd, PtEnd = info.PtEnd };
                        break;
                    }
                }

                if (detectedGesture != null)
                {
                    if (SingleTouchGesture != null)
                    {
                        SingleTouchGesture(detectedGesture.GestureType, detectedGesture.PtStart.Point, detectedGesture.PtEnd.Point);
                    }
                }
                else
                {
                    // A tap that does not pair up waits until a second tap or the gesture timer
                    // settles it.
                    _pendingTapGestures.Add(info);
                }
            }
            // Ensure the gesture timer is stopped if nothing is left in the gesture queue.
            _gestureDetectTimer.IsEnabled = _pendingTapGestures.Count > 0;
        }

        // There are cases where tapping might occur but a tap event does not occur.  As a redundant check we want to, at a 
        // regular rate, check whether a tap should occur.
        // When a tap should occur and does not occur before the preset gesture timer, then a tap should occur
        private void _gestureDetectTimer_Tick(object sender, EventArgs e)
        {
            DateTime currTime = DateTime.Now;
            lock (_pendingTapGestures)
            {
                for (int i = 0; i < _pendingTapGestures.Count; i++)
                {
                    GestureInfo gestureInfo = _pendingTapGestures[i];
                    // A tap older than the press-and-hold window can no longer pair, so it is
                    // raised by itself.
                    if (currTime.Subtract(gestureInfo.PtEnd.Timestamp).TotalMilliseconds > PressAndHoldGestureTiming)
                    {
                        _pendingTapGestures.Remove(gestureInfo);
                        if (SingleTouchGesture != null)
                        {
                            SingleTouchGesture(gestureInfo.GestureType, gestureInfo.PtStart.Point, gestureInfo.PtEnd.Point);
                        }
                        // Steps back because the removal shifted later items left.
                        i--;
                    }
                }
            }
            _gestureDetectTimer.IsEnabled = _pendingTapGestures.Count > 0;
        }

        public void InklayerSBInkEnd(int contactId, Point point)
        {
            if (m_bMarqueeMode &&  m_MarqueeSelectionRect!= null && contactId != m_MarqueeContactId)
            {
                // Reject the invalid ContactEnd point as output of multi-finger zoom in/out main window.
                return;
            }
            
            InkTool workingTool = _toolSource != null ? _toolSource.GetToolForPointerId(contactId) : null;
            StreamDrawingState state = _GetStreamState(contactId);

            if (state.ProxyingStreamToMouse)
            {
                point = PointToScreen(point);
                if (ToolChanger != null)
                {
                    ToolChanger.SendMouseInput(SendInputUtils.MouseEventFlags.LeftUp,
                        new System.Drawing.Point((int)point.X, (int)point.Y));
                }
                state.FinishProxying();
                return;
            }

            // This is taken before clamping. A NaN coordinate fails every comparison below and
            // stays NaN.
            bool pointIsInvalid = (double.IsNaN(point.X) || double.IsNaN(point.Y));
            // Clamping applies only when Width and Height are set explicitly, not for layout size.
            if (!Double.IsNaN(Width) && point.X >= Width)
            {
                point.X = Width;
            }
            else if (point.X < 0)
            {
                point.X = 0;
            }

            if (!Double.IsNaN(Height) && point.Y >= Height)
            {
                point.Y = Height;
            }
            else if (point.Y < 0)
            {
                point.Y = 0;
            }

            if (workingTool == null)
            {
                workingTool = InkTool.SelectionTool;
            }

            switch (workingTool.ToolType)
            {
                case ToolType.Selection:
                {
                    StrokeControlButtonType buttonClicked = StrokeAdornerHitTest(point, contactId);
                    // An adorner button acts only if the contact both began and ended over a
                    // button.
                    if (state.PotentialAdornerClick && buttonClicked != StrokeControlButtonType.None && buttonClicked != StrokeControlButtonType.Recognition)
                    {
                        // only if the regcognized text is not clicked
                        StrokeAdornerButtonAction(point);
                        state.PotentialAdornerClick = false;
                    }
                    else if (state.IsDragging)
                    {
                        if ((_configOptions & OverlayOptions.DisableGroupDragging) == 0)
                        {
                            Point offSet = state.ContinueDragging(point);
                            if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Contains(state.DraggingGroup))
                            {
                                // If the dragging group is part of a selected strokes group, then drag the whole selected strokes group together.
                                MoveSelectedStrokes(offSet, m_StrokeAdornerList[0].Groups.ToArray());
                            }
                            else
                            {
                                MoveSelectedStrokes(offSet, state.DraggingGroup);
                            }

                        }
                        FlickData flickData;
                        // StopDragging false means no real drag, so the contact acts as a tap that
                        // selects the group, unless selection is suppressed.
                        if (!state.StopDragging(point, out flickData))
                        {
                            // This wasn't a drag we were concerned about so, check if we can toggle the group being dragged
                            if ((_configOptions & OverlayOptions.SupressSelectionOnStartup) == 0)
                            {
                                // Turn Dragging into a selection action so the dragged group gets selected.
                                ToggleGroupSelection(state.DraggingGroup);
                            }
                        }
                        else
                        {
                            if (EnableFlicks && flickData != null && (_configOptions & OverlayOptions.DisableGroupDragging) == 0)
                            {
                                // After we have added the flick to the Flicks, we want to add the strokes that are selected to it;
                                Group group = flickData.FlickingGroups[0];
                                if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Contains(group))
                                {
                                    foreach (Group selectedG in m_StrokeAdornerList[0].Groups)
                                    {
                                        if (!flickData.FlickingGroups.Contains(selectedG))
                                        {
                                            flickData.FlickingGroups.Add(selectedG);
                                        }
                                    }
                                }
                                AddFlick(flickData);
                            }
                        }
                    }
                    else if (m_bMarqueeMode && m_MarqueeSelectionRect != null)
                    {
                        //Exit the marquee mode
                        m_bMarqueeMode = false;
                        // Restores the background saved in BeginMarqueeSelect.
                        this.Background = m_preBKSolidColorBrush;

                        //Clear up last selection rect
                        this.Children.Remove(m_MarqueeSelectionRect);
                        m_MarqueeSelectionRect = null;
                        m_MarqueeContactId = 0;

                        //If there are no strokes marquee selected, clear all the marquee ones
                        bool bClearGroup = !m_bStrokeSelected;
                        // An empty marquee restores the selection that existed before marquee
                        // mode. The false flag keeps those groups selected.
                        if(bClearGroup)
                        {
                            foreach (var group in m_startSelectionGroup)
                            {
                                ToggleGroupSelection(group, false);
                            }
                        }
                    }
                    else
                    {
                        // A gesture is only finished if its contact went down while the selection
                        // tool was active.
                        if (_viewportManager.InViewPort(point) && state.ContactDown)
                        {
                            GestureInfo gestInfo = state.GestureEnd(point);
                            if (gestInfo != null && SingleTouchGesture != null)
                            {

                                if (gestInfo.GestureType == GestureType.Tap)
                                {
                                    TapDetected(gestInfo);
                                }
                                else
                                {
                                    if (SingleTouchGesture != null)
                                    {
                                        SingleTouchGesture(gestInfo.GestureType, gestInfo.PtStart.Point, gestInfo.PtEnd.Point);
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
                case ToolType.Pen:
                case ToolType.Highlighter:
                {
                    // The contact went down as an eraser, so its up finishes the erase path
                    // instead of a stroke.
                    if (state.ToolTypeOfPreviousContact == ToolType.Eraser)
                    {
                        if (state.ContactDown)
                        {
                            // Remove the eraserAD
                            if (_eraserAdorners.ContainsKey(contactId))
                            {
                                Adorner eraserAD = _eraserAdorners[contactId];

                                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                                if (adornerLayer != null && eraserAD != null)
                                {
                                    adornerLayer.Remove(eraserAD);
                                }
                            }

                            // Circle-tap erasing runs before EndErasing, while the eraser path of
                            // this contact is still there.
                            IEnumerable<InkBase> erasedStrokes = CheckAndDoEraseWithCircleTap(state, point);
                            if (erasedStrokes != null)
                            {
                                AddToModifiedStrokes(erasedStrokes);
                            }
                            _eraserAdorners.Remove(contactId);

                            //Erase args : PointerId
                            List<InkBase> erasedStrokes2 = state.EndErasing(point);
                            if (erasedStrokes2 != null)
                            {
                                AddToModifiedStrokes(erasedStrokes2);
                            }

                            //Update modified strokes
                            SplitInkAnnotations(_modifiedStrokes);

                            _modifiedStrokes.Clear();
                            CheckAndSendVisibleInkState();
                        }
                    }
                    else
                    {
                        PenContactUp(state, contactId, point, pointIsInvalid);
                    }

                    break;
                }
                case ToolType.Eraser:
                {
                    if (state.ContactDown)
                    {
                        if (_eraserAdorners.ContainsKey(contactId))
                        {
                            Adorner eraserAD = _eraserAdorners[contactId];

                            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                            if (adornerLayer != null && eraserAD != null)
                            {
                                adornerLayer.Remove(eraserAD);
                            }
                        }
                        IEnumerable<InkBase> erasedStrokes = CheckAndDoEraseWithCircleTap(state, point);
                        if (erasedStrokes != null)
                        {
                            AddToModifiedStrokes(erasedStrokes);
                        }
                        _eraserAdorners.Remove(contactId);

                        //Erase args : PointerId
                        List<InkBase> erasedStrokes2 = state.EndErasing(point);
                        if (erasedStrokes2 != null)
                        {
                            AddToModifiedStrokes(erasedStrokes2);
                        }

                        //Update modified strokes
                        SplitInkAnnotations(_modifiedStrokes);

                        _modifiedStrokes.Clear();
                        CheckAndSendVisibleInkState();
                    }
                    break;
                }
            }

            state.ToolTypeOfPreviousContact = workingTool.ToolType;
        }

        private void PenContactUp(StreamDrawingState state, int contactId, Point point, bool bPointIsInvalid = false)
        {
            var p = point;
            // Finish up with stroke
            if (state.ContactDown)
            {
                InkBase activeStroke = state.ActiveStroke;

                // remove a stroke from canvas and add later.
                if (activeStroke != null)
                {
                    // A NaN end point is replaced with the last recorded point of the stroke.
                    if (bPointIsInvalid)
                    {
                        p = activeStroke.Points[activeStroke.Points.Count - 1].PointData;
                    }

                    // The stroke is taken off the canvas while it is finalised, then added back
                    // once it is grouped.
                    activeStroke.RemoveFromCanvas(this, true);
                }

                // Complete the stroke
                state.EndAction(contactId, p);

                if (activeStroke != null)
                {
                    CompleteStroke(activeStroke);
                    activeStroke.AddToCanvas(this);
                }

                // The static counter feeds the daily report. The local one is logged on Close.
                m_iUTAnnotationCounter++;
                m_iUTAnnotationCounterLocal++;

                if (_allowAcetateToResizeParent)
                {
                    int movingFactor = 0;

                    // Unlike PenContactMove, this does not consult ShouldPreventExpansion.
                    var moveDirection = PredictWindowExpansion(state.MostRecentPoints, point, out movingFactor);
                    if (moveDirection != ExpansionRelativeLocation.None && OverlayWindowResizeNeeded != null)
                    {
                        OverlayWindowResizeNeeded(moveDirection, movingFactor);
                    }
                }
            }
        }

        /// <summary>
        /// Replace one stroke in the strokes group with a list of strokes.
        /// </summary>
        /// <param name="theStroke">The stroke to replace</param>
        /// <param name="theStrokes">The new stroke(s) to add in place of the original</param>
        private void ReplaceStrokeInGroup(InkBase theStroke, List<InkBase> theStrokes)
        {
            // Strokes without a group are not mapped. The split pieces of such a stroke then have
            // no group.
            if (strokesGroup.ContainsKey(theStroke))
            {
                Group theGroup = strokesGroup[theStroke];
                strokesGroup.Remove(theStroke);
                foreach (InkBase strokeToAdd in theStrokes)
                {
                    strokesGroup.Add(strokeToAdd, theGroup);
                }
                theGroup.Replace(theStroke, theStrokes);
            }
        }

        // Split stroke annotations that have parts removed by erasing.
        private void SplitInkAnnotations(HashSet<InkBase> modifiedStrokes)
        {
            List<InkBase> newStrokes;

            foreach (InkBase stroke in modifiedStrokes)
            {
                // Split the current stroke
                newStrokes = stroke.SplitAnnotation();

                // Calculate ids
                foreach (InkBase strokeToInsert in newStrokes)
                {
                    // Pieces get fresh ids before they go into the canvas at the z-order of the
                    // old stroke.
                    strokeToInsert.Id = Interlocked.Increment(ref _nextStrokeIndex);

                    // Insert the split strokes into the InkPresenter tree.
                    InsertStrokeElement(stroke, strokeToInsert);
                }

                // The group is updated before RemoveStroke, because RemoveStroke drops the
                // strokesGroup entry this lookup needs.
                ReplaceStrokeInGroup(stroke, newStrokes);
                RemoveStroke(stroke);
                // Pieces with no points stay on the canvas from InsertStrokeElement but are not
                // tracked in _strokes.
                AddStrokes(newStrokes);
            }
        }

        private void InsertStrokeElement(InkBase stroke, InkBase strokeToInsert)
        {
            if (strokeToInsert != null)
            {
                IEnumerable<UIElement> strokeElements = stroke != null ? stroke.Element : null;
                int strokeIndex = strokeElements != null ? this.Children.IndexOf(strokeElements.ElementAt(0)) : -1;
                strokeToInsert.InsertToCanvas(this, strokeIndex);
            }
        }

        // Add strokes to the tree.
        // This does not add the strokes to the InkPresenter tree.
        private void AddStrokes(List<InkBase> newStrokes)
        {
            foreach (InkBase stroke in newStrokes)
            {
                // Add strokes only when there are enough points in each stroke.
                if (stroke.Points.Count > 0)
                {
                    _strokes.Add(stroke);
                }
            }
        }

        public bool WillStrokeBeMovedOut(Rect rcStroke, ref double dx, ref double dy)
        {
            bool forcedInBounds = false;
            // Clamping happens only when the move would put the edge in (-3, 0). The axis is
            // zeroed if the edge started at 0 or beyond. Example: Left 2 and dx -4 gives -2, so dx
            // becomes 0.
            if (rcStroke.Left + dx < 0 && rcStroke.Left + dx > -3)
            {
                forcedInBounds = true;
                dx = (rcStroke.Left >= 0) ? 0 : dx;
            }

            if (rcStroke.Top + dy < 0 && rcStroke.Top + dy > -3)
            {
                forcedInBounds = true;
                dy = (rcStroke.Top >= 0) ? 0 : dy;
            }

            return forcedInBounds;
        }

        #endregion

        #region Public utility methods

        internal void RemoveStroke(InkBase stroke)
        {
            if (stroke == null)
            {
                return;
            }

            // Removing any stroke also drops the whole current selection.
            ClearSelection();

            lock (_strokes)
            {
                _strokes.Remove(stroke);
                stroke.RemoveFromCanvas(this, false);
            }

            strokesGroup.Remove(stroke);
        }

        private void RemoveStrokeAdorner(StrokeAdorner theAdorner)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                //unhook Load event
                theAdorner.Loaded -= new RoutedEventHandler(theStrokeAdorner_Loaded);
                theAdorner.StopRecognition();
                adornerLayer.Remove(theAdorner);
            }

            m_StrokeAdornerList.Remove(theAdorner);
        }

        /// <summary>
        /// Remove the stroke adorner and all the strokes linked in the stroke adorner. Also update related variables as neccessary.
        /// </summary>
        public void RemoveStrokeAdornerAndItsStrokes(StrokeAdorner theAdorner)
        {
            if (theAdorner == null)
            {
                return;
            }
            if (theAdorner.Groups.Count == 0)
            {
                return;
            }

            // Remove all the selected strokes
            foreach (Group group in theAdorner.Groups)
            {
                foreach (InkBase curStroke in group.Strokes)
                {
                    strokesGroup.Remove(curStroke);
                    if (curStroke.Id == -1)
                    {
                        RemoveStroke(curStroke);
                    }
                    else
                    {
                        RemoveStroke(curStroke);
                    }
                }
            }

            RemoveStrokeAdorner(theAdorner);

            CheckAndSendVisibleInkState();
        }

        /// <summary>
        /// Sends the daily totals and resets them, so each report covers one interval.
        /// </summary>
        private void OnUsageTrackingTimerEvent(Object source, EventArgs e)
        {
            if (IntPtr.Size < 8)
            {
                // Duration logging
                UTAPI.Event utEvent = new UTAPI.Event(UTEnum.Events.ACETATELAYER_EVENT, UTEnum.Methods.NULL);
                utEvent.push(UTEnum.Params.OUTPUTTYPE, "60");
                utEvent.push(UTEnum.Params.OUTPUTVALUE, m_iUTAnnotationCounter.ToString());
                utEvent.push(UTEnum.Params.VALUE, m_iUTAnnotationSelectionCounter.ToString());
                utEvent.log();
            }

            m_iUTAnnotationCounter = 0;
            m_iUTAnnotationSelectionCounter = 0;
        }

        /// <summary>
        /// Only growth left or up moves ink, by diff, to keep it fixed on screen. Right and down
        /// growth needs no shift.
        /// </summary>
        public void TransformStrokes(ExpansionRelativeLocation moveDirection, double diff)
        {
            switch (moveDirection)
            {
                case ExpansionRelativeLocation.Left:
                case ExpansionRelativeLocation.DownLeft:
                case ExpansionRelativeLocation.UpLeft:
                    Matrix matrix = new Matrix(1, 0, 0, 1, diff, 0);
                    foreach (InkBase curStroke in this.Strokes)
                    {
                        curStroke.ApplyTransform(matrix);
                    }
                    maxX += diff;
                    break;
            }

            switch (moveDirection)
            {
                case ExpansionRelativeLocation.Up:
                case ExpansionRelativeLocation.UpLeft:
                case ExpansionRelativeLocation.UpRight:
                    Matrix ematrix = new Matrix(1, 0, 0, 1, 0, diff);
                    foreach (InkBase curStroke in this.Strokes)
                    {
                        curStroke.ApplyTransform(ematrix);
                    }
                    maxY += diff;
                    break;
            }

            if (m_StrokeAdornerList != null)
            {
                if (m_StrokeAdornerList.Count > 0)
                {
                    m_StrokeAdornerList[0].InvalidateVisual();

                }
            }
        }

        private double maxX = 0;
        private double maxY = 0;

        public Point InklayerMaxPoint()
        {
            return this.PointToScreen(new Point(maxX, maxY));
        }
        #endregion
        #region Flick Methods

        private void _flickTimer_Tick(object sender, EventArgs e)
        {
            List<FlickData> completedFlicks = new List<FlickData>();
            lock (_flicks)
            {

                // Everything on the board is clipped to the canvas so it can be incorrect to test against the asctual window size; the window could be smaller than
                // the size of the acetate layer on the webpage.  It also shouldn't be possible to move anything above the top of the acetate layer.
                Rect bounds = new Rect(0, 0, this.Width, this.Height);
                // Width and Height are used when set, so flicks stop at the logical layer size.
                // Otherwise the laid-out size is used.
                if (double.IsNaN(bounds.Width) || double.IsNaN(bounds.Height))
                {
                    bounds = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
                }

                foreach (FlickData flickData in _flicks)
                {
                    Rect transBounds = flickData.TransformedBounds;
                    Point oldPoint = transBounds.TopLeft;
                    bool moving = false;
                    Point newPoint = flickData.GetNextPoint(transBounds, bounds, out moving);

                    // Groups are moved by the step of the top-left corner of the bounds. A flick
                    // ends once GetNextPoint reports it has stopped.
                    MoveSelectedStrokes(new Point(newPoint.X - oldPoint.X, newPoint.Y - oldPoint.Y), flickData.FlickingGroups.ToArray());
                    if (!moving)
                    {
                        completedFlicks.Add(flickData);
                    }
                }

                // Finished flicks are removed after the loop, because _flicks cannot change during
                // its enumeration.
                foreach (FlickData completed in completedFlicks)
                {
                    _flicks.Remove(completed);
                }

                if (_flicks.Count == 0)
                {
                    _flickTimer.Stop();
                }
            }
        }

        /// <summary>
        /// This method takes in a flick that will then be removed from view at a certain speed.  The flick will coninue to move after it has
        /// already disappeared and then will stop and remain at its new, removed position.
        /// </summary>
        /// <param name="flickData">The FlickData containing the Strokes that need to be removed and the velocity the flick will stop at</param>
        internal void AddFlick(FlickData flickData)
        {
            // The FlickTimer will regulate the frequency of movement and will decrement the flick stength.
            if (!_flickTimer.IsEnabled)
            {
                _flickTimer.Start();
            }

            lock (_flicks)
            {
                _flicks.Add(flickData);
            }
        }

        #endregion

        #region Gesture methods

        /// <summary>
        /// Returns the squared distance. Example: a step of 6 by 8 gives 100.
        /// </summary>
        private double DistanceBetweenPoints(Point firstPoint, Point secondPoint)
        {
            return Math.Pow((firstPoint.X - secondPoint.X), 2) + Math.Pow((firstPoint.Y - secondPoint.Y), 2);
        }

        /// <summary>
        /// Takes in the samples of points from a certain gesture and returns whether or not the points make it a tapping gesture.
        /// Tapping gestures only cover a limited area and duration time.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private bool IsTapGesture(List<Point> points)
        {
            bool isTap = false;
            if (points.Count > TapPointMax)
            {
                return false;
            }
            
            double maximumDistance = 0;
            double currDistance = 0;

            // Iterate through all the points and seeing whether the distance of the finger movement goes outside valid bounds.
            for (int i = 1; i < points.Count; i++)
            {
                currDistance = DistanceBetweenPoints(points[i - 1], points[i]);

                if (currDistance > maximumDistance)
                {
                    maximumDistance = currDistance;
                }
            }

            // If the maximum distance was longer than the area that constitutes a tap, then return that it is not a tap.
            if (maximumDistance > TapMaxDistance)
            {
                isTap = false;
            }
            else
            {
                isTap = true;
            }

            return isTap;
        }

        private IEnumerable<InkBase> CheckAndDoEraseWithCircleTap(StreamDrawingState sds, Point lastPoint)
        {
            // Only contacts that used an eraser take part.
            if (sds.EraserTool == null)
            {
                return null;
            }

            // we want to first see if a circle shape was added by the user.
            // This means the path of the eraser only moves around on a certain area.
            if (!IsTapGesture(sds.EraserPath))
            {
                return null;
            }

            // Check against other eraser paths to see if there is a pending circle path - one or the other tapped will have circle tap enabled
            foreach (StreamDrawingState otherDrawingState in _drawingStates.Values)
            {
                if (otherDrawingState.EraserTool != null)
                {
                    List<Point> previousEraserPath = otherDrawingState.PreviousEraserPath;
                    if (previousEraserPath != null && previousEraserPath.Count>1)
                    {
                        PathGeometry theEraserPath = CreateEraserPathGeometry(previousEraserPath);

                        // If any of the pointers ended in a circle over their previous erase action
                        if (theEraserPath != null && theEraserPath.FillContains(lastPoint))
                        {
                            List<InkBase> erasedStrokesInCircle = EraserTool.MoveErase(_strokes, previousEraserPath[0], previousEraserPath[previousEraserPath.Count - 1], sds.EraserTool.Radius);
                            List<InkBase> erasedStrokes = EraseStrokesByRegion(previousEraserPath);

                            otherDrawingState.PreviousEraserPath = null;

                            return erasedStrokes.Concat(erasedStrokesInCircle);
                        }
                    }
                }
            }
            return null;

        }

        private List<InkBase> EraseStrokesByRegion(List<Point> previousEraserPoints)
        {
            List<InkBase> erasedStrokes = new List<InkBase>();

            foreach (InkBase stroke in _strokes)
            {
                // The stroke still being drawn is skipped.
                if (!stroke.IsActiveStroke)
                {
                    // The path is mapped into the untransformed coordinates of each stroke,
                    // because stroke points are stored before the stroke's matrix is applied.
                    Matrix matrix = stroke.Matrix;
                    matrix.Invert();
                    var points = previousEraserPoints.ToArray();

                    matrix.Transform(points);

                    var eraserGeometry = CreateEraserPathGeometry(new List<Point>(points));
                    var res = EraseByRegion.Erase(
                        stroke.Points,
                        stroke.GetBounds(),
                        eraserGeometry);

                    if (res.IsModified)
                    {
                        erasedStrokes.Add(stroke);
                    }
                }
            }

            return erasedStrokes;
        }

        private PathGeometry CreateEraserPathGeometry(List<Point> points)
        {
            if (points.Count > 0)
            {
                PathGeometry eraserPath = new PathGeometry();
                PathFigure eraserPoints = new PathFigure();
                eraserPoints.StartPoint = points[0];

                PathSegmentCollection segmentCollection = new PathSegmentCollection();
                for (int i = 1; i < points.Count; ++i)
                {
                    // Unstroked segments. The geometry is only used for fill containment, which
                    // closes the path implicitly.
                    LineSegment segment = new LineSegment(points[i], false);
                    segmentCollection.Add(segment);
                }

                eraserPoints.Segments = segmentCollection;

                PathFigureCollection eraserfigures = new PathFigureCollection();
                eraserfigures.Add(eraserPoints);

                eraserPath.Figures = eraserfigures;

                return eraserPath;
            }

            return null;
        }

        #endregion

        #region Visible Ink Methods

        private void CheckAndSendVisibleInkState()
        {
            if (VisibleInkStateChanged != null)
            {
                // Ink counts as visible only when the list has strokes. Note that the event fires
                // even when the state is unchanged.
                if ((Strokes.Count() > 0) && (!bHasVisibleInk))
                {
                    // Visible ink state was off & now it is on
                    bHasVisibleInk = true;
                }
                else if ((_strokes.Count == 0) && (bHasVisibleInk) ) //No visible ink 
                {
                    // Visible ink state was on & now it is off
                    bHasVisibleInk = false;
                }

                VisibleInkStateChanged(bHasVisibleInk);

                // The auto-group timer runs only while ink is visible and someone listens to this
                // event.
                autoGroupTimer.IsEnabled = bHasVisibleInk;
            }
        }

        #endregion


        #region PM Interface
        public void TextRecognitionIsDone()
        {
            // Remove the monitors when having something to remove.
            if (monitorWindowList.Count > 0)
            {
                foreach (MonitorWindow window in monitorWindowList)
                {
                    window.Close();
                }
                monitorWindowList.Clear();

                Thread.Sleep(10);
                return;
            }

            // When PenID is undefined yet, Windows will help to decide which monitor the ink should appear belongs to.
            // Need to extend the ISB acetate layer into a monitor, which is the one that Windows selected for the ISB acetate layer to appear.
            //
            // For now, the joint use case is mouse only.

            foreach (ScreenInfo info in ScreenInfo.AllScreens)
            {
                // Each screen gets a window, so the next click on any monitor is caught.
                Rect ri = info.Bounds;

                MonitorWindow monitorWindow = new MonitorWindow(ri);
                monitorWindow.MonitorWindowMouseDown += new MonitorWindowMouseDownHandler(HandleMonitorWindowMouseDown);

                monitorWindow.Show();

                SetMonitorWindowToTopmost(monitorWindow);

                monitorWindowList.Add(monitorWindow);
            }
        }


        /// <summary>
        /// Set Monitor Window to the topmost of all the windows. We extend ISB acetate layer into that monitor, if Windows selects it.
        /// </summary>
        private void SetMonitorWindowToTopmost(MonitorWindow window)
        {
            IntPtr windowHandle = new WindowInteropHelper(window).Handle;
            Rect location = window.WindowRec;

            int windowTop = (int)location.Top;
            int windowLeft = (int)location.Left;
            int windowWidth = (int)location.Width;
            int windowHeight = (int)location.Height;
            NativeInteropMethods.SetWindowPosFlags flags = NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE;
            flags |= NativeInteropMethods.SetWindowPosFlags.SWP_SHOWWINDOW;

            NativeInteropMethods.SetWindowPos(windowHandle, new IntPtr(0), windowLeft, windowTop, windowWidth, windowHeight, flags);
        }

        /// <summary>
        /// Close the monitor window; Use real physical Mouse click to work around our acetate layer intercepting mouse traffic
        /// </summary>
        /// <param name="screenPt"></param>
        private void HandleMonitorWindowMouseDown(Point screenPt)
        {
            if (monitorWindowList.Count > 0)
            {
                foreach (MonitorWindow window in monitorWindowList)
                {
                    window.MonitorWindowMouseDown -= new MonitorWindowMouseDownHandler(HandleMonitorWindowMouseDown);
                    window.Close();
                }
                monitorWindowList.Clear();

                // Wait until monitor window closes needs some time, or it will catch the mouse click arriving later.
                Thread.Sleep(200);

                // Always need to send a Mouse Click to give the chance for acetate layer to refresh the strokes, no matter if UAC is on or not
                if (Constants.IsUACEnabled(null))
                {
                    // Request to run <SH mouse emulator> as admin to send mouse click input.
                    if (SendMouseLeftClickRequired != null)
                    {
                        SendMouseLeftClickRequired(screenPt);
                    }
                }
                else
                {
                    // Send mouse ClickLeft event when ProcessMonitorWindowClick gets called.
                    System.Drawing.Point p = screenPt.PointToDrawingPoint();
                    SendInputUtils.DoSendLeftClick(p);
                }
            }
        }
        #endregion

        #region Marquee Selection Functions

        public void SelectAllStrokes()
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                // Select all only extends an existing selection. With nothing selected it does
                // nothing.
                if (m_StrokeAdornerList[0].Groups.Count > 0)
                {
                    // There is a case when user select something first using, like select tool, then use selectall button
                    var strokeGroups = strokesGroup.Values;
                    foreach (var group in strokeGroups)
                    {
                        if (!(m_StrokeAdornerList[0].Groups.Contains(group)))
                        {
                            m_StrokeAdornerList[0].AddGroup(group);
                        }
                    }
                    m_StrokeAdornerList[0].InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Marquee Select Mode
        /// </summary>
        private Border m_MarqueeSelectionRect = null;

        private int m_MarqueeContactId = 0;

        public void BeginMarqueeSelect()
        {
            // parentWindow must be set, because it comes from Loaded.
            if (!parentWindow.IsLoaded)
            {
                // Get "parentWindow" may cause problem when switching from PenMode to Marquee
                return;
            }

            m_bMarqueeMode = true;
            m_preBKSolidColorBrush = (SolidColorBrush)this.Background;

            var grayBrush = new SolidColorBrush(Colors.Black);
            grayBrush.Opacity = 0.2;
            this.Background = grayBrush;

            // Pop up the description bubble
            Rect parentWindowSize = new Rect(parentWindow.Left, parentWindow.Top, parentWindow.Width, parentWindow.Height);
            m_marqueeMsgBox = new MarqueeBubble(parentWindowSize);
            m_marqueeMsgBox.Show();
            m_marqueeMsgBox.MarqueeModeCancelled += new MarqueeCancelledHandler(marqueeBubble_MarqueeModeCancelled);

            if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Count > 0)
            {
                // Backup the group(s) that already been selected
                m_startSelectionGroup = m_StrokeAdornerList[0].Groups;
            }

            ClearSelection();
        }

        /// <summary>
        /// Marquee mode clicked at somewhere out of presenter area, we need refresh our states
        /// </summary>
        void marqueeBubble_MarqueeModeCancelled()
        {
            m_bMarqueeMode = false;
            this.Background = m_preBKSolidColorBrush;

            if (m_marqueeMsgBox.IsLoaded)
            {
                m_marqueeMsgBox.MarqueeModeCancelled -= new MarqueeCancelledHandler(marqueeBubble_MarqueeModeCancelled);
            }
        }

        private void StartMarqueeSelection(Point startPt)
        {
            // Clear the brush -- to stop ink proxying beneath the acetate ink layer -- this is required because the acetate ink layer is the LAST included overlay and keeps moving
            var grayBrush = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
            this.Background = grayBrush;

            // Init the marquee selection Rectangle
            // don't use Polyline as it will give line on the last one when move back.
            m_MarqueeSelectionRect = new Border();
            var brush = new SolidColorBrush(Colors.LightBlue);
            brush.Opacity = 0.5;
            m_MarqueeSelectionRect.Background = brush;
            m_MarqueeSelectionRect.BorderBrush = Brushes.Blue;
            m_MarqueeSelectionRect.BorderThickness = new Thickness(1);

            Canvas.SetLeft(m_MarqueeSelectionRect, startPt.X);
            Canvas.SetTop(m_MarqueeSelectionRect, startPt.Y);

            this.Children.Add(m_MarqueeSelectionRect);

            //Init the start point for MouseMove
            m_StartPt = startPt;
        }

        // Implementaion of ensuring topleft is top left and bottomright is bottom right event when user input the inverse way
        private Rect UpdateDragSelectionRect(Point startPt, Point currentPt)
        {
            double y1, x1;

            if (currentPt.X > startPt.X)
            {
                x1 = startPt.X;
            }
            else
            {
                x1 = currentPt.X;
            }

            if (currentPt.Y > startPt.Y)
            {
                y1 = startPt.Y;
            }
            else
            {
                y1 = currentPt.Y;
            }

            double width = Math.Abs(currentPt.X - startPt.X);
            double height = Math.Abs(currentPt.Y - startPt.Y);

            Canvas.SetLeft(m_MarqueeSelectionRect, x1);
            Canvas.SetTop(m_MarqueeSelectionRect, y1);

            m_MarqueeSelectionRect.Width = width;
            m_MarqueeSelectionRect.Height = height;

            return new Rect(x1, y1, width, height);
        }

        private List<Group> m_startSelectionGroup = new List<Group>();

        /// <summary>
        /// Check all the existing strokes hit (more than one point in) the Selection Marquee Rect
        /// </summary>
        private bool CheckStrokesIntersects(Rect selectionRect)
        {
            bool bStrokeSelected = false;
            var grpIDs = strokesGroup.Values;

            foreach (Group group in grpIDs)
            {
                Rect grpRect = group.TransformedBounds;
                var insectRect = Rect.Intersect(selectionRect, grpRect);

                if (!insectRect.IsEmpty)
                {
                    double insectArea = insectRect.Width * insectRect.Height;
                    double grpArea = grpRect.Width * grpRect.Height;

                    // May adust to another thrsh hold
                    if (insectArea > (grpArea / 3))
                    {
                        //Group is intersected with the selectionRect. 
                        //Need to Add these strokes to the adorner
                        ToggleGroupSelection(group, false);
                    }
                    else
                    {
                        if (m_StrokeAdornerList.Count > 0)
                        {
                            if (m_StrokeAdornerList[0].Groups.Contains(group))
                            {
                                DeselectGroup(group);
                            }
                        }
                    }
                }
            }

            if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Count > 0)
            {
                // There are more than one strokes selected
                bStrokeSelected = true;
            }
            return bStrokeSelected;
        }

        public void ClearMarqueeMode()
        {
            // This needs a bubble that has been created. m_marqueeMsgBox only exists after
            // BeginMarqueeSelect.
            if (m_bMarqueeMode && m_marqueeMsgBox.IsLoaded)
            {
                marqueeBubble_MarqueeModeCancelled();
                m_marqueeMsgBox.Close();
            }
        }
        #endregion
    }
}
