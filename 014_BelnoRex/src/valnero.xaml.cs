/*
 * Hosts a movable, resizable note window whose ink layer takes touch, pen and mouse input, and
 * keeps its toolbar, its per-input ink tools and its overlay mode matched to the boards the window
 * sits on. Contacts from the board connector reach a NoteSBSDKConsumer, which reports
 * contact-downs back here; the tool for each pointer is then resolved from the mouse, HID-finger
 * and HID-pen slots or from the overlay helper. Tool changes from the helper, the toolbar or SBSDK
 * calls are cloned where needed, stored in those slots and pushed to the ToolBarPresenter. Moving
 * or resizing the window re-checks which boards it covers, and a five-second one-shot timer picks
 * the overlay mode when no board is attached yet. Connector registration happens on Loaded, and
 * all teardown happens on Closed.
 */
using System;
using System.ComponentModel;
using DraveZo;
using DraveZo.SBSDK;
using VelleVioOverlayBase;
using DraleRix;
using RenteMex;
using RenteMex.View.ToolbarMain;
using ObtaDor;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.TextFormatting;
using InputType = DraveZo.SBSDK.InputType;

namespace BelnoRex
{
	/// <summary>
	/// Interaction logic for ValneRo.xaml
	/// </summary>
	public partial class ValneRo : Window, IMenuRequestHandler, IToolSource, ISBSDKToolChanger
	{
		/// <summary>
		/// True only between a mouse-down and mouse-up on the resize grip; imgResize_MouseMove
		/// ignores moves while it is false.
		/// </summary>
		private bool m_bWindowResizing = false;
		private bool m_bWindowMoving = false;
		/// <summary>
		/// Last cursor position during a title-bar drag, already divided by the DPI factors so it
		/// is in the same units as Left and Top.
		/// </summary>
		private Point m_lastMovePoint;
		/// <summary>
		/// Last cursor position during a resize, kept in screen pixels; ResizeNoteFromResizeBtn
		/// divides the change by the DPI factors before adding it to Width and Height.
		/// </summary>
		private Point m_lastResizePoint = new Point();
		
		private ToolBarPresenter m_ToolBarPresenter;
		private TransparencyControlPanel _transparencyControlPanel;
		private IOverlayHelper m_helper;
		private NoteSBSDKConsumer _consumer;
		/// <summary>
		/// Calligraphic setting read from the board drivers at construction; used as the
		/// calligraphic flag for every pen tool built in SetSBSDKTool and SetSBSDKToolEx.
		/// </summary>
		private bool m_bDefaultCalligraphic;
		/// <summary>
		/// Native window handle, zero until NoteWindow_Loaded fills it.
		/// </summary>
		private IntPtr m_hWndNote;
		/// <summary>
		/// Ids of the boards this note currently overlaps, as reported by BoardInfo.WindowLocation
		/// in CheckBoardIds.
		/// </summary>
		private List<int> _boardIds = new List<int>();
		private SolidColorBrush visibleToMouseBrush = null;
		private AskExitAppHandler _exitHandler;		
		/// <summary>
		/// Screen under the cursor when a resize starts; it bounds how far the grip can be dragged.
		/// </summary>
		private System.Windows.Forms.Screen m_workScreen;
		/// <summary>
		/// When set by the "setcalligraphic" menu request, it overrides the calligraphic flag of
		/// every tool this window applies or hands out; null leaves each tool's own flag alone.
		/// </summary>
		private bool? _calligraphicOverride;
		/// <summary>
		/// Backing fields for the three tool slots; writing through the matching properties also
		/// updates the toolbar and the mouse-interaction state, while AssignToAllHIDTools writes
		/// these fields directly.
		/// </summary>
		private InkTool mouseAssignedTool = null;
		private InkTool hidFingerAssignedTool = null;
		private InkTool hidPenAssignedTool = null;
		/// <summary>
		/// One-shot timer started by CheckBoardIds when no board is attached; timer_Tick stops it
		/// and settles the overlay mode.
		/// </summary>
		private DispatcherTimer timer = new DispatcherTimer();

		public ValneRo(IOverlayHelper helper, Rect frame, IBoardDataSource boardDataSource = null, bool bFromXMLAnnot = false, double width = 0, double height = 0)
		{
			// Alpha 0x01 makes the brush almost invisible, yet WPF still hit-tests it, unlike a
			// null background; MouseInteractionST swaps between this brush and null to catch or
			// pass mouse input. Freezing it makes it read-only and cheaper to share.
			visibleToMouseBrush = new System.Windows.Media.SolidColorBrush(
			System.Windows.Media.Color.FromArgb(0x01, 0xFF, 0xFF, 0xFF));
			visibleToMouseBrush.Freeze();

			// The skinned resources are added before InitializeComponent so the XAML can resolve
			// them.
			this.AddSkinnedResource("RenteMex", "DraveZo");
			DraveZo.VelleVioExtensions.AddSkinnedResource(this, "RenteMex", "Toolbar", true);
			DraveZo.VelleVioExtensions.AddSkinnedResource(this, "RenteMex", "VelleVio");

			m_helper = helper;
			InitializeComponent();

			// The consumer wraps the ink layer's own consumer and calls Note_ContactDown on each
			// contact-down, so tool lookup and toolbar hit testing run here before ink is drawn.
			_consumer = new NoteSBSDKConsumer(InkLayerComponent.Consumer, Note_ContactDown,
				helper, this, InkLayerComponent);

			toolBarControl.TBLocation = ToolBarLocation.GetDefault();
			toolBarControl.NeedDragBtn = false;
			toolBarControl.ShowActivateCheckbox(false);

			// The presenter must exist before any tool slot is written, because the slot setters
			// push each change through it.
			m_ToolBarPresenter = new RenteMex.ToolBarPresenter(this, toolBarControl, new IntPtr());
			m_ToolBarPresenter.ToolChanger = this;
			toolBarControl.FlyoutState.Helper = m_helper;
			toolBarControl.FlyoutState.ToolSource = this;			
			toolBarControl.FlyoutState.ToolBarPresenter = m_ToolBarPresenter;
			// Registers note_OnToolChange with the helper; NoteWindow_Closed removes it along with
			// the other subscriptions made here.
			m_helper.OnToolChange += new ToolChangeEventHandler(note_OnToolChange);
			
			textBoxNote.IsReadOnly = true;
			textBoxNote.IsReadOnlyCaretVisible = false;
			textBoxNote.PreviewMouseDown += InkLayerComponent.UserControl_PreviewMouseDown;
			InkLayerComponent.SendMouseLeftClickRequired += InkLayerComponent_SendMouseLeftClickRequired;

			InkLayerComponent.BoardAwareInkLayerResizeNeeded += InkLayerComponent_NoteWindowResize;
			InkLayerComponent.Loaded += InkLayerComponent_SBAwareInkLayerLoaded;
			InkLayerComponent.NonToolBarClicked += Note_NonToolBarClicked;
			InkLayerComponent.ToolSource = this;
			InkLayerComponent.ToolChanger = this;

			InkLayerComponent.BoardDataSource = boardDataSource;
			// MouseHook.GlobalMouseDown is a static event, so it would keep this window reachable
			// until the handler is removed in NoteWindow_Closed.
			MouseHook.GlobalMouseDown += Note_GlobalMouseDown;
			m_helper.BoardNumberChanged += OverlayHelper_BoardNumberChanged;
			m_helper.CalligraphicInkChanged += OverlayHelper_CalligraphicInkChanged;

			toolBarControl.VelleVioActivatedChanged += ToolBarMenu_VelleVioActivatedChanged;
			toolBarControl.MenuRequestHandler = this;

			ActivationConfig config = toolBarControl.MenuPanelActive.GetDesiredActivationConfig();
			config.bShowActivationCheckBox = false;
			toolBarControl.MenuPanelActive = toolBarControl.MenuPanelActive;

			_transparencyControlPanel = new TransparencyControlPanel();
			_transparencyControlPanel.TransparencyValueChanged += _transparencyControlPanel_TransparencyValueChanged;
			toolBarControl.MenuPanelInfo = _transparencyControlPanel;

			// The driver setting seeds both the toolbar display and the calligraphic flag of pen
			// tools built later.
			m_bDefaultCalligraphic = m_helper.GetBoardDriversCalligraphicInkSetting();
			toolBarControl.SetCalligraphicValue(m_bDefaultCalligraphic, false);
			
			timer.Tick += timer_Tick;
            // The timer is only configured here; CheckBoardIds decides whether it starts.
            timer.Interval = TimeSpan.FromSeconds(5);
            Left = frame.Left;
            Top = frame.Top;
            Width = frame.Width;
            Height = frame.Height;
            // For notes restored from XML annotations, width and height describe the content, so
            // chrome is added and a minimum applied: a width of 100 gives max(470, 555) = 555, and
            // a height of 300 gives max(560, 390) = 560.
            if (bFromXMLAnnot)
            {
				Width = Math.Max(width+370, 555);
				Height = Math.Max(height+260, 390);
			}

            // CheckBoardIds must run before SetInitialMouseTool, because that method loops over
            // BoardIDs, which this call fills from the window's current location.
            CheckBoardIds(false);
            
            SetInitialMouseTool();
            // Setting the property also pushes the value to the title bar, text box, shadow and
            // transparency menu.
            NoteOpacity = GetDefaultNoteOpacity();
			InNBTransparentMonitors = false;
		}

