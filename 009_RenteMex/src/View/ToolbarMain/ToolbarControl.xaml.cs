/*
 * A WPF user control that hosts the docked toolbar button and tool flyout, and owns a separate
 * ToolbarMenu window that pops up beside it. Tool changes come in through the SBSet*Tool methods.
 * They update the flyout indicators, the remembered mouse tool and the menu's checked buttons,
 * then re-evaluate IsInWritingMode. The OverlayMode dependency property drives the render state,
 * title and writing mode through SetToolbarRenderState. Dragging the drag button slides the
 * toolbar along an edge of the attached window rectangle or re-docks it, and the result is saved
 * per attached process. Shutdown unhooks events and closes the menu window, after which _tbMenu is
 * null and the methods that check it do nothing.
 */
using DraveZo;
using DraveZo.SBSDK;
using InputType = DraveZo.SBSDK.InputType;
using VelleVioOverlayBase;
using DraleRix;
using ObtaDor;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using UTAPI;
using UTEnum;

namespace RenteMex.View.ToolbarMain
{
	public partial class ToolbarControl : UserControl
	{
		/// <summary>
		/// Registered under the name "NeedDragBtn", which is the name bindings must use. The
		/// default is true.
		/// </summary>
		public static readonly DependencyProperty DragBtnProperty = DependencyProperty.Register("NeedDragBtn", typeof(bool), typeof(ToolbarControl), new PropertyMetadata(true));

		/// <summary>
		/// Mirrors FlyoutState's pen-up report. CheckIsInWritingMode reads it together with the
		/// Pen2 and finger flags below.
		/// </summary>
		public static readonly DependencyProperty AttachedBoardHasPenUpProperty = DependencyProperty.Register("AttachedBoardHasPenUp", typeof(bool), typeof(ToolbarControl), new PropertyMetadata(false));

		public static readonly DependencyProperty AttachedBoardHasPen2UpProperty = DependencyProperty.Register("AttachedBoardHasPen2Up", typeof(bool), typeof(ToolbarControl), new PropertyMetadata(false));

		public static readonly DependencyProperty AttachedBoardSupportsFingerProperty = DependencyProperty.Register("AttachedBoardSupportsFinger", typeof(bool), typeof(ToolbarControl), new PropertyMetadata(false));

		/// <summary>
		/// Defaults to TransparentMode. Changes run OverlayModePropertyChanged, which recomputes
		/// the render state, menu mode and title.
		/// </summary>
		public static readonly DependencyProperty OverlayModeProperty = DependencyProperty.Register("OverlayMode", typeof(OverlayMode), typeof(ToolbarControl), new PropertyMetadata(OverlayMode.TransparentMode, OverlayModePropertyChanged));

		public static readonly DependencyProperty AlignMenuProperty = DependencyProperty.Register("AlignMenu", typeof(HorizontalAlignment), typeof(ToolbarControl), new PropertyMetadata(HorizontalAlignment.Left));

		public static readonly DependencyProperty MenuShowingProperty = DependencyProperty.Register("MenuShowing", typeof(bool), typeof(ToolbarControl), new PropertyMetadata(false));

		/// <summary>
		/// Changes are pushed to the menu window by IsInWritingModeChanged.
		/// </summary>
		public static readonly DependencyProperty IsInWritingModeProperty = DependencyProperty.Register("IsInWritingMode", typeof(bool), typeof(ToolbarControl), new PropertyMetadata(false, IsInWritingModeChanged));

		public static readonly DependencyProperty MiniToolbarProperty = DependencyProperty.Register("MiniToolbar", typeof(bool), typeof(ToolbarControl), new PropertyMetadata(false));

		/// <summary>
		/// Registered as "TBLocation" with a null default. The constructor assigns the default
		/// location. Replacing the value runs LocationPropertyChanged.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("TBLocation", typeof(ToolBarLocation), typeof(ToolbarControl), new PropertyMetadata(null, LocationPropertyChanged));

		/// <summary>
		/// Tool last applied to mouse input. Button_Click uses it when the last contact was the
		/// mouse, because pen and finger tools are looked up by pointer id instead. The constructor
		/// makes it the selection tool.
		/// </summary>
		private InkTool lastMouseTool = new InkTool();

		/// <summary>
		/// Whether the menu is meant to be showing. SetToolbarMenuWindowPosition does nothing while
		/// it is false.
		/// </summary>
		private bool m_bShowContextMenu;

		/// <summary>
		/// True from a press at non-negative client coordinates until EndDrag.
		/// </summary>
		private bool m_bWindowDragging;

		/// <summary>
		/// Attached window bounds in device pixels. populateWindowRect multiplies by the DPI scale,
		/// and readers divide by it. A zero width and zero height mean the rectangle is unset, and
		/// the menu-position code then fills it from the parent window.
		/// </summary>
		private Rect m_windowRect;

		/// <summary>
		/// Null means no attached process. The name is the key for the saved toolbar location and
		/// the saved VelleVio selection.
		/// </summary>
		public string _attachedProcessName;

		/// <summary>
		/// Last flag passed to GetTBContentLocation. Every ToolBarPosChanged raise passes it on.
		/// </summary>
		private bool m_bIsMaximized;

		/// <summary>
		/// Copies of the last panels assigned. The getters return the menu's live values instead.
		/// </summary>
		protected IToolbarPanel _menuPanelActive;

		protected IToolbarPanel _menuPanelInactive;

		protected IToolbarInfoPanel _menuPanelInfo;

		protected IToolBarTitleSource _titleSource;

		private ToolbarMenu.ToolbarMenu _tbMenu;

		private bool bIsXP;

		/// <summary>
		/// Static, so every instance shares it, and each constructor overwrites it.
		/// SetToolbarRenderState reads it.
		/// </summary>
		private static bool _isMPPEInstalledAndActivated;

		/// <summary>
		/// Client point of the drag press, in device-independent units. It is used for the 5-unit
		/// movement threshold.
		/// </summary>
		private Point ptDragStartClientPt;

		/// <summary>
		/// Offset from the toolbar's top-left corner to the press point, scaled to device pixels.
		/// Width and height are swapped when a re-dock changes the orientation.
		/// </summary>
		private Size startDragOffset;

		/// <summary>
		/// Set once the pointer has moved more than 5 units from the press. The mouse is captured
		/// from then until mouse up.
		/// </summary>
		private bool bActualDrag;

		public bool MiniToolbar
		{
			get
			{
				return (bool)GetValue(MiniToolbarProperty);
			}
			set
			{
				SetValue(MiniToolbarProperty, value);
			}
		}

		/// <summary>
		/// The setter writes both the dependency property and tbMain, so the getter, which reads
		/// tbMain, agrees with MiniToolbar after a set.
		/// </summary>
		public bool MiniToolbarMode
		{
			get
			{
				return tbMain.MiniToolbarMode;
			}
			set
			{
				MiniToolbar = value;
				tbMain.MiniToolbarMode = value;
			}
		}

		/// <summary>
		/// Only this setter forwards the value to tbMain. A binding or a direct SetValue on
		/// DragBtnProperty updates the property without calling SetDragButton.
		/// </summary>
		public bool NeedDragBtn
		{
			get
			{
				return (bool)GetValue(DragBtnProperty);
			}
			set
			{
				SetValue(DragBtnProperty, value);
				tbMain.SetDragButton(value);
			}
		}

		public HorizontalAlignment AlignMenu
		{
			get
			{
				return (HorizontalAlignment)GetValue(AlignMenuProperty);
			}
			set
			{
				SetValue(AlignMenuProperty, value);
			}
		}

		public bool AttachedBoardHasPenUp
		{
			get
			{
				return (bool)GetValue(AttachedBoardHasPenUpProperty);
			}
			set
			{
				SetValue(AttachedBoardHasPenUpProperty, value);
			}
		}

		public bool AttachedBoardHasPen2Up
		{
			get
			{
				return (bool)GetValue(AttachedBoardHasPen2UpProperty);
			}
			set
			{
				SetValue(AttachedBoardHasPen2UpProperty, value);
			}
		}

