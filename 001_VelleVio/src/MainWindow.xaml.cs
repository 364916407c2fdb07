using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Security.Principal;
using System.Windows.Threading;
using System.IO.MemoryMappedFiles;

using BelnoRex;
using DraveZo;
using VellaNia;
using ObtaDor;
using DraleRix;

namespace VelleVio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Class Member Variables
        /// <summary>
        /// The one and only VelleVioController object
        /// </summary>
        VelleVioController m_siController = null;

        /// <summary>
        /// The one and only DesktopOverlayWindow object
        /// </summary>
        DesktopOverlayWindow m_desktopOverlay = null;

        public IntPtr MainWindowHandle
        {
            get
            {
                return m_hWndVelleVioMain;
            }
        }

        private IntPtr m_hWndVelleVioMain = IntPtr.Zero;
        #endregion

        /// <summary>
        /// Sbsdkconnector class. Will be used to communicate with SBSDK.
        /// Putting it here, so that everywhere needing to use the SBSDK object has to use the SBSDKConnector class
        /// </summary>
        private SBSDKConnector _sbsdkConnector;

        bool bControllerAndDesktopOverlayClosed = false;

        #region Constructors
        /// <summary>
        /// MainWindow constructor that calls InitializeComponent for the main window
        /// </summary>
        public MainWindow()
        {
            MainThreadInvoker.Init(null);
            InitializeComponent();
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            // WPF raises Startup before creating the StartupUri window, so App.hiddenWindow
            // already exists here.
            Owner = App.hiddenWindow;

            // AutoRun introduced here is to start the SI later on login time
            if (App.bIsAutoRun)
            {
                Logger.Log(LogLevel.VERBOSE, "MainWindow:MainWindow", "This is AutoRun. SI is launching while the computer starts, so is the Board service.");
                // One-shot delay of 8 seconds. timer_Tick stops the timer and detaches itself on
                // its first run.
                timer.Tick += new EventHandler(timer_Tick);
                timer.Interval = TimeSpan.FromSeconds(8);
                timer.Start();
            }
        }
        #endregion

        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Update SendInputUtils screen resolution variables
            SendInputUtils.UpdateScreenCoordinates();
        }

        #region Event Handlers
        /// <summary>
        /// Main window Loaded event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists only once the window has been created, so it is read here
            // rather than in the constructor. Until then MainWindowHandle returns IntPtr.Zero.
            m_hWndVelleVioMain = new WindowInteropHelper(this).Handle;

            try
            {
                Logger.Log(LogLevel.VERBOSE, "MainWindow:Loaded", "Initializing critical objects");

                //Required for the DPI calculations
                DPIUtils.Init(this);

                Logger.Log(LogLevel.VERBOSE, "MainWindow:Loaded", "Creating SBSDKConnector");
                _sbsdkConnector = new SBSDKConnector();
                _sbsdkConnector.Init(MainWindowHandle, true);

                Logger.Log(LogLevel.VERBOSE, "MainWindow:Loaded", "Creating VelleVioController");
                // Called before the controller is built, so App.defaultToolbarState is settled by
                // the time the controller exists.
                SetDefaultToolbarState();
                m_siController = new VelleVioController(_sbsdkConnector);
                m_siController.init();

                Logger.Log(LogLevel.VERBOSE, "MainWindow:Loaded", "Creating DesktopOverlayWindow");
                m_desktopOverlay = new DesktopOverlayWindow(m_siController);

                m_desktopOverlay.Left = -10000;
                m_desktopOverlay.Top = -10000;
                m_desktopOverlay.Width = 1;
                m_desktopOverlay.Height = 1;

                //Register for a tool change event to switch overlays if needed
                _sbsdkConnector.OnToolChange += m_desktopOverlay.Helper_OnToolChange;
                
                m_desktopOverlay.Show();
                m_siController.DesktopOverlay = m_desktopOverlay;

                // start supportive app mgr (if appropriate)
                TornerenUtils.GetInstance();
            }
            catch (Exception excError)
            {
                // The controller is nulled so that closing and timer_Tick skip it. The overlay may
                // still have been created and is closed normally.
                Logger.LogException("MainWindow:Loaded", excError);

                // Explicitly set controller to null in case we did not blow up until after calling init.
                m_siController = null;
            }
        }

        private void SetDefaultToolbarState()
        {
            if (App.bToolbarStateOverride)
            {
                //In the case that one of the specific setting commands is passed to SI from the command line,
                //we need to honor the override provided there
                return;
            }

            // Reached only when no -none or -hide argument was given. The state then comes from
            // settings and from whether a board is attached.
            App.defaultToolbarState = SettingsHelper.GetToolbarStateFromSettings(BoardInfo.GetInstance().HasAttachedBoard());
        }

        /// <summary>
        /// Handles before the window is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CloseControllerAndDesktopOverlay();
        }

        /// <summary>
        /// Handles after the window is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            CloseControllerAndDesktopOverlay();
        }

        private void CloseControllerAndDesktopOverlay()
        {
            // Closing and Closed both call this method, and the flag makes the second call do
            // nothing.
            if (!bControllerAndDesktopOverlayClosed)
            {
                bControllerAndDesktopOverlayClosed = true;
                // SystemEvents is static and holds its handlers, so the handler is removed to
                // release this window. A new delegate for the same method matches the one that was
                // added.
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
                if (null != m_desktopOverlay)
                {
                    // Detaches the same handler that was attached in MainWindow_Loaded before the
                    // overlay closes.
                    _sbsdkConnector.OnToolChange -= m_desktopOverlay.Helper_OnToolChange;
                    m_desktopOverlay.bIsClosing = true;
                    m_desktopOverlay.Close();
                }

                if (null != m_siController)
                {
                    m_siController.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Created with the window on the UI thread, so Tick runs on the UI thread.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Starts SBSDK proxy after a short delay if this instance is AutoRun.
        /// This is to give time to the board service,
        /// otherwise, proxy requests to the not yet running board service.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            Logger.Log(LogLevel.VERBOSE, MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name, "This is AutoRun. {0} minute {1} seconds after SI starts. We'll now start SBSDKProxy and WindowEnumerator thread.", timer.Interval.Minutes, timer.Interval.Seconds);

            // We dont need to have the timer anymore, we already got what we needed.
            timer.Stop();
            timer.Tick -= timer_Tick;

            // The proxy is started before the window enumerator check.
            App.StartSBSDKProxyInstance();

            if (m_siController != null)
            {
                m_siController.CheckToStartWindowEnumerator();
            }
        }
    }
}
