using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using SBSDKUtilities;
using DraveZo;

namespace RalviVex
{
    /// <summary>
    /// The add-in Excel loads: it connects to the board, turns the board's tool into Excel's ink
    /// command and keeps a board handler per workbook window.
    /// </summary>
    [StartupObject(0)]
    public sealed class VelleVioExcelAddin : AddInBase, IMSOHandler
    {
        internal Application Application;
        private SBSDKHelper connector;
        private ToolSelector selector;
        private OfficeAddinOverlays overlays;
        private readonly Dictionary<int, XmlAnnotWindowHandler> _windowHandlers = new Dictionary<int, XmlAnnotWindowHandler>();

        public VelleVioExcelAddin(Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "VelleVioExcelAddin")
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            Application = GetHostItem<Application>(typeof(Application), "Application");
        }

        protected override void FinishInitialization()
        {
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
            OnStartup();
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Logger.Init("Excel", null);
            connector = new SBSDKHelper();
            if (!connector.Init())
            {
                Logger.Log(LogLevel.LOG_LEVEL_ERROR, "VelleVioExcelAddin:ThisAddIn_Startup", "Failed to initialize the VelleVioConnector, exiting");
                return;
            }
            overlays = new OfficeAddinOverlays(connector.HasAttachedBoard);
            selector = new ToolSelector(Application) { MSOHandler = this };
            selector.ShowChooseColorBubble += ShowChooseColorBubble;
            connector.PointerTypeChanged += selector.connector_ToolTypeChanged;
            Application.WindowActivate += (wb, wn) => AddXmlAnnotHandler(wn.Hwnd);
            Application.WorkbookBeforeClose += Application_WorkbookBeforeClose;
            foreach (Window wn in Application.Windows)
                AddXmlAnnotHandler(wn.Hwnd);
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            if (overlays != null)
                overlays.Shutdown();
            foreach (var handler in _windowHandlers.Values)
                handler.Disconnect();
            _windowHandlers.Clear();
            if (connector != null)
                connector.DisConnectProxy();
        }

        private void AddXmlAnnotHandler(int hWnd)
        {
            if (_windowHandlers.ContainsKey(hWnd))
                return;
            var handler = new XmlAnnotWindowHandler(new IntPtr(hWnd));
            _windowHandlers.Add(hWnd, handler);
            handler.Init();
            overlays.Add(handler.HWND, (overlay, overlayEx) => { handler.InkOverlay = overlay; handler.InkOverlayEx = overlayEx; });
            selector.AddXmlAnnotHandler(handler);
            if (!selector.AcceptToolChanges)
                selector.AcceptToolChanges = true;
        }

        private void Application_WorkbookBeforeClose(Workbook wb, ref bool cancel)
        {
            XmlAnnotWindowHandler handler;
            foreach (Window wn in wb.Windows)
                if (_windowHandlers.TryGetValue(wn.Hwnd, out handler))
                {
                    selector.removeXmlAnnothandler(handler);
                    overlays.Remove(handler.HWND);
                    handler.Disconnect();
                    _windowHandlers.Remove(wn.Hwnd);
                }
        }

        private void ShowChooseColorBubble(bool bEraser)
        {
            foreach (var handler in _windowHandlers.Values)
                if (handler.InkOverlayEx != null)
                    handler.InkOverlayEx.SendOverlayMessage(bEraser ? TorneNex.CommsStringsOffice.AwareSubTypeEraserBubble : TorneNex.CommsStringsOffice.AwareSubTypePensBubble);
        }

        public void ExecuteMSO(string cmd)
        {
            Application.CommandBars.ExecuteMso(cmd);
        }
    }
}