		public bool AttachedBoardSupportsFinger
		{
			get
			{
				return (bool)GetValue(AttachedBoardSupportsFingerProperty);
			}
			set
			{
				SetValue(AttachedBoardSupportsFingerProperty, value);
			}
		}

		/// <summary>
		/// WPF runs the change callback only when the value differs. Assigning the current mode
		/// therefore calls SetToolbarRenderState directly, so the render state is recomputed, for
		/// example after the board or always-on settings have changed.
		/// </summary>
		public OverlayMode OverlayMode
		{
			get
			{
				return (OverlayMode)GetValue(OverlayModeProperty);
			}
			set
			{
				if (OverlayMode == value)
				{
					SetToolbarRenderState(this, value);
				}
				else
				{
					SetValue(OverlayModeProperty, value);
				}
			}
		}

		public bool MenuShowing
		{
			get
			{
				return (bool)GetValue(MenuShowingProperty);
			}
			set
			{
				SetValue(MenuShowingProperty, value);
			}
		}

		public bool IsInWritingMode
		{
			get
			{
				return (bool)GetValue(IsInWritingModeProperty);
			}
			set
			{
				SetValue(IsInWritingModeProperty, value);
			}
		}

		/// <summary>
		/// Writes go to both the dockable container and the menu window, so the two render states
		/// stay equal.
		/// </summary>
		internal ToolbarDisplayState ToolbarRenderState
		{
			get
			{
				return toolbarDockableContainer.ToolbarRenderState;
			}
			set
			{
				toolbarDockableContainer.ToolbarRenderState = value;
				if (_tbMenu != null)
				{
					_tbMenu.ToolbarRenderState = value;
				}
			}
		}

		internal Dock WindowDock
		{
			get
			{
				return toolbarDockableContainer.WindowDock;
			}
			set
			{
				toolbarDockableContainer.WindowDock = value;
			}
		}

		/// <summary>
		/// Proxies to the menu's tool records. Both return null, and NewInkTool's setter does
		/// nothing, when there is no menu.
		/// </summary>
		private InkTool LastInkTool
		{
			get
			{
				if (_tbMenu != null)
				{
					return _tbMenu.LastInkTool;
				}
				return null;
			}
		}

		private InkTool NewInkTool
		{
			get
			{
				if (_tbMenu != null)
				{
					return _tbMenu.NewInkTool;
				}
				return null;
			}
			set
			{
				if (_tbMenu != null)
				{
					_tbMenu.NewInkTool = value;
				}
			}
		}

		public ToolBarFlyoutState FlyoutState
		{
			get;
			set;
		}

		public IMenuRequestHandler MenuRequestHandler
		{
			get;
			set;
		}

		/// <summary>
		/// Setting false hides the menu through ShowContextMenu. Setting true only records the flag
		/// and does not show anything.
		/// </summary>
		public bool IsContextMenuShown
		{
			get
			{
				return m_bShowContextMenu;
			}
			set
			{
				m_bShowContextMenu = value;
				if (!m_bShowContextMenu)
				{
					ShowContextMenu(false, false, null);
				}
			}
		}

		public bool IsAttachedToWindow
		{
			get;
			set;
		}

		public Rect AttachedWindowRect
		{
			get
			{
				return m_windowRect;
			}
			set
			{
				m_windowRect = value;
			}
		}

		/// <summary>
		/// Write-only. Each assignment reloads the toolbar location and VelleVio activation saved
		/// for that process, and null selects the defaults.
		/// </summary>
		public string AttachedProcessName
		{
			set
			{
				_attachedProcessName = value;
				LoadToolBarDefaultLocation();
				LoadVelleVioActivatedSetting();
			}
		}

		public bool SetOfficeOverlay
		{
			get
			{
				return _tbMenu.IsOfficeToolbar;
			}
			set
			{
				_tbMenu.IsOfficeToolbar = value;
			}
		}

		internal ToolbarMenu.ToolbarMenu ToolBarMenu => _tbMenu;

		public IToolbarPanel MenuPanelActive
		{
			get
			{
				if (_tbMenu != null)
				{
					return _tbMenu.MenuPanelActive;
				}
				return null;
			}
			set
			{
				_menuPanelActive = value;
				if (_tbMenu != null)
				{
					_tbMenu.MenuPanelActive = _menuPanelActive;
				}
			}
		}

		public IToolbarPanel MenuPanelInactive
		{
			get
			{
				if (_tbMenu != null)
				{
					return _tbMenu.MenuPanelInactive;
				}
				return null;
			}
			set
			{
				_menuPanelInactive = value;
				if (_tbMenu != null)
				{
					_tbMenu.MenuPanelInactive = _menuPanelInactive;
				}
			}
		}

		public IToolbarInfoPanel MenuPanelInfo
		{
			get
			{
				if (_tbMenu != null)
				{
					return _tbMenu.MenuPanelInfo;
				}
				return null;
			}
			set
			{
				_menuPanelInfo = value;
				if (_tbMenu != null)
				{
					_tbMenu.MenuPanelInfo = _menuPanelInfo;
				}
			}
		}

		/// <summary>
		/// Assigning a source refreshes the label at once from the current overlay mode.
		/// </summary>
		public IToolBarTitleSource TitleSource
		{
			set
			{
				_titleSource = value;
				UpdateTitle();
			}
		}

		public bool DetailedInkThickness
		{
			set
			{
				_tbMenu.IsDetailedInkThickness = value;
			}
		}

		/// <summary>
		/// Only replacing the location object raises LocationPropertyChanged. In-place changes such
		/// as MoveToolBar or Normalize do not, so their callers raise ToolBarPosChanged themselves.
		/// </summary>
		public ToolBarLocation TBLocation
		{
			get
			{
				return (ToolBarLocation)GetValue(LocationProperty);
			}
			set
			{
				SetValue(LocationProperty, value);
			}
		}

		public event ToolBarPosChangedHandler ToolBarPosChanged;

		public event ToolbarClickedHandler ToolBarClicked;

		public event OverlayZOrderUpdateHandler OverlayZOrderUpdate;

		public event WindowZOrderUpdateHandler WindowZOrderUpdate;

		public event VelleVioActivationChangeHandler VelleVioActivatedChanged;

		public ToolbarControl()
		{
			// The resources are added before InitializeComponent, so the XAML loaded there can
			// resolve them.
			VelleVioExtensions.AddSkinnedResource(this, "RenteMex", "DraveZo", shouldSkin: false);
			VelleVioExtensions.AddSkinnedResource(this, "RenteMex", "Toolbar");
			VelleVioExtensions.AddSkinnedResource(this, "RenteMex", "VelleVio", shouldSkin: false);
			lastMouseTool.SetSelectionTool();
			InitializeComponent();
			// A click on a flyout indicator is logged and opens its tool tip.
			flyout.PenFlyoutControl.MouseLeftButtonUp += penToolTypeBtn_Click;
			flyout.MouseFlyoutControl.MouseLeftButtonUp += mouseToolTypeBtn_Click;
			flyout.FingerFlyoutControl.MouseLeftButtonUp += fingerToolTypeBtn_Click;
			// Only an int setting equal to 1 turns mini mode on. A missing or non-int value leaves
			// the default.
			object settingValue = DraveZo.Settings.GetSettingValue(null, "MiniToolbar");
			if (settingValue != null && settingValue is int)
			{
				MiniToolbarMode = (int)settingValue == 1;
			}
			bIsXP = OSUtilities.IsWindowsXP();
			FlyoutState = new ToolBarFlyoutState();
			FlyoutState.AttachedBoardHasPenUpStateChanged += FlyoutState_AttachedBoardHasPenUpStateChanged;
			FlyoutState.AttachedBoardHasPen2UpStateChanged += FlyoutState_AttachedBoardHasPen2UpStateChanged;
			FlyoutState.AttachedBoardSupportsFingerStateChanged += FlyoutState_AttachedBoardSupportsFingerStateChanged;
			// The default location stays until AttachedProcessName is set and
			// LoadToolBarDefaultLocation replaces it.
			TBLocation = ToolBarLocation.GetDefault();
			_tbMenu = new ToolbarMenu.ToolbarMenu();
			// The menu window is shown once far off-screen and hidden again. Its native window
			// then exists, and ShowContextMenu and SetToolbarMenuWindowPosition need that window
			// handle.
			_tbMenu.Top = -10000.0;
			_tbMenu.Left = -10000.0;
			_tbMenu.Show();
			_tbMenu.Hide();
			_tbMenu.VelleVioActivatedChanged += _tbMenu_VelleVioActivatedChanged;
			_isMPPEInstalledAndActivated = SettingsHelper.IsMPPEInstalledAndActivated(false);
			SetHasBoards();
		}

