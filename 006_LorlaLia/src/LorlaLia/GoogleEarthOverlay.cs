using System;
using System.Collections.Generic;
using System.Linq;
using TorneNex;
using IOverlay = VelleVioOverlayBase.IOverlay;
using VelleVioOverlayBase;
using DraveZo;
using ObtaDor;
using RenteMex;
using DraleRix;
using DraveZo.SBSDK;
using VellaNia;
using System.Windows;

namespace LorlaLia
{
    /// <summary>
    /// One overlay serves every top-level window of a single process; the shared instance is found
    /// through the static map keyed by process id.
    /// </summary>
    public class GoogleEarthOverlay : SMARTDefaultOverlay
    {
        /// <summary>
        /// Window style bit that marks a window with a system menu; used to tell the main window
        /// from the render windows.
        /// </summary>
        private const int WS_SYSMENU = 0x80000;
        // Gestures on the Google Earth windows go through to the OS, which Google Earth handles itself.
        private const SBSDKWindowGestureProperties PROPERTY_ALL = SBSDKWindowGestureProperties.SendThroughOS;

        private static readonly object _activeOverlaysSync = new object();
        
        // Static map of all the google earth overlay instances, keyed by process id.
        private static Dictionary<int, GoogleEarthOverlay> _activeOverlays = new Dictionary<int, GoogleEarthOverlay>();

        private IntPtr _hWndPrimary = IntPtr.Zero;
        private bool _created = false;

        // Shared HWND lookup table for the secondary windows owned by this program.  It is accessed from
        // multiple threads thus we need to take synchronization ourselves.
        private List<IntPtr> _secondaryHWNDs = new List<IntPtr>();
        private object _secondaryWinsSync = new object();

        // Windows that arrived before the primary window was created; they are added once the primary window exists.
        private List<IntPtr> _pendingWindows = null;

        public GoogleEarthOverlay() : base()
        {
            
        }

