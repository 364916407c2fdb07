/*
 * Attaches an ink overlay to word-processor, spreadsheet and presentation processes and keeps its
 * mode and toolbar in step with an in-application add-in. CreateOverlay picks the process by name.
 * The constructor records the app type and the always-on setting, then Initialize starts a
 * one-shot 5-second timer that may offer an add-in popup. Every mode change goes through
 * m_toolbar_VelleVioActivationChanged. While the add-in is active, switches between ink-over and
 * pen modes are handed out through WriteOverEnabled, and the switch is applied when ProcessMessage
 * later receives WindowRegistered. The AddInIsActive setter, SetToolbarState and GetToolBarTitle
 * all read the same add-in, pens-tab and attached-board state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraveZo;
using VelleVioOverlayBase;
using ObtaDor;
using System.Globalization;
using DraleRix;
using RenteMex;
using RenteMex.View;
using ToolbarMain = RenteMex.View.ToolbarMain;
using LorlaLia;
using System.Windows.Threading;


namespace PrinoVia
{
    /// <summary>
    /// Signature of WriteOverEnabled, which is raised with true for a requested switch into an
    /// ink-over mode and with false for a switch out of one, but only while the add-in is active.
    /// </summary>
    public delegate void WriteOverEnabledHandler(bool enabled);

    /// <summary>
    /// Implements IToolBarTitleSource so the toolbar asks GetToolBarTitle for its title; the
    /// constructor, the AddInIsActive setter and the pens-tab messages register this instance as
    /// TitleSource.
    /// </summary>
    public class OfficeOverlay : SMARTDefaultOverlay, IToolBarTitleSource
    {
        #region protected Instance Variables
        /// <summary>
        /// Created in the constructor with ShowPenToolRibbon as its callback; Initialize treats a
        /// null value as "constructor not finished yet".
        /// </summary>
        protected OfficeToolbarToolPanel _toolbarToolPanel = null;
        /// <summary>
        /// Created the first time the add-in becomes inactive while the pens tab is supported, then
        /// reused.
        /// </summary>
        protected OfficeToolbarNoAddinPanel _toolbarNoAddinPanel = null;

        /// <summary>
        /// Set only while a mode change requested by the add-in is applied. This makes
        /// m_toolbar_VelleVioActivationChanged apply the change itself instead of sending it back
        /// through WriteOverEnabled.
        /// </summary>
        private bool _bProcessingAddinMessage = false;
        /// <summary>
        /// Set by the "noofficepenstab" message and cleared by "resetofficepenstab"; while set, the
        /// toolbar gets no menu panels and GetToolBarTitle never returns the add-in title.
        /// </summary>
        private bool _bNoPensTabSuport = false;
        /// <summary>
        /// Pen and eraser bubble counters; ShowPenColorNotificationBubble lets each kind through
        /// only while its counter is 0, so each passes once per overlay.
        /// </summary>
        private int m_iPenNotiCount = 0;
        private int m_iEraserNotiCount = 0;
        /// <summary>
        /// Left at the enum default for "knitramstest" or any unmatched process name; passed to the
        /// add-in uninstall in Close.
        /// </summary>
        private OfficeApps _currentAppType;

        public event WriteOverEnabledHandler WriteOverEnabled;

        /// <summary>
        /// True only when ShowForegroundOnly is the int 1 and the IsMPPEInstalledAndActivated check
        /// passes; without an attached board it keeps the overlay window shown and the toolbar
        /// opened after mode changes.
        /// </summary>
        private bool _bAlwaysOnMode = false;
        /// <summary>
        /// One-shot: the tick handler stops it before doing anything else.
        /// </summary>
        private DispatcherTimer addinConnectTimer = new DispatcherTimer();
        /// <summary>
        /// Set only when the first registration actually switched to always-on acetate, so a
        /// registration seen while acetate is on demand does not stop a later one from switching.
        /// </summary>
        private bool bFirstWindowRegistrationReceived = false;
        /// <summary>
        /// Makes AddInIsInstalled report true without asking the add-in utilities.
        /// </summary>
        private bool bFunctionalTestMode = false;
        bool _addInIsActive = false;

       

        /// <summary>
        /// Builds an instance with no helper, timer handler or panels; CreateOverlay can be called
        /// on it, and Initialize would return at once because _toolbarToolPanel stays null.
        /// </summary>
        public OfficeOverlay()
        {

        }

        public OfficeOverlay(IOverlayHelper helper, DraveZo.IProcessInfo processInfo,
                            IWindowTracker windowTracker) : base(helper, processInfo, windowTracker)
        {
            // A null process name becomes empty and falls to the default case, leaving the app
            // type at its enum default.
            string processName = (processInfo.ProcessName != null) ? processInfo.ProcessName.ToLower() : "";
            switch (processName)
            {
                case  "winword":
                    _currentAppType = OfficeApps.OFFICE_WORD;
                    break;
                case "excel":
                    _currentAppType = OfficeApps.OFFICE_EXCEL;
                    break;
                case "powerpnt":
                    _currentAppType = OfficeApps.OFFICE_PPT;
                    break;
                // The test process sets test mode only; the app type stays unset.
                case "knitramstest":
                    bFunctionalTestMode = true;
                    break;
                default:
                    break;
            }
            // Must be set before the Initialize call below, since Initialize returns early while
            // this panel is null.
            _toolbarToolPanel = new OfficeToolbarToolPanel(ShowPenToolRibbon);

            if (m_toolBar != null)
            {
                m_toolBar.TitleSource = this;
                m_toolBar.SetOfficeOverlay = true;
            }
            addinConnectTimer.Interval = TimeSpan.FromSeconds(5);
            addinConnectTimer.Tick += new EventHandler(addinConnectTimer_Tick);

            // Only an int setting is honoured; any other type or a missing value leaves always-on
            // mode false.
            object obj = Settings.GetSettingValue(null, "ShowForegroundOnly", null);
            if (((obj != null) && obj is int))
            {
                _bAlwaysOnMode = ((int)obj == 1) ? true : false;
                if (_bAlwaysOnMode && !SettingsHelper.IsMPPEInstalledAndActivated(false))
                    _bAlwaysOnMode = false;
            }
            // Second call to Initialize; now that the panel exists it runs in full.
            Initialize();
        }

        /// <summary>
        /// We really need to do this stuff AFTER the overlay loop has been started.
        /// It runs at the end of the constructor, once the base constructor has started the overlay loop.
        /// 
        /// With that in mind, Do "not" do your init in the constructor.
        /// </summary>
        public override void Initialize()
        {
            // The base constructor calls this before the constructor above has set the timer,
            // panel and settings up; that constructor calls it again at its end.
            if (_toolbarToolPanel == null)
                return;
            // Started here, so the add-in check in the tick handler runs 5 seconds after
            // initialization.
            addinConnectTimer.Start();
            base.Initialize();
            if (m_toolBar != null)
            {
                object obj = Settings.GetSettingValue(null, "OfficeAcetateMode", null);
                // A missing or non-int OfficeAcetateMode falls back to on-demand.
                Settings.OFFICEOVERLAYMODE officeOverlayMode = ((obj != null) && obj is int) ?
                                                        (Settings.OFFICEOVERLAYMODE)obj :
                                                        Settings.OFFICEOVERLAYMODE.OFFICE_OVERLAY_MODE_ON_DEMAND;
                // With the add-in inactive, AddInIsActive is false, so the switch to VELLEVIOMODE
                // is applied directly instead of being handed out through WriteOverEnabled.
                if (((officeOverlayMode == Settings.OFFICEOVERLAYMODE.OFFICE_OVERLAY_MODE_ALWAYS_ON) ||
                     !AddInIsActive))
                {
                     m_toolbar_VelleVioActivationChanged(OverlayMode.VELLEVIOMODE, true, true);
                }
            }
        }

        #endregion

        #region IOverlay Interface

        public override IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
        {
            // Index 2 is "powerpnt"; on Windows XP only that process gets an overlay, elsewhere
            // all four names do.
            string[] applicationList = { "winword", "excel", "powerpnt", "knitramstest" };
            if (processInfo.ProcessName != null && windowTracker != null)
            {
                string processName = processInfo.ProcessName.ToLower();
                if ((Constants.IsWindowsXP() && (applicationList[2] == processName)) ||
                    (!Constants.IsWindowsXP() && applicationList.Contains(processName)))
                {
                    return new OfficeOverlay(helper, processInfo, windowTracker);
                }
            }
            // Null means no overlay is created, also when the process name or the window tracker
            // is missing.
            return null;
        }

        #endregion

        #region Menu request Handling
        /// <summary>
        /// Menu action requests are ignored for this overlay.
        /// </summary>
        protected override void HandleMenuActionRequest(String requestType, params object[] args)
        {
        }

        /// <summary>
        /// Callback of the tool panel: it hides the context menu, shows the eraser bubble for
        /// "ChangeToolToEraser", and forwards every event ID to the add-in together with the
        /// attached window handle.
        /// </summary>
        internal void ShowPenToolRibbon(string eventID)
        {
            if (m_toolBar != null)
            {
                m_toolBar.HideContextMenu();
                if (eventID == "ChangeToolToEraser")
                {
                    ShowPenColorNotificationBubble(true);
                }
                // recreate dictionary for message and send to add-in
                Dictionary<string, string> dictMessageData = new Dictionary<string, string>();
                dictMessageData["Type"] = "OverlayMessage";
                dictMessageData["SubType"] = eventID;
                // IntPtr.ToString gives the handle as a decimal string, the same form
                // ProcessMessage parses back from HWND with int.Parse.
                dictMessageData["HWND"] = m_hWndAttached.ToString();
                m_helper.SendAddinMessage(m_hWndAttached, dictMessageData);
            }
        }
        #endregion

        #region OfficeOverlay property and related help methods
        /// <summary>
        /// The setter reconfigures the toolbar on every assignment, even when the value does not
        /// change, so assigning the same value is a way to refresh the panels.
        /// </summary>
        public bool AddInIsActive
        {
            get
            {
                return _addInIsActive;
            }
            set
            {
                _addInIsActive = value;
                if (m_toolBar != null)
                {
                    if (value== true)
                    {
                        // recover tool bar menu
                        m_toolBar.MenuPanelInactive = _bNoPensTabSuport ? (IToolbarPanel)null : (IToolbarPanel)_toolbarToolPanel;
                        m_toolBar.TitleSource = this;
                        // The round control button starts active only when no board is attached.
                        m_toolBar.ToolbarControlVelleVioActive = BoardInfo.GetInstance().HasAttachedBoard() ? false : true;
                        // Reapplies the current state so the SetToolbarState override can switch
                        // between VISIBLE and VISIBLE_Y_TOOLS now that the add-in is active.
                        SetToolbarState(m_toolbarState);

                        // set to acetate mode if acetate mode was set
                        object obj = Settings.GetSettingValue(null, "OfficeAcetateMode", null);
                        // AddInIsActive is already true here and no add-in message is being
                        // processed, so from pen or overlay mode this request is handed out
                        // through WriteOverEnabled(true) instead of being applied.
                        if (((obj != null) && (obj is int)) &&
                            ((Settings.OFFICEOVERLAYMODE)obj == Settings.OFFICEOVERLAYMODE.OFFICE_OVERLAY_MODE_ALWAYS_ON))
                        {
                            // VELLEVIONOMENUMODE is the ink-over mode used for always-on acetate.
                            m_toolbar_VelleVioActivationChanged(OverlayMode.VELLEVIONOMENUMODE, true, true);
                        }
                    }
                    else
                    {
                        // Add-in inactive: the tools panel is removed from the toolbar.
                        m_toolBar.MenuPanelInactive = null;

                        if (_bNoPensTabSuport == false)
                        {
                            if (_toolbarNoAddinPanel == null)
                                _toolbarNoAddinPanel = new OfficeToolbarNoAddinPanel();
                            // Shows the warning and help-link panel in place of the tools.
                            m_toolBar.MenuPanelInfo = _toolbarNoAddinPanel;
                            // An add-in that is installed but inactive only gets its control
                            // button turned on; the mode is left as it is.
                            if (AddInIsInstalled() == false)
                            {
                                if (m_toolBar.ToolbarMenuVelleVioActive == false)
                                    m_toolBar.ToolbarMenuVelleVioActive = true;

                                // Without an installed add-in the in-document pen modes cannot
                                // work, so the overlay is forced to an ink-over mode.
                                // VELLEVIOPENMODE maps to VELLEVIONOMENUMODE, and any other mode
                                // maps to VELLEVIOMODE. The value is not saved.
                                if (m_overlayMode != OverlayMode.VELLEVIOMODE && m_overlayMode != OverlayMode.VELLEVIONOMENUMODE)
                                {
                                    m_toolbar_VelleVioActivationChanged(
                                        OverlayMode.VELLEVIOPENMODE == m_overlayMode ?
                                        OverlayMode.VELLEVIONOMENUMODE : OverlayMode.VELLEVIOMODE, false);
                                }
                            }
                            // restore settings where add-in was inactive
                            else
                            {
                                m_toolBar.ToolbarControlVelleVioActive = true;
                            }
                        }
                        else
                        {
                            // Without pens-tab support, neither the tools panel nor the info panel
                            // is shown.
                            m_toolBar.MenuPanelInfo = null;
                        }
                    }
                }
            }
        }
        #endregion

        #region Virtual Function Overrides
        /// <summary>
        /// While the add-in is active and no add-in message is being processed, ink-over switches
        /// are handed out and the method returns; otherwise the toolbar UI is set for the board
        /// state, the base applies the mode, and the toolbar state is reapplied.
        /// </summary>
        protected override void m_toolbar_VelleVioActivationChanged(OverlayMode newMode, bool bSaveValue = true, bool animate = true, bool bApplyToAllOverlays = false)
        {
            #region Handle the case where In the state of Overlay-Standard and request VelleVio
            // When the mode does not change, nothing is handed out and the UI and base steps still
            // run.
            if (m_overlayMode != newMode)
            {
                // Example: in VELLEVIOPENMODE with the add-in active, a request for VELLEVIOMODE
                // raises WriteOverEnabled(true), turns the control on and returns; the base is not
                // called, so the mode stays unchanged until a WindowRegistered message applies it.
                if (AddInIsActive && (_bProcessingAddinMessage == false))
                {
                    if (((m_overlayMode == OverlayMode.VELLEVIOPENMODE) || (m_overlayMode == OverlayMode.OVERLAYMODE)) &&
                        ((newMode == OverlayMode.VELLEVIOMODE) || (newMode == OverlayMode.VELLEVIONOMENUMODE)))
                    {
                        if (WriteOverEnabled != null)
                            WriteOverEnabled(true);

                        // make sure round button represents correct state.
                        if (m_toolBar != null)
                            m_toolBar.ToolbarControlVelleVioActive = true;

                        return;
                    }
                }

                // The opposite direction: leaving an ink-over mode for OVERLAYMODE or
                // VELLEVIOPENMODE raises WriteOverEnabled(false) and leaves the mode unchanged.
                if (AddInIsActive && (_bProcessingAddinMessage == false))
                {
                    if (((m_overlayMode == OverlayMode.VELLEVIOMODE) || (m_overlayMode == OverlayMode.VELLEVIONOMENUMODE)) &&
                        ((newMode == OverlayMode.OVERLAYMODE) || (newMode == OverlayMode.VELLEVIOPENMODE)))
                    {
                        if (WriteOverEnabled != null)
                            WriteOverEnabled(false);

                        // make sure round button represents correct state.
                        if (m_toolBar != null)
                            m_toolBar.ToolbarControlVelleVioActive = false;

                        return;
                    }
                }
            }
            #endregion

            #region setting toolbar state
            bool bHasAttachedBoard = BoardInfo.GetInstance().HasAttachedBoard();
            if (bHasAttachedBoard == false)
            {
                // Without an attached board, modes whose numeric value is at least 4 get the
                // ink-over toolbar look; HIDDEN hides the overlay window and NOMENU shows it
                // first.
                if ((int)newMode >= 4)
                {
                    if (newMode == OverlayMode.HIDDEN)
                    {
                        HideOverlayWindow();
                    }
                    else if (newMode == OverlayMode.NOMENU)
                    {
                        // note: called ShowOverlayWindow instead of 
                        // TemporarilyHide to make sure overlay window is
                        // visible because we want to do post paint now
                        ShowOverlayWindow();
                    }
                    UpdateToolbarMenuUI(true, true);
                }
            }
            else
            {
                // With a board attached, leaving a mode valued 4 or more for OVERLAYMODE hides the
                // window and collapses the toolbar, or only drops the office look when the pens
                // tab is unsupported.
                if ((int)m_overlayMode >= 4 && (newMode == OverlayMode.OVERLAYMODE))
                {
                    HideOverlayWindow();
                    if (_bNoPensTabSuport == false)
                        UpdateToolbarMenuUI(false);
                    else
                        m_toolBar.SetOfficeOverlay = false;
                }
            }
            #endregion



            // The base performs the actual mode change, with the save, animation and all-overlays
            // flags passed through.
            base.m_toolbar_VelleVioActivationChanged(newMode, bSaveValue, animate, bApplyToAllOverlays);
            // Reapplies the current toolbar state after the change, so the SetToolbarState
            // override can adjust it to the overlay mode.
            SetToolbarState(m_toolbarState);
            // In always-on mode without a board the window stays shown; OVERLAYMODE collapses the
            // toolbar with SetOfficeOverlay false, because bHasAttachedBoard is passed as false,
            // and every other mode opens it.
            if (_bAlwaysOnMode && !bHasAttachedBoard)
            {
                ShowOverlayWindow();
                UpdateToolbarMenuUI((newMode != OverlayMode.OVERLAYMODE) ? true : false, false);
            }
        }

        /// <summary>
        /// bVelleVio true shows the ink-over toolbar: it opens the toolbar in always-on mode and
        /// squeezes it otherwise. False collapses the toolbar, and bHasAttachedBoard decides
        /// whether the office overlay look is used.
        /// </summary>
        private void UpdateToolbarMenuUI(bool bVelleVio, bool bHasAttachedBoard = true )
        {
            if (m_toolBar != null)
            {
                if (bVelleVio == true)
                {
                    m_toolBar.SetOfficeOverlay = false;
                    m_toolBar.ToolbarMenuVelleVioActive = true;
                    m_toolBar.ToolbarControlVelleVioActive = true;
                    if (_bAlwaysOnMode == true)
                    {
                        m_toolBar.ToolbarRenderState = ToolbarMain.ToolbarDisplayState.OPENED;
                        // The opened always-on toolbar shows no active menu panel.
                        m_toolBar.MenuPanelActive = null;
                    }
                    else
                        m_toolBar.ToolbarRenderState = ToolbarMain.ToolbarDisplayState.SQUEEZED;
                }
                else
                {
                    // Example: collapsing with bHasAttachedBoard false and always-on mode true
                    // sets SetOfficeOverlay to false; with always-on mode false it sets it to
                    // true.
                    if (bHasAttachedBoard)
                        m_toolBar.SetOfficeOverlay = true;
                    else
                        m_toolBar.SetOfficeOverlay = !_bAlwaysOnMode;
                    m_toolBar.ToolbarMenuVelleVioActive = false;
                    m_toolBar.ToolbarControlVelleVioActive = false;
                    m_toolBar.ToolbarRenderState = ToolbarMain.ToolbarDisplayState.COLLAPSED;
                }
            }
        }

        /// <summary>
        /// Runs the base handling first. A non-int ShowForegroundOnly value resets always-on mode
        /// to false, whereas the constructor leaves it unchanged. No mode change runs here, so the
        /// new value takes effect at the next mode change.
        /// </summary>
        public override void SettingUpdated(string settingSubtype, object newValue)
        {
            base.SettingUpdated(settingSubtype, newValue);

            if (settingSubtype == "ShowForegroundOnly")
            {
                if ((newValue != null) && (newValue is int))
                {
                    _bAlwaysOnMode = ((int)newValue == 1) ? true : false;
                    if (_bAlwaysOnMode && !SettingsHelper.IsMPPEInstalledAndActivated(false))
                        _bAlwaysOnMode = false;
                }
                else
                    _bAlwaysOnMode = false;
            }
        }

        /// <summary>
        /// Adjusts the requested state only when a board is attached: VISIBLE becomes
        /// VISIBLE_Y_TOOLS when the add-in is active in pen or overlay mode, and VISIBLE_Y_TOOLS
        /// becomes VISIBLE in any other mode. Without a board the state passes through unchanged.
        /// </summary>
        public override void SetToolbarState(ToolbarState state)
        {
            ToolbarState newState = state;
            if (BoardInfo.GetInstance().HasAttachedBoard())
            {
                if (state == ToolbarState.VISIBLE   && AddInIsActive)
                {
                    if (m_overlayMode == OverlayMode.VELLEVIOPENMODE ||
                        m_overlayMode == OverlayMode.OVERLAYMODE)
                        newState = ToolbarState.VISIBLE_Y_TOOLS;
                }
                else if ((state == ToolbarState.VISIBLE_Y_TOOLS) && (m_overlayMode != OverlayMode.VELLEVIOPENMODE &&
                     m_overlayMode != OverlayMode.OVERLAYMODE))
                {
                    newState = ToolbarState.VISIBLE;
                }
            }

            base.SetToolbarState(newState);
        }

        public void ProcessMessage(Dictionary<string, string> messageData)
        {
            // The dictionary indexer throws KeyNotFoundException if the message has no Type entry.
            string messageType = messageData["Type"];
            if (messageType == "WindowRegistered")
            {
                string status = null;
                messageData.TryGetValue("Register", out status);
                if (status != null)
                {
                    bool bRegister = false;
                    // A Register value that cannot be parsed counts as false and selects
                    // VELLEVIOMODE.
                    bool.TryParse(status, out bRegister);
                    // With the flag set, the change the add-in asked for is applied directly
                    // instead of being handed back through WriteOverEnabled; the mode is not
                    // saved.
                    _bProcessingAddinMessage = true;
                    m_toolbar_VelleVioActivationChanged(bRegister ? OverlayMode.VELLEVIOPENMODE : OverlayMode.VELLEVIOMODE, false);
                    _bProcessingAddinMessage = false;

                    // The flag is cleared again here, so on the first registration with always-on
                    // acetate the switch to VELLEVIONOMENUMODE is handed out through
                    // WriteOverEnabled(true) if the add-in is active.
                    if (bRegister && (bFirstWindowRegistrationReceived == false))
                    {
                        // set to acetate mode if acetate mode was set
                        object obj = Settings.GetSettingValue(null, "OfficeAcetateMode", null);
                        Settings.OFFICEOVERLAYMODE officeOverlayMode = ((obj != null) && obj is int) ?
                                                                (Settings.OFFICEOVERLAYMODE)obj :
                                                                Settings.OFFICEOVERLAYMODE.OFFICE_OVERLAY_MODE_ON_DEMAND;
                        if (officeOverlayMode == Settings.OFFICEOVERLAYMODE.OFFICE_OVERLAY_MODE_ALWAYS_ON)
                        {
                            m_toolbar_VelleVioActivationChanged(OverlayMode.VELLEVIONOMENUMODE, true, true);
                            bFirstWindowRegistrationReceived = true;
                        }



                    }
                }
            }
            else if (messageType == "OverlayMessage" && m_toolBar != null)
            {
                string subMessageType = null;
                messageData.TryGetValue("SubType", out subMessageType);
                // The add-in has no pens tab: the tools panel is dropped and the flag keeps later
                // AddInIsActive assignments from installing any panel.
                if (subMessageType == "noofficepenstab")
                {
                    _bNoPensTabSuport = true;
                    m_toolBar.TitleSource = this;
                    m_toolBar.MenuPanelInactive = null;
                    m_toolBar.SetOfficeOverlay = false;
                }
                else if (subMessageType == "resetofficepenstab")
                {
                    _bNoPensTabSuport = false;
                    m_toolBar.TitleSource = this;
                    m_toolBar.MenuPanelInactive = null;
                    // Must follow clearing _bNoPensTabSuport, so that the setter installs the
                    // tools panel.
                    AddInIsActive = true;
                    m_toolBar.SetOfficeOverlay = true;
                    if (!BoardInfo.GetInstance().HasAttachedBoard())
                    {
                        m_toolBar.SetOfficeOverlay = false; // add in and Smart board are pair
                    }
                }
                else if (subMessageType == "addinshuttingdown")
                {
                    AddInIsActive = false;
                }
                else if (subMessageType == "HideOverlay")
                {
                    // A missing or non-numeric HWND leaves 0, which matches only an attached
                    // handle of 0.
                    int messageHandle = 0;
                    try
                    {
                        string handle = messageData["HWND"];
                        messageHandle = int.Parse(handle, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                    // Hide and show requests apply only to the overlay attached to the named
                    // window; others ignore them.
                    if (messageHandle == m_hWndAttached.ToInt32())
                    {
                        TemporarilyHide(true);
                    }
                }
                else if (subMessageType == "ShowOverlay")
                {
                    int messageHandle = 0;
                    try
                    {
                        string handle = messageData["HWND"];
                        messageHandle = int.Parse(handle, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                    if (messageHandle == m_hWndAttached.ToInt32())
                    {
                        TemporarilyHide(false);
                    }
                }
                // such as paste from printer and cabinet
                else if (subMessageType == "ClearAllInk")
                {
                    // Clears all ink on the overlay.
                    ClearInk();
                }
                else
                {
                    /* set toolbar state to make sure OK state.*/
                    SetToolbarState(m_toolbarState);
                    if (subMessageType == "showchoosecolorbubble")
                    {
                        // Bubbles are skipped while the toolbar context menu is open.
                        if (m_toolBar.IsContextMenuShown() == false)
                        {
                            ShowPenColorNotificationBubble(false);
                        }
                    }
                    else if (subMessageType == "showeraserbubble")
                    {
                        if (m_toolBar.IsContextMenuShown() == false)
                        {
                            ShowPenColorNotificationBubble(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets a bubble through only in OVERLAYMODE or VELLEVIOPENMODE, when the popup setting is
        /// not disabled and that kind has not passed before; it then increments the counter for
        /// that kind.
        /// </summary>
        private void ShowPenColorNotificationBubble(bool bEraser)
        {
            if (m_overlayMode != OverlayMode.OVERLAYMODE &&
                m_overlayMode != OverlayMode.VELLEVIOPENMODE)
            {
                return;
            }

            object obj = Settings.GetSettingValue(null, "OfficePenEraserPopupMode", null);
            // A missing or non-int setting falls back to on-demand.
            Settings.OFFICPENERASERPOPUPMODE officePenEraserPopupMode = ((obj != null) && obj is int) ?
                                                                        (Settings.OFFICPENERASERPOPUPMODE)obj :
                                                                        Settings.OFFICPENERASERPOPUPMODE.OFFICE_PENERASERPOPUP_MODE_ON_DEMAND;
            if (officePenEraserPopupMode == Settings.OFFICPENERASERPOPUPMODE.OFFICE_PENERASERPOPUP_MODE_DISABLED)
            {
                return;
            }

            if (m_iEraserNotiCount >= 1 && bEraser == true)
                return;
            if (m_iPenNotiCount >= 1 && bEraser == false)
                return;

            if (bEraser)
                m_iEraserNotiCount++;
            else
                m_iPenNotiCount++;
        }

        /// <summary>
        /// Unlike ShowPenToolRibbon, this message carries no HWND entry, only Type and SubType.
        /// </summary>
        public void SendOverlayMessageToAddin(string overlayMessage)
        {
            Dictionary<String, String> dict = new Dictionary<string, string>();
            dict["Type"] = "OverlayMessage";
            dict["SubType"] = overlayMessage;
            m_helper.SendAddinMessage(m_hWndAttached, dict);
        }

        public override void Close()
        {
            // Uninstalls the add-in for the recorded app type before the base close; for the test
            // process the app type is the enum default.
            OfficeAddinUtils.UninstallOfficeAddin(_currentAppType, true);

            base.Close();
        }
        #endregion


        /// <summary>
        /// Maps the mode to a title. HIDDEN uses _preNoBoardsState, and NOMENU uses the toolbar's
        /// ink-over flag. Without an attached board, OVERLAYMODE maps to VELLEVIOMODE and
        /// VELLEVIOPENMODE maps to VELLEVIONOMENUMODE, so the add-in title is never returned in
        /// that case. The add-in title is returned only when the add-in is active, the pens tab is
        /// supported and the mapped mode is overlay or pen.
        /// </summary>
        public string GetToolBarTitle(OverlayMode currentMode)
        {
            OverlayMode compareMode = currentMode;
            if (currentMode == OverlayMode.HIDDEN  )
                compareMode = _preNoBoardsState;
            else if (m_toolBar != null && currentMode == OverlayMode.NOMENU)
                compareMode = (m_toolBar.ToolbarMenuVelleVioActive == true) ? OverlayMode.VELLEVIOMODE : OverlayMode.OVERLAYMODE;

            // when detached board
            bool bHasAttachedBoard = BoardInfo.GetInstance().HasAttachedBoard();
            if (bHasAttachedBoard == false)
            {
                if (compareMode == OverlayMode.OVERLAYMODE || compareMode == OverlayMode.VELLEVIOPENMODE)
                    compareMode = (compareMode == OverlayMode.OVERLAYMODE) ? OverlayMode.VELLEVIOMODE : OverlayMode.VELLEVIONOMENUMODE;
            }

            if (_addInIsActive == true && !_bNoPensTabSuport)
            {
                if (compareMode == OverlayMode.OVERLAYMODE || compareMode == OverlayMode.VELLEVIOPENMODE)
                {
                    return "Microsoft Ink";
                }
            }

            return "VelleVio";
        }

        private void addinConnectTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first, so the popup check runs at most once per Start.
            addinConnectTimer.Stop();
            // The popup is offered only when the overlay is not closing, no add-in is active or
            // installed, and the toolbar is loaded and visible.
            if (!bIsClosing && AddInIsActive == false && AddInIsInstalled() == false &&
                (m_toolBar != null && m_toolBar.IsLoaded && m_toolBar.IsVisible))
            {
                // Assigning false re-runs the setter, which installs the no-add-in info panel.
                AddInIsActive = false;

                if (m_toolBar.Location != null)
                {
                    // The key is opened writable under the current user; if it does not exist, no
                    // popup is shown and nothing is recorded.
                    Microsoft.Win32.RegistryKey imeKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\SMART Technologies\VelleVio",
                                                                                                    true);
                    if (imeKey != null)
                    {
                        object value = imeKey.GetValue("OfficeUpgradeWarningShown");
                        if (value == null || (((int)value) != 1))
                        {
                            AddinAvailablePopup popup = new AddinAvailablePopup();
                            // Example for Top: with toolbar Left 0, Top 0, Width 400 and Height 40
                            // and a popup 200 wide, Target is (300, 20), popup Left is 300 - 100 =
                            // 200 and popup Top is 40.
                            switch (m_toolBar.Location.Dock)
                            {
                                case System.Windows.Controls.Dock.Top:
                                    popup.Target = new System.Windows.Point(m_toolBar.Left + m_toolBar.Width * 3 / 4,
                                                               m_toolBar.Top + m_toolBar.Height / 2);
                                    popup.Left = m_toolBar.Left + m_toolBar.Width * 3 / 4 - popup.Width / 2;
                                    popup.Top = m_toolBar.Top + m_toolBar.Height;
                                     break;
                                case System.Windows.Controls.Dock.Bottom:
                                    popup.Target = new System.Windows.Point(m_toolBar.Left + m_toolBar.Width * 3 / 4,
                                                                m_toolBar.Top + m_toolBar.Height / 2);
                                    popup.Left = m_toolBar.Left + m_toolBar.Width * 3 / 4 - popup.Width / 2;
                                    popup.Top = m_toolBar.Top - m_toolBar.Height - popup.Height;
                                    break;
                                case System.Windows.Controls.Dock.Left:
                                    popup.Target = new System.Windows.Point(m_toolBar.Left + m_toolBar.Width * 3 / 4,
                                                                m_toolBar.Top + m_toolBar.Height / 2);
                                    popup.Left = m_toolBar.Left + m_toolBar.Width + 10;
                                    popup.Top = m_toolBar.Top + m_toolBar.Height * 3 / 4 - popup.Height / 2;
                                    break;
                                case System.Windows.Controls.Dock.Right:
                                    popup.Target = new System.Windows.Point(m_toolBar.Left + m_toolBar.Width / 2,
                                                                m_toolBar.Top + m_toolBar.Height * 3 / 4);
                                    popup.Left = m_toolBar.Left - popup.Width;
                                    popup.Top = m_toolBar.Top + m_toolBar.Height * 3 / 4 - popup.Height / 2;
                                    break;
                            }
                            popup.StartTimer();
                            // Records that the popup was shown, so each user sees it at most once.
                            imeKey.SetValue("OfficeUpgradeWarningShown", 1);
                        }
                    }
                }
            }
        }

      

        /// <summary>
        /// Test mode counts as installed; otherwise the add-in utilities are asked about the
        /// attached window through the privileged access client.
        /// </summary>
        bool AddInIsInstalled()
        {
            if (bFunctionalTestMode)
                return true;
            return OfficeAddinUtils.HasInstalledAddin(m_helper.GetPrivilegedAccessClient(), m_hWndAttached);
        }
    }
}
