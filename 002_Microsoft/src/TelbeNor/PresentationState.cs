/*
 * Tracks one running PowerPoint slide show for an overlay: it works out where the slide sits
 * inside the show window, owns the visuals and drawing state, and relays toolbar events outward as
 * its own events with itself as the sender. The constructor computes geometry before it builds the
 * visuals. Their Loaded event then places the toolbar and subscribes to toolbar events, and Reset
 * undoes that subscription and clears the drawing dictionaries so the next Loaded starts over.
 * UpdateLocation recomputes geometry when the window changes and moves the toolbar, acetate and
 * annotations by the difference. Tool changes coming from the visuals are copied onto PowerPoint's
 * own pointer type and color.
 */
using Microsoft.Office.Interop.PowerPoint;
using VelleVio.PPTToolbar;
using DraveZo;
using TorneNex;
using System;
using System.Collections.Generic;
using System.Windows;

namespace TelbeNor
{
    /// <summary>
    /// Mutable drawing state reached through the Drawing property; Reset clears both dictionaries
    /// but leaves the pointer and flag fields unchanged.
    /// </summary>
    class PresentationDrawing
    {
        internal Dictionary<int, List<ShapeLineData>> Annotations = new Dictionary<int, List<ShapeLineData>>();
        internal Dictionary<int, List<int>> SlideShapeAnimation = new Dictionary<int, List<int>>();

        internal PpSlideShowPointerType LastPointerType;
        internal int LastPointerColor;

        internal bool PPTMenuClicked;
        internal bool PendingUpdate;
    }

    class PresentationState : PPTInfoProvider
    {
        /// <summary>
        /// Determines whether the user is in reading mode.  This currently controls whether
        /// the toolbar starts in an expanded (non-reading mode) or collapsed (reading mode)
        /// state.
        /// Get or set this before calling CreateInstance or <see cref="PPTToolbarManager.CreateInstance(SlideShowWindow, bool, bool)" />.  Setting
        /// this property afterwards has no effect.
        /// </summary>
        public bool ReadingMode { get; set; }

        /// <summary>
        /// Every handler type takes the raising PresentationState first, so a subscriber shared by
        /// several states can tell which one fired.
        /// </summary>
        public delegate void PresentationStateEventHandler(PresentationState state);

        public delegate void PresentationWindowTouchHandler(PresentationState state, double x, double y);

        public delegate void ActionRequestHandler(PresentationState state, string requestType, params Object[] args);

        public delegate void PageAdvanceHandler(PresentationState state, SBSDKUtilities.SwipeData.SwipeDirection direction);

        public delegate Shape AnnotationInjectionHandler(PresentationState state, SBSDKUtilities.Line line, int slideIndex);

        public delegate void EraseAtPointHandler(PresentationState state, Point ptClient);
        public delegate void SlideChangedHandler(PresentationState state, int beforeChangeIndex);

        private PresentationGeometry _geometry;
        internal PresentationGeometry Geometry
        {
            get { return _geometry; }
        }

        /// <summary>
        /// Rect is the show area in pixels, WindowRect the full window bounds, Scale the factor
        /// from slide pixels to screen pixels, and TopLeft the offset of the fitted slide. Because
        /// this is a struct, the Geometry property hands out copies, so updates must write to
        /// _geometry directly.
        /// </summary>
        internal struct PresentationGeometry
        {
            internal Rect Rect;
            internal double Scale;
            internal Point TopLeft;
            internal Rect WindowRect;
        }

        private PresentationVisuals _visuals;
        internal PresentationVisuals Visuals
        {
            get { return _visuals; }
        }

        private PresentationDrawing _drawing;
        internal PresentationDrawing Drawing
        {
            get { return _drawing; }
        }

        /// <summary>
        /// Write-only; EraseAtPoint forwards through whatever handler was last assigned here.
        /// </summary>
        internal PresentationState.EraseAtPointHandler EraseHandler
        {
            set { _eraseHandler = value; }
        }
        private PresentationState.EraseAtPointHandler _eraseHandler;

        public bool ContextMenuShowing
        {
            get;
            set;
        }

        private Microsoft.Office.Interop.PowerPoint.Presentation _presentation;
        internal Microsoft.Office.Interop.PowerPoint.Presentation Presentation
        {
            get { return _presentation; }
        }

        private List<Stroke> _previousAnnotations;
        internal List<Stroke> PreviousAnnotations
        {
            get
            {
                return _previousAnnotations;
            }
            set
            {
                _previousAnnotations = value;
            }
        }

        private bool bVisLoaded = false; //PresentationVisuals.Loaded only fires the very first time.
                                        //To avoid creating new PPTInfoProvider per slide, we deal around this. I don't know why
                                        //it only fires once or why there's no public Unloaded or public IsLoaded to deal with this.

