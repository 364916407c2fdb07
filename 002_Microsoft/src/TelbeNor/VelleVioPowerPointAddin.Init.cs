using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Microsoft.Office.Interop.PowerPoint;
using DraveZo;
using TorneNex;
using VelleVio.PPTToolbar;
using MouseHook = ObtaDor.MouseHook;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VelleVio.Tests")]

namespace TelbeNor
{
	public sealed partial class VelleVioPowerPointAddin
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		private static extern bool SetDllDirectory(string lpPathName);
		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		[DllImport("user32.dll")]
		private static extern IntPtr GetParent(IntPtr hWnd);

		private delegate void UpdateXMLAnnotationHandlerDelegate(int hWnd);
		private delegate void UpdateAttachedWindowBoardListDelegate(SBSDKUtilities.XmlAnnotWindowHandler handler);
		private delegate void ExecuteMSOHandler(string cmd);

		// Half the width of the default (medium) board eraser.
		private const int EraserRadius = 20;
		private const int DefaultMonitorForClientWindowsTimeoutFast = 1000;
		private const int DefaultMonitorForClientWindowsTimeoutSlow = 3000;

		private bool bIsXP, bIsOffice2003, bIsOffice2007, bIsOffice2010;
		private static bool bIsOffice2013;
		private bool m_bApplicationIsActivated, m_bNotifiedAboutActivation, m_bWantGestures;
		private bool bCheckForInkToolMenu, bMonitoringClientWindows, bPopUpMsgShownXP;
		private float dpiX = 1.0f, dpiY = 1.0f;
		private int m_hWnd, m_hWndActive = -1, m_lastSlideDetected, _VelleVioShapeID;
		private int monitorForClientWindowsTimeout = DefaultMonitorForClientWindowsTimeoutSlow;
		private PPTToolbarMode _defaultMode;

		private SBSDKUtilities.SBSDKHelper connector, tempConnector;
		private VelleVioClient commsClient;
		private IVelleVioClientEx commsClientEx;
		private ToolSelector selector;
		private MouseHook _hook;
		private System.Windows.Forms.Timer _timer;
		private System.Windows.Threading.DispatcherTimer _contextMenuAndPenTypeTimer;
		private SBSDKUtilities.ReducedFunctionalityPrompt m_reducedFnPromptPresentation;
		private LastContactData _timerData = new LastContactData();

		// Each worker sets its event when it is not running; StopWorkerThreads waits for all three.
		private ManualResetEvent _evWaitForBoard = new ManualResetEvent(true);
		private ManualResetEvent _evMonitorWindows = new ManualResetEvent(true);
		private ManualResetEvent _evTimerThread = new ManualResetEvent(true);
		private ManualResetEvent _evStopWorkerThreads = new ManualResetEvent(false);
		private ManualResetEvent _evForceRemoveOverlay = new ManualResetEvent(false);

		private Dictionary<IntPtr, PresentationData> _presentationData;
		private List<PresentationState> _presentations = new List<PresentationState>();
		private object _windowHandlersSyncRoot = new object();
		private Dictionary<int, SBSDKUtilities.XmlAnnotWindowHandler> _windowHandlers = new Dictionary<int, SBSDKUtilities.XmlAnnotWindowHandler>();
		private Dictionary<int, bool> windowHasDisabledDocument = new Dictionary<int, bool>();
		private List<int> pendingXMLAnnotHandlers = new List<int>();

		/// <summary>
		/// Runs once a board is attached: joins VelleVio, mirrors the board's tools into PowerPoint
		/// and follows PowerPoint's presentations and shows.
		/// </summary>
		private void Init()
		{
			m_bApplicationIsActivated = SBSDKUtilities.ActivationHelper.IsOfficeActivated();
			object o = Settings.GetSettingValue(null, "PowerPointToolbarMode");
			_defaultMode = (o != null && o is int) ? (PPTToolbarMode)(int)o : PPTToolbarMode.ShowToolbar;
			o = Settings.GetSettingValue(null, "PPTPopUpMsgXP");
			bPopUpMsgShownXP = (o != null && o is int && (int)o == 1);

			selector = new ToolSelector(Application);
			selector.MSOHandler = this;
			selector.ShowChooseColorBubble += ShowChooseColorBubble;

			Application.WindowActivate += VelleVioPowerPointAddin_WindowActivate;
			Application.AfterNewPresentation += Application_AfterNewPresentation;
			Application.AfterPresentationOpen += Application_AfterPresentationOpen;
			Application.PresentationSave += Application_PresentationSave;
			Application.PresentationClose += Application_PresentationClose;
			Application.SlideShowBegin += Application_SlideShowBegin;
			Application.SlideShowEnd += Application_SlideShowEnd;

			commsClient = new VelleVioClient("VALIDKEY");
			commsClientEx = commsClient.GetVelleVioClientEx();
			commsClientEx.Message += commsClient_Message;
			// Reports the current state at once: connected starts watching PowerPoint's windows.
			commsClient.ConnectionStatusChange += OnCommsConnectionStateChange;
		}

		/// <summary>
		/// The slide-show toolbar's requests. Page numbers from the toolbar count from 0.
		/// </summary>
		private void tbw_ActionRequested(PresentationState state, string requestType, params object[] args)
		{
			try
			{
				switch (requestType)
				{
					case ToolBarWindow.ActionEndShow:
						state.SlideShowWindow.View.Exit();
						break;
					case ToolBarWindow.ActionGotoPage:
						ActivateSlideShow(state, true);
						state.SlideShowWindow.View.GotoSlide((int)args[0] + 1);
						state.Visuals.TBW.RefreshData(true);
						break;
					case ToolBarWindow.ActionBlankSlide:
						int clickIndex;
						int slideIndex = state.GetCurrentSlideIndex(out clickIndex) + 1;
						state.Presentation.Slides.Add(slideIndex, PpSlideLayout.ppLayoutBlank);
						ActivateSlideShow(state, true);
						state.SlideShowWindow.View.GotoSlide(slideIndex);
						state.Visuals.TBW.RefreshData(true);
						break;
					case ToolBarWindow.ActionInkMenuAtPoint:
						// processTimerTick opens the ink entry once PowerPoint's menu is up.
						bCheckForInkToolMenu = true;
						goto case ToolBarWindow.ActionRightClickAtPoint;
					case ToolBarWindow.ActionRightClickAtPoint:
						state.Drawing.PPTMenuClicked = true;
						ActivateSlideShow(state);
						SendInputUtils.DoSendRightClick((Point)args[0]);
						break;
					case ToolBarWindow.ActionClearInk:
						state.Visuals.ClearInk();
						break;
					case ToolBarWindow.ActionSlideShowTerminated:
						Application_SlideShowEnd(state.Presentation);
						break;
				}
			}
			catch (Exception ex)
			{
				Logger.LogException("VelleVioPowerPointAddin:tbw_ActionRequested", ex);
			}
		}
	}
}
