using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using pdftron.PDF;
using DraveZo;
using InputType = DraveZo.SBSDK.InputType;

namespace FenvoRo
{
    /// <summary>
    /// The document viewer: the toolbar docked over the PDF view. It opens, saves, prints and
    /// closes the document, and takes ink from the toolbar's tools and from the boards.
    /// </summary>
    public class SMARTDocumentViewControl : UserControl
    {
        public event ErrorHandler OnError;
        public event Action<string> OnInformation;
        public event Action OnSaved;
        public event RightToLeftChangeHandler OnRightToLeftChanged;

        private readonly SMARTDocumentViewToolbar m_toolbar = new SMARTDocumentViewToolbar();
        private readonly SMARTPDFViewer m_viewer = new SMARTPDFViewer();
        private string m_filename;
        private bool m_isTemporaryFile;

        public SMARTDocumentViewControl()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(m_toolbar, Dock.Top);
            panel.Children.Add(m_toolbar);
            panel.Children.Add(m_viewer);
            Content = panel;

            m_viewer.InputTypeToolMapping = Enum.GetValues(typeof(InputType)).Cast<InputType>().Distinct().ToDictionary(t => t, t => new ViewerInkTool());
            m_viewer.OnLibraryError += (errorType, message) => OnError?.Invoke(errorType, message);
            m_viewer.OnPageChange += (currentPage, totalPages) =>
            {
                m_toolbar.pageNumberTextBox.Text = currentPage.ToString();
                m_toolbar.pageCountLabel.Text = " / " + totalPages;
            };
            m_viewer.OnZoomChange += zoom => m_toolbar.UpdateZoom();
            m_toolbar.SetViewerControl(this);
            m_toolbar.OnRightToLeftChanged += isRightToLeft => OnRightToLeftChanged?.Invoke(isRightToLeft);
            // The toolbar names a mouse click's input Unknown; the viewer looks the mouse up as Software.
            m_toolbar.InputTypeToolChanged += (inputType, tool) =>
                m_viewer.InputTypeToolMapping[inputType == InputType.Unknown ? InputType.Software : inputType] = ToViewerInkTool(tool);
        }

        public IntPtr WinHandle { get; set; }