        internal PresentationState(SlideShowWindow slideShowWindow, bool bIsOffice2007, bool bIsOffice2013, PPTToolbarMode mode, bool readingMode, bool hasAttachedBoard)
            : base(slideShowWindow)
        {
            ReadingMode = readingMode;

            // Captured once here, so later assignments to the base SlideShowWindow property do not
            // change it.
            _presentation = slideShowWindow.Presentation;
#region cached once
            _geometry = new PresentationState.PresentationGeometry();
            _drawing = new PresentationDrawing();

            // Runs before PresentationVisuals receives this state, so Geometry.Rect is already
            // filled when Loaded positions the toolbar.
            CalculatePresentationWindowLocation();
            _visuals = new PresentationVisuals(new IntPtr(slideShowWindow.HWND), bIsOffice2007, bIsOffice2013, this, mode, readingMode, hasAttachedBoard);

            _visuals.Loaded += new EventHandler(_visuals_Loaded);
#endregion
        }

        /// <summary>
        /// Toolbar placement and event subscription run once per load cycle; the slide data refresh
        /// and the acetate handle run on every Loaded.
        /// </summary>
        void _visuals_Loaded(object sender, EventArgs e)
        {
            if (!bVisLoaded)
            {
                bVisLoaded = true;

                _visuals.SetToolBarLocation(_geometry.Rect, this.SlideShowWindow.IsFullScreen == Microsoft.Office.Core.MsoTriState.msoTrue ? true : false);

                // Guarded by bVisLoaded so that repeated Loaded events do not add duplicate
                // handlers, which would raise each relayed event more than once.
                _visuals.TBW.NextButtonClicked += new ButtonClickHandler(TBW_NextButtonClicked);
                _visuals.TBW.PreviousButtonClicked += new ButtonClickHandler(TBW_PreviousButtonClicked);
                _visuals.TBW.ActionRequested += new VelleVio.PPTToolbar.ActionRequestHandler(TBW_ActionRequested);
                _visuals.TBW.PointerButtonClicked += new ButtonClickHandler(TBW_PointerButtonClicked);
                _visuals.TBW.SlideChanged += new VelleVio.PPTToolbar.SlideChangedHandler(TBW_SlideChanged);

                _visuals.ToolChanged += _visuals_ToolChanged;
            }

            //Update slide data
            Visuals.TBW.RefreshData(true);
            // Outside the guard, so the toolbar gets the acetate handle again after each load.
            Visuals.TBW.SetAcetateHandle(Visuals.AcetateHandle);
        }

        /// <summary>
        /// Does nothing unless a load cycle is active, and clears bVisLoaded so the next Loaded
        /// subscribes again; the acetate handle is cleared before the visuals are reset.
        /// </summary>
        internal void Reset()
        {
            if (bVisLoaded)
            {
                bVisLoaded = false;

                Visuals.TBW.SetAcetateHandle(IntPtr.Zero);

                // Removing freshly created delegates works because delegates compare equal when
                // their target and method match.
                _visuals.TBW.NextButtonClicked -= new ButtonClickHandler(TBW_NextButtonClicked);
                _visuals.TBW.PreviousButtonClicked -= new ButtonClickHandler(TBW_PreviousButtonClicked);
                _visuals.TBW.ActionRequested -= new VelleVio.PPTToolbar.ActionRequestHandler(TBW_ActionRequested);
                _visuals.TBW.PointerButtonClicked -= new ButtonClickHandler(TBW_PointerButtonClicked);
                _visuals.TBW.SlideChanged -= new VelleVio.PPTToolbar.SlideChangedHandler(TBW_SlideChanged);

                _visuals.ToolChanged -= _visuals_ToolChanged;
                _visuals.Reset();

                //stale data for this slide shouldn't be kept
                Drawing.Annotations.Clear();
                Drawing.SlideShapeAnimation.Clear();
            }
        }

        internal void SetPointerActivationFirstTouchFlag(bool bIsFirstTouch)
        {
        }

#region events
        /// <summary>
        /// Each event is raised through a small wrapper that checks for null first, so raising one
        /// with no subscribers does nothing.
        /// </summary>
        internal event PresentationStateEventHandler NextButtonClicked;
        internal event PresentationStateEventHandler PreviousButtonClicked;
        internal event ActionRequestHandler ActionRequested;
        internal event PresentationStateEventHandler DismissContextMenu;
        internal event PresentationWindowTouchHandler PresentationWindowTouched;
        internal event PageAdvanceHandler OnPageAdvance;
        internal event SlideChangedHandler SlideChanged;
        internal event AnnotationInjectionHandler InjectAnnotation;
        internal event PresentationStateEventHandler CheckSlideTransition;

