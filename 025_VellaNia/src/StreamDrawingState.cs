/*
 * Tracks the state of one pointer contact stream and routes its points to the active mode: ink
 * drawing through a tool, erasing, touch-and-hold gesture detection, group dragging, adorner
 * clicks, or proxying to the mouse. Each mode's start method sets the shared _contactDown flag and
 * its end method clears it. The drawing and erasing continue methods do nothing while that flag is
 * false. Callers are expected to pair the start, continue and end calls of the same mode. A
 * bounded queue of recent positions is filled by ink moves and cleared when an ink action ends.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using VellaNia.Model;
using VellaNia.Tools;
using DraveZo;

namespace VellaNia
{
    public class StreamDrawingState
    {
        private Point _lastValidMove = new Point(0,0);

        public const int MouseContactId = -5;
        public const int SDKContactId = -6;
        /// <summary>
        /// Capacity of _mostRecentPoints; once 20 points are held, ContinueAction drops the oldest
        /// before adding the newest.
        /// </summary>
        private const int _recordPointsCount = 20;

        /// <summary>
        /// Shared contact flag, set and cleared by every mode below, so starting one mode while
        /// another is active takes over that flag.
        /// </summary>
        private bool _contactDown;

        /// <summary>
        /// Set by StartDrawing; becomes null when the requested tool type is neither Pen nor
        /// Highlighter, which makes later ContinueAction and EndAction calls fall through.
        /// </summary>
        private VellaNia.Tools.ITool _activeTool;

        private InkBase _activeStroke;

        private VellaNia.Tools.EraserTool _eraserTool;
        /// <summary>
        /// Shared highlighter instance that _CreateTool hands out for every highlighter stroke
        /// instead of creating a new tool; the constructor replaces null with a fresh one.
        /// </summary>
        private VellaNia.Tools.HighlighterTool _highlighterTool = null;

        private GestureData _gestureData;
        #region Properties

        public VellaNia.Tools.EraserTool EraserTool
        {
            get
            {
                return _eraserTool;
            }
        }

        internal VellaNia.Tools.HighlighterTool HighlighterTool
        {
            get
            {
                return _highlighterTool;
            }
            set
            {
                _highlighterTool = value;
            }
        }

        public List<Point> EraserPath { get; set; }

        public List<Point> PreviousEraserPath { get; set; }

        protected Queue<Point> _mostRecentPoints;
        internal Queue<Point> MostRecentPoints { get { return _mostRecentPoints; } }

        /// <summary>
        /// When true, incoming ink points are mapped back through the inverse of the active
        /// stroke's Matrix before being added; EndAction resets it after the final point.
        /// </summary>
        private bool _isUntransformedPointNeeded;

        /// <summary>
        /// Left null when no gesture handler is supplied, and every gesture method then returns
        /// early.
        /// </summary>
        protected TouchAndHoldGestureDetector _touchHoldDetector;

        internal InkBase ActiveStroke { get { return _activeStroke; } }

        internal bool ContactDown { get { return _contactDown; } }

        /// <summary>
        /// True if the next device pointer location shouldn't cause the UI to MOVE (Translate), EXPAND, or ROTATE.
        /// This is used when the UI has just finished doing a transform, so that there is no sudden movement immediately afterwards.
        /// (The mouse or device location is not necessarily in sync with the latest values.)
        /// </summary>
        internal bool PreventMoveDueToExpansion { get; set; }

        /// <summary>
        /// The tool type of the previous contact. Used in determining whether a brush or eraser
        /// stroke is on top of something.
        /// </summary>
        internal ToolType ToolTypeOfPreviousContact { get; set; }
        public bool IsUntransformedPointNeeded
        {
            get { return _isUntransformedPointNeeded; }
            set { _isUntransformedPointNeeded = value; }
        }

        #endregion

        #region Drawing Tool Actions

        #region Start
        /// <summary>
        /// Creates the tool, initializes it with the first point, then asks it for the stroke for
        /// this pointer. For an unsupported tool type it returns null and leaves _contactDown
        /// unchanged.
        /// </summary>
        internal InkBase StartDrawing(int pointerId, DraveZo.InkTool tool, Point ptStart, bool enablePointFiltering = true)
        {
            _activeTool = _CreateTool(tool);
            if (_activeTool != null)
            {
                _contactDown = true;
                _activeTool.Init(pointerId, tool, new VellaNia.Model.InkPoint(ptStart), enablePointFiltering);
                _activeStroke = _activeTool.GetStroke(pointerId);
                return _activeStroke;
            }
            return null;
        }
        #endregion Start

        #region Actions

        /// <summary>
        /// Records the point in the recent-points queue before checking contact state, so the queue
        /// also fills while no stroke is active. Returns true only when the point reached the tool;
        /// elementCountChanged carries AddPoint's result.
        /// </summary>
        internal bool ContinueAction(int pointerId, Point ptNext, out bool elementCountChanged)
        {
            elementCountChanged = false;

            if (_mostRecentPoints != null)
            {
                if (_mostRecentPoints.Count >= _recordPointsCount)
                    _mostRecentPoints.Dequeue();

                _mostRecentPoints.Enqueue(ptNext);
            }

            if (_contactDown && _activeTool != null)
            {
                if (_isUntransformedPointNeeded)
                {
                    // Matrix is a struct, so Invert changes only this local copy and not the
                    // stroke's transform. If the stroke scales by 2, the point (10,20) becomes
                    // (5,10).
                    Matrix invertedMatrix = _activeTool.GetStroke(pointerId).Matrix;
                    invertedMatrix.Invert();
                    ptNext = invertedMatrix.Transform(ptNext);
                }

                elementCountChanged = _activeTool.AddPoint(pointerId, new VellaNia.Model.InkPoint(ptNext));
                return true;
            }
            return false;
        }

        #endregion Actions

        #region End

        /// <summary>
        /// Clears the recent-points queue unconditionally, and clears _contactDown on both paths;
        /// the return value is the tool's Finish result, or false when no drawing contact was
        /// active.
        /// </summary>
        internal bool EndAction(int pointerId, Point ptEnd)
        {
            _mostRecentPoints.Clear();

            if (_contactDown && _activeTool != null)
            {
                if (_isUntransformedPointNeeded)
                {
                    Matrix invertedMatrix = _activeTool.GetStroke(pointerId).Matrix;
                    invertedMatrix.Invert();
                    ptEnd = invertedMatrix.Transform(ptEnd);
                    _isUntransformedPointNeeded = false;
                }

                _contactDown = false;
                return _activeTool.Finish(pointerId, new VellaNia.Model.InkPoint(ptEnd));
            }
            _contactDown = false;
            return false;
        }
        #endregion End
        #endregion Drawing Tool Actions

        #region Gestures
        #region Routes
        /// <summary>
        /// Gesture detection exists only when a handler is given; the recent-points queue and
        /// highlighter are always created here, which ContinueAction and EndAction rely on.
        /// </summary>
        internal StreamDrawingState(GestureHandler gestureHandler, VellaNia.Tools.HighlighterTool highlighter = null)
        {
            // if we are not enable gesture, we can just set the TouchAndHoldGestureDetector null.

            if (gestureHandler != null)
            {
                _touchHoldDetector = new TouchAndHoldGestureDetector(gestureHandler);
            }

            _mostRecentPoints = new Queue<Point>(_recordPointsCount);
            _highlighterTool = highlighter != null ? highlighter : new VellaNia.Tools.HighlighterTool();
        }

        /// <summary>
        /// Starts a gesture only when a detector exists; it marks the contact down, cancels mouse
        /// proxying and begins new gesture data at the point.
        /// </summary>
        internal void BeginGestureDetect(Point pt)
        {
            if (_touchHoldDetector == null)
                return;

            _contactDown = true;

            _proxyingStreamToMouse = false;

            _gestureData = new GestureData(pt);

            _touchHoldDetector.onTouchStart(pt);
        }

        /// <summary>
        /// Points are fed to the gesture data and the detector only after BeginGestureDetect has
        /// created _gestureData.
        /// </summary>
        internal void GestureContinue(Point pt)
        {
            if (_touchHoldDetector == null)
                return;

            if (_gestureData != null)
            {
                _gestureData.AddPoint(pt);

                _touchHoldDetector.onTouchMove(pt);
            }
        }

        /// <summary>
        /// Returns null when there is no detector or no gesture was begun. In every case where a
        /// detector exists, it clears the contact and the active stroke.
        /// </summary>
        internal GestureInfo GestureEnd(Point pt)
        {
            if (_touchHoldDetector == null)
                return null;

            GestureInfo gestureInfo = null;
            if (_gestureData != null)
            {
                gestureInfo = _gestureData.EndPoint(pt);

                _touchHoldDetector.onTouchEnd(pt);
            }

            _contactDown = false;
            _activeStroke = null;

            return gestureInfo;
        }

        #endregion Routes

        #region Helpers

        /// <summary>
        /// Pen yields a fresh BaseInkTool for each stroke, while Highlighter returns the shared
        /// instance. Other tool types or a null argument give null.
        /// </summary>
        private VellaNia.Tools.ITool _CreateTool(DraveZo.InkTool toolProps)
        {
            VellaNia.Tools.ITool tool = null;

            if (toolProps != null)
            {
                switch (toolProps.ToolType)
                {
                    case ToolType.Pen:
                        return new VellaNia.Tools.BaseInkTool();

                    case ToolType.Highlighter:
                        return _highlighterTool;
                }
            }

            return tool;
        }

        #endregion Helpers

        #region Group Dragging
        /// <summary>
        /// Kept after StopDragging with _isDragging false, so DraggingGroup still reports the last
        /// dragged group.
        /// </summary>
        private DragInfo _dragInfo;

        /// <summary>
        /// All three conditions must hold, so a finished drag or a contact taken over by another
        /// mode reads as not dragging.
        /// </summary>
        internal bool IsDragging
        {
            get { return _contactDown && _dragInfo != null && _dragInfo._isDragging; }
        }

        internal Group DraggingGroup
        {
            get { return (_dragInfo == null) ? null : _dragInfo._group; }
        }

        internal void StartDragging(Point pt, Group group)
        {
            _contactDown = true;

            _proxyingStreamToMouse = false;

            _dragInfo = new DragInfo(group, pt);
            _dragInfo._group = group;
            _dragInfo._isDragging = true;
        }

        /// <summary>
        /// Returns a zero offset when no drag is in progress; otherwise DragInfo computes the
        /// offset for the new location.
        /// </summary>
        internal Point ContinueDragging(Point pt)
        {
            if (_dragInfo == null || !_dragInfo._isDragging)
                return new Point(0, 0);
            return _dragInfo.GetOffsetForDragLocation(pt);
        }

        /// <summary>
        /// Flick data is produced only when DragInfo reports that movement actually happened. The
        /// contact is cleared regardless, and the DragInfo is kept but marked not dragging.
        /// </summary>
        internal bool StopDragging(Point pt, out FlickData flickData)
        {
            flickData = null;
            bool didDrag = _dragInfo != null && _dragInfo._didDrag;
            _contactDown = false;
            if (didDrag)
            {
                flickData = _dragInfo.GetFlickInfo();
            }

            if (_dragInfo != null)
                _dragInfo._isDragging = false;

            return didDrag;
        }
        #endregion Group Dragging

        /// <summary>
        /// The setter copies the coordinates into the existing field; since Point is a struct, the
        /// getter hands out a copy.
        /// </summary>
        public Point LastValidMove
        {
            get { return _lastValidMove; }
            set
            {
                _lastValidMove.X = value.X;
                _lastValidMove.Y = value.Y;
            }
        }

        /// <summary>
        /// Starts a new EraserPath at the first point and builds the eraser with half the width
        /// from the helper, using integer division, so a width of 15 gives 7. Returns what
        /// EraserStart reports for the start point.
        /// </summary>
        internal List<InkBase> StartErasing(List<InkBase> strokes, Point ptStart, DraveZo.InkTool tool)
        {
            EraserPath = new List<Point>();
            EraserPath.Add(ptStart);

            int eraserWidth = (DraveZo.ToolManagerHelper.GetSBEraserWidthFromInkTool(tool.EraserSize)) / 2;

            _eraserTool = new VellaNia.Tools.EraserTool(strokes, eraserWidth);

            if (_eraserTool != null)
            {
                _contactDown = true;

                return _eraserTool.EraserStart(new VellaNia.Model.InkPoint(ptStart));
            }
            return null;
        }

        /// <summary>
        /// Appends to the path and returns EraserMove's result, or null when no erasing contact is
        /// active.
        /// </summary>
        internal List<InkBase> ContinueErasing(Point point)
        {
            if (_contactDown && _eraserTool != null)
            {
                EraserPath.Add(point);

                return _eraserTool.EraserMove(new VellaNia.Model.InkPoint(point));
            }
            return null;
        }

        /// <summary>
        /// Copies the finished path into PreviousEraserPath as a separate list, so the next
        /// StartErasing, which replaces EraserPath, leaves that copy intact.
        /// </summary>
        internal List<InkBase> EndErasing(Point point)
        {

            if (_contactDown && _eraserTool != null)
            {
                EraserPath.Add(point);
                PreviousEraserPath = new List<Point>(EraserPath);
                _contactDown = false;

                return _eraserTool.EraserEnd(new VellaNia.Model.InkPoint(point));
            }
            return null;
        }
        #endregion Gestures


        #region Note Adorner/Animation layer adorner click/drag

        private bool _potentialAdornerClick;

        // We don't want to handle the movement, since it'll be a click in the adorner layer.
        // However, without handling a down which doesn't lead to a Drag, we don't receive the up event!
        internal bool PotentialAdornerClick
        {
            get { return _potentialAdornerClick; }
            // Setting true claims the contact and cancels proxying. Setting false clears the
            // contact and the active stroke.
            set
            {
                _potentialAdornerClick = value;
                if (_potentialAdornerClick)
                {
                    _contactDown = true;

                    _proxyingStreamToMouse = false;
                }
                else
                {
                    if (!_potentialAdornerClick)
                    {
                        _contactDown = false;
                        _activeStroke = null;
                    }
                }
            }
        }
        #endregion

        #region begin/finish proxying

        /// <summary>
        /// Routes the stream to the mouse; the gesture, drag and adorner start paths reset this
        /// flag to false.
        /// </summary>
        internal void StartProxying()
        {
            _contactDown = true;
            _proxyingStreamToMouse = true;
        }

        /// <summary>
        /// Ends proxying and releases the contact and active stroke together.
        /// </summary>
        internal void FinishProxying()
        {
            _contactDown = false;
            _activeStroke = null;
            _proxyingStreamToMouse = false;
        }

        bool _proxyingStreamToMouse;

        internal bool ProxyingStreamToMouse { get { return _proxyingStreamToMouse; } }
        #endregion

    }
}
