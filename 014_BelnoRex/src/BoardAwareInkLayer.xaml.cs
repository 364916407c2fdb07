#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using VellaNia;
using DraveZo;
using DraveZo.SBSDK;
using VelleVioOverlayBase;

#endregion Using directives

namespace BelnoRex
{
    /// <summary>
    /// A user control to handle marker input
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This a control directly bound to out of model views.")]
    public partial class BoardAwareInkLayer : UserControl
    {
        #region IMPLEMENTATION

        /// <summary>
        /// Non-norify if tool bar clicked.
        /// </summary>
        public event BelnoRex.NonToolBarClickHandler NonToolBarClicked;

        /// <summary>
        /// Receives raw contacts and forwards them to the handlers wired up in the constructor. It
        /// is exposed through Consumer so that a contact source can feed this layer.
        /// </summary>
        GenericConsumer _consumer;

        /// <summary>
        /// The Current Consumer (such as the serial manager if active at startup)
        /// </summary>
        public SBSDKConsumer Consumer
        {
            get { return _consumer; }
        }
                
        #endregion IMPLEMENTATION
        /// <summary>
        /// Occurs when mouse left click is required in marker input layer
        /// </summary>
        public event SendMouseLeftClickRequiredHandler SendMouseLeftClickRequired;

        /// <summary>
        /// Occurs when user resize this control
        /// </summary>
        public event ParentWindowResizeNeededHandler BoardAwareInkLayerResizeNeeded;

        /// <summary>
        /// Check if is injected stroke
        /// </summary>
        public bool IsInjectedStroke { get; set; }

        #region CONSTRUCTORS

        /// <summary>
        /// Initialize a new instance of BoardAwareInkLayer class
        /// </summary>
        public BoardAwareInkLayer()
        {
            this.InitializeComponent();

            MarkerInkLayer.EnableFlicks = true;
            this.MarkerInkLayer.SendMouseLeftClickRequired += this.MarkerInkLayer_SendMouseLeftClickRequired;

            // The first argument is null, so no consumer follows this one in the chain. Down, move
            // and up all route through this control and are never passed further along.
            _consumer = new GenericConsumer(null,
                this.OnContactDown,
                this.OnContactMove,
                this.OnContactUp);
        }

        #endregion

        #region TOOLBAR

        /// <summary>
        /// Tool source for the current ink layer
        /// </summary>
        public IToolSource ToolSource
        {
            get { return MarkerInkLayer.ToolSource; }
            set { MarkerInkLayer.ToolSource = value; }
        }

        /// <summary>
        /// Board Data Source for the current ink layer - for retrieving background color)
        /// </summary>
        public IBoardDataSource BoardDataSource
        {
            get { return MarkerInkLayer.BoardDataSource; }
            set { MarkerInkLayer.BoardDataSource = value; }
        }

        /// <summary>
        /// Receiver of tool change command.
        /// </summary>
        public ISBSDKToolChanger ToolChanger
        {
            set { MarkerInkLayer.ToolChanger = value; }
        }

        #endregion

       

        /// <summary>
        /// Keyed by contact id, so each simultaneous pen or finger keeps its own jump-thinning
        /// history. Entries are never removed, so one entry is kept for every id ever seen.
        /// </summary>
        readonly Dictionary<int, SkipState> _skipStateForContact = new Dictionary<int, SkipState>();

        /// <summary>
        /// Creates state lazily. A move that arrives for an id that never had a down gets a fresh
        /// SkipState whose last point is the default (0,0).
        /// </summary>
        private SkipState getSkipStateForContact(int contactId)
        {
            if (!_skipStateForContact.ContainsKey(contactId))
            {
                _skipStateForContact[contactId] = new SkipState();
            }

            return _skipStateForContact[contactId];
        }
        internal void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (NonToolBarClicked != null)
            {
                NonToolBarClicked();
            }
        }

        /// <summary>
        /// Every contact handler returns true, even when it drops the contact, so the caller always
        /// treats the contact as handled.
        /// </summary>
        internal bool OnContactDown(int hWnd, int contactId, Point pt)
        {
            // PointFromScreen throws when the control is not connected to a presentation source.
            // Contacts that arrive before load or after unload are therefore dropped instead.
            if (PresentationSource.FromVisual(this) == null)
                return true;
            Point ptGlobal = PointHelper.ConvertToScreen(new IntPtr(hWnd), pt);
            // The down is reported to the ink layer globally before it is forwarded as a contact,
            // so the layer handles the outside-click side first. The two false arguments set it
            // apart from the public GlobalMouseDown, which passes true.
            this.MarkerInkLayer.GlobalMouseDown(ptGlobal, false, false);
            var ss = getSkipStateForContact(contactId);
            // Reset anchors the skip history at the down point, so the first move is measured
            // against where the pen touched and not against a stale point from an earlier stroke.
            ss.Reset(ptGlobal);            
            // An hWnd of 0 means the point is already local and is used as it is. Otherwise it
            // goes window, then screen, then this control.
            Point localPt = hWnd == 0 ? pt : this.PointFromScreen(ptGlobal);
            // The handle is passed as 0 because the point has already been made local to this
            // control, which tells the inner consumer not to convert it again.
            this.MarkerInkLayer.Consumer.OnContactDown(0, contactId, localPt);
            return true;
        }