		/// <summary>
		/// Stores the attached-board result as the string form of a bool, which
		/// SetToolbarRenderState compares with "True". Any exception is swallowed and the
		/// previously saved value is kept.
		/// </summary>
		private static void SetHasBoards()
		{
			try
			{
				RenteMex.Properties.Settings.Default.HasBoards = DraleRix.BoardInfo.GetInstance().HasAttachedBoard().ToString();
			}
			catch (Exception)
			{
			}
		}

		public void ShowActivateCheckbox(bool bShow)
		{
			if (_tbMenu != null)
			{
				_tbMenu.ShowActivateCheckBox = false;
			}
		}

		protected void LoadToolBarDefaultLocation()
		{
			// With no attached process the default location is used. Otherwise the location saved
			// under that process name is loaded.
			TBLocation = ((_attachedProcessName == null) ? ToolBarLocation.GetDefault() : ToolBarLocation.GetSavedToolBarLocation(_attachedProcessName));
		}

		protected void LoadVelleVioActivatedSetting()
		{
			if (_tbMenu != null)
			{
				bool iVelleVioActive = false;
				// With no attached process, VelleVio is active. Otherwise the selection saved for
				// that process applies.
				if (_attachedProcessName == null)
				{
					iVelleVioActive = true;
				}
				else
				{
					iVelleVioActive = _tbMenu.GetSavedVelleVioSelection(_attachedProcessName);
				}
				_tbMenu.IsVelleVioActive = iVelleVioActive;
			}
		}

		/// <summary>
		/// Converts the screen point into menu-window coordinates and returns the menu element
		/// under it. It returns null when the menu is gone or nothing is hit.
		/// </summary>
		public System.Windows.IInputElement MenuHitTest(Point ptScreen)
		{
			if (_tbMenu != null)
			{
				return _tbMenu.InputHitTest(_tbMenu.PointFromScreen(ptScreen));
			}
			return null;
		}

		public void HideContextMenu()
		{
			IsContextMenuShown = false;
		}

		/// <summary>
		/// The selection is saved only when the caller asks for it and the mode orders below
		/// InstantMode. It is stored as a bool: any mode other than OffMode or InactiveMode counts
		/// as active. The change is then passed to subscribers and the title is refreshed.
		/// </summary>
		private void _tbMenu_VelleVioActivatedChanged(OverlayMode newMode, bool bSaveValue = true, bool animate = true, bool applyToAllOverlays = false)
		{
			if (_tbMenu != null && bSaveValue && newMode < OverlayMode.InstantMode)
			{
				_tbMenu.SaveVelleVioSelection(_attachedProcessName, newMode != OverlayMode.OffMode && newMode != OverlayMode.InactiveMode);
			}
			if (VelleVioActivatedChanged != null)
			{
				VelleVioActivatedChanged(newMode, bSaveValue, animate, applyToAllOverlays);
			}
			UpdateTitle();
		}

		internal void PerformMenuAction(string action, params object[] args)
		{
			// The action is dropped when no handler is set, for example after Shutdown.
			if (MenuRequestHandler != null)
			{
				MenuRequestHandler.MenuActionRequest(action, args);
			}
		}

		public void Shutdown()
		{
			// The handler is cleared first, so nothing is forwarded while the menu shuts down.
			// Only the mouse popup has the TargetUpdated handler removed. Afterwards FlyoutState
			// and _tbMenu are null.
			MenuRequestHandler = null;
			ShutdownNotificationPopupForElement(flyout.PenFlyoutControl);
			ShutdownNotificationPopupForElement(flyout.FingerFlyoutControl);
			ShutdownNotificationPopupForElement(flyout.MouseFlyoutControl, needUnsubscribe: true);
			if (_tbMenu != null)
			{
				_tbMenu.VelleVioActivatedChanged -= _tbMenu_VelleVioActivatedChanged;
				_tbMenu.Shutdown();
				_tbMenu.Close();
				_tbMenu = null;
			}
			FlyoutState.AttachedBoardHasPenUpStateChanged -= FlyoutState_AttachedBoardHasPenUpStateChanged;
			FlyoutState.AttachedBoardHasPen2UpStateChanged -= FlyoutState_AttachedBoardHasPen2UpStateChanged;
			FlyoutState.AttachedBoardSupportsFingerStateChanged -= FlyoutState_AttachedBoardSupportsFingerStateChanged;
			FlyoutState.ToolSource = null;
			FlyoutState = null;
		}

		/// <summary>
		/// Shuts down the element's attached notification popup, if it has one, and always clears
		/// the attachment. A null element is ignored.
		/// </summary>
		private void ShutdownNotificationPopupForElement(UIElement element, bool needUnsubscribe = false)
		{
			if (element != null)
			{
				NotificationPopup notificationToolTip = NotificationPopup.GetNotificationToolTip(element);
				if (notificationToolTip != null)
				{
					if (needUnsubscribe)
					{
						notificationToolTip.TargetUpdated -= MouseToolTypeBtnNotificationPopup_TargetUpdated;
					}
					notificationToolTip.Shutdown();
				}
				NotificationPopup.SetNotificationToolTip(element, null);
			}
		}

		/// <summary>
		/// Eraser contacts do nothing. Pen and finger contacts find their tool by pointer id, first
		/// from FlyoutState.ToolSource and then from FlyoutState.Helper. Mouse contacts use
		/// lastMouseTool. The menu toggles: it is shown when currently hidden and hidden when
		/// visible.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			int pointerId = 0;
			InputType lastContactType = SBSDKContactTypeHelper.GetInstance(null).GetLastContactType(ref pointerId);
			if (lastContactType == InputType.Eraser)
			{
				return;
			}
			InkTool tool = null;
			if (lastContactType != InputType.Mouse)
			{
				tool = FlyoutState.ToolSource.GetToolForPointerId(pointerId);
				if (tool == null)
				{
					tool = FlyoutState.Helper.GetToolForPointerId(pointerId);
				}
			}
			else
			{
				tool = lastMouseTool;
			}
			if (ToolBarClicked != null)
			{
				ToolBarClicked(bIsDown: true);
			}
			ShowContextMenu(!_tbMenu.IsVisible, bFakeClick: false, tool);
		}

		/// <summary>
		/// Returns at once when the menu is gone. When showing, the menu is first positioned, made
		/// topmost like the parent window, and shown. PointFromScreen needs the window to be
		/// connected to the screen, so that first Show must come before the anchor conversion. The
		/// dock-aware Show then aligns the menu with the anchor.
		/// </summary>
		public void ShowContextMenu(bool bShow, bool bFakeClick, InkTool toolToShow = null)
		{
			if (_tbMenu == null)
			{
				return;
			}
			m_bShowContextMenu = bShow;
			MenuShowing = bShow;
			// Fake clicks skip UpdateDock, so they do not re-apply the dock or raise
			// ToolBarPosChanged.
			if (!bFakeClick)
			{
				UpdateDock();
			}
			if (bShow)
			{
				MenuRequestHandler.MenuActionRequest("closeBubble", true);
				Window window = XAMLHelpers.FindParent<Window>(this);
				if (toolToShow != null)
				{
					updateContextMenuForTool(toolToShow);
				}
				Point point = findMenuPosition(window);
				if (window != null)
				{
					_tbMenu.Topmost = window.Topmost;
				}
				_tbMenu.Left = point.X;
				_tbMenu.Top = point.Y;
				_tbMenu.UpdateLayout();
				// HIDModeOnly is set to the negation of whether any board in FlyoutState.BoardIds
				// is attached outside HID mode.
				bool hIDModeOnly = HIDHelper.HasNonHIDAttachedBoard(DraleRix.BoardInfo.GetInstance(), FlyoutState.BoardIds);
				_tbMenu.HIDModeOnly = !hIDModeOnly;
				_tbMenu.Show();
				Point menuAnchor = new Point(0.0, 0.0);
				// When docked left, the anchor is the toolbar's top-right corner. In every other
				// dock it is the top-left corner. It stays (0,0) while the toolbar is hidden.
				if (base.IsVisible)
				{
					menuAnchor = tbMain.PointToScreen((toolbarDockableContainer.WindowDock != Dock.Left) ? new Point(0.0, 0.0) : new Point(tbMain.ActualWidth, 0.0));
					menuAnchor = _tbMenu.PointFromScreen(menuAnchor);
				}
				// Horizontal docks pass the anchor's X position along the toolbar, and vertical
				// docks pass its Y position.
				if (toolbarDockableContainer.WindowDock == Dock.Top || toolbarDockableContainer.WindowDock == Dock.Bottom)
				{
					_tbMenu.Show(toolbarDockableContainer.WindowDock, menuAnchor.X, tbMain.RenderSize);
				}
				else
				{
					_tbMenu.Show(toolbarDockableContainer.WindowDock, menuAnchor.Y, tbMain.RenderSize);
				}
				_tbMenu.Focus();
				SetToolbarMenuWindowPosition();
			}
			else
			{
				_tbMenu.Hide();
			}
		}

