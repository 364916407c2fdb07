// Stands in for the PDF engine (pdftron): pdftron.PDF's document, page, rectangle, image and
// annotation classes. The documents are PDFsharp documents; this hands the real work on to PDFsharp.
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using pdftron.Common;
using pdftron.SDF;

namespace pdftron.PDF
{
    public class PDFDoc : IDisposable
    {
        PdfDocument _pdf;
        byte[] _bytes;
        string _password;

        public PDFDoc() { _pdf = new PdfDocument(); }
        public PDFDoc(string filepath) { Load(() => File.ReadAllBytes(filepath)); }
        public PDFDoc(byte[] buf, int buf_size) { Load(() => buf.Take(buf_size).ToArray()); }

        internal PdfDocument Pdf
        {
            get { return _pdf ?? throw new PDFNetException("The document is encrypted: call InitSecurityHandler first.", null); }
        }

        void Load(Func<byte[]> read)
        {
            try
            {
                _bytes = read();
                Open();
            }
            catch (Exception e)
            {
                throw new PDFNetException(e.Message, e);
            }
        }

        /// <summary>
        /// Reads _bytes, asking for no password.
        /// </summary>
        void Open()
        {
            _pdf = PdfReader.Open(new MemoryStream(_bytes), PdfDocumentOpenMode.Modify, a => a.Abort = true);
            if (_pdf == null)
                Import(a => a.Abort = true);
        }

        /// <summary>
        /// PDFsharp modifies a protected document only with its owner password, so one opened with the
        /// user password has its pages imported into a new document, saved again with that password.
        /// </summary>
        void Import(PdfPasswordProvider ask)
        {
            PdfDocument src = PdfReader.Open(new MemoryStream(_bytes), _password, PdfDocumentOpenMode.Import, ask);
            if (src == null)
                return;
            _pdf = new PdfDocument();
            foreach (PdfPage page in src.Pages)
                _pdf.AddPage(page);
            if (!string.IsNullOrEmpty(_password))
                _pdf.SecuritySettings.UserPassword = _password;
        }

        /// <summary>
        /// Asks the security handler registered for the document's /Filter for the password until it opens,
        /// telling the handler of each wrong one. False when the handler gives up or none is registered.
        /// </summary>
        public bool InitSecurityHandler()
        {
            if (_pdf != null)
                return true;
            // The encryption dictionary is never compressed; its own sub-dictionaries (/CF) are dropped.
            string text = Encoding.ASCII.GetString(_bytes);
            Match enc = Regex.Match(text, @"/Encrypt\s*(\d+)\s+(\d+)\s+R");
            string dict = Regex.Match(text, @"(?<!\d)" + enc.Groups[1].Value + @"\s+" + enc.Groups[2].Value + @"\s+obj\s*<<(.*?)>>\s*endobj", RegexOptions.Singleline).Groups[1].Value;
            dict = Regex.Replace(Regex.Replace(dict, "<<[^<>]*>>", ""), "<<[^<>]*>>", "");
            string filter = Regex.Match(dict, @"/Filter\s*/(\w+)").Groups[1].Value;
            int length, v;
            int.TryParse(Regex.Match(dict, @"/Length\s+(\d+)").Groups[1].Value, out length);
            int.TryParse(Regex.Match(dict, @"/V\s+(\d+)").Groups[1].Value, out v);

            SecurityHandler handler = null;
            Import(a =>
            {
                if (handler == null)
                    handler = SecurityManagerSingleton.Instance().Create(filter, length == 0 ? 40 : length, v);
                else
                    handler.AuthorizeFailed();
                a.Abort = handler == null || !handler.GetAuthorizationData(SecurityHandler.Permission.e_doc_open);
                _password = a.Password = (handler as StdSecurityHandler)?.Password;
            });
            return _pdf != null;
        }

        public int GetPageCount() { return Pdf.PageCount; }

        /// <summary>The page numbered from 1, or null when there is none.</summary>
        public Page GetPage(int page_num)
        {
            return page_num >= 1 && page_num <= Pdf.PageCount ? new Page(Pdf.Pages[page_num - 1]) : null;
        }

        /// <summary>A new letter-sized page, not yet in the page sequence.</summary>
        public Page PageCreate()
        {
            var page = new PdfPage(Pdf);
            page.MediaBox = new PdfRectangle(new XPoint(0, 0), new XPoint(612, 792));
            return new Page(page);
        }

        public void PagePushBack(Page page) { Pdf.Pages.Add(page.PdfPage); }

        public void Lock() { Monitor.Enter(this); }
        public void Unlock() { Monitor.Exit(this); }

        public void Save(string path, SDFDoc.SaveOptions flags) { File.WriteAllBytes(path, Save(flags)); }

        /// <summary>PDFsharp saves a document once, so the saved bytes are read back as the document.</summary>
        public byte[] Save(SDFDoc.SaveOptions flags)
        {
            var ms = new MemoryStream();
            Pdf.Save(ms, false);
            _bytes = ms.ToArray();
            Open();
            return _bytes;
        }

        public void Dispose() { _pdf?.Dispose(); }
    }

