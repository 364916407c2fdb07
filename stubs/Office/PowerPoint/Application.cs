// Stand-in for PowerPoint's object model (Microsoft.Office.Interop.PowerPoint), the host of the
// PowerPoint add-in (002): the application, its presentations and their windows and show settings.
// Built into 002's assembly, beside 002's own copy of part of the PowerPoint interop
// (002_Microsoft/src/Microsoft/Office), whose interfaces the *Class stand-ins implement. Plain
// state: presentations and windows in lists; adding, saving and closing a presentation, activating
// a window and running or ending a show raise the application's events, as PowerPoint does.
using Microsoft.Office.Core;
using OfficeStubs;

namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);
    public delegate void EApplication_PresentationSaveEventHandler(Presentation Pres);
    public delegate void EApplication_AfterNewPresentationEventHandler(Presentation Pres);
    public delegate void EApplication_AfterPresentationOpenEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);
    public delegate void EApplication_SlideShowBeginEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowEndEventHandler(Presentation Pres);

    public class Application
    {
        internal static int lastHwnd = 0x10000;

        public string Version = "16.0";
        public CommandBars CommandBars = new CommandBars();
        public readonly Presentations Presentations;
        public readonly DocumentWindows Windows = new DocumentWindows();
        public DocumentWindow ActiveWindow;

        public event EApplication_WindowActivateEventHandler WindowActivate;
        public event EApplication_PresentationSaveEventHandler PresentationSave;
        public event EApplication_AfterNewPresentationEventHandler AfterNewPresentation;
        public event EApplication_AfterPresentationOpenEventHandler AfterPresentationOpen;
        public event EApplication_PresentationCloseEventHandler PresentationClose;
        public event EApplication_SlideShowBeginEventHandler SlideShowBegin;
        public event EApplication_SlideShowEndEventHandler SlideShowEnd;

        public Application()
        {
            Presentations = new Presentations(this);
        }

        public Presentation ActivePresentation
        {
            get { return ActiveWindow == null ? null : ActiveWindow.Presentation; }
        }

        internal void Opened(Presentation pres)
        {
            Presentations.Items.Add(pres);
            Windows.Items.Add(pres.Windows[1]);
            pres.Windows[1].Activate();
            AfterNewPresentation?.Invoke(pres);
        }

        internal void Activated(DocumentWindow wn)
        {
            ActiveWindow = wn;
            WindowActivate?.Invoke(wn.Presentation, wn);
        }

        internal void Saved(Presentation pres) { PresentationSave?.Invoke(pres); }

        internal void Closed(Presentation pres)
        {
            PresentationClose?.Invoke(pres);
            Presentations.Items.Remove(pres);
            Windows.Items.RemoveAll(w => w.Presentation == pres);
            if (ActiveWindow != null && ActiveWindow.Presentation == pres)
                ActiveWindow = Windows.Count > 0 ? Windows[1] : null;
        }

        internal void ShowBegun(SlideShowWindow wn) { SlideShowBegin?.Invoke(wn); }

        internal void ShowEnded(Presentation pres) { SlideShowEnd?.Invoke(pres); }
    }

    public class Presentations : StandInCollection<Presentation>
    {
        private readonly Application application;

        internal Presentations(Application application) { this.application = application; }

        public Presentation Add()
        {
            var pres = new Presentation(application, "Presentation" + (Count + 1));
            application.Opened(pres);
            return pres;
        }
    }

    public class Presentation
    {
        public readonly Application Application;
        public readonly Slides Slides = new Slides();
        public readonly DocumentWindows Windows = new DocumentWindows();
        public readonly SlideShowSettings SlideShowSettings;
        public readonly PageSetup PageSetup = new PageSetup();
        public MsoTriState ReadOnly = MsoTriState.msoFalse;
        public bool Final;

        /// <summary>The window of the show running; null when none runs.</summary>
        public SlideShowWindowClass SlideShowWindow;

        internal Presentation(Application application, string name)
        {
            Application = application;
            SlideShowSettings = new SlideShowSettings(this);
            Windows.Items.Add(new DocumentWindow(this, name));
        }

        public void Save() { Application.Saved(this); }

        public void Close() { Application.Closed(this); }
    }

    public class DocumentWindows : StandInCollection<DocumentWindow> { }

    public class DocumentWindow
    {
        public readonly Presentation Presentation;
        public int HWND = ++Application.lastHwnd;
        public string Caption;

        internal DocumentWindow(Presentation presentation, string caption)
        {
            Presentation = presentation;
            Caption = caption;
        }

        public void Activate() { Presentation.Application.Activated(this); }
    }

    public class SlideShowSettings
    {
        private readonly Presentation presentation;
        public MsoTriState ShowPresenterView;

        internal SlideShowSettings(Presentation presentation) { this.presentation = presentation; }

        /// <summary>Starts the show on the first slide.</summary>
        public SlideShowWindowClass Run()
        {
            var wn = new SlideShowWindowClass(presentation);
            presentation.SlideShowWindow = wn;
            presentation.Application.ShowBegun(wn);
            return wn;
        }
    }

    /// <summary>Slide size in points; PowerPoint's default is 16:9.</summary>
    public class PageSetup
    {
        public float SlideWidth = 960, SlideHeight = 540;
    }
}
