/*
 * Draws a dashed selection box around one or more stroke groups on an ink layer and places a row
 * of stroke buttons, an optional drag handle and a context-menu control at its edges. Pressing
 * inside the drag handle captures the mouse, and later moves shift every stroke of every group by
 * throttled steps. Button clicks and context-menu command ids go to copy, cut, delete,
 * convert-to-text and selection calls on the ink layer. ArrangeOverride computes and stores the
 * child rectangles that the hit tests, the drag start and menu placement rely on. A static flag
 * shared by all instances keeps text recognition from starting twice until the completion handler
 * clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Ink;
using Microsoft.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.IO;
using DraveZo;
using DraveZo.SBSDK;
using DraveZo.Extensions;

namespace VellaNia
{
    /// <summary>
    /// Implements IContextMenuHandlerSource so the ContextMenuControl built with this adorner can
    /// query and run commands and ask where to place its menu.
    /// </summary>
    public class StrokeAdorner : Adorner, IContextMenuHandlerSource
    {
        private StrokeControl m_strokeControl;
        private DragControl m_dragControl;
        private ContextMenuControl m_contextMenuControl;
        /// <summary>
        /// Records the last action: Text, Delete or Context. A cut ends as Context because
        /// OnCutStrokes overwrites the Delete that OnDeleteStrokes set.
        /// </summary>
        public StrokeControlButtonType ClickedButtonType { get; set; }

        /// <summary>
        /// Starts with the constructor's group. AddGroup does not check for duplicates, so a group
        /// added twice is moved, drawn and counted twice.
        /// </summary>
        private System.Collections.Generic.List<Group> m_groups = new List<Group>();

        /// <summary>
        /// True only from a press inside m_rectDragHandle until the matching mouse up.
        /// </summary>
        private bool m_bInDragging;

        /// <summary>
        /// Anchor in adorned-element coordinates for the next drag delta. It advances only by the
        /// delta actually applied, so moves skipped by the throttle are kept and counted in the
        /// next delta.
        /// </summary>
        private Point m_ptLast;
        /// <summary>
        /// Time of the last applied move. The 20 ms throttle in MoveAdornedStrokes measures from
        /// it.
        /// </summary>
        private DateTime m_ptLastTime;
        /// <summary>
        /// Position of the ink layer's origin inside the nearest ancestor Canvas whose name
        /// contains "Frame". It is subtracted from the layer size to build m_rectParent and stays
        /// (0,0) when no such Canvas exists.
        /// </summary>
        private Point m_ptContainerOffset = new Point(0, 0);

        /// <summary>
        /// Created on the first recognition and reused by later ones on this instance.
        /// </summary>
        private TextRecognitionController textRecognitionController;

        private ISBSDKToolChanger m_toolChanger;

        /// <summary>
        /// GetAdornerBounds grows the box to at least this width and MinBoundingBoxHeight.
        /// </summary>
        protected double MinBoundingBoxWidth = 84;
        protected double MinBoundingBoxHeight = 60;

        /// <summary>
        /// Child rectangles in adorner coordinates, written by ArrangeOverride. The constructor
        /// calls ArrangeOverride, so they are set before any input arrives. OnMouseDown reads
        /// m_rectDragHandle, and the recognition and menu code read m_rectParent.
        /// </summary>
        protected Rect m_rectDragHandle = default(Rect);
        protected Rect m_rectContextMenu = default(Rect);
        protected Rect m_rectAdornerBtns = default(Rect);
        protected Rect m_rectParent = default(Rect);

        /// <summary>
        /// Static, so it is shared by every adorner. Only one recognition can run at a time across
        /// all instances.
        /// </summary>
        private static bool textRecognitionStarted = false; //if true, text recognition has started

        /// <summary>
        /// Child controls are added to the logical and visual trees in the same order that
        /// LogicalChildren and GetVisualChild report them. When bEnableDragControl is false,
        /// m_dragControl stays null and every later use checks for that.
        /// </summary>
        public StrokeAdorner(InkLayer adornedElement, Group theGroup, ISBSDKToolChanger toolChanger, bool bTextRecognitionAvailable = false, bool bEnableDragControl = true)
            : base(adornedElement)
        {
            m_groups.Add(theGroup);
            m_toolChanger = toolChanger;

            m_strokeControl = new StrokeControl(bTextRecognitionAvailable);
            m_strokeControl.ButtonClicked += new StrokeControl.ButtonClickedHandler(StrokeControl_ButtonClicked);
            // WPF renders a child and routes input to it only after it is registered through both
            // of these calls.
            this.AddLogicalChild(m_strokeControl);
            this.AddVisualChild(m_strokeControl);

            m_contextMenuControl = new ContextMenuControl(this);

            if (bEnableDragControl)
            {
                m_dragControl = new DragControl();
                this.AddLogicalChild(m_dragControl);
                this.AddVisualChild(m_dragControl);
                // Preview events from the handle are forwarded to this adorner's own OnMouseDown,
                // OnMouseMove and OnMouseUp, so a press on the handle follows the same drag path.
                m_dragControl.PreviewMouseDown += new MouseButtonEventHandler(m_dragControl_PreviewMouseDown);
                m_dragControl.PreviewMouseMove += new MouseEventHandler(m_dragControl_PreviewMouseMove);
                m_dragControl.PreviewMouseUp += new MouseButtonEventHandler(m_dragControl_PreviewMouseUp);
            }

            this.AddLogicalChild(m_contextMenuControl);
            this.AddVisualChild(m_contextMenuControl);

            ClickedButtonType = StrokeControlButtonType.None;

            // Walks up through Canvas ancestors until one has a name containing "Frame". parent
            // ends null if none qualifies.
            var parent = adornedElement.FindParent<System.Windows.Controls.Canvas>();
            while (parent != null && (parent.Name == null || !parent.Name.Contains("Frame")))
            {
                parent = parent.FindParent<System.Windows.Controls.Canvas>();
            }

            Point topLeft = new Point(0, 0);
            if (parent != null)
            {
                m_ptContainerOffset = adornedElement.TranslatePoint(topLeft, parent);
            }

            // Called directly so the child rectangles exist before the first layout pass.
            this.ArrangeOverride(this.DesiredSize);
        }

        public List<Group> Groups { get { return m_groups; } }

        /// <summary>
        /// Combines the TransformedBounds of all groups and pads them by 10 on each side. If the
        /// padded box is too narrow or too short, the raw union is instead inflated by half the
        /// shortfall per side. For a union of 200x10 the padded box is 220x30, which is too short,
        /// so it grows by (0, 25) to exactly 200x60, and the width loses its padding. With no
        /// groups the result is (-42,-30,84,60).
        /// </summary>
        public Rect GetAdornerBounds()
        {
            Rect bound = new Rect(0, 0, 0, 0);

            int i = 0;
            foreach (Group theGroup in m_groups)
            {
                // The first group replaces the zero rectangle instead of joining it, so the point
                // (0,0) never leaks into the union.
                if (i == 0)
                {
                    bound = theGroup.TransformedBounds;
                }
                else
                {
                    Rect rectT = theGroup.TransformedBounds;
                    bound.Union(rectT);
                }
                i++;
            }
            {
                Rect rectAdorner = Rect.Inflate(bound, 10, 10);
                if (rectAdorner.Width < MinBoundingBoxWidth || rectAdorner.Height < MinBoundingBoxHeight)
                {
                    rectAdorner = Rect.Inflate(bound, 
                        Math.Max(MinBoundingBoxWidth - bound.Width, 0) / 2,
                        Math.Max(MinBoundingBoxHeight - bound.Height, 0) / 2);
                }
                return rectAdorner;
            }
        }

        public void AddGroup(Group theGroup)
        {
            m_groups.Add(theGroup);
        }

        /// <summary>
        /// List.Remove takes out only the first occurrence, so a duplicated group stays in the list
        /// once.
        /// </summary>
        public void RemoveGroup(Group theGroup)
        {
            if (m_groups.Contains(theGroup))
            {
                m_groups.Remove(theGroup);
            }
        }

        /// <summary>
        /// Takes a point in adorner coordinates and returns the first hit in this order:
        /// stroke-control buttons, then the drag handle, then the context-menu control. Returns
        /// None when nothing is hit.
        /// </summary>
        public StrokeControlButtonType AdornerButtonsHitTest(Point ptAdorner)
        {
            //dragger and context menu are in adorner, while other buttons are in stroke control
            StrokeControlButtonType btnType = StrokeControlButtonType.None;

            //transform into stroke control coordinates
            Point ptStrokeControl = this.TranslatePoint(ptAdorner, m_strokeControl);
            btnType = m_strokeControl.HitTest(ptStrokeControl);

            //transform into drag control coordinates
            Point ptDragControl = m_dragControl != null ? this.TranslatePoint(ptAdorner, m_dragControl) : ptAdorner;
            // Skipped when the drag control is absent, so the untransformed point computed above
            // is never tested.
            if (btnType == StrokeControlButtonType.None && m_dragControl != null)
            {
                if (m_dragControl.InputHitTest(ptDragControl) != null)
                {
                    btnType = StrokeControlButtonType.Drag;
                }
            }

            //transform into context menu control coordinates
            Point ptContextMenuControl = this.TranslatePoint(ptAdorner, m_contextMenuControl);
            if (btnType == StrokeControlButtonType.None)
            {
                if (m_contextMenuControl.InputHitTest(ptContextMenuControl) != null)
                {
                    btnType = StrokeControlButtonType.Context;
                }
            }

            return btnType;
        }


        /// <summary>
        /// The box is snapped outward to whole units. For a left edge of 10.4 and a width of 20.3
        /// it becomes left 10 and width 21. A white dashed outline is drawn 1 unit inside the black
        /// one.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            Rect rectBound = GetAdornerBounds();
            Rect rectAdorner = new Rect(Math.Floor(rectBound.Left), Math.Floor(rectBound.Top), Math.Ceiling(rectBound.Width), Math.Ceiling(rectBound.Height));

            // dashed black border around the selection
            Pen newPen = new Pen(System.Windows.Media.Brushes.Black, 1);
            newPen.DashStyle = new DashStyle(new double[] { 2, 4 }, 0);
            drawingContext.DrawRectangle(null, newPen, rectAdorner);

            // dashed white border just inside the black one
            Pen pulsePen = new Pen(System.Windows.Media.Brushes.White, 1);
            pulsePen.DashStyle = new DashStyle(new double[] { 2, 4 }, 0);
            rectAdorner.Inflate(-1, -1);
            drawingContext.DrawRectangle(null, pulsePen, rectAdorner);

            // Per-group outlines appear only when the adorner holds several groups. Each is padded
            // by 5, inside the 10 of padding around the whole box.
            if (m_groups.Count > 1)
            {
                Pen penGroupBorderInner = new Pen(System.Windows.Media.Brushes.CadetBlue, 1);
                penGroupBorderInner.DashStyle = new DashStyle(new double[] { 1, 2 }, 0);
                Pen penGroupBorderOuter = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromRgb(140, 140, 140)), 1);
                penGroupBorderOuter.DashStyle = new DashStyle(new double[] { 1, 2 }, 0);
                foreach (Group g in m_groups)
                {
                    Rect rectGroup = Rect.Inflate(g.TransformedBounds, 5, 5);
                    drawingContext.DrawRectangle(null, penGroupBorderInner, rectGroup);

                    rectGroup.Inflate(-1, -1);
                    drawingContext.DrawRectangle(null, penGroupBorderOuter, rectGroup);
                }
            }
        }

        void m_dragControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            OnMouseDown(e);
        }

        void m_dragControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            OnMouseUp(e);
        }

        void m_dragControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        /// <summary>
        /// Every press first clears the drag flag. A drag starts only when the press lands inside
        /// the arranged handle rectangle. Capturing the mouse sends later moves and the release
        /// here even if the pointer leaves the adorner.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            m_bInDragging = false;

            Point ptPoint = e.GetPosition(this.AdornedElement);
            Rect rectAdorner = GetAdornerBounds();
            Rect rectDragHandle = m_rectDragHandle;
            if(rectDragHandle.Contains(ptPoint))
            {
                m_ptLast = ptPoint;
                m_ptLastTime = DateTime.Now;
                m_bInDragging = true;
                System.Windows.Input.Mouse.Capture(this);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Moves are ignored unless a drag began in OnMouseDown. An empty group list also ends
            // the handler early.
            if (m_bInDragging)
            {
                if (m_groups.Count <= 0) return;

                Point ptPoint = e.GetPosition(this.AdornedElement);

                MoveAdornedStrokes(ptPoint);
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            // Applies one last move at the release point and then ends the capture and the drag.
            if (m_bInDragging)
            {
                if (m_groups.Count <= 0) return;

                Point ptPoint = e.GetPosition(this.AdornedElement);
                MoveAdornedStrokes(ptPoint);
                System.Windows.Input.Mouse.Capture(null);
                m_bInDragging = false;
                //log MoveAnnotation event
                if (IntPtr.Size < 8)
                {
                    UTAPI.Event myevent = new UTAPI.Event(UTEnum.Events.MoveAnnotation, UTEnum.Methods.SB_Ink);
                    myevent.push(UTEnum.Params.ContactMode, GetContactMode());
                    myevent.push(UTEnum.Params.NumberOfAnnotations, GetNumberOfAnnotationsSelected().ToString());
                    myevent.log();
                }
            }
        }

        /// <summary>
        /// Turns an absolute pointer position into a delta from the last applied anchor.
        /// </summary>
        private void MoveAdornedStrokes(Point point)
        {
            MoveAdornedStrokes(point.X - m_ptLast.X, point.Y - m_ptLast.Y);
        }

        /// <summary>
        /// Throttled move. A delta is applied only if PointHelper's approximate length exceeds 3
        /// and more than 20 ms have passed since the last applied move. If the anchor is (100,100)
        /// and the pointer is at (102,101), nothing moves and the anchor stays put. A later pointer
        /// at (105,103) then applies the whole (5,3).
        /// </summary>
        public void MoveAdornedStrokes(double dx, double dy)
        {
            //dragging throttle
            if (m_groups.Count > 0)
            {
                double movingDistance = PointHelper.GetApproxLength(new Point(dx, dy));

                DateTime curTime = DateTime.Now;
                if (movingDistance > 3)
                {
                    if ((curTime - m_ptLastTime).TotalMilliseconds > 20)
                    {
                        Rect rectAdorner = GetAdornerBounds();

                        Matrix matrix = new Matrix();
                        ((InkLayer)AdornedElement).WillStrokeBeMovedOut(rectAdorner, ref dx, ref dy);
                        matrix.Translate(dx, dy);

                        m_ptLast.X += dx;
                        m_ptLast.Y += dy;
                        m_ptLastTime = curTime;

                        // One matrix is applied to every stroke of every group, so all selected
                        // groups move together.
                        foreach (Group theGroup in m_groups)
                        {
                            foreach (InkBase ink in theGroup.Strokes)
                            {
                                ink.ApplyTransform(matrix);
                            }
                        }

                        // Triggers a redraw of the dashed box at the strokes' new position.
                        InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Centres the drag handle on the box's top-left corner and the context menu on its
        /// top-right corner. The button row straddles the bottom edge and starts half its height
        /// left of the box. Then m_rectParent is built from the ink layer size, using ActualWidth
        /// or ActualHeight when the set size is NaN, minus the container offset. Children that
        /// stick out are pushed back in. Only the handle's left and top, the menu's right and top,
        /// and the buttons' left and bottom are corrected.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect bound = GetAdornerBounds();

            m_rectAdornerBtns = new Rect(bound.Left - m_strokeControl.Height / 2, bound.Bottom - m_strokeControl.Height + m_strokeControl.Height / 2, m_strokeControl.Width, m_strokeControl.Height);
            if (m_dragControl != null)
            {
                m_rectDragHandle = new Rect(bound.Left - m_dragControl.Width / 2, bound.Top - m_dragControl.Width / 2, m_dragControl.Width, m_dragControl.Height);
            }
            m_rectContextMenu = new Rect(bound.Right - m_contextMenuControl.Width / 2, bound.Top - m_contextMenuControl.Height / 2, m_contextMenuControl.Width, m_contextMenuControl.Height);

            m_strokeControl.Arrange(m_rectAdornerBtns);
            if (m_dragControl != null)
            {
                m_dragControl.Arrange(m_rectDragHandle);
            }
            m_contextMenuControl.Arrange(m_rectContextMenu);

            // A NaN Width or Height means no explicit size is set, so the actual rendered size is
            // used instead.
            double fWidth = ((InkLayer)(AdornedElement)).Width;
            if (double.IsNaN(fWidth))
            {
                fWidth = ((InkLayer)(AdornedElement)).ActualWidth;
            }

            double fHeight = ((InkLayer)(AdornedElement)).Height;
            if (double.IsNaN(fHeight))
            {
                fHeight = ((InkLayer)(AdornedElement)).ActualHeight;
            }
            Rect rectParent = new Rect(0, 0, 
                fWidth - m_ptContainerOffset.X, fHeight - m_ptContainerOffset.Y);
            m_rectParent = rectParent;

            if (!rectParent.Contains(m_rectDragHandle))
            {
                // Example: the box's left edge is 5 and the handle is 40 wide, so the handle
                // starts at -15. It is shifted 15 right to start at 0, but its right edge is not
                // allowed past bound.Right minus half its width.
                if (m_rectDragHandle.Left < rectParent.Left)
                {
                    m_rectDragHandle.Offset(rectParent.Left - m_rectDragHandle.Left, 0);
                    if (m_rectDragHandle.Right > bound.Right - m_rectDragHandle.Width / 2)
                    {
                        m_rectDragHandle.Offset(bound.Right - m_rectDragHandle.Width / 2 - m_rectDragHandle.Right, 0);
                    }
                }

                if (m_rectDragHandle.Top < rectParent.Top)
                {
                    m_rectDragHandle.Offset(0, rectParent.Top - m_rectDragHandle.Top);
                    // After being pushed down, the handle is kept from overlapping the button row.
                    // This uses m_rectAdornerBtns before the button row's own correction further
                    // down.
                    if (m_rectDragHandle.Bottom > m_rectAdornerBtns.Top)
                    {
                        m_rectDragHandle.Offset(0, m_rectAdornerBtns.Top - m_rectDragHandle.Bottom);
                    }
                }

                if (m_dragControl != null)
                {
                    m_dragControl.Arrange(m_rectDragHandle);
                }
            }

            if (!rectParent.Contains(m_rectContextMenu))
            {
                if (m_rectContextMenu.Right > rectParent.Right)
                {
                    m_rectContextMenu.Offset(rectParent.Right - m_rectContextMenu.Right, 0);
                    if (m_rectContextMenu.Left < bound.Left + m_rectContextMenu.Width / 2)
                    {
                        m_rectContextMenu.Offset(bound.Left + m_rectContextMenu.Width / 2 - m_rectContextMenu.Left, 0);
                    }
                }

                // Same top correction as for the drag handle, again capped so the menu stays above
                // the button row.
                if (m_rectContextMenu.Top < rectParent.Top)
                {
                    m_rectContextMenu.Offset(0, rectParent.Top - m_rectContextMenu.Top);
                    if (m_rectContextMenu.Bottom > m_rectAdornerBtns.Top)
                    {
                        m_rectContextMenu.Offset(0, m_rectAdornerBtns.Top - m_rectContextMenu.Bottom);
                    }
                }

                m_contextMenuControl.Arrange(m_rectContextMenu);
            }

            if (!rectParent.Contains(m_rectAdornerBtns))
            {
                if (m_rectAdornerBtns.Left < rectParent.Left)
                {
                    m_rectAdornerBtns.Offset(rectParent.Left - m_rectAdornerBtns.Left, 0);
                    if (m_rectAdornerBtns.Right > bound.Right + m_rectAdornerBtns.Height / 2)
                    {
                        m_rectAdornerBtns.Offset(bound.Right + m_rectAdornerBtns.Height / 2 - m_rectAdornerBtns.Right, 0);
                    }
                    m_strokeControl.Arrange(m_rectAdornerBtns);
                }

                // Moved up to fit the parent bottom, the button row is then kept below the already
                // corrected drag handle. The handle wins if the two would overlap.
                if (m_rectAdornerBtns.Bottom > rectParent.Bottom)
                {
                    m_rectAdornerBtns.Offset(0, rectParent.Bottom - m_rectAdornerBtns.Bottom);
                    if (m_rectAdornerBtns.Top < m_rectDragHandle.Bottom)
                    {
                        m_rectAdornerBtns.Offset(0, m_rectDragHandle.Bottom - m_rectAdornerBtns.Top);
                    }

                    m_strokeControl.Arrange(m_rectAdornerBtns);
                }
            }

            // The adorner takes whatever size layout offers. The children are positioned by the
            // rectangles above, not by the returned size.
            return finalSize;
        }

        /// <summary>
        /// Lists the children in the order they were added. The drag control is left out when it
        /// was never created.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                ArrayList list = new ArrayList();
                list.Add(m_strokeControl);
                if (m_dragControl != null)
                {
                    list.Add(m_dragControl);
                }
                list.Add(m_contextMenuControl);
                return list.GetEnumerator();
            }
        }

        /// <summary>
        /// Index 0 is the stroke control, 1 the drag control, and any other index the context-menu
        /// control, matching the order children were added.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index == 0)
            {
                return m_strokeControl;
            }
            if (index == 1)
            {
                return m_dragControl;
            }
            return m_contextMenuControl;
        }

        protected override int VisualChildrenCount
        {
            get { return 3; }
        }

        #region button related operations
        /// <summary>
        /// Drag needs no action because dragging is driven by the mouse handlers. Context opens the
        /// menu by calling its click handler with null arguments.
        /// </summary>
        public void StrokeControl_ButtonClicked(StrokeControlButtonType type)
        {
            switch (type)
            {
                case StrokeControlButtonType.Text:
                    OnInsertStrokesAsText(InsertAsTextOptionType.InsertAsText);
                    break;
                case StrokeControlButtonType.Delete:
                    OnDeleteStrokes();
                    break;
                case StrokeControlButtonType.Clip:
                    OnCutStrokes();
                    break;
                case StrokeControlButtonType.Context:
                    m_contextMenuControl.Button_Click(null, null);
                    break;
                case StrokeControlButtonType.Select:
                    BeginMarqueeSelect();
                    break;
                case StrokeControlButtonType.Drag:
                    break;
            }
        }

        /// <summary>
        /// The click is recorded and the event logged even when StartRecognition returns early
        /// because another recognition is already running.
        /// </summary>
        public void OnInsertStrokesAsText(InsertAsTextOptionType optionType)
        {
            ClickedButtonType = StrokeControlButtonType.Text;

            StartRecognition(optionType);

            //log ConvertToText
            if (IntPtr.Size < 8)
            {
                UTAPI.Event myevent = new UTAPI.Event(UTEnum.Events.ConvertToText, UTEnum.Methods.SB_Ink);
                myevent.push(UTEnum.Params.ContactMode, GetContactMode());
                myevent.push(UTEnum.Params.NumberOfAnnotations, GetNumberOfAnnotationsSelected().ToString());
                myevent.log();
            }
        }

        /// <summary>
        /// Does nothing while any adorner's recognition is running. Handlers are subscribed on each
        /// start and removed in the completion handler, so they do not pile up. Strokes are
        /// gathered group by group in ascending LastUpdatedTime. The button path anchors the text
        /// at the box bottom, half the button-row width in from the left, in screen coordinates.
        /// The menu path uses where the menu item was clicked.
        /// </summary>
        private void StartRecognition(InsertAsTextOptionType optionType)
        {
            if (!StrokeAdorner.textRecognitionStarted) //if start recognition from this point on
            {
                StrokeAdorner.textRecognitionStarted = true;

                if (textRecognitionController == null)
                {
                    textRecognitionController = new TextRecognitionController(m_toolChanger);
                }

                textRecognitionController.RecognitionCompleted += new TextRecognitionController.RecognitionCompletedHandler(textRecognitionController_RecognitionCompleted);
                textRecognitionController.TextRecognitionBubbleShown += new TextRecognitionBubbleShownHandler(textRecognitionController_TextRecognitionBubbleShown);

                List<InkBase> strokes = new List<InkBase>();
                foreach (Group theGroup in m_groups.OrderBy(x => x.LastUpdatedTime))
                {
                    strokes.AddRange(theGroup.Strokes);
                }

                //determine the insertion position
                Point positionInserted = new Point(0, 0);
                if (optionType == InsertAsTextOptionType.InsertAsText)
                {
                    Rect rectAdorner = GetAdornerBounds();
                    Point ptLeftBottom = new Point(rectAdorner.Left + m_strokeControl.Width / 2, rectAdorner.Bottom);
                    positionInserted = this.PointToScreen(ptLeftBottom);
                }
                else if (optionType == InsertAsTextOptionType.InsertAsTextFromMenu)
                {
                    positionInserted = m_contextMenuControl.GetInsertAsTextMenuItemClickPosition();
                }

                //validation
                if (positionInserted.X == 0 && positionInserted.Y == 0)
                {
                    textRecognitionController_RecognitionCompleted(true);
                    return;
                }

                // The screen position of the ink layer's origin combined with the size of
                // m_rectParent from the last arrange.
                Rect workingArea = this.AdornedElement != null ?
                    new Rect(this.AdornedElement.PointToScreen(new Point(0, 0)), this.m_rectParent.Size) :
                    new Rect(0, 0, 0, 0);

                textRecognitionController.StartTextRecognition(strokes,
                    positionInserted, workingArea);
            }
        }

        /// <summary>
        /// Requests a stop only when recognition is running, a controller exists and its animation
        /// is not in progress. The static flag is not cleared here but in the completion handler.
        /// </summary>
        public void StopRecognition()
        {
            if (StrokeAdorner.textRecognitionStarted && textRecognitionController != null && !textRecognitionController.TextRecognitionAnimationInProgress)
            {
                textRecognitionController.StopTextRecognition(true);
            }
        }

        /// <summary>
        /// Converts the screen point to adorner coordinates for the button hit test and falls back
        /// to the context menu's own hit test on the screen point. The controller is told whether
        /// the press landed on this adorner's controls.
        /// </summary>
        public void InjectRecognizedTextOnGlobalMouseDown(Point point, bool bIsRenteMexClick)
        {
            if (StrokeAdorner.textRecognitionStarted && textRecognitionController != null)
            {
                bool bHitTest = false;
                StrokeControlButtonType btnType = AdornerButtonsHitTest(this.PointFromScreen(point));
                if (btnType != StrokeControlButtonType.None)
                {
                    bHitTest = true;
                }

                if (!bHitTest)
                {
                    if (m_contextMenuControl.ContextMenuHitTest(point))
                    {
                        bHitTest = true;
                    }
                }

                textRecognitionController.InjectRecognizedTextOnGlobalMouseDown(point, bIsRenteMexClick, bHitTest);
            }
        }

        /// <summary>
        /// Unsubscribes both handlers first. If the conversion was not cancelled and the
        /// DeleteAfterConvertToText setting is on, the adorner and its strokes are removed. The
        /// shared flag is cleared on every path, which lets the next recognition start.
        /// </summary>
        public void textRecognitionController_RecognitionCompleted(bool bCancelled)
        {
            if (textRecognitionController != null)
            {
                textRecognitionController.RecognitionCompleted -= textRecognitionController_RecognitionCompleted;
                textRecognitionController.TextRecognitionBubbleShown -= textRecognitionController_TextRecognitionBubbleShown;
            }

            if (!bCancelled && (bool)Settings.GetSettingsBool(null, "DeleteAfterConvertToText", null))
            {
                // Remove existing stroke control buttons and the strokes group inside the adorner
                ((InkLayer)AdornedElement).RemoveStrokeAdornerAndItsStrokes(this);
            }
            //when text recognition complete, text recognition stopped
            StrokeAdorner.textRecognitionStarted = false; 
        }

        /// <summary>
        /// Subscribed and unsubscribed together with the completion handler, but it takes no
        /// action.
        /// </summary>
        public void textRecognitionController_TextRecognitionBubbleShown()
        {

        }

        /// <summary>
        /// Only real mouse clicks can trigger text injection. The context-menu control is told
        /// about every press.
        /// </summary>
        public void GlobalMouseDown(Point pt, bool bIsActualMouseClick, bool bIsRenteMexClick = false)
        {
            if (bIsActualMouseClick)
            {
                InjectRecognizedTextOnGlobalMouseDown(pt, bIsRenteMexClick);
            }
            m_contextMenuControl.GlobalMouseDown(pt);
        }

        /// <summary>
        /// Removes the adorner and strokes first, then stops any running recognition. The event
        /// count comes from m_groups after the removal call.
        /// </summary>
        public void OnDeleteStrokes()
        {
            ClickedButtonType = StrokeControlButtonType.Delete;

            // Remove existing stroke control buttons and the strokes group inside the adorner
            ((InkLayer)AdornedElement).RemoveStrokeAdornerAndItsStrokes(this);
            //remove converting to text control toolbar
            StopRecognition();

            //log DeleteAnnotation event
            if (IntPtr.Size < 8)
            {
                UTAPI.Event myevent = new UTAPI.Event(UTEnum.Events.DeleteAnnotation, UTEnum.Methods.SB_Ink);
                myevent.push(UTEnum.Params.ContactMode, GetContactMode());
                myevent.push(UTEnum.Params.NumberOfAnnotations, GetNumberOfAnnotationsSelected().ToString());
                myevent.log();
            }
        }

        /// <summary>
        /// Converts each stroke to a WPF Stroke and saves the collection as Ink Serialized Format
        /// into memory. The bytes are loaded into a Microsoft.Ink.Ink object, whose ClipboardCopy
        /// puts them on the clipboard in every format in CopyMask. Clipboard errors are swallowed,
        /// so a failed copy neither throws nor stops the logging below.
        /// </summary>
        public void OnCopyStrokes()
        {
            ClickedButtonType = StrokeControlButtonType.Context;

            StrokeCollection strokeCollection = new StrokeCollection();
            byte[] byteStrokes;
            using (MemoryStream ms = new MemoryStream())
            {
                foreach (Group theGroup in m_groups)
                {
                    foreach (InkBase ink in theGroup.Strokes)
                    {
                        strokeCollection.Add(ink.ToStroke());
                    }
                }

                strokeCollection.Save(ms);

                byteStrokes = ms.ToArray();
            }

            Microsoft.Ink.Ink inkCopy = new Microsoft.Ink.Ink();
            inkCopy.Load(byteStrokes);

            try
            {
                inkCopy.ClipboardCopy(InkClipboardFormats.CopyMask, InkClipboardModes.Copy);
            }
            catch (System.Exception)
            {
            }

            //log CopyAnnotation event
            if (IntPtr.Size < 8)
            {
                UTAPI.Event myevent = new UTAPI.Event(UTEnum.Events.CopyAnnotation, UTEnum.Methods.SB_Ink);
                myevent.push(UTEnum.Params.ContactMode, GetContactMode());
                myevent.push(UTEnum.Params.NumberOfAnnotations, GetNumberOfAnnotationsSelected().ToString());
                myevent.log();
            }
        }

        /// <summary>
        /// Copy must run before delete, which removes the strokes. Both calls log their own events,
        /// and the final assignment replaces the Delete recorded by OnDeleteStrokes.
        /// </summary>
        public void OnCutStrokes()
        {
            OnCopyStrokes();
            OnDeleteStrokes();
            ClickedButtonType = StrokeControlButtonType.Context;
        }

        public void OnSelectAll()
        {
            ((InkLayer)AdornedElement).SelectAllStrokes();
        }

        public void OnDeselectAll()
        {
            ((InkLayer)AdornedElement).ClearSelection();
        }

        public void BeginMarqueeSelect()
        {
            ((InkLayer)AdornedElement).BeginMarqueeSelect();
        }

        //determine if button is clicked or place selected via touch or pen
        public string GetContactMode()
        {
            // The touch-off value filled in by reference is not used. Any contact type other than
            // mouse, finger or pen is reported as "Undefined".
            int last_touch_off = 0;
            DraveZo.SBSDK.InputType last_input = SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref last_touch_off);

            string ContactMode = "Undefined";
            if (last_input == DraveZo.SBSDK.InputType.SBSDK_INPUT_TYPE_MOUSE) ContactMode = "Mouse";
            else if (last_input == DraveZo.SBSDK.InputType.SBSDK_INPUT_TYPE_FINGER) ContactMode = "Finger";
            else if (last_input == DraveZo.SBSDK.InputType.SBSDK_INPUT_TYPE_PEN) ContactMode = "Pen";

            return ContactMode;
        }

        //Get number of annotations selected
        public int GetNumberOfAnnotationsSelected()
        {
            // Sums the stroke counts of all groups, so a group added twice is counted twice.
            int NumberOfAnnotationsSelected = 0;
            if (m_groups.Count > 0)
            {
                foreach (Group theGroup in m_groups)
                {
                    NumberOfAnnotationsSelected += theGroup.Strokes.Count;
                }
            }

            return NumberOfAnnotationsSelected;
        }
        #endregion

        #region context menu operations

        /// <summary>
        /// Opens the context menu from code, the same way the Context button does.
        /// </summary>
        public void ClickContextMenuHandle()
        {
            m_contextMenuControl.Button_Click(null, null);
        }

        /// <summary>
        /// Returns true for any id, so every menu command is always enabled.
        /// </summary>
        public bool CanExecuteCommand(string commandId)
        {
            //can be dynamically determined
            return true;
        }

        /// <summary>
        /// The ids must match the menu's command strings exactly. Unknown ids are ignored.
        /// </summary>
        public void ExcecuteCommand(string commandId)
        {
            switch (commandId)
            {
                case "commandCopy": 
                    OnCopyStrokes();
                    break;
                case "commandCut": 
                    OnCutStrokes();
                    break;
                case "commandDelete": 
                    OnDeleteStrokes();
                    break;
                case "commandConvertToText": 
                    OnInsertStrokesAsText(InsertAsTextOptionType.InsertAsTextFromMenu);
                    break;
                case "commandSelectAll": 
                    OnSelectAll();
                    break;
                case "commandDeselectAll": 
                    OnDeselectAll();
                    break;
                case "commandMarqueeSelect": 
                    BeginMarqueeSelect();
                    break;
            }
        }

        /// <summary>
        /// Reports whether the owning Window is topmost. The ink layer's screen origin is combined
        /// with m_rectParent scaled by the DPIUtils factors to build the area the menu must fit in.
        /// Without an adorned element, the button's bottom-left is returned unscaled.
        /// </summary>
        public Point GetTopLeftPosition(Rect btnPosition, System.Windows.Size contextMenuSize, out bool bIsParentTopmost)
        {
            bIsParentTopmost = false;
            if (this.AdornedElement != null)
            {
                Window w = this.AdornedElement.FindParent<Window>();
                if (w != null)
                {
                    bIsParentTopmost = w.Topmost;
                }

                Rect rectParentScreen =
                    new Rect(this.AdornedElement.PointToScreen(new Point(0, 0)),
                    new System.Windows.Size(
                        this.m_rectParent.Width * DPIUtils.DPIX,
                        this.m_rectParent.Height * DPIUtils.DPIY));

                return GetTopLeftPosition(btnPosition, contextMenuSize,
                    rectParentScreen);
            }
            return btnPosition.BottomLeft;
        }

        /// <summary>
        /// Puts the menu below the button and slides it left if its right edge sticks out, or pins
        /// it to the left edge if its left edge does. If its bottom sticks out, it flips above the
        /// button, and if its top then sticks out, it is pinned to the top. Example: with an area
        /// 350 tall, a button spanning 100 to 140 and a menu 300 tall, the menu would sit at 140 to
        /// 440. It flips to start at -200 and is then pinned at 0.
        /// </summary>
        private Point GetTopLeftPosition(Rect btnPosition, System.Windows.Size contextMenuSize, Rect rectParentScreen)
        {
            Rect rectMenu = new Rect(btnPosition.BottomLeft, contextMenuSize);
            if (!rectParentScreen.Contains(rectMenu))
            {
                if (rectMenu.Right > rectParentScreen.Right)
                {
                    rectMenu.Offset(rectParentScreen.Right - rectMenu.Right, 0);
                }

                if (rectMenu.Left < rectParentScreen.Left)
                {
                    rectMenu = new Rect(
                        new Point(rectParentScreen.Left, rectMenu.Top),
                        contextMenuSize);
                }

                if (rectMenu.Bottom > rectParentScreen.Bottom)
                {
                    rectMenu = new Rect(
                        new Point(rectMenu.Left, btnPosition.Top - contextMenuSize.Height),  
                        contextMenuSize);
                }

                if (rectMenu.Top < rectParentScreen.Top)
                {
                    rectMenu = new Rect(
                        new Point(rectMenu.Left, rectParentScreen.Top),
                        contextMenuSize);
                }
            }

            // Divides by the same DPIUtils factors used to scale the parent area.
            return new Point(
                rectMenu.Left / DPIUtils.DPIX,
                rectMenu.Top / DPIUtils.DPIY);
        }
        #endregion
    }
}
