/*
 * Owns a pair of windows layered over a presentation: a toolbar window, and an overlay (acetate)
 * that holds ink. Both windows report to _component_Loaded. When the overlay loads, it sets up the
 * touch helper and the gesture relay, and once both windows have loaded the Loaded event fires.
 * Pointer tool changes from the helper are marshaled onto the toolbar's dispatcher, fed to the
 * tool source and re-raised as ToolChanged. Stroke points cross between Stroke objects and the
 * overlay through the PowerPointGeometry dpi factors, and Reset tears down the helper and closes
 * both windows.
 */
using System;
using System.Windows;
using VellaNia;
using DraveZo;
using VelleVio.PPTToolbar;
using System.Collections.Generic;
using TorneNex;
using SBSDKUtilities;

namespace TelbeNor
{
    internal partial class PresentationVisuals
    {
        //We want to delay showing the acetate/ppt toolbar until they are both loaded
        internal event EventHandler Loaded
        {
            // A subscriber added after both windows have loaded would otherwise never see the
            // load, so the add accessor raises the whole event at once. Every handler already
            // attached is called again, not just the new one.
            add                                  
            {                                        
                _loadedEvent += value;               
                                                                                                             
                //Catch the case where _loadedEvent gets fired before   
                //Loaded event gets hooked up                                     
                if (_tbw != null && _bToolbarLoaded && _bAcetateLoaded)    
                {                                  
                    _loadedEvent(this, null);
                }
            }                                        
            remove                                   
            {
                _loadedEvent -= value;
            }
        }
        /// <summary>
        /// Backing delegate for Loaded, raised with null event args both here and from
        /// _component_Loaded.
        /// </summary>
        private EventHandler _loadedEvent;
        /// <summary>
        /// Serializes _component_Loaded so that setting and checking the two loaded flags happen as
        /// one step.
        /// </summary>
        private object _syncLoadedHandler = new object();
        /// <summary>
        /// Shared Loaded handler for both windows; the sender's type decides which flag is set.
        /// Loaded fires from the second of the two calls. Example: the toolbar loads first and sets
        /// only _bToolbarLoaded; the overlay then sets _bAcetateLoaded, sees both flags true and
        /// raises the event.
        /// </summary>
        private void _component_Loaded(object sender, RoutedEventArgs e)
        { 
            lock (_syncLoadedHandler)
            {
                bool bLoaded = false;
                if (sender is ToolBarWindow)
                {
                    _bToolbarLoaded = true;
                    // Fade on dismiss is switched on only after the toolbar has loaded.
                    _tbw.FadeOnDismiss = true;
                    bLoaded = _bToolbarLoaded && _bAcetateLoaded;
                }

                if (sender is DefaultOverlayWindow)
                {
                    _bAcetateLoaded = true;
                    bLoaded = _bAcetateLoaded && _bToolbarLoaded;
                    // The touch helper is created only here, so helper stays null until the
                    // overlay has loaded; the helper registers _acetate.DefaultOverlayHandle.
                    InitSBSDKForAcetate();

                    // Gestures are relayed only from this point on.
                    _acetate.Gesture += new VellaNia.GestureHandler(_acetate_Gesture);
                }

                if (bLoaded && _loadedEvent != null)
                {
                    _loadedEvent(this, null);
                }
            }
        }

        internal event VellaNia.GestureHandler Gesture;
        /// <summary>
        /// Relays overlay gestures unchanged; does nothing when there are no subscribers.
        /// </summary>
        private void _acetate_Gesture(GestureType type, Point ptStart, Point ptEnd)
        {
            if (Gesture != null)
                Gesture(type, ptStart, ptEnd);
        }

        /// <summary>
        /// Raised on the toolbar's dispatcher thread, after the tool source has taken the change.
        /// </summary>
        internal event ToolChangeEventHandler ToolChanged;

        //Toolbar we own
        private ToolBarWindow _tbw;

        //How we draw on top of the presentation
        private DefaultOverlayWindow _acetate;

