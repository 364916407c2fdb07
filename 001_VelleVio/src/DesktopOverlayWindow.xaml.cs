/*
 * Turns pen, stylus, touch contacts and mouse drags over the desktop into ValneRo note windows,
 * feeds strokes into notes that already exist, and passes input from tools that don't draw notes
 * on to the system as mouse clicks. The primary instance, built with the controller alone,
 * registers itself and the shell's desktop icon view with the SBSDK connector. When a HID pen or
 * highlighter is chosen, it creates one secondary overlay per board rectangle and keeps them in a
 * static board-id map. Each contact is tracked per pointer id across several collections: points
 * are buffered from contact start until their count passes a threshold, then CreateNote opens a
 * window sized from the first and last points. After that window raises Loaded, the buffer is sent
 * to it and later moves are forwarded in client coordinates. All overlays share one static note
 * list capped at MaxNotes, and secondary overlays are unhooked and closed when the primary closes
 * or their board detaches.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Input;
using System.Runtime.InteropServices;

using DraveZo;
using DraveZo.SBSDK;
using InputType = DraveZo.SBSDK.InputType;
using BelnoRex;
using VelleVioOverlayBase;
using DraleRix;
using System.Windows.Media;
using System.Drawing;


namespace VelleVio
{
    public partial class DesktopOverlayWindow : System.Windows.Window, IToolSource
    {
        #region DllImports
        /// <summary>
        /// Used in InitSBSDK to find the shell's "Progman" top-level window by class and title;
        /// yields IntPtr.Zero when nothing matches.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string sClassName, string sWindowName);

        /// <summary>
        /// Root desktop window; its top-level WorkerW children are scanned when the icon view is
        /// not found under Progman.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetDesktopWindow();

        #endregion

        #region Member Variables
        /// <summary>
        /// Static, so every overlay counts against and adds to the same list; the MaxNotes checks
        /// read its count, and CreateNote, NoteClosing and CloseAllNotes change it under a lock on
        /// the list itself.
        /// </summary>
        static List<ValneRo> m_noteWindowList = new List<ValneRo>();

        VelleVioController m_inkController;
        /// <summary>
        /// Shell list view hosting the desktop icons, found in InitSBSDK on the primary only;
        /// secondary overlays leave it at IntPtr.Zero.
        /// </summary>
        IntPtr m_hWndDesktop;
        /// <summary>
        /// Parent SHELLDLL_DefView of that list view; both are registered with the connector so
        /// contacts over the icons reach this consumer.
        /// </summary>
        IntPtr m_hWndShellDefView;
        /// <summary>
        /// Zero until the Loaded handler reads it from WindowInteropHelper; InitSBSDK and
        /// UpdateLocationAndZOrder use it, so both depend on Loaded having run.
        /// </summary>
        IntPtr m_hWndDesktopOverlay = IntPtr.Zero;

        public IntPtr DesktopOverlayHandle
        {
            get { return m_hWndDesktopOverlay; }
        }

        #region Primary & Secondary Desktop Variables
        /// <summary>
        /// True while a HID drawing tool is active on this overlay's boards; when set, mouse-down
        /// starts a stroke instead of only restacking, and contact start lowers the point threshold
        /// to 5.
        /// </summary>
        bool m_bMouseIsPen;
        /// <summary>
        /// Set by a mouse-down that starts inking and cleared on mouse-up; mouse moves are ignored
        /// while it is false.
        /// </summary>
        bool m_bMouseInk;
        /// <summary>
        /// Set by the primary constructor; the field is static, so the most recently constructed
        /// primary is the one held.
        /// </summary>
        static DesktopOverlayWindow m_primaryOverlay = null;
        /// <summary>
        /// Per-pointer buffer of screen points, kept from contact start until a note is created or
        /// bound; keying by pointer keeps simultaneous contacts in separate strokes.
        /// </summary>
        readonly Dictionary<int, List<System.Windows.Point>> FirstFewPointsWithPointID = new Dictionary<int, List<System.Windows.Point>>();
        /// <summary>
        /// Pointer id (or the board id when the pointer id was -1) from the latest drawing-tool
        /// change seen by a secondary overlay; CreateNote uses it for stylus and mouse strokes to
        /// pick the board rect a note is confined to.
        /// </summary>
        int m_lastToolPointID;
        System.Windows.Media.Color m_penColor = InkTool.Black;
        /// <summary>
        /// True only for the overlay built with the single-argument constructor; it selects the
        /// branches taken in tool changes, SBSDK registration, z-order handling and close handling.
        /// </summary>
        bool m_bIsPrimary;
        /// <summary>
        /// Has to be true before Close is called, otherwise the Closing handler cancels the close.
        /// </summary>
        internal bool bIsClosing = false;
        /// <summary>
        /// Board of the last HID drawing tool; passed into the note's tool change when a mouse
        /// stroke is replayed.
        /// </summary>
        int m_lastBoardIdForMouse;
        /// <summary>
        /// Built in Init with this window's contact callbacks; InitSBSDK registers this one
        /// consumer for every window, and DisconnectSBSDK unregisters it as a whole.
        /// </summary>
        DraveZo.SBSDK.GenericConsumer _sbsdkConsumer;
        /// <summary>
        /// Each overlay has its own brush; OverlayTransparency only changes its Opacity and
        /// reassigns it to the ink layer.
        /// </summary>
        private SolidColorBrush desktopOverlaySolidColorBrush = new SolidColorBrush(System.Windows.Media.Colors.LightSlateGray);
        /// <summary>
        /// Win32 reads an insert-after handle of 1 as HWND_BOTTOM, so SetWindowPos in
        /// UpdateLocationAndZOrder puts the overlay beneath every other window.
        /// </summary>
        public readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        #endregion
        #region Secondary Desktop Variables

        /// <summary>
        /// Primary constructor. EnumerationStateChanged is subscribed before Init runs, which is
        /// why that handler checks IsLoaded before touching the consumer; the later subscriptions
        /// use m_inkController, which Init assigns. The window is not shown here and starts fully
        /// transparent.
        /// </summary>
        public DesktopOverlayWindow(VelleVioController inkController)
        {
            m_bIsPrimary = true;

            inkController.EnumerationStateChanged += new VelleVioController.EnumerationStateChangeHandler(inkController_EnumerationStateChanged);
            Init(inkController);

            m_primaryOverlay = this;
            OverlayTransparency = true;
            inkController.WindowEnumerator.ForegroundWindowChanged += new WindowEnumerator.ForegroundWindowChangedHandler(WindowEnumerator_ForegroundWindowChanged);
            m_inkController.BoardNumberChanged += new DraleRix.BoardNumberChangeHandler(m_inkController_BoardNumberChanged);
        }

        /// <summary>
        /// Tool from the last change on a HID-only board; stylus contacts read this instead of
        /// asking the controller, because they are keyed by stylus device id rather than a
        /// controller pointer id.
        /// </summary>
        InkTool m_lasToolForHID;
        /// <summary>
        /// Secondary constructor, one per board rectangle given in pixels. m_rectNoDPI keeps the
        /// raw pixels for board lookups, and m_rect keeps the DPI-divided values used for WPF
        /// placement. The overlay becomes the ink layer's tool source, starts with the faint opaque
        /// background, records which boards overlap its rectangle, and shows itself.
        /// </summary>
        public DesktopOverlayWindow(VelleVioController inkController, System.Windows.Rect rect)
        {
            m_rectNoDPI = rect;
            m_rect = DPIUtils.DivideByDPI(rect);
            Init(inkController);
            DesktopInklayer.ToolSource = this;

            OverlayTransparency = false;
            Top = m_rect.Top;
            Left = m_rect.Left;
            Width = m_rect.Width;
            Height = m_rect.Height;
            BoardIds = BoardInfo.GetInstance().WindowLocation(rect);
            Show();
        }
        #endregion
        #endregion


        /// <summary>
        /// InitializeComponent has to run first so that DesktopInklayer and the rest of the XAML
        /// tree exist before either constructor uses them. The consumer gets null for its first
        /// callback; only down, move and up are wired.
        /// </summary>
        private void Init(VelleVioController inkController)
        {
            InitializeComponent();
            
            _sbsdkConsumer = new DraveZo.SBSDK.GenericConsumer(null, OnContactDown, OnContactMove, OnContactUp);
            m_inkController = inkController;
        }
        /// <summary>
        /// The getter is true only when the brush opacity is exactly 0. Setting it to false uses
        /// OverlayDefaultOpacity (0.01), so the background stays nearly invisible but not zero.
        /// </summary>
        public bool OverlayTransparency
        {
            get { return desktopOverlaySolidColorBrush.Opacity == 0; }
            set
            {
                if (value)
                {
                    desktopOverlaySolidColorBrush.Opacity = 0.0;
                    DesktopInklayer.Background = desktopOverlaySolidColorBrush;
                }
                else
                {
                    desktopOverlaySolidColorBrush.Opacity = OverlayDefaultOpacity;
                    DesktopInklayer.Background = desktopOverlaySolidColorBrush;
                }
            }
        }

        /// <summary>
        /// SBSDK contact-down callback. The point arrives relative to hWnd (the overlay or one of
        /// the desktop windows registered in InitSBSDK) and is converted to screen coordinates, the
        /// space used by every stroke buffer and note hit test here. Always returns true.
        /// </summary>
        public bool OnContactDown(int hWnd, int contactId, System.Windows.Point pt)
        {
            System.Windows.Point sc = DraveZo.PointHelper.ConvertToScreen(new IntPtr(hWnd), pt);

            SBSDKDesktopConnector_SBContactStart(contactId, sc);
            return true;
        }

        /// <summary>
        /// Whether the buffered mouse points have already been replayed into the newly loaded note;
        /// reset on each mouse-down that starts inking.
        /// </summary>
        bool isFirstMousePointsDrawn = false;

        /// <summary>
        /// The handle is read here because a WPF window has no HWND before it is shown. Adding
        /// WS_EX_NOACTIVATE stops clicks on the overlay from making it the foreground window.
        /// Registration happens here only if enumeration has already started; otherwise the primary
        /// waits for EnumerationStateChanged.
        /// </summary>
        private void DesktopOverlayWindow_Loaded(object sender, RoutedEventArgs e)
        {
            m_hWndDesktopOverlay = new WindowInteropHelper(this).Handle;
              DraveZo.NativeInteropMethods.SetWindowLong(m_hWndDesktopOverlay, DraveZo.NativeInteropMethods.GWL_EXSTYLE, DraveZo.NativeInteropMethods.GetWindowLong(m_hWndDesktopOverlay, DraveZo.NativeInteropMethods.GWL_EXSTYLE) | DraveZo.NativeInteropMethods.WS_EX_NOACTIVATE);

            DesktopInklayer.Width = Width;
            DesktopInklayer.Height = Height;

            if (m_inkController.EnumeratingWindows)
            {
                InitSBSDK();
            }

            UpdateLocationAndZOrder();
        }

        #region System Events
        /// <summary>
        /// Follows window enumeration by turning SBSDK registration on or off. Only the primary
        /// subscribes to this event; secondary overlays register solely from their own Loaded
        /// handler.
        /// </summary>
        private void inkController_EnumerationStateChanged(bool bIsEnumerating)
        {
            //Not calling InitSBSDK as the method throws exception if _sbsdkConsumer is not set, which occurs
            //when this event is raised before DesktopOverlayWindow is even constructed.
            if (!IsLoaded)
            {
                return;
            }

            if (bIsEnumerating)
            {
                InitSBSDK();
            }
            else if (!bIsEnumerating)
            {
                DisconnectSBSDK();
            }
        }
        #endregion

        /// <summary>
        /// Activation can reorder windows, so a secondary overlay is pushed back to the bottom; on
        /// the primary the call does nothing.
        /// </summary>
        private void DesktopOverlayWindow_Activated(object sender, EventArgs e)
        {
            UpdateLocationAndZOrder();
        }

        /// <summary>
        /// Same restacking on deactivation.
        /// </summary>
        private void DesktopOverlayWindow_Deactivated(object sender, EventArgs e)
        {
            UpdateLocationAndZOrder();
        }

        /// <summary>
        /// Registers this overlay for contacts with capture. The primary also registers the desktop
        /// icon list view and its parent without contact capture, so two-finger gestures there
        /// still reach the consumer. The lookup goes Progman, then SHELLDLL_DefView, then
        /// SysListView32 "FolderView"; if that fails, each top-level WorkerW and each of its
        /// SHELLDLL_DefView children is searched until a FolderView list view turns up. Exceptions
        /// are logged and not rethrown, so registration can stop partway.
        /// </summary>
        private void InitSBSDK()
        {
            try
            {
                // Cleared on each call, so a failed search leaves zero rather than a handle from
                // an earlier call.
                m_hWndDesktop = IntPtr.Zero;
                //Only the primary desktop overlay is concerned about registering the desktop's child window.  
                //All overlays are still concerned about handling ink-input locking to a given SC board for tool picking.
                if (m_bIsPrimary)
                {
                    m_hWndDesktop = FindWindow("Progman", "Program Manager");

                    m_hWndShellDefView = NativeInteropMethods.FindWindowEx(m_hWndDesktop, IntPtr.Zero, "SHELLDLL_DefView", null);
                    m_hWndDesktop = NativeInteropMethods.FindWindowEx(m_hWndShellDefView, IntPtr.Zero, "SysListView32", "FolderView");

                    // Check for the case of Win7 with Explorer desktop icons disabled.  Be nice to those with bad settings.
                    if (m_hWndDesktop == System.IntPtr.Zero)
                    {
                        // Oh, well.  Maybe they are using some other desktop icons layer process.
                        // Let's look for it the way they want, and carry on.
                        bool bIsFound = false;

                        IntPtr workerWindow = NativeInteropMethods.FindWindowEx(GetDesktopWindow(), IntPtr.Zero, "WorkerW", "");
                        // The next WorkerW is found by passing the current one as the child-after
                        // argument; the loop stops at the first match or when FindWindowEx returns
                        // zero.
                        while (!bIsFound && workerWindow != IntPtr.Zero)
                        {
                            IntPtr nextDefView = NativeInteropMethods.FindWindowEx(workerWindow, IntPtr.Zero, "SHELLDLL_DefView", "");
                            while (!bIsFound && nextDefView != IntPtr.Zero)
                            {
                                IntPtr nextSysListView = NativeInteropMethods.FindWindowEx(nextDefView, IntPtr.Zero, "SysListView32", "FolderView");
                                if (nextSysListView != IntPtr.Zero)
                                {
                                    bIsFound = true;
                                    m_hWndShellDefView = nextDefView;
                                    m_hWndDesktop = nextSysListView;
                                }
                                // Moves on to the next SHELLDLL_DefView under the same WorkerW.
                                nextDefView = NativeInteropMethods.FindWindowEx(workerWindow, nextDefView, "SHELLDLL_DefView", "");
                            }
                            workerWindow = NativeInteropMethods.FindWindowEx(GetDesktopWindow(), workerWindow, "WorkerW", "");
                        }

                    }
                }

                //Register ourselves for contact input action
                m_inkController.SBSDKConnectorInstance.RegisterWindow(_sbsdkConsumer, m_hWndDesktopOverlay.ToInt32(), true, DraleRix.SBSDKWindowContactProperties.CapturesContacts, DraleRix.SBSDKWindowGestureProperties.CapturesTwoFingerGestures);
                if (m_bIsPrimary)
                {
                    m_inkController.SBSDKConnectorInstance.RegisterWindow(_sbsdkConsumer, m_hWndDesktop.ToInt32(), true, DraleRix.SBSDKWindowContactProperties.NoContactFlags, DraleRix.SBSDKWindowGestureProperties.CapturesTwoFingerGestures);
                    m_inkController.SBSDKConnectorInstance.RegisterWindow(_sbsdkConsumer, m_hWndShellDefView.ToInt32(), true, DraleRix.SBSDKWindowContactProperties.NoContactFlags, DraleRix.SBSDKWindowGestureProperties.CapturesTwoFingerGestures);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("DesktopOverlayWindow:InitSBSDK", ex);
            }
        }

        /// <summary>
        /// Removes the consumer together with every window it was registered for; called when
        /// enumeration stops and when the overlay closes.
        /// </summary>
        private void DisconnectSBSDK()
        {
                m_inkController.SBSDKConnectorInstance.UnregisterConsumer(_sbsdkConsumer);
        }

        /// <summary>
        /// Only secondary overlays move: the window is set to its board rect and sent to the bottom
        /// of the z-order without activation. Coordinates are truncated to int, so a Left of 1280.6
        /// becomes 1280.
        /// </summary>
        void UpdateLocationAndZOrder()
        {
            if (!m_bIsPrimary)
            {
 
                int top = (int)m_rect.Top;
                int left = (int)m_rect.Left;
                int width = (int)m_rect.Width;
                int height = (int)m_rect.Height;
                NativeInteropMethods.SetWindowPosFlags uFlags =  
                    NativeInteropMethods.SetWindowPosFlags.DoNotActivate |
                    NativeInteropMethods.SetWindowPosFlags.ShowWindow
                    ;
                NativeInteropMethods.SetWindowPos(m_hWndDesktopOverlay, HWND_BOTTOM, (int)left, (int)top, width, height, uFlags);

            }
        }

        /// <summary>
        /// Static map from board id to that board's secondary overlay; several ids can point at one
        /// overlay when their boards share a rectangle. Searches and changes take a lock on it.
        /// </summary>
        static Dictionary<int, DesktopOverlayWindow> m_overlayWindows = new Dictionary<int, DesktopOverlayWindow>();
        /// <summary>
        /// Returns the overlay mapped to boardId. When none is mapped, it looks for an existing
        /// overlay whose m_rect equals the board's rectangle and, if one is found, maps this id to
        /// it too, so boards with the same rectangle share one overlay. Returns null when the board
        /// rect is empty or nothing matches.
        /// </summary>
        DesktopOverlayWindow FindOverlayForBoard(int boardId)
        {
            if (!m_overlayWindows.ContainsKey(boardId))
            {
                Rect boardRect = RectHelpers.RectFromRectangle(BoardInfo.GetInstance().GetBoardRect(boardId));
                if (boardRect.IsEmpty)
                {
                    return null;
                }

                lock (m_overlayWindows)
                {
                    DesktopOverlayWindow overlayMatch = null;
                    foreach (DesktopOverlayWindow existingOverlay in m_overlayWindows.Values)
                    {
                        if (existingOverlay.m_rect == boardRect)
                        {
                            overlayMatch = existingOverlay;
                            break;
                        }
                    }

                    if (overlayMatch != null)
                    {
                        m_overlayWindows[boardId] = overlayMatch;
                    }
                }
            }

            if (m_overlayWindows.ContainsKey(boardId))
            {
                return m_overlayWindows[boardId];
            }

            return null;
        }

        /// <summary>
        /// Tool-change handler, hooked to the controller for the primary and for each secondary it
        /// creates. On the primary, a pen or highlighter that comes from HID input or a HID-only
        /// board makes sure a secondary overlay exists and is shown for that board. On a secondary
        /// whose BoardIds include the board, the tool decides whether the overlay turns opaque to
        /// catch strokes, turns transparent, or hides. Every path that does not return early ends
        /// by restacking.
        /// </summary>
        public void Helper_OnToolChange(int boardId, int pointerId, InkTool tool, params DraveZo.SBSDK.InputType[] inputTypes)
        {
            bool bInputIncludesHID = false;
            
            bool bNoSBBoard = false;
            
            if (BoardInfo.GetInstance().IsHIDModeOnly(boardId))
            {
                bNoSBBoard = true;
            }

            foreach (DraveZo.SBSDK.InputType it in inputTypes)
            {
                // Any Hid entry marks the change as HID; a call passing two input types, one of
                // them Hid, sets the flag.
                bInputIncludesHID |= (it == DraveZo.SBSDK.InputType.Hid);
            }

            if (m_bIsPrimary)
            {
                if (bInputIncludesHID || bNoSBBoard)
                {
                    if (tool.ToolType == ToolType.Highlighter || tool.ToolType == ToolType.Pen )
                    {
                        //If we cannot find an appropriate board, we should abort the tool event and not create any windows
                        Rect boardRect = RectHelpers.RectFromRectangle(BoardInfo.GetInstance().GetBoardRect(boardId));
                        if (boardRect.IsEmpty)
                        {
                            return;
                        }

                        if (!BoardInfo.GetInstance().IsBoardAttached(boardId))
                        {
                            return;
                        }

                        // FindOverlayForBoard may return an overlay built for another board with
                        // the same rectangle, so no second window is opened for it.
                        DesktopOverlayWindow targetOverlay = FindOverlayForBoard(boardId);

                        if (targetOverlay == null)
                        {
                            // The new overlay subscribes to later tool changes and is handed this
                            // change directly, because it did not exist when the event was raised;
                            // that call runs its secondary branch so it applies this tool at once.
                            targetOverlay = new DesktopOverlayWindow(m_inkController, boardRect);
                            m_overlayWindows[boardId] = targetOverlay;
                            m_inkController.OnToolChange += targetOverlay.Helper_OnToolChange;
                            targetOverlay.Helper_OnToolChange(boardId, pointerId, tool, inputTypes);
                        
                        }
                        else
                        {
                            targetOverlay.Show();
                        }
                    }
                }
            }

            {
                // A pointer id of -1 names no particular pointer, so the board id is recorded in
                // m_lastToolPointID instead.
                int tagetPointId = pointerId;
                if (tagetPointId == -1)
                {
                    tagetPointId = boardId;
                }

                {
                    if (!m_bIsPrimary)
                    {
                        if (BoardIds.Contains(boardId))
                        {
                            //Hide ourselves for ANY ToolChange on a matching Board, if the tool is actually the HID Eraser
                            if (tool.ToolType == ToolType.Eraser)
                            {
                                // Eraser: the overlay goes transparent and the mouse stops
                                // drawing; for a HID eraser, the board's own overlay also hides
                                // and returns before restacking.
                                OverlayTransparency = true;
                                m_bMouseIsPen = false;

                                if (bInputIncludesHID)
                                {
                                    DesktopOverlayWindow targetOverlay = FindOverlayForBoard(boardId);
                                    if (targetOverlay == this)
                                    {
                                        Hide();
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                if (bInputIncludesHID)
                                {
                                    // A HID drawing tool turns the mouse into a pen on this
                                    // overlay and records the tool and board that a replayed mouse
                                    // stroke will use.
                                    m_bMouseIsPen = true;
                                    m_lastToolForMouse = tool;
                                    m_lastBoardIdForMouse = boardId;
                                }

                                if (bNoSBBoard)
                                {
                                    m_lasToolForHID = tool;
                                }

                                // A pen change from non-HID input on a board that is not HID-only
                                // leaves m_bMouseIsPen as it was; if it was false, the overlay
                                // goes transparent.
                                if (m_bMouseIsPen || bNoSBBoard)
                                {
                                    OverlayTransparency = false;
                                }
                                else
                                {
                                    OverlayTransparency = true;
                                }

                                m_lastToolPointID = tagetPointId;
                            }
                        }
                    }

                    // Does nothing on the primary; a secondary goes back to the bottom of the
                    // z-order.
                    UpdateLocationAndZOrder();
                }

            }
        }

        #region SBSDK Connector Events
        /// <summary>
        /// True from a right-button press until its release; during that time the overlay is
        /// transparent and mouse moves are swallowed.
        /// </summary>
        bool m_bSimulatingRightClick = false;
        /// <summary>
        /// Starts tracking a contact. The tool is looked up per pointer, or taken from the last
        /// HID-only tool for stylus input; eraser mode, a null tool or a full note list ends it
        /// here. Pen and highlighter mark the pointer as note-drawing and open a fresh buffer
        /// holding the start point. Other tools either pass through (pointer -8) or are proxied as
        /// a left mouse press at the point.
        /// </summary>
        public void SBSDKDesktopConnector_SBContactStart(int pointerId, System.Windows.Point point, bool bIsStylusEvent = false)
        {
            InkTool tool = null;

            if (bIsStylusEvent)
            {
                tool = m_lasToolForHID;
            }
            else
            {
                tool = m_inkController.GetToolForPointerId(pointerId);
            }

            if (tool != null)
            {
                if (tool.Mode == "eraser")
                {
                    return;
                }
            }

            if (m_noteWindowList.Count >= MaxNotes) return;

            if (tool != null)
            {
                if (tool.ToolType == ToolType.Pen || tool.ToolType == ToolType.Highlighter)
                {
                    // The flag is only added when absent, so a leftover entry from an earlier
                    // contact keeps its old value.
                    if (!IfCreateNoteWithNoteID.ContainsKey(pointerId)) IfCreateNoteWithNoteID.Add(pointerId, true);

                }
                else
                {

					if (!IfCreateNoteWithNoteID.ContainsKey(pointerId)) IfCreateNoteWithNoteID.Add(pointerId, false);   


                    if (pointerId == -8)
                    {
                        // HID pointer - pass through to the OS
                        return;
                    }

                    // For any other device that's not supposed to be creating notes, we will proxy input like a mouse.
                    m_pointerProxyingToMouse = pointerId;

                    // The proxied pointer's input type is switched to the transparent eraser, the
                    // same switch the mouse paths use to pass input through. The press is sent in
                    // screen pixels, truncated to int, through the controller's privileged access
                    // client; a second proxied pointer would replace the first in
                    // m_pointerProxyingToMouse.
                    InputType it = m_inkController.GetInputTypeForPointerId(pointerId);
                    m_inkController.SetSBSDKTool(it, ToolType.Eraser, 0, PenColor.Transparent, false);
                    System.Drawing.Point sp = new System.Drawing.Point((int)point.X, (int)point.Y);
                    m_inkController.GetPrivilegedAccessClient().SendMouseInput(SendInputUtils.MouseEventFlags.LEFTDOWN, sp);
                }
            }
            else
            {
                return;
            }


            // Only pen and highlighter pointers reach this with a true flag. The threshold belongs
            // to the overlay, not the pointer: with the mouse as pen a note appears after 6 points
            // (start plus 5 moves), otherwise after 11.
            if (IfCreateNoteWithNoteID[pointerId])
            {
                if (FirstFewPointsWithPointID.ContainsKey(pointerId)) FirstFewPointsWithPointID.Remove(pointerId);
                List<System.Windows.Point> lstPt = new List<System.Windows.Point>();
                lstPt.Add(point);
                FirstFewPointsWithPointID.Add(pointerId, lstPt);

                if(m_bMouseIsPen == true)
                    MINIMUM_NUMBER_OF_POINTS_TO_CREATE_NOTE = 5;
                else
                    MINIMUM_NUMBER_OF_POINTS_TO_CREATE_NOTE = 10;
            }
        }
        #endregion

        /// <summary>
        /// Contact-move callback; converts to screen coordinates the same way as OnContactDown.
        /// </summary>
        public bool OnContactMove(int hWnd, int contactId, System.Windows.Point pt)
        {

            System.Windows.Point sc = DraveZo.PointHelper.ConvertToScreen(new IntPtr(hWnd), pt);

            SBSDKDesktopConnector_SBContactMove(contactId, sc);
            return true;
        }

        #region SBSDK Connector Events
        /// <summary>
        /// Moves a pointer through three stages. First it buffers points until their count passes
        /// the threshold. Then it either routes the stroke into an existing note under the point or
        /// creates a new one. After the new note raises Loaded, it sends the buffer once through
        /// SetFirstStroke and forwards later points. Moves arriving between CreateNote and Loaded
        /// are only appended, so SetFirstStroke receives everything drawn up to then.
        /// </summary>
        public void SBSDKDesktopConnector_SBContactMove(int pointerId, System.Windows.Point point, bool bStylusEvent = false)
        {
            bool bIfCreateNote = false;
            InkTool tool = null;

            if (bStylusEvent)
            {
                tool = m_lasToolForHID;
            }
            else
            {
                tool = m_inkController.GetToolForPointerId(pointerId);
            }

            if (tool != null)
            {
                if (tool.Mode == "eraser")
                {
                    return;
                }
            }


            // Proxied pointers become mouse moves and skip note handling entirely.
            if (m_pointerProxyingToMouse == pointerId)
            {
                System.Drawing.Point sp = new System.Drawing.Point((int)point.X, (int)point.Y);
                m_inkController.GetPrivilegedAccessClient().SendMouseInput(SendInputUtils.MouseEventFlags.MOVE, sp);
                return;
            }

            if (IfCreateNoteWithNoteID.ContainsKey(pointerId))
            {
                bIfCreateNote = IfCreateNoteWithNoteID[pointerId];
            }
            if (!bIfCreateNote)
            {
                return;
            }

            List<System.Windows.Point> pts = null;
            if (FirstFewPointsWithPointID.TryGetValue(pointerId, out pts))
            {
                  pts.Add(point);
            }
            else
            {
                return;
            }

            // With a threshold of 10, the start point plus ten moves gives 11 points, the first
            // count above 10.
            if (pts.Count > MINIMUM_NUMBER_OF_POINTS_TO_CREATE_NOTE)
            {
                if (!IsNoteCreate.Contains(pointerId))
                {
                    // Hit test against every note in the shared list using the DPI-divided point,
                    // since the notes' Left, Top, Width and Height are in WPF units; the first
                    // note containing the point takes the stroke.
                    foreach (ValneRo n in m_noteWindowList)
                    {
                        System.Windows.Point dpiDivPoint = DPIUtils.DivideByDPI(point);
                        System.Windows.Rect rect = new Rect(n.Left, n.Top, n.Width, n.Height);

                        if (rect.Contains(dpiDivPoint))
                        {
                            // Routing into an existing note does not add the pointer to
                            // IsNoteCreate, so every later move repeats this scan.
                            if (NotesListWithPointID.ContainsKey(pointerId))
                            {
                                System.Windows.Point clientPt = ValneRo.TranslateDesktop2Client(n, point);
                                n.OnContactMove(0, pointerId, clientPt);

                            }
                            else
                            {
                                n.SetFirstStroke(pointerId, pts, tool.ToolType == ToolType.Highlighter ? tool.HighLighterColor : tool.PenColor, tool.PenWidth, tool.ToolType == ToolType.Highlighter, tool.CalligraphicInk);
                                // clientPt not used for now
                                System.Windows.Point clientPt = ValneRo.TranslateDesktop2Client(n, point);
                                // do not call n.OnContactMove() for the time being until the note window rendering catches up
                                NotesListWithPointID.Add(pointerId, n);
                            }
                            return;
                        }
                    }


                    // A pointer already bound to a note that it has since moved out of does not
                    // get a second note.
                    if (!NotesListWithPointID.ContainsKey(pointerId))
                    {
                        CreateNote(pointerId, pts, bStylusEvent);
                    }
                }
                else if (IsNoteLaunched.Contains(pointerId))
                {
                    // The first move after Loaded sends the whole buffer as the note's first
                    // stroke. Colour, width, highlighter and calligraphic settings come from the
                    // tool, and a highlighter uses its own colour.
                    if (!IsFirstPointSent.Contains(pointerId))
                    {
                        IsFirstPointSent.Add(pointerId);
                        ValneRo n = null;
                        if (NotesListWithPointID.TryGetValue(pointerId, out n))
                        {
                            n.SetFirstStroke(pointerId, pts, tool.ToolType == ToolType.Highlighter ? tool.HighLighterColor : tool.PenColor, tool.PenWidth, tool.ToolType == ToolType.Highlighter, tool.CalligraphicInk);
                        }
                    }
                    else 
                    {
                        ValneRo n = null;
                        if (NotesListWithPointID.TryGetValue(pointerId, out n))
                        {
                            // With the current way of overlay event forwarding, this introduces a delay on the move event, but...
                            // we need to do it this way to keep the OnContactMove event2 synced with the OnContactUp and next OnContactDown event2
                            // when drawing overlapping notes fast.
                            System.Windows.Point clientPt = ValneRo.TranslateDesktop2Client(n, point);
                            n.OnContactMove(0, pointerId, clientPt);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Contact-up callback; converts to screen coordinates and ends the contact.
        /// </summary>
        public bool OnContactUp(int hWnd, int contactId, System.Windows.Point pt)
        {
            System.Windows.Point sc = DraveZo.PointHelper.ConvertToScreen(new IntPtr(hWnd), pt);

            SBSDKDesktopConnector_SBContactEnd(contactId, sc);
            return true;
        }

        #region SBSDK Connector Events
        /// <summary>
        /// Ends a contact. Proxied pointers release the left mouse button and drop their flag.
        /// Pointer -8 with no note yet gets a note built from its short stroke at once.
        /// Note-drawing pointers send the up to their note and clear all per-pointer state so the
        /// id can start over.
        /// </summary>
        public void SBSDKDesktopConnector_SBContactEnd(int pointerId, System.Windows.Point point)
        {
             bool bIfCreateNote = false;

            if (m_pointerProxyingToMouse == pointerId)
            {
                 System.Drawing.Point sp = new System.Drawing.Point((int)point.X, (int)point.Y);
                m_inkController.GetPrivilegedAccessClient().SendMouseInput(SendInputUtils.MouseEventFlags.LEFTUP, sp);
                m_pointerProxyingToMouse = -1;
                if (IfCreateNoteWithNoteID.ContainsKey(pointerId))
                {
                    IfCreateNoteWithNoteID.Remove(pointerId);
                }
                return;
            }

            ValneRo note;


            // A -8 stroke can end before reaching the threshold, so the end point is appended, a
            // note is created from what was drawn, and it is given a contact down at the first
            // point.
            if (pointerId == -8 && !NotesListWithPointID.TryGetValue(pointerId, out note))
            {
                List<System.Windows.Point> pts = null;
                if (FirstFewPointsWithPointID.TryGetValue(pointerId, out pts))
                {
                    pts.Add(point);
                    CreateNote(pointerId, pts, false);
                    ValneRo n = null ; 
                    if(NotesListWithPointID.TryGetValue(pointerId, out n))
                    {
                        System.Windows.Point clientPt = ValneRo.TranslateDesktop2Client(n, pts[0]);
                        n.OnContactDown(0, pointerId, clientPt);
                    }
                }
            }

            // The flag is removed before it is checked, so a pointer that was not drawing notes
            // leaves no flag behind.
            if (IfCreateNoteWithNoteID.ContainsKey(pointerId))
            {
                bIfCreateNote = IfCreateNoteWithNoteID[pointerId];
                IfCreateNoteWithNoteID.Remove(pointerId);
            }
            if (!bIfCreateNote)
            {
                return;
            }


            if (NotesListWithPointID.TryGetValue(pointerId, out note))
            {
                System.Windows.Point clientPt = ValneRo.TranslateDesktop2Client(note, point);
                note.OnContactUp(0, pointerId, clientPt);
            }
            // Clearing every collection here keeps the next contact with the same id from
            // inheriting a note or a buffer.
            FirstFewPointsWithPointID.Remove(pointerId);
            NotesListWithPointID.Remove(pointerId);
            IsNoteCreate.Remove(pointerId);
            IsNoteLaunched.Remove(pointerId);
            IsFirstPointSent.Remove(pointerId);
        }
        #endregion

        /// <summary>
        /// Bounding box of the points after dividing each one by the DPI factors. It starts from
        /// ±9999999 sentinels; an empty list leaves them unchanged, so the result spans -9999999 to
        /// 9999999 on both axes.
        /// </summary>
        Rect FindBounds(List<System.Windows.Point> pts)
        {
            double minX = 9999999.0;
            double minY = 9999999.0;
            double maxX = -9999999.0;
            double maxY = -9999999.0;

            foreach (System.Windows.Point pt in pts)
            {
                System.Windows.Point divPoint = new System.Windows.Point(pt.X / DPIUtils.DPIX, pt.Y / DPIUtils.DPIY);
                if (divPoint.X < minX)
                {
                    minX = divPoint.X;
                }
                if (divPoint.X > maxX)
                {
                    maxX = divPoint.X;
                }

                if (divPoint.Y < minY)
                {
                    minY = divPoint.Y;
                }
                if (divPoint.Y > maxY)
                {
                    maxY = divPoint.Y;
                }
            }

            return new System.Windows.Rect(new System.Windows.Point(minX, minY), new System.Windows.Point(maxX, maxY));
        }

        /// <summary>
        /// Converts each screen point to the note window's client coordinates through its HWND,
        /// then passes it through note.TranslatePoint with the note as both source and target.
        /// Returns a new list of the same length and order.
        /// </summary>
        public List<System.Windows.Point> TranslateDesktopToNoteWindow(ValneRo note, List<System.Windows.Point> pts)
        {
            IntPtr hNoteWnd = new WindowInteropHelper(note).Handle;
            List<System.Windows.Point> translatedPts = new List<System.Windows.Point>();

            foreach (System.Windows.Point pt in pts)
            {
                System.Windows.Point ptWindow = pt;
                // Convert from screen coords to pixels
                XmlAnnotHelper.ConvertPointFromScreenToClient(hNoteWnd, ref ptWindow);
                // Convert from window coords to ink coords by subtracting out the window rect offset.
                ptWindow = new System.Windows.Point(ptWindow.X, ptWindow.Y);

                ptWindow = note.TranslatePoint(ptWindow, note);

                translatedPts.Add(ptWindow);
            }

            return translatedPts;
        }

        /// <summary>
        /// Note size from the drag vector between the first and last point, with 370 by 300 as the
        /// minimum width and height.
        /// </summary>
        System.Windows.Size GetNoteSize(System.Windows.Point firstPoint, System.Windows.Point lastPoint)
        {
            System.Windows.Vector diff = lastPoint - firstPoint;

            double width = GetNoteDimension(diff.X, 370);
            double height = GetNoteDimension(diff.Y, 300);

            return new System.Windows.Size(width, height);
        }

        /// <summary>
        /// Takes the larger of |diff| and defaultVal, then adds defaultVal once more when the drag
        /// went backwards past it. With defaultVal 370: diff 200 gives 370, -200 gives 370, 500
        /// gives 500, and -500 gives 870.
        /// </summary>
        double GetNoteDimension(double diff, double defaultVal)
        {
            double val = Math.Max(Math.Abs(diff), defaultVal);

            if (diff < 0 && Math.Abs(diff) > defaultVal)
            {
                val += defaultVal;
            }

            return val;
        }

        /// <summary>
        /// Top-left corner from the smaller X and the smaller Y of the two points, so a drag up and
        /// to the left still gives the corner; first (400,300) and last (250,500) give (250,300).
        /// </summary>
        System.Windows.Point GetNoteWindowRawPoint(System.Windows.Point firstPoint, System.Windows.Point lastPoint)
        {
            System.Windows.Point windowPoint = new System.Windows.Point();

            windowPoint.X = Math.Min(lastPoint.X, firstPoint.X);
            windowPoint.Y = Math.Min(lastPoint.Y, firstPoint.Y);

            return windowPoint;
        }

        /// <summary>
        /// Moves the note up by 90 and sideways. Left-to-right text shifts it left by 50.
        /// Right-to-left shifts it left by width minus 50, so a width of 370 moves X by -320 and
        /// puts the right edge 50 to the right of the original X.
        /// </summary>
        Rect AdjustLocationForLocalization(Rect targetRect)
        {
            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                targetRect.X -= targetRect.Width - 50;
            }
            else
            {
                targetRect.X -= 50;
            }

            targetRect.Y -= 90;

            return targetRect;
        }

        /// <summary>
        /// Clamps size first and position second, so the right and bottom shifts always fit. Target
        /// (1900,100,370,300) in boundary (0,0,1920,1080) has Right 2270 &gt; 1920, so X becomes
        /// 1550. A target larger than the boundary ends up equal to it.
        /// </summary>
        public Rect ConstrainRectWithinRect(Rect targetRect, Rect boundaryRect)
        {
            if (targetRect.Height > boundaryRect.Height)
            {
                targetRect.Height = boundaryRect.Height;
            }

            if (targetRect.Width > boundaryRect.Width)
            {
                targetRect.Width = boundaryRect.Width;
            }

            if (targetRect.Left < boundaryRect.Left)
            {
                targetRect.X = boundaryRect.Left;
            }

            if (targetRect.Right > boundaryRect.Right)
            {
                targetRect.X = boundaryRect.Right - targetRect.Width;
            }

            if (targetRect.Top < boundaryRect.Top)
            {
                targetRect.Y = boundaryRect.Top;
            }
            
            if (targetRect.Bottom > boundaryRect.Bottom)
            { 
                targetRect.Y = boundaryRect.Bottom - targetRect.Height;
            }

            return targetRect;
        }

        /// <summary>
        /// Builds a note rect in WPF units: corner and size from the drag, the localization offset,
        /// then confinement to a boundary with the top and bottom taskbars excluded. Positive
        /// pointer ids use the board rect reported for that pointer; 0 and negative ids use the
        /// monitor containing the first point.
        /// </summary>
        public Rect GetNoteRect(int pointId, System.Windows.Point firstPoint, System.Windows.Point lastPoint)
        {
            Rect windowRect = new Rect(GetNoteWindowRawPoint(firstPoint, lastPoint), GetNoteSize(firstPoint, lastPoint));
            windowRect = AdjustLocationForLocalization(windowRect);

            Rect targetRect = Rect.Empty;

            if (pointId > 0)
            {
                targetRect = GetBoardRectFromPointerId(pointId);
            }
            else
            {
                targetRect = Monitor.GetMonitorRectPixels(firstPoint);
            }

            ValneRo.MakeRectExcludeTopAndBottomTaskbar(ref targetRect);

            windowRect = ConstrainRectWithinRect(windowRect, targetRect);

            return windowRect;

        }

        /// <summary>
        /// Cap on the shared note list, counted across all overlays.
        /// </summary>
        const int MaxNotes = 100;
        public const double DesktopOverlayDefaultOpacity = 0.01;
        /// <summary>
        /// Opacity for the non-transparent state of OverlayTransparency.
        /// </summary>
        const double OverlayDefaultOpacity = 0.01;
        const int BRIDGIT_SMOOTHING_FACTOR = 3;
        /// <summary>
        /// -1 means no pointer is being proxied to the mouse; only one pointer id is held at a
        /// time.
        /// </summary>
        int m_pointerProxyingToMouse = -1;

        /// <summary>
        /// Mouse-down on the overlay. A right press starts a simulated right-click: the overlay
        /// goes transparent and captures the mouse until release. With the mouse as pen, a
        /// Mouse-type tool switches HID input to the transparent eraser instead of inking, and any
        /// other tool captures the mouse and starts a stroke. Otherwise the overlay only restacks.
        /// </summary>
        private void DesktopOverlayWindow_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_noteWindowList.Count > MaxNotes) return;

            if (e.RightButton == MouseButtonState.Pressed)
            {
                m_bSimulatingRightClick = true;
                OverlayTransparency = true;
                Mouse.Capture(this);
                e.Handled = true;
                return;
            }

            if (m_bMouseIsPen)
            {

                System.Windows.Point pt = PointToScreen(e.GetPosition(DesktopOverlayFrame));
                if (m_lastToolForMouse.ToolType == ToolType.Mouse)
                {
                    m_inkController.SetSBSDKTool(DraveZo.SBSDK.InputType.Hid, ToolType.Eraser, 0, PenColor.Transparent, false);
                    e.Handled = true;
                    return;
                }

                m_bMouseInk = true;
                Mouse.Capture(this);
                e.Handled = true;
                isFirstMousePointsDrawn = false;

                // Seeds the stroke with the down point; if points are left over from an earlier
                // stroke, the list is emptied instead and this point is not recorded.
                if (FirstMousePoints.Count <= 0)
                {
                    FirstMousePoints.Add(pt);
                }
                else
                {
                    FirstMousePoints.Clear();
                }
            }
            else
            {
                UpdateLocationAndZOrder();
                return;
            }
        }


        /// <summary>
        /// Screen points of the current mouse stroke; mouse strokes use key 0 in the per-pointer
        /// collections below.
        /// </summary>
        List<System.Windows.Point> FirstMousePoints = new List<System.Windows.Point>();
        /// <summary>
        /// Pointers for which CreateNote has already run.
        /// </summary>
        List<int> IsNoteCreate = new List<int>();
        /// <summary>
        /// Pointers whose created note has raised Loaded; only these get forwarded moves and ups.
        /// </summary>
        List<int> IsNoteLaunched = new List<int>();
        /// <summary>
        /// Pointers whose buffered stroke has been sent with SetFirstStroke.
        /// </summary>
        List<int> IsFirstPointSent = new List<int>();
        /// <summary>
        /// The note each pointer is currently drawing into.
        /// </summary>
        Dictionary<int, ValneRo> NotesListWithPointID = new Dictionary<int, ValneRo>();
        Dictionary<int, ToolType> TooltypeWithPointID = new Dictionary<int, ToolType>();
        /// <summary>
        /// Per pointer: true when the tool at contact start draws notes, false when the contact
        /// passes through or is proxied.
        /// </summary>
        Dictionary<int, bool> IfCreateNoteWithNoteID = new Dictionary<int,bool>();
        /// <summary>
        /// Set again at each contact start: 5 when the mouse is a pen, otherwise 10.
        /// </summary>
        int MINIMUM_NUMBER_OF_POINTS_TO_CREATE_NOTE = 10;
        /// <summary>
        /// Default-constructed so that MouseDown can read ToolType before any HID tool change has
        /// arrived.
        /// </summary>
        InkTool m_lastToolForMouse = new InkTool();
        /// <summary>
        /// DPI-divided board rect of a secondary overlay; also compared when matching boards with
        /// the same rectangle.
        /// </summary>
        System.Windows.Rect m_rect = System.Windows.Rect.Empty;
        System.Windows.Rect m_rectNoDPI = System.Windows.Rect.Empty;

        List<int> m_childWindowList = new List<int>();

        /// <summary>
        /// Boards overlapping this overlay's rectangle; empty on the primary.
        /// </summary>
        List<int> BoardIds = new List<int>();
        /// <summary>
        /// Collects mouse points until their count passes the threshold, then creates a note under
        /// key 0, placed by m_lastToolPointID because the stylus flag is passed. On the first move
        /// after the note loads, it replays the buffer under pointer -5: a tool change, a contact
        /// down at the first point, then moves for every point including the first. Later moves are
        /// forwarded live.
        /// </summary>
        private void DesktopOverlayWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bSimulatingRightClick)
            {
                e.Handled = true;
                return;
            }

            if (!m_bMouseInk)
            {
                return;
            }

            e.Handled = true;
            System.Windows.Point pt = new System.Windows.Point(0, 0);
            // PointToScreen throws when the window has no presentation source, and the move is
            // dropped in that case.
            try
            {
                pt = PointToScreen(e.GetPosition(DesktopOverlayFrame));
            }
            catch (Exception)
            {
                return;
            }


            FirstMousePoints.Add(pt);

            ValneRo note = null;
            if (FirstMousePoints.Count <= MINIMUM_NUMBER_OF_POINTS_TO_CREATE_NOTE)
            {
                return;
            }

            if (!IsNoteCreate.Contains(0))
            {
                CreateNote(0, FirstMousePoints, true);
            }
            else if (IsNoteLaunched.Contains(0) && NotesListWithPointID.TryGetValue(0, out note))
            {
                if (!isFirstMousePointsDrawn)
                {
                    InkTool tool = m_lastToolForMouse;
                    note.note_OnToolChange(m_lastBoardIdForMouse, -5, tool, InputType.Hid);
                    System.Windows.Point clientPt = ValneRo.TranslateDesktop2Client(note, FirstMousePoints[0]);
                    note.OnContactDown(0, -5, clientPt);
                    foreach (System.Windows.Point p in FirstMousePoints)
                    {
                        System.Windows.Point clientP = ValneRo.TranslateDesktop2Client(note, p);
                        note.OnContactMove(0, -5, clientP);
                    }
                    isFirstMousePointsDrawn = true;
                }
                else
                {
                    System.Windows.Point clientPt = ValneRo.TranslateDesktop2Client(note, pt);
                    note.OnContactMove(0, -5, clientPt);
                }
            }
        }

        /// <summary>
        /// Sends a right button down and then up at the same screen point.
        /// </summary>
        private void injectTapAtPoint(System.Windows.Point pt)
        {
            SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.RIGHTDOWN, pt);
            SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.RIGHTUP, pt);
        }
        /// <summary>
        /// Mouse release. Ending a simulated right-click sets HID input to the transparent eraser
        /// and queues the right-click on the dispatcher, so it is sent after this handler returns
        /// and after capture is released. Ending a mouse stroke sends the up to the loaded note and
        /// clears the key-0 state.
        /// </summary>
        private void DesktopOverlayWindow_MouseUp(object sender, MouseEventArgs e)
        {

            if (m_bSimulatingRightClick)
            {
                m_bSimulatingRightClick = false;
                m_inkController.SetSBSDKTool(DraveZo.SBSDK.InputType.Hid, ToolType.Eraser, 0, PenColor.Transparent, false);
                Dispatcher.BeginInvoke(new Action<System.Windows.Point>(injectTapAtPoint), PointToScreen(e.GetPosition(DesktopOverlayFrame)));
                Mouse.Capture(null);
                e.Handled = true;
                return;
            }

            if (!m_bMouseInk)
            {
                return;
            }
            Mouse.Capture(null);

            System.Windows.Point pt = PointToScreen(e.GetPosition(DesktopOverlayFrame));
            e.Handled = true;
            ValneRo note;
            if (NotesListWithPointID.TryGetValue(0, out note) && IsNoteLaunched.Contains(0))
            {

                System.Windows.Point clientPt = ValneRo.TranslateDesktop2Client(note, pt);
                note.OnContactUp(0, -5, clientPt);

            }
            FirstMousePoints.Clear();
            NotesListWithPointID.Remove(0);
            IsNoteCreate.Remove(0);
            IsNoteLaunched.Remove(0);
            m_bMouseInk = false;
        }

        /// <summary>
        /// Converts each point to the note's client coordinates with
        /// ValneRo.TranslateDesktop2Client, keeping the order.
        /// </summary>
        private List<System.Windows.Point> TranslateDesktopToWindow(ValneRo note, List<System.Windows.Point> points)
        {
            List<System.Windows.Point> noteLocalPoints = new List<System.Windows.Point>();
            for (int i = 0; i < points.Count; i++)
            {
                System.Windows.Point noteLocalpoint = ValneRo.TranslateDesktop2Client(note, points[i]);
                noteLocalPoints.Add(noteLocalpoint);
            }

            return noteLocalPoints;
        }

        /// <summary>
        /// Marks the note's pointer as launched; CreateNote assigns PointID before Show, so it is
        /// already set when Loaded fires.
        /// </summary>
        private void DesktopWindow_NoteWindowLoaded(object sender, RoutedEventArgs e)
        {
            int i = (sender as ValneRo).PointID;
            if (!IsNoteLaunched.Contains(i)) IsNoteLaunched.Add(i);
        }

        /// <summary>
        /// Detaches a closing note from the shared list and the connector's pen events, then from
        /// this overlay's topmost list. Closing is unsubscribed here, so this runs once per note.
        /// </summary>
        private void DesktopWindow_NoteClosing(object sender, CancelEventArgs e)
        {
            ValneRo note = (ValneRo)sender;
            lock (m_noteWindowList)
            {
                foreach (ValneRo n in m_noteWindowList)
                {
                    if (n == note)
                    {
                        m_noteWindowList.Remove(n);
                        n.Loaded -= DesktopWindow_NoteWindowLoaded;
                        n.Closing -= DesktopWindow_NoteClosing;
                        m_inkController.SBSDKConnectorInstance.PenUpStateChange -= n.PenUpStateChange;
                        m_inkController.SBSDKConnectorInstance.Pen2UpStateChange -= n.Pen2UpStateChange;
                        break;
                    }
                }
            }
            foreach (ValneRo n in m_topMostNotes)
            {
                if (n == note)
                {
                    m_topMostNotes.Remove(n);
                    break;
                }
            }
        }

        /// <summary>
        /// Board rect for a pointer, converted from pixels to WPF units by the DPI factors; without
        /// a connector it uses the primary screen size divided the same way.
        /// </summary>
        public Rect GetBoardRectFromPointerId(int pointId)
        {
            if (m_inkController.SBSDKConnectorInstance != null)
            {
                Rect boardRectPixels = m_inkController.SBSDKConnectorInstance.GetBoardRectFromPointerId(pointId);
                return new Rect(boardRectPixels.Left / DPIUtils.DPIX, boardRectPixels.Top / DPIUtils.DPIY,
                    boardRectPixels.Width / DPIUtils.DPIX, boardRectPixels.Height / DPIUtils.DPIY);
            }
            return new Rect(0, 0, SystemParameters.PrimaryScreenWidth / DPIUtils.DPIX, SystemParameters.PrimaryScreenHeight / DPIUtils.DPIY);
        }

        /// <summary>
        /// Union of all points after DPI division; the first point seeds the rect, so the list
        /// needs at least one.
        /// </summary>
        Rect BoundingRect(List<System.Windows.Point> pointList)
        {
            System.Windows.Point pt = DPIUtils.DivideByDPI(pointList[0]);
            Rect boundingRect = new Rect(pt, pt);
            foreach (System.Windows.Point p in pointList)
            {
                boundingRect.Union(DPIUtils.DivideByDPI(p));
            }

            return boundingRect;
        }

        /// <summary>
        /// Notes this overlay created as topmost; emptied when the foreground leaves the fake
        /// desktop window.
        /// </summary>
        List<ValneRo> m_topMostNotes = new List<ValneRo>();
        /// <summary>
        /// Creates and shows a note for a stroke and records it in the per-pointer state. The rect
        /// is computed in WPF units and then scaled back to pixels to find which boards the note
        /// covers. The note joins the shared list, is bound to pointerId and marked in
        /// IsNoteCreate; its Loaded event later adds it to IsNoteLaunched.
        /// </summary>
        private void CreateNote(int pointerId, List<System.Windows.Point> pointList, bool isUsingStylus)
        {
            System.Windows.Point firstPoint = DPIUtils.DivideByDPI(pointList[0]);
            System.Windows.Point lastPoint = DPIUtils.DivideByDPI(pointList[pointList.Count - 1]);

            int targetPointId = pointerId;
            if (isUsingStylus)
            {
                targetPointId = m_lastToolPointID;
            }
            Rect windowRect = GetNoteRect(targetPointId, firstPoint, lastPoint);


            ValneRo note = new ValneRo(m_inkController, windowRect, BoardInfo.GetInstance(), false, 0, 0);



            if (note != null)
            {
                // Topmost follows the last foreground-window notification; topmost notes are
                // remembered so they can be lowered later.
                note.Topmost = m_bCreateNotesAsTopmost;
                if (note.Topmost)
                {
                    m_topMostNotes.Add(note);
                }
                note.Loaded += DesktopWindow_NoteWindowLoaded;
                note.Closing += DesktopWindow_NoteClosing;
                m_inkController.SBSDKConnectorInstance.PenUpStateChange += note.PenUpStateChange;
                m_inkController.SBSDKConnectorInstance.Pen2UpStateChange += note.Pen2UpStateChange;
                note.ConnectExitButton(m_inkController.VelleVioController_ExitAppAsked);
                note.PointID = pointerId;

                // Determine which board this note will be on here.
                Rect rectForWindow = new Rect(windowRect.X * DPIUtils.DPIX, windowRect.Y * DPIUtils.DPIY,
                                              windowRect.Width * DPIUtils.DPIX, windowRect.Height * DPIUtils.DPIY);
                note.BoardIDs = BoardInfo.GetInstance().WindowLocation(rectForWindow);


                lock (m_noteWindowList)
                {
                    m_noteWindowList.Add(note);
                }
                if (!NotesListWithPointID.ContainsKey(pointerId))
                {
                    NotesListWithPointID.Add(pointerId, note);
                }
                IsNoteCreate.Add(pointerId);
                note.Show();
                // The current drop shadow setting is applied once the note is shown.
                note.UpdateSetting("DropShadows", DraveZo.Settings.GetSettingValue(null, "DropShadows", null));
            }
        }

        /// <summary>
        /// The overlay cannot stay minimized; a minimize is turned back into Normal.
        /// </summary>
        private void DesktopOverlayFrame_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
        }

        #region MainOverlayWindow events
        /// <summary>
        /// Tracks whether the fake desktop window is in front, which decides whether new notes are
        /// created topmost; changes caused by this app's own windows are ignored. When this turns
        /// off, each remembered topmost note is lowered on the main thread and the list is emptied.
        /// Turning it on only affects notes created afterwards.
        /// </summary>
        private void WindowEnumerator_ForegroundWindowChanged(int hwnd, bool bIsFakeDesktopWindow, bool bIsVelleVioWnd)
        {

            if (m_bCreateNotesAsTopmost != bIsFakeDesktopWindow && !bIsVelleVioWnd)
            {
                if (!bIsFakeDesktopWindow)
                {
                    foreach (ValneRo n in m_topMostNotes)
                    {
                        MainThreadInvoker.BeginInvoke(new Action<ValneRo>(SetTopMostOff), n);
                    }
                    m_topMostNotes.Clear();
                }
                m_bCreateNotesAsTopmost = bIsFakeDesktopWindow;
            }
        }

        bool m_bCreateNotesAsTopmost;

        /// <summary>
        /// Logs any exception from setting Topmost and rethrows it.
        /// </summary>
        private void SetTopMostOff(ValneRo note)
        {
            try
            {
                note.Topmost = false;
            }
            catch (Exception ex)
            {
                Logger.LogException("DesktopOverlayWindow:SetTopMostOff", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Applies the mode to every note in the shared list.
        /// </summary>
        public void SetOverlayModeForNotes(OverlayMode mode)
        {
            foreach (ValneRo n in m_noteWindowList)
            {
                n.SetOverlayMode(mode);
            }
        }

        /// <summary>
        /// Closes notes from last to first because each Close raises Closing, whose handler removes
        /// the note from this list. The lock is reentrant on the same thread, so that removal can
        /// proceed, and going backwards keeps the remaining indices valid.
        /// </summary>
        public void CloseAllNotes()
        {
            lock (m_noteWindowList)
            {
                int numNotes = m_noteWindowList.Count;
                for (int i = numNotes - 1; i >= 0; i--)
                {
                    m_noteWindowList[i].Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Only closes that come from RemoveDesktopOverlay, the primary overlay's Closed handler or
        /// MainWindow's close, which set bIsClosing first, are allowed; any other close request is cancelled.
        /// </summary>
        private void DesktopOverlayFrame_Closing(object sender, CancelEventArgs e)
        {
            if (!bIsClosing)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Every overlay drops its SBSDK registration and closes its ink layer. The primary also
        /// closes all secondary overlays: it copies the map under the lock, then unhooks and closes
        /// each one outside it, setting bIsClosing first so that their Closing handler lets them
        /// close.
        /// </summary>
        private void DesktopOverlayFrame_Closed(object sender, EventArgs e)
        {
            DisconnectSBSDK();

            DesktopInklayer.Close();
            if (m_bIsPrimary)
            {

                List<DesktopOverlayWindow> removeOverlays = new List<DesktopOverlayWindow>();
                lock (m_overlayWindows)
                {
                    removeOverlays.AddRange(m_overlayWindows.Values);
                }

                foreach (DesktopOverlayWindow overlay in removeOverlays)
                {
                    m_inkController.OnToolChange -= overlay.Helper_OnToolChange;
                    overlay.bIsClosing = true;
                    overlay.Close();
                }
                removeOverlays.Clear();

                m_inkController.WindowEnumerator.ForegroundWindowChanged -= WindowEnumerator_ForegroundWindowChanged;
                m_inkController.BoardNumberChanged -= m_inkController_BoardNumberChanged;
            }
        }

        /// <summary>
        /// Removes and closes the overlay mapped to boardId. With bFindMatchingBoards, it also
        /// removes one other entry whose overlay rectangle equals the board's, through a recursive
        /// call that re-enters the same lock on this thread.
        /// </summary>
        private void RemoveDesktopOverlay(int boardId, bool bFindMatchingBoards = false)
        {
            DesktopOverlayWindow removeOverlay = null;
            lock (m_overlayWindows)
            {
                if (m_overlayWindows.ContainsKey(boardId))
                {
                    removeOverlay = m_overlayWindows[boardId];
                    m_overlayWindows.Remove(boardId);
                    if (removeOverlay != null)
                    {
                        m_inkController.OnToolChange -= removeOverlay.Helper_OnToolChange;
                        removeOverlay.bIsClosing = true;
                        removeOverlay.Close();
                    }
                }

                if (bFindMatchingBoards)
                {
                    Rect boardRect = RectHelpers.RectFromRectangle(BoardInfo.GetInstance().GetBoardRect(boardId));
                    if (!boardRect.IsEmpty)
                    {
                        List<int> removeIds = new List<int>();
                        foreach (var pair in m_overlayWindows)
                        {
                            if (pair.Value.m_rect == boardRect)
                            {
                                removeIds.Add(pair.Key);
                                break;
                            }
                        }

                        foreach (int id in removeIds)
                        {
                            RemoveDesktopOverlay(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the board count changes, overlays whose board is no longer attached are removed
        /// together with a matching-rectangle entry. Ids are collected under the lock and removed
        /// afterwards, because RemoveDesktopOverlay changes the map. A secondary overlay also
        /// recomputes which boards overlap its pixel rect.
        /// </summary>
        private void m_inkController_BoardNumberChanged()
        {
            List<int> removeBoardIds = new List<int>();
            lock (m_overlayWindows)
            {
                foreach (var pair in m_overlayWindows)
                {

                    if (!BoardInfo.GetInstance().IsBoardAttached(pair.Key))
                    {
                        removeBoardIds.Add(pair.Key);
                    }
                }
            }

            foreach (int boardId in removeBoardIds)
            {
                RemoveDesktopOverlay(boardId, true);
            }

            if (!m_bIsPrimary)
            {
                BoardIds = BoardInfo.GetInstance().WindowLocation(m_rectNoDPI);
            }
        }

        /// <summary>
        /// Hides notes that now sit on a monitor in NB transparent mode and shows notes that have
        /// left one; notes whose state is unchanged are left alone.
        /// </summary>
        public virtual void OnNBTransparentModeChanged()
        {
            bool bIsInNBTransparentMode;
            foreach (ValneRo n in m_noteWindowList)
            {
                bIsInNBTransparentMode = TransparentNBMonitorInfo.GetInstance().IsInNBTransparentMonitors(n.HWND);
                if (bIsInNBTransparentMode != n.InNBTransparentMonitors)
                {
                    n.InNBTransparentMonitors = bIsInNBTransparentMode;
                    if (bIsInNBTransparentMode)
                    {
                        n.Hide();
                    }
                    else
                    {
                        n.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Passes a changed setting to every note while holding the list lock.
        /// </summary>
        public void SettingUpdated(string setting, object o)
        {
            lock(m_noteWindowList)
            {
                foreach (ValneRo n in m_noteWindowList)
                {
                    n.UpdateSetting(setting, o);
                }
            }
            
        }
        /// <summary>
        /// Stylus device ids currently pressed on this overlay; stylus capture is released only
        /// when the last one lifts.
        /// </summary>
        private List<int> _capturedDevices = new List<int>();
        /// <summary>
        /// Routes stylus input through the same contact path as SBSDK contacts, keyed by stylus
        /// device id and flagged as stylus so the tool comes from m_lasToolForHID. Points where
        /// IsBoardSB4SeriesWithMultiTouch is true are left to base handling. The first point starts
        /// the contact, and any further points in the same packet are sent as moves.
        /// </summary>
        protected override void OnStylusDown(System.Windows.Input.StylusDownEventArgs e)
        {

            StylusPointCollection spc = e.GetStylusPoints(this);
            int iCount = (spc != null) ? spc.Count : 0;
            if (iCount > 0)
            {
                System.Windows.Point pt = PointToScreen(spc[0].ToPoint());
                if (IgnoreStylusDevice(pt))
                {
                    base.OnStylusDown(e);
                    return;
                }

                if (!_capturedDevices.Contains(e.StylusDevice.Id))
                {
                    _capturedDevices.Add(e.StylusDevice.Id);
                }

                Stylus.Capture(this);
                HIDHelper.GetInputTypeFromStylusDown(e);
                SBSDKDesktopConnector_SBContactStart(e.StylusDevice.Id, pt, true);

                if (iCount > 1)
                {
                    for (int i = 1; i < iCount; i++)
                    {
                        SBSDKDesktopConnector_SBContactMove(e.StylusDevice.Id, PointToScreen(spc[i].ToPoint()), true);
                    }
                }
            }

            base.OnStylusDown(e);
        }

        /// <summary>
        /// Every point in the packet becomes a move; only the first point is checked against the
        /// multi-touch board test.
        /// </summary>
        protected override void OnStylusMove(System.Windows.Input.StylusEventArgs e)
        {
            StylusPointCollection spc = e.GetStylusPoints(this);
            if (spc != null && spc.Count > 0)
            {
                if (IgnoreStylusDevice(PointToScreen(spc[0].ToPoint())))
                {
                    base.OnStylusMove(e);
                    return;
                }
            }
            foreach (StylusPoint p in spc)
            {
                SBSDKDesktopConnector_SBContactMove(e.StylusDevice.Id, PointToScreen(p.ToPoint()), true);
            }

            base.OnStylusMove(e);
        }

        /// <summary>
        /// All points except the last become moves, and the last ends the contact, which is called
        /// without a stylus flag.
        /// </summary>
        protected override void OnStylusUp(System.Windows.Input.StylusEventArgs e)
        {
            StylusPointCollection spc = e.GetStylusPoints(this);

            int iCount = (spc != null) ? spc.Count : 0;

            if (iCount > 0)
            {

                if (IgnoreStylusDevice(PointToScreen(spc[0].ToPoint())))
                {
                    base.OnStylusUp(e);
                    return;
                }

                for (int i = 0; i < iCount - 1; i++)
                {
                    SBSDKDesktopConnector_SBContactMove(e.StylusDevice.Id, PointToScreen(spc[i].ToPoint()), true);
                }

                SBSDKDesktopConnector_SBContactEnd(e.StylusDevice.Id, PointToScreen(spc[iCount - 1].ToPoint()));
            }

            _capturedDevices.Remove(e.StylusDevice.Id);
            if (_capturedDevices.Count == 0)
            {
                Stylus.Capture(null);
            }

            base.OnStylusUp(e);
        }

        /// <summary>
        /// True when BoardInfo reports the point as lying on a multi-touch board, so the stylus
        /// event is left to WPF.
        /// </summary>
        protected bool IgnoreStylusDevice(System.Windows.Point pt)
        {
            IBoardDataSource boardInfo = BoardInfo.GetInstance();
            //we don't operate hid events when there is a multi-touch board
            if (boardInfo != null && boardInfo.IsBoardSB4SeriesWithMultiTouch(pt))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// IToolSource lookup. Pointer -5, used for mouse input, returns the most recently created
        /// HID tool among this overlay's boards: boards 1 and 2 with timestamps 10 and 20 give
        /// board 2's tool, and an overlay with no boards gets null. All other ids are passed to the
        /// controller.
        /// </summary>
        public InkTool GetToolForPointerId(int pointerId)
        {
            if (pointerId == -5)
            {
                // This occurs on mouse events, so instead of looking up the pointer info, 
                // let's assume that the current board's last tool is where we should send it.
                InkTool tool = null;
                foreach (int bid in BoardIds)
                {
                    InkTool t = m_inkController.GetToolForBoardId(bid, DraveZo.SBSDK.InputType.Hid);
                    if (tool == null || t.CreationTimestamp > tool.CreationTimestamp)
                    {
                        tool = t;
                    }
                }
                return tool;
            }
            else
            {
                return m_inkController.GetToolForPointerId(pointerId);
            }
        }
    }
}