    public class Page
    {
        internal readonly PdfPage PdfPage;

        internal Page(PdfPage page) { PdfPage = page; }

        internal Rect GetCropBox() { return new Rect(PdfPage.EffectiveCropBoxReadOnly); }
        internal int Rotation { get { return (PdfPage.Rotate % 360 + 360) % 360; } }

        /// <summary>Maps the page's user space to the rotated crop box, origin at its bottom left.</summary>
        public Matrix2D GetDefaultMatrix()
        {
            Rect c = GetCropBox();
            switch (Rotation)
            {
                case 90: return new Matrix2D(0, -1, 1, 0, -c.y1, c.x2);
                case 180: return new Matrix2D(-1, 0, 0, -1, c.x2, c.y2);
                case 270: return new Matrix2D(0, 1, -1, 0, c.y2, -c.x1);
                default: return new Matrix2D(1, 0, 0, 1, -c.x1, -c.y1);
            }
        }

        public void SetCropBox(Rect box) { PdfPage.CropBox = box.ToPdf(); }
        public void SetMediaBox(Rect box) { PdfPage.MediaBox = box.ToPdf(); }

        public int GetNumAnnots() { return PdfPage.Annotations.Count; }
        public Annot GetAnnot(int index) { return new Annot(PdfPage.Annotations[index]); }
    }

    public class Rect
    {
        public double x1, y1, x2, y2;

        public Rect() { }
        public Rect(double x1, double y1, double x2, double y2) { this.x1 = x1; this.y1 = y1; this.x2 = x2; this.y2 = y2; }
        internal Rect(PdfRectangle r) : this(Math.Min(r.X1, r.X2), Math.Min(r.Y1, r.Y2), Math.Max(r.X1, r.X2), Math.Max(r.Y1, r.Y2)) { }

        public double Width() { return x2 - x1; }
        public double Height() { return y2 - y1; }
        public bool Contains(double x, double y) { return x >= x1 && x <= x2 && y >= y1 && y <= y2; }

        internal PdfRectangle ToPdf() { return new PdfRectangle(new XPoint(x1, y1), new XPoint(x2, y2)); }
    }

    public class Image
    {
        internal readonly PdfImage PdfImage;
        readonly int _width, _height;

        Image(PdfImage image, int width, int height) { PdfImage = image; _width = width; _height = height; }

        /// <summary>
        /// The image file embedded in the document. PDFsharp reads JPEG, PNG and BMP; any other
        /// image (GIF, TIFF) is handed on as PNG.
        /// </summary>
        public static Image Create(PDFDoc doc, string filename)
        {
            XImage image;
            using (System.Drawing.Image picture = System.Drawing.Image.FromFile(filename))
            {
                if (new[] { ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Bmp }.Contains(picture.RawFormat))
                    image = XImage.FromFile(filename);
                else
                {
                    MemoryStream png = new MemoryStream();
                    picture.Save(png, ImageFormat.Png);
                    png.Position = 0;
                    image = XImage.FromStream(png);
                }
            }
            return new Image(new PdfImage(doc.Pdf, image), image.PixelWidth, image.PixelHeight);
        }

        public int GetImageWidth() { return _width; }
        public int GetImageHeight() { return _height; }
    }

    public class Annot
    {
        public enum Type { e_Unknown, e_FileAttachment }

        internal readonly PdfAnnotation PdfAnnot;

        internal Annot(PdfAnnotation annot) { PdfAnnot = annot; }

        public bool IsValid() { return PdfAnnot != null; }

        public new Type GetType()
        {
            return PdfAnnot.Elements.GetName("/Subtype") == "/FileAttachment" ? Type.e_FileAttachment : Type.e_Unknown;
        }

        public Rect GetRect() { return new Rect(PdfAnnot.Rectangle); }
    }

    public class FileSpec
    {
        internal readonly PdfDictionary Dict;
        readonly string _path;

        /// <summary>A file specification: a string, or a dictionary with /UF or /F (and /EF for the embedded file).</summary>
        internal FileSpec(PdfItem spec)
        {
            Dict = spec as PdfDictionary;
            _path = Dict == null ? (spec as PdfString)?.Value : Dict.Elements.GetString(Dict.Elements.ContainsKey("/UF") ? "/UF" : "/F");
        }

        public string GetFilePath() { return _path; }
    }
}

namespace pdftron.PDF.Annots
{
    public class FileAttachment : Annot
    {
        public FileAttachment(Annot annot) : base(annot.PdfAnnot) { }

        public FileSpec GetFileSpec()
        {
            PdfItem spec = PdfAnnot.Elements["/FS"];
            spec = spec is PdfReference r ? r.Value : spec;
            return spec == null ? null : new FileSpec(spec);
        }

        /// <summary>Writes the embedded file to save_as; false when the attachment embeds none.</summary>
        public bool Export(string save_as)
        {
            PdfDictionary file = GetFileSpec()?.Dict?.Elements.GetDictionary("/EF")?.Elements.GetDictionary("/F");
            if (file?.Stream == null)
                return false;
            File.WriteAllBytes(save_as, file.Stream.UnfilteredValue);
            return true;
        }
    }
}
