// Stands in for the PDF engine (pdftron): the element builder and writer of pdftron.PDF (paths with
// their graphics state, placed images) and pdftron.Common's Matrix2D. The elements become PDF content
// operators, written into the page through PDFsharp's content streams and resources.
using System.Globalization;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using pdftron.Common;

namespace pdftron.Common
{
    public class Matrix2D
    {
        public double m_a, m_b, m_c, m_d, m_h, m_v;

        public Matrix2D(double a, double b, double c, double d, double h, double v)
        {
            m_a = a; m_b = b; m_c = c; m_d = d; m_h = h; m_v = v;
        }
    }
}

namespace pdftron.PDF
{
    public class ColorSpace
    {
        internal readonly string Name;

        ColorSpace(string name) { Name = name; }

        public static ColorSpace CreateDeviceRGB() { return new ColorSpace("/DeviceRGB"); }
    }

    public class ColorPt
    {
        internal readonly double[] Components;

        public ColorPt(double x, double y, double z) { Components = new[] { x, y, z }; }
    }

    public class GState
    {
        public enum LineCap { e_round_cap = 1 }
        public enum LineJoin { e_round_join = 1 }

        internal ColorSpace StrokeColorSpace;
        internal ColorPt StrokeColor;
        internal double StrokeOpacity = 1, LineWidth = 1;
        internal LineCap Cap;
        internal LineJoin Join;

        public void SetStrokeColorSpace(ColorSpace cs) { StrokeColorSpace = cs; }
        public void SetStrokeColor(ColorPt c) { StrokeColor = c; }
        public void SetStrokeOpacity(double opacity) { StrokeOpacity = opacity; }
        public void SetLineWidth(double width) { LineWidth = width; }
        public void SetLineCap(LineCap cap) { Cap = cap; }
        public void SetLineJoin(LineJoin join) { Join = join; }
    }

    public class Element
    {
        internal readonly StringBuilder Path = new StringBuilder();
        internal Image Image;
        internal Matrix2D Matrix;
        readonly GState _gs = new GState();
        bool _fill, _stroke;

        public void SetPathFill(bool fill) { _fill = fill; }
        public void SetPathStroke(bool stroke) { _stroke = stroke; }
        public GState GetGState() { return _gs; }

        internal string PaintOperator { get { return _fill ? (_stroke ? "B" : "f") : (_stroke ? "S" : "n"); } }
    }

    public class ElementBuilder
    {
        Element _path;

        /// <summary>Drops a path begun and not ended; every element starts with the default graphics state.</summary>
        public void Reset() { _path = null; }

        public void PathBegin() { _path = new Element(); }
        public void MoveTo(double x, double y) { _path.Path.Append(ElementWriter.Num(x, y)).Append(" m\n"); }
        public void LineTo(double x, double y) { _path.Path.Append(ElementWriter.Num(x, y)).Append(" l\n"); }

        public Element PathEnd()
        {
            Element path = _path;
            _path = null;
            return path;
        }

        /// <summary>An image element; mtx maps the unit square onto the page.</summary>
        public Element CreateImage(Image img, Matrix2D mtx) { return new Element { Image = img, Matrix = mtx }; }
    }

    public class ElementWriter
    {
        PdfPage _page;
        StringBuilder _content;
        string _toUserSpace;

        internal static string Num(params double[] values)
        {
            return string.Join(" ", values.Select(v => v.ToString("0.####", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Elements are written in the page's coordinates (relative to its lower-left corner after
        /// rotation and crop, as the engine's Begin(page) does): the inverse of the page's default
        /// matrix takes them back to the content's user space.
        /// </summary>
        public void Begin(Page page)
        {
            _page = page.PdfPage;
            _content = new StringBuilder();
            Matrix2D m = page.GetDefaultMatrix();
            double det = m.m_a * m.m_d - m.m_b * m.m_c;
            _toUserSpace = Num(m.m_d / det, -m.m_b / det, -m.m_c / det, m.m_a / det,
                (m.m_c * m.m_v - m.m_d * m.m_h) / det, (m.m_b * m.m_h - m.m_a * m.m_v) / det);
        }

        public void WriteElement(Element element) { Write(element, false); }

        /// <summary>Writes the element under its own matrix.</summary>
        public void WritePlacedElement(Element element) { Write(element, true); }

        void Write(Element e, bool placed)
        {
            _content.Append("q\n");
            if (placed && e.Matrix != null)
            {
                Matrix2D m = e.Matrix;
                _content.Append(Num(m.m_a, m.m_b, m.m_c, m.m_d, m.m_h, m.m_v)).Append(" cm\n");
            }
            if (e.Image != null)
            {
                _content.Append(_page.Resources.AddImage(e.Image.PdfImage)).Append(" Do\n");
            }
            else
            {
                GState gs = e.GetGState();
                if (gs.StrokeOpacity != 1)
                {
                    var extGState = new PdfExtGState(_page.Owner) { StrokeAlpha = gs.StrokeOpacity };
                    _content.Append(_page.Resources.AddExtGState(extGState)).Append(" gs\n");
                }
                if (gs.StrokeColorSpace != null)
                    _content.Append(gs.StrokeColorSpace.Name).Append(" CS\n");
                if (gs.StrokeColor != null)
                    _content.Append(Num(gs.StrokeColor.Components)).Append(" SC\n");
                _content.Append(Num(gs.LineWidth)).Append(" w ").Append((int)gs.Cap).Append(" J ").Append((int)gs.Join).Append(" j\n");
                _content.Append(e.Path).Append(e.PaintOperator).Append('\n');
            }
            _content.Append("Q\n");
        }

        /// <summary>
        /// Appends what was written to the page's content, the page's own content kept apart in q/Q so
        /// the elements are in the page's coordinate system.
        /// </summary>
        public void End()
        {
            if (_content.Length > 0)
            {
                _content.Insert(0, "q " + _toUserSpace + " cm\n").Append("Q\n");
                if (_page.Contents.Elements.Count > 0)
                {
                    _page.Contents.PrependContent().CreateStream(Encoding.ASCII.GetBytes("q\n"));
                    _content.Insert(0, "\nQ\n");
                }
                _page.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes(_content.ToString()));
            }
            _page = null;
        }
    }
}