        public string WindowTitle
        {
            set
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                    window.Title = value;
            }
        }

        /// <summary>
        /// A board attached or detached: the toolbar shows or hides its tool menu, and the tools
        /// chosen per input type go back to the pointer.
        /// </summary>
        public bool HasBoardAttached
        {
            set
            {
                m_toolbar.HasBoardAttached = value;
                foreach (InputType inputType in m_viewer.InputTypeToolMapping.Keys.ToList())
                    m_viewer.InputTypeToolMapping[inputType] = new ViewerInkTool();
            }
        }

        /// <summary>
        /// A capture's temporary file is shown as untitled.
        /// </summary>
        private string DocumentName
        {
            get { return m_isTemporaryFile ? StringConstants.STR_VIEWER_TITLE_UNTITLED_DOCUMENT : Path.GetFileName(m_filename); }
        }

        #region Open, save, print, close

        /// <summary>
        /// Opens a PDF or image file; with no filename the user picks one. The document open
        /// before is closed first, asking to save its ink.
        /// </summary>
        public void OpenDocument(string filename, bool isTemporaryFile)
        {
            // Asked for before the control is shown (the file named at start): opened once it has
            // loaded, so its dialogs and messages have a shown window to sit over.
            if (!IsLoaded)
            {
                RoutedEventHandler openOnLoad = null;
                openOnLoad = (sender, e) => { Loaded -= openOnLoad; OpenDocument(filename, isTemporaryFile); };
                Loaded += openOnLoad;
                return;
            }
            if (filename == null)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "PDF (*.pdf)|*.pdf|Images (*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff)|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|*.*|*.*";
                if (dlg.ShowDialog(Window.GetWindow(this)) != true)
                    return;
                filename = dlg.FileName;
            }

            if (m_filename != null && CloseDocumentWithPrompt(false) == MessageBoxResult.Cancel)
                return;

            if (m_viewer.OpenDocument(filename))
            {
                m_filename = filename;
                m_isTemporaryFile = isTemporaryFile;
                WindowTitle = string.Format("{0} - {1}", StringConstants.STR_SIDV, DocumentName);
            }
        }

        /// <summary>
        /// Saves the document with its ink to a PDF the user picks; the ink is then part of the
        /// document. False when nothing was saved.
        /// </summary>
        public bool SaveFileAs()
        {
            if (m_filename == null)
                return false;

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "PDF (*.pdf)|*.pdf";
            dlg.DefaultExt = ".pdf";
            dlg.FileName = Path.ChangeExtension(DocumentName, ".pdf");
            if (dlg.ShowDialog(Window.GetWindow(this)) != true)
                return false;

            if (!m_viewer.SaveDocumentAs(dlg.FileName))
            {
                OnInformation?.Invoke(StringConstants.STR_VIEWER_INFORMATION_CANNOTSAVE);
                return false;
            }
            m_filename = dlg.FileName;
            m_isTemporaryFile = false;
            WindowTitle = string.Format("{0} - {1}", StringConstants.STR_SIDV, DocumentName);
            OnSaved?.Invoke();
            return true;
        }

        /// <summary>
        /// Hands a copy of the document, with its ink, to the printer of the application Windows
        /// prints PDF files with.
        /// </summary>
        public void PrintDocument()
        {
            StartWithTempCopy(file => new ProcessStartInfo(file) { Verb = "print", UseShellExecute = true });
        }

        /// <summary>
        /// Offers a copy of the document, with its ink, to another application (Windows' Open With).
        /// </summary>
        public void OpenWithDocument()
        {
            StartWithTempCopy(file => new ProcessStartInfo("rundll32.exe", "shell32.dll,OpenAs_RunDLL " + file));
        }

        /// <summary>
        /// Saves the document with its ink, under its own name, into a new folder of the
        /// temporary folder, and starts the process made for that file. The ink stays unsaved here.
        /// </summary>
        private void StartWithTempCopy(Func<string, ProcessStartInfo> start)
        {
            if (m_filename == null)
                return;

            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, Path.ChangeExtension(DocumentName, ".pdf"));
            PDFDoc doc = m_viewer.CreateTempPDFDoc(file);
            if (doc == null)
            {
                OnInformation?.Invoke(StringConstants.STR_VIEWER_INFORMATION_CANNOTSAVE);
                return;
            }
            doc.Dispose();
            try
            {
                Process.Start(start(file));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "SMARTDocumentViewControl::StartWithTempCopy");
            }
        }

        /// <summary>
        /// Closes the document. Unsaved ink, or a capture never saved, asks first: Yes saves (a
        /// cancelled save cancels), No drops it, Cancel keeps the document open.
        /// </summary>
        /// <param name="isExiting">The program is closing: the toolbar and title are left as they are.</param>
        public MessageBoxResult CloseDocumentWithPrompt(bool isExiting)
        {
            MessageBoxResult result = MessageBoxResult.No;
            if (m_filename != null && (m_isTemporaryFile || m_viewer.IsDocumentDirtyDueToAnnotation()))
            {
                SaveBeforeClosingPrompt prompt = new SaveBeforeClosingPrompt(DocumentName);
                prompt.ShowDialog();
                result = prompt.PromptResult;
                if (result == MessageBoxResult.Cancel || (result == MessageBoxResult.Yes && !SaveFileAs()))
                    return MessageBoxResult.Cancel;
            }

            PDFDoc doc = m_viewer.GetDoc();
            m_viewer.CloseDocument();
            doc?.Dispose();
            m_filename = null;
            m_isTemporaryFile = false;
            if (!isExiting)
            {
                m_toolbar.ResetUIForDocumentClosed();
                WindowTitle = StringConstants.STR_SIDV;
            }
            return result;
        }

        public void Dispose()
        {
            m_toolbar.Dispose();
            PDFDoc doc = m_viewer.GetDoc();
            m_viewer.CloseDocument();
            doc?.Dispose();
        }

        #endregion

        #region Zoom, rotation, pages

        /// <summary>
        /// The zoom, 1 for 100%.
        /// </summary>
        public double DocumentZoom
        {
            get { return m_viewer.GetZoom(); }
        }

        public void SetZoom(double zoom)
        {
            m_viewer.SetZoom(zoom);
        }

        /// <summary>
        /// To the next of DaltaTor.ZoomSteps above the zoom.
        /// </summary>
        public void IncreaseZoom()
        {
            double percent = DocumentZoom * 100;
            int step = Enum.GetValues(typeof(DaltaTor.ZoomSteps)).Cast<int>().FirstOrDefault(s => s > percent + 0.5);
            if (step != 0)
                SetZoom(step / 100.0);
        }

        /// <summary>
        /// To the next of DaltaTor.ZoomSteps below the zoom.
        /// </summary>
        public void DecreaseZoom()
        {
            double percent = DocumentZoom * 100;
            int step = Enum.GetValues(typeof(DaltaTor.ZoomSteps)).Cast<int>().LastOrDefault(s => s < percent - 0.5);
            if (step != 0)
                SetZoom(step / 100.0);
        }

        public void ZoomFitToPage()
        {
            m_viewer.ZoomFit(ViewMode.FIT_PAGE);
        }

        public void ZoomFitToWidth()
        {
            m_viewer.ZoomFit(ViewMode.FIT_WIDTH);
        }

        public void ZoomFacing(bool bSetFacing)
        {
            m_viewer.ZoomSetFacing(bSetFacing);
        }

        /// <summary>
        /// Turns the view a quarter; the ink is drawn again on the turned pages.
        /// </summary>
        public void PageRotate(bool clockwise)
        {
            if (clockwise)
                m_viewer.RotateClockwise();
            else
                m_viewer.RotateCounterClockwise();
            m_viewer.RedrawAnnotations(1);
        }

        public int GetPageCount()
        {
            PDFDoc doc = m_viewer.GetDoc();
            return doc == null ? 0 : doc.GetPageCount();
        }

        public int CurrentPage
        {
            get { return m_viewer.GetCurrentPage(); }
        }

        public void JumpToPage(int pageNumber)
        {
            m_viewer.SetCurrentPage(pageNumber);
        }

        public void PreviousPage()
        {
            m_viewer.GotoPreviousPage();
        }

        public void NextPage()
        {
            m_viewer.GotoNextPage();
        }

        #endregion

        #region Board input

        /// <summary>
        /// A board's tool changed (a pen or the eraser picked up, or all put back): board contacts
        /// draw with it.
        /// </summary>
        public void SBSDKConnector_SBToolChange(int boardNum, int pointID, string toolXML)
        {
            InkTool tool = InkTool.FromXML(toolXML);
            if (tool == null)
                return;

            AnnotType annotType = AnnotType.Pointer;
            if (tool.ToolType == ToolType.Pen || tool.ToolType == ToolType.Highlighter)
                annotType = AnnotType.Pen;
            else if (tool.ToolType == ToolType.Eraser)
                annotType = AnnotType.Eraser;
            m_viewer.SBSDKConnector_SBToolChange(annotType, ToViewerInkTool(tool));
        }

        public void SBSDKConnector_SBContactStart(int pointerId, Point pt)
        {
            OnContact(m_viewer.DoAnnotationDown, pointerId, pt);
        }

        public void SBSDKConnector_SBContactMove(int pointerId, Point pt)
        {
            OnContact(m_viewer.DoAnnotationMove, pointerId, pt);
        }

        public void SBSDKConnector_SBContactEnd(int pointerId, Point pt)
        {
            OnContact(m_viewer.DoAnnotationUp, pointerId, pt);
        }

        /// <summary>
        /// The board's point is in the attached window's client pixels; the viewer takes its own
        /// coordinates, on its own thread.
        /// </summary>
        private void OnContact(Action<int, double, double> annotate, int pointerId, Point pt)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Point p = m_viewer.PointFromScreen(PointHelper.ConvertToScreen(WinHandle, pt));
                annotate(pointerId, p.X, p.Y);
            }));
        }

        private static ViewerInkTool ToViewerInkTool(InkTool tool)
        {
            ViewerInkTool viewerTool = new ViewerInkTool();
            viewerTool.ToolType = tool.ToolType;
            viewerTool.PenColor = tool.PenColor;
            viewerTool.PenWidth = tool.PenWidth;
            viewerTool.EraserWidth = ToolManagerHelper.GetSBEraserWidthFromInkTool(tool.EraserSize);
            if (tool.ToolType == ToolType.Highlighter)
            {
                Color color = tool.HighLighterColor;
                viewerTool.PenColor = Color.FromArgb(DaltaTor.HighlighterAlpha, color.R, color.G, color.B);
                viewerTool.PenWidth = tool.HighLighterWidth;
            }
            return viewerTool;
        }

        #endregion
    }
}