		/// <summary>
		/// Finds the window just above the toolbar's window in z-order and inserts the menu window
		/// right after it. This puts the menu directly above the toolbar window without moving,
		/// sizing or activating it. Nothing happens when either handle is missing or when the
		/// toolbar window is already topmost in z-order.
		/// </summary>
		public void SetToolbarMenuWindowPosition()
		{
			if (m_bShowContextMenu)
			{
				Window window = XAMLHelpers.FindParent<Window>(this);
				IntPtr hwnd = ((window != null) ? new WindowInteropHelper(window).Handle : IntPtr.Zero);
				IntPtr handle = new WindowInteropHelper(_tbMenu).Handle;
				if (hwnd != IntPtr.Zero && handle != IntPtr.Zero)
				{
					IntPtr prevWindow = NativeInteropMethods.GetWindow(hwnd, NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
					if (prevWindow != IntPtr.Zero)
					{
						NativeInteropMethods.SetWindowPosFlags uFlags = NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE | NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE | NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE | NativeInteropMethods.SetWindowPosFlags.SWP_SHOWWINDOW;
						NativeInteropMethods.SetWindowPos(handle, prevWindow, 0, 0, 0, 0, uFlags);
					}
				}
			}
		}

		/// <summary>
		/// Hiding collapses the control and its parent and raises no event. Showing makes the
		/// control visible and puts the parent through Collapsed and then Visible, so it goes
		/// through a hide-and-show even when it is already visible. It then raises
		/// ToolBarPosChanged.
		/// </summary>
		public void HideToolbar(Window wParent, bool doHide = true)
		{
			if (doHide)
			{
				base.Visibility = Visibility.Collapsed;
				if (wParent != null)
				{
					wParent.Visibility = Visibility.Collapsed;
				}
				return;
			}
			base.Visibility = Visibility.Visible;
			if (wParent != null)
			{
				wParent.Visibility = Visibility.Collapsed;
				wParent.Visibility = Visibility.Visible;
			}
			if (ToolBarPosChanged != null)
			{
				ToolBarPosChanged(m_bIsMaximized);
			}
		}

		public void UpdateOverlayZOrder()
		{
			if (OverlayZOrderUpdate != null)
			{
				OverlayZOrderUpdate();
			}
		}

		public void UpdateWindowZOrder()
		{
			if (WindowZOrderUpdate != null)
			{
				WindowZOrderUpdate();
			}
		}

		/// <summary>
		/// Tool types other than the four listed change nothing. In the selection case the
		/// finger-mode tool becomes a selection on Pen input only, with bBrownMode and bPenLifted
		/// true. SBSetSelectionTool then updates the flyout and returns before touching the menu
		/// buttons. This happens for corporate installs whose pen is out of the tray on the board
		/// of the last mouse event.
		/// </summary>
		private void updateContextMenuForTool(InkTool tool)
		{
			switch (tool.ToolType)
			{
			case ToolType.Selection:
				int pointerId = 0;
				SBSDKContactTypeHelper.GetInstance(null).GetLastMouseEventInfo(ref pointerId);
				if (SettingsHelper.IsCorporateInstall(null) && ToolManager.GetInstance().PenOutOfTray(ToolManager.GetInstance().GetBoardIdFromPointerId(pointerId)) && tool.Mode == "finger")
				{
					InputType[] inputTypes = new InputType[1]
					{
						InputType.Pen
					};
					SBSetSelectionTool(bBrownMode: true, bPenLifted: true, isFake: false, inputTypes);
				}
				else
				{
					SBSetSelectionTool();
				}
				break;
			case ToolType.Eraser:
				SBSetEraserTool(tool);
				break;
			case ToolType.Pen:
				SBSetPenTool(tool);
				break;
			case ToolType.Highlighter:
				SBSetHighlighterTool(tool);
				break;
			}
		}

		/// <summary>
		/// The cover rectangle is hidden while measuring and shown again afterwards. Before the
		/// first layout, ActualWidth or ActualHeight is 0, so the declared Width and Height are
		/// used. Each dock picks a point a few units inside the toolbar's outer edge. The overlap
		/// depends on the skin: for example 8 units for the NEXT skin and 5 otherwise when docked
		/// top. The result stays (0,0) when the toolbar is hidden.
		/// </summary>
		private Point findMenuPosition(Window parent)
		{
			Point point = new Point(0.0, 0.0);
			_tbMenu.HideCoverRect();
			Size size = new Size(_tbMenu.ActualWidth, _tbMenu.ActualHeight);
			if (size.Width == 0.0 || size.Height == 0.0)
			{
				size = new Size(_tbMenu.Width, _tbMenu.Height);
			}
			if (base.IsVisible)
			{
				bool isNextSkin = XAMLHelpers.GetCurrentSkinType() == SkinType.NEXT;
				switch (toolbarDockableContainer.WindowDock)
				{
				case Dock.Top:
					point = new Point(0.0, isNextSkin ? (base.ActualHeight - 8.0) : (base.ActualHeight - 5.0));
					point = PointToScreen(point);
					// PointToScreen returns device pixels, and dividing by the DPI scale gives
					// window coordinates. For example, screen X 300 at a scale of 1.5 becomes 200.
					point = new Point(point.X / DPIUtils.DPIX, point.Y / DPIUtils.DPIY);
					point = adjustMenuPos_horizontal(point, size, parent);
					break;
				case Dock.Bottom:
					point = new Point(0.0, isNextSkin ? (7.0 - size.Height) : (5.0 - size.Height));
					point = PointToScreen(point);
					point = new Point(point.X / DPIUtils.DPIX, point.Y / DPIUtils.DPIY);
					point = adjustMenuPos_horizontal(point, size, parent);
					break;
				case Dock.Left:
					point = new Point(isNextSkin ? (base.ActualWidth - 7.0) : (base.ActualWidth - 5.0), 0.0);
					point = PointToScreen(point);
					point = new Point(point.X / DPIUtils.DPIX, point.Y / DPIUtils.DPIY);
					point = adjustMenuPos_vertical(point, size, parent);
					break;
				case Dock.Right:
					point = new Point(isNextSkin ? (6.0 - size.Width) : (5.0 - size.Width), 0.0);
					point = PointToScreen(point);
					point = new Point(point.X / DPIUtils.DPIX, point.Y / DPIUtils.DPIY);
					point = adjustMenuPos_vertical(point, size, parent);
					break;
				}
			}
			_tbMenu.ShowCoverRect();
			return point;
		}

		/// <summary>
		/// The window rectangle is divided by the DPI scale to match the point. The right edge is
		/// clamped first and the left edge second, so the left edge wins when the menu is wider
		/// than the window. Example: right edge 1920 at scale 1.5 gives 1280. A 400-wide menu at X
		/// 1000 ends at 1400, so X becomes 1280 − 400 − right margin, which is 880 with no margin.
		/// </summary>
		private Point adjustMenuPos_horizontal(Point p, Size tbSize, Window parent)
		{
			Size size = new Size(tbSize.Width, tbSize.Height);
			Point result = p;
			if (m_windowRect.Width == 0.0 && m_windowRect.Height == 0.0)
			{
				populateWindowRect(parent);
			}
			if (result.X + size.Width > m_windowRect.Right / DPIUtils.DPIX)
			{
				result.X = m_windowRect.Right / DPIUtils.DPIX - size.Width - _tbMenu.dockPanelToolTab.Margin.Right;
			}
			if (result.X < m_windowRect.Left / DPIUtils.DPIX)
			{
				result.X = m_windowRect.Left / DPIUtils.DPIX - _tbMenu.dockPanelToolTab.Margin.Left;
			}
			return result;
		}

		/// <summary>
		/// Same clamping as the horizontal version, applied to Y: the bottom edge is clamped first
		/// and then the top edge, which wins when the menu is taller than the window.
		/// </summary>
		private Point adjustMenuPos_vertical(Point p, Size tbSize, Window parent)
		{
			Point result = p;
			Size size = new Size(tbSize.Width, tbSize.Height);
			if (m_windowRect.Width == 0.0 && m_windowRect.Height == 0.0)
			{
				populateWindowRect(parent);
			}
			if (result.Y + size.Height > m_windowRect.Bottom / DPIUtils.DPIY)
			{
				result.Y = m_windowRect.Bottom / DPIUtils.DPIY - size.Height - _tbMenu.dockPanelToolTab.Margin.Bottom;
			}
			if (result.Y < m_windowRect.Top / DPIUtils.DPIY)
			{
				result.Y = m_windowRect.Top / DPIUtils.DPIY - _tbMenu.dockPanelToolTab.Margin.Top;
			}
			return result;
		}

		/// <summary>
		/// Scales the parent's Left, Top, Width and Height into device pixels. A null parent leaves
		/// the rectangle unchanged.
		/// </summary>
		private void populateWindowRect(Window parent)
		{
			if (parent != null)
			{
				Point topLeft = new Point(parent.Left * DPIUtils.DPIX, parent.Top * DPIUtils.DPIY);
				Size size = new Size(parent.Width * DPIUtils.DPIX, parent.Height * DPIUtils.DPIY);
				m_windowRect = new Rect(topLeft, size);
			}
		}

		/// <summary>
		/// A null array returns before anything changes, including the writing-mode check. An empty
		/// array only re-checks writing mode. A non-selection tool on Pen1 or Pen2 reports a pen-up
		/// state change to FlyoutState. For the mouse, only the field that matches the tool type is
		/// updated: the eraser width is converted back into an eraser size, and bShowInputType and
		/// the office flag go to the flyout.
		/// </summary>
		internal void SetToolTypeForInputTypes(bool bFromToolbar, ToolType toolType, Color penColor, int toolWidth, bool bShowInputType = false, params InputType[] inputTypes)
		{
			if (inputTypes == null)
			{
				return;
			}
			foreach (InputType inputType in inputTypes)
			{
				flyout.SetTool(inputType, toolType, penColor, bShowInputType, SetOfficeOverlay);
				switch (inputType)
				{
				case InputType.Pen1:
					if (toolType != ToolType.Selection)
					{
						FlyoutState.PenUpStateChange(-1, true);
					}
					break;
				case InputType.Pen2:
					if (toolType != ToolType.Selection)
					{
						FlyoutState.Pen2UpStateChange(-1, true);
					}
					break;
				case InputType.Mouse:
					lastMouseTool.ToolType = toolType;
					if (toolType == ToolType.Pen)
					{
						lastMouseTool.PenColor = penColor;
						lastMouseTool.PenWidth = toolWidth;
					}
					else if (toolType == ToolType.Highlighter)
					{
						lastMouseTool.HighLighterColor = penColor;
					}
					else if (toolType == ToolType.Eraser)
					{
						lastMouseTool.EraserSize = ToolManagerHelper.GetInkToolEraserSizeFromSB(toolWidth);
					}
					break;
				}
			}
			CheckIsInWritingMode();
		}

		public bool IsFingerSetToSelection()
		{
			return flyout.FingerFlyoutControl.ToolType == ToolType.Selection;
		}

		public bool IsMouseSetToSelection()
		{
			return flyout.MouseFlyoutControl.ToolType == ToolType.Selection;
		}

		public bool IsPenSetToSelection()
		{
			return flyout.PenFlyoutControl.ToolType == ToolType.Selection;
		}

		/// <summary>
		/// There are two phases. While writing mode is on, it is turned off only when every
		/// available input is on selection: either no pen is up or the pen is on selection, either
		/// finger is unsupported or finger is on selection, and the mouse is on selection. While it
		/// is off, the first available non-selection input, checked as pen, then finger, then
		/// mouse, turns it on unless the overlay is OffMode or InactiveMode.
		/// </summary>
		private void CheckIsInWritingMode()
		{
			if (IsInWritingMode)
			{
				if ((!AttachedBoardHasPenUp && !AttachedBoardHasPen2Up) || IsPenSetToSelection())
				{
					if (!AttachedBoardSupportsFinger || IsFingerSetToSelection())
					{
						if (IsMouseSetToSelection())
						{
							IsInWritingMode = false;
							return;
						}
					}
				}
			}
			// This also returns right after the first phase turns writing mode off, so the same
			// call never switches it back on.
			if (IsInWritingMode)
			{
				return;
			}
			if ((AttachedBoardHasPenUp || AttachedBoardHasPen2Up) && !IsPenSetToSelection())
			{
				IsInWritingMode = ((OverlayMode != OverlayMode.OffMode && OverlayMode != OverlayMode.InactiveMode) ? true : false);
			}
			else if (AttachedBoardSupportsFinger && !IsFingerSetToSelection())
			{
				IsInWritingMode = ((OverlayMode != OverlayMode.OffMode && OverlayMode != OverlayMode.InactiveMode) ? true : false);
			}
			else if (!IsMouseSetToSelection())
			{
				IsInWritingMode = ((OverlayMode != OverlayMode.OffMode && OverlayMode != OverlayMode.InactiveMode) ? true : false);
			}
		}

		/// <summary>
		/// Does nothing until a title source is assigned.
		/// </summary>
		private void UpdateTitle()
		{
			if (_titleSource != null)
			{
				string toolBarTitle = _titleSource.GetToolBarTitle(OverlayMode);
				tbMain.Label = toolBarTitle;
			}
		}

		public void SetVelleVioActive(bool bIsActive)
		{
			tbMain.SetVelleVioActive(bIsActive);
		}

		/// <summary>
		/// The flyout is updated whenever the menu exists. A lifted pen in brown mode on a single
		/// Pen input, or a fake call, stops there. Otherwise NewInkTool becomes the selection tool.
		/// If it now equals LastInkTool the buttons are already right. If not, the buttons are
		/// reset, the new tool is checked, and LastInkTool is made the selection tool so the next
		/// identical call returns early.
		/// </summary>
		public void SBSetSelectionTool(bool bBrownMode = false, bool bPenLifted = false, bool isFake = false, params InputType[] inputTypes)
		{
			if (_tbMenu != null)
			{
				SetToolTypeForInputTypes(bFromToolbar: false, ToolType.Selection, Colors.Black, 0, bShowInputType: true, inputTypes);
				if (bBrownMode && bPenLifted && inputTypes != null && inputTypes.Length == 1 && inputTypes[0] == InputType.Pen)
				{
					return;
				}
				if (!isFake)
				{
					if (NewInkTool != null)
					{
						NewInkTool.SetSelectionTool();
						if (NewInkTool.Equals(LastInkTool))
						{
							return;
						}
					}
					_tbMenu.ResetAllToolButtons();
					_tbMenu.SetButtonIsChecked(NewInkTool, isChecked: true);
					LastInkTool?.SetSelectionTool();
				}
			}
		}

		/// <summary>
		/// Unlike selection, brown mode with the pen not lifted and Pen1 first returns before even
		/// the flyout is updated. NewInkTool is replaced by a clone only when the menu already
		/// holds one. The equality test runs on that clone before the calligraphic flag is merged,
		/// and the flag is then the menu checkbox OR the tool's own flag. LastInkTool then takes
		/// the new color, width and flag.
		/// </summary>
		public void SBSetPenTool(InkTool tool, bool bShowInputType = false, bool bBrownMode = false, bool bPenLifted = false, params InputType[] inputTypes)
		{
			if (_tbMenu != null)
			{
				if (bBrownMode && !bPenLifted && inputTypes != null && inputTypes.Length != 0 && inputTypes[0] == InputType.Pen1)
				{
					return;
				}
				SetToolTypeForInputTypes(bFromToolbar: false, ToolType.Pen, tool.PenColor, tool.PenWidth, bShowInputType, inputTypes);
				if (NewInkTool != null)
				{
					NewInkTool = tool.Clone();
					if (NewInkTool.Equals(LastInkTool))
					{
						return;
					}
				}
				bool isChecked = _tbMenu.IsCalligraphicChecked || tool.CalligraphicInk;
				if (NewInkTool != null)
				{
					NewInkTool.CalligraphicInk = isChecked;
				}
				_tbMenu.ResetAllToolButtons();
				_tbMenu.SetButtonIsChecked(NewInkTool, isChecked: true);
				if (LastInkTool != null)
				{
					LastInkTool.SetPenTool(NewInkTool.PenColor, NewInkTool.PenWidth, NewInkTool.CalligraphicInk);
				}
			}
		}

		/// <summary>
		/// Follows the pen path without the calligraphic step. The flyout gets the highlighter
		/// color with the pen width.
		/// </summary>
		public void SBSetHighlighterTool(InkTool tool, bool bShowInputType = false, bool bBrownMode = false, bool bPenLifted = false, params InputType[] inputTypes)
		{
			if (_tbMenu != null)
			{
				if (bBrownMode && !bPenLifted && inputTypes != null && inputTypes.Length != 0 && inputTypes[0] == InputType.Pen1)
				{
					return;
				}
				SetToolTypeForInputTypes(bFromToolbar: false, ToolType.Highlighter, tool.HighLighterColor, tool.PenWidth, bShowInputType, inputTypes);
				if (NewInkTool != null)
				{
					NewInkTool = tool.Clone();
					if (NewInkTool.Equals(LastInkTool))
					{
						return;
					}
				}
				_tbMenu.ResetAllToolButtons();
				_tbMenu.SetButtonIsChecked(NewInkTool, isChecked: true);
				LastInkTool?.SetHighlighterTool(tool.HighLighterColor);
			}
		}

		/// <summary>
		/// NewInkTool is replaced without a null test, and the buttons change only when the clone
		/// differs from LastInkTool. The eraser size is converted to the width form that
		/// SetToolTypeForInputTypes converts back for the mouse tool.
		/// </summary>
		public void SBSetEraserTool(InkTool tool, bool bShowInputType = false, params InputType[] inputTypes)
		{
			if (_tbMenu != null)
			{
				SetToolTypeForInputTypes(bFromToolbar: false, ToolType.Eraser, Colors.Black, ToolManagerHelper.GetSBEraserWidthFromInkTool(tool.EraserSize), bShowInputType, inputTypes);
				NewInkTool = tool.Clone();
				if (!NewInkTool.Equals(LastInkTool))
				{
					_tbMenu.ResetAllToolButtons();
					_tbMenu.SetButtonIsChecked(NewInkTool, isChecked: true);
					LastInkTool?.SetEraserTool(tool.EraserSize);
				}
			}
		}

		/// <summary>
		/// Re-applies the current location inside the window rectangle with zero drag offsets, then
		/// notifies listeners.
		/// </summary>
		internal void FireToolBarLocationChanged()
		{
			double visibleOffset = 0.0;
			Size currentToolbarSize = GetCurrentToolbarSize(out visibleOffset);
			if (TBLocation != null)
			{
				TBLocation.MoveToolBar(m_windowRect, visibleOffset, currentToolbarSize, 0.0, 0.0);
			}
			if (ToolBarPosChanged != null)
			{
				ToolBarPosChanged(m_bIsMaximized);
			}
		}

		/// <summary>
		/// Stores the maximized flag for later ToolBarPosChanged raises, and then asks the location
		/// for the toolbar's position in the window rectangle at its current size.
		/// </summary>
		public Point GetTBContentLocation(bool bIsMaximized)
		{
			m_bIsMaximized = bIsMaximized;
			double visibleOffset = 0.0;
			Size currentToolbarSize = GetCurrentToolbarSize(out visibleOffset);
			Point location = TBLocation.GetLocation(m_windowRect, visibleOffset, currentToolbarSize, currentToolbarSize, bIsMaximized);
			return location;
		}

		/// <summary>
		/// The bounds of tbMain in screen coordinates.
		/// </summary>
		public Rect GetMenuButtonRect()
		{
			Point topLeft = tbMain.PointToScreen(new Point(0.0, 0.0));
			Point bottomRight = tbMain.PointToScreen(new Point(tbMain.ActualWidth, tbMain.ActualHeight));
			return new Rect(topLeft, bottomRight);
		}

		private void buttonDrag_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (NeedDragBtn)
			{
				StartDrag(e.GetPosition(this));
			}
		}