        /// <summary>
        /// Passed to the overlay at construction and told of every pointer tool change.
        /// </summary>
        private PresentationToolSource _toolSource;

        //Handle for our parent
        private IntPtr _hWndParent;
        private bool _bIsOffice2007;
        private bool _bIsOffice2013;
        /// <summary>
        /// Flags; while the Minimal bit is set, the toolbar is kept hidden whatever the board
        /// state.
        /// </summary>
        private PPTToolbarMode _mode;
        private bool _readingMode;
        /// <summary>
        /// The toolbar is shown only while this is true and the Minimal bit is clear.
        /// </summary>
        private bool _hasAttachedBoard;
        /// <summary>
        /// Set by _component_Loaded; together with _bToolbarLoaded it decides when Loaded fires.
        /// </summary>
        private bool _bAcetateLoaded;
        private bool _bToolbarLoaded;

        /// <summary>
        /// Creates and shows both windows immediately; each window's Loaded handler is attached
        /// before its Show call.
        /// </summary>
        internal PresentationVisuals(IntPtr hWndParent, bool bIsOffice2007, bool bIsOffice2013, IPPTInfoProvider pptInfoProvider, PPTToolbarMode mode, bool readingMode, bool hasAttachedBoard)
        {
            _hWndParent = hWndParent;
            _bIsOffice2007 = bIsOffice2007;
            _bIsOffice2013 = bIsOffice2013;
            _mode = mode;
            _readingMode = readingMode;
            _hasAttachedBoard = hasAttachedBoard;
            // Becomes null when the provider is not a PresentationState.
            _state = pptInfoProvider as PresentationState;

            _toolSource = new PresentationToolSource();

            //Build our acetate
            _acetate = new DefaultOverlayWindow(_toolSource, null, null);
            _acetate.Loaded += new RoutedEventHandler(_component_Loaded);
            _acetate.Show();

            _tbw = new ToolBarWindow(bIsOffice2007, pptInfoProvider);

            _tbw.SetDefaultMode(mode);
            _tbw.Loaded += new RoutedEventHandler(_component_Loaded);
            _tbw.Show();

            // The toolbar is shown before this check, so it loads and counts toward Loaded even
            // when it starts hidden. It is hidden under the Minimal bit or with no attached board,
            // the same rule that HasAttachedBoard and SetToolBarLocation apply.
            if ((mode & PPTToolbarMode.Minimal) != 0 || !_hasAttachedBoard)
                _tbw.Hide();
        }

        /// <summary>
        /// Closes only windows that have loaded. The helper exists only once the overlay has
        /// loaded, so the same IsLoaded check guards ResetSBSDK. The helper is torn down and
        /// OverlayClosing is set before the overlay closes.
        /// </summary>
        internal void Reset()
        {
            if (_tbw != null && _tbw.IsLoaded)
                _tbw.Close();


            if (_acetate != null && _acetate.IsLoaded)
            {
                ResetSBSDK();
                _acetate.OverlayClosing = true;
                _acetate.Close();
            }
        }

        internal ToolBarWindow TBW
        {
            get { return _tbw; }
        }

        internal IntPtr AcetateHandle
        {
            get
            {
                // Zero when there is no overlay.
                if (_acetate == null) return IntPtr.Zero;
                return _acetate.DefaultOverlayHandle;
            }
        }

        internal DefaultOverlayWindow Acetate
        {
            get { return _acetate; }
        }

        /// <summary>
        /// Show/Hide the toolbar right of board attach state
        /// </summary>
        internal bool HasAttachedBoard
        {
            // Setter only: stores the state and shows or hides the toolbar to match, skipping Show
            // or Hide when the visibility already agrees.
            set
            {
                _hasAttachedBoard = value;

                if (TBW != null)
                {
                    if (((_mode & PPTToolbarMode.Minimal) == 0) && _hasAttachedBoard)
                    {
                        if (!TBW.IsVisible)
                            TBW.Show();
                    }
                    else
                    {
                        if (TBW.IsVisible)
                            TBW.Hide();
                    }
                }
            }
        }

