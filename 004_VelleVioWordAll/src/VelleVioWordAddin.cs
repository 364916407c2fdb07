using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using SBSDKUtilities;
using DraveZo;

namespace VelleVio_Word_All
{
    /// <summary>
    /// The add-in Word loads: it connects to the board, turns the board's tool into Word's ink
    /// command and keeps a board handler per document window.
    /// </summary>
    [StartupObject(0)]
    public sealed class VelleVioWordAddin : AddInBase, IMSOHandler
    {
        internal Application Application;
        private SBSDKHelper connector;
        private ToolSelector selector;
        private OfficeAddinOverlays overlays;
        private readonly Dictionary<int, XmlAnnotWindowHandler> _windowHandlers = new Dictionary<int, XmlAnnotWindowHandler>();

        public VelleVioWordAddin(Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "VelleVioWordAddin")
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
            Logger.Init("Word", null);
            connector = new SBSDKHelper();
            if (!connector.Init())
            {
                Logger.Log(LogLevel.LOG_LEVEL_ERROR, "VelleVioWordAddin:ThisAddIn_Startup", "Failed to initialize the VelleVioConnector, exiting");
                return;
            }
            overlays = new OfficeAddinOverlays(connector.HasAttachedBoard);
            selector = new ToolSelector(Application) { MSOHandler = this };
            selector.ShowChooseColorBubble += ShowChooseColorBubble;
            connector.PointerTypeChanged += selector.connector_ToolTypeChanged;
            Application.WindowActivate += (doc, wn) => AddXmlAnnotHandler(wn.Hwnd);
            Application.DocumentBeforeClose += Application_DocumentBeforeClose;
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

        private void Application_DocumentBeforeClose(Document doc, ref bool cancel)
        {
            XmlAnnotWindowHandler handler;
            if (_windowHandlers.TryGetValue(doc.ActiveWindow.Hwnd, out handler))
            {
                selector.removeXmlAnnothandler(handler);
                overlays.Remove(handler.HWND);
                handler.Disconnect();
                _windowHandlers.Remove(doc.ActiveWindow.Hwnd);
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