		/// <summary>
		/// A press at negative client coordinates starts no drag. The grab offset is kept in device
		/// pixels so that it can be compared with screen pointer positions.
		/// </summary>
		private void StartDrag(Point ptClient)
		{
			ptDragStartClientPt = ptClient;
			if (ptDragStartClientPt.X >= 0.0 && ptDragStartClientPt.Y >= 0.0)
			{
				m_bWindowDragging = true;
				startDragOffset = new Size((ptDragStartClientPt.X >= 0.0) ? (ptDragStartClientPt.X * DPIUtils.DPIX) : 0.0, (ptDragStartClientPt.Y > 0.0) ? (ptDragStartClientPt.Y * DPIUtils.DPIY) : 0.0);
			}
			bActualDrag = false;
		}

		/// <summary>
		/// EndDrag runs on every mouse up, even a click with no movement, so the location is
		/// normalized and saved each time. Capture is released and the event marked handled only
		/// after a real drag.
		/// </summary>
		private void buttonDrag_MouseUp(object sender, MouseButtonEventArgs e)
		{
			EndDrag();
			if (bActualDrag)
			{
				ReleaseMouseCapture();
				e.Handled = true;
				bActualDrag = false;
			}
		}

		/// <summary>
		/// Normalizes the location to the window rectangle before saving, so the stored location is
		/// the adjusted one.
		/// </summary>
		private void EndDrag()
		{
			double visibleOffset = 0.0;
			Size currentToolbarSize = GetCurrentToolbarSize(out visibleOffset);
			TBLocation.Normalize(m_windowRect, visibleOffset, currentToolbarSize);
			m_bWindowDragging = false;
			SaveCurrentToolBarLocation();
		}

