/*
 * Hosts the document viewer control in the main window. The constructor keeps the restored size
 * and position inside the virtual screen, subscribes to the control's events and opens the startup
 * document. Once the window is loaded, it passes the window handle to the control and attaches a
 * board SDK connector on a later dispatcher turn. The connector's board and tool events refresh
 * the list of boards under the window, and its contact events go straight to the control. Closing
 * writes a timestamped exit log to the temp folder and prompts to save. If the user goes ahead, it
 * deletes a capture temporary file, unhooks events and disposes the control. Closed disconnects
 * the SDK, closes the log and shuts down the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using DraveZo;
using FenvoRo;
using VelleVio_Document_Viewer.Properties;
using Settings = VelleVio_Document_Viewer.Properties.Settings;
using ViewerSBSDKUtilities;

namespace VelleVio_Document_Viewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string DOC_VIEWER_NAME = "VelleVio Document Viewer";

        IntPtr m_hWndMain = IntPtr.Zero;
        IntPtr m_hWndSBSDKAttach = IntPtr.Zero;

        SBSDKConnector sbConnector;
        private List<int> boardIds;
        /// <summary>
        /// Created in MainWindow_Closing; it stays null if creation failed, and LogExitMessage then
        /// writes nothing.
        /// </summary>
        private System.IO.TextWriter app_close_logger;
        
        /// <summary>
        /// Constructor; do stuff that needs running at startup.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            if (this.Width > SystemParameters.VirtualScreenWidth)
            {
                this.Width = SystemParameters.VirtualScreenWidth;
            }
            if (this.Height > SystemParameters.VirtualScreenHeight)
            {
                this.Height = SystemParameters.VirtualScreenHeight;
            }
            double virtualScreenRight = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            // A window whose left edge lies within 20 units of the right edge is moved back, e.g.
            // with a virtual screen from 0 to 1920, Left 1910 is reset to 0.
            if (this.Left < SystemParameters.VirtualScreenLeft || this.Left > virtualScreenRight - 20)
            {
                this.Left = SystemParameters.VirtualScreenLeft;
            }
            double virtualScreenBottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
            if (this.Top < SystemParameters.VirtualScreenTop || this.Top > virtualScreenBottom - 20)
            {
                this.Top = SystemParameters.VirtualScreenTop;
            }
            docViewerCtrl.OnError += docViewerCtrl_OnError;
            docViewerCtrl.OnInformation += docViewerCtrl_OnInformation;
            docViewerCtrl.OnSaved += docViewerCtrl_OnSaved;
            docViewerCtrl.OnRightToLeftChanged += docViewerCtrl_OnRightToLeftChanged;

            if (App.startupFilename != null)
            {
                docViewerCtrl.OpenDocument(App.startupFilename, App.isCaptureTemporaryFile);
                // A capture temporary file has no real name of its own, so the title shows the
                // untitled-document text instead.
                if (App.isCaptureTemporaryFile)
                {
                    string productName = StringConstants.STR_SIDV;
                    string definiteArticle = StringConstants.STR_VIEWER_TITLE_UNTITLED_DOCUMENT;
                    docViewerCtrl.WindowTitle = string.Format("{0} - {1}", productName, definiteArticle);
                }
            }
        }

        #region Event Handlers

        private void docViewerCtrl_OnRightToLeftChanged(bool bIsRightToLeft)
        {
            this.FlowDirection = bIsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        /// <summary>
        /// Only the three listed error types show a dialog; other types are ignored, and the
        /// message argument is not displayed.
        /// </summary>
        private void docViewerCtrl_OnError(int errorType, string message)
        {
            if (errorType == (int)ErrorType.Locked)
            {
                var msgWindow = new StyledMessageBox(this, StringConstants.STR_VIEWER_ERROR, StringConstants.STR_VIEWER_ERROR_1);
                msgWindow.ShowDialog();
            }
            else if (errorType == (int)ErrorType.CannotOpen)
            {
                var msgWindow = new StyledMessageBox(this, StringConstants.STR_VIEWER_ERROR, StringConstants.STR_VIEWER_ERROR_2);
                msgWindow.ShowDialog();
            }
            else if (errorType == (int)ErrorType.LoadFileError)
            {
                var msgWindow = new StyledMessageBox(this, StringConstants.STR_VIEWER_ERROR, StringConstants.STR_VIEWER_ERROR_3);
                msgWindow.ShowDialog();
            }
        }

        private void docViewerCtrl_OnInformation(string message)
        {
            if (!String.IsNullOrEmpty(message))
            {
                MessageBox.Show(message, DOC_VIEWER_NAME, MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }

        private void docViewerCtrl_OnSaved()
        {
            // Clearing the flag after the first save keeps MainWindow_Closing from deleting the
            // file again; a failed delete is ignored.
            if (App.isCaptureTemporaryFile)
            {
                App.isCaptureTemporaryFile = false;
                try
                {
                    File.Delete(App.startupFilename);
                }
                catch (Exception) // Problem Deleting Capture Temporary File
                { }
            }
        }
        #endregion

        #region Document viewer event handlers.

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window handle only exists once the window is loaded, so it is read here rather
            // than in the constructor.
            m_hWndMain = new WindowInteropHelper(this).Handle;

            if (null != docViewerCtrl)
                docViewerCtrl.WinHandle = m_hWndMain;

            // BeginInvoke queues the SDK attach to run after this handler returns, instead of
            // inside Loaded.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                        new SBSDKAttachDelegate(SBSDKAttach));

            // This resize fixes a first chance application error 
            this.Width = this.Width;
            this.Height = this.Height + 1;

            // This call is needed here because UpdateCurrentBoardIds does nothing until IsLoaded
            // is true, so any location or size changes before this were ignored.
            this.UpdateCurrentBoardIds();
        }

        delegate void SBSDKAttachDelegate();
        private void SBSDKAttach()
        {
            InitSBSDK();
        }

        void InitSBSDK()
        {
            try
            {
                sbConnector = new ViewerSBSDKUtilities.SBSDKConnector(m_hWndMain, m_hWndSBSDKAttach);
            }
            catch (Exception ex)
            {
                // If construction throws, sbConnector stays null and the Init, attribute and event
                // steps below are skipped.
                System.Diagnostics.Trace.WriteLine(ex.Message, "MainWindow::InitSBSDK - Creating SBSDKConnector Exception");
            }

            if (sbConnector != null)
            {
                // The order is Init, then attributes, and only then event subscriptions, so no
                // handler runs before the connector is set up.
                sbConnector.Init();
                sbConnector.SetSBSDKAttributes();
                RegisterSBConnectorSBSDKEvents();
            }
        }

        void DisconnectSBSDK()
        {
            if (sbConnector != null)
            {
                // Events are removed before Disconnect, and the field is nulled so a second call
                // does nothing.
                UnregisterSBConnectorSBSDKEvents();
                sbConnector.Disconnect();
                sbConnector = null;
            }
        }

        void RegisterSBConnectorSBSDKEvents()
        {
            sbConnector.BoardStatusChanged += SBSDKConnector_BoardStatusChanged;
            sbConnector.SBToolChange += SBSDKConnector_SBToolChange;

            // Contact events go directly to the control's handlers; RegisterSBConnectorSBSDKEvents
            // and UnregisterSBConnectorSBSDKEvents must list the same handlers.
            sbConnector.SBContactStart += docViewerCtrl.SBSDKConnector_SBContactStart;
            sbConnector.SBContactMove += docViewerCtrl.SBSDKConnector_SBContactMove;
            sbConnector.SBContactEnd += docViewerCtrl.SBSDKConnector_SBContactEnd;
        }

        void UnregisterSBConnectorSBSDKEvents()
        {
            sbConnector.BoardStatusChanged -= SBSDKConnector_BoardStatusChanged;
            sbConnector.SBToolChange -= SBSDKConnector_SBToolChange;

            sbConnector.SBContactStart -= docViewerCtrl.SBSDKConnector_SBContactStart;
            sbConnector.SBContactMove -= docViewerCtrl.SBSDKConnector_SBContactMove;
            sbConnector.SBContactEnd -= docViewerCtrl.SBSDKConnector_SBContactEnd;
        }

        private void SBSDKConnector_BoardStatusChanged()
        {
            BoardInfo.GetInstance().helper_BoardStatusChanged();
            // BoardInfo is refreshed first, and then the board-ID update is queued on the window's
            // dispatcher because it reads window properties.
            this.Dispatcher.BeginInvoke(new Action(UpdateCurrentBoardIds));
        }

        private void SBSDKConnector_SBToolChange(int boardNum, int pointID, string toolXML)
        {
            // Tool changes are dropped until a board-ID list exists, except for board 0 with point
            // ID 10000, which is always forwarded.
            bool isStylus = (boardNum == 0 && pointID == 10000);
            if (boardIds == null && !isStylus)
            {
                return;
            }
            // Invoke is synchronous, so the SDK callback waits until the control has handled the
            // tool change on the UI thread.
            this.Dispatcher.Invoke(new Action<int, int, string>(
                                       docViewerCtrl.SBSDKConnector_SBToolChange),
                                   boardNum, pointID, toolXML);
        }

        /// <summary>
        /// Update our know of current board IDs that map to this window
        /// </summary>
        private void UpdateCurrentBoardIds()
        {
            if (this.IsLoaded)
            {
                // Get the location of the window being typed on 
                // right now (We can type on more than one window of the app) 
                int windowLeft = (int)(Left * DPIUtils.DPIX);
                // Window units are scaled to device pixels and truncated, e.g. Left 100 with DPIX
                // 1.5 gives 150.
                int windowTop = (int)(Top * DPIUtils.DPIY);
                int windowWidth = (int)(Width * DPIUtils.DPIX);
                int windowHeight = (int)(Height * DPIUtils.DPIY);
                Rectangle winRect = new Rectangle(windowLeft, windowTop, windowWidth, windowHeight);
                // Get the ID of the board for this window
                boardIds = BoardInfo.GetInstance().WindowLocation(winRect);
                docViewerCtrl.HasBoardAttached = BoardInfo.GetInstance().HasAttachedBoard();
            }
        }

        private void MainWindow_LocationChanged(object sender, System.EventArgs e)
        {
            this.UpdateCurrentBoardIds();
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateCurrentBoardIds();
        }

        #endregion

        #region Shutdown

        private void LogExitMessage(string msg)
        {
            if (this.app_close_logger != null)
            {
                if (msg != null)
                {
                    // Each line is flushed right away so the log keeps everything written up to a
                    // hang or crash during shutdown.
                    this.app_close_logger.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg);
                    this.app_close_logger.Flush();
                }
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                //app close logging
                String logfile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sidv_exit_logging.txt");
                // FileMode.Create overwrites the log from any previous exit; if this throws, the
                // user is told and closing goes on without a log.
                this.app_close_logger = new StreamWriter(new FileStream(logfile, FileMode.Create));
                this.LogExitMessage("Log Created, starting exit");
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to create exit logging");
            }

            // Saving is skipped when the stored window state is Minimized.
            if (Settings.Default.WindowState != WindowState.Minimized)
            {
                this.LogExitMessage("Saving default window properties");
                Settings.Default.Save();
                this.LogExitMessage("Finished saving default window properties");
            }

            this.LogExitMessage("About to close document with prompt");
            MessageBoxResult result = docViewerCtrl.CloseDocumentWithPrompt(true);
            this.LogExitMessage("Document closed, result is " + result.ToString());
            if (result == MessageBoxResult.Cancel)
            {
                this.LogExitMessage("Close was cancelled");
                // Cancelling keeps the window open, and the logger is closed and nulled so that
                // the next close attempt creates a fresh log.
                e.Cancel = true;
                if (this.app_close_logger != null)
                {
                    this.app_close_logger.Close();
                    this.app_close_logger = null;
                }
                return;
            }
            else if (App.isCaptureTemporaryFile && result != MessageBoxResult.Cancel)
            {
                this.LogExitMessage("Deleting capture temporary file");
                try
                {
                    // A failed delete is ignored so it can't block the close.
                    File.Delete(App.startupFilename);
                }
                catch (Exception)
                {
                }
                this.LogExitMessage("Deleted temporary file");
            }

            this.LogExitMessage("Unhooking events");
            docViewerCtrl.OnError -= docViewerCtrl_OnError;
            docViewerCtrl.OnInformation -= docViewerCtrl_OnInformation;
            docViewerCtrl.OnSaved -= docViewerCtrl_OnSaved;
            docViewerCtrl.OnRightToLeftChanged -= docViewerCtrl_OnRightToLeftChanged;

            this.LogExitMessage("Disposing");
            // The control is disposed only after its events are unhooked; the SDK is disconnected
            // later, in MainWindow_Closed.
            docViewerCtrl.Dispose();

            this.LogExitMessage("Window_Closing completed ok");
        }


        private void MainWindow_Closed(object sender, EventArgs e)
        {
            this.LogExitMessage("About to disconnect SBSDK");
            DisconnectSBSDK();
            this.LogExitMessage("SBSDK disconnected");
            this.LogExitMessage("About to call shutdown");
            if (this.app_close_logger != null)
            {
                this.app_close_logger.Close();
            }
            // Shutdown runs after the SDK is disconnected and the log is closed.
            Application.Current.Shutdown();
        }
        #endregion
    }
}
