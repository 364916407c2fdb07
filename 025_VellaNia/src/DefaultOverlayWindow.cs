using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using DraveZo;
using DraveZo.SBSDK;
using TorneNex;
using VellaNia.Model;

namespace VellaNia
{
    /// <summary>
    /// The acetate: a borderless transparent window over an application that hosts an InkLayer,
    /// passing calls and events on to it.
    /// </summary>
    public class DefaultOverlayWindow : Window
    {
        private const double RollUpAnimationMs = 300;

        private readonly InkLayer _inkLayer = new InkLayer();
        private readonly GenericConsumer _consumer;
        private OverlayMode _overlayMode = OverlayMode.Active;
        private MouseInteractionState _mouseInteraction;
        private double _scrollX;
        private double _scrollY;

        public event VisibleInkStateChangeHandler VisibleInkStateChanged;
        public event SendMouseLeftClickRequiredHandler SendMouseLeftClickRequired;
        public event GestureHandler Gesture;
        public event GroupCompleteIdHandler Group;
        public event StrokeHandler Stroke;
        public event BoardContactDownEventHandler BoardContactDown;
        public event BoardContactUpEventHandler BoardContactUp;

        public DefaultOverlayWindow(IToolSource toolSource, ISBSDKToolChanger toolChanger, IBoardDataSource boardDataSource = null)
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;

            _inkLayer.ToolSource = toolSource;
            _inkLayer.ToolChanger = toolChanger;
            _inkLayer.BoardDataSource = boardDataSource;
            _inkLayer.VisibleInkStateChanged += b => { if (VisibleInkStateChanged != null) VisibleInkStateChanged(b); };
            _inkLayer.SendMouseLeftClickRequired += pt => { if (SendMouseLeftClickRequired != null) SendMouseLeftClickRequired(pt); };
            _inkLayer.SingleTouchGesture += (type, ptStart, ptEnd) => { if (Gesture != null) Gesture(type, ptStart, ptEnd); };
            _inkLayer.Group += strokes => { if (Group != null) Group(strokes.Select(s => s.Id).ToList()); };
            _inkLayer.Stroke += stroke => { if (Stroke != null) Stroke(stroke); };
            Content = _inkLayer;
            MouseInteractionST = MouseInteractionState.Draw;

            // Board contacts raise BoardContactDown/Up, then go on to the ink layer.
            _consumer = new GenericConsumer(_inkLayer.Consumer,
                (hWnd, id, pt) => { if (BoardContactDown != null) BoardContactDown(); return true; },
                (hWnd, id, pt) => true,
                (hWnd, id, pt) => { if (BoardContactUp != null) BoardContactUp(); return true; });
        }

        public SBSDKConsumer EventConsumer { get { return _consumer; } }

        public IntPtr DefaultOverlayHandle { get { return new WindowInteropHelper(this).Handle; } }

        public IToolSource ToolSource { get { return _inkLayer.ToolSource; } set { _inkLayer.ToolSource = value; } }

        public ISBSDKToolChanger ToolChanger { get { return _inkLayer.ToolChanger; } set { _inkLayer.ToolChanger = value; } }

        public bool EnableFlicks { get { return _inkLayer.EnableFlicks; } set { _inkLayer.EnableFlicks = value; } }

        public string OverlayAppName { get { return _inkLayer.OverlayAppName; } set { _inkLayer.OverlayAppName = value; } }

        /// <summary>
        /// Set before Close; without it the window refuses to close.
        /// </summary>
        public bool OverlayClosing { get; set; }

        /// <summary>
        /// Draw lets the layer take the mouse everywhere; Selection lets clicks on empty parts
        /// through to the window below.
        /// </summary>
        public MouseInteractionState MouseInteractionST
        {
            get { return _mouseInteraction; }
            set
            {
                _mouseInteraction = value;
                _inkLayer.Background = value == MouseInteractionState.Draw ? new SolidColorBrush(Color.FromArgb(1, 255, 255, 255)) : null;
            }
        }

        public bool TemporarilyHide { get; set; }

        public bool TransparentNB { get; set; }

        /// <summary>
        /// False while the overlay is off, hidden for a while, or over a transparent monitor.
        /// </summary>
        public bool ShouldShow
        {
            get { return _overlayMode != OverlayMode.Disabled && _overlayMode != OverlayMode.BackgroundOnly && !TemporarilyHide && !TransparentNB; }
        }