		public void SaveCurrentToolBarLocation()
		{
			// The save is keyed by the attached process name, which may be null.
			ToolBarLocation.SaveToolBarLocation(_attachedProcessName, TBLocation);
		}

		/// <summary>
		/// Each edge strip is as thick as the toolbar's short side: the container height when
		/// docked top or bottom, and its width otherwise. The current dock wins whenever the point
		/// is in its own strip, so corners keep the present dock. After that the order is top,
		/// left, right, bottom, and a point in no strip keeps the current dock. Example: a 1000×800
		/// rectangle docked right, point (20,20) → Top.
		/// </summary>
		private Dock ToolBarDragHitTest(Point ptScreen, Dock currentDock)
		{
			Rect topRect = new Rect(m_windowRect.TopLeft, new Size(m_windowRect.Width, (currentDock == Dock.Top || currentDock == Dock.Bottom) ? toolbarDockableContainer.ActualHeight : toolbarDockableContainer.ActualWidth));
			Rect leftRect = new Rect(m_windowRect.TopLeft, new Size((currentDock == Dock.Top || currentDock == Dock.Bottom) ? toolbarDockableContainer.ActualHeight : toolbarDockableContainer.ActualWidth, m_windowRect.Height));
			Rect rightRect = new Rect(m_windowRect.Right - ((currentDock == Dock.Top || currentDock == Dock.Bottom) ? toolbarDockableContainer.ActualHeight : toolbarDockableContainer.ActualWidth), m_windowRect.Top, (currentDock == Dock.Top || currentDock == Dock.Bottom) ? toolbarDockableContainer.ActualHeight : toolbarDockableContainer.ActualWidth, m_windowRect.Height);
			Rect bottomRect = new Rect(m_windowRect.Left, m_windowRect.Bottom - ((currentDock == Dock.Top || currentDock == Dock.Bottom) ? toolbarDockableContainer.ActualHeight : toolbarDockableContainer.ActualWidth), m_windowRect.Width, (currentDock == Dock.Top || currentDock == Dock.Bottom) ? toolbarDockableContainer.ActualHeight : toolbarDockableContainer.ActualWidth);
			if ((currentDock == Dock.Top && topRect.Contains(ptScreen)) || (currentDock == Dock.Left && leftRect.Contains(ptScreen)) || (currentDock == Dock.Bottom && bottomRect.Contains(ptScreen)) || (currentDock == Dock.Right && rightRect.Contains(ptScreen)))
			{
				return currentDock;
			}
			if (topRect.Contains(ptScreen))
			{
				return Dock.Top;
			}
			if (leftRect.Contains(ptScreen))
			{
				return Dock.Left;
			}
			if (rightRect.Contains(ptScreen))
			{
				return Dock.Right;
			}
			if (bottomRect.Contains(ptScreen))
			{
				return Dock.Bottom;
			}
			return currentDock;
		}