        //When this component has to resize strokes
        internal void TransformAnnotationsForGeometry(PresentationState.PresentationGeometry prevGeometry, PresentationState.PresentationGeometry geo)
        {

            // Maps ink from the old slide geometry to the new one. WPF Matrix.Translate and Scale
            // append, so points are shifted to the old origin, scaled by the ratio of the scales,
            // then moved to the new top-left. Example: with old TopLeft (100,50) and scale 1, and
            // new TopLeft (0,0) and scale 2, point (110,60) becomes (10,10), then (20,20), then
            // stays (20,20).
            System.Windows.Media.Matrix mat = new System.Windows.Media.Matrix();

            //If the geometry has changed, we need to update all of the annotations in prev.Annotations to account for prev.Geometry to geo.Geometry change
            mat.Translate(-prevGeometry.TopLeft.X, -prevGeometry.TopLeft.Y);
            mat.Scale(geo.Scale / prevGeometry.Scale, geo.Scale / prevGeometry.Scale);
            mat.Translate(geo.TopLeft.X, geo.TopLeft.Y);

            Acetate.TransformAnnotations(mat);
        }

        /// <summary>
        /// Adds one Stroke to the overlay. Points go through ToInkPointsWithDivide with the dpi
        /// factors, the dash array is copied into a DoubleCollection or left null, and the identity
        /// matrix is passed.
        /// </summary>
        internal void AddStroke(Stroke stroke)
        {
            if (_acetate != null && Acetate != null)
            {
                List<Point> points = new List<Point>(stroke.Points);
                System.Windows.Media.DoubleCollection dash = null;
                if (stroke.DashArray != null)
                {
                    dash = new System.Windows.Media.DoubleCollection(stroke.DashArray);
                }
                Acetate.AddStroke(stroke.Color, stroke.StrokeWidth, false, stroke.Highlighter, points.ToInkPointsWithDivide(PowerPointGeometry.dpiX, PowerPointGeometry.dpiY), System.Windows.Media.Matrix.Identity, dash);
            }
        }

        /// <summary>
        /// Only updates the stored handle; a helper already built in InitSBSDKForAcetate keeps the
        /// windows it registered.
        /// </summary>
        internal void ResetParentWindow(IntPtr hWndParent)
        {
            _hWndParent = hWndParent;
        }

        /// <summary>
        /// Places the overlay over rect and pins the toolbar near the rect's lower-left corner,
        /// dividing every value by the dpi factors. Overlay values are truncated to int, and the
        /// 20-unit inset is added before the division. Example with dpi factors of 1: rect Left
        /// 100, Bottom 700 and a toolbar 40 high give toolbar Left 120 and Top 640. Both windows
        /// must exist.
        /// </summary>
        internal void SetToolBarLocation(System.Windows.Rect rect, bool allowInkTools)
        {
            _acetate.SetWindowPosition((int)(rect.Left / PowerPointGeometry.dpiX), (int)(rect.Top / PowerPointGeometry.dpiY), (int)(rect.Width / PowerPointGeometry.dpiX), (int)(rect.Height / PowerPointGeometry.dpiY));

            TBW.Left = (rect.Left + 20d) / PowerPointGeometry.dpiX;
            TBW.Top = (rect.Bottom - 20d) / PowerPointGeometry.dpiY - TBW.ActualHeight;
            TBW.AllowInkTools = allowInkTools;

            // When the rule fails, the toolbar keeps whatever visibility it already had.
            if ((_mode & PPTToolbarMode.Minimal) == 0 && _hasAttachedBoard)
                TBW.Show();
        }

        //Clears all ink in this overlay
        internal void ClearInk()
        {
            // No-op when there is no overlay, as in ConfigureAcetate.
            if (_acetate != null)
                _acetate.ClearAll();
        }

        internal void ConfigureAcetate(OverlayOptions opts)
        {
            if (_acetate != null)
                _acetate.Configure(opts);
        }