        void TBW_PreviousButtonClicked()
        {
            if (PreviousButtonClicked != null)
                PreviousButtonClicked(this);
        }

        void TBW_NextButtonClicked()
        {
            if (NextButtonClicked != null)
                NextButtonClicked(this);
        }

        void TBW_ActionRequested(string requestType, params Object[] args)
        {
            if (ActionRequested != null)
                ActionRequested(this, requestType, args);
        }

        internal void Handler_DismissContextMenu()
        {
            if (DismissContextMenu != null)
                DismissContextMenu(this);
        }

        void Handler_PresentationWindowTouched(double x, double y)
        {
            if (PresentationWindowTouched != null)
                PresentationWindowTouched(this, x, y);
        }

        void Handler_OnPageAdvance(SBSDKUtilities.SwipeData.SwipeDirection direction)
        {
            if (OnPageAdvance != null)
                OnPageAdvance(this, direction);
        }

        internal void Handler_ActivateSlideShow()
        {
            // Any exception from Activate is swallowed, so a failed activation leaves the caller
            // unaffected.
            try
            {
                SlideShowWindow.Activate();
            }
            catch (Exception)
            { }
        }

        void Handler_InjectAnnotation(SBSDKUtilities.Line line, int slideIndex)
        {
            if (InjectAnnotation != null)
                InjectAnnotation(this, line, slideIndex);
        }

        internal void EraseAtPoint(System.Windows.Point ptClient)
        {
            // Nothing happens until EraseHandler has been assigned.
            if (_eraseHandler != null)
                _eraseHandler(this, ptClient);
        }

        private void TBW_PointerButtonClicked()
        {
            SetPointerActivationFirstTouchFlag(true);
        }

        void TBW_SlideChanged(int beforeChangeIndex)
        {
            if (SlideChanged != null)
                SlideChanged(this, beforeChangeIndex);
        }

        internal void Handler_CheckSlideTransition()
        {
            if (CheckSlideTransition != null)
                CheckSlideTransition(this);
        }
#endregion

