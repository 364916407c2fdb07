/*
 * Runs a small floating toolbar window over a running slide show. It polls an IPPTInfoProvider
 * every 100 ms to keep the slide counter, the previous button and the sharing buttons in step with
 * the show. Button clicks become events for the owner: PreviousButtonClicked, NextButtonClicked,
 * PointerButtonClicked, SlideChanged and the string-keyed ActionRequested. Three DispatcherTimers
 * share the UI thread: one fades the window to half opacity after inactivity, one closes the touch
 * instruction popup, and one drives the state polling. Dragging the menu grip moves the window
 * inside the presentation rectangle and flips the menu's docking near the top or right edge. Other
 * handlers start screen capture through registry-configured commands, place a pointer window, and
 * post registered window messages to an external window found by class name.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using DraveZo;

namespace VelleVio.PPTToolbar
{
    using SBSDKUtilities;
 
    /// <summary>
    /// Interaction logic for ToolBarWindow.xaml
    /// </summary>
    /// 

    public partial class ToolBarWindow : Window
    {
        #region member variables

        /// <summary>
        /// Raised with no arguments. Previous_Click and Next_Click raise these only when a handler
        /// is attached, and only then do they hide the context menu first.
        /// </summary>
        public event ButtonClickHandler PreviousButtonClicked;
        public event ButtonClickHandler NextButtonClicked;
        /// <summary>
        /// Raised by Pointer_Activate after a pointer window is created, in both the touch and
        /// non-touch branches. It is not raised once the show has reached its end.
        /// </summary>
        public event ButtonClickHandler PointerButtonClicked;
        /// <summary>
        /// Generic request channel. The first argument is one of the Action* string constants, and
        /// the second carries the data for that request: a screen point, a zero-based slide index
        /// or an empty object array.
        /// </summary>
        public event ActionRequestHandler ActionRequested;
        /// <summary>
        /// Receives the index of the slide being left, before m_currentSlideIndex is overwritten,
        /// so a subscriber can still act on the old slide.
        /// </summary>
        public event SlideChangedHandler SlideChanged;

        /// <summary>
        /// Sentinel slide index from GetCurrentSlideIndex. The state-matching tick treats it as the
        /// show having terminated, provided ActionRequested has a subscriber.
        /// </summary>
        public const int PPTAccessError = -5;

        /// <summary>
        /// Fade timing. After the last dismissal, timer_Tick waits timeBeforeFadeMs. Then it lowers
        /// Opacity by 0.0075 per 30 ms tick from maxOpacity towards minOpacity, which takes about
        /// 67 ticks, roughly 2 s.
        /// </summary>
        private const int timeBeforeFadeMs = 1000;
        private const int durationOfFadeMs = 2000;
        /// <summary>
        /// How long the touch instruction popup may stay open. popupTimer_Tick compares against it
        /// every 100 ms.
        /// </summary>
        private const int durationOfPopupMs = 5000;
        private const double maxOpacity = 1.0;
        private const double minOpacity = 0.500;

        /// <summary>
        /// Size of the pointer window in device pixels. Pointer_Activate divides it by the DPI
        /// factors when it centres the window in WPF units.
        /// </summary>
        private const int PointerWindowWidth = 132;
        private const int PointerWindowHeight = 132;

        /// <summary>
        /// Extended-style index and flag for GetWindowLong/SetWindowLong. windowToolBar_Loaded adds
        /// WS_EX_NOACTIVATE so that clicking the toolbar does not make it the active window.
        /// </summary>
        public const int GWL_EXSTYLE = (-20);
        public const int WS_EX_NOACTIVATE = 0x08000000;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex); 
        
        private static double allowedDiff = 10; //Rect diff no more than 10 wil be considered as a true diff

        /// <summary>
        /// Pack URIs for the next and back button images, in enabled and disabled forms.
        /// </summary>
        private const string imgNext = "/PPTToolbar;component/Images/page_next_24x24.png";
        private const string imgNextDisabled = "/PPTToolbar;component/Images/page_next_disabled_24x24.png";
        private const string imgBack = "/PPTToolbar;component/Images/page_back_24x24.png";
        private const string imgBackDisabled = "/PPTToolbar;component/Images/page_back_disabled_24x24.png";

        private const string DOC_VIEWER_NAME = "VelleVio Document Viewer";

        // Page
        public const string ActionEndShow = "EndShow";
        /// <summary>
        /// Keys passed as the first argument of ActionRequested. The owner matches these exact
        /// strings, so changing a value changes the protocol.
        /// </summary>
        public const string ActionSlideShowTerminated = "SlideShowTerminated";
        public const string ActionInkMenuAtPoint = "InkMenuAtPoint";
        public const string ActionBlankSlide = "BlankSlide";
        public const string ActionGotoPage = "GotoPage";
        public const string ActionRightClickAtPoint = "RightClickAtPoint";
        public const string ActionClearInk = "ClearInk";

        // SMART Meeting Pro Capture
        private const string SCREEN_CAPTURE_KEY = @"Software\SMART Technologies\Screen Capture";
        /// <summary>
        /// Subkeys under SCREEN_CAPTURE_KEY that OnCapture tries in order: MPPE_SUBKEY when the
        /// MPPE flag is set, then NB_SUBKEY. Each holds an executable path and an argument template
        /// under the value names EXE_PATH and ARGUMENT_TEMPLATE.
        /// </summary>
        private const string MPPE_SUBKEY = "MeetingProPE";
        private const string NB_SUBKEY = "Notebook";
        private const string EXE_PATH = "ExePath";
        private const string ARGUMENT_TEMPLATE = "ArgumentTemplate";

        /// <summary>
        /// Window handle supplied through SetAcetateHandle. OnCapture changes the slide show
        /// window's Z order against it only when it is non-zero.
        /// </summary>
        private IntPtr _acetateHandle = IntPtr.Zero;
        /// <summary>
        /// Device pixels per WPF unit, read from TransformToDevice in windowToolBar_Loaded and 1
        /// until then. Presentation rectangles from the provider are in device pixels and are
        /// divided by these. For example, a left edge of 300 px at factor 1.5 becomes 200.
        /// </summary>
        private double m_dpiX = 1;
        private double m_dpiY = 1;
        /// <summary>
        /// Last slide and click index seen by RefreshData. The constructor sets the slide index to
        /// 1 before the first poll, and the click index stays -1 until the first refresh.
        /// </summary>
        private int m_currentSlideIndex = -1;
        private int m_currentSlideClickIndex = -1;
        private bool bFadeOnDismiss = true;
        /// <summary>
        /// Cursor position inside the window when the grip was pressed. MoveToolbar subtracts it
        /// from the screen point so the grabbed spot stays under the cursor. SetNearTopLayout and
        /// SetNearRightLayout shift it when the content moves inside the window.
        /// </summary>
        private System.Windows.Point _MoveOffset;
        private DispatcherTimer timer;
        private DispatcherTimer m_popupTimer;
        private DispatcherTimer m_stateMatchingTimer;
        private DateTime timeDismiss;
        private DateTime m_popupTimerStartTime;
        private bool bIsFading;
        private IPPTInfoProvider pptInfoProvider;
        private bool bIsContextMenuShowing = false;
        /// <summary>
        /// Cached presentation rectangle in device pixels, an empty Rect at start. It is refreshed
        /// only in buttonMenu_MouseDown, Pointer_Activate and DisplayPointer. The ink, right-click
        /// and sharing handlers use whatever was stored last.
        /// </summary>
        private System.Windows.Rect presentationWindowRect = new System.Windows.Rect();
        /// <summary>
        /// Screen point, in WPF units, where the menu grip was pressed. buttonMenu_MouseUp compares
        /// the release point with it to tell a click from a drag.
        /// </summary>
        private System.Windows.Point firstButtonMenuClickPoint = new System.Windows.Point();
        private bool bIsDragging = false;
        /// <summary>
        /// True after a non-touch pointer activation until the first DisplayPointer call. On that
        /// first touch it decides which way the arrow points.
        /// </summary>
        private bool m_bPointerFirstTouch = false;
        /// <summary>
        /// Set by RefreshData whenever the slide index is below 1. While it is true,
        /// Pointer_Activate refuses to open a pointer.
        /// </summary>
        private bool m_bEndofSlideShow = false;
        /// <summary>
        /// Edge layouts currently applied. Comparing against them makes SetNearTopLayout and
        /// SetNearRightLayout act once per edge crossing rather than on every mouse move.
        /// </summary>
        private bool bInNearTopLayout = false;
        private bool bInNearRightLayout = false;
        private bool m_bIsMPPEInstalledAndActivated = false;
        private PointerWindow m_pointerWindow = null;

        /// <summary>
        /// Kept in a field so the callback handed to EnumWindows stays referenced while native code
        /// calls it.
        /// </summary>
        private NativeInteropMethods.EnumWindowsDelegateProc m_delEnumWindow;
        /// <summary>
        /// Result slot that DoEnumWindowsProc writes during IsBridgitSharing.
        /// </summary>
        private bool bFindBridgitSharingWnd = false;
        /// <summary>
        /// Handle found by IsBridgitRunning. IsSupportBridgitMultiShare reuses it for the version
        /// check, and it is the target of the posted share and stop messages.
        /// </summary>
        private IntPtr _bridgitCommsWindow = System.IntPtr.Zero;
        private const double DefaultToolbarHeight = 270;
        /// <summary>
        /// Height reported by ToolbarHeight. windowToolBar_Loaded sets it to the larger of Height
        /// and 270.
        /// </summary>
        private double m_fToolbarHeight = DefaultToolbarHeight;                               // Toolbar window height
        /// <summary>
        /// RegisterWindowMessageA returns the same message number for the same string in every
        /// process, so the receiving program and this window agree on these IDs. The ...2 variants
        /// are used when IsSupportBridgitMultiShare returns true.
        /// </summary>
        private uint msgShareScreen2 = (uint)NativeInteropMethods.RegisterWindowMessageA("BRIDGIT_ShareRectangle2");
        private uint msgShareScreen = (uint)NativeInteropMethods.RegisterWindowMessageA("BRIDGIT_ShareRectangle");
        private uint msgStopSharing2 = (uint)NativeInteropMethods.RegisterWindowMessageA("BRIDGIT_StopSharing2");
        private uint msgStopSharing = (uint)NativeInteropMethods.RegisterWindowMessageA("BRIDGIT_StopSharing");

        /// <summary>
        /// Counts state-matching ticks. UpdateUIForBridgit runs when the count exceeds 5, which is
        /// every sixth 100 ms tick, about every 600 ms.
        /// </summary>
        private int stateTickCount = 0;
        private bool bIsVerticalToolbar = false;
        /// <summary>
        /// Win32 handle of this window, set in windowToolBar_Loaded and exposed by Handle. It is
        /// zero before the window loads.
        /// </summary>
        private IntPtr _handle = IntPtr.Zero;
        /// <summary>
        /// Further ActionRequested keys for the owner to match.
        /// </summary>
        public const string ActionExecuteOnDispatchThread = "ExecuteOnDispatchThread";
        public const string ActionBridgitSharingStateChange = "BridgitSharingStateChange";
        public const string ActionBridgitStopSharing = "BridgitStopSharing";
        #endregion

        #region Constructor
        /// <summary>
        /// Merges the skin dictionary before InitializeComponent so that resources from the XAML
        /// can be found in it. It then reads the snapshot setting, builds the three timers without
        /// starting them, and picks the slide-count arrow image for the skin. It fills the labels
        /// and hides buttons the environment does not support. The fade timer ticks every 30 ms,
        /// and the popup and state timers every 100 ms. The state timer is first enabled in
        /// windowToolBar_IsVisibleChanged. The provider must already answer GetCurrentSlideIndex
        /// and GetSlideCount here, because TranslateContents calls both.
        /// </summary>
        public ToolBarWindow(bool bIsOffice2007,IPPTInfoProvider pptInfoProvider)
        {
            // XAML Load in App.Resource or Corporate Dict
            SkinType skinType =SettingsHelper.IsCorporateInstall()?SkinType.corporate:SkinType.standard;
            ResourceDictionary dict = XAMLHelpers.GetDictionary(skinType, "PPTToolbar", "PPTToolbar", true);
            if (dict != null)
            {
                this.Resources.MergedDictionaries.Add(dict);
            }
            this.pptInfoProvider = pptInfoProvider;
            InitializeComponent();

            // Retrieve the state of Meeting Pro
            object meetingProPEInstalled = Settings.GetSettingValue(null, "MeetingProSnapshotInstalled");
            // The setting may be absent or stored as another type. Only an Int32 equal to 1 sets
            // the flag; anything else leaves it false.
            if (meetingProPEInstalled != null)
            {
                if (meetingProPEInstalled is Int32)
                {
                    this.m_bIsMPPEInstalledAndActivated = ((Int32)meetingProPEInstalled) == 1;
                }
            }

            // Fade timer. It is started by StartFade and stopped by StopFade, by timer_Tick
            // itself, or by PointerWindowClosed.
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromMilliseconds(30);

            m_popupTimer = new DispatcherTimer();
            m_popupTimer.Tick += new EventHandler(popupTimer_Tick);
            m_popupTimer.Interval = TimeSpan.FromMilliseconds(100);

            m_stateMatchingTimer = new DispatcherTimer();
            m_stateMatchingTimer.Tick += new EventHandler(m_stateMatchingTimer_Tick);
            //management of the state arrow isn't being processed in a responsive way, we want to respond quickly to the operator
            m_stateMatchingTimer.Interval = TimeSpan.FromMilliseconds(100);

            // Hack, to fix the first next slide.
            m_currentSlideIndex = 1;

            // The corporate install has a different look, so the images need to be changed.
            // The reason for the if statement is /just/ to make the build system simple.
            if (skinType == SkinType.corporate)
            {
                slideCountButton.Image = "/PPTToolbar;component/Images/Corp/SI2_small_arrow.png";
            }
            else if (skinType == SkinType.standard)
            {
                slideCountButton.Image = "/PPTToolbar;component/Images/down_arrow.png";
            }
            TranslateContents();

            // Default to hide unsupported feature - undo and redo
            UpdateUIForBridgit();
            // Disables the blank-slide button only for now. RefreshData later enables it whenever
            // the slide index is at least 1.
            if (bIsOffice2007)
            {
                // Disable blank slide button in Office 2007.
                this.PPTBlankSlideButton.IsEnabled = false;
            }
            // Uses the same combined MPPE test that OnCapture recomputes. When
            // TellaLin.IsSnapshotInstalled returns false for it, the capture entry is collapsed
            // and takes no space in the menu.
            if (!TellaLin.IsSnapshotInstalled(m_bIsMPPEInstalledAndActivated || TellaLin.IsMeetingProInstalled()))
            {
                this.CaptureMenuButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion

        /// <summary>
        /// Write-only switch for the ink tool button. Nothing in this class reads the value back.
        /// </summary>
        public bool AllowInkTools
        {
            set
            {
                this.PPTInkToolButton.IsEnabled = value;
            }
        }


        /// <summary>
        /// Applies the font, a locale-dependent size (11 for zh_TW and zh_CN, 10 otherwise), the
        /// initial slide counter, the localized labels and the flow direction. A -1 from the
        /// provider is shown as is here; RefreshData maps it to the slide count on the first
        /// refresh.
        /// </summary>
        private void TranslateContents()
        {
            // Set the default fontsize based on the language.
            LocalizationUtils localizationUtils = LocalizationUtils.GetInstance();
            this.FontFamily = new FontFamily("Arial");
            string branding = localizationUtils.GetLocale();
            if (branding == @"zh_TW" ||
                branding == @"zh_CN")
            {
                this.FontSize = 11;
            }
            else
            {
                this.FontSize = 10;
            }

            this.slideCountButton.FontSize = 7;

            //Text
            string pageNumberTemplate = "{0}\n / \n{1}";
            int nextClickIndex;
            int nextSlideIndex = pptInfoProvider.GetCurrentSlideIndex(out nextClickIndex);
            slideCountButton.Label = string.Format(pageNumberTemplate, nextSlideIndex, pptInfoProvider.GetSlideCount());

            // STR_VELLEVIO,STR_PPT_INK,STR_PPT_MENU,STR_PPT_NEW_SLIDE,STR_PPT_POINTER,STR_TRANSPARENT_TOOLBAR,STR_VERTICAL_TOOLBAR,STR_CAPTURE,
            // STR_CLEARALLINK,STR_OPTIONS,STR_HELP,STR_ABOUT,STR_PPT_PAGE_NUMBER_END,STR_PPT_PAGE_NUMBER_PATTERN
            this.groupBoxHeaderVelleVio.Content = StringConstants.STR_VELLEVIO;
            this.PPTInkToolButton.Label = StringConstants.STR_PPT_INK_TOOLS; 
            this.PPTMenuToolButton.Label = StringConstants.STR_PPT_MENU;
            this.PPTBlankSlideButton.Label = StringConstants.STR_PPT_NEW_SLIDE; 
            this.PointerBtn.Label = StringConstants.STR_PPT_POINTER; 
            this.FadeCheckMenuButton.Label = StringConstants.STR_TRANSPARENT_TOOLBAR; 
            this.VerticalToolbarMenuButton.Label = StringConstants.STR_VERTICAL_TOOLBAR;
            this.CaptureMenuButton.Label = StringConstants.STR_CAPTURE; 
            this.ClearInkMenuButton.Label = StringConstants.STR_CLEARALLINK; 
            this.OptionsMenuButton.Label = StringConstants.STR_OPTIONS;
            this.HelpMenuButton.Label = StringConstants.STR_HELP; 
            this.AboutMenuButton.Label = StringConstants.STR_ABOUT; 
            this.PointerInstruction.Text = StringConstants.STR_PPT_POINTER_INSTRUCTION;
            PointerInstruction.FontSize = 14;
            this.StartSharingButton.Label = StringConstants.STR_PPT_START_SHARING;
            this.StopSharingButton.Label = StringConstants.STR_PPT_STOP_SHARING;

            // Set RightToLeft flag
            if (localizationUtils.CheckLangRtoL())
            {
                this.groupBoxToolbar.FlowDirection = FlowDirection.RightToLeft;
                this.MenuItemsPanel.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.groupBoxToolbar.FlowDirection = FlowDirection.LeftToRight;
                this.MenuItemsPanel.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Tests only the VerticalOrientation bit, so other mode bits are ignored. It updates the
        /// menu check mark before applying the layout so that both agree.
        /// </summary>
        public void SetDefaultMode(PPTToolbarMode defaultMode)
        {
            bool bIsVertical = ((defaultMode & PPTToolbarMode.VerticalOrientation) == PPTToolbarMode.VerticalOrientation);

            VerticalToolbarMenuButton.IsChecked = bIsVertical;
            SetVerticalLayout(bIsVertical);
        }

        #region Animation RoutedEventHandler


        /// <summary>
        /// Uses one timer with two phases. Until timeBeforeFadeMs has passed since timeDismiss,
        /// each tick only checks the clock. After that, each tick lowers Opacity until it reaches
        /// minOpacity, then the timer stops. StopFade resets the phase flag and the opacity
        /// together.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (!bIsFading)
            {
                DateTime currentTime = DateTime.Now;

                if ((currentTime - timeDismiss).TotalMilliseconds > timeBeforeFadeMs)
                {
                    bIsFading = true;
                }
            }
            else
            {
                // The last step can undershoot: 1.0 minus 67 steps of 0.0075 is 0.4975. It is
                // clamped back to minOpacity before the timer stops.
                if (this.Opacity <= minOpacity)
                {
                    this.Opacity = minOpacity;
                    timer.Stop();
                }
                else
                {
                    this.Opacity -= 0.0075;
                }
            }
        }
        /// <summary>
        /// Closes the touch instruction popup once more than 5000 ms have passed since
        /// Pointer_Activate stored m_popupTimerStartTime. DisplayPointer and PointerWindowClosed
        /// can stop it sooner.
        /// </summary>
        private void popupTimer_Tick(object sender, EventArgs e)
        {
            DateTime datetimeNow = DateTime.Now;
            if ((datetimeNow - m_popupTimerStartTime).TotalMilliseconds > durationOfPopupMs)
            {
                touchInstructionPopup.IsOpen = false;
                m_popupTimer.Stop();
            }
        }
        #endregion
        /// <summary>
        /// Polls the provider every 100 ms. An access error raises ActionSlideShowTerminated and
        /// stops polling, but only when ActionRequested has a subscriber. Otherwise the -5 goes on
        /// as an ordinary index. A change of slide, ignored while the stored index is 0, or a
        /// change of click index triggers a refresh.
        /// </summary>
        private void m_stateMatchingTimer_Tick(object sender, EventArgs e)
        {
            //match the state of the arrow with the state of the presentation
            int nextClickIndex = 0;
            int nextSlideIndex = pptInfoProvider.GetCurrentSlideIndex(out nextClickIndex);
            if (nextSlideIndex == PPTAccessError && ActionRequested != null)
            {
                ActionRequested(ActionSlideShowTerminated);
                m_stateMatchingTimer.Stop();
                return;
            }
            // -1 is stored as the slide count by RefreshData, so compare against the same value.
            if (nextSlideIndex == -1)
            {
                nextSlideIndex = pptInfoProvider.GetSlideCount();
            }
            //Check slide and click index for possible changes
            if ((m_currentSlideIndex != nextSlideIndex && m_currentSlideIndex != 0) ||
                m_currentSlideClickIndex != nextClickIndex)
            {
                // SlideChanged is raised here with the slide being left. RefreshData is then
                // called with false so that it does not raise the event a second time. Example:
                // stored 3 and provider 4 gives SlideChanged(3), then the stored index becomes 4.
                if (m_currentSlideIndex != nextSlideIndex && SlideChanged != null)
                {
                    // Keep previous slide Ink
                    SlideChanged(m_currentSlideIndex);
                }
                RefreshData(false);
            }
            ++stateTickCount;
            // Yield Tik UI Check, making it 5 times slower
            if (stateTickCount > 5)
            {
                stateTickCount = 0;
                UpdateUIForBridgit();
            }
        }

        /// <summary>
        /// Refreshes the data in the LEDs
        /// </summary>
        /// <param name="shouldChangeSlide"></param>
        public void RefreshData(bool shouldChangeSlide = true)
        {
            // Reads the slide index, click index and count, and maps a -1 index to the count. It
            // updates the stored indices, then the counter label, the blank-slide button and the
            // previous button. Any index below 1 means the show is past its end. In that case the
            // counter shows STR_PPT_PAGE_NUMBER_END in a smaller font (4 for ml_IN, 5 otherwise)
            // and is disabled, and m_bEndofSlideShow is set. Callers that raise SlideChanged
            // themselves pass false.
            int nextClickIndex = 0;
            int nextSlideIndex = pptInfoProvider.GetCurrentSlideIndex(out nextClickIndex);
            int count = pptInfoProvider.GetSlideCount();

            if (nextSlideIndex == -1)
            {
                nextSlideIndex = count;
            }

            // Fix. TFS 107445. If End of slide show dose not respond to any key messages. The toolbar disappears completely.
            if (m_currentSlideIndex != nextSlideIndex)
            {
                // A slide change unchecks the pointer button and stops the popup and fade timers
                // through PointerWindowClosed. This happens before the stored index is
                // overwritten, so SlideChanged below still receives the old value.
                PointerWindowClosed();
                //if there is a subscriber for SlideChanged event, it means it is running the standard script other than temp HTML script
                if (SlideChanged != null)
                {
                    if (shouldChangeSlide)
                    {
                        SlideChanged(m_currentSlideIndex);
                    }
                }
            }
            // Stored only after the comparison and event above, which both need the previous
            // slide.
            m_currentSlideIndex = nextSlideIndex;
            m_currentSlideClickIndex = nextClickIndex;

            this.slideCountButton.IsEnabled = nextSlideIndex >= 1 ? true : false;
            slideCountButton.FontSize = 7;

            string pageNumberTemplate = "{0}\n / \n{1}";

            if (nextSlideIndex < 1)
            {
                LocalizationUtils localizationUtils = LocalizationUtils.GetInstance();
                string branding = localizationUtils.GetLocale();
                slideCountButton.FontSize = (branding == @"ml_IN" ? 4 : 5);
            }

            slideCountButton.Label = nextSlideIndex < 1 ? StringConstants.STR_PPT_PAGE_NUMBER_END :
                String.Format(pageNumberTemplate, nextSlideIndex, count);

            if (nextSlideIndex < 1)
            {
                PPTBlankSlideButton.IsEnabled = false;
                m_bEndofSlideShow = true;
                // end of ppt, close the arrow window
                if (m_pointerWindow != null)
                {
                    PointerWindowClosed();
                }
            }
            else
            {
                PPTBlankSlideButton.IsEnabled = true;
                m_bEndofSlideShow = false;
            }

            //PPT does not provide convenient way to detect the first(or last)
            //slide click state, its simpler for slideShello Previous Button to
            //take care of these invisible premique as Missing features SBBB4-1294 SBBB4-1295 
            if (pptInfoProvider.ShouldEnablePreviousBtn())
            {
                // The provider decides whether going back is possible. No first-slide or
                // first-click test is derived from the indices here.
                PreviousBtn.IsEnabled = true;
            }
            else
            {
                PreviousBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Set or Get if the Toolbar fades after its dismissal
        /// </summary>
        public bool FadeOnDismiss
        {
            get
            {
                return bFadeOnDismiss;
            }
            // Setting the property acts at once. True restarts the inactivity countdown from the
            // current opacity; false restores full opacity and stops the timer. Setting true again
            // restarts the countdown.
            set
            {

                bFadeOnDismiss = value;
                if (bFadeOnDismiss)
                {
                    StartFade();
                }
                else
                {
                    StopFade();
                }
            }
        }

        // Method needed to hide context menu in cases where this window doesn't have focus.  
        public void InvokeDismissContextMenu()
        {
            // Queues DismissContextMenu on this window's dispatcher, so it can be called from
            // another thread. It returns before the menu is actually hidden.
            this.Dispatcher.BeginInvoke(new System.Action(DismissContextMenu));
        }

        /// <summary>
        /// Hiding the menu goes through ShowContextMenu(false), so it also restarts the fade
        /// countdown when fading is on.
        /// </summary>
        public void DismissContextMenu()
        {
            ShowContextMenu(false);
        }

        /**
         * handles previous button click
         */
        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the toolbar fully opaque while the owner handles the click, then restarts the
            // fade countdown. If no handler is attached, only the fade is reset and the menu is
            // left as it is.
            StopFade();
            if (PreviousButtonClicked != null)
            {
                if (ContextMenuVisibility == Visibility.Visible)
                {
                    ShowContextMenu(false);
                }
                PreviousButtonClicked();
            }

            StartFade();
        }

        /*
         * Next (or start slide show) button click
         */

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            // Same sequence as Previous_Click, but for the next button.
            StopFade();
            if (NextButtonClicked != null)
            {
                if (ContextMenuVisibility == Visibility.Visible)
                {
                    ShowContextMenu(false);
                }
                NextButtonClicked();
            }
            StartFade();
        }

        /// <summary>
        /// Starts the widget fading - This will only do anything if FadeOnDismiss == true
        /// </summary>
        private void StartFade()
        {
            // Does nothing when fading is off. Otherwise it records the time and puts timer_Tick
            // back into its waiting phase. Opacity is not changed here, so the window keeps its
            // current opacity until the wait ends.
            if (FadeOnDismiss)
            {
                //Start a timer - when this timer completes we will start a fade-out animation.
                timeDismiss = DateTime.Now;
                bIsFading = false;
                timer.Start();
            }
        }

        /// <summary>
        /// Stops any current Fade animation, and ensures that the widget is fully visible - This will happen when the user interacts with the widget
        /// </summary>
        private void StopFade()
        {
            timer.Stop();
            bIsFading = false;
            Opacity = maxOpacity;
        }

        /// <summary>
        /// Show or hide the context menu widget
        /// </summary>
        /// <param name="bShow">Visibility of the menu - TRUE - visible, FALSE - invisible</param>
        private void ShowContextMenu(bool bShow)
        {
            // Showing the menu stops any fade; hiding it restarts the countdown.
            // bIsContextMenuShowing is read back from the property, so it matches
            // ContextMenuVisibility after every call.
            if (bShow)
            {
                //Ensure the widget (and menu) are fully visible when the user wants to see them
                StopFade();
                ContextMenuVisibility = Visibility.Visible;
            }
            else
            {
                ContextMenuVisibility = Visibility.Collapsed;
                StartFade();
            }
            bIsContextMenuShowing = (ContextMenuVisibility == Visibility.Visible);
        }

        /// <summary>
        /// Asks for the ink menu at a point 50 right of and 50 above the centre of the cached
        /// presentation rectangle. For a rectangle at 0,0 sized 1920 by 1080 that is 1010, 490. The
        /// rectangle is not refreshed here.
        /// </summary>
        private void PPTInkToolButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Point point;
            point = new System.Windows.Point(
                presentationWindowRect.Left + presentationWindowRect.Width / 2 + 50,
                presentationWindowRect.Top + presentationWindowRect.Height / 2 - 50);
            DismissContextMenu();
            if (ActionRequested != null)
            {
                ActionRequested(ActionInkMenuAtPoint, point);
            }
        }
        
        /// <summary>
        /// Turns the cursor's screen point into a window position and clamps it to the
        /// presentation, with the container margins allowed past the edges. Example at factor 1: a
        /// presentation from 0 to 1920, ActualWidth 400 and margins of 10 give Left in the range
        /// -10 to 1530. After the move, both edge layouts are rechecked, and that can shift
        /// _MoveOffset for the next move.
        /// </summary>
        private void MoveToolbar(System.Windows.Point p)
        {

            StopFade();
            this.Left = constrainToBoundary(p.X - _MoveOffset.X, presentationWindowRect.Left / m_dpiX - containerStackPanel.Margin.Left, presentationWindowRect.Right / m_dpiX - this.ActualWidth + containerStackPanel.Margin.Right);
            this.Top = constrainToBoundary(p.Y - _MoveOffset.Y, presentationWindowRect.Top / m_dpiY - containerStackPanel.Margin.Top, presentationWindowRect.Bottom / m_dpiY - this.ActualHeight + containerStackPanel.Margin.Bottom);
            SetNearTopLayout(IsNearTop());
            SetNearRightLayout(IsNearRight());
        }

        /// <summary>
        /// Constrain x or y to a min and a max
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private double constrainToBoundary(double pt, double min, double max)
        {
            // When min exceeds max, for example when the window is wider than the presentation,
            // the result depends on pt. A pt below min gives min; anything else gives max.
            if (pt < min) return min;
            if (max < pt) return max;
            return pt;
        }

        private void buttonMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Refreshes the cached presentation rectangle so the drag limits and edge tests use
            // current bounds. It records the press point in WPF units and the in-window offset,
            // then captures the mouse so move and up events keep arriving after the cursor leaves
            // the grip.
            presentationWindowRect = pptInfoProvider.GetPresentationRect();

            firstButtonMenuClickPoint = buttonMenu.PointToScreen(e.GetPosition(buttonMenu));
            firstButtonMenuClickPoint.X /= m_dpiX;
            firstButtonMenuClickPoint.Y /= m_dpiY;
            bIsDragging = true;
            _MoveOffset = e.GetPosition(this);
            buttonMenu.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Acts only while dragging. The screen point, divided by the DPI factors into WPF units,
        /// is the anchor that MoveToolbar turns into Left and Top.
        /// </summary>
        private void buttonMenu_MouseMove(object sender, MouseEventArgs e)
        {
            if (bIsDragging)
            {
                System.Windows.Point p = e.GetPosition(this);
                System.Windows.Point screenPoint = buttonMenu.PointToScreen(e.GetPosition(buttonMenu));
                screenPoint.X /= m_dpiX;
                screenPoint.Y /= m_dpiY;
                MoveToolbar(screenPoint);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Holding left Ctrl on release toggles the vertical layout. A release less than 2 units
        /// from the press point on both axes counts as a click and toggles the context menu.
        /// Example: press at 500,300 and release at 501,301 toggles it; release at 503,300 is a
        /// finished drag and leaves the menu alone.
        /// </summary>
        private void buttonMenu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                SetVerticalLayout(!bIsVerticalToolbar);
            }
            bIsDragging = false;
            buttonMenu.ReleaseMouseCapture();
            System.Windows.Point screenPoint = buttonMenu.PointToScreen(e.GetPosition(buttonMenu));
            screenPoint.X /= m_dpiX;
            screenPoint.Y /= m_dpiY;
            if(Math.Abs(screenPoint.X - firstButtonMenuClickPoint.X) < 2 && Math.Abs(screenPoint.Y - firstButtonMenuClickPoint.Y) < 2)
            {
                ShowContextMenu(!(ContextMenuVisibility == Visibility.Visible));
            }
            e.Handled = true;
        }
        /// <summary>
        /// Clears the panel first, because a WPF element can belong to only one panel's Children,
        /// and adding one twice would throw. The vertical order starts with Grippy, with NextBtn
        /// above PreviousBtn. The horizontal order is the reverse, with the menu grip first and
        /// Grippy last.
        /// </summary>
        private void ReorderToolbar(bool toVertical)
        {
            this.toolbarStackPanel.Children.Clear();
            if (toVertical == true)
            {
                this.toolbarStackPanel.Children.Add(this.Grippy);
                this.toolbarStackPanel.Children.Add(this.divider2);
                this.toolbarStackPanel.Children.Add(this.NextBtn);
                this.toolbarStackPanel.Children.Add(this.PreviousBtn);
                this.toolbarStackPanel.Children.Add(this.slideCountButton);
                this.toolbarStackPanel.Children.Add(this.EndShowBtn);
                this.toolbarStackPanel.Children.Add(this.divider1);
                this.toolbarStackPanel.Children.Add(this.buttonMenu);
            }
            else
            {
                this.toolbarStackPanel.Children.Add(this.buttonMenu);
                this.toolbarStackPanel.Children.Add(this.divider1);
                this.toolbarStackPanel.Children.Add(this.PreviousBtn);
                this.toolbarStackPanel.Children.Add(this.NextBtn);
                this.toolbarStackPanel.Children.Add(this.slideCountButton);
                this.toolbarStackPanel.Children.Add(this.EndShowBtn);
                this.toolbarStackPanel.Children.Add(this.divider2);
                this.toolbarStackPanel.Children.Add(this.Grippy);
            }
        }

        /// <summary>
        /// Ignores a request that matches the current layout, so it can be called repeatedly. The
        /// context menu docks to the right of a vertical toolbar and above a horizontal one; the
        /// near-edge methods may later flip these docks.
        /// </summary>
        private void SetVerticalLayout(bool bSet)
        {
            if (bSet != bIsVerticalToolbar)
            {
                ReorderToolbar(bSet);
                if (bSet)
                {
                    this.toolbarStackPanel.Orientation = System.Windows.Controls.Orientation.Vertical;
                    borderContextMenu.SetValue(DockPanel.DockProperty, Dock.Right);
                }
                else // to horizontal layout
                {
                    this.toolbarStackPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    borderContextMenu.SetValue(DockPanel.DockProperty, Dock.Top);
                }
                bIsVerticalToolbar = bSet;
            }
        }

        /// <summary>
        /// Rearrange contents according to Near top position
        /// </summary>
        /// <param name="bNearTop"></param>
        private void SetNearTopLayout(bool bNearTop)
        {
            // Acts only when the near-top state flips. fOffset is the height difference between
            // the whole content and the toolbar strip, signed by the new state. It is subtracted
            // from _MoveOffset.Y so the next MoveToolbar keeps the strip under the cursor after
            // the content moves. IsNearTop is evaluated here before the alignment or dock changes.
            if (bInNearTopLayout != bNearTop)
            {
                double fOffset = 0;
                bInNearTopLayout = bNearTop;
                
                //Hack to synch _MoveOffset and top, For Bug SBBB4-1332.
                if (IsNearTop())
                {
                    fOffset = containerStackPanel.ActualHeight - stackPanelToolbar.ActualHeight;
                }
                else
                {
                    fOffset = stackPanelToolbar.ActualHeight - containerStackPanel.ActualHeight;
                }
                if (bIsVerticalToolbar)
                {
                    stackPanelToolbar.VerticalAlignment = IsNearTop() ? VerticalAlignment.Top : VerticalAlignment.Bottom;
                }
                else
                {
                    borderContextMenu.SetValue(DockPanel.DockProperty, IsNearTop() ? Dock.Bottom : Dock.Top);  
                }

                // Without this adjustment, the next drag step would jump the window by the height
                // difference.
                _MoveOffset.Y -= fOffset;
            }
        }
        /// <summary>
        /// Rearrange content according to Near right position
        /// </summary>
        /// <param name="bNearRight"></param>
        private void SetNearRightLayout(bool bNearRight)
        {
            // Same pattern as SetNearTopLayout, using widths. A vertical toolbar moves the menu to
            // the left of the strip; a horizontal one right-aligns the strip. Here the layout
            // changes before IsNearRight is evaluated for the offset, so the sign follows the
            // state after the change.
            if (bNearRight != bInNearRightLayout)
            {
                double fOffset = 0;
                bInNearRightLayout = bNearRight;
                if (bIsVerticalToolbar)
                {
                    borderContextMenu.SetValue(DockPanel.DockProperty, IsNearRight() ? Dock.Left : Dock.Right);
                }
                else
                {
                    stackPanelToolbar.HorizontalAlignment = IsNearRight() ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                }

                //Hack to synch _MoveOffset and Right Position, SBBB4-1319
                if (IsNearRight())
                {
                    fOffset = stackPanelToolbar.ActualWidth - containerStackPanel.ActualWidth;
                }
                else
                {
                    fOffset = containerStackPanel.ActualWidth - stackPanelToolbar.ActualWidth;
                }

                _MoveOffset.X -= fOffset;
            }
        }
        /// <summary>
        /// Estimates the top of the toolbar strip in WPF units from Top and the container margin.
        /// When the strip is top-aligned or the menu is docked below, the estimate is shifted by
        /// the ink menu height, the window height, both vertical margins and a fixed 15. The result
        /// is true once that top is at or above the presentation's top edge.
        /// </summary>
        private bool IsNearTop()
        {
            double toolbarTop = this.Top + containerStackPanel.Margin.Top;

            if (stackPanelToolbar.VerticalAlignment == VerticalAlignment.Top ||
                DockPanel.GetDock(borderContextMenu) == Dock.Bottom)
            {
                toolbarTop += borderInkMenu.ActualHeight - this.ActualHeight + containerStackPanel.Margin.Top + containerStackPanel.Margin.Bottom- 15;
            }
            return (toolbarTop <= presentationWindowRect.Top / m_dpiY);
        }
        /// <summary>
        /// Right-edge counterpart of IsNearTop. It starts from the window's right minus the right
        /// margin, adds the width correction when the strip is right-aligned or the menu is docked
        /// left, and returns true at or beyond the presentation's right edge.
        /// </summary>
        private bool IsNearRight()
        {
            double toolbarRight = this.Left + this.ActualWidth - containerStackPanel.Margin.Right;


            if (stackPanelToolbar.HorizontalAlignment == System.Windows.HorizontalAlignment.Right ||
                DockPanel.GetDock(borderContextMenu) == Dock.Left)
            {
                toolbarRight += this.ActualWidth - containerStackPanel.Margin.Right - borderInkMenu.ActualWidth - containerStackPanel.Margin.Left + 15;
            }
            return (toolbarRight >= presentationWindowRect.Right / m_dpiX);
        }
        /// <summary>
        /// Requests EndShow with an empty argument array, then hides the menu. The Escape key in
        /// OnKeyUp sends the same request.
        /// </summary>
        private void EndShowButton_Click(object sender, RoutedEventArgs e)
        {
            if (ActionRequested != null)
            {
                ActionRequested(ActionEndShow, new object[] { });
            }
            DismissContextMenu();
        }
        /// <summary>
        /// Requests a blank slide with an empty argument array. RefreshData keeps this button
        /// disabled past the end of the show.
        /// </summary>
        private void AddBlankSlide(object sender, RoutedEventArgs e)
        {
            if (ActionRequested != null)
            {
                ActionRequested(ActionBlankSlide, new object[] { });
            }
            DismissContextMenu();
        }

        /// <summary>
        /// sliderCountButton Routed Event Handler
        /// Get the slide name and number of Slides

        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slideCountButton_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the toolbar opaque and rebuilds the slide menu only when its item count
            // differs from the slide count, so the list is kept while the count is unchanged. A
            // null name array leaves the menu empty, and the rebuild is tried again on the next
            // click. Each item's Tag is its zero-based position; the third name gets 2.
            StopFade();
            if (this.PageSelectionContextMenu.Items.Count != pptInfoProvider.GetSlideCount())
            {
                PageSelectionContextMenu.Items.Clear();
                String[] slideNames = pptInfoProvider.GetSlideNames();
                if (slideNames != null)
                {
                    for (int i = 0; i < slideNames.Length; i++)
                    {
                        MenuItem item = new MenuItem();
                        item.Header = slideNames[i];
                        item.Tag = i;
                        item.Click += new RoutedEventHandler(item_Click);
                        PageSelectionContextMenu.Items.Add(item);
                    }
                }
            }
            this.slideCountButton.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Uses WPF's IsVisible, which stays false until the page menu is actually on screen.
        /// </summary>
        public bool IsPageSelectionCMShown
        {
            get { return PageSelectionContextMenu.IsVisible; }
        }

        //slide selection change with page selection menu shoud affect falsh file only.
        //But current support for PPT slide selection menu's always affecton slide show
        //SBBB4-1270 records the SK limitation for the GOTO menu. We need look into this deeper.
        private void item_Click(object sender, RoutedEventArgs e)
        {
            // Sends the item's zero-based Tag unchanged as the GotoPage argument. No offset is
            // applied here, while the counter label counts from 1.
            if (sender is MenuItem)
            {
                int slideIndex = (int)(sender as MenuItem).Tag;
                if (ActionRequested != null)
                {
                    ActionRequested(ActionGotoPage, slideIndex);
                }
            }
        }

        /// <summary>
        /// Toggles the check mark and applies it as FadeOnDismiss. When fading is turned on,
        /// StopFade restores full opacity, and DismissContextMenu then restarts the countdown. When
        /// it is turned off, the setter has already stopped the timer, and DismissContextMenu's
        /// StartFade does nothing.
        /// </summary>
        private void CheckMenuButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckMenuButton)
            {
                CheckMenuButton checkMenu = (sender as CheckMenuButton);
                checkMenu.IsChecked = !checkMenu.IsChecked;
                FadeOnDismiss = checkMenu.IsChecked;
                if (checkMenu.IsChecked == true)
                {
                    StopFade();
                }
                DismissContextMenu();
            }
        }

        /// <summary>
        /// Flips the check mark and applies the layout directly. Unlike the fade toggle, it leaves
        /// the context menu open.
        /// </summary>
        private void CheckVerticalMenuButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckMenuButton)
            {
                CheckMenuButton checkMenu = (sender as CheckMenuButton);
                checkMenu.IsChecked = !checkMenu.IsChecked;
                bool bIsVertical = checkMenu.IsChecked;
                SetVerticalLayout(bIsVertical);
            }
        }

        /// <summary>
        /// Also fires for the Hide and Show in OnCapture. Showing restarts the fade countdown;
        /// hiding unchecks the pointer button when a pointer window exists. Either way, the menu is
        /// closed. The state timer is enabled on the first visibility change, and again after an
        /// access error stopped it, so showing the toolbar resumes polling.
        /// </summary>
        private void windowToolBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                StartFade();
            }
            else if (m_pointerWindow != null)
            {
                PointerWindowClosed();
            }
            DismissContextMenu();

            if (m_stateMatchingTimer.IsEnabled == false)
            {
                m_stateMatchingTimer.IsEnabled = true;
            }
        }

        private void windowToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            _handle = new WindowInteropHelper(this).Handle;
            // Read-modify-write: the existing extended styles are kept and only WS_EX_NOACTIVATE
            // is added.
            SetWindowLong(_handle, GWL_EXSTYLE, GetWindowLong(_handle, GWL_EXSTYLE) | WS_EX_NOACTIVATE);
            // Starts at half opacity. The fade timer started by the setter below finds Opacity
            // already at minOpacity after its 1 s wait and stops.
            Opacity = minOpacity;
            FadeCheckMenuButton.IsChecked = true;
            FadeOnDismiss = FadeCheckMenuButton.IsChecked;

            // Retrieve the number of pixels per logical inch of the physical device.

            PresentationSource ps = PresentationSource.FromVisual(this);
            if (ps != null)
            {
                // M11 and M22 are device pixels per WPF unit, for example 1.5 at 144 DPI. If there
                // is no presentation source, both stay at 1.
                Matrix m = ps.CompositionTarget.TransformToDevice;
                m_dpiX = m.M11;
                m_dpiY = m.M22;
            }

            // Never less than 270, even if the XAML height is smaller.
            m_fToolbarHeight = this.Height >= DefaultToolbarHeight ? this.Height : DefaultToolbarHeight;
        }

        /// <summary>
        /// Uses the same point as PPTInkToolButton_Click but sends RightClickAtPoint. The cached
        /// rectangle is not refreshed here either.
        /// </summary>
        private void PPTToolButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Point point;
            point = new System.Windows.Point(
                presentationWindowRect.Left + presentationWindowRect.Width / 2 + 50,
                presentationWindowRect.Top + presentationWindowRect.Height / 2 - 50);
            DismissContextMenu();
            if (ActionRequested != null)
            {
                ActionRequested(ActionRightClickAtPoint, point);
            }
        }

        /// <summary>
        /// Dispatches on the control's Name, so a button renamed in XAML no longer reaches its
        /// action, and unknown names are ignored. The sender must be a MenuButton, because the
        /// as-cast result is used without a null check.
        /// </summary>
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            String tag = (sender as MenuButton).Name.ToString();

            switch (tag)
            {
                case "CaptureMenuButton":
                    OnCapture();
                    break;
                case "UndoMenuButton":
                    OnUndo();
                    break;
                case "RedoMenuButton":
                    OnRedo();
                    break;
                case "ClearInkMenuButton":
                    OnClearInk();
                    break;
                case "OptionsMenuButton":
                    OnOptions();
                    break;
                case "HelpMenuButton":
                    OnHelp();
                    break;
                case "AboutMenuButton":
                    OnAboutVelleVio();
                    break;
            }
        }

        /// <summary>
        /// Hides the toolbar so it is not captured, then builds a command line from the
        /// presentation rectangle in device pixels. It starts the capture through TellaLin and
        /// waits up to about 1 s for an image on the clipboard, then shows the toolbar again. When
        /// neither the MPPE path nor TellaLin.IsNotebookInstalled applies, the clipboard image is
        /// saved either to a temporary file opened in the document viewer or to a file picked in a
        /// save dialog.
        /// </summary>
        private void OnCapture()
        {
            DismissContextMenu();

            // Hide the toolbar so that it does not show in the capture image
            this.Hide();

            // Raise the slideshow window above the overlay
            IntPtr ppSlideShowHWnd = pptInfoProvider.GetSlideShowHandle();
            // Acts only when both handles are non-zero. SWP_NOSIZE and SWP_NOMOVE limit the call
            // to the Z order, and SWP_NOACTIVATE leaves activation unchanged.
            if (ppSlideShowHWnd != System.IntPtr.Zero && _acetateHandle != System.IntPtr.Zero)
            {
                NativeInteropMethods.SetWindowPos(ppSlideShowHWnd,
                    _acetateHandle, 0, 0, 0, 0, NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE |
                    NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE |
                    NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE);
            }
            System.Windows.Rect rect = pptInfoProvider.GetPresentationRect();
            string strProcessCMD = "";
            RegistryKey runKey = null;
            // Same test the constructor uses when deciding whether the capture button is visible.
            bool bMeetingProPEInstalled = m_bIsMPPEInstalledAndActivated || TellaLin.IsMeetingProInstalled();
            try
            {
                string strExePath = "";
                string strArguments = "";

                // Need to detect where the user has installed Notebook or MeetingProPE
                runKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(SCREEN_CAPTURE_KEY + @"\" + MPPE_SUBKEY);
 
                if (runKey != null)
                {
                    if (bMeetingProPEInstalled)
                    { // Use the registry data when N installed
                        strExePath = (string)runKey.GetValue(EXE_PATH, "");
                        strArguments = (string)runKey.GetValue(ARGUMENT_TEMPLATE, "");

                        // Arguments = "-x" + X + " -y" + Y + " -w" + WIDTH + " -h" + HEIGHT
                        if (!string.IsNullOrEmpty(strArguments))
                        {
                            // The template's placeholders are 0 for left, 1 for top, 2 for width
                            // and 3 for height. A rectangle from 100,50 to 1124,818 fills them
                            // with 100, 50, 1024 and 768.
                            strProcessCMD = String.Format(strArguments, rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
                        }
                    }
                }
                // The NB_SUBKEY entry is the fallback whenever the MPPE branch produced no
                // command, including when MPPE is not detected at all.
                if (String.IsNullOrEmpty(strProcessCMD))
                {
                    runKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(SCREEN_CAPTURE_KEY + @"\" + NB_SUBKEY);
                    if (runKey != null)
                    {
                        strExePath = (string)runKey.GetValue(EXE_PATH, "");
                        strArguments = (string)runKey.GetValue(ARGUMENT_TEMPLATE, "");

                        // Arguments = "-x" + X + " -y" + Y + " -w" + WIDTH + " -h" + HEIGHT
                        if (!string.IsNullOrEmpty(strArguments))
                        {
                            strProcessCMD = String.Format(strArguments, rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry failures go only to debug output. The built-in command lines below then
                // take over.
                System.Diagnostics.Debug.Write(ex.Message);
            }

            // Built-in command lines used when no registry template applied. With the example
            // rectangle, the non-MPPE one reads BUT_AREA_CAPTURE -x100 -y50 -w1024 -h768.
            if (String.IsNullOrEmpty(strProcessCMD))
            {
                if (bMeetingProPEInstalled)
                {
                    strProcessCMD = String.Format("-points -\"{0},{1},{2},{3}\"", rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
                }
                else
                {
                    // The region of the meeting material -1024x768 Snap
                    strProcessCMD = String.Format("BUT_AREA_CAPTURE -x{0} -y{1} -w{2} -h{3}", rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
                }
            }

            if (!string.IsNullOrEmpty(strProcessCMD))
            {
                TellaLin.StartSnapshot(true, strProcessCMD, bMeetingProPEInstalled);
                //Since starting snapshot does not wait until it's been processed, and showing the prompt prematurely
                //results in no image captured. By default, try wait up to 1 second for Snapshot/MeetingPro to process
                //the image by checking if the clipboard has one. Try to limit to 1 second to not block the UI.
                int counter = 0;
                // Blocks the UI thread for at most 5 checks spaced 200 ms apart, about 1 s, and
                // leaves early once the clipboard holds an image.
                while (counter < 5)
                {
                    if (System.Windows.Clipboard.ContainsImage())
                    {
                        break;
                    }
                    counter++;
                    Thread.Sleep(200);
                }
            }

            // Show toolbar again
            this.Show();
            // Return early if using MPPE or if NB is installed.
            if (bMeetingProPEInstalled || TellaLin.IsNotebookInstalled())
            {
                // When MPPE or NB is detected, the method ends here and leaves the clipboard image
                // untouched.
                return;
            }

            // Was the capture cancelled at all?
            if (!System.Windows.Forms.Clipboard.ContainsImage())
            {
                // No image on the clipboard is treated as a cancelled capture.
                return;
            }

            // Start or bring to front SMART Document Viewer
            if (TellaLin.IsDocumentViewerInstalled())
            {
                string notifyText = String.Format(StringConstants.STR_NOTIFY_CAPTURE_TO, DOC_VIEWER_NAME);

                this.ShowCaptureNotificationDialog(notifyText, rect);

                // The notification is shown before the file is written. The image is then saved to
                // a temporary path, and the viewer is started with that path in quotes.
                string strCachePath = TemporaryFile.GetTemporarySMARTDocFile();
                System.Drawing.Image image = System.Windows.Forms.Clipboard.GetImage();
                image.Save(strCachePath);

                string strCommand = String.Format("\"{0}\"", strCachePath);
                TellaLin.StartDocumentViewer(false, strCommand);
            }
            else
            {
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Title = StringConstants.STR_SAVEAS_CAPTURE;
                dlg.Filter = StringConstants.STR_SAVEAS_GRAPHICS;
                dlg.ShowDialog();
                // A cancelled dialog leaves FileName empty, so nothing is announced or saved.
                if (!String.IsNullOrEmpty(dlg.FileName))
                {
                    string fileName = String.Format("\"{0}\"", dlg.FileName);
                    string notifyText = String.Format(StringConstants.STR_NOTIFY_CAPTURE_TO, fileName);

                    this.ShowCaptureNotificationDialog(notifyText, rect);

                    System.Drawing.Image image = System.Windows.Forms.Clipboard.GetImage();
                    image.Save(dlg.FileName);
                }
            }
        }

        /// <summary>
        /// Converts the capture rectangle to WPF units and centres the popup on it. A rectangle
        /// 1920 px wide starting at 0, at factor 1.5, gives x = 640. Setting Owner keeps the popup
        /// above the toolbar.
        /// </summary>
        private void ShowCaptureNotificationDialog(string text, System.Windows.Rect rcWndToCapture)
        {
            // Show a notification to user to inform captured image saved to ....
            double left = rcWndToCapture.Left / m_dpiX;
            double right = rcWndToCapture.Right / m_dpiX;
            double top = rcWndToCapture.Top / m_dpiY;
            double bottom = rcWndToCapture.Bottom / m_dpiY;
            double x = left + (right - left) / 2;
            double y = top + (bottom - top) / 2;
            CapturePopup popup = new CapturePopup(text, x, y);
            popup.Owner = this; // We want popup leave at foreground when toolbar clicked
            popup.Show();
        }        

        private void OnUndo()
        {
        }

        private void OnRedo()
        {
        }

        /// <summary>
        /// Requests ClearInk with an empty argument array, then closes the menu.
        /// </summary>
        private void OnClearInk()
        {
            if (ActionRequested != null)
            {
                ActionRequested(ActionClearInk, new object[] { });
            }
            DismissContextMenu();
        }

        /// <summary>
        /// Closes the menu only after TellaLin.StartPelviLio returns.
        /// </summary>
        private void OnOptions()
        {
            TellaLin.StartPelviLio();
            DismissContextMenu();
        }

        private void OnHelp()
        {
            string stringHelpPath = TellaLin.GetHelpURL();
            // Process.Start opens the path from TellaLin.GetHelpURL, and the menu closes after it
            // returns.
            System.Diagnostics.Process.Start(stringHelpPath);
            DismissContextMenu();
        }

        private void OnAboutVelleVio()
        {
            // Closes the menu only after TellaLin.StartVelleVioAboutBox returns.
            TellaLin.StartVelleVioAboutBox();
            DismissContextMenu();
        }

        /// <summary>
        /// Reads the type of the last contact to pick a mode. A touch shows the pointer window at
        /// once, centred on the presentation. Any other input creates the window hidden and opens
        /// the instruction popup, waiting for DisplayPointer. Past the end of the show, the button
        /// is unchecked instead. Each activation replaces m_pointerWindow without closing a
        /// previous one.
        /// </summary>
        private void Pointer_Activate(object sender, RoutedEventArgs e)
        {
            int contactID = 0;
            SBSDKContactTypeHelper contactTypeHelper = SBSDKContactTypeHelper.GetInstance();
            InputType aType = contactTypeHelper.GetLastContactType(ref contactID);
            bool bTouchInput = (aType == InputType.TouchInput);

            DismissContextMenu();
            if (!m_bEndofSlideShow)
            {
                if (bTouchInput)
                {
                    m_pointerWindow = new PointerWindow(pptInfoProvider);
                    m_pointerWindow.CloseButtonClicked += new CloseButtonClickHandler(PointerWindowClosed);
                    presentationWindowRect = pptInfoProvider.GetPresentationRect();
                    // Centre of the presentation minus half of the 132 px window, all in WPF
                    // units. At factor 1, with top 0 and height 1080, this is 540 - 66 = 474.
                    m_pointerWindow.Top = presentationWindowRect.Top / m_dpiY + presentationWindowRect.Height / m_dpiY / 2 - PointerWindowHeight / m_dpiY / 2;
                    m_pointerWindow.Left = presentationWindowRect.Left / m_dpiX + presentationWindowRect.Width / m_dpiX / 2 - PointerWindowWidth / m_dpiX / 2;
                    m_pointerWindow.Show();
                    m_pointerWindow.StartTimer();
                    touchInstructionPopup.IsOpen = false;
                    m_bPointerFirstTouch = false;
                    if(PointerButtonClicked!=null)
                    {
                        PointerButtonClicked();
                    }
                }
                else //if the first contact is not touch, show a popup, wait for the first touch and show an arrow window
                {
                    // Created hidden so DisplayPointer has a window to move on the first touch.
                    // The popup timer closes the instruction after 5 s if no touch comes.
                    m_pointerWindow = new PointerWindow(pptInfoProvider);
                    m_pointerWindow.CloseButtonClicked += new CloseButtonClickHandler(PointerWindowClosed);
                    m_pointerWindow.Hide();
                    touchInstructionPopup.IsOpen = true;
                    m_popupTimerStartTime = DateTime.Now;
                    m_popupTimer.Start();
                    m_bPointerFirstTouch = true;
                    if(PointerButtonClicked!=null)
                    {
                        PointerButtonClicked();
                    }
                }
            }
            else
            {
                // Undoes the click past the end of the show: the button is unchecked and no window
                // is kept.
                PointerBtn.IsChecked = false;
                m_pointerWindow = null;
            }
        }

        /// <summary>
        /// Does nothing until Pointer_Activate has created a window. On the first call after a
        /// non-touch activation, a touch x to the right of the presentation's centre, in WPF units,
        /// switches to the left-pointing arrow. Every call moves and shows the window, restarts its
        /// timer, and ends the instruction popup and its timer.
        /// </summary>
        public void DisplayPointer(double x,double y)
        {
            if (m_pointerWindow != null)
            {
                if (m_bPointerFirstTouch)
                {
                    presentationWindowRect = pptInfoProvider.GetPresentationRect();
                    if (x > ((presentationWindowRect.X / m_dpiX) + presentationWindowRect.Width / m_dpiX / 2))
                        m_pointerWindow.DisplayLeftArrow();
                    m_bPointerFirstTouch = false;
                }
                m_pointerWindow.SetPointerLocation(x, y, m_dpiX, m_dpiY);
                m_pointerWindow.Show();
                m_pointerWindow.StartTimer();
                touchInstructionPopup.IsOpen = false;
                m_popupTimer.Stop();
            }
        }

        private void Pointer_DeActivate(object sender, RoutedEventArgs e)
        {
            if (m_pointerWindow != null)
            {
                // Unsubscribing with a new delegate instance works because delegates compare equal
                // by target and method. The window is then closed and the field cleared.
                m_pointerWindow.CloseButtonClicked -= new CloseButtonClickHandler(PointerWindowClosed);
                m_pointerWindow.Close();
                m_pointerWindow = null;
            }
        }
        /// <summary>
        /// Resets the pointer button and the instruction popup, and stops both the popup timer and
        /// the fade timer. It neither closes m_pointerWindow nor clears the field, and fading stays
        /// stopped until something calls StartFade.
        /// </summary>
        private void PointerWindowClosed()
        {
            PointerBtn.IsChecked = false;
            touchInstructionPopup.IsOpen = false;
            m_popupTimer.Stop();
            timer.Stop();
        }

        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            // Base handling runs first. Escape then sends EndShow, just as the end-show button
            // does.
            base.OnKeyUp(e);
            // When not responded, exit the VelleVio
            if (e.Key == Key.Escape)
            {
                if (ActionRequested != null)
                {
                    ActionRequested(ActionEndShow, new object[] { });
                }
            }
        }
        #region Getters & Setters

        /// <summary>
        /// Responds to the LayoutModeProperty changing
        /// </summary>
        /// <param name="obj">The Dependancy Object for LayoutMode</param>
        /// <param name="args">The event arguments for the change</param>
        public static void LayoutModePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Makes the ContextMenuVisibilityProperty visible and accessible from Handler 
        /// </summary>
        public static readonly DependencyProperty ContextMenuVisibilityProperty =
                DependencyProperty.Register("ContextMenuVisibility", typeof(Visibility), typeof(ToolBarWindow),
                new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(ContextMenuVisibilityPropertyChanged)));

        /// <summary>
        /// Backed by a dependency property whose default is Visible, so the menu counts as showing
        /// until the first dismissal. ShowContextMenu writes it and keeps bIsContextMenuShowing in
        /// step.
        /// </summary>
        public Visibility ContextMenuVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ContextMenuVisibilityProperty);
            }
            set
            {
                this.SetValue(ContextMenuVisibilityProperty, value);
            }
        }

        public static void ContextMenuVisibilityPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        #endregion

        /// <summary>
        /// Routed Event Handler for when the window is closed
        /// </summary>
        /// <param name="sender">the object that raised the event</param>
        /// <param name="e">the arguments of the event</param>
        private void windowToolBar_Closed(object sender, EventArgs e)
        {
            //Ensure any running timers are stopped and released to preserver resources
            m_stateMatchingTimer.Stop();
            // Each Tick handler is unhooked after its timer stops. A new delegate instance removes
            // the existing one because delegate equality compares target and method.
            m_stateMatchingTimer.Tick -= new EventHandler(m_stateMatchingTimer_Tick);
            m_popupTimer.Stop();
            m_popupTimer.Tick -= new EventHandler(popupTimer_Tick);
            timer.Stop();
            timer.Tick -= new EventHandler(timer_Tick);
        }
        /// <summary>
        /// Called to determine if Bridgit is currently sharing the presntation 
        /// </summary>
        /// <returns></returns>
        private bool IsBridgitSharing()
        {
            // EnumWindows runs synchronously over all top-level windows. DoEnumWindowsProc sets
            // the flag and stops early on the first match, so the result is complete when the call
            // returns.
            m_delEnumWindow = new NativeInteropMethods.EnumWindowsDelegateProc(DoEnumWindowsProc);
            bFindBridgitSharingWnd = false;
            NativeInteropMethods.EnumWindows(m_delEnumWindow, IntPtr.Zero);
            return bFindBridgitSharingWnd;
        }
        /// <summary>
        /// Delegate method signature, is passed a list of top level winodws
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private bool DoEnumWindowsProc(IntPtr hWnd, IntPtr lParam)
        {
            // Reads up to 256 characters of each window's class name. If that fails, the name
            // stays empty and the window is skipped. A BridgitHostClass window counts as sharing
            // only if its rectangle is within 10 of the presentation rectangle at both corners.
            // The local presentationWindowRect hides the field and does not update it. Returning
            // false ends the enumeration.
            bool bContinueEnum = true;
            string className = "";

            try
            {
                StringBuilder sbClassName = new StringBuilder(256);
                DraveZo.ProcessInfo.GetClassName(new HandleRef(this, hWnd), sbClassName, 256);
                className = sbClassName.ToString();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.Write(ex.Message);
            }

            if (className == "BridgitHostClass")
            {
                System.Windows.Rect clientRect = NativeInteropHelpers.GetWindowRectEx(hWnd);
                System.Windows.Rect presentationWindowRect = pptInfoProvider.GetPresentationRect();
                if (CloseRectangles(presentationWindowRect, clientRect))
                {
                    bContinueEnum = false;
                    bFindBridgitSharingWnd = true;
                }
            }
            return (bContinueEnum);
        }
        /// <summary>
        /// Detrmines if bridgit is running by locating the bridgit comms window
        /// </summary>
        /// <returns></returns>
        private bool IsBridgitRunning()
        {
            // Looks the window up by exact class name and title; zero means it was not found. The
            // handle is kept for the version check and for the posted messages.
            _bridgitCommsWindow = NativeInteropMethods.FindWindow("BridgitCommunicationWindow", "Bridgit Communication Window");
            return !_bridgitCommsWindow.ToInt32().Equals(0);

        }
        /// <summary>
        /// Updates the toolbar to either hide or show the option to start sharing based on wether or not Bridgit is running/
        /// </summary>
        private void UpdateUIForBridgit()
        {
            // Three outcomes: if the window is not running, both buttons are hidden; running and
            // not sharing shows Start; running and sharing shows Stop. The window enumeration is
            // skipped when nothing is running.
            bool bridgitRunning = IsBridgitRunning();
            bool bridgitSharing = bridgitRunning && IsBridgitSharing();
            StartSharingButton.Visibility = bridgitRunning && !bridgitSharing ? Visibility.Visible : Visibility.Collapsed;
            StopSharingButton.Visibility = bridgitRunning && bridgitSharing ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Makes a long from two ints, used to communicate to bridgit
        /// </summary>
        /// <param name="l"></param>
        /// <param name="h"></param>
        /// <returns></returns>
        private int MakeParam(double l, double h)
        {
            // Truncates each value to 16 bits, with h in the high word and l in the low word. For
            // example, l = 100 and h = 50 give (50 << 16) | 100 = 3276900. Values above 65535 lose
            // their upper bits.
            uint hi = (ushort)h;
            uint lo = (ushort)l;
            return (int)((hi << 16) | lo);
        }
        /// <summary>
        /// Determines if bridgit allows multiple instances of sharing
        /// 
        /// bridgits messages have been switched out to enable multiple shares %BRIDGITUPGRADE%
        /// </summary>
        /// <returns></returns>
        private bool IsSupportBridgitMultiShare()
        {
            // Reads the file major version of the executable that owns the communication window. A
            // version of 4 or higher selects the ...2 messages; an empty path counts as version 0,
            // so the older messages are used.
            const int bridgitMulitSharingVersion = 4;
            int major = 0;
            
            string strFilePath = NativeInteropHelpers.GetWindowModuleFileName(_bridgitCommsWindow);
            if (!string.IsNullOrEmpty(strFilePath))
            {
                FileVersionInfo version_info = FileVersionInfo.GetVersionInfo(strFilePath);
                major = version_info.FileMajorPart;
            }

            return major >= bridgitMulitSharingVersion;
        }
        /// <summary>
        /// Sends a request to Bridgit to start sharing the presentation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartSharingButton_Click(object sender, RoutedEventArgs e)
        {
            // Packs the cached rectangle's top-left and its size into the two message parameters.
            // Left 0, top 0 and size 1920 by 1080 give 0 and (1080 << 16) | 1920 = 70780800. A
            // failed post arrives as a Win32Exception from PostMessageSafe and is logged, not
            // rethrown.
            bool isMultiBridgitShareSupported = IsSupportBridgitMultiShare();
            
            int param1 = MakeParam(this.presentationWindowRect.Left, this.presentationWindowRect.Top);
            int param2 = MakeParam(this.presentationWindowRect.Width, this.presentationWindowRect.Height);
            try
            {
                IntPtr iParam1 = new IntPtr(param1);
                IntPtr iParam2 = new IntPtr(param2);
                uint bridgitMsg = isMultiBridgitShareSupported ? msgShareScreen2 : msgShareScreen;               

                PostMessageSafe(_bridgitCommsWindow, bridgitMsg, iParam1, iParam2);
            }
            catch (Win32Exception werr)
            {
                Logger.LogException("PPTToolBar:StartSharingButton_Click", werr);
            }
        }
        /// <summary>
        /// Sends a request to Bridgit to stop sharing the presentation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopSharingButton_Click(object sender, RoutedEventArgs e)
        {
            // Same packing, version test and error handling as the start handler, but it chooses
            // between the two stop messages.
            bool isMultiBridgitShareSupported = IsSupportBridgitMultiShare();

            //checking, but doesn't make sense to give a different x,y here... although should work
            int param1 = MakeParam(this.presentationWindowRect.Left, this.presentationWindowRect.Top);
            int param2 = MakeParam(this.presentationWindowRect.Width, this.presentationWindowRect.Height);
            try
            {
                IntPtr iParam1 = new IntPtr(param1);
                IntPtr iParam2 = new IntPtr(param2);
                uint bridgitMsg = isMultiBridgitShareSupported ? msgStopSharing2 : msgStopSharing;

                PostMessageSafe(_bridgitCommsWindow, bridgitMsg, iParam1, iParam2);
            }
            catch (Win32Exception werr)
            {
                Logger.LogException("PPTToolBar:StopSharingButton_Click", werr);
            }
        }
        /// <summary>
        /// Detects if two rectangles are close
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        private static bool CloseRectangles(System.Windows.Rect r1, System.Windows.Rect r2)
        {
            // Both the top-left and bottom-right corners must match within allowedDiff. Rectangles
            // (0,0)-(1920,1080) and (5,3)-(1925,1083) differ by 5 and 3 at each corner, so they
            // count as close.
            return ClosePoints(r1.TopLeft, r2.TopLeft)
                && ClosePoints(r1.BottomRight, r2.BottomRight);
        }
        /// <summary>
        /// detects if two points are close
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        private static bool ClosePoints(System.Windows.Point p1, System.Windows.Point p2)
        {
            // The comparison is strict on both axes, so a difference of exactly 10 is not close.
            return Math.Abs(p1.X - p2.X) < allowedDiff
                && Math.Abs(p1.Y - p2.Y) < allowedDiff;
        }
        /// <summary>
        /// Safely sends the a message, throwing and informative message if it fails
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        private void PostMessageSafe(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            // PostMessage queues the message and returns without waiting for it to be handled. A
            // false result becomes a Win32Exception carrying Marshal.GetLastWin32Error.
            bool result = NativeInteropMethods.PostMessage(hWnd, msg, wParam, lParam);
            if (!result)
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
        }
        /// <summary>
        /// Stored for the Z-order step in OnCapture. A zero handle makes that step skip.
        /// </summary>
        public void SetAcetateHandle(IntPtr acetateHandle)
        {
            _acetateHandle = acetateHandle;
        }

        public double ToolbarHeight
        {
            get
            {
                // 270 until the window has loaded, and never less than 270 after that.
                return m_fToolbarHeight;
            }
        }
        public IntPtr Handle
        {
            get
            {
                // Zero until windowToolBar_Loaded has run.
                return _handle;
            }
        }
    }
}