		/// <summary>
		/// Keeps the handler so NoteWindow_Closed can unsubscribe the same delegate from the
		/// presenter.
		/// </summary>
		public void ConnectExitButton(AskExitAppHandler handler)
		{
			_exitHandler = handler;
			m_ToolBarPresenter.ExitAppAsked += _exitHandler;
		}

		public int PointID { get; set; }

		/// <summary>
		/// The setter replaces the list without copying it and forwards the same instance to the
		/// toolbar flyout.
		/// </summary>
		public  List<int> BoardIDs 
		{
			get { return _boardIds; }
			set
			{
				_boardIds = value;
				toolBarControl.FlyoutState.MouseTool = mouseAssignedTool; //For correct display of calligraphic options
				toolBarControl.FlyoutState.BoardIds = _boardIds;
			}
		}

		private double _noteOpacity = 1.0;
		public double NoteOpacity
		{
			get { return _noteOpacity; }
			set
			{
				_noteOpacity = value;
				SetNoteOpacity(_noteOpacity);
			}
		}

		public IntPtr HWND
		{
			get { return m_hWndNote; }
		}

		public bool InNBTransparentMonitors { get; set; }

		/// <summary>
		/// For each board, keeps in each slot the tool with the latest CreationTimestamp; a later
		/// tool replaces a stored one only when its timestamp compares greater. Finger and pen
		/// slots, including a board's second pen, are filled only while NoBoardsOrHIDOnly holds;
		/// the mouse slot is filled regardless. Each assignment goes through a property setter, so
		/// the toolbar is updated for every replacement.
		/// </summary>
		private void SetInitialMouseTool()
		{
			foreach (int boardId in BoardIDs) 
			{
				InkTool penTool;
				InkTool fingerTool;
				InkTool mouseTool;
				InkTool eraserTool;
				if (m_helper.GetAssignedToolsForBoard(boardId, out penTool, out fingerTool, out mouseTool, out eraserTool))
				{
					if (fingerTool != null)
					{
						if (NoBoardsOrHIDOnly())
						{
							if (HIDFingerAssignedTool != null)
							{
								if (fingerTool.CreationTimestamp.CompareTo(HIDFingerAssignedTool.CreationTimestamp) > 0)
								{
									HIDFingerAssignedTool = fingerTool;
								}
							}
							else
							{
								HIDFingerAssignedTool = fingerTool;
							}
						}
					}
					if (penTool != null)
					{
						if (NoBoardsOrHIDOnly())
						{
							if (HIDPenAssignedTool != null)
							{
								if (penTool.CreationTimestamp.CompareTo(HIDPenAssignedTool.CreationTimestamp) > 0)
								{
									HIDPenAssignedTool = penTool;
								}
							}
							else
							{
								HIDPenAssignedTool = penTool;
							}
						}
					}

					bool supportsPenId = m_helper.SupportsPenId(boardId);
					InkTool secondPenTool = null;
					// GetSecondPenTool is queried only for boards that support pen id; the
					// returned tool competes for the HID pen slot on the same timestamp rule as
					// the first pen.
					if (supportsPenId && m_helper.GetSecondPenTool(boardId, out secondPenTool))
					{
						if (NoBoardsOrHIDOnly())
						{
							if (HIDPenAssignedTool != null)
							{
								if (secondPenTool.CreationTimestamp.CompareTo(HIDPenAssignedTool.CreationTimestamp) > 0)
								{
									HIDPenAssignedTool = secondPenTool;
								}
							}
							else
							{
								HIDPenAssignedTool = secondPenTool;
							}
						}
					}

					if (mouseTool != null)
					{
						if (MouseAssignedTool != null)
						{
							if (mouseTool.CreationTimestamp.CompareTo(MouseAssignedTool.CreationTimestamp) > 0)
							{
								MouseAssignedTool = mouseTool;
							}
						}
						else
						{
							MouseAssignedTool = mouseTool;
						}
					}
				}
			}
		}

		private MouseInteractionState _mouseInteractionState = MouseInteractionState.InActive;
		/// <summary>
		/// Active gives the marker ink layer the alpha-1 brush so it receives mouse input; InActive
		/// clears the background so mouse input over empty areas reaches whatever is behind the
		/// window.
		/// </summary>
		public MouseInteractionState MouseInteractionST
		{
			get { return _mouseInteractionState; }
			set
			{
				_mouseInteractionState = value;
				this.InkLayerComponent.MarkerInkLayer.Background =
					(_mouseInteractionState == MouseInteractionState.Active) ?
						visibleToMouseBrush : null;
			}
		}

		// Assigned Tools
		private InkTool MouseAssignedTool
		{
			get { return mouseAssignedTool; }
			// IsToolAppliedToAllHIDTypes runs before the field is written, so it compares the new
			// tool with the current slot values; when it returns true it has already copied the
			// tool into all three slots.
			set
			{
				bool setAllHIDTools = IsToolAppliedToAllHIDTypes(value);
				mouseAssignedTool = value;
				UpdateOverlayStateForToolAssignment();
				if (m_ToolBarPresenter != null)
				{
					m_ToolBarPresenter.ProcessToolChange(0, mouseAssignedTool, InputType.Mouse);
					// The toolbar is told about the HID slots too only when the tool was spread to
					// all of them and the note has no non-HID boards; AttachedBoardSupportsFinger
					// is raised first.
					if (setAllHIDTools && NoBoardsOrHIDOnly())
					{
						toolBarControl.AttachedBoardSupportsFinger = true;
						m_ToolBarPresenter.ProcessToolChange(0, mouseAssignedTool, InputType.HIDFinger, InputType.HIDPen);
					}
				}
			}
		}

		/// <summary>
		/// The overlay is made active when at least one of the three slots holds a tool other than
		/// the eAction tool; all empty or all eAction turns it inactive.
		/// </summary>
		private void UpdateOverlayStateForToolAssignment()
		{
			bool overlayActivationNeeded = (mouseAssignedTool != null && mouseAssignedTool.ToolType != ToolType.eAction) ||
				(hidFingerAssignedTool != null && hidFingerAssignedTool.ToolType != ToolType.eAction) ||
				(hidPenAssignedTool != null && hidPenAssignedTool.ToolType != ToolType.eAction);
			MouseInteractionST = overlayActivationNeeded ? MouseInteractionState.Active : MouseInteractionState.InActive;
		}