		/// <summary>
		/// Positions are read in screen coordinates. Until the pointer has moved more than 5 units
		/// from the press, moves are ignored, so a plain click does not drag. Once past that
		/// threshold the mouse is captured, so moves outside the control still arrive.
		/// </summary>
		private void buttonDrag_MouseMove(object sender, MouseEventArgs e)
		{
			if (m_bWindowDragging)
			{
				Point mouseLocationEx = NativeInteropHelpers.GetMouseLocationEx();
				if (!bActualDrag)
				{
					Point ptClient = PointFromScreen(mouseLocationEx);
					if (ptClient.DistanceFrom(ptDragStartClientPt) > 5.0)
					{
						bActualDrag = true;
						CaptureMouse();
					}
					else
					{
						return;
					}
				}
				if (bActualDrag)
				{
					e.Handled = true;
					DragMove(mouseLocationEx);
				}
			}
			else
			{
				base.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// The menu is hidden on every drag step. Moving to the other orientation resets the offset
		/// to 0, measured from the edge the toolbar came from, and swaps the grab offset so it
		/// follows the rotation. Moving to the opposite edge keeps the offset.
		/// </summary>
		private void DragMove(Point p)
		{
			ShowContextMenu(bShow: false, bFakeClick: false);
			Dock dock = ToolBarDragHitTest(p, TBLocation.Dock);
			if (!AllowedDockLocation(dock))
			{
				base.Cursor = Cursors.No;
				return;
			}
			base.Cursor = Cursors.SizeAll;
			if (dock != TBLocation.Dock)
			{
				switch (dock)
				{
				case Dock.Left:
				case Dock.Right:
					if (TBLocation.Dock == Dock.Top)
					{
						TBLocation = new ToolBarLocation(dock, 0.0, OffsetRelativeLocation.Top);
						startDragOffset = new Size(startDragOffset.Height, startDragOffset.Width);
					}
					else if (TBLocation.Dock == Dock.Bottom)
					{
						TBLocation = new ToolBarLocation(dock, 0.0, OffsetRelativeLocation.Bottom);
						startDragOffset = new Size(startDragOffset.Height, startDragOffset.Width);
					}
					else
					{
						TBLocation = new ToolBarLocation(dock, TBLocation.Offset.OffsetValue, TBLocation.Offset.RelativeTo);
					}
					break;
				case Dock.Top:
				case Dock.Bottom:
					if (TBLocation.Dock == Dock.Left)
					{
						TBLocation = new ToolBarLocation(dock, 0.0, OffsetRelativeLocation.Left);
						startDragOffset = new Size(startDragOffset.Height, startDragOffset.Width);
					}
					else if (TBLocation.Dock == Dock.Right)
					{
						TBLocation = new ToolBarLocation(dock, 0.0, OffsetRelativeLocation.Right);
						startDragOffset = new Size(startDragOffset.Height, startDragOffset.Width);
					}
					else
					{
						TBLocation = new ToolBarLocation(dock, TBLocation.Offset.OffsetValue, TBLocation.Offset.RelativeTo);
					}
					break;
				}
				UpdateDock();
			}
			else
			{
				// The offsets are the pointer position minus the grab offset minus the toolbar's
				// current screen origin. Example: pointer X 500, grab 30 and origin 400 give
				// offsetX 70.
				Point point = new Point(0.0, 0.0);
				point = PointToScreen(point);
				double offsetX = p.X - startDragOffset.Width - point.X;
				double offsetY = p.Y - startDragOffset.Height - point.Y;
				double visibleOffset = 0.0;
				Size currentToolbarSize = GetCurrentToolbarSize(out visibleOffset);
				TBLocation.MoveToolBar(m_windowRect, visibleOffset, currentToolbarSize, offsetX, offsetY);
				if (ToolBarPosChanged != null)
				{
					ToolBarPosChanged(m_bIsMaximized);
				}
			}
		}

		/// <summary>
		/// Top and bottom need a window wider than 220, and left and right need one taller than
		/// 220, both in device pixels. An unset rectangle allows no dock, so DragMove shows the No
		/// cursor.
		/// </summary>
		private bool AllowedDockLocation(Dock dock)
		{
			if (m_windowRect.Width > 220.0)
			{
				switch (dock)
				{
				case Dock.Top:
				case Dock.Bottom:
					return true;
				}
			}
			if (m_windowRect.Height > 220.0)
			{
				if (dock != Dock.Left)
				{
					return dock == Dock.Right;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// visibleOffset is always 0, and the size is the control's last rendered size.
		/// </summary>
		private Size GetCurrentToolbarSize(out double visibleOffset)
		{
			visibleOffset = 0.0;
			return base.RenderSize;
		}

		/// <summary>
		/// The dock is applied to the container and the menu's tool tab. Layout is then forced
		/// before ToolBarPosChanged is raised, so handlers see the sizes for the new dock.
		/// </summary>
		private void UpdateDock(bool bLocationChange = true)
		{
			if (TBLocation != null)
			{
				toolbarDockableContainer.WindowDock = TBLocation.Dock;
				if (_tbMenu != null && _tbMenu.dockPanelToolTab != null)
				{
					_tbMenu.dockPanelToolTab.WindowDock = TBLocation.Dock;
				}
				UpdateLayout();
				if (ToolBarPosChanged != null)
				{
					ToolBarPosChanged(m_bIsMaximized);
				}
			}
		}

		/// <summary>
		/// Each pen-up report re-evaluates writing mode, because CheckIsInWritingMode depends on
		/// these flags.
		/// </summary>
		private void FlyoutState_AttachedBoardHasPenUpStateChanged(bool bHasPenUp)
		{
			AttachedBoardHasPenUp = bHasPenUp;
			CheckIsInWritingMode();
		}

		private void FlyoutState_AttachedBoardHasPen2UpStateChanged(bool bHasPen2Up)
		{
			AttachedBoardHasPen2Up = bHasPen2Up;
			CheckIsInWritingMode();
		}

		/// <summary>
		/// Only when finger input becomes supported is FlyoutState asked to refresh its
		/// capabilities.
		/// </summary>
		private void FlyoutState_AttachedBoardSupportsFingerStateChanged(bool bSupportsFinger)
		{
			AttachedBoardSupportsFinger = bSupportsFinger;
			if (bSupportsFinger)
			{
				FlyoutState.UpdateCapabilities();
			}
		}

		private void penToolTypeBtn_Click(object sender, RoutedEventArgs e)
		{
			Event @event = new Event(Events.FloatingToolbarDialOpened, Methods.LoadFrame);
			@event.push(Params.WidgetAttribute, "Pen");
			@event.log();
			if (flyout.PenFlyoutControl.ToolTip != null)
			{
				(flyout.PenFlyoutControl.ToolTip as ToolTip).IsOpen = true;
			}
		}

		private void mouseToolTypeBtn_Click(object sender, RoutedEventArgs e)
		{
			Event @event = new Event(Events.FloatingToolbarDialOpened, Methods.LoadFrame);
			@event.push(Params.WidgetAttribute, "Mouse");
			@event.log();
			if (flyout.MouseFlyoutControl.ToolTip != null)
			{
				(flyout.MouseFlyoutControl.ToolTip as ToolTip).IsOpen = true;
			}
		}

		private void fingerToolTypeBtn_Click(object sender, RoutedEventArgs e)
		{
			Event @event = new Event(Events.FloatingToolbarDialOpened, Methods.LoadFrame);
			@event.push(Params.WidgetAttribute, "Finger");
			@event.log();
			if (flyout.FingerFlyoutControl.ToolTip != null)
			{
				(flyout.FingerFlyoutControl.ToolTip as ToolTip).IsOpen = true;
			}
		}

		/// <summary>
		/// Dismisses the mouse indicator's notification popup once its content text is empty.
		/// </summary>
		private void MouseToolTypeBtnNotificationPopup_TargetUpdated(object sender, DataTransferEventArgs args)
		{
			NotificationPopup notificationToolTip = NotificationPopup.GetNotificationToolTip(flyout.MouseFlyoutControl);
			if (notificationToolTip != null && string.IsNullOrEmpty(notificationToolTip.Content.ToString()))
			{
				notificationToolTip.DismissPopupWhenEmpty();
			}
		}

		internal void ShowWhereAmI()
		{
			// Shows "null" when no process is attached.
			System.Windows.MessageBox.Show("Attached to: " + ((_attachedProcessName != null) ? _attachedProcessName : "null"));
		}

		/// <summary>
		/// A null new value is ignored. The first assignment, when the old value is null, does not
		/// re-dock. A change of dock re-applies it and re-arranges the menu. Any non-null new
		/// location raises ToolBarPosChanged.
		/// </summary>
		private static void LocationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			ToolbarControl toolbarControl = obj as ToolbarControl;
			if (toolbarControl != null)
			{
				ToolBarLocation newLocation = args.NewValue as ToolBarLocation;
				if (newLocation != null)
				{
					ToolBarLocation oldLocation = args.OldValue as ToolBarLocation;
					if (oldLocation != null && oldLocation.Dock != newLocation.Dock)
					{
						toolbarControl.UpdateDock();
						if (toolbarControl.ToolBarMenu != null)
						{
							toolbarControl.ToolBarMenu.InvalidateArrange();
						}
					}
					if (toolbarControl.ToolBarPosChanged != null)
					{
						toolbarControl.ToolBarPosChanged(toolbarControl.m_bIsMaximized);
					}
				}
			}
		}

		/// <summary>
		/// Callers can pass their own IRegistry; otherwise a WindowsRegistry is created. Only an
		/// int value of 1 returns true.
		/// </summary>
		public static bool GetAlwaysOnSetting(IRegistry registry = null)
		{
			IRegistry settingsRegistry = ((registry != null) ? registry : new WindowsRegistry());
			object settingValue = DraveZo.Settings.GetSettingValue(null, "ShowForegroundOnly", settingsRegistry);
			if (settingValue != null && settingValue is int)
			{
				return (int)settingValue == 1;
			}
			return false;
		}

		public static void OverlayModePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			OverlayMode mode = (OverlayMode)args.NewValue;
			SetToolbarRenderState(obj as ToolbarControl, mode);
		}

		/// <summary>
		/// The usual mapping is: InstantMode and above → FlyoutHidden, Transparent or Stationary →
		/// Button, anything else → FlyoutShown. The exception is when the static flag is set, no
		/// board is recorded or attached, and the always-on setting is on. InstantMode and above
		/// then render as Button. Once a board is seen, HasBoards stays "True". The menu then gets
		/// the mode, Off or Inactive clears writing mode, and the title is refreshed.
		/// </summary>
		public static void SetToolbarRenderState(ToolbarControl tc, OverlayMode mode)
		{
			if (!_isMPPEInstalledAndActivated)
			{
				tc.ToolbarRenderState = ((mode >= OverlayMode.InstantMode) ? ToolbarDisplayState.FlyoutHidden : ((mode == OverlayMode.TransparentMode || mode == OverlayMode.StationaryMode) ? ToolbarDisplayState.Button : ToolbarDisplayState.FlyoutShown));
			}
			else if (RenteMex.Properties.Settings.Default.HasBoards.Equals("True") || DraleRix.BoardInfo.GetInstance().HasAttachedBoard())
			{
				tc.ToolbarRenderState = ((mode >= OverlayMode.InstantMode) ? ToolbarDisplayState.FlyoutHidden : ((mode == OverlayMode.TransparentMode || mode == OverlayMode.StationaryMode) ? ToolbarDisplayState.Button : ToolbarDisplayState.FlyoutShown));
				RenteMex.Properties.Settings.Default.HasBoards = "True";
			}
			else if (!GetAlwaysOnSetting())
			{
				tc.ToolbarRenderState = ((mode >= OverlayMode.InstantMode) ? ToolbarDisplayState.FlyoutHidden : ((mode == OverlayMode.TransparentMode || mode == OverlayMode.StationaryMode) ? ToolbarDisplayState.Button : ToolbarDisplayState.FlyoutShown));
			}
			else
			{
				tc.ToolbarRenderState = ((mode == OverlayMode.TransparentMode || mode == OverlayMode.StationaryMode || mode >= OverlayMode.InstantMode) ? ToolbarDisplayState.Button : ToolbarDisplayState.FlyoutShown);
			}
			if (tc._tbMenu != null)
			{
				tc._tbMenu.OverlayMode = mode;
				if (mode == OverlayMode.OffMode || mode == OverlayMode.InactiveMode)
				{
					tc.IsInWritingMode = false;
				}
			}
			tc.UpdateTitle();
		}

		public static void IsInWritingModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			ToolbarControl toolbarControl = obj as ToolbarControl;
			if (toolbarControl._tbMenu != null)
			{
				toolbarControl._tbMenu.IsInWritingMode = (bool)args.NewValue;
			}
		}

		/// <summary>
		/// A board-setting call uses the given value and also forwards it to the handler. Otherwise
		/// the menu takes the driver's calligraphic setting whenever BoardInfo has an instance, and
		/// nothing is forwarded.
		/// </summary>
		public void SetCalligraphicValue(bool bIsCalligraphic, bool bIsFromBoardSetting)
		{
			if (_tbMenu != null)
			{
				if (bIsFromBoardSetting)
				{
					_tbMenu.IsCalligraphicChecked = bIsCalligraphic;
				}
				else
				{
					_tbMenu.IsCalligraphicChecked = ((DraleRix.BoardInfo.GetInstance() != null) ? DraleRix.BoardInfo.GetInstance().GetDriversCalligraphicInk() : bIsCalligraphic);
				}
			}
			if (MenuRequestHandler != null && bIsFromBoardSetting)
			{
				MenuRequestHandler.MenuActionRequest("setcalligraphic", bIsCalligraphic);
			}
		}

		/// <summary>
		/// A preview stylus press records its input type and stylus id in the contact helper.
		/// Button_Click reads that last-contact information to pick the tool. Presses without a
		/// stylus device record nothing.
		/// </summary>
		private void tbMain_PreviewStylusDown(object sender, StylusDownEventArgs e)
		{
			SBSDKContactTypeHelper instance = SBSDKContactTypeHelper.GetInstance(null);
			if (e.StylusDevice != null)
			{
				InputType stylusDownInputType = HIDHelper.GetInputTypeFromStylusDown(e);
				instance.SetLastMouseEventGeneratedInputInfo(stylusDownInputType, e.StylusDevice.Id);
			}
		}
	}
}
