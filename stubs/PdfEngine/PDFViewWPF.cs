// Stands in for the PDF engine's (pdftron) WPF viewer control. It renders no page content: it keeps the
// document, layout mode, zoom, scroll, current page and view rotation state it is given, lays the pages out (drawn as white sheets),
// converts between screen and page points and raises CurrentPageNumberChanged / CurrentZoomChanged
// whenever the current page, page count or zoom changes. The document itself is PDFDoc (PDFsharp).
// Kept in its own file: the other classes of this assembly load without WPF (Mono).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using pdftron.Common;
using WRect = System.Windows.Rect;

namespace pdftron.PDF
{
    public class PDFViewWPF : ContentControl
    {
        public enum PagePresentationMode { e_single_page, e_single_continuous, e_facing_continuous }
        public enum PageViewMode { e_fit_page, e_fit_width, e_zoom }

        public delegate void CurrentPageNumberChangedHandler(PDFViewWPF viewer, int currentPage, int totalPages);
        public delegate void CurrentZoomChangedHandler(PDFViewWPF viewer);

        public event CurrentPageNumberChangedHandler CurrentPageNumberChanged;
        public event CurrentZoomChangedHandler CurrentZoomChanged;

        const double Gap = 10;   // around and between the pages, in screen units
        readonly Canvas _canvas = new Canvas { Background = Brushes.Transparent };
        Brush _background = Brushes.Gray;
        PDFDoc _doc;
        PagePresentationMode _presentation = PagePresentationMode.e_single_continuous;
        PageViewMode _viewMode = PageViewMode.e_fit_width;
        WRect[] _pages = new WRect[0];   // each page's area on the canvas (Empty: not shown)
        double _zoom = 1, _h, _v;
        int _page, _rotation;   // _rotation: the view's quarter turns clockwise
        int _raisedPage, _raisedCount;
        double _raisedZoom = 1;

        public PDFViewWPF()
        {
            Content = _canvas;
            ClipToBounds = true;
            UpdatePageLayout();
        }

        public PDFDoc GetDoc() { return _doc; }

        public void SetDoc(PDFDoc doc)
        {
            _doc = doc;
            _page = doc.GetPageCount() > 0 ? 1 : 0;
            _h = _v = 0;
            UpdatePageLayout();
        }

        public void CloseDoc()
        {
            _doc = null;
            _page = 0;
            UpdatePageLayout();
        }

        /// <summary>The canvas over the pages, in document coordinates (screen point plus scroll position).</summary>
        public Canvas GetCanvas() { return _canvas; }

        public void SetBackgroundColor(Color color)
        {
            _background = new SolidColorBrush(color);
            InvalidateVisual();
        }

        public void SetPagePresentationMode(PagePresentationMode mode)
        {
            _presentation = mode;
            UpdatePageLayout();
        }

        public void SetPageViewMode(PageViewMode mode)
        {
            _viewMode = mode;
            UpdatePageLayout();
        }

        public double GetZoom() { return _zoom; }

        /// <summary>Sets the zoom (1 = one screen unit per point) and leaves the fit modes.</summary>
        public void SetZoom(double zoom)
        {
            _h *= zoom / _zoom;
            _v *= zoom / _zoom;
            _zoom = zoom;
            _viewMode = PageViewMode.e_zoom;
            UpdatePageLayout();
        }

        public double GetHScrollPos() { return _h; }
        public double GetVScrollPos() { return _v; }

        public void SetHScrollPos(double pos)
        {
            _h = pos;
            Scroll();
        }

        public void SetVScrollPos(double pos)
        {
            _v = pos;
            Scroll();
        }

        /// <summary>Redraws after the document changed (its page boxes may have).</summary>
        public void Update() { UpdatePageLayout(); }

        /// <summary>Lays the pages out in rows (two a row when facing) and applies the fit modes.</summary>
        public void UpdatePageLayout()
        {
            int count = _doc == null ? 0 : _doc.GetPageCount();
            int perRow = PerRow;
            var sizes = new Size[count];
            double rowWidth = 0, rowHeight = 0;
            for (int i = 0; i < count; i++)
            {
                Page page = _doc.GetPage(i + 1);
                Rect box = page.GetCropBox();
                sizes[i] = (page.Rotation / 90 + _rotation) % 2 == 0 ? new Size(box.Width(), box.Height()) : new Size(box.Height(), box.Width());
                if (i % perRow == 0)
                    rowWidth = Math.Max(rowWidth, sizes[i].Width + (i + 1 < count && perRow == 2 ? sizes[i + 1].Width + Gap : 0));
                rowHeight = Math.Max(rowHeight, sizes[i].Height);
            }
            if (_viewMode != PageViewMode.e_zoom && count > 0)
            {
                double fit = (ActualWidth - 2 * Gap) / rowWidth;
                if (_viewMode == PageViewMode.e_fit_page)
                    fit = Math.Min(fit, (ActualHeight - 2 * Gap) / rowHeight);
                if (fit > 0)
                    _zoom = fit;
            }

            _pages = new WRect[count];
            double width = Math.Max(ActualWidth, rowWidth * _zoom + 2 * Gap), y = Gap;
            for (int i = 0; i < count; i += perRow)
            {
                int last = Math.Min(i + perRow, count) - 1;
                bool shown = _presentation != PagePresentationMode.e_single_page || i + 1 == _page;
                double w = -Gap, h = 0;
                for (int j = i; j <= last; j++)
                {
                    w += sizes[j].Width * _zoom + Gap;
                    h = Math.Max(h, sizes[j].Height * _zoom);
                }
                double x = (width - w) / 2;
                for (int j = i; j <= last; j++)
                {
                    _pages[j] = shown ? new WRect(x, y, sizes[j].Width * _zoom, sizes[j].Height * _zoom) : WRect.Empty;
                    x += sizes[j].Width * _zoom + Gap;
                }
                if (shown)
                    y += h + Gap;
            }
            _canvas.Width = width;
            _canvas.Height = Math.Max(ActualHeight, y);
            Scroll();
        }