        //Setup this windows interop handling for PPT. (Touch registration, and registering touch shortcuts)
        private void InitSBSDKForAcetate()
        {
            // Looks for a child of the parent window with class name paneClassDC. That child is
            // registered only if found, while the overlay handle is always registered. Handlers
            // are attached before Init.
            IntPtr hWndChild = NativeInteropMethods.FindWindowEx(_hWndParent, IntPtr.Zero, "paneClassDC", null);
            helper = new PresentationSBSDKHelper(this._hWndParent);
            helper.Contact += new ProcessContactHandler(helper_Contact);

            helper.PointerTypeChanged += new ToolChangeEventHandler(helper_PointerTypeChanged);

            helper.Init();

            if (hWndChild != IntPtr.Zero)
            {
                helper.RegisterWindow(hWndChild);
            }

            helper.RegisterWindow(_acetate.DefaultOverlayHandle);
        }

        /// <summary>
        /// Requires helper, which exists only once the overlay has loaded.
        /// </summary>
        private void ResetSBSDK()
        {
            helper.Disconnect();
            helper.Close();
        }

        /// <summary>
        /// Helper callback, queued onto the toolbar's dispatcher with BeginInvoke so it returns
        /// without waiting; it is dropped when there is no toolbar. inputTypes travels as one
        /// argument.
        /// </summary>
        private void helper_PointerTypeChanged(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes )
        {
            //Fire on the PPT thread
            if (_tbw != null)
                _tbw.Dispatcher.BeginInvoke(new ToolChangeEventHandler(helper_PointerTypeChangedInv), boardId, pointerId, tool, inputTypes);
        }
        private void helper_PointerTypeChangedInv(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            // The tool source is updated before ToolChanged subscribers run, so they see the new
            // tool already applied.
            _toolSource.helper_PointerTypeChanged(boardId, pointerId, tool, inputTypes);

            if (ToolChanged != null)
                ToolChanged(boardId, pointerId, tool, inputTypes);
        }



        delegate void ContactHandlerDelegate(int hWnd, int contactId, Point pt);
        /// <summary>
        /// Built in InitSBSDKForAcetate; null until the overlay has loaded.
        /// </summary>
        private PresentationSBSDKHelper helper;


        /// <summary>
        /// Returns null with an empty id list when there is no overlay. Otherwise strokeIds holds
        /// every overlay id, but ids whose stroke is null are skipped, so the returned list can be
        /// shorter than strokeIds.
        /// </summary>
        internal List<Stroke> GetAllStrokes(out List<int> strokeIds)
        {
            List<Stroke> retStrokes = new List<Stroke>();
            if (Acetate != null)
            {
                strokeIds = Acetate.GetAllStrokeIds();
                foreach (int id in strokeIds)
                {
                    VellaNia.InkBase stroke = Acetate.GetStroke(id);
                    if (stroke != null)
                    {
                        int groupId = this.Acetate.GetGroupForStroke(stroke);
                        // Multiplied by the dpi factors, the counterpart of the division in
                        // AddStroke.
                        List<Point> points = new List<Point>(stroke.TransformedPoints.ToPointsWithMultiply(PowerPointGeometry.dpiX, PowerPointGeometry.dpiY));
                        // Opacity from 0 to 1 becomes the alpha byte; for example, 0.5 gives
                        // 127.5, which is truncated to 127.
                        System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb((byte)(stroke.Opacity * 255), stroke.Color.R, stroke.Color.G, stroke.Color.B);
                        // Only Ink strokes carry a dash list; every other stroke kind passes null.
                        var dashList = stroke is Ink ? (stroke as Ink).DashArrayList : null;

                        // The highlighter and calligraphic flags come from the stroke's runtime
                        // type.
                        retStrokes.Add(Stroke.FromData(
                            stroke.Id, // Use the id of the acetate as the id.
                            groupId, 
                            color, 
                            stroke.PenWidth,
                            stroke is Highlighter,
                            stroke is CalligraphicInk,
                            points,
                            dashList
                        ));
                    }
                }

            }
            else
            {
                strokeIds = new List<int>();
                return null;
            }
            return retStrokes;
        }

    }
}
