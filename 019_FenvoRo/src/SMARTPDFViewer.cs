/*
 * Displays a PDF (or a single image wrapped into a one-page PDF) in a WPF view and lets mouse and
 * stylus input draw or erase freehand ink that is kept per page and written into the document on
 * save. Each press looks up a tool in InputTypeToolMapping and sets the annotation type. Down,
 * move and up events are then routed to pen or eraser routines keyed by a pointer id: 0 for the
 * mouse, the stylus device id otherwise. Per-pointer dictionaries track which page each stroke
 * started on and whether it is still active, so several contacts can draw at once. Zoom changes
 * are measured against the previous zoom, and the ink overlays are redrawn by that ratio. In
 * pointer mode, drags become scroll offsets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using pdftron.Common;
using pdftron.PDF;
using pdftron.PDF.Annots;
using pdftron.SDF;
using VellaNia;
using DraveZo;
using DraveZo.SBSDK;
using InputType = DraveZo.SBSDK.InputType;
using ViewerSBSDKUtilities;
using Point = System.Windows.Point;

namespace FenvoRo
{
    /// <summary>
    /// Raised through OnPageChange whenever the base view reports a new current page, passing its
    /// page number and the page count unchanged.
    /// </summary>
    public delegate void PageChangeHandler(int currentPage, int totalPages);
    /// <summary>
    /// Receives the value of GetZoom, a factor; the mouse-wheel code multiplies it by 100 to get a
    /// percentage.
    /// </summary>
    public delegate void ZoomChangeHandler(double zoom);

    /// <summary>
    /// Extends the base PDF view with document open and save, an ink layer held in
    /// _freehand_markup, and input handling that decides whether mouse or stylus events draw,
    /// erase, scroll by drag, or go on to the base view.
    /// </summary>
    internal class SMARTPDFViewer : PDFViewWPF
    {
        /// <summary>
        /// Picks which routine DoAnnotationDown, Move and Up call; Pointer calls none of them. The
        /// mouse and stylus press handlers overwrite it on every press from the mapped tool.
        /// </summary>
        private AnnotType _annotationType = AnnotType.Pointer;
        public AnnotType AnnotationType
        {
            get { return _annotationType; }
            set { _annotationType = value; }
        }

        public int EraserSize { get; set; }

        public Color PenColor { get; set; }

        public int PenWidth { get; set; }

        /// <summary>
        /// Must be filled before the first press: the mouse handler indexes InputType.Software and
        /// the stylus handler indexes the detected input type directly, so a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<InputType, ViewerInkTool> InputTypeToolMapping { get; set; }

        public event PageChangeHandler OnPageChange;
        public event ZoomChangeHandler OnZoomChange;
        /// <summary>
        /// Raised with code 2 when a file could not be opened while read access looks granted, and
        /// with code 3 for security-handler failures, denied read access or any other exception
        /// while opening.
        /// </summary>
        public event ErrorHandler OnLibraryError;

        /// <summary>
        /// Document currently shown and the one SaveDocumentAs and CreateTempPDFDoc read from; it
        /// is null before the first successful open and after a failed one.
        /// </summary>
        private PDFDoc m_pdfdoc;
        private string m_openedFilename;
        /// <summary>
        /// Pointer id to the page its current pen stroke started on; moves that land on any other
        /// page are dropped, so a stroke never spans pages.
        /// </summary>
        private readonly Dictionary<int, int> _cur_pen_page = new Dictionary<int, int>();
        /// <summary>
        /// Pointer id to true between a pen down that reached a page and the matching pen up; moves
        /// and ups for pointers without true are ignored.
        /// </summary>
        private readonly Dictionary<int, bool> _is_start_ink = new Dictionary<int, bool>();
        /// <summary>
        /// Pointer id to true while that pointer is erasing; set only when the pressed page already
        /// has strokes.
        /// </summary>
        private readonly Dictionary<int, bool> _is_erasing = new Dictionary<int, bool>();
        /// <summary>
        /// Page number (boxed int) to the FreeHandAnnot holding that page's ink. It is created on
        /// the first pen down and set to null by SaveDocumentAs after the ink has been written into
        /// the pages.
        /// </summary>
        public Hashtable _freehand_markup;
        private HashSet<InkBase> _modifiedStrokes = new HashSet<InkBase>();
        /// <summary>
        /// One page for all erasing pointers, overwritten by every eraser down, so a second eraser
        /// contact moves the page the first one erases on.
        /// </summary>
        protected int _cur_erasing_page;
        /// <summary>
        /// One adorner per erasing pointer id, drawing the eraser outline at the screen point; it
        /// is added on eraser down and removed on eraser up.
        /// </summary>
        private Dictionary<int, EraserAdorner> _eraserAdorners = new Dictionary<int, EraserAdorner>();
        /// <summary>
        /// Supplies pen colour, pen width and eraser width for new strokes; it is replaced from
        /// InputTypeToolMapping on every press or by SBSDKConnector_SBToolChange.
        /// </summary>
        private ViewerInkTool currentTool;
        /// <summary>
        /// Zoom seen by the last AdjustZoomChange; it stays 0 until the first call, which makes the
        /// first ratio 1.
        /// </summary>
        private double previousZoom;
        private bool _bMouseIsDrawing;
        private bool _bIsDragging;
        private Point _lastPoint;
        private bool _bStylusIsDrawing;

        /// <summary>
        /// Registers MySecurityHandler.Create as the factory for the "Standard" security handler
        /// before any document opens. It also forwards the base page and zoom events to this
        /// class's own handlers.
        /// </summary>
        public SMARTPDFViewer()
        {
            var handler = new CreateDelegate(MySecurityHandler.Create);
            SecurityManagerSingleton.Instance().RegisterSecurityHandler("Standard", new SecurityDescriptor("Standard Security", handler));

            CurrentPageNumberChanged += SMARTPDFViewer_CurrentPageNumberChanged;
            CurrentZoomChanged += SMARTPDFViewer_CurrentZoomChanged;

            currentTool = new ViewerInkTool();
        }

        /// <summary>
        /// Disposes the shown document, then tries the file as a PDF and, if that throws, as an
        /// image. Returns true only when the document is set in the view; every failure path raises
        /// OnLibraryError and returns false.
        /// </summary>
        public bool OpenDocument(string filename)
        {
            try
            {
                // The old document is detached from the view with CloseDoc before Dispose, so the
                // view never holds a disposed document.
                PDFDoc doc = GetDoc();
                if (doc != null)
                {
                    CloseDoc();
                    doc.Dispose();
                }

                try
                {
                    // Returns a new PDFDoc object on success or raises exception on failure
                    m_pdfdoc = new pdftron.PDF.PDFDoc(filename);
                }
                catch (Exception)
                {
                    // Try converting into a PDF file
                    m_pdfdoc = OpenImage(filename);
                    // Both the PDF and the image attempts failed, so the file's access rules pick
                    // the error code: 3 when a rule denies read, 2 otherwise.
                    if (m_pdfdoc == null)
                    {
                        if (!IsReadPermissionGranted(filename))
                        {
                            OnLibraryError?.Invoke(3, "Security error with file: " + filename);
                        }
                        else
                        {
                            OnLibraryError?.Invoke(2, "Failed to open: " + filename);
                        }
                        return false;
                    }
                }

                // Initialize the security handler, in case the PDF is encrypted.
                if (!m_pdfdoc.InitSecurityHandler())
                {
                    if (OnLibraryError != null)
                        OnLibraryError?.Invoke(3, "Security error with file: " + filename);
                    return false;
                }

                // Every document starts in continuous single-page scrolling, fitted to width.
                SetPagePresentationMode(PagePresentationMode.e_single_continuous);
                SetPageViewMode(PageViewMode.e_fit_width);
                // Set the underlying canvas color to Gray
                SetBackgroundColor(Colors.Gray);

                // Documents of more than 2000 pages switch to showing one page at a time; exactly
                // 2000 stays continuous.
                if (m_pdfdoc.GetPageCount() > 2000)
                {
                    SetPagePresentationMode(PagePresentationMode.e_single_page);
                }

                // Set doc to display it on the viewer.
                SetDoc(m_pdfdoc);

                // The file name is recorded only once the document is set in the view.
                m_openedFilename = filename;
            }
            catch (Exception)
            {
                // Any other failure, including in the security or layout calls, is reported as
                // code 3 and leaves no current document.
                m_pdfdoc = null;
                if (OnLibraryError != null)
                    OnLibraryError?.Invoke(3, "Security error with file: " + filename);
                return false;
            }
            
            // Refresh the zoom percentage which needs to be refreshed after the PDFDoc is set in the viewer
            Dispatcher.BeginInvoke(new CurrentZoomChangedHandler(SMARTPDFViewer_CurrentZoomChanged), this);
            return true;
        }

        /// <summary>
        /// Builds a one-page PDF holding the image scaled to fit a letter-size page. Returns null
        /// if the file cannot be read as an image or any other step throws.
        /// </summary>
        public PDFDoc OpenImage(string filename)
        {
            try
            {
                var new_doc = new PDFDoc();                
                var builder = new ElementBuilder();
                var writer = new ElementWriter();

                Page page = new_doc.PageCreate();
                writer.Begin(page);

                pdftron.PDF.Image image = pdftron.PDF.Image.Create(new_doc, filename);

                pdftron.PDF.Rect imageRect = new pdftron.PDF.Rect(0, 0, image.GetImageWidth(), image.GetImageHeight());
                pdftron.PDF.Rect pageRect = new pdftron.PDF.Rect();

                // Letter size paper - 8.5 x 11 inches @ 72 dpi
                double ScalingFactor = (imageRect.Height() / imageRect.Width() > 1) ? (imageRect.Height() / 792.0) : (imageRect.Width() / 612.0);
                // Taller-than-wide images get a height of 792 points, all others a width of 612.
                // For example, 1700x2200 gives a factor of 2200/792 ≈ 2.778 and a 612x792 page;
                // 3000x2000 gives 3000/612 ≈ 4.902 and a 612x408 page; a square image takes the
                // width branch.
                pageRect.x2 = imageRect.x2 / ScalingFactor;
                pageRect.y2 = imageRect.y2 / ScalingFactor;
                page.SetCropBox(pageRect);
                page.SetMediaBox(pageRect);

                // Truncated to whole points for the placement matrix, so a 612x550.8 page gets a
                // 612x550 image, at most a point short.
                var image_width_in_points = (int)pageRect.Width();
                var image_height_in_points = (int)pageRect.Height();

                int x_offset = 0;
                int y_offset = 0;

                // Scales the unit-square image to the page size and places it at the page origin
                // with no offset.
                pdftron.PDF.Element element = builder.CreateImage(image, new Matrix2D(image_width_in_points, 0, 0, image_height_in_points, x_offset, y_offset));
                writer.WritePlacedElement(element);
                writer.End();

                // The page is appended only after the writer has ended, so the image content is
                // complete when it joins the document.
                new_doc.PagePushBack(page);
                Dispatcher.BeginInvoke(new CurrentZoomChangedHandler(SMARTPDFViewer_CurrentZoomChanged), this);
                return new_doc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes all pending ink into the document's pages and saves to the given path while the
        /// document is locked. Returns false without a document or when writing or saving throws;
        /// the lock is released on both paths.
        /// </summary>
        public bool SaveDocumentAs(string filename)
        {
            if (m_pdfdoc == null)
                return false;

            // Lock the document before a write operation.
            // The use of document locking is optional while in UI thread
            m_pdfdoc.Lock();

            try
            {
                // Each table key is a page number; ink on a page number the document no longer
                // returns is skipped.
                if (_freehand_markup != null)
                {
                    foreach (DictionaryEntry pair in _freehand_markup)
                    {
                        var pageNum = (int)pair.Key;
                        var page = m_pdfdoc.GetPage(pageNum);
                        if (page != null)
                        {
                            var annot = (FreeHandAnnot)pair.Value;
                            annot.WriteAnnotsToPDFPage(this, page, true);
                        }
                    }
                    // Once written into the pages, the ink table is dropped so the strokes are not
                    // written twice, and later dirty checks see no pending ink.
                    _freehand_markup = null;
                    Update(); //refresh, to redraw updated annotations
                }
                
                // Saves with unused objects removed.
                m_pdfdoc.Save(filename, SDFDoc.SaveOptions.e_remove_unused);
            }
            catch (Exception)
            {
                m_pdfdoc.Unlock();
                return false;
            }

            // It is important to unlock m_pdfdoc.
            m_pdfdoc.Unlock();

            return true;
        }

        /// <summary>
        /// Saves a copy of the current document, with the pending ink written into the copy's
        /// pages, to fileName and returns that copy unlocked. The shown document and
        /// _freehand_markup are left unchanged. Returns null when there is no document or any step
        /// fails.
        /// </summary>
        public PDFDoc CreateTempPDFDoc(string fileName)
        {
            var saveToDirectlyInstead = false;

            PDFDoc temp_doc = null;
            
            // Perform any extra transforms before saving, like adding annots
            if (m_pdfdoc == null)
                return null;

            byte[] ms = null;

            try
            {
                // An in-memory save is tried first; if it throws, the document is saved straight
                // to fileName and reopened from there instead.
                ms = m_pdfdoc.Save(SDFDoc.SaveOptions.e_remove_unused);
            }
            catch (Exception)
            {
                saveToDirectlyInstead = true;
            }

            if (saveToDirectlyInstead)
            {
                try
                {
                    // Failures here are swallowed and leave temp_doc null, which returns null
                    // below.
                    m_pdfdoc.Save(fileName, SDFDoc.SaveOptions.e_remove_unused);
                    temp_doc = new PDFDoc(fileName);
                }
                catch (Exception)
                {
                }
            }
            else if (ms != null)
            {
                // Count() on the byte array is its length, so the copy is read from the whole
                // buffer.
                temp_doc = new PDFDoc(ms, ms.Count());
            }

            if (temp_doc == null)
                return null;

            //lock the document
            temp_doc.Lock();

            // Add any annotations and make the edits permanent
            try
            {
                if (_freehand_markup != null)
                {
                    foreach (DictionaryEntry pair in _freehand_markup)
                    {
                        var pageNum = (int)pair.Key;
                        Page page = temp_doc.GetPage(pageNum);
                        if (page != null)
                        {
                            var annot = (FreeHandAnnot)pair.Value;
                            // Passes false where SaveDocumentAs passes true for the same page
                            // write.
                            annot.WriteAnnotsToPDFPage(this, page, false);
                        }
                    }
                }
                
                // Overwrites fileName with the annotated copy, including when the fallback path
                // created it unannotated.
                temp_doc.Save(fileName, SDFDoc.SaveOptions.e_remove_unused);
            }
            catch (Exception)
            {
                temp_doc.Unlock();
                return null;
            }

            // It is important to unlock temp_doc.
            temp_doc.Unlock();

            return temp_doc;
        }

        /// <summary>
        /// Ink is cleared before the view drops the document, so no strokes from it remain on the
        /// canvas.
        /// </summary>
        public void CloseDocument()
        {
            ResetDocumentInk();
            // Clear document currently being displayed in the viewer
            CloseDoc();
        }

        /// <summary>
        /// Returns false only when an explicit or inherited access rule that covers Read is a Deny
        /// rule. If the access control list cannot be read at all, it returns true, which leads to
        /// error code 2 in OpenDocument.
        /// </summary>
        private bool IsReadPermissionGranted(string filename)
        {
            var permission = true;
            FileSecurity fileSecurity;

            try
            {
                fileSecurity = File.GetAccessControl(filename);
            }
            catch (Exception)
            {
                return permission;
            }

            var accessRules = fileSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));
            foreach (FileSystemAccessRule rule in accessRules)
            {
                if (rule != null)
                {
                    // HasFlag needs every bit of FileSystemRights.Read, so a deny rule covering
                    // only part of the read rights does not count.
                    if ((rule.FileSystemRights.HasFlag(FileSystemRights.Read)))
                    {
                        if (rule.AccessControlType == AccessControlType.Deny)
                        {
                            // It shows it is denied
                            permission = false;
                            break;
                        }
                    }
                }
            }

            return permission;
        }

        /// <summary>
        /// After a size change, the zoom ratio is rechecked so the ink overlays follow any zoom
        /// change the new size brings.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            AdjustZoomChange();
        }

        /// <summary>
        /// The base handler applies the wheel zoom first; the result is then checked as a
        /// percentage. Below 1 percent it is set to 0.01, any other disallowed value to 40, both
        /// through the SetZoom override, which schedules the zoom refresh. Allowed values refresh
        /// and notify right away.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            
            if (!DaltaTor.AllowedZoom(GetZoom() * 100))
            {
                if (GetZoom() * 100 < 1)
                {
                    SetZoom(0.01);
                }
                else
                {
                    SetZoom(40);
                }
            }
            else
            {
                // Refresh the zoom percentage which needs to be refreshed
                Dispatcher.BeginInvoke(new CurrentZoomChangedHandler(SMARTPDFViewer_CurrentZoomChanged), this);

                if (OnZoomChange != null)
                    OnZoomChange(GetZoom());
            }
        }

        /// <summary>
        /// Forwards the base view's page change to OnPageChange subscribers.
        /// </summary>
        private void SMARTPDFViewer_CurrentPageNumberChanged(PDFViewWPF viewer, int currentPage, int totalPages)
        {
            if (OnPageChange != null)
                OnPageChange?.Invoke(currentPage, totalPages);
        }

        /// <summary>
        /// Declared with new, so only calls made through this class run it and schedule the zoom
        /// refresh; calls through a base-typed reference skip both.
        /// </summary>
        public new void SetZoom(double zoom)
        {
            base.SetZoom(zoom);

            // Refresh the zoom percentage which needs to be refreshed
            Dispatcher.BeginInvoke(new CurrentZoomChangedHandler(SMARTPDFViewer_CurrentZoomChanged), this);
        }

        /// <summary>
        /// Redraws the ink by the ratio of the new zoom to the last one and always raises
        /// OnZoomChange. For example, 1.0 then 1.5 gives RedrawAnnotations(1.5) and stores 1.5. An
        /// unchanged zoom, or the first call with previousZoom 0, gives ratio 1 and no redraw
        /// unless redrawAnyway is set.
        /// </summary>
        private void AdjustZoomChange(bool redrawAnyway = false)
        {
            double zoom = GetZoom();

            double zoomRatio = 1;
            if (previousZoom != 0)
            {
                zoomRatio = zoom / previousZoom;
            }

            if (OnZoomChange != null)
                OnZoomChange(zoom);

            if (zoomRatio != 1 || redrawAnyway)
            {
                RedrawAnnotations(zoomRatio);
            }

            previousZoom = zoom;
        }

        /// <summary>
        /// Every base zoom change goes through the same ratio bookkeeping.
        /// </summary>
        private void SMARTPDFViewer_CurrentZoomChanged(PDFViewWPF viewer)
        {
            AdjustZoomChange();
        }

        /// <summary>
        /// Values other than FIT_PAGE and FIT_WIDTH fall back to fit page. The layout is updated
        /// before AdjustZoomChange so the zoom is read after the mode change.
        /// </summary>
        public void ZoomFit(ViewMode viewMode)
        {
            PageViewMode mode = PageViewMode.e_fit_page;
            switch (viewMode)
            {
                case ViewMode.FIT_PAGE:
                    mode = PageViewMode.e_fit_page;
                    break;
                case ViewMode.FIT_WIDTH:
                    mode = PageViewMode.e_fit_width;
                    break;
            }

            SetPageViewMode(mode);
            UpdatePageLayout();
            AdjustZoomChange();
        }

        /// <summary>
        /// The redraw is forced because switching between facing and single pages can move page
        /// positions while leaving the zoom, and so the ratio, at 1.
        /// </summary>
        public void ZoomSetFacing(bool bSetFacing)
        {
            SetPagePresentationMode(bSetFacing ? PagePresentationMode.e_facing_continuous : PagePresentationMode.e_single_continuous);
            UpdatePageLayout();
            AdjustZoomChange(true);
        }

        /// <summary>
        /// The next mouse or stylus press replaces both the tool and the type from
        /// InputTypeToolMapping.
        /// </summary>
        public void SBSDKConnector_SBToolChange(AnnotType annotType, ViewerInkTool tool)
        {
            currentTool = tool;
            AnnotationType = annotType;
        }

        /// <summary>
        /// Only Pen and Eraser do anything; the same dispatch is repeated for move and up below.
        /// </summary>
        public void DoAnnotationDown(int pointId, double x, double y)
        {
            switch (_annotationType)
            {
                case AnnotType.Pen:
                case AnnotType.Eraser:
                    if (_annotationType == AnnotType.Pen)
                    {
                        DoPenDown(pointId, x, y);
                    }
                    else if (_annotationType == AnnotType.Eraser)
                    {
                        DoEraserDown(pointId, x, y);
                    }
                    break;
            }
        }

        public void DoAnnotationMove(int pointId, double x, double y)
        {
            switch (_annotationType)
            {
                case AnnotType.Pen:
                case AnnotType.Eraser:
                    if (_annotationType == AnnotType.Pen)
                    {
                        DoPenMove(pointId, x, y);
                    }
                    else if (_annotationType == AnnotType.Eraser)
                    {
                        DoEraserMove(pointId, x, y);
                    }
                    break;
            }
        }

        public void DoAnnotationUp(int pointId, double x, double y)
        {
            switch (_annotationType)
            {
                case AnnotType.Pen:
                case AnnotType.Eraser:
                    if (_annotationType == AnnotType.Pen)
                    {
                        DoPenUp(pointId, x, y);
                    }
                    else if (_annotationType == AnnotType.Eraser)
                    {
                        DoEraserUp(pointId, x, y);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts a stroke for this pointer on the page under the screen point, ignoring points
        /// that are off any page. The page's FreeHandAnnot is created on first use. Each point is
        /// stored twice: as a canvas point (screen plus scroll offset) for the live ink, and as a
        /// page point for writing into the PDF. originalStrokeId is handed to AddStroke, -1 by
        /// default.
        /// </summary>
        public void DoPenDown(int pointId, double x, double y, int originalStrokeId = -1)
        {
            if (_annotationType != AnnotType.Pen)
            {
                return;
            }

            int nPageNumber = GetPageNumberFromScreenPt(x, y);
            if (nPageNumber < 1)
            {
                return;
            }

            if (_cur_pen_page.ContainsKey(pointId))
            {
                _cur_pen_page[pointId] = nPageNumber;
            }
            else
            {
                _cur_pen_page.Add(pointId, nPageNumber);
            }

            if (_freehand_markup == null)
            {
                _freehand_markup = new Hashtable();
            }

            FreeHandAnnot freehand;

            if (!_freehand_markup.ContainsKey(nPageNumber))
            {
                freehand = new FreeHandAnnot(GetCanvas());
                _freehand_markup.Add(nPageNumber, freehand);
            }
            else
            {
                freehand = (FreeHandAnnot)_freehand_markup[nPageNumber];
            }

            // A down without a matching up would leave an old active stroke on this pointer, so it
            // is dropped before the new one is registered.
            freehand.RemoveActiveStroke(pointId);
            var stroke = new AnnotStroke(currentTool.PenColor, currentTool.PenWidth);
            stroke.PhysicalPenWidth = currentTool.PenWidth;
            freehand.AddStroke(stroke, originalStrokeId);
            freehand.AddActiveStroke(pointId, stroke);
            freehand.PageNum = nPageNumber;
            
            stroke.InkComponent.AddToCanvas(GetCanvas());
            // Adding the scroll offsets places the ink in canvas space, so it stays with the page
            // content when the view scrolls.
            stroke.InkComponent.AddPoint(new VellaNia.Model.InkPoint(x + GetHScrollPos(), y + GetVScrollPos()));

            // The canvas point is taken first because this call overwrites x and y by reference
            // with page coordinates.
            ConvScreenPtToPagePt(ref x, ref y, nPageNumber);
            stroke.AddPagePoint(new Point(x, y));

            if (_is_start_ink.ContainsKey(pointId))
            {
                _is_start_ink[pointId] = true;
            }
            else
            {
                _is_start_ink.Add(pointId, true);
            }
        }

        /// <summary>
        /// Adds a point to the pointer's active stroke only while its pen is down and the point is
        /// over the page the stroke began on. Points off any page or on another page are dropped,
        /// and the stroke resumes if the pointer comes back to its page.
        /// </summary>
        public void DoPenMove(int pointId, double x, double y)
        {
            bool tmpIsStartInk = false;
            if (!_is_start_ink.TryGetValue(pointId, out tmpIsStartInk) || !tmpIsStartInk)
            {
                return;
            }

            int nPageNumber = GetPageNumberFromScreenPt(x, y);
            if (nPageNumber < 1)
            {
                return;
            }

            int nCurPageNumber = 0;
            // Without a recorded page, the page under the point is adopted as the stroke's page.
            if (!_cur_pen_page.TryGetValue(pointId, out nCurPageNumber) || nCurPageNumber < 1)
            {
                _cur_pen_page.Add(pointId, nPageNumber);
                nCurPageNumber = nPageNumber;
            }

            if (nCurPageNumber != nPageNumber)
            {
                return;
            }

            FreeHandAnnot freehand = null;
            if (_freehand_markup != null && _freehand_markup.ContainsKey(nCurPageNumber))
            {
                freehand = (FreeHandAnnot)_freehand_markup[nCurPageNumber];
            }

            if (freehand != null)
            {
                var stroke = freehand.GetActiveStroke(pointId);
                if (stroke != null)
                {
                    // The ink is re-added to the canvas only when AddPoint accepts the point; the
                    // page point is stored either way.
                    bool success = stroke.InkComponent.AddPoint(new VellaNia.Model.InkPoint(x + GetHScrollPos(), y + GetVScrollPos()));
                    if (success)
                    {
                        stroke.InkComponent.AddToCanvas(GetCanvas());
                    }
                    
                    ConvScreenPtToPagePt(ref x, ref y, nCurPageNumber);
                    stroke.AddPagePoint(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// Clears the pen-down flag first, so later moves for this pointer are ignored even when
        /// this returns early. A lift over the stroke's own page adds the final point in both
        /// coordinate spaces and completes the stroke. A lift off any page, or on another page,
        /// finishes the stroke without that point.
        /// </summary>
        public void DoPenUp(int pointId, double x, double y)
        {
            bool tmpIsStartInk = false;
            if (_is_start_ink.TryGetValue(pointId, out tmpIsStartInk) && tmpIsStartInk != false)
            {
                _is_start_ink[pointId] = false;
            }
            else
            {
                return;
            }

            // This may be below 1 when lifted off a page; it is checked only after the stroke's
            // own annotation is found, so the stroke can still be finished.
            int nPageNumber = GetPageNumberFromScreenPt(x, y);

            int nCurPageNumber = 0;
            if (!_cur_pen_page.TryGetValue(pointId, out nCurPageNumber) || nCurPageNumber < 1)
            {
                // This really should not be possible but just in case
                if (nPageNumber < 1)
                {
                    Trace.WriteLine(pointId, "SMARTPDFViewCtrl::DoPenUp - Fatal Error: No pointPenPage");
                    return;
                }
                else
                {
                    _cur_pen_page.Add(pointId, nPageNumber);
                    nCurPageNumber = nPageNumber;
                }
            }
            
            FreeHandAnnot freehand = null;
            if (_freehand_markup != null && _freehand_markup.ContainsKey(nCurPageNumber))
            {
                freehand = (FreeHandAnnot)_freehand_markup[nCurPageNumber];
            }

            if (nPageNumber < 1)
            {
                if (freehand != null)
                {
                    FinishCurrentStrokeWithUnusual(freehand, pointId);
                }
                return;
            }

            if (nCurPageNumber != nPageNumber)
            {
                if (freehand != null)
                {
                    FinishCurrentStrokeWithUnusual(freehand, pointId);
                }
                return;
            }

            if (freehand != null)
            {
                var stroke = freehand.GetActiveStroke(pointId);

                if (stroke != null)
                {
                    var inkPoint = new VellaNia.Model.InkPoint(x + GetHScrollPos(), y + GetVScrollPos());
                    stroke.InkComponent.AddPoint(inkPoint);
                    stroke.InkComponent.CompleteStroke(inkPoint);

                    ConvScreenPtToPagePt(ref x, ref y, nPageNumber);
                    stroke.AddPagePoint(new Point(x, y));
                    freehand.RemoveActiveStroke(pointId);
                }
            }
        }

        /// <summary>
        /// The active entry is removed before completing, so the pointer gives up the stroke even
        /// when no stroke was found.
        /// </summary>
        private void FinishCurrentStrokeWithUnusual(FreeHandAnnot annot, int pointId)
        {
            if (annot != null)
            {
                var stroke = annot.GetActiveStroke(pointId);
                annot.RemoveActiveStroke(pointId);

                if (stroke != null)
                {
                    stroke.CompleteCurrentStroke();
                }
            }
        }

        /// <summary>
        /// Starts erasing only when the pressed page already has strokes; otherwise no erasing flag
        /// is set, and moves and ups for this pointer do nothing. The shared erasing page is
        /// updated even on those early returns.
        /// </summary>
        public void DoEraserDown(int pointId, double x, double y)
        {
            if (_annotationType != AnnotType.Eraser)
            {
                return;
            }

            _cur_erasing_page = GetPageNumberFromScreenPt(x, y);
            if (_cur_erasing_page < 1)
            {
                return;
            }

            if (_freehand_markup != null && _freehand_markup.ContainsKey(_cur_erasing_page))
            {
                var freehand = (FreeHandAnnot)_freehand_markup[_cur_erasing_page];
                if (!freehand.HasStrokes())
                {
                    return;
                }

                if (_is_erasing.ContainsKey(pointId))
                {
                    _is_erasing[pointId] = true;
                }
                else
                {
                    _is_erasing.Add(pointId, true);
                }

                EraserAdorner eraserAdorner;
                if (_eraserAdorners.ContainsKey(pointId))
                {
                    eraserAdorner = _eraserAdorners[pointId];
                }
                else
                {
                    // The adorner is kept out of hit testing so it never takes the input meant for
                    // the view. It is stored for the pointer even when there is no adorner layer
                    // to show it in.
                    eraserAdorner = new EraserAdorner(this, pointId);
                    eraserAdorner.IsHitTestVisible = false;
                    eraserAdorner.EraserWidth = currentTool.EraserWidth;

                    AdornerLayer myAdornerLayer = AdornerLayer.GetAdornerLayer(this);
                    if (myAdornerLayer != null)
                    {
                        myAdornerLayer.Add(eraserAdorner);
                    }

                    _eraserAdorners.Add(pointId, eraserAdorner);
                }
                // The adorner uses the raw screen point, while the erase hit test below uses
                // canvas coordinates, screen plus scroll offset.
                eraserAdorner.CurrentPoint = new Point(x, y);

                var p = new Point(x + GetHScrollPos(), y + GetVScrollPos());
                // The tool's eraser width is truncated to a whole number before it is passed on.
                var erasedInkComponent = freehand.StartErasing(p, (int)currentTool.EraserWidth);
                if (erasedInkComponent != null)
                {
                    freehand.UpdateInkDislayElememts(erasedInkComponent);
                    freehand.AddToModifiedStrokes(erasedInkComponent);
                }
            }
        }

        /// <summary>
        /// Continues erasing only while this pointer is erasing, over the shared erasing page, and
        /// with an adorner registered for it. Elements changed by the eraser are redrawn and
        /// recorded as modified.
        /// </summary>
        public void DoEraserMove(int pointId, double x, double y)
        {
            bool tmpIsErasing = false;
            if (!_is_erasing.TryGetValue(pointId, out tmpIsErasing) || !tmpIsErasing)
            {
                return;
            }

            int nPageNumber = GetPageNumberFromScreenPt(x, y);
            if (_cur_erasing_page != nPageNumber)
            {
                return;
            }

            if (_freehand_markup != null && _freehand_markup.ContainsKey(_cur_erasing_page))
            {
                FreeHandAnnot freehand = (FreeHandAnnot)_freehand_markup[_cur_erasing_page];
                if (freehand.HasStrokes())
                {
                    if (_eraserAdorners.ContainsKey(pointId))
                    {
                        EraserAdorner eraserAdorner = _eraserAdorners[pointId];
                        var myAdornerLayer = AdornerLayer.GetAdornerLayer(this);
                        if (eraserAdorner != null && myAdornerLayer != null)
                        {
                            eraserAdorner.CurrentPoint = new Point(x, y);
                            myAdornerLayer.Update(this);
                        }

                        List<InkBase> erasedInkComponent = freehand.ContinueErasing(new Point(x + GetHScrollPos(), y + GetVScrollPos()));
                        if (erasedInkComponent != null)
                        {
                            freehand.UpdateInkDislayElememts(erasedInkComponent);
                            freehand.AddToModifiedStrokes(erasedInkComponent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the erasing flag and removes this pointer's adorner, then ends erasing on the
        /// shared page without checking the page under the lift point. When the page still has
        /// strokes, the erased parts are recorded, then the ink is split and converted.
        /// </summary>
        public void DoEraserUp(int pointId, double x, double y)
        {
            bool tmpIsErasing = false;
            if (_is_erasing.TryGetValue(pointId, out tmpIsErasing) && tmpIsErasing != false)
            {
                _is_erasing[pointId] = false;
            }
            else
            {
                return;
            }

            if (_eraserAdorners.ContainsKey(pointId))
            {
                Adorner eraserAdorner = _eraserAdorners[pointId];
                AdornerLayer myAdornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (myAdornerLayer != null && eraserAdorner != null)
                {
                    myAdornerLayer.Remove(eraserAdorner);
                }
                _eraserAdorners.Remove(pointId);
            }

            if (_freehand_markup != null && _freehand_markup.ContainsKey(_cur_erasing_page))
            {
                FreeHandAnnot freehand = (FreeHandAnnot)_freehand_markup[_cur_erasing_page];

                if (freehand.HasStrokes())
                {
                    List<InkBase> erasedInkComponent = freehand.EndErasing(new Point(x + GetHScrollPos(), y + GetVScrollPos()));
                    if (erasedInkComponent != null)
                    {
                        freehand.AddToModifiedStrokes(erasedInkComponent);
                    }
                    freehand.SplitInkAnnotations();
                    freehand.ConvertInkStrokesToAnnostrokes(this);
                }
            }
        }
        
        /// <summary>
        /// Receives the zoom ratio from AdjustZoomChange rather than an absolute zoom, and hands it
        /// to every page's annotation with its page number.
        /// </summary>
        public void RedrawAnnotations(double zoom)
        {
            if (_freehand_markup == null)
            {
                return;
            }

            foreach (DictionaryEntry pair in _freehand_markup)
            {
                var pageNum = (int)pair.Key;
                var annot = (FreeHandAnnot)pair.Value;

                annot.DrawAnnots(this, pageNum, zoom);
            }
        }

        /// <summary>
        /// Clears the drawing of each page that has strokes, then empties the table; the table
        /// object itself is kept, not nulled.
        /// </summary>
        public void ResetDocumentInk()
        {
            if (_freehand_markup != null && _freehand_markup.Count > 0)
            {
                foreach (DictionaryEntry pair in _freehand_markup)
                {
                    var annot = (FreeHandAnnot)pair.Value;
                    if (annot != null && annot.HasStrokes())
                    {
                        annot.CleanAllDrawing();
                    }
                }

                _freehand_markup.Clear();
            }
        }

        /// <summary>
        /// True only with an open, non-empty document and at least one page whose ink still has
        /// strokes. After SaveDocumentAs the table is null, so this returns false until new ink is
        /// drawn.
        /// </summary>
        public bool IsDocumentDirtyDueToAnnotation()
        {
            if (m_pdfdoc == null || m_pdfdoc.GetPageCount() == 0 || _freehand_markup == null)
            {
                return false;
            }

            foreach (DictionaryEntry pair in _freehand_markup)
            {
                var annot = (FreeHandAnnot)pair.Value;
                if (annot != null && annot.HasStrokes())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Opens a file attachment whose rectangle contains the double-clicked point, after
        /// converting it to page coordinates. The embedded file name is exported into the temporary
        /// folder and started with the shell. Any failure, refusal or missing name breaks out of
        /// the loop, so later overlapping attachments are not tried.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            Point point = e.MouseDevice.GetPosition(this);
            double x = point.X;
            double y = point.Y;
            int pageNumber = GetPageNumberFromScreenPt(x, y);
            if (pageNumber < 1)
            {
                return;
            }

            ConvScreenPtToPagePt(ref x, ref y, pageNumber);

            Page page = GetDoc().GetPage(pageNumber);

            if (page == null)
            {
                return;
            }

            // Loop through the fields on the page
            int numAnnots = page.GetNumAnnots();
            for (int i = 0; i < numAnnots; ++i)
            {
                Annot current = page.GetAnnot(i);

                if (!current.IsValid())
                    continue;
                if (current.GetType() != Annot.Type.e_FileAttachment)
                    continue;

                pdftron.PDF.Rect rAnnot = current.GetRect();
                if (rAnnot.Contains(x, y))
                {
                    try
                    {
                        var fileAttachmentAnnot = new FileAttachment(current);
                        FileSpec fileSpec = fileAttachmentAnnot.GetFileSpec();
                        if (fileSpec == null)
                            break;
                        string strPath = fileSpec.GetFilePath();
                        string strFileName = Path.GetFileName(strPath);
                        if (String.IsNullOrEmpty(strFileName))
                            break;


                        var ext = Path.GetExtension(strPath);

                        // Don't execute .exes
                        if (ext.ToLower() == ".exe" || ext.ToLower() == ".bat")
                            break;

                        var tempPath = Path.GetTempPath();
                        // Only the file-name part of the stored path is kept, so the export always
                        // lands directly in the temporary folder.
                        var attachmentPath = Path.Combine(tempPath, strFileName); //strFileName includes extension                        

                        bool exported = fileAttachmentAnnot.Export(attachmentPath); // Save the file attachment to disk
                        if (!exported)
                            break;

                        // Open the attachment
                        Process.Start(attachmentPath);
                    }
                    catch (PDFNetException)
                    {
                        break;
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A null StylusDevice means genuine mouse input; mouse events promoted from a stylus carry
        /// one and are left to the stylus handlers. The real mouse always uses the Software tool
        /// and captures the mouse while drawing or dragging, so moves and the release still arrive
        /// outside the control. The base handler runs only when handled is true, meaning this code
        /// did not consume the event.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            bool handled = false;

            _bMouseIsDrawing = false;
            if (e.StylusDevice == null)
            {
                currentTool = InputTypeToolMapping[InputType.Software];
                switch (currentTool.ToolType)
                {
                    case ToolType.Pen:
                    case ToolType.HighlightPen:
                        _annotationType = AnnotType.Pen;
                        break;
                    case ToolType.Eraser:
                        _annotationType = AnnotType.Eraser;
                        break;
                    case ToolType.Pointer:
                        _annotationType = AnnotType.Pointer;
                        break;
                }

                Point point = e.MouseDevice.GetPosition(this);
                int pageNumber = GetPageNumberFromScreenPt(point.X, point.Y);
                // Page 0 passes this check but is below the pen and eraser routines' threshold of
                // 1, so drawing mode and capture start while no stroke is created.
                if (pageNumber >= 0)
                {
                    switch (_annotationType)
                    {
                        case AnnotType.Eraser:
                        case AnnotType.Pen:
                            _bMouseIsDrawing = true;
                            
                            DoAnnotationDown(0, point.X, point.Y);
                            CaptureMouse();
                            break;
                        default:
                            if (_annotationType == AnnotType.Pointer)
                            {
                                DraggingStart(point);
                                CaptureMouse();
                            }
                            else
                            {
                                handled = true;
                            }
                            break;
                    }
                }
                else
                {
                    handled = true;
                }
            }
            else
            {
                //We want to exclude other touches e.g. body touch
                InputType inputType = HIDHelper.GetInputTypeFromMouseEventArgs(e);

                // Promoted stylus presses reach the base view only in pointer mode; other promoted
                // input, such as touch, is dropped.
                if (inputType == InputType.Stylus || inputType == InputType.Eraser)
                {
                    if (_annotationType == AnnotType.Pointer)
                    {
                        handled = true;
                    }
                }
            }

            if (handled)
            {
                base.OnMouseLeftButtonDown(e);
            }
        }

        /// <summary>
        /// Mouse moves feed the active drawing (pointer id 0) or the drag scroll; otherwise they,
        /// and promoted stylus moves in pointer mode, go on to the base view.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool handled = false;

            if (e.StylusDevice == null)
            {
                Point point = e.MouseDevice.GetPosition(this);

                if (_bMouseIsDrawing && (_annotationType == AnnotType.Eraser || _annotationType == AnnotType.Pen))
                {
                    DoAnnotationMove(0, point.X, point.Y);
                    e.Handled = true;
                }
                else if (_bIsDragging)
                {
                    DraggingMove(point);
                    e.Handled = true;
                }
                else
                {
                    handled = true;
                }
            }
            else
            {
                InputType inputType = HIDHelper.GetInputTypeFromMouseEventArgs(e);

                if (inputType == InputType.Stylus || inputType == InputType.Eraser)
                {
                    if (_annotationType == AnnotType.Pointer)
                    {
                        handled = true;
                    }
                }
            }

            if (handled)
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Ends the mouse stroke or drag and releases capture; events consumed here never reach the
        /// base view.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            bool handled = false;

            if (e.StylusDevice == null)
            {
                if (_bMouseIsDrawing && (_annotationType == AnnotType.Eraser || _annotationType == AnnotType.Pen))
                {
                    Point point = e.MouseDevice.GetPosition(this);
                    DoAnnotationUp(0, point.X, point.Y);
                    _bMouseIsDrawing = false;
                    ReleaseMouseCapture();
                }
                else if (_bIsDragging)
                {
                    DraggingEnd();
                    ReleaseMouseCapture();
                }
                else
                {
                    handled = true;
                }
            }
            else
            {
                InputType inputType = HIDHelper.GetInputTypeFromMouseEventArgs(e);

                if (inputType == InputType.Stylus || inputType == InputType.Eraser)
                {
                    if (_annotationType == AnnotType.Pointer)
                    {
                        handled = true;
                    }
                }
            }

            if (handled)
            {
                base.OnMouseLeftButtonUp(e);
            }
        }

        /// <summary>
        /// A corner eraser forces erase mode but keeps the previous currentTool, so its eraser
        /// width comes from the last mapped tool. Each down carries a batch of points: the first
        /// starts the stroke or drag, the rest are replayed as moves. The base handler always runs,
        /// after the event is marked handled when drawing starts.
        /// </summary>
        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            InputType inputType = HIDHelper.GetInputTypeFromStylusDown(e);

            if (inputType == InputType.CornerEraser)
            {
                _annotationType = AnnotType.Eraser;
            }
            else
            {
                currentTool = InputTypeToolMapping[inputType];
                switch (currentTool.ToolType)
                {
                    case ToolType.Pen:
                        _annotationType = AnnotType.Pen;
                        break;
                    case ToolType.Eraser:
                        _annotationType = AnnotType.Eraser;
                        break;
                    case ToolType.HighlightPen:
                        _annotationType = AnnotType.Pen;
                        break;
                    case ToolType.Pointer:
                        _annotationType = AnnotType.Pointer;
                        break;
                }
            }

            StylusPointCollection stylusPoints = e.GetStylusPoints(this);
            int count = stylusPoints != null ? stylusPoints.Count : 0;
            if (count > 0)
            {
                if (_annotationType == AnnotType.Pen || _annotationType == AnnotType.Eraser)
                {
                    // Drawing starts only when the first point hits the view's canvas or an ink
                    // path, so presses on other elements do not draw.
                    if (HitPDFViewerCanvas(stylusPoints[0].ToPoint()))
                    {
                        StylusPoint stylusPoint = stylusPoints[0];
                        Point point = stylusPoint.ToPoint();
                        DoAnnotationDown(e.StylusDevice.Id, point.X, point.Y);
                        for (int i = 1; i < count; ++i)
                        {
                            StylusPoint stylusPoint1 = stylusPoints[i];
                            point = stylusPoint1.ToPoint();
                            DoAnnotationMove(e.StylusDevice.Id, point.X, point.Y);
                        }

                        _bStylusIsDrawing = true;
                        e.Handled = true;  // To prevent page scrolling
                    }
                }
                else if (_annotationType == AnnotType.Pointer && inputType == InputType.Stylus)
                {
                    StylusPoint stylusPoint = stylusPoints[0];
                    Point p = stylusPoint.ToPoint();
                    if (HitPDFViewerCanvas(p))
                    {
                        DraggingStart(p);
                        for (int i = 1; i < count; ++i)
                        {
                            p = stylusPoints[i].ToPoint();
                            DraggingMove(p);
                        }
                    }
                }
            }

            base.OnStylusDown(e);
        }

        /// <summary>
        /// Replays every point in the batch as a move for this stylus id, either as drawing or as
        /// drag scrolling. Marking the event handled keeps the base view from scrolling the page.
        /// </summary>
        protected override void OnStylusMove(StylusEventArgs e)
        {
            StylusPointCollection stylusPoints = e.GetStylusPoints(this);
            int count = stylusPoints != null ? stylusPoints.Count : 0;
            if (count > 0)
            {
                if (_bStylusIsDrawing && (_annotationType == AnnotType.Pen || _annotationType == AnnotType.Eraser))
                {
                    foreach (StylusPoint stylusPoint in stylusPoints)
                    {
                        Point point = stylusPoint.ToPoint();
                        DoAnnotationMove(e.StylusDevice.Id, point.X, point.Y);
                    }

                    e.Handled = true;  // To prevent page scrolling
                }
                else if (_annotationType == AnnotType.Pointer)
                {
                    if (_bIsDragging)
                    {
                        foreach (StylusPoint stylusPoint in stylusPoints)
                        {
                            Point p = stylusPoint.ToPoint();
                            DraggingMove(p);
                        }

                        e.Handled = true;  // To prevent page scrolling
                    }
                }
            }

            base.OnStylusMove(e);
        }

        /// <summary>
        /// All but the last point of the batch are moves, and the last one is the lift, so no
        /// sampled point is lost. The drag path ends dragging without applying the last point.
        /// </summary>
        protected override void OnStylusUp(StylusEventArgs e)
        {
            StylusPointCollection stylusPoints = e.GetStylusPoints(this);
            int count = stylusPoints != null ? stylusPoints.Count : 0;

            if (count > 0)
            {
                if (_bStylusIsDrawing && (_annotationType == AnnotType.Pen || _annotationType == AnnotType.Eraser))
                {
                    for (int i = 0; i < count - 1; ++i)
                    {
                        StylusPoint stylusPoint = stylusPoints[i];
                        Point point = stylusPoint.ToPoint();
                        DoAnnotationMove(e.StylusDevice.Id, point.X, point.Y);
                    }

                    StylusPoint stylusPoint1 = stylusPoints[count - 1];
                    Point point1 = stylusPoint1.ToPoint();
                    DoAnnotationUp(e.StylusDevice.Id, point1.X, point1.Y);

                    _bStylusIsDrawing = false;
                }
                else if (_annotationType == AnnotType.Pointer)
                {
                    if (_bIsDragging)
                    {
                        for (int i = 0; i < count - 1; ++i)
                        {
                            Point p = stylusPoints[i].ToPoint();
                            DraggingMove(p);
                        }

                        DraggingEnd();
                    }
                }                
            }

            base.OnStylusUp(e);
        }


        /// <summary>
        /// Stores the start point for the drag; scrolling happens only on later moves.
        /// </summary>
        private void DraggingStart(Point point)
        {
            _bIsDragging = true;

            _lastPoint = point;
        }

        /// <summary>
        /// Scrolls against the pointer motion so the content follows it. For example, with a
        /// horizontal scroll of 100, a last X of 50 and a new X of 60, the scroll becomes 100 - 60
        /// + 50 = 90. Only axes that changed are set.
        /// </summary>
        private void DraggingMove(Point point)
        {
            if (_bIsDragging)
            {
                if (point.X != _lastPoint.X)
                {
                    SetHScrollPos(GetHScrollPos() - point.X + _lastPoint.X);
                }
                if (point.Y != _lastPoint.Y)
                {
                    SetVScrollPos(GetVScrollPos() - point.Y + _lastPoint.Y);
                }

                _lastPoint = point;
            }
        }

        private void DraggingEnd()
        {
            _bIsDragging = false;
        }

        /// <summary>
        /// True when the element under the point is a Canvas or a Path shape, so a stroke can also
        /// begin on top of existing ink.
        /// </summary>
        private bool HitPDFViewerCanvas(Point point)
        {
            IInputElement ele = InputHitTest(point);
            if (ele is System.Windows.Controls.Canvas || ele is System.Windows.Shapes.Path)
            {
                return true;
            }
            return false;
        }
    }
}
