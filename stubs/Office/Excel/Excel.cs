// Stand-in for Microsoft Excel's object model (Microsoft.Office.Interop.Excel), the host of the
// Excel add-in (010). Plain state: the workbooks and their windows in lists; adding a workbook opens
// its window and makes it ActiveWindow, closing it removes both, raising the events Excel raises.
using Microsoft.Office.Core;
using OfficeStubs;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);

    public class Application
    {
        internal static int lastHwnd = 0x30000;

        public string Version = "16.0";
        public CommandBars CommandBars = new CommandBars();
        public readonly Workbooks Workbooks;
        public readonly Windows Windows = new Windows();
        public Window ActiveWindow;

        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WindowActivateEventHandler WindowActivate;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        internal void Opened(Workbook wb)
        {
            Workbooks.Items.Add(wb);
            Windows.Items.Add(wb.Windows[1]);
            wb.Windows[1].Activate();
        }

        internal void Activated(Window wn)
        {
            ActiveWindow = wn;
            WindowActivate?.Invoke(wn.Workbook, wn);
        }

        internal void Closing(Workbook wb)
        {
            bool cancel = false;
            WorkbookBeforeClose?.Invoke(wb, ref cancel);
            if (cancel)
                return;
            Workbooks.Items.Remove(wb);
            Windows.Items.RemoveAll(w => w.Workbook == wb);
            if (ActiveWindow != null && ActiveWindow.Workbook == wb)
                ActiveWindow = Windows.Count > 0 ? Windows[1] : null;
        }
    }

    public class Workbooks : StandInCollection<Workbook>
    {
        private readonly Application application;

        internal Workbooks(Application application) { this.application = application; }

        public Workbook Add()
        {
            var wb = new Workbook(application);
            application.Opened(wb);
            return wb;
        }
    }

    public class Workbook
    {
        public readonly Application Application;
        public readonly Windows Windows = new Windows();

        internal Workbook(Application application)
        {
            Application = application;
            Windows.Items.Add(new Window { Workbook = this });
        }

        public void Close() { Application.Closing(this); }
    }

    public class Windows : StandInCollection<Window> { }

    public class Window
    {
        public int Hwnd = ++Application.lastHwnd;
        internal Workbook Workbook;

        public void Activate() { Workbook.Application.Activated(this); }
    }
}