        void _visuals_ToolChanged(int boardId, int pointerId, InkTool tool, params SBSDKUtilities.InputType[] inputTypes)
        {
            if (_presentation != null)
            {
                // Any COM exception here is swallowed, so a failed tool change simply does not
                // reach PowerPoint.
                try
                {
                    PpSlideShowPointerType pointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
                    var toolColor = System.Windows.Media.Colors.Black;

                    switch (tool.ToolType)
                    {
                        case ToolType.EraserTool:
                            pointerType = PpSlideShowPointerType.ppSlideShowPointerEraser;
                            break;
                        case ToolType.HighlighterTool:
                            // Alpha 90 out of 255 makes the highlighter color partly transparent.
                            toolColor = System.Windows.Media.Color.FromArgb(90, tool.HighLighterColor.R, tool.HighLighterColor.G, tool.HighLighterColor.B);
                            pointerType = PpSlideShowPointerType.ppSlideShowPointerPen;
                            break;
                        case ToolType.PenTool:
                            toolColor = tool.PenColor;
                            pointerType = PpSlideShowPointerType.ppSlideShowPointerPen;
                            break;
                        case ToolType.SelectionTool:
                        // Selection and any other tool type keep the arrow pointer and the default
                        // black.
                        default:
                            break;
                    }

                    // Sets the pointer on the window reached through the presentation captured at
                    // construction.
                    _presentation.SlideShowWindow.View.PointerType = pointerType;

                    // Only pen-type pointers set a color; the eraser and arrow leave PowerPoint's
                    // previous pointer color in place.
                    if (pointerType == PpSlideShowPointerType.ppSlideShowPointerPen)
                    {
                        var textColor = System.Drawing.Color.FromArgb(toolColor.A, toolColor.R, toolColor.G, toolColor.B);
                        // ToWin32 packs only red, green and blue into a Win32 color value, so the
                        // highlighter's alpha does not reach PowerPoint.
                        _presentation.SlideShowWindow.View.PointerColor.RGB = System.Drawing.ColorTranslator.ToWin32(textColor);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the cached geometry rather than querying the window; it changes only when
        /// CalculatePresentationWindowLocation runs again.
        /// </summary>
        public override Rect GetPresentationRect()
        {
            return Geometry.Rect;
        }

        internal void UpdateLocation()
        {
            Rect lastRect = _geometry.Rect;
            // A copy of the struct taken before recalculation, since
            // CalculatePresentationWindowLocation overwrites _geometry in place.
            PresentationGeometry lastGeometry = _geometry;

            Rect rc = CalculatePresentationWindowLocation();
            _geometry.Rect = rc;
            if (Visuals.TBW.IsVisible)
            {
                if (!Geometry.Rect.IsEmpty)
                {
                    // Pixel rectangles are divided by the DPI factor before the toolbar is moved;
                    // a left edge moving from 100 to 250 at dpiX 1.5 shifts the toolbar by 250/1.5
                    // - 100/1.5 = 100.
                    Visuals.TBW.Left += (_geometry.Rect.Left / PowerPointGeometry.dpiX - lastRect.Left / PowerPointGeometry.dpiX);
                    Visuals.TBW.Top += (_geometry.Rect.Top / PowerPointGeometry.dpiY - lastRect.Top / PowerPointGeometry.dpiY);
                }
            }
            if (Visuals.Acetate.IsVisible)
            {
                if (!Geometry.Rect.IsEmpty)
                {
                    if (lastRect.Width != 0) //not first loaded
                    {
                        // Annotations are remapped from the old geometry to the new one so they
                        // keep their place on the slide.
                        Visuals.TransformAnnotationsForGeometry(lastGeometry, _geometry);
                    }
                    // The acetate is placed over the pixel rectangle converted by the DPI factor,
                    // with each value truncated to an int.
                    Visuals.Acetate.SetWindowPosition((int)(_geometry.Rect.Left / PowerPointGeometry.dpiX), (int)(_geometry.Rect.Top / PowerPointGeometry.dpiY),
                        (int)(_geometry.Rect.Width / PowerPointGeometry.dpiX), (int)(_geometry.Rect.Height / PowerPointGeometry.dpiY));
                }
            }
        }

        /// <summary>
        /// Fits the slide into the show area while keeping its aspect ratio, and records the scale
        /// and offset of the fitted slide in _geometry.
        /// </summary>
        internal Rect CalculatePresentationWindowLocation()
        {
            // X & Y locations of slide show window.
            var rc = NativeInteropHelpers.GetWindowRectEx(new IntPtr(SlideShowWindow.HWND));
            // WindowRect always keeps the full window bounds, stored before a windowed show swaps
            // rc for the client rectangle.
            _geometry.WindowRect = rc;

            // Get the client rect otherwise if its full screen the extra pixels on the bottom are included
            // This causes the toolbar to show up when the mouse hits the bottom rather than only hitting when
            // actually over the toolbar
            if (SlideShowWindow.IsFullScreen == Microsoft.Office.Core.MsoTriState.msoFalse)
                rc = NativeInteropHelpers.GetClientRectEx(new IntPtr(SlideShowWindow.HWND));

            float slideWidth = (float)PowerPointGeometry.PointsToPixelsX(SlideShowWindow.Presentation.PageSetup.SlideWidth);
            float slideHeight = (float)PowerPointGeometry.PointsToPixelsY(SlideShowWindow.Presentation.PageSetup.SlideHeight);
            float slideShowWidth = (float)rc.Width;
            float slideShowHeight = (float)rc.Height;
            float Ratio1 = slideShowHeight != 0 ? slideShowWidth / slideShowHeight : 1.0f;   // Default to 1:1 for comparisons if we didn't have a valid height to start with.
            float Ratio2 = slideHeight != 0 ? slideWidth / slideHeight : 1.0f; // Default to 1:1 for comparisons if we didn't have a valid height to start with.
            _geometry.Rect = new Rect(rc.Left, rc.Top, slideShowWidth, slideShowHeight);

            // The slide is wider than the show area, so it fills the width and is centered
            // vertically. For a 1280x720 px slide in a 1024x768 area, newWidth holds the fitted
            // height 1024 / 1.778 = 576, Scale is 576 / 720 = 0.8, and the top offset is (768 -
            // 576) / 2 = 96.
            if (Ratio2 > Ratio1)
            {
                float newWidth = Ratio2 != 0 ? slideShowWidth / Ratio2 : slideHeight;

                _geometry.Scale = (slideHeight != 0 ? newWidth / slideHeight : 1.0f);
                float newTop = (slideShowHeight - newWidth) / 2;
                _geometry.TopLeft = new Point(0, newTop);
            }
            else
            {
                // The slide is as wide as the show area or narrower, so it fills the height and is
                // centered horizontally. For a 960x720 px slide in 1920x1080, newHeight holds the
                // fitted width 1080 * 1.333 = 1440, Scale is 1440 / 960 = 1.5, and the left offset
                // is (1920 - 1440) / 2 = 240.
                float newHeight = Ratio2 != 0 ? slideShowHeight * Ratio2 : slideWidth;

                _geometry.Scale = slideWidth != 0 ? newHeight / slideWidth : 1.0f;
                float newLeft = (slideShowWidth - newHeight) / 2;
                _geometry.TopLeft = new Point(newLeft, 0);
            }
            // Returns the client rectangle for a windowed show and the window rectangle for a
            // full-screen one.
            return rc;
        }
    }
}