        /// <summary>Keeps the scroll position in range, moves the canvas and finds the current page.</summary>
        void Scroll()
        {
            _h = Math.Max(0, Math.Min(_h, _canvas.Width - ActualWidth));
            _v = Math.Max(0, Math.Min(_v, _canvas.Height - ActualHeight));
            _canvas.RenderTransform = new TranslateTransform(-_h, -_v);
            if (_presentation != PagePresentationMode.e_single_page && _pages.Length > 0)
            {
                // The first page reaching past the middle of the view.
                _page = _pages.Length;
                for (int i = _pages.Length - 1; i >= 0; i--)
                    if (_pages[i].Bottom + Gap >= _v + ActualHeight / 2)
                        _page = i + 1;
            }
            InvalidateVisual();

            int count = _pages.Length;
            if (_page != _raisedPage || count != _raisedCount)
            {
                _raisedPage = _page;
                _raisedCount = count;
                CurrentPageNumberChanged?.Invoke(this, _page, count);
            }
            if (_zoom != _raisedZoom)
            {
                _raisedZoom = _zoom;
                CurrentZoomChanged?.Invoke(this);
            }
        }

        public int GetCurrentPage() { return _page; }

        /// <summary>Shows the page: alone in single page mode, else scrolled to the top of the view.</summary>
        public bool SetCurrentPage(int page_num)
        {
            if (page_num < 1 || page_num > _pages.Length)
                return false;
            if (_presentation == PagePresentationMode.e_single_page)
            {
                _page = page_num;
                _v = 0;
                UpdatePageLayout();
            }
            else
            {
                _v = _pages[page_num - 1].Y - Gap;
                Scroll();
            }
            return true;
        }

        /// <summary>The next or previous page, or row of two when facing.</summary>
        public bool GotoNextPage() { return SetCurrentPage(_page + PerRow); }
        public bool GotoPreviousPage() { return SetCurrentPage(Math.Max(1, _page - PerRow)); }

        int PerRow { get { return _presentation == PagePresentationMode.e_facing_continuous ? 2 : 1; } }

        public void RotateClockwise() { Rotate(1); }
        public void RotateCounterClockwise() { Rotate(3); }

        void Rotate(int quarters)
        {
            _rotation = (_rotation + quarters) % 4;
            UpdatePageLayout();
        }

        /// <summary>The page under the screen point, or -1.</summary>
        public int GetPageNumberFromScreenPt(double x, double y)
        {
            for (int i = 0; i < _pages.Length; i++)
                if (_pages[i].Contains(x + _h, y + _v))
                    return i + 1;
            return -1;
        }

        /// <summary>From the screen to the page's user space (PDF points).</summary>
        public void ConvScreenPtToPagePt(ref double x, ref double y, int page_num)
        {
            WRect r = _pages[page_num - 1];
            Matrix m = DefaultMatrix(page_num);
            m.Invert();
            Point p = m.Transform(new Point((x + _h - r.X) / _zoom, (r.Bottom - y - _v) / _zoom));
            x = p.X;
            y = p.Y;
        }

        /// <summary>From the page's user space (PDF points) to the screen.</summary>
        public void ConvPagePtToScreenPt(ref double x, ref double y, int page_num)
        {
            WRect r = _pages[page_num - 1];
            Point p = DefaultMatrix(page_num).Transform(new Point(x, y));
            x = r.X + p.X * _zoom - _h;
            y = r.Bottom - p.Y * _zoom - _v;
        }

        Matrix DefaultMatrix(int page_num)
        {
            Page page = _doc.GetPage(page_num);
            Matrix2D m = page.GetDefaultMatrix();
            var matrix = new Matrix(m.m_a, m.m_b, m.m_c, m.m_d, m.m_h, m.m_v);
            // Each quarter turn of the view maps (x, y) in the turned box of width w to (y, w - x).
            Rect box = page.GetCropBox();
            double w = page.Rotation % 180 == 0 ? box.Width() : box.Height(), h = box.Width() + box.Height() - w;
            for (int i = 0; i < _rotation; i++)
            {
                matrix.Append(new Matrix(0, -1, 1, 0, 0, w));
                double t = w;
                w = h;
                h = t;
            }
            return matrix;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdatePageLayout();
        }

        /// <summary>The wheel scrolls; with Ctrl it zooms.</summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                SetZoom(_zoom * (e.Delta > 0 ? 1.25 : 0.8));
            else
                SetVScrollPos(_v - e.Delta);
            e.Handled = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(_background, null, new WRect(RenderSize));
            foreach (WRect page in _pages)
                if (!page.IsEmpty)
                    dc.DrawRectangle(Brushes.White, null, new WRect(page.X - _h, page.Y - _v, page.Width, page.Height));
        }
    }
}