        internal bool OnContactUp(int hWnd, int contactId, Point pt)
        {
            if (PresentationSource.FromVisual(this) == null)
                return true;
            Point localPt = hWnd == 0 ? pt : this.PointFromScreen(PointHelper.ConvertToScreen(new IntPtr(hWnd), pt));
            MarkerInkLayer.Consumer.OnContactUp(0, contactId, localPt);
            return true;
        }

        internal bool OnContactMove(int hWnd, int contactId, Point ptInEventWnd)
        {
            if (PresentationSource.FromVisual(this) == null)
                return true;
            Point ptGlobal = PointHelper.ConvertToScreen(new IntPtr(hWnd), ptInEventWnd);

            var ss = getSkipStateForContact(contactId);
            // Skipped moves are dropped completely, so a single stray jump does not draw a long
            // straight segment. The rules for when a skip ends are in SkipState.ShouldSkip.
            if (ss.ShouldSkip(ptGlobal))
                return true;

            Point localPt = hWnd == 0 ?  ptInEventWnd : this.PointFromScreen(ptGlobal);
            this.MarkerInkLayer.Consumer.OnContactMove(0, contactId, localPt);            
            return true;
        }

        internal Point InklayerMaxPoint()
        {
            return this.MarkerInkLayer.InklayerMaxPoint();
        }

        /// <summary>
        /// Clear all the stroke and highlighter in layer
        /// </summary>
        public void ClearAll()
        {
            this.MarkerInkLayer.ClearAll();
        }

        /// <summary>
        /// The diagonal directions are split into two single-axis notifications, so a listener only
        /// has to handle Left, Right, Top and Bottom. Each half gets the same factor.
        /// </summary>
        private void BoardAwareInkLayer_WindowResize(ExpansionRelativeLocation towards, int factor)
        {
            if (BoardAwareInkLayerResizeNeeded != null)
            {
                switch (towards)
                {
                    case ExpansionRelativeLocation.TopLeft:
                        this.BoardAwareInkLayerResizeNeeded(ExpansionRelativeLocation.Left, factor);
                        this.BoardAwareInkLayerResizeNeeded(ExpansionRelativeLocation.Top, factor);
                        break;
                    case ExpansionRelativeLocation.TopRight:
                        this.BoardAwareInkLayerResizeNeeded(ExpansionRelativeLocation.Right, factor);
                        this.BoardAwareInkLayerResizeNeeded(ExpansionRelativeLocation.Top, factor);
                        break;
                    case ExpansionRelativeLocation.BottomRight:
                        this.BoardAwareInkLayerResizeNeeded(ExpansionRelativeLocation.Right, factor);
                        this.BoardAwareInkLayerResizeNeeded(ExpansionRelativeLocation.Bottom, factor);
                        break;
                    case ExpansionRelativeLocation.BottomLeft:
                        this.BoardAwareInkLayerResizeNeeded(ExpansionRelativeLocation.Left, factor);
                        this.BoardAwareInkLayerResizeNeeded(ExpansionRelativeLocation.Bottom, factor);
                        break;
                    default:
                        this.BoardAwareInkLayerResizeNeeded(towards, factor);
                        break;
                }
            }
        }