        /// <summary>
        /// Registers this instance under the process id before any window is added, so later
        /// windows of the same process reach this instance through CreateOverlay.
        /// </summary>
        public GoogleEarthOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker, INativeInterop nativeInterop)
        {
            lock (_activeOverlaysSync)
            {
                _activeOverlays[processInfo.ProcessId] = this;
            }

            AddSecondaryWindow(helper, processInfo, windowTracker);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// nativeInterop is never passed by either caller here, so NativeInterop.GetInstance always
        /// gets null. Until the primary window arrives, every other window is only queued.
        /// </summary>
        private void AddSecondaryWindow(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker, INativeInterop nativeInterop = null)
        {
            if (!_created)
            {
                INativeInterop interop = NativeInterop.GetInstance(nativeInterop);
                // A top level window with a system menu is the main window, owner of the render windows
                int style = NativeInteropMethods.GetWindowLong(processInfo.HWND, NativeInteropMethods.GWL_STYLE);
                // A window counts as primary only when it has no parent and has the system menu
                // style; any other window is deferred.
                if ((interop.GetParent(processInfo.HWND) == IntPtr.Zero) && ((style & WS_SYSMENU) != 0))
                {
                    _hWndPrimary = processInfo.HWND;
                    // ConstructorInit runs once, for the primary window only, so base state such
                    // as m_helper and m_childWindowMonitor exists only after this point.
                    ConstructorInit(helper, processInfo, windowTracker);
                    _created = true;

                    // Add the windows that arrived before the primary window was created.
                    if (_pendingWindows != null)
                    {
                        // Pending windows are replayed only after _created is set, because
                        // AddSecondaryWindowAfterCreation uses base members that ConstructorInit
                        // sets up. The list is not cleared afterwards.
                        foreach (IntPtr hWnd in _pendingWindows)
                        {
                            AddSecondaryWindowAfterCreation(hWnd);
                        }
                    }
                }
                else
                {
                    // Not the primary window; keep it until the primary window has been created.
                    if (_pendingWindows == null)
                    {
                        _pendingWindows = new List<IntPtr>();
                    }
                    // A window that is not primary is neither registered for input nor added to
                    // _secondaryHWNDs until the primary window exists.
                    _pendingWindows.Add(processInfo.HWND);
                    return;
                }

            }
            else
            {
                AddSecondaryWindowAfterCreation(processInfo.HWND);
            }
        }

        // Adds a secondary window once the primary window has been created and registers it for input.
        private void AddSecondaryWindowAfterCreation(IntPtr secondaryWin)
        {
            // Contains guards against duplicates when the same window is reported more than once.
            lock (_secondaryWinsSync)
            {
                if (!_secondaryHWNDs.Contains(secondaryWin))
                {
                    _secondaryHWNDs.Add(secondaryWin);
                }
            }
            // The window's current children are monitored and registered along with the window
            // itself, so touches on child render surfaces also reach the overlay consumer.
            List<int> hwndList = m_childWindowMonitor.RegisterWindowToMonitor(secondaryWin.ToInt32(), ChildWindowChanged);

            // Windows are registered as touchable only when the overlay is configured as top
            // level.
            SBSDKWindowContactProperties contactHandlingMode = ((_overlayOptions & OverlayOptions.Toplevel) > 0) ? SBSDKWindowContactProperties.PropertyIsTouchableWindow : SBSDKWindowContactProperties.PropertyNone;
            m_helper.GetSBSDKConnector().RegisterWindows(_overlayConsumer, hwndList, true, contactHandlingMode, PROPERTY_ALL);
            m_helper.GetSBSDKConnector().RegisterWindow(_overlayConsumer, secondaryWin.ToInt32(), true, contactHandlingMode, PROPERTY_ALL);
        }

        /// <summary>
        /// Called once per tracked window as each one goes away. Windows that are no longer visible
        /// are pruned, but the shared overlay stays alive until the primary window is hidden.
        /// </summary>
        public override void Close()
        {
            if (_created)
            {
                // Drop the secondary windows that are no longer visible.
                lock (_secondaryWinsSync)
                {
                    int nCnt = _secondaryHWNDs.Count;
                    // The loop runs backwards so RemoveAt does not shift the indexes still to be
                    // visited.
                    for (int i = nCnt - 1; i >= 0; i--)
                    {
                        IntPtr hWndCheck = _secondaryHWNDs[i];
                        if (!NativeInterop.GetInstance(null).IsWindowVisible(hWndCheck))
                        {
                            _secondaryHWNDs.RemoveAt(i);
                        }
                    }
                }

                // Only close the overlay once the primary window is gone.
                if (!NativeInterop.GetInstance(null).IsWindowVisible(_hWndPrimary))
                {
                    base.Close();
                }
            }
        }

        /// <summary>
        /// Each secondary window and its children are registered before the base registers the
        /// attached window.
        /// </summary>
        protected override void RegisterUnderlyingWindows()
        {
            // This overlay handles more than one window thus every secondary window is registered here.
            lock (_secondaryWinsSync)
            {
                foreach (IntPtr hWndPrimary in _secondaryHWNDs)
                {
                    List<int> hwndList = m_childWindowMonitor.RegisterWindowToMonitor(hWndPrimary.ToInt32(), ChildWindowChanged);

                    bool bAlreadyTracking = false;
                    foreach (int hWnd in hwndList)
                    {
                        // If any child window is already registered by another consumer,
                        // registration stops for all remaining windows and the base call is
                        // skipped, because the return leaves the method early.
                        if (m_helper.GetSBSDKConnector().IsWindowRegisteredByOther(hWnd))
                        {
                            bAlreadyTracking = true;
                            break;
                        }
                    }

                    // Another consumer already tracks one of the windows
                    if (bAlreadyTracking)
                    {
                        windowRegistrationChanged(true);
                        return;
                    }

                    SBSDKWindowContactProperties contactHandlingMode = ((_overlayOptions & OverlayOptions.Toplevel) > 0) ? SBSDKWindowContactProperties.PropertyIsTouchableWindow : SBSDKWindowContactProperties.PropertyNone;
                    m_helper.GetSBSDKConnector().RegisterWindows(_overlayConsumer, hwndList, true, contactHandlingMode, PROPERTY_ALL);
                    // This registers the window from the current loop iteration.
                    m_helper.GetSBSDKConnector().RegisterWindow(_overlayConsumer, hWndPrimary.ToInt32(), true, contactHandlingMode, PROPERTY_ALL);
				}
            }

            base.RegisterUnderlyingWindows();
        }

        // Finds the secondary window that is highest in the z-order above the primary window.
        private IntPtr findTopmostSecondary(INativeInterop nativeInterop = null)
        {
            INativeInterop interop = NativeInterop.GetInstance(nativeInterop);
            IntPtr hChild = _hWndPrimary;
            IntPtr hWinTarget = hChild;
            while (hChild != IntPtr.Zero)
            {
                hChild = interop.GetWindow(hChild, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
                if (_secondaryHWNDs.Contains(hChild))
                {
                    hWinTarget = hChild;
                }
            }
            return hWinTarget;
        }

        /// <summary>
        /// The overlay and toolbar are briefly attached to the topmost secondary window, so the
        /// base positions them relative to it. Afterwards the attachment goes back to the primary
        /// window, which the rest of the code relies on.
        /// </summary>
        protected override void tracker_LocationAndZOrderUpdate(Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange, Rect frameRect)
        {
            if (_secondaryHWNDs.Count > 0)
            {
                m_hWndAttached = findTopmostSecondary();
                if (m_toolBar != null)
                {
                    m_toolBar.AttachedHWND = m_hWndAttached;
                }    
            }
            

            base.tracker_LocationAndZOrderUpdate(windowRect, bIsIconic, bIsMaximized, bLocationChange, frameRect);

            // Now restore the attachment to the primary window
            m_hWndAttached = _hWndPrimary; 
            if (m_toolBar != null)
            {
                m_toolBar.AttachedHWND = m_hWndAttached;
            }
        }

        protected override void setToolbarForegroundWindow()
        {
            IntPtr hWndForeground = NativeInteropHelpers.GetTopLevelForegroundWindow();
            if (hWndForeground == _hWndPrimary)
            {
                m_toolBar.IsForegroundWindow = true;
            }
            else
            {
                // The toolbar keeps its foreground state while it is itself in front with its
                // context menu open, so opening the menu does not demote it.
                if (hWndForeground != m_toolBar.HWND || !m_toolBar.IsContextMenuShown())
                {
                    m_toolBar.IsForegroundWindow = false;
                }
            }
        }

        public override IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
        {
            // The overlay matches only googleearth processes whose window class is QWidget; both
            // comparisons ignore case.
            if (processInfo != null && processInfo.ProcessName != null && processInfo.ProcessName.Equals("googleearth", StringComparison.CurrentCultureIgnoreCase)
                && processInfo.ClassName != null && processInfo.ClassName.Equals("QWidget", StringComparison.CurrentCultureIgnoreCase))
            {
                GoogleEarthOverlay overlay = null;
                lock (_activeOverlaysSync)
                {
                    if (_activeOverlays.ContainsKey(processInfo.ProcessId))
                    {
                        overlay = _activeOverlays[processInfo.ProcessId];
                    }
                }

                if (overlay != null)
                {
                    // One overlay per process: add the window to the existing overlay.
                    overlay.AddSecondaryWindow(helper, processInfo, windowTracker);
                    return overlay;
                }
                else
                {
                    return new GoogleEarthOverlay(helper, processInfo, windowTracker, null);     
                }
            }
            else
            {
                return null;
            }
        }
    }
}