		/// <summary>
		/// Returns true and fills all three slots only for a non-null tool that is eAction or
		/// forced, and whose CreationTimestamp is later than the timestamps of every non-null slot.
		/// Example: an eAction tool stamped 20 with slots stamped 10, 15 and empty is spread; if
		/// the pen slot held stamp 25 nothing changes and false is returned.
		/// </summary>
		private bool IsToolAppliedToAllHIDTypes(InkTool value, bool bForceApply = false)
		{
			if (value != null && (bForceApply || value.ToolType == ToolType.eAction))
			{
				// Set HID tools to mouse only if HID tools are non-action or have earlier creation timestamps than this tool
				if (MouseAssignedTool == null || value.CreationTimestamp > MouseAssignedTool.CreationTimestamp)
				{
					if (HIDPenAssignedTool == null || value.CreationTimestamp > HIDPenAssignedTool.CreationTimestamp)
					{
						if (HIDFingerAssignedTool == null || value.CreationTimestamp > HIDFingerAssignedTool.CreationTimestamp)
						{
							AssignToAllHIDTools(value);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Writes the backing fields directly, so no setter runs and the toolbar is not updated
		/// here; the calling setter reports the change afterwards.
		/// </summary>
		private void AssignToAllHIDTools(InkTool tool)
		{
			hidFingerAssignedTool = tool;
			hidPenAssignedTool = tool;
			mouseAssignedTool = tool;
		}


		protected InkTool HIDFingerAssignedTool
		{
			get { return hidFingerAssignedTool; }
			set
			{
				// Same order as MouseAssignedTool: the spread check uses the old slot values, then
				// this slot is written and the other input types are reported to the presenter if
				// the tool was spread.
				bool setAllHIDTools = IsToolAppliedToAllHIDTypes(value);
				hidFingerAssignedTool = value;
				UpdateOverlayStateForToolAssignment();
				if (toolBarControl != null)
				{
					m_ToolBarPresenter.ProcessToolChange(0, hidFingerAssignedTool, InputType.HIDFinger);
					if (setAllHIDTools)
					{
						m_ToolBarPresenter.ProcessToolChange(0, hidPenAssignedTool, InputType.HIDPen, InputType.Mouse);
					}
				}
			}
		}

		protected InkTool HIDPenAssignedTool
		{
			get { return hidPenAssignedTool; }
			set
			{
				bool setAllHIDTools = IsToolAppliedToAllHIDTypes(value);
				hidPenAssignedTool = value;
				UpdateOverlayStateForToolAssignment();
				if (m_ToolBarPresenter != null)
				{
					m_ToolBarPresenter.ProcessToolChange(0, hidPenAssignedTool, InputType.HIDPen);
					if (setAllHIDTools)
					{
						m_ToolBarPresenter.ProcessToolChange(0, hidFingerAssignedTool, InputType.HIDFinger, InputType.Mouse);
					}
				}
			}
		}

		

		/// <summary>
		/// True when the list is null or empty, or when every listed board is HID-only; if
		/// BoardInfo has no instance the result stays true.
		/// </summary>
		private bool OnHIDOnlyBoards()
		{
			bool hidOnly = _boardIds == null || _boardIds.Count == 0;
			if (!hidOnly)
			{
				hidOnly = true;
				var boardInfo = BoardInfo.GetInstance();
				if (boardInfo != null)
				{
					foreach (int boardId in _boardIds)
					{
						hidOnly &= boardInfo.IsHIDModeOnly(boardId);
					}
				}
			}
			return hidOnly;
		}

		/// <summary>
		/// Applies the opacity to the title bar, text box background and shadow, then mirrors it in
		/// the transparency menu. Only the exact values 1.0, 0.75, 0.5 and 0.25 map to menu
		/// entries; any other value, such as 0.6 from a stored 60 percent, selects TransOther.
		/// </summary>
		private void SetNoteOpacity(double opacity)
		{
			this.NoteTitleBar.Background.Opacity = opacity;
			this.textBoxNote.Background.Opacity = opacity;
			this.DropShadowRect.Opacity = opacity;

			//to change transparency value on transparency menu(right click)
			TransparencyControlPanel.TransparencyValue newValue = TransparencyControlPanel.TransparencyValue.TransOther;
			if (opacity == 1.0)
			{
				newValue = TransparencyControlPanel.TransparencyValue.Trans100;
			}
			else if (opacity == 0.75)
			{
				newValue = TransparencyControlPanel.TransparencyValue.Trans75;
			}
			else if (opacity == 0.50)
			{
				newValue = TransparencyControlPanel.TransparencyValue.Trans50;
			}
			else if (opacity == 0.25)
			{
				newValue = TransparencyControlPanel.TransparencyValue.Trans25;
			}

			_transparencyControlPanel.CurrentTransparencyValue = newValue;
		}

		/// <summary>
		/// Maps the menu choice back to an opacity; a value with no case, such as TransOther,
		/// leaves opacity at 1.0. Going through NoteOpacity also updates the menu selection.
		/// </summary>
		void _transparencyControlPanel_TransparencyValueChanged(TransparencyControlPanel.TransparencyValue newValue)
		{
			double opacity = 1.0;
			switch (newValue)
			{
				case TransparencyControlPanel.TransparencyValue.Trans100:
					opacity = 1.0;
					break;
				case TransparencyControlPanel.TransparencyValue.Trans50:
					opacity = 0.5;
					break;
				case TransparencyControlPanel.TransparencyValue.Trans25:
					opacity = 0.25;
					break;
				case TransparencyControlPanel.TransparencyValue.Trans75:
					opacity = 0.75;
					break;				
			}
			NoteOpacity = opacity;
			toolBarControl.HideContextMenu();
		}

		/// <summary>
		/// The three contact methods pass desktop contacts straight to the consumer, which draws
		/// ink and raises Note_ContactDown on down.
		/// </summary>
		public void OnContactDown(int hWnd, int contactId, Point pt)
		{
			_consumer.OnContactDown(hWnd, contactId, pt);
		}

		public void OnContactUp(int hWnd, int contactId, Point pt)
		{
			_consumer.OnContactUp(hWnd, contactId, pt);
		}

		public void OnContactMove(int hWnd, int contactId, Point pt)
		{
			_consumer.OnContactMove(hWnd, contactId, pt);
		}

		/// <summary>
		/// Board count changes re-run the location check, which may replace BoardIDs and change the
		/// overlay mode.
		/// </summary>
		void OverlayHelper_BoardNumberChanged()
		{
			CheckBoardIds();
		}

		
		void OverlayHelper_CalligraphicInkChanged(bool isCalligraphic)
		{
			toolBarControl.SetCalligraphicValue(isCalligraphic, true);
		}

		/// <summary>
		/// Pen-up state is forwarded to the flyout only; the pen2 method below does the same for a
		/// second pen.
		/// </summary>
		public void PenUpStateChange(int boardId, bool bPenUp)
		{
            if (toolBarControl != null)
            {
				toolBarControl.FlyoutState.PenUpStateChange(boardId, bPenUp);
            }
		}

		public void Pen2UpStateChange(int boardId, bool bPenUp)
		{
            if (toolBarControl != null)
            {
				toolBarControl.FlyoutState.Pen2UpStateChange(boardId, bPenUp);
            }
		}

		#region ISBSDKToolChanger

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Ignores changes before the window is loaded or for boards this note does not overlap.
		/// The incoming tool is cloned so the calligraphic override changes only this window's
		/// copy. The clone goes to the presenter, then into each slot named in inputTypes; the pen
		/// and finger slots take it only while the note has no non-HID boards.
		/// </summary>
		public void note_OnToolChange(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes)
		{
			if (!this.IsLoaded || !BoardIDs.Contains(boardId))
			{
				return;
			}

			InkTool appliedTool = null;
			if (tool != null)
			{
				appliedTool = tool.Clone();

				if (_calligraphicOverride.HasValue)
				{
					appliedTool.CalligraphicInk = _calligraphicOverride.Value;
				}
			}

			if (m_ToolBarPresenter != null)
			{
				m_ToolBarPresenter.ProcessToolChange(boardId, appliedTool, inputTypes);
			}
			if (inputTypes != null && inputTypes.Contains(InputType.Mouse))
			{
				MouseAssignedTool = appliedTool;
			}
			if (inputTypes != null && inputTypes.Contains(InputType.HIDPen) && NoBoardsOrHIDOnly())
			{
				HIDPenAssignedTool = appliedTool;
			}
			if (inputTypes != null && inputTypes.Contains(InputType.HIDFinger) && NoBoardsOrHIDOnly())
			{
				HIDFingerAssignedTool = appliedTool;
			}

			if (InkLayerComponent != null)
			{
				// Picking a drawing tool ends text recognition and drops any selection; an eAction
				// tool or a cleared tool keeps them.
				if (appliedTool != null && appliedTool.ToolType != ToolType.eAction)
				{
					InkLayerComponent.StopTextRecognition();
					InkLayerComponent.ClearSelection();
				}
			}
		}

		private void InkLayerComponent_SBAwareInkLayerLoaded(object sender, RoutedEventArgs e)
		{
			// On load the ink layer is sized to the note frame so ink covers the whole frame.
			InkLayerComponent.Width = NoteFrame.Width;
			InkLayerComponent.Height = NoteFrame.Height;
		}

		private void NoteWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// The window handle exists only once the window is loaded, so capture handle setup and
			// connector registration wait for this event.
			this.m_hWndNote = new WindowInteropHelper(this).Handle;
			UpdateSetting("DetailedInkThickness", Settings.GetSettingValue(null, "DetailedInkThickness"));

			if (m_ToolBarPresenter != null)
			{	
				m_ToolBarPresenter.WndToCaptureHandle = m_hWndNote;
			}

			// Registers the consumer for this window's contacts; NoteWindow_Closed unregisters it.
			m_helper.GetSBSDKConnector().RegisterWindow(_consumer, m_hWndNote.ToInt32(), true,
				SBSDKWindowContactProperties.PaintThroughUserInteractive, SBSDKWindowGestureProperties.PaintThroughUserInteractive);
		}

		#endregion

		private void NoteWindow_Activated(object sender, EventArgs e)
		{
			// Keeps toolbar menus placed next to the window each time it is activated.
			toolBarControl.SetToolbarMenuWindowPosition();
		}

		#region note session
		/// <summary>
		/// Capturing the mouse on the title text keeps move events coming while the cursor leaves
		/// it during a fast drag. The start point is converted from screen pixels to the units of
		/// Left and Top.
		/// </summary>
		private void titleBar_MouseDown(object sender, MouseButtonEventArgs e)
		{
			textBlockValneRo.CaptureMouse();
			m_bWindowMoving = true;
			m_lastMovePoint = textBlockValneRo.PointToScreen(e.GetPosition(textBlockValneRo));
			m_lastMovePoint.X /= DPIUtils.DPIX;
			m_lastMovePoint.Y /= DPIUtils.DPIY;
		}

		/// <summary>
		/// Ending a drag re-checks the boards under the new position.
		/// </summary>
		private void titleBar_MouseUp(object sender, MouseButtonEventArgs e)
		{
			textBlockValneRo.ReleaseMouseCapture();
			m_bWindowMoving = false;
			CheckBoardIds();
		}

		/// <summary>
		/// Each move adds the cursor delta to Left and Top, then pulls the window back to one unit
		/// inside the virtual screen if its top or left edge went past it; right and bottom edges
		/// are not limited here.
		/// </summary>
		private void titleBar_MouseMove(object sender, MouseEventArgs e)
		{
			if (m_bWindowMoving)
			{
				Point moveToPoint = textBlockValneRo.PointToScreen(e.GetPosition(textBlockValneRo));
				moveToPoint.X /= DPIUtils.DPIX;
				moveToPoint.Y /= DPIUtils.DPIY;
				Point diffPoint = new Point(moveToPoint.X - m_lastMovePoint.X, moveToPoint.Y - m_lastMovePoint.Y);
				Top += diffPoint.Y;
				Left += diffPoint.X;

				if (this.Top < SystemParameters.VirtualScreenTop)
				{
					this.Top = SystemParameters.VirtualScreenTop + 1;
				}

				if (this.Left < SystemParameters.VirtualScreenLeft)
				{
					this.Left = SystemParameters.VirtualScreenLeft + 1;
				}
				m_lastMovePoint = moveToPoint;
			}
		}

		/// <summary>
		/// Records the grip's start point in screen pixels and the screen under it, which
		/// ResizeNoteFromResizeBtn uses as bounds.
		/// </summary>
		private void imgResize_MouseDown(object sender, MouseButtonEventArgs e)
		{
			m_lastResizePoint = imgResize.PointToScreen(e.GetPosition(imgResize));
			DoImgResizeMouseDown();
		}

		private void DoImgResizeMouseDown()
		{
			imgResize.CaptureMouse();
			m_bWindowResizing = true;
			
			System.Drawing.Point p = new System.Drawing.Point((int)m_lastResizePoint.X, (int)m_lastResizePoint.Y);
			m_workScreen = System.Windows.Forms.Screen.FromPoint(p);

		}

		private void imgResize_MouseUp(object sender, MouseButtonEventArgs e)
		{
			DoImgResizeMouseUp();
		}

		private void DoImgResizeMouseUp()
		{
			imgResize.ReleaseMouseCapture();
			m_bWindowResizing = false;
		}

		private void imgResize_MouseMove(object sender, MouseEventArgs e)
		{
			Point curPoint = imgResize.PointToScreen(e.GetPosition(imgResize));
			if (m_bWindowResizing)
			{
				ResizeNoteFromResizeBtn(curPoint);
			}
		}

		/// <summary>
		/// The cursor is first held at least 12 pixels inside the right and bottom of the starting
		/// screen. The pixel delta since the last point is divided by the DPI factors and added to
		/// the size, with a floor of 370 by 260.
		/// </summary>
		private void ResizeNoteFromResizeBtn(Point curPoint)
		{
			InkLayerComponent.InklayerMaxPoint();
			if (curPoint.X >= m_workScreen.Bounds.Right - 12)
			{
				curPoint.X = m_workScreen.Bounds.Right - 12;
			}
			if (curPoint.Y >= m_workScreen.Bounds.Bottom - 12)
			{
				curPoint.Y = m_workScreen.Bounds.Bottom - 12;
			}

			double factorX = curPoint.X - m_lastResizePoint.X;
			double factorY = curPoint.Y - m_lastResizePoint.Y;
			
			double width = (double)this.Width;
			double height = (double)this.Height;
			

			bool bFixPointX = false;
			bool bFixPointY = false;

			width += factorX / DPIUtils.DPIX;
			height += factorY / DPIUtils.DPIY;

			// When the floor is hit, the anchor is set to the window's real edge in pixels instead
			// of the cursor, so the cursor must come back past the edge before the window grows
			// again. Example at DPI factor 1: width 400, cursor 60 left gives 340, Width stays 370
			// and the anchor becomes Left + 370.
			if (width < 370)
			{
				this.Width = 370;
				bFixPointX = true;
			}
			else
			{
				this.Width = width;
			}

			if (height < 260)
			{
				this.Height = 260;
				bFixPointY = true;
			}
			else
			{
				this.Height = height;
			}

			// UpdateLayout applies the new size now so the following edge calculations use it.
			this.UpdateLayout();
			
			if (!bFixPointX)
			{
				m_lastResizePoint.X = curPoint.X;
			}
			else
			{
				m_lastResizePoint.X = (Left + this.Width) * DPIUtils.DPIX;
			}

			if (!bFixPointY)
			{
				m_lastResizePoint.Y = curPoint.Y;
			}
			else
			{
				m_lastResizePoint.Y = (Top + this.Height) * DPIUtils.DPIY;
			}
		}
		#endregion

		/// <summary>
		/// Replays the given desktop points as a contact-down followed by moves for the same
		/// pointer, with window handle 0; no contact-up is sent. The final resize call with NONE
		/// matches no case, so it only re-applies the 370 by 260 minimum and the current Left and
		/// Top.
		/// </summary>
		public void SetFirstStroke(int pointerID, List<Point> firstPoints, System.Windows.Media.Color penColor, int penWidth, bool isHighlighter, bool bIsCalligraphic)
		{
			int nCount = firstPoints.Count;
			if (nCount > 0)
			{
				Point ptClient = TranslateDesktop2Client(this, firstPoints[0]);
				_consumer.OnContactDown(0, pointerID, ptClient);
				for (int j = 1; j < nCount; ++j)
				{
					_consumer.OnContactMove(0, pointerID, TranslateDesktop2Client(this, firstPoints[j]));
				}
			}		
			this.UpdateLayout();

			InkLayerComponent_NoteWindowResize(ExpansionRelativeLocation.NONE, 1);
		}

		/// <summary>
		/// Converts a screen point to ink-layer coordinates by subtracting the 12 by 40 offset of
		/// the title bar and border. Before the window has a presentation source, or if conversion
		/// throws, the point comes back unchanged.
		/// </summary>
		public static Point TranslateDesktop2Client(ValneRo noteWindow, Point point)
		{
			Point ptClient = point;
			try
			{
				// client coordinate zero is our frame position
				PresentationSource source = PresentationSource.FromVisual(noteWindow);
				if (source != null)
				{
					ptClient = noteWindow.PointFromScreen(point);
					ptClient.Offset(-12, -40);  // from NoteTitleBar
				}
			}
			catch (Exception e)
			{
				Logger.LogException("ValneRo:TranslateDesktop2Client", e);
			}
			return ptClient;
		}

		/// <summary>
		/// Simulates a left click at the given point: a move there, then left down and up, sent
		/// through the privileged access client.
		/// </summary>
		void InkLayerComponent_SendMouseLeftClickRequired(Point pt)
		{
			SendMouseInput(SendInputUtils.MouseEventFlags.Move, pt);
			SendMouseInput(SendInputUtils.MouseEventFlags.LeftDown, pt);
			SendMouseInput(SendInputUtils.MouseEventFlags.LeftUp, pt);
		}

		/// <summary>
		/// Diagonal requests are split: the horizontal part runs first by recursion, then this call
		/// continues with the vertical part. Each step grows the window by 70 times factor, limited
		/// by the monitor work area without a top or bottom taskbar.
		/// </summary>
		void InkLayerComponent_NoteWindowResize(ExpansionRelativeLocation towards, int factor)
		{
			if (towards == ExpansionRelativeLocation.UP_LEFT)
			{
				InkLayerComponent_NoteWindowResize(ExpansionRelativeLocation.LEFT, factor);
				towards = ExpansionRelativeLocation.UP;
			}
			else if (towards == ExpansionRelativeLocation.UP_RIGHT)
			{
				InkLayerComponent_NoteWindowResize(ExpansionRelativeLocation.RIGHT, factor);
				towards = ExpansionRelativeLocation.UP;
			}
			else if (towards == ExpansionRelativeLocation.DOWN_LEFT)
			{
				InkLayerComponent_NoteWindowResize(ExpansionRelativeLocation.LEFT, factor);
				towards = ExpansionRelativeLocation.DOWN;
			}
			else if (towards == ExpansionRelativeLocation.DOWN_RIGHT)
			{
				InkLayerComponent_NoteWindowResize(ExpansionRelativeLocation.RIGHT, factor);
				towards = ExpansionRelativeLocation.DOWN;
			}

			const int stepwidth = 70;
			// The monitor is chosen from the window centre, and its pixel rectangle is divided by
			// the DPI factors to match Left and Top.
			Rect area = Monitor.GetMonitorRectPixels(new Point(Left+this.Width/2, Top+this.Height/2));
			MakeRectExcludeTopAndBottomTaskbar(ref area);
			Rect monitorWorkingArea = new Rect(area.Left / DPIUtils.DPIX, area.Top / DPIUtils.DPIY, area.Width / DPIUtils.DPIX, area.Height / DPIUtils.DPIY);
			double resized = 0;
			double thinStepWidth = stepwidth * factor;
			
			double left = Left;
			double top = Top;
			double width = this.Width;
			double height = this.Height;
			switch (towards)
			{
				// Growing left or up moves the edge out by one step, or only to the work-area edge
				// when less room is left. Example: Left 40, area left 0, factor 1 gives resized
				// 40, left 0 and width plus 40; Left 100 gives resized 70 and left 30.
				case ExpansionRelativeLocation.LEFT:
					if (Left - monitorWorkingArea.Left < thinStepWidth)
					{
						resized = Left - monitorWorkingArea.Left;
						left = monitorWorkingArea.Left;
						width += (int)resized;
					}
					else
					{
						resized = thinStepWidth;
						left -= resized;
						width += resized;
					}
					break;
				// Growing right or down leaves Left and Top alone; the room is what remains after
				// the frame and a 20-unit margin. When that room is zero or negative, resized is
				// too, so the size can shrink and the ink layer is not resized.
				case ExpansionRelativeLocation.RIGHT:
					if (monitorWorkingArea.Right - this.Left - NoteFrame.ActualWidth - 20 < thinStepWidth)
					{
						resized = monitorWorkingArea.Right - this.Left - NoteFrame.ActualWidth - 20;
					}
					else
					{
						resized = thinStepWidth;
					}
					width += resized;
					break;
				case ExpansionRelativeLocation.UP:
					if (Top - monitorWorkingArea.Top < thinStepWidth)
					{
						resized = Top - monitorWorkingArea.Top;
						top = monitorWorkingArea.Top;
						height += (int)resized;
					}
					else
					{
						resized = thinStepWidth;
						top -= resized;
						height += resized;
					}
					break;
				case ExpansionRelativeLocation.DOWN:
					if (monitorWorkingArea.Bottom - this.Top - NoteFrame.ActualHeight - 20 < thinStepWidth)
					{
						resized = monitorWorkingArea.Bottom - this.Top - NoteFrame.ActualHeight - 20;
					}
					else
					{
						resized = thinStepWidth;
					}
					height += resized;
					break;
			}
			// The size floor matches the resize grip's minimum; Left and Top are written after the
			// size.
			this.Width = width < 370 ? 370 : width;
			this.Height = height < 260 ? 260 : height;

			if (resized > 0)
			{
				InkLayerComponent.SetBoardAwareInkLayerSize(resized, towards);
			}

			Left = left;
			Top = top;

		}

		/// <summary>
		/// Shrinks rect by the taskbar found by its Shell_TrayWnd class, but only when the taskbar
		/// is visible, lies inside rect and spans its full width. If the taskbar shares the top
		/// edge, the rectangle is moved down and made shorter; if it shares the bottom edge, it is
		/// only made shorter. Side taskbars leave the rectangle unchanged.
		/// </summary>
		public static void MakeRectExcludeTopAndBottomTaskbar(ref Rect rect)
		{
			IntPtr hwndTask = NativeInteropMethods.FindWindow("Shell_TrayWnd", "");
			if (hwndTask != IntPtr.Zero && NativeInteropMethods.IsWindowVisible(hwndTask))
			{
				Rect taskbarRect = hwndTask.GetWindowRectEx();
				if (!(rect == Rect.Empty) && rect.Contains(taskbarRect) && rect.Left == taskbarRect.Left && rect.Right == taskbarRect.Right)
				{
					if (rect.Top ==  taskbarRect.Top)
					{
						//It's the top taskbar. So exclude it from rect.
						rect.Offset(0, taskbarRect.Height);
						rect.Height -= taskbarRect.Height;
					}
					else if (rect.Bottom == taskbarRect.Bottom)
					{
						//It's the bottom taskbar. So exclude it from rect.
						rect.Height -= taskbarRect.Height;
					}
				}
			}
		}

		/// <summary>
		/// Runs the same toolbar hit test as a global mouse-down, using the contact's screen
		/// position. If the contact's tool is the eAction tool and the window is not active, the
		/// note's handle is brought to the foreground. Exceptions are logged and not rethrown.
		/// </summary>
		void Note_ContactDown(int contactId, Point ptClient)
		{			
			try
			{
				PresentationSource source = PresentationSource.FromVisual(this);
				if (source != null)
				{
					Note_GlobalMouseDown(PointToScreen(ptClient));
					InkTool tool = GetToolForPointerId(contactId);
					if (tool != null && tool.ToolType == ToolType.eAction)
					{
						if (!IsActive)
						{
							IWindowTrackerHelpers helpers = new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers());
							helpers.SetAttachedWndToForegroundWindow(m_hWndNote);
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogException("ValneRo:Note_ContactDown", e);
			}
		}

		/// <summary>
		/// Hides the context menu when the click hits neither the toolbar nor its menu, and also
		/// when it lands on a ToolTypeButton while the menu is shown. A hit on the toolbar sets the
		/// flag passed to the ink layer, which then handles the click as a toolbar click.
		/// </summary>
		void Note_GlobalMouseDown(Point point)
		{
			bool bControlInkLayerGlobalMouseDown = false;

			if (toolBarControl.IsLoaded)
			{
				IInputElement elemFromPoint = toolBarControl.InputHitTest(toolBarControl.PointFromScreen(point));
				IInputElement elemInMenu = toolBarControl.MenuHitTest(point);
				
				if (elemFromPoint == null && elemInMenu == null)
				{
					toolBarControl.HideContextMenu();
				}
				
				if (elemFromPoint != null)
				{
					bControlInkLayerGlobalMouseDown = true;
					if (elemFromPoint is DependencyObject)
					{
						if (toolBarControl.IsContextMenuShown)
						{
							ToolTypeButton btnFromPoint = (ToolTypeButton)DraveZo.XAMLHelpers.FindParent<ToolTypeButton>(elemFromPoint as DependencyObject);
							if (btnFromPoint != null)
							{
								toolBarControl.HideContextMenu();
							}
						}
					}
				}
			}

			try
			{
				InkLayerComponent.GlobalMouseDown(point, bControlInkLayerGlobalMouseDown);
			}
			catch (Exception e)
			{
				Logger.LogException("ValneRo:Note_GlobalMouseDown", e);
				throw e;
			}
		}

		private void NoteWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			toolBarControl.HideContextMenu();
		}
		private void Note_NonToolBarClicked()
		{
			toolBarControl.HideContextMenu();
		}

		/// <summary>
		/// Builds the window rectangle in pixels and asks BoardInfo which boards it covers.
		/// BoardIDs is replaced when the flyout list is null, has another count or lacks one of the
		/// ids; an identical set is left alone.
		/// </summary>
		private void CheckBoardIds(bool initialCheck = false)
		{
			Rect note = new Rect(Left * DPIUtils.DPIX, Top * DPIUtils.DPIY, Width * DPIUtils.DPIX, Height * DPIUtils.DPIY);
			if (BoardInfo.GetInstance() == null)
			{
				return;
			}
			List<int> curNoteBoardIds = BoardInfo.GetInstance().WindowLocation(note);
			bool different = true;
			if (toolBarControl.FlyoutState.BoardIds == null ||
				curNoteBoardIds.Count != toolBarControl.FlyoutState.BoardIds.Count)
			{
				different = false;
			}
			else
			{
				foreach (int id in curNoteBoardIds)
				{
					if (!toolBarControl.FlyoutState.BoardIds.Contains(id))
					{
						different = false;
					}
				}
			}
			if (!different)
			{
				BoardIDs = curNoteBoardIds;
			}
			// Only when no board is covered or the overlay is already InActiveMouse or higher:
			// with a lower mode and no attached board the timer starts unless it is running; with
			// InActiveMouse or higher and a board attached, the timer stops and the mode becomes
			// Overlay.
			if(curNoteBoardIds.Count == 0 || toolBarControl.OverlayMode >= OverlayMode.InActiveMouse)
	 		{
	 			if(toolBarControl.OverlayMode<OverlayMode.InActiveMouse &&
					!BoardInfo.GetInstance().HasAttachedBoard())
	 			{
	 				// setting not in inactive mouse.
					// but no boards attached
	 				if(!timer.IsEnabled)//Don't try more than once
	 				{
	 					timer.Start();
	 				}
	 			}
	 			else if(toolBarControl.OverlayMode>=OverlayMode.InActiveMouse && BoardInfo.GetInstance().HasAttachedBoard())
	 			{
	 				//inactive mode and also boards are attached
	 				//this happens because the note was created possibly when no boards are attached, so may have intialized to Overlay
	 				//Boards are now attached so disable this behavior
	 				if(timer.IsEnabled)
	 				{
	 					timer.Stop();
	 				}

	 				toolBarControl.OverlayMode = OverlayMode.Overlay;
	 			}

	 		}

		}

		public void SetOverlayMode(OverlayMode mode)
		{
			toolBarControl.OverlayMode = mode;
		}

		/// <summary>
		/// Stopping first makes the timer fire once per start. Afterwards an attached board selects
		/// Overlay and no board selects InActiveMouse.
		/// </summary>
		void timer_Tick(object sender, EventArgs e)
		{
			timer.Stop();

			if (BoardInfo.GetInstance() != null && BoardInfo.GetInstance().HasAttachedBoard())
			{
				//this usually happens at initializing, this note window may have 0 attached boards
				//by the time it's initialized.
				toolBarControl.OverlayMode = OverlayMode.Overlay;
			}
			else
			{
				toolBarControl.OverlayMode = OverlayMode.InActiveMouse;

			}
		}

		/// <summary>
		/// Called from tool bar, this events handler is used for lifting globle OverlayMode.
		/// </summary>
		/// <param name="newMode"></param>
		private void ToolBarMenu_VelleVioActivatedChanged(OverlayMode newMode, bool bSaveValue = true, bool animate = true, bool applyToAllOverlays = false)
		{
			m_helper.SetAllOverlayModes(newMode);
		}

		private void NoteWindow_Closing(object sender, CancelEventArgs e)
		{
			toolBarControl.HideContextMenu();
		}

		/// <summary>
		/// Undoes the constructor's setup: unregisters the consumer, detaches the handlers added in
		/// the constructor and by ConnectExitButton, then closes the presenter and shuts down the
		/// toolbar and ink layer. The presenter is set to null here, so it must not be used after
		/// the window closes.
		/// </summary>
		private void NoteWindow_Closed(object sender, EventArgs e)
		{
			m_helper.GetSBSDKConnector().UnregisterConsumer(_consumer);

			if (_exitHandler != null)
			{
				m_ToolBarPresenter.ExitAppAsked -= _exitHandler;
				_exitHandler = null;
			}

			textBoxNote.PreviewMouseDown -= InkLayerComponent.UserControl_PreviewMouseDown;
			InkLayerComponent.SendMouseLeftClickRequired -= InkLayerComponent_SendMouseLeftClickRequired;
			InkLayerComponent.BoardAwareInkLayerResizeNeeded -= InkLayerComponent_NoteWindowResize;
			InkLayerComponent.Loaded -= InkLayerComponent_SBAwareInkLayerLoaded;
			InkLayerComponent.NonToolBarClicked -= Note_NonToolBarClicked;
			MouseHook.GlobalMouseDown -= Note_GlobalMouseDown;
			m_helper.BoardNumberChanged -= OverlayHelper_BoardNumberChanged;
			m_helper.OnToolChange -= note_OnToolChange;
			m_helper.CalligraphicInkChanged -= OverlayHelper_CalligraphicInkChanged;

            toolBarControl.VelleVioActivatedChanged -= ToolBarMenu_VelleVioActivatedChanged;
            timer.Tick -= timer_Tick;
			toolBarControl.MenuPanelInfo = null;
			_transparencyControlPanel.TransparencyValueChanged -= _transparencyControlPanel_TransparencyValueChanged;
			_transparencyControlPanel = null;

			m_ToolBarPresenter.Close();
			m_ToolBarPresenter = null;
			toolBarControl.Shutdown();
			InkLayerComponent.Shutdown();
		}

		#region PreferenceWindow can notify settings to ValneRo
		/// <summary>
		/// ValneRo can be notified any settings through this function
		/// </summary>
		/// <param name="setting"></param>
		/// <param name="o"></param>
		public void UpdateSetting(string setting, object o)
		{
            // Settings are ignored until the window is loaded.
            if(setting != null && this.IsLoaded)
            {
                if (setting == "DropShadows")
                {
					// A missing value or any nonzero int turns shadows on; an int zero turns them
					// off and removes the ink layer effect.
					bool created = (o == null) || (o is int && (int)o != 0);
					if (created)
                    {
                        CreateDropShadowForInk();
                    }
                    else
                    {
                        InkLayerComponent.Effect = null;
                    }
                }

                if (setting == "DetailedInkThickness")
                {
                    if (toolBarControl != null)
                    {
						// Only a missing value or an int zero turn detailed thickness off; any
						// other value, including a non-int, turns it on.
						bool bDetailedInkThickness = true;
						if (o == null)
						{
							bDetailedInkThickness = false;
						}
						else if (o is int && (int)o == 0)
						{
							bDetailedInkThickness = false;
						}
						toolBarControl.DetailedInkThickness  = bDetailedInkThickness;
                    }
                }
				else if (setting == "MiniToolbar")
				{
					if (toolBarControl != null)
					{
						if (o != null && o is int)
						{
							// Only an int of exactly 1 enables mini-toolbar mode; anything else
							// disables it.
							toolBarControl.MiniToolbarMode = (int)o == 1 ? true : false;
						}
						else
						{
							toolBarControl.MiniToolbarMode = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// When drop shadow special setting is created, need create drop shadow on each strokes.
		/// </summary>
		private void CreateDropShadowForInk()
		{
			// Adds a gray shadow of opacity 0.6 and depth 3 once; if an effect is already set it
			// is kept.
			if (InkLayerComponent.Effect == null)
			{
				DropShadowEffect shadow = new DropShadowEffect();
				shadow.Color = Colors.Gray;
				shadow.Opacity = 0.6;
				shadow.ShadowDepth = 3;
				this.InkLayerComponent.Effect = shadow;
			}
		}
		#endregion

		private void NoteWindow_LocationChanged(object sender, EventArgs e)
		{
			CheckBoardIds();
			UpdatePositionAndSize();
		}

		private void UpdatePositionAndSize()
		{
			// The toolbar receives the window rectangle in screen pixels, scaled by the DPI
			// factors.
			toolBarControl.AttachedWindowRect = new Rect(new Point(Left * DPIUtils.DPIX, Top * DPIUtils.DPIY), new System.Windows.Size(Width * DPIUtils.DPIX, Height * DPIUtils.DPIY));
		}


		public void MenuActionRequest(string requestType, params object[] args)
		{
			switch (requestType)
			{
				// Clears all ink from the ink layer.
				case "clearall":
				{
					InkLayerComponent.ClearAll();
					break;
				}

				// Stores the override for later tools; tools already in the slots keep their flag
				// until replaced. args[0] is cast to bool.
				case "setcalligraphic":
				{
					if (args.Length > 0)
					{
						_calligraphicOverride = (bool) args[0];
					}
					break;
				}
			}
		}

		// Get the input type of the instance of boardnum that most recently signalled an input and return it
		private InputType GetLatestInputType(int boardNum)
		{
			// Picks the input type whose assigned tool has the latest CreationTimestamp, checking
			// pen, finger, mouse, then the second pen. A tie keeps the earlier one. Example: pen
			// 10, finger 12 and mouse 11 give HIDFinger. If the helper returns no tools the result
			// is Unknown.
			InputType inputType = InputType.Unknown;
			InkTool penTool, fingerTool, mouseTool, eraserTool;
			InkTool latestTool = null;
			if (m_helper.GetAssignedToolsForBoard(boardNum, out penTool, out fingerTool, out mouseTool, out eraserTool))
			{
				if (penTool != null)
				{
					latestTool = penTool;
					inputType = InputType.HIDPen;
				}
				if (fingerTool != null)
				{
					if (latestTool == null ||
						(latestTool != null && fingerTool.CreationTimestamp > latestTool.CreationTimestamp))
					{
						latestTool = fingerTool;
						inputType = InputType.HIDFinger;
					}
				}

				if (mouseTool != null)
				{
					if (latestTool == null ||
						(latestTool != null && mouseTool.CreationTimestamp > latestTool.CreationTimestamp))
					{
						latestTool = mouseTool;
						inputType = InputType.Mouse;
					}
				}

				if (BoardInfo.GetInstance().SupportsPenId(boardNum))
				{
					InkTool secondPenTool = null;
					if (m_helper.GetSecondPenTool(boardNum, out secondPenTool))
					{
						if (latestTool == null ||
							(latestTool != null && secondPenTool != null && secondPenTool.CreationTimestamp > latestTool.CreationTimestamp))
						{
							latestTool = secondPenTool;
							inputType = InputType.PenID;
						}
					}
				}

			}
			return inputType;
		}

		/// <summary>
		/// True when the list is null or BoardInfo reports no non-HID board among the listed ids.
		/// </summary>
		private bool NoBoardsOrHIDOnly(BoardInfo boardInfo = null)
		{
			BoardInfo info = boardInfo != null ? boardInfo : BoardInfo.GetInstance();
			return _boardIds == null || !HIDHelper.HasNonHIDAttachedBoard(info, _boardIds);
		}

		/// <summary>
		/// Pointer id -5 is the mouse. With no non-HID boards the HID device type selects a slot,
		/// HIDEraser gets the default eraser and Unknown asks the helper. Otherwise an id between 1
		/// and MAX_BOARD_NUM - 1 is treated as a board id and uses that board's latest input type.
		/// </summary>
		public InkTool GetToolForPointerId(int pointerId)
		{
			
			InkTool activeTool = null;

			//Hard-code the mouse tool id
			if (pointerId == -5 && MouseAssignedTool != null)
			{
				activeTool = MouseAssignedTool;
			}
			else
			{
				if (NoBoardsOrHIDOnly())
				{
					InputType inputType = SBSDKContactTypeHelper.GetInstance().InputTypeForHIDDeviceId(pointerId);
					switch (inputType)
					{
						case InputType.Mouse:
							activeTool = MouseAssignedTool;
							break;
						case InputType.HIDFinger:
							activeTool = HIDFingerAssignedTool;
							break;
						case InputType.HIDPen:
							activeTool = HIDPenAssignedTool;
							break;
						case InputType.HIDEraser:
							activeTool = InkTool.DefaultEraserTool;
							break;
						case InputType.Unknown:
							activeTool = m_helper.GetToolForPointerId(pointerId);
							break;
					}
				}
				else
				{
					//If a board is attached, check if the pointer came from a board and use it's latest stylus
					if (pointerId > 0 && pointerId < Constants.MAX_BOARD_NUM)
					{
						activeTool = m_helper.GetToolForBoardId(pointerId, GetLatestInputType(pointerId));
					}
					else
					{
						activeTool = m_helper.GetToolForPointerId(pointerId);
					}
				}
			}

			// The tool is cloned before the override is applied, so the stored slot tool or the
			// helper's tool is not changed.
			if (activeTool != null && _calligraphicOverride.HasValue)
			{
				activeTool = activeTool.Clone();
				activeTool.CalligraphicInk = _calligraphicOverride.Value;
			}

			return activeTool;
		}

		// Set the tool to be used for upcoming SBSDKMessage instances. Note that the
		// pen color is passed seperately because only a member in the PenColor enum can
		// be assigned to the tool color parameter
		public void SetSBSDKTool(InputType inputType, ToolType tool, int width = 0, PenColor color = PenColor.NoColor,
			bool isHighlighter = false)
		{
			// On HID-only or empty board sets the tool is built here and stored in the slot for
			// the input type; other types store nothing. Otherwise the request goes to the helper.
			if (OnHIDOnlyBoards())
			{
				InkTool newTool = new InkTool();

				// The toolbar marks a highlighter as a pen with isHighlighter set, so the type is
				// changed before the switch.
				if (tool == ToolType.ePen && isHighlighter)
				{
					tool = ToolType.eHighlighter;
				}

				if (_calligraphicOverride.HasValue)
				{
					newTool.CalligraphicInk = _calligraphicOverride.Value;
				}

				// A tool type with no case leaves a default InkTool.
				switch (tool)
				{
					case ToolType.eAction:
						newTool.SetSelectionTool();
						break;

					case ToolType.ePen:
						newTool.SetPenTool(color.GetInkToolColorFromPenColor(), width, m_bDefaultCalligraphic);
						break;

					case ToolType.eHighlighter:
						newTool.SetHighlighterTool(color.GetInkToolColorFromPenColor());
						break;

					case ToolType.eEraser:
						newTool.SetEraserTool(width.GetInkToolEraserSizeFromSB());
						break;
				}

				if (inputType == InputType.Mouse)
				{
					MouseAssignedTool = newTool;
				}
				else if (inputType == InputType.HIDFinger)
				{
					HIDFingerAssignedTool = newTool;
				}
				else if (inputType == InputType.HIDPen)
				{
					HIDPenAssignedTool = newTool;
				}
			}
			else
			{
				m_helper.SetSBSDKTool(inputType, tool, width, color, isHighlighter);
			}
		}

		// Set the tool to be used for upcoming SBSDKMessage instances. Note that the
		// pen color is passed seperately because only a member in the PenColor enum can
		// be assigned to the tool color parameter
		public void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int pointerID = -1, int width = 0, PenColor color = PenColor.NoColor,
			bool isHighlighter = false)
		{
			// non-hid, or non-hid & hid enabled
			BoardInfo boardInfo = BoardInfo.GetInstance();

			// Mouse input on a board that accepts more than the mouse always gets a local mouse
			// tool; HID-only boards go through SetSBSDKTool, which ignores the board; all other
			// cases go to the helper.
			if (inputType == InputType.Mouse && boardInfo != null && !boardInfo.IsBoardOnlySupportMouse(boardNum))
			{
				InkTool newTool = new InkTool();
				if (tool == ToolType.ePen && isHighlighter)
				{
					//The toolbar sets isHighlighter, not the tool type.
					tool = ToolType.eHighlighter;
				}

				if (_calligraphicOverride.HasValue)
				{
					newTool.CalligraphicInk = _calligraphicOverride.Value;
				}

				switch (tool)
				{
					case ToolType.eAction:
						newTool.SetSelectionTool();
						break;

					case ToolType.ePen:
						//New Pen Tool
						newTool.SetPenTool(color.GetInkToolColorFromPenColor(), width, m_bDefaultCalligraphic);
						break;

					case ToolType.eHighlighter:
						newTool.SetHighlighterTool(color.GetInkToolColorFromPenColor());
						break;

					case ToolType.eEraser:
						newTool.SetEraserTool(width.GetInkToolEraserSizeFromSB());
						break;
				}
				MouseAssignedTool = newTool;
			}
			else if (boardInfo != null && boardInfo.IsHIDModeOnly(boardNum))
			{
				//hid modes are global. ignore the board Id.
				SetSBSDKTool(inputType, tool, width, color, isHighlighter);
			}
			else
			{
				m_helper.SetSBSDKToolEx(boardNum, inputType, tool, pointerID, width, color, isHighlighter);
			}
		}

		/// <summary>
		/// Infers input type from the pointerId of a message and sets the corresponding tool
		/// </summary>
		/// <param name="pointerId"></param>
		/// <param name="tool"></param>
		/// <param name="width"></param>
		/// <param name="color"></param>
		/// <param name="isHighlighter"></param>
		public void SetToolForInputStream(int pointerId, ToolType tool, int width = 0, PenColor color = PenColor.NoColor,
			bool isHighlighter = false)
		{
			if (m_helper != null)
			{
				// Pointer -5 is the mouse; other ids are looked up as HID devices. Unknown ids are
				// resolved to a board, whose most recent input type chooses the slot.
				InputType inputType = pointerId == -5 ? InputType.Mouse : SBSDKContactTypeHelper.GetInstance().InputTypeForHIDDeviceId(pointerId);
				if (inputType == InputType.Unknown)
				{
					int boardId = m_helper.GetSBSDKConnector().GetBoardIdFromPointerId(pointerId);
					inputType = GetLatestInputType(boardId);
					SetSBSDKToolEx(boardId, inputType, tool, pointerID: pointerId, width: width, color: color, isHighlighter: isHighlighter);
				}
				else
				{
					SetSBSDKTool(inputType, tool, width, color, isHighlighter);
				}
			}
		}

		private void NoteWindow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			UpdatePositionAndSize();
		}

		/// <summary>
		/// Reads the stored opacity as an int percent, 100 when absent or not an int; 75 becomes
		/// 0.75.
		/// </summary>
		private double GetDefaultNoteOpacity(IRegistry reg = null)
		{
			int transparency = 100; //opaque
            object o = Settings.GetSettingValue("SMART Note", "Opacity", reg);
			if (o != null && o is int)
			{
				transparency = (int)o;
			}

			return transparency / 100.0;
		}

		/// <summary>
		/// Input is sent only while a helper is set; otherwise the call does nothing.
		/// </summary>
		public void SendTextInput(string s)
		{
			if (m_helper != null)
			{
				m_helper.GetPrivilegedAccessClient().SendTextInput(s);
			}
		}

		/// <summary>
		/// Screen-point overloads for Drawing and WPF points both pass through to the privileged
		/// access client when a helper is set.
		/// </summary>
		public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen)
		{
			if (m_helper != null)
			{
				m_helper.GetPrivilegedAccessClient().SendMouseInput(flags, ptScreen);
			}
		}

		public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen)
		{
			if (m_helper != null)
			{
				m_helper.GetPrivilegedAccessClient().SendMouseInput(flags, ptScreen);
			}
		}
	}
}