        /// <summary>
        /// The overlay may have asked to show the window before telling it the new mode: a mode
        /// that lets it show brings it back.
        /// </summary>
        public void SetOverlayMode(OverlayMode mode)
        {
            _overlayMode = mode;
            if (IsLoaded && ShouldShow && !IsVisible)
            {
                Show();
            }
        }

        public void Configure(OverlayOptions opts)
        {
            _inkLayer.Configure(opts);
        }

        public void SetWindowPosition(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Animates the height from one value to another; the window keeps its own height after.
        /// </summary>
        public void DoRollUpAnimation(double from, double to, EventHandler completed)
        {
            DoubleAnimation animation = new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(RollUpAnimationMs)) { FillBehavior = FillBehavior.Stop };
            if (completed != null)
            {
                animation.Completed += completed;
            }
            BeginAnimation(HeightProperty, animation);
        }

        /// <summary>
        /// Shadows the ink unless the "DropShadows" setting is 0.
        /// </summary>
        public void UpdateDropShadowSetting()
        {
            object value = Settings.GetSettingValue(null, "DropShadows");
            _inkLayer.Effect = (value is int && (int)value == 0) ? null : new DropShadowEffect { ShadowDepth = 2, Opacity = 0.4 };
        }

        public bool HasVisibleInk()
        {
            return _inkLayer.HasVisibleInk;
        }

        public void AddStroke(Color color, double penWidth, bool isCalligraphic, bool isHighlighter, IEnumerable<InkPoint> inkPoints, Matrix matrix, DoubleCollection dashArray = null)
        {
            _inkLayer.AddStroke(color, penWidth, isCalligraphic, isHighlighter, inkPoints, matrix, dashArray);
        }

        public InkBase GetStroke(int strokeId)
        {
            return _inkLayer.Strokes.FirstOrDefault(s => s.Id == strokeId);
        }

        public List<int> GetAllStrokeIds()
        {
            return _inkLayer.GetStrokeList();
        }

        public int GetGroupForStroke(InkBase stroke)
        {
            return _inkLayer.GetGroupForStroke(stroke);
        }

        public void RemoveStrokes(List<int> strokeIds)
        {
            foreach (InkBase stroke in _inkLayer.Strokes.Where(s => strokeIds.Contains(s.Id)))
            {
                _inkLayer.RemoveStroke(stroke);
            }
        }

        /// <summary>
        /// The handwriting recognised in the given strokes, or null when it cannot be recognised.
        /// </summary>
        public string GetTextForStrokes(List<int> strokeIds)
        {
            try
            {
                return HWRUtils.GetInstance().RecognizeStrokes(_inkLayer.Strokes.Where(s => strokeIds.Contains(s.Id)).ToList());
            }
            catch (HWRException e)
            {
                Logger.LogException("DefaultOverlayWindow:GetTextForStrokes", e);
                return null;
            }
        }

        public void ClearAll()
        {
            _inkLayer.ClearAll();
        }

        public void ClearSelection()
        {
            _inkLayer.ClearSelection();
        }

        public void StopTextRecognition()
        {
            _inkLayer.StopTextRecognition();
        }

        public void ForceGrouping(bool forceGrouping)
        {
            _inkLayer.ForceGrouping(forceGrouping);
        }

        public void SetPointFilteringEnabled(bool enablePointFiltering)
        {
            _inkLayer.SetPointFilteringEnabled(enablePointFiltering);
        }

        public void GlobalMouseDown(Point point, bool bIsActualMouseClick = false, bool bIsRenteMexClick = false)
        {
            _inkLayer.GlobalMouseDown(point, bIsActualMouseClick, bIsRenteMexClick);
        }

        public void TransformAnnotations(Matrix mat)
        {
            _inkLayer.TransformAnnotations(mat);
        }

        /// <summary>
        /// The page scrolled to (x, y): the ink moves the other way by the change.
        /// </summary>
        public void OnScroll(float x, float y, float zoom)
        {
            _inkLayer.MoveInk(_scrollX - x, _scrollY - y);
            _scrollX = x;
            _scrollY = y;
        }

        public void OnBrowserZoomChanged(long scrollLeft, long scrollTop, long pageWidth, long pageHeight, float zoom)
        {
            _inkLayer.OnBrowserZoomChanged(scrollLeft, scrollTop, pageWidth, pageHeight);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = !OverlayClosing;
            if (OverlayClosing)
            {
                _inkLayer.Close();
            }
            base.OnClosing(e);
        }
    }
}
