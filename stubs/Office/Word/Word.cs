// Stand-in for Microsoft Word's object model (Microsoft.Office.Interop.Word), the host of the Word
// add-in (004). Plain state: the documents and their windows in lists; adding a document opens its
// window and makes it ActiveWindow, closing it removes both, raising the events Word raises.
using Microsoft.Office.Core;
using OfficeStubs;

namespace Microsoft.Office.Interop.Word
{
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);

    public class Application
    {
        internal static int lastHwnd = 0x20000;

        public string Version = "16.0";
        public CommandBars CommandBars = new CommandBars();
        public readonly Documents Documents;
        public readonly Windows Windows = new Windows();
        public Window ActiveWindow;

        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;

        public Application()
        {
            Documents = new Documents(this);
        }

        internal void Opened(Document doc)
        {
            Documents.Items.Add(doc);
            Windows.Items.Add(doc.ActiveWindow);
            doc.ActiveWindow.Activate();
        }

        internal void Activated(Window wn)
        {
            ActiveWindow = wn;
            WindowActivate?.Invoke(wn.Document, wn);
        }

        internal void Closing(Document doc)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(doc, ref cancel);
            if (cancel)
                return;
            Documents.Items.Remove(doc);
            Windows.Items.Remove(doc.ActiveWindow);
            if (ActiveWindow == doc.ActiveWindow)
                ActiveWindow = Windows.Count > 0 ? Windows[1] : null;
        }
    }

    public class Documents : StandInCollection<Document>
    {
        private readonly Application application;

        internal Documents(Application application) { this.application = application; }

        public Document Add()
        {
            var doc = new Document(application);
            application.Opened(doc);
            return doc;
        }
    }

    public class Document
    {
        public readonly Application Application;
        public readonly Window ActiveWindow;

        internal Document(Application application)
        {
            Application = application;
            ActiveWindow = new Window { Document = this };
        }

        public void Close() { Application.Closing(this); }
    }

    public class Windows : StandInCollection<Window> { }

    public class Window
    {
        public int Hwnd = ++Application.lastHwnd;
        public Document Document;

        public void Activate() { Document.Application.Activated(this); }
    }
}