        /// <summary>
        /// Set size for BoardAwareInkLayer control
        /// </summary>
        /// <param name="diff">new factor for control</param>
        /// <param name="towards">expansion direction</param>
        public void SetBoardAwareInkLayerSize(double diff, ExpansionRelativeLocation towards)
        {
            // Growing toward the left or top moves the origin. The strokes are therefore shifted
            // by diff first, so they keep their screen position while the width or height grows.
            switch (towards)
            {
                case ExpansionRelativeLocation.Left:
                    this.MarkerInkLayer.TransformStrokes(towards, diff);
                    // Width and Height start out as NaN unless they were set explicitly, and NaN +
                    // diff stays NaN. This only works once a size has been assigned.
                    MarkerInkLayer.Width = MarkerInkLayer.Width + diff;
                    break;
                case ExpansionRelativeLocation.Right:
                    MarkerInkLayer.Width = MarkerInkLayer.Width + diff;
                    break;
                case ExpansionRelativeLocation.Top:
                    this.MarkerInkLayer.TransformStrokes(towards, diff);
                    MarkerInkLayer.Height = MarkerInkLayer.Height + diff;
                    break;
                case ExpansionRelativeLocation.Bottom:
                    MarkerInkLayer.Height = MarkerInkLayer.Height + diff;
                    break;

                // All three corners that touch the top or left share one path. TransformStrokes
                // receives the corner value and decides which axes to shift, and both dimensions
                // grow by the same diff.
                case ExpansionRelativeLocation.TopLeft:
                case ExpansionRelativeLocation.TopRight:
                case ExpansionRelativeLocation.BottomLeft:
                    this.MarkerInkLayer.TransformStrokes(towards, diff);
                    MarkerInkLayer.Height = MarkerInkLayer.Height + diff;
                    MarkerInkLayer.Width = MarkerInkLayer.Width + diff;
                    break;
                // The bottom-right corner keeps its origin, so only the size changes and no
                // strokes are moved.
                case ExpansionRelativeLocation.BottomRight:
                    MarkerInkLayer.Height = MarkerInkLayer.Height + diff;
                    MarkerInkLayer.Width = MarkerInkLayer.Width + diff;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// MouseDown event handler for ouside Sticky Notes window, 
        /// e.g. board window, notebook window, etc.
        /// </summary>
        /// <param name="point">point clicked in InkLayer</param>
        /// <param name="bIsRenteMexClick">
        /// True if mouse down is on the RenteMex
        /// </param>
        public void GlobalMouseDown(Point point, bool bIsRenteMexClick = false)
        {
            // The true argument marks this as a click outside the note, unlike the contact path in
            // OnContactDown, which passes false.
            this.MarkerInkLayer.GlobalMouseDown(point, true, bIsRenteMexClick);
        }

        /// <summary>
        /// Stop text recognition if there is any
        /// </summary>
        public void StopTextRecognition()
        {
            this.MarkerInkLayer.StopTextRecognition();
        }

        private void SBAwareControl_SBInkStart(int pointId, Point point)
        {
            if (this.NonToolBarClicked != null)
            {
                this.NonToolBarClicked();
            }
        }

        internal void Shutdown()
        {
            // The handler is unsubscribed before Close, so a click request raised during close is
            // not forwarded to listeners that may already be torn down.
            this.MarkerInkLayer.SendMouseLeftClickRequired -= this.MarkerInkLayer_SendMouseLeftClickRequired;
            this.MarkerInkLayer.Close();
        }

        /// <summary>
        /// Clear selection and marquee mode
        /// </summary>
        public void ClearSelection()
        {
            this.MarkerInkLayer.ClearSelection();
            this.MarkerInkLayer.ClearMarqueeMode();
        }

        #region Event handling

        /// <summary>
        /// Called when this requires mouse left click
        /// </summary>
        /// <param name="pt">Point in board coordinates</param>
        private void MarkerInkLayer_SendMouseLeftClickRequired(Point pt)
        {
                if (this.SendMouseLeftClickRequired != null)
                {
                    this.SendMouseLeftClickRequired(pt);
                }
        }
        #endregion // Event handling
    }

    /// <summary>
    /// Constants for sticky notes
    /// </summary>
    public class NoteConstants
    {
        /// <summary>
        /// Minimum height of note
        /// </summary>
        public const double NoteMinimumHeight = 260.0;

        /// <summary>
        /// Minimum width of note
        /// </summary>
        public const double NoteMinimumWidth = 370.0;

        /// <summary>
        /// Half width of note, used when double tap on title bar to change width of note
        /// </summary>
        public const double NoteHalfWidth = 185.0;

        /// <summary>
        /// Half height of note, used when double tap on title bar to change height of note
        /// </summary>
        public const double NoteHalfHeight = 130.0;

        /// <summary>
        /// Default height of note
        /// </summary>
        public const double NoteDefaultHeight = 300.0;

        /// <summary>
        /// Default width of note
        /// </summary>
        public const double NoteDefaultWidth = 370.0;

        /// <summary>
        /// Top padding
        /// </summary>
        public const double NoteWindowPadding = 5.0;

        /// <summary>
        /// Height of title bar
        /// </summary>
        public const double TitleBarHeight = 28.0;

        /// <summary>
        /// Height of task bar
        /// </summary>
        public const double TaskBarHeight = 12.0;

        /// <summary>
        /// Position of close button
        /// </summary>
        public const double CloseBtnMargin = 12.0;

        /// <summary>
        /// Width of tool bar title
        /// </summary>
        public const double ToolBarTitleWidth = 120.0;

        /// <summary>
        /// A start of catpure notification to parent window.
        /// </summary>
        public const double MinWindowMove = 70.0;

        /// <summary>
        /// Bottom edge threshold
        /// </summary>
        public const double NoteBottomEdgeThreshold = 65.0;

        /// <summary>
        /// Top edge threshold
        /// </summary>
        public const double NoteTopEdgeThreshold = 20.0;

        /// <summary>
        /// Default edge threshold for all sides
        /// </summary>
        public const double NoteEdgeThreshold = 20.0;

        /// <summary>
        /// Y coordinate of default location for note in board space
        /// </summary>
        public const double NoteYDefault = 90.0;

        /// <summary>
        /// X coordinate of default location for note in board space
        /// </summary>
        public const double NoteXDefault = 50.0;
    };
}
