using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Accessibility;
using DraveZo;
using TorneNex;
using VellaNia;
using VelleVio.PPTToolbar;
using Point = System.Windows.Point;
using MouseHook = ObtaDor.MouseHook;
using Rectangle = System.Drawing.Rectangle;
using dllimport = System.Runtime.InteropServices.DllImportAttribute;
using VisObj = Microsoft.Office.Interop.PowerPoint.Shape;
using OWnd = Microsoft.Office.Interop.PowerPoint.DocumentWindow;
using OWnds = Microsoft.Office.Interop.PowerPoint.DocumentWindows;
using OPres = Microsoft.Office.Interop.PowerPoint.Presentation;
using OPress = Microsoft.Office.Interop.PowerPoint.Presentations;
using OSlide = Microsoft.Office.Interop.PowerPoint.Slide;
using OSlides = Microsoft.Office.Interop.PowerPoint.Slides;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System.Security.Permissions;

namespace TelbeNor
{
	[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    [StartupObject(0)]
    public sealed partial class VelleVioPowerPointAddin : Microsoft.Office.Tools.AddInBase, SBSDKUtilities.IMSOHandler
    {
		private class PresentationData
		{
			public bool AlreadyWarnedPresentation;
			public List<int> HWNDs;

			public PresentationData()
			{
				AlreadyWarnedPresentation = false;
				HWNDs = new List<int>();
			}
		}

		private class MDISearchData
		{
			public string presentationTitle;
			public IntPtr hWndFound;

			public MDISearchData()
			{
			}
		}
		private void ThisAddIn_Startup(object sender, System.EventArgs e)
		{
			Trace.AutoFlush = true;
			Logger.Init("PowerPoint", null);
			Logger.Log(LogLevel.LOG_LEVEL_INFO,"VelleVioPowerPointAddin:ThisAddIn_Startup", "PowerPoint");
			LoaderUtils.Init();
			bIsXP = SBSDKUtilities.SBSDKHelper.IsWindowsXP();
			string sVersion = Application.Version;
			bIsOffice2003 = (sVersion != null && sVersion.StartsWith("11.0"));
			bIsOffice2007 = (sVersion != null && sVersion.StartsWith("12.0"));
			bIsOffice2010 = (sVersion != null && sVersion.StartsWith("14.0"));
			bIsOffice2013 = (sVersion != null && sVersion.StartsWith("15.0"));
			_presentationData = new Dictionary<IntPtr, PresentationData>();
			string installPath = TellaLin.GetInstallPath();
			SetDllDirectory(installPath);
			LocalizationUtils.GetInstance();
			SetDllDirectory(null);
			_timer = new System.Windows.Forms.Timer();
			_timer.Interval = 200;	//Using a timer to detect the new window size of the slideshow...
			_timer.Tick += new EventHandler(_timer_Tick);
			_timer.Stop();
			Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:ThisAddIn_Startup", "Launching the add-in from {0}", installPath);
			Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:ThisAddIn_Startup", "Start-up info: isXP? {0}, isOffice2007? {1}", bIsXP.ToString(), bIsOffice2007.ToString());
			connector = new SBSDKUtilities.SBSDKHelper();
			if (!connector.Init())
			{
				Logger.Log(LogLevel.LOG_LEVEL_ERROR,"VelleVioPowerPointAddin:ThisAddIn_Startup", "Failed to initialize the VelleVioConnector, exiting");
				return;
			}
			new System.Windows.Interop.WindowInteropHelper(connector).EnsureHandle();
			DPIUtils.Init();
			PowerPointGeometry.Init(DPIUtils.DPIX, DPIUtils.DPIY);
			dpiX = PowerPointGeometry.dpiX;
			dpiY = PowerPointGeometry.dpiY;
			if (!connector.HasAttachedBoard())
			{
				Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:ThisAddIn_Startup", "No attached board detected, waiting until one is detected");
				tempConnector = connector;
				connector = null;
				_evWaitForBoard.Reset();
				SBSDKUtilities.SBSDKHelper.StartSTAThread(waitForBoard, _evWaitForBoard);

			}
			else
			{
				try
				{
					Init();
				}
				catch(Exception ex)
				{
					Logger.LogException("VelleVioPowerPointAddin:ThisAddIn_Startup:Init", ex);
				}
			}
		}

		private void waitForBoard(object obj)
		{
			while (true)
			{
				try
				{
					if (tempConnector.HasAttachedBoard())
					{
						Logger.Log(LogLevel.LOG_LEVEL_INFO, "VelleVioPowerPointAddin:waitForBoard", "Board attached, initializing");
						connector = tempConnector;
						connector.Dispatcher.BeginInvoke(new Action(Init));
						break;
					}
					else if (_evStopWorkerThreads.WaitOne(1000))
					{
						connector = tempConnector;
						tempConnector = null;
						break;
					}
				}
				catch (Exception)
				{
					// can happen when the connector was destroyed at the end
				}
			}
			ManualResetEvent ev = obj as ManualResetEvent;
			ev.Set();
		}
		private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
		{
			try
			{
				lock (_windowHandlersSyncRoot)
				{
					foreach(var handler in _windowHandlers)
					{
						if (handler.Value.InkOverlayEx != null)
						{
							handler.Value.InkOverlayEx.SendOverlayMessage("addinshuttingdown");
						}
						handler.Value.Disconnect();
					}
					_windowHandlers.Clear();
				}
				Logger.Log(LogLevel.LOG_LEVEL_INFO, "VelleVioPowerPointAddin:ThisAddIn_Shutdown", "PowerPoint");
				StopWorkerThreads();
				lock (_presentations)
				{
					foreach (var state in _presentations)
					{
						state.Reset();
						if (state.Visuals != null && state.Visuals.TBW != null)
						{
							state.Visuals.TBW.Close();
						}
					}
					_presentations.Clear();
				}
				if (_hook != null && !bIsOffice2007)
				{
					MouseHook.GlobalMouseUp -= MouseHook_GlobalMouseUp;
					_hook.UnsubscribeFromGlobalMouseEvents();
					_hook = null;
				}
				if (commsClientEx != null && commsClient != null)
				{
					commsClientEx.Message -= commsClient_Message;
					commsClient.ConnectionStatusChange -= OnCommsConnectionStateChange;
					commsClient.Shutdown();
				}
				if (connector != null)
				{
					SetDllDirectory(null);
					connector.DisConnectProxy();
					connector.Dispatcher.InvokeShutdown();
					connector = null;
				}
			}
			catch (Exception ex)
			{
				Logger.LogException("VelleVioPowerPointAddin:ThisAddIn_Shutdown", ex);
			}

		}

		private void StopWorkerThreads()
		{
			_evStopWorkerThreads.Set();
			List<ManualResetEvent> evWorkers = new List<ManualResetEvent>();
			evWorkers.Add(_evWaitForBoard);
			evWorkers.Add(_evMonitorWindows);
			evWorkers.Add(_evTimerThread);
			int nbTries = 6;
			while(nbTries > 0)
			{
				bool bAllWorkersStopped = true;
				foreach (ManualResetEvent ev in evWorkers)
				{
					if (!ev.WaitOne(0))
					{
						bAllWorkersStopped = false;
					}
				}
				if (bAllWorkersStopped)
				{
					break;
				}
				--nbTries;
				Thread.Sleep(500);
			}
		}
		private void VelleVioPowerPointAddin_WindowActivate(OPres Pres, OWnd Wn)
		{
			m_hWndActive = Wn.HWND;
		}

		private void Application_PresentationSave(OPres Pres)
		{
			UpdatePresentationData(Pres);
			InvokeMonitorForClientWindows();
			SetDocumentImpairedState(Pres);
			WarnAboutReducedFunctionality(Pres);
		}
		private void ShowChooseColorBubble(bool bEraser)
		{
			if (bIsXP)
			{
				return;
			}
			lock (_windowHandlersSyncRoot)
			{
				foreach (var handler in _windowHandlers)
				{
					int hWnd = handler.Key;
					if (!windowHasDisabledDocument.ContainsKey(hWnd) ||
						!windowHasDisabledDocument[hWnd])
					{
						if (handler.Value.InkOverlayEx != null)
						{
							if (!bEraser)
							{
								handler.Value.InkOverlayEx.SendOverlayMessage("showchoosecolorbubble");
							}
							else
							{
								handler.Value.InkOverlayEx.SendOverlayMessage("showeraserbubble");
							}
						}
					}
				}
			}
		}

		private void Application_AfterNewPresentation(OPres Pres)
		{
			PopulatePresentationData(Pres);
			InvokeMonitorForClientWindows();
			SetDocumentImpairedState(Pres);
			WarnAboutReducedFunctionality(Pres);
		}

		private void PopulatePresentationData(OPres Pres)
		{
			if (bIsOffice2010 || bIsOffice2013)
			{
				object o = Settings.GetSettingValue(null, "PPTUsePresenterMode");
				bool bUsePresenterMode = ( o != null && o is int && (int)o == 1 );
				if (bUsePresenterMode)
					Pres.SlideShowSettings.ShowPresenterView = Microsoft.Office.Core.MsoTriState.msoTrue;
				else
					Pres.SlideShowSettings.ShowPresenterView = Microsoft.Office.Core.MsoTriState.msoFalse;
			}
			_presentationData[Marshal.GetIUnknownForObject(Pres)] = new PresentationData();
			UpdatePresentationData(Pres);
		}

		private void UpdatePresentationData(OPres Pres)
		{
			IntPtr pUnk = Marshal.GetIUnknownForObject(Pres);
			if (_presentationData.ContainsKey(pUnk))
			{
				_presentationData[pUnk].HWNDs.Clear();
				foreach (OWnd w in Pres.Windows)
				{
					_presentationData[pUnk].HWNDs.Add(w.HWND);
				}
			}
			Marshal.Release(pUnk);
		}
		
		private void WarnAboutReducedFunctionality(OPres Pres)
		{
			Rect rcParent = Rect.Empty;
			PresentationData presData = null;

			if (_presentationData.TryGetValue(Marshal.GetIUnknownForObject(Pres), out presData))
			{
				if (m_hWndActive != -1 &&
					NativeInteropMethods.IsWindow(new IntPtr(m_hWndActive)) &&
					presData.HWNDs.Contains(m_hWndActive))
				{
					rcParent = NativeInteropHelpers.GetWindowRectEx(new IntPtr(m_hWndActive));
				}
				else
				{
					// the window of the presentation might not be ActiveWindow
					if (presData.HWNDs.Count == 0)
					{
						return;
					}
					rcParent = NativeInteropHelpers.GetWindowRectEx(new IntPtr(presData.HWNDs.First()));
				}
				SBSDKUtilities.ReducedFunctionalityDialog.ProblemType problemType = GetProblemTypeForSlideShow(Pres);
				if (problemType == SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.PRESENTATION_IS_MARKED_WITHOUT_INK &&
					Pres.Slides.Count > 0)
				{
					ShowReducedFunctionalityPrompt(rcParent, problemType);
				}
				else if (problemType == SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.PRESENTATION_IS_MARKED_AS_FINAL)
				{
					ShowReducedFunctionalityPrompt(rcParent, problemType);
				}
			}
		}

		private void SetDocumentImpairedState(OPres Pres)
		{
			if (Pres != null)
			{
				foreach (OWnd w in Pres.Windows)
				{
					List<int> hwndList = FindWindowsWithCaption(w.Caption);
					foreach (int hWnd in hwndList)
					{
						int hWndParent = GetTopLevelParent(new IntPtr(hWnd));
						windowHasDisabledDocument[hWndParent] = IsPresentationImpaired(Pres);
						if (connector != null)
						{
							connector.Dispatcher.BeginInvoke(
								new UpdateXMLAnnotationHandlerDelegate(UpdateXMLAnnotHandler), 
								new object[]{hWndParent});
						}
					}
				}
			}
		}

		private SBSDKUtilities.ReducedFunctionalityDialog.ProblemType GetProblemTypeForSlideShow(OPres Pres)
		{
			SBSDKUtilities.ReducedFunctionalityDialog.ProblemType problemType = SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.NONE;
			try
			{
				if (Pres.Slides.Count == 0)
				{
					return problemType;
				}
				if (Pres.ReadOnly == MsoTriState.msoTrue)
				{
					return SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.PRESENTATION_IS_MARKED_AS_READ_ONLY;
				}
				else if (Pres.Final)
				{
					return SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.PRESENTATION_IS_MARKED_AS_FINAL;
				}
			}
			catch (COMException)
			{
				// Set final on a PPT file not written to disk
			}
			if (bIsXP || bIsOffice2003)
			{
				problemType = SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.SLIDE_SHOW_IS_GREYED_OUT_ON_XP;
			}
			else
			{
				string CMD = bIsOffice2007 ? "InkFeltTipPen" : "InkBallpointPen";
				bool bUseInk = Application.CommandBars.GetEnabledMso(CMD);
				if (!bUseInk)
				{
					problemType = SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.PRESENTATION_IS_MARKED_WITHOUT_INK;
				}
			}
			return problemType;
		}

		private bool IsPresentationImpaired(OPres Pres)
		{
			bool bIsFinal = false;
			try
			{
				bIsFinal = Pres.Final;
			}
			catch (COMException)
			{
				// Set final on a PPT file not written to disk
			}
			if (!bIsFinal)
			{
				string CMD = bIsOffice2007 ? "InkFeltTipPen" : "InkBallpointPen";
				bool bUseInk = Application.CommandBars.GetEnabledMso(CMD);
				return !bUseInk;
			}

			return true;
		}

		private void Application_AfterPresentationOpen(OPres Pres)
		{
			PopulatePresentationData(Pres);
			InvokeMonitorForClientWindows();
			SetDocumentImpairedState(Pres);
			WarnAboutReducedFunctionality(Pres);
		}

		private void Application_PresentationClose(OPres Pres)
		{
			_presentationData.Remove(Marshal.GetIUnknownForObject(Pres));
		}

		private void VelleVioPowerPointAddin_WriteOver(int HWND, bool writeOverEnabled)
		{
			if (writeOverEnabled)
			{
				Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:commsClient_OnMessage", "Asked to unregister by VelleVio - bConnected is false");
				lock(_windowHandlersSyncRoot)
				{
					foreach (var item in _windowHandlers)
					{
						if (item.Key == HWND)
						{
							SBSDKUtilities.XmlAnnotWindowHandler handler = item.Value;
							if (handler != null)
							{
								connector.Dispatcher.BeginInvoke(new System.Action<SBSDKUtilities.XmlAnnotWindowHandler>(XMLAnnotWindowHandlerDisconnect),
															   new object[] { handler });
							}
						}
					}
					ExecuteMSO("ObjectsSelect");	// drops the new shape
					ExecuteMSO("ObjectsSelect");	// and restore the object select
					ExecuteMSO("InkToolsClose");

					SBSDKUtilities.AccessibleRibbon ribbon = null;
					if (!bIsXP)
					{
						try
						{
							CommandBar Cb = Application.CommandBars["Ribbon"];
							ribbon = new SBSDKUtilities.AccessibleRibbon((Accessibility.IAccessible)Cb);
						}
						catch (System.Exception)
						{
						}
					}
					if (ribbon != null)
					{
						if (bIsOffice2007)
						{
							ribbon.ShowTab(0);
						}
						else if (bIsOffice2010)
						{
							if (OSUtilities.IsWindows7())
							{
								ribbon.ShowTab(0);
							}
							else
							{
								ribbon.ShowTab(10);
							}
						}
						else
						{
							ribbon.ShowTab(0);
						}
					}
				}
			}
			else
			{
				Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:commsClient_OnMessage", "Asked to register by VelleVio - bConnected is true");
				lock(_windowHandlersSyncRoot)
				{
					foreach (var item in _windowHandlers)
					{
						if (item.Key == HWND)
						{
							SBSDKUtilities.XmlAnnotWindowHandler handler = item.Value;
							if (handler != null)
							{
								connector.Dispatcher.BeginInvoke(new System.Action<SBSDKUtilities.XmlAnnotWindowHandler>(XmlAnnotWindowHandlerConnect),new object[] { handler });
							}
						}
					}
				}
			}
		}

		private void XmlAnnotWindowHandlerConnect(SBSDKUtilities.XmlAnnotWindowHandler handler)
		{
			handler.Connect();
			if (handler.InkOverlayEx != null)
			{
				handler.InkOverlayEx.WindowRegistered(true);
			}
		}

		private void XMLAnnotWindowHandlerDisconnect(SBSDKUtilities.XmlAnnotWindowHandler handler)
		{
			handler.Disconnect();
			if (handler.InkOverlayEx != null)
			{
				handler.InkOverlayEx.WindowRegistered(false);
			}
		}

		private void RemoveWindowHandlers(List<int> hwndList)
		{
			foreach (int hwnd in hwndList)
			{
				var handler = _windowHandlers[hwnd];
				if (selector != null)
				{
					selector.removeXmlAnnothandler(handler);
				}
				handler.Disconnect();
				lock(_windowHandlersSyncRoot)
				{
					_windowHandlers.Remove(hwnd);
				}
			}

		}
		private void SetLastToolChangeType(SBSDKUtilities.SBSDKHelper.ToolType toolType)
		{
			lock(_windowHandlersSyncRoot)
			{
				foreach (var handler in _windowHandlers.Values)
				{
					handler.SetLastToolChangeType(toolType);
				}
			}
		}
		private void commsClient_Message(string type, string subtype, Dictionary<string, string> msgData)
		{
			try
			{
				if (type == "OverlayMessage")
				{
					if (subtype == "ShowPensRibbon" || subtype == "ChangeToolChooseColor")
					{
						ExecuteMSO(bIsOffice2007 ? "InkFeltTipPen" : "InkBallpointPen");
						ExecuteMSO("InkingStart");
						ExecuteMSO("InkingStart");
						Thread.Sleep(500);
						if (selector != null)
						{
							selector.applyToolChange(false);
						}
					}
					else if (subtype == "ChangeToolToSelect")
					{
						ExecuteMSO("ObjectsSelect");
						SetLastToolChangeType(SBSDKUtilities.SBSDKHelper.ToolType.SBSDK_TT_None);
					}
					else if (subtype == "ChangeToolToPen")
					{
						ExecuteMSO(bIsOffice2007 ? "InkFeltTipPen" : "InkBallpointPen");
						SetLastToolChangeType(SBSDKUtilities.SBSDKHelper.ToolType.SBSDK_TT_Pen);
					}
					else if (subtype == "ChangeToolToHighlighter")
					{
						ExecuteMSO("InkHighlighter");
						SetLastToolChangeType(SBSDKUtilities.SBSDKHelper.ToolType.SBSDK_TT_Highlighter);
					}
					else if (subtype == "ChangeToolToEraser")
					{
						ExecuteMSO("InkEraser");
						SetLastToolChangeType(SBSDKUtilities.SBSDKHelper.ToolType.SBSDK_TT_Eraser);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogException("VelleVioPowerPointAddin:commsClient_OnMessage", ex);
			}
		}

		private void OnCommsConnectionStateChange(bool isConnected)
		{
			if (isConnected)
			{
				Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:OnCommsConnectionStateChange",
						   "Connection to VelleVio established");
				if (_windowHandlers.Count > 0)
				{
					lock(_windowHandlersSyncRoot)
					{
						foreach (var item in _windowHandlers)
						{
							m_hWnd = item.Key;
							if (item.Value.InkOverlayEx != null)
							{
								item.Value.InkOverlayEx.RegisterAddin(Process.GetCurrentProcess().Id);
							}
							item.Value.Connect();
							UpdateXMLAnnotHandler(item.Key);
						}
					}
				}
				if (!bIsXP)
				{
					if (_evMonitorWindows.WaitOne(0) && !_evStopWorkerThreads.WaitOne(0))
					{
						_evMonitorWindows.Reset();
						SBSDKUtilities.SBSDKHelper.StartSTAThread(monitorForClientWindowsThread, _evMonitorWindows);
					}
				}
			}
			else
			{
				Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:OnCommsConnectionStateChange",
						   "Connection to VelleVio failed");
				lock(_windowHandlersSyncRoot)
				{
					foreach (var item in _windowHandlers)
					{
						item.Value.Connect();
					}
				}
			}
		}
		
		private MsoLineDashStyle ToOfficeDashStyle(double lineWidth, List<double> dashStyle)
		{
			MsoLineDashStyle officeDashStyle = MsoLineDashStyle.msoLineSolid;
			if (dashStyle != null && dashStyle.Count > 0)
			{
				if (dashStyle.Count == 2)
				{
					if (dashStyle[0] > 2.8 * dashStyle[1])
					{
						officeDashStyle = MsoLineDashStyle.msoLineDash;
					}
					else if (dashStyle[1] == dashStyle[0])
					{
						officeDashStyle = MsoLineDashStyle.msoLineSquareDot;
					}
				}
				else if (dashStyle.Count == 4)
				{
					if (dashStyle[0] > 2.8 * dashStyle[1] &&
						dashStyle[2] == dashStyle[3])
					{
						officeDashStyle = MsoLineDashStyle.msoLineDashDot;
					}
				}
				else if (dashStyle.Count == 6)
				{
					if (dashStyle[0] > 2.8 * dashStyle[1] &&
						dashStyle[2] == dashStyle[3] &&
						dashStyle[4] == dashStyle[5])
					{
						officeDashStyle = MsoLineDashStyle.msoLineDashDotDot;
					}
				}
			}
			return officeDashStyle;
		}

		private List<double> ToDoubleList(double lineWidth, MsoLineDashStyle dashStyle)
		{
			switch (dashStyle)
			{
				case MsoLineDashStyle.msoLineDashDotDot:
					{
						double[] values = { lineWidth * 3, lineWidth, lineWidth, lineWidth, lineWidth, lineWidth };
						return new List<double>(values);
					}
				case MsoLineDashStyle.msoLineDashDot:
					{
						double[] values = { lineWidth * 3, lineWidth, lineWidth, lineWidth};
						return new List<double>(values);
					}
				case MsoLineDashStyle.msoLineSquareDot:
					{
						double[] values = { lineWidth, lineWidth };
						return new List<double>(values);
					}
				case MsoLineDashStyle.msoLineDash:
					{
						double[] values = { lineWidth * 3, lineWidth };
						return new List<double>(values);
					}
			}
			return null;
		}

		private VisObj Handler_InjectAnnotation(PresentationState state, SBSDKUtilities.Line line, int slideIdx)
		{
			VisObj newShape = null;
			try
			{
				if (state.SlideShowWindow != null && line != null && line.points.Count > 0)
				{
					float left, top;
					ClientPointToDocumentPoint(state, line.points[0], out left, out top);
					int startSlideIndex = 0;
					int slideIndex = slideIdx != -1 ? slideIdx : state.GetCurrentSlideIndex(out startSlideIndex);
					FreeformBuilder fb = state.Presentation.Slides[slideIndex].Shapes.BuildFreeform(MsoEditingType.msoEditingAuto,
						   left, // The left position of the freeform's start point.
						   top); // The top position of the freeform's start point.
					int nbPoints = line.points.Count;
					for (int pointIdx = 0; pointIdx < nbPoints; pointIdx++)
					{
						ClientPointToDocumentPoint(state, line.points[pointIdx], out left, out top);
						fb.AddNodes(MsoSegmentType.msoSegmentLine, MsoEditingType.msoEditingAuto,
							left, top, 0f, 0f, 0f, 0f);
					}
					newShape = fb.ConvertToShape();

					// Setup visual properties of annotation.
					newShape.Line.ForeColor.RGB = ColorTranslator.ToWin32(line.color);
					newShape.Line.Visible = MsoTriState.msoTrue;
					newShape.Fill.Visible = MsoTriState.msoFalse;
					byte opacity = line.color.A;
					if (opacity != 255)
					{
						newShape.Line.Transparency = 1.0f - (float)Convert.ToDouble(opacity) / 255.0f;
					}
					newShape.Line.Weight = line.thickness;
					MsoLineDashStyle officeDashStyle = ToOfficeDashStyle(line.thickness, line.dashArray);
					if (officeDashStyle != MsoLineDashStyle.msoLineSolid)
					{
						newShape.Line.DashStyle = officeDashStyle;
					}
					newShape.Name = String.Format("VelleVioShape-{0}", _VelleVioShapeID);
					Interlocked.Increment(ref _VelleVioShapeID);
					// Disable the drop shadows on slide show.
					object o = Settings.GetSettingValue(null, "DropShadows");
					if (o == null || (o is int && (int)o != 0))
					{
						newShape.Shadow.RotateWithShape = MsoTriState.msoTrue;
						newShape.Shadow.Transparency = 0.4f;
						newShape.Shadow.ForeColor.RGB = ColorTranslator.ToWin32(System.Drawing.Color.Gray);
						newShape.Shadow.Size = 100;
						newShape.Shadow.Blur = 2f;
						newShape.Shadow.OffsetX = 2f;
						newShape.Shadow.OffsetY = 2f;
						newShape.Shadow.Visible = MsoTriState.msoTrue;
					}
					else
					{
						newShape.Shadow.Visible = MsoTriState.msoFalse;
					}


					// The following checkings are done in case of multiple SlideShowWindows (e.g. when you have an additional window for a presenter).
					// The idea is that only the Slides or Views of the awake state->SlideShowWindow are allowed to be modified.
					// If we don't do this, annotations can be added on other Windows and Views where it's not supposed to be.
					if (startSlideIndex > 1 && slideIdx == -1)
					{
						state.SlideShowWindow.View.GotoClick(startSlideIndex);
					}

					if (!state.Drawing.Annotations.ContainsKey(slideIndex))
					{
						state.Drawing.Annotations[slideIndex] = new List<ShapeLineData>();
					}
					ShapeLineData data = new ShapeLineData();
					data.line = line;
					data.shape = newShape;
					ClientPointToDocumentPoint(state, line.bounds.TopLeft, out left, out top);
					System.Drawing.Point topLeft = new System.Drawing.Point((int)left, (int)top);
					ClientPointToDocumentPoint(state, line.bounds.BottomRight, out left, out top);
					System.Drawing.Point bottomRight = new System.Drawing.Point((int)left, (int)top);
					data.bounds = new Rectangle(topLeft, new System.Drawing.Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
					state.Drawing.Annotations[slideIndex].Add(data);
				}
			}
			catch (Exception ex)
			{
			}
			return newShape;
		}

		private void presentationEraseAtPoint(PresentationState state, Point p)
		{
			int startSlideIndex = 0;
			int slideIndex = state.GetCurrentSlideIndex(out startSlideIndex);
			if (state.Drawing.Annotations.ContainsKey(slideIndex))
			{
				Rect rect = new Rect(p.X - EraserRadius, p.Y - EraserRadius, 2 * EraserRadius, 2 * EraserRadius);
				float left, top;
				ClientPointToDocumentPoint(state, rect.TopLeft, out left, out top);
				System.Drawing.Point topLeft = new System.Drawing.Point((int)left, (int)top);
				ClientPointToDocumentPoint(state, rect.BottomRight, out left, out top);
				System.Drawing.Point bottomRight = new System.Drawing.Point((int)left, (int)top);
				Rectangle eraserRect = new Rectangle(topLeft, new System.Drawing.Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
				List<ShapeLineData> shapeLineToRemove = new List<ShapeLineData>();
				List<ShapeLineData> shapeLines = state.Drawing.Annotations[slideIndex];
				int nbShapeLines = shapeLines.Count;
				if (nbShapeLines > 0)
				{
					for (int shapeLineIdx = nbShapeLines-1; shapeLineIdx >= 0; shapeLineIdx--)
					{
						ShapeLineData data = shapeLines[shapeLineIdx];
						if (data.bounds.IntersectsWith(eraserRect))
						{
							foreach (Point polylinePoint in data.line.points)
							{
								if (rect.Contains(polylinePoint))
								{
									shapeLines.Remove(data);
									data.shape.Delete();
									break;
								}
							}
						}
					}
				}
			}
		}

		private void ClientPointToDocumentPoint(PresentationState state, Point p, out float x, out float y)
		{
			Point ptr = new Point(p.X - state.Geometry.TopLeft.X, p.Y - state.Geometry.TopLeft.Y);
			x = PowerPointGeometry.PixelsToScaledPointsX(ptr.X, state.Geometry.Scale);
			y = PowerPointGeometry.PixelsToScaledPointsY(ptr.Y, state.Geometry.Scale);
		}

		private Point DocumentPointToClientPoint(PresentationState state, float x, float y)
		{
			Point p = new Point(PowerPointGeometry.ScaledPointsToPixelsX(x, state.Geometry.Scale),
				PowerPointGeometry.ScaledPointsToPixelsY(y, state.Geometry.Scale));
			p.Offset(state.Geometry.TopLeft.X, state.Geometry.TopLeft.Y);
			return p;
		}

		private void presentationWindowTouched(PresentationState state, double x, double y)
		{
			double touchX = x / dpiX;
			double touchY = y / dpiY;

			if (state != null && state.Visuals != null && state.Visuals.TBW != null)
			{
				state.Visuals.TBW.DismissContextMenu();
				// p is a point in desktop pixel coordinates
				state.Visuals.TBW.DisplayPointer(touchX, touchY);
			}
			state.SetPointerActivationFirstTouchFlag(false);
			try
			{
				System.Drawing.Point ptr = new System.Drawing.Point((int)touchX, (int)touchY);

				SBSDKUtilities.GeometryHelper.ScreenToClient(new IntPtr(state.SlideShowWindow.HWND), ref ptr);

				// ptr is now a point in sdk client pixels
				float xr = (float)((double)ptr.X - (double)state.Geometry.TopLeft.X);
				float yr = (float)((double)ptr.Y - (double)state.Geometry.TopLeft.Y);

				// ptr is a point with its origin at the top left of the presentation
				Point p = new Point(xr, yr);
				System.Drawing.Point ptClick = new System.Drawing.Point((int)touchX, (int)touchY);
				foreach (var s in state.SlideShowWindow.View.Slide.Shapes)
				{
					VisObj sh = (VisObj)s;
					MsoShapeType type = sh.Type;
					ActionSetting actionSetting = null;
					bool mustDoAction = false;
					if (type == MsoShapeType.msoTable)
					{
						actionSetting = HandlePowerPointTable(sh, state, ptClick, p);
						if (actionSetting != null)
						{
							mustDoAction = true;
						}
					}
					else if(type != MsoShapeType.msoGroup)
					{
						actionSetting = sh.ActionSettings[PpMouseActivation.ppMouseClick];
					}
					if(actionSetting != null)
					{
						Rect rcShapeBounds = new Rect(PowerPointGeometry.ScaledPointsToPixelsX(sh.Left, state.Geometry.Scale),
							PowerPointGeometry.ScaledPointsToPixelsY(sh.Top, state.Geometry.Scale),
							PowerPointGeometry.ScaledPointsToPixelsX(sh.Width, state.Geometry.Scale),
							PowerPointGeometry.ScaledPointsToPixelsY(sh.Height, state.Geometry.Scale)
							);
						if(rcShapeBounds.Contains(p) || mustDoAction)
						{
							bool bActionDone = false;
							bActionDone = DoAction(state, actionSetting, ptClick);
							if (!bActionDone)
							{
								if (sh.HasTextFrame == MsoTriState.msoTrue && sh.TextFrame != null && sh.TextFrame.TextRange != null)
								{
									Rect rcText = new Rect(
										PowerPointGeometry.ScaledPointsToPixelsX(sh.TextFrame.TextRange.BoundLeft, state.Geometry.Scale),
										PowerPointGeometry.ScaledPointsToPixelsY(sh.TextFrame.TextRange.BoundTop, state.Geometry.Scale),
										PowerPointGeometry.ScaledPointsToPixelsX(sh.TextFrame.TextRange.BoundWidth, state.Geometry.Scale),
										PowerPointGeometry.ScaledPointsToPixelsY(sh.TextFrame.TextRange.BoundHeight, state.Geometry.Scale)
										);
									if (rcText.Contains(p))
									{
										// Fix for LINGO-3094 on PowerPoint 2010
										actionSetting = sh.TextFrame.TextRange.ActionSettings[PpMouseActivation.ppMouseClick];
										bActionDone = DoAction(state, actionSetting, ptClick);
									}
								}
							}
							// Fix for LINGO-1130, animate click-on-action
							if (!bActionDone && type != MsoShapeType.msoPlaceholder)
							{
								if (actionSetting != null)
								{
									if (actionSetting.Action != PpActionType.ppActionNone || 
										sh.AnimationSettings.AdvanceMode == PpAdvanceMode.ppAdvanceOnClick)
									{
										foreach (Sequence sequence in state.SlideShowWindow.View.Slide.TimeLine.InteractiveSequences)
										{
											foreach (Effect effect in sequence)
											{
												if (sh == effect.Shape)
												{
													ActivateSlideShow(state);
													DraveZo.SendInputUtils.DoSendLeftClick(ptClick);
													bActionDone = true;
													break;
												}
											}
										}
									}
								}
							}
							if (bActionDone)
							{
								break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{

			}
		}
		private ActionSetting HandlePowerPointTable(VisObj shape, PresentationState state, System.Drawing.Point ptClick, Point p)
		{
			ActionSetting res = null;

			try
			{
				if (shape.HasTable == MsoTriState.msoFalse)
				{
					return null;
				}
				Table t = shape.Table;
				Rows rows = t.Rows;
				if (rows != null)
				{
					for (int row = 1; row <= rows.Count; row++)
					{
						Row r = t.Rows[row];
						if (r != null)
						{
							CellRange cells = r.Cells;
							if (cells != null)
							{
								for (int col = 1; col <= cells.Count; col++)
								{
									Cell c = t.Cell(row, col);
									if (c != null)
									{
										VisObj cellShape = c.Shape;
										if (cellShape != null && cellShape.Type != MsoShapeType.msoGroup)
										{
											Rect rcCellShapeBounds = new Rect(PowerPointGeometry.ScaledPointsToPixelsX(cellShape.Left, state.Geometry.Scale),
												PowerPointGeometry.ScaledPointsToPixelsY(cellShape.Top, state.Geometry.Scale),
										PowerPointGeometry.ScaledPointsToPixelsX(cellShape.Width, state.Geometry.Scale),
										PowerPointGeometry.ScaledPointsToPixelsY(cellShape.Height, state.Geometry.Scale)
												);

											if (rcCellShapeBounds.Contains(p))
											{
												if (cellShape.TextFrame != null && cellShape.TextFrame.TextRange != null && cellShape.TextFrame.TextRange.ActionSettings != null)
												{
													if (cellShape.TextFrame.TextRange.ActionSettings.Count > 0)
													{
														res = cellShape.TextFrame.TextRange.ActionSettings[PpMouseActivation.ppMouseClick];
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}

			return res;
		}
		
		private bool DoAction(PresentationState state, ActionSetting actionSetting, System.Drawing.Point ptClick)
		{
			bool bActionDone = false;
			ActivateSlideShow(state);
			if (actionSetting.Action == PpActionType.ppActionHyperlink ||
				actionSetting.Action == PpActionType.ppActionMixed    ||
				actionSetting.Action == PpActionType.ppActionRunMacro)
			{
				if (actionSetting.Hyperlink != null)
				{
					DraveZo.SendInputUtils.DoSendLeftClick(ptClick);
					bActionDone = true;
				}
			}
			else if (actionSetting.Action == PpActionType.ppActionEndShow)
			{
				tbw_ActionRequested(state, "EndShow", null);
				bActionDone = true;
			}
			else if (actionSetting.Action == PpActionType.ppActionFirstSlide)
			{
				tbw_ActionRequested(state, "GotoPage", new Object[] { 0 });
				bActionDone = true;
			}
			else if (actionSetting.Action == PpActionType.ppActionLastSlide)
			{
				try
				{
					tbw_ActionRequested(state, "GotoPage", new Object[] { state.SlideShowWindow.Presentation.Slides.Count - 1 });
				}
				catch(Exception ex)
				{

				}
				bActionDone = true;
			}
			else if (actionSetting.Action == PpActionType.ppActionNextSlide)
			{
				NextButtonClicked(state);
				bActionDone = true;
			}
			else if (actionSetting.Action == PpActionType.ppActionPreviousSlide)
			{
				PreviousButtonClicked(state);
				bActionDone = true;
			}
			else if (actionSetting.SoundEffect != null && actionSetting.SoundEffect.Type == PpSoundEffectType.ppSoundFile)
			{
				actionSetting.SoundEffect.Play();
				bActionDone = true;
			}
			else if (actionSetting.Action == PpActionType.ppActionMixed)
			{
				if (actionSetting.Hyperlink != null)
				{
					DraveZo.SendInputUtils.DoSendLeftClick(ptClick);
				}
				else if (actionSetting.SoundEffect != null)
				{
					actionSetting.SoundEffect.Play();
				}
				bActionDone = true;
			}
			return bActionDone;
		}
		
		void PreviousButtonClicked(PresentationState state)
		{
			if (state != null && state.SlideShowWindow != null)
			{
				ActivateSlideShow(state, true);
				try
				{
					if (state.SlideShowWindow.View.State != PpSlideShowState.ppSlideShowDone)
					{
						RecoverSlideAnimation(state, state.SlideShowWindow.View.Slide);
					}
					state.SlideShowWindow.View.Previous();
				}
				catch(System.Exception ex)
				{
					
				}
				state.Visuals.TBW.InvokeDismissContextMenu();
				state.Visuals.TBW.RefreshData(true);
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
			}
		}
		
		private int RecoverSlideAnimation(PresentationState state, OSlide slide)
		{
			int result = 0;
			try
			{
                int idx = slide.SlideIndex;
				List<int> shapeList = new List<int>();
				if (state.Drawing.SlideShapeAnimation.TryGetValue(idx, out shapeList))
				{
					int count = shapeList.Count;
					for (int index = 0; index < count; ++index)
					{
						slide.Shapes[shapeList[index]].AnimationSettings.Animate = MsoTriState.msoTrue;
					}
					state.Drawing.SlideShapeAnimation.Remove(idx);
					result = idx;
				}
			}
			catch (Exception ex)
			{
			}
			
			return result;
		}
		
		void NextButtonClicked(PresentationState state)
		{
			if (state != null && state.SlideShowWindow != null)
			{
				ActivateSlideShow(state, true);
				try
				{
					int slideTransitioned = 0;
					if (state.SlideShowWindow.View.State != PpSlideShowState.ppSlideShowDone)
					{
						slideTransitioned = RecoverSlideAnimation(state, state.SlideShowWindow.View.Slide);
					}
					if (slideTransitioned == 0)
					{
						// No slide transition during animation, normal case
						state.SlideShowWindow.View.Next();
					}
					else
					{
						// A slide transition has been done because of the shape animation
						// Now, we want to go to the the next slide, the second click will do it				
						state.SlideShowWindow.View.Next();
						state.SlideShowWindow.View.Next();
					}
				}
				catch(System.Exception ex)
				{
					
				}
				state.Visuals.TBW.DismissContextMenu();
				state.Visuals.TBW.RefreshData(true);
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
    		}
		}
		private void processTimerTick(object sender, EventArgs e)
		{
			if (bCheckForInkToolMenu)
			{
				IntPtr hwnd = GetForegroundWindow();
				System.Text.StringBuilder sbClassName = new System.Text.StringBuilder(512);
				SBSDKUtilities.WindowsInteropUtils.GetClassName(hwnd, sbClassName, 512);
				if (sbClassName.ToString() == "Net UI Tool Window")
				{
					Rect rc = NativeInteropHelpers.GetWindowRectEx(hwnd);
					System.Drawing.Point pt = System.Drawing.Point.Empty;
					if (bIsOffice2007)
					{
						pt = new System.Drawing.Point((int)(rc.Left + 50 * dpiX), (int)(rc.Top + 150 * dpiY));
					}
					else if (bIsOffice2013)
					{
						pt = new System.Drawing.Point((int)(rc.Left + 50 * dpiX), (int)(rc.Top + 210 * dpiY));
					}
					else
					{
						if (dpiY >= 1.5)
						{
							pt = new System.Drawing.Point((int)(rc.Left + 50 * dpiX), (int)(rc.Top + 235 * dpiY));
						}
						else
						{
							pt = new System.Drawing.Point((int)(rc.Left + 50 * dpiX), (int)(rc.Top + 170 * dpiY));
						}
					}
					SendInputUtils.DoSendLeftClick(pt);
					bCheckForInkToolMenu = false;
					return;
				}
			}

			if (!bIsOffice2007 && _presentations.Count > 0)
			{
				//	Fix for LINGO-1299, context menu ink tool WITHOUT win7 aero.
				IntPtr hwndPPTContextMenu = FindWindow("Net UI Tool Window", null);
				lock (_presentations)
				{
					foreach (PresentationState state in _presentations)
					{
						PpSlideShowPointerType tempPointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
						int tempPointerColor = 0;
						try
						{
							tempPointerType = state.SlideShowWindow.View.PointerType;
							tempPointerColor = state.SlideShowWindow.View.PointerColor.RGB;
						}
						catch(Exception ex)
						{
						}
						state.ContextMenuShowing = false;
						if (hwndPPTContextMenu != IntPtr.Zero)
						{
							for (IntPtr hwndParent = GetParent(hwndPPTContextMenu); hwndParent != IntPtr.Zero; hwndParent = GetParent(hwndParent))
							{
								if (hwndParent == new IntPtr(state.SlideShowWindow.HWND))
								{
									state.ContextMenuShowing = true;
									break;
								}
							}
						}
					}
				}
			}

			if (bIsOffice2007 && _presentations.Count > 0)
			{
				//	Fix for LINGO-1299, option "Disable visual effects" is ON for PowerPoint 2007 when you select the ink tool from the context menu (even when ribbon tab backstage is not shown)
				bool bPresentationInProgress= false;
				lock (_presentations)
				{
					foreach (PresentationState state in _presentations)
					{
						PpSlideShowPointerType tempPointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
						int tempPointerColor = 0;
						try
						{
							tempPointerType = state.SlideShowWindow.View.PointerType;
							tempPointerColor = state.SlideShowWindow.View.PointerColor.RGB;
						}
						catch(Exception ex)
						{
						}
						if (state.Drawing.PPTMenuClicked)
						{
							if ((tempPointerType != state.Drawing.LastPointerType) ||
								(tempPointerColor != state.Drawing.LastPointerColor))
							{
								if (tempPointerType != state.Drawing.LastPointerType)
								{
									state.Drawing.LastPointerType = tempPointerType;
								}
								if (tempPointerColor != state.Drawing.LastPointerColor)
								{
									state.Drawing.LastPointerColor = tempPointerColor;
								}
								state.Drawing.PPTMenuClicked = false;
								_evStopWorkerThreads.WaitOne(100);
								bPresentationInProgress = true;
								continue;
							}
						}
						if ((tempPointerType != state.Drawing.LastPointerType) || (tempPointerColor != state.Drawing.LastPointerColor))
						{
							int LastInputTimestamp = 0;
							_timerData.InputType = SBSDKUtilities.SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref LastInputTimestamp);
							if (_timerData.InputType == SBSDKUtilities.InputType.SBSDK_InputType_Stylus ||
								_timerData.InputType == SBSDKUtilities.InputType.SBSDK_InputType_PenWithTouch)
							{
								_timerData.Timestamp = System.DateTime.Now;
								_timerData.PendingUpdate = true;
								state.Drawing.PendingUpdate = true;
							}
							state.Drawing.LastPointerColor = tempPointerColor;
							state.Drawing.LastPointerType = tempPointerType;
						}
					}
				}
				if (bPresentationInProgress)
				{
					return;
				}
			}
			if (_timerData.PendingUpdate)
			{
				System.DateTime Timestamp = System.DateTime.Now;
				lock (_presentations)
				{
					foreach (PresentationState state in _presentations)
					{
						if (state.Drawing.PendingUpdate)
						{
							PpSlideShowPointerType tempPointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
							int tempPointerColor = 0;
							try
							{
								tempPointerType = state.SlideShowWindow.View.PointerType;
								tempPointerColor = state.SlideShowWindow.View.PointerColor.RGB;
							}
							catch(Exception ex)
							{
							}
							TimeSpan span = Timestamp - _timerData.Timestamp;
							if (span.TotalMilliseconds > 100)
							{
								SBSDKUtilities.SBSDKHelper.ToolType type = SBSDKUtilities.SBSDKHelper.ToolType.SBSDK_TT_None;
								if (tempPointerType == PpSlideShowPointerType.ppSlideShowPointerPen)
								{
									type = SBSDKUtilities.SBSDKHelper.ToolType.SBSDK_TT_Pen;
								}
								else if (tempPointerType == PpSlideShowPointerType.ppSlideShowPointerEraser)
								{
									type = SBSDKUtilities.SBSDKHelper.ToolType.SBSDK_TT_Eraser;
								}
								System.Drawing.Color clr = System.Drawing.ColorTranslator.FromWin32(tempPointerColor);
								bool bIsHighlighter = (tempPointerColor == 65535);
								int lineWidth = 3;
								if (bIsHighlighter)
								{
									clr = System.Drawing.Color.FromArgb(100, clr);
									lineWidth = 15;
								}
								connector.SetSBSDKTool(_timerData.InputType, type, clr, lineWidth, bIsHighlighter);
								_timerData.PendingUpdate = false;
							}
						}
					}
				}
			}
		}
		private void MouseHook_GlobalMouseUp(Point mousePoint)
		{
			try
			{
				lock (_presentations)
				{
					foreach (PresentationState state in _presentations)
					{
						if (state.SlideShowWindow != null)
						{
							Rect rect = state.Geometry.Rect;
							if (!rect.IsEmpty)
							{
								rect = state.Geometry.Rect;
								if (rect.Contains(mousePoint))
								{
									System.Drawing.Point ptMouseUp = PointHelper.PointToDrawingPoint(mousePoint);
									IntPtr hwnd = NativeInterop.GetInstance().WindowFromPoint(ptMouseUp);
									IntPtr hwndTrayTopLevel = FindWindow("SMART_FTOOL_6", "Floating Tools");
									IntPtr hwndTray = hwndTrayTopLevel != IntPtr.Zero ? NativeInteropMethods.GetWindow(hwndTrayTopLevel, NativeInteropMethods.GetWindow_Cmd.GW_CHILD) : IntPtr.Zero;
									if (hwnd != new WindowInteropHelper(state.Visuals.TBW).Handle &&
										hwnd != hwndTrayTopLevel &&
										hwnd != hwndTray &&
										!state.Visuals.TBW.IsPageSelectionCMShown)
									{
										int LastInputTimestamp = 0;
										_timerData.InputType = SBSDKUtilities.SBSDKContactTypeHelper.GetInstance().GetLastContactType(ref LastInputTimestamp);
										if (_timerData.InputType != SBSDKUtilities.InputType.SBSDK_InputType_Mouse)
										{
											_timerData.Timestamp = System.DateTime.Now;
											_timerData.PendingUpdate = true;
											state.Drawing.PendingUpdate = true;
										}
										// Fix for LINGO-429,Context menu isn't closed when using touch on PowerPoint 2010
										if (state.Visuals != null && state.Visuals.TBW != null)
										{
											state.Visuals.TBW.InvokeDismissContextMenu();
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void Application_SlideShowBegin(SlideShowWindow Wn)
		{
			Logger.Log(LogLevel.LOG_LEVEL_INFO, "VelleVioPowerPointAddin:Application_SlideShowBegin", "SlideShowBegin");
			if (!commsClient.Connected)
			{
				Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:Application_SlideShowBegin", "Connection to VelleVio is NOT established so doing nothing for slide show");
				return;
			}
			if (connector != null)
			{
				connector.SetSBSDKTool(SBSDKUtilities.InputType.SBSDK_InputType_Stylus, SBSDKUtilities.SBSDKHelper.ToolType.SBSDK_TT_None, System.Drawing.Color.Black, 0, false);
			}
			bool isFullScreen = false;
			if (Wn.IsFullScreen == MsoTriState.msoFalse)
			{
				// the slide show window is not full screen, it can be inside a Ink window
				int hParentWindow = GetTopLevelParent(new IntPtr(Wn.HWND));
				lock(_windowHandlersSyncRoot)
				{
					foreach (var handler in _windowHandlers.Values)
					{
						if (handler != null &&
							handler.InkOverlay != null &&
							handler.InkOverlay.AttachedHWND == hParentWindow)
						{
							isFullScreen = true;
							if (handler.InkOverlayEx == null)
							{
								handler.InkOverlayEx = commsClient.GetOverlayEx(handler.InkOverlay);
							}
							if (handler.InkOverlayEx == null)
							{
								break;
							}
							handler.InkOverlayEx.SetToolbarState((int)ToolbarState.PRESENTATION_STATE);
							break;
						}
					}
				}
			}
			// The following blank window twb is the place where all the drawing and customized ppt controls happen
			PresentationState state = new PresentationState(Wn, bIsOffice2007, bIsOffice2013, _defaultMode, isFullScreen, connector.HasAttachedBoard());
			m_lastSlideDetected = state.SlideShowWindow.View.Slide.SlideIndex;
			lock (_presentations)
			{
				_presentations.Add(state);
			}
			bool bFinal = false;
			try
			{
				bFinal = Wn.Presentation.Final;
			}
			catch (COMException)
			{
				// This happens when the presentation is not written to disk, and Final is set
			}
			IntPtr iUnknown = Marshal.GetIUnknownForObject(Wn.Presentation);
			if (!m_bApplicationIsActivated ||
				bFinal)
			{
				// The PowerPoint window is in the background
				if (_presentationData.ContainsKey(iUnknown) &&
					_presentationData[iUnknown].AlreadyWarnedPresentation == false)
				{
					_presentationData[iUnknown].AlreadyWarnedPresentation = true;
					Rect rect = NativeInteropHelpers.GetWindowRectEx(new IntPtr(Wn.HWND));
					m_reducedFnPromptPresentation = new SBSDKUtilities.ReducedFunctionalityPrompt(
						SBSDKUtilities.ReducedFunctionalityPrompt.ProblemType.Presentation);
					m_reducedFnPromptPresentation.Left = (rect.Left + 20) / dpiX;
					m_reducedFnPromptPresentation.Top = (rect.Bottom - 40) / dpiY - 100;
					m_reducedFnPromptPresentation.Show();
				}
				return;
			}
			selector.AddPresentation(state);
			state.NextButtonClicked += NextButtonClicked;
			state.PreviousButtonClicked += PreviousButtonClicked;
			state.ActionRequested += tbw_ActionRequested;
			state.DismissContextMenu += PresentationWindowHandler_DismissContextMenu;
			state.PresentationWindowTouched += presentationWindowTouched;
			state.OnPageAdvance += Handler_OnPageAdvance;
			state.InjectAnnotation += Handler_InjectAnnotation;
			state.SlideChanged += twb_SlideChanged;
			state.CheckSlideTransition += selector_CheckSlideTransition;
			state.EraseHandler = presentationEraseAtPoint;
			state.Visuals.Loaded += new EventHandler(Visuals_Loaded);
			ActivateSlideShow(state);
			if (m_bApplicationIsActivated)
			{
				state.SlideShowWindow.View.PointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
			}
			_timer.Interval = 50;
			_timer.Start();
			if (_contextMenuAndPenTypeTimer == null)
			{
				_contextMenuAndPenTypeTimer = new System.Windows.Threading.DispatcherTimer();
				_contextMenuAndPenTypeTimer.Tick += new System.EventHandler(processTimerTick);
				// 1 second, the goal is just to detect if the context menu has been launched
				_contextMenuAndPenTypeTimer.Interval = new System.TimeSpan(0, 0, 1);
			}
			_contextMenuAndPenTypeTimer.Start();
		}

		private void Visuals_Loaded(object sender, EventArgs e)
		{
			if (sender != null && sender is PresentationVisuals)
			{
				var visuals = sender as PresentationVisuals;
				object o = Settings.GetSettingValue(null, "PPTNavigationGesturesEnabled");
				m_bWantGestures = (o == null || (o is int && (int)o == 1));
				visuals.ConfigureAcetate(OverlayOptions.DRAW_POINTER_POSITION | OverlayOptions.FILTER_POINTS | OverlayOptions.TOUCH_MODE);
				visuals.Gesture += VelleVioPowerPointAddin_Gesture;
				lock (_presentations)
				{
					foreach (var state in _presentations)
					{
						if (state.Visuals == visuals)
						{
							MoveVelleVioPolylinesToAcetate(state, state.Presentation.SlideShowWindow.View.Slide);
							break;
						}
					}
				}
				visuals.Loaded -= Visuals_Loaded;
			}
		}
		
		private void Application_SlideShowEnd(OPres Pres)
		{
			Logger.Log(LogLevel.LOG_LEVEL_INFO, "VelleVioPowerPointAddin:Application_SlideShowEnd", "SlideShowEnd");
			_timer.Stop();
			PresentationState state = null;
			lock (_presentations)
			{
				foreach (PresentationState cState in _presentations)
				{
					if (cState.Presentation == Pres)
					{
						state = cState;
						break;
					}
				}
			}
			if (state != null)
			{
				AddInkFromAcetateToSlide(state, m_lastSlideDetected);
				selector.RemovePresentation(state);
				state.Reset();
				try
				{
					if (state.SlideShowWindow != null && state.ReadingMode)
					{
						AddXMLAnnotHandler(GetTopLevelParent(new IntPtr(state.SlideShowWindow.HWND)));
					}
				}
				catch (Exception ex)
				{
				}
				state.NextButtonClicked -= NextButtonClicked;
				state.PreviousButtonClicked -= PreviousButtonClicked;
				state.ActionRequested -= tbw_ActionRequested;
				state.DismissContextMenu -= PresentationWindowHandler_DismissContextMenu;
				state.PresentationWindowTouched -= presentationWindowTouched;
				state.OnPageAdvance -= Handler_OnPageAdvance;
				state.InjectAnnotation -= Handler_InjectAnnotation;
				state.SlideChanged -= twb_SlideChanged;
				state.CheckSlideTransition -= selector_CheckSlideTransition;
				state.EraseHandler = null;
				lock (_presentations)
				{
					_presentations.Remove(state);
				}
				selector.applyToolChange(false);
			}
			if (_contextMenuAndPenTypeTimer != null)
			{
				_contextMenuAndPenTypeTimer.Stop();
			}
		}

		private void VelleVioPowerPointAddin_Gesture(DraveZo.GestureType gestureType, Point ptStart, Point ptEnd)
		{
			if (!m_bWantGestures && gestureType != DraveZo.GestureType.TAP)
			{
				return;
			}
			PresentationState state = null;
			// (ptStart, ptEnd) are points in client Accelerator coordinates, and were divided by (DPIUtils.DPIX / Acetate.DPI) to make them DIP
			Point p = new Point(ptStart.X * dpiX, ptStart.Y * dpiY); // From DIP to screen coordinates
			Point p1 = new Point(ptEnd.X * dpiX, ptEnd.Y * dpiY); // From DIP to screen coordinates
			lock (_presentations)
			{
				foreach (PresentationState cState in _presentations)
				{
					try
					{
						Rect rcPresentation = cState.GetPresentationRect();
						System.Drawing.Point ptr = new System.Drawing.Point((int)p.X, (int)p.Y);
						System.Drawing.Point ptr1 = new System.Drawing.Point((int)p1.X, (int)p1.Y);
						SBSDKUtilities.GeometryHelper.ClientToScreen(new IntPtr(cState.SlideShowWindow.HWND), ref ptr);
						SBSDKUtilities.GeometryHelper.ClientToScreen(new IntPtr(cState.SlideShowWindow.HWND), ref ptr1);
						// (ptr, ptr1) are now points in screen coordinates
						Point ptC = new Point(ptr.X, ptr.Y);
						Point ptC1 = new Point(ptr1.X, ptr1.Y);
						bool bLastPointInside = rcPresentation.Contains(ptC);
						bool bLastPointInside1 = rcPresentation.Contains(ptC1);
						if (bLastPointInside && bLastPointInside1)
						{
							state = cState;
							break;
						}
					}
					catch (Exception ex)
					{
						if (bIsOffice2013)
						{
							SendInputUtils.DoSendEscape();
						}
						return;
					}
				}
			}
			if (state == null)
			{
				return;
			}
			if (state.ContextMenuShowing)
			{
				DraveZo.SendInputUtils.DoSendALT();
			}
			switch (gestureType)
			{
				case DraveZo.GestureType.TAP:		// gesture with 0 movement
					System.Drawing.Point ptTap = new System.Drawing.Point((int)p1.X, (int)p1.Y);
					// A 'tap' gesture is a point with (x, y) in screen coordinates
					SBSDKUtilities.GeometryHelper.ClientToScreen(new IntPtr(state.SlideShowWindow.HWND), ref ptTap);
					connector.Dispatcher.BeginInvoke(new PresentationState.PresentationWindowTouchHandler(presentationWindowTouched), state, (double)ptTap.X, (double)ptTap.Y);
					break;
				case DraveZo.GestureType.SWIPE_RIGHT:
					if (ptEnd.X > ptStart.X)
					{
						connector.Dispatcher.BeginInvoke(new PresentationState.PresentationStateEventHandler(NextButtonClicked), state);
					}
					else
					{
						connector.Dispatcher.BeginInvoke(new PresentationState.PresentationStateEventHandler(PreviousButtonClicked), state);
					}
					break;
				case DraveZo.GestureType.FINISH_PRESENTATION:
					connector.Dispatcher.BeginInvoke(new PresentationState.PresentationStateEventHandler(NextButtonClicked), state);
					break;
				default:
					break;
			}
		}

		private void Handler_OnPageAdvance(PresentationState state, SBSDKUtilities.SwipeData.SwipeDirection direction)
		{
			if (direction == SBSDKUtilities.SwipeData.SwipeDirection.UP)
			{
				NextButtonClicked(state);
			}
			else
			{
				PreviousButtonClicked(state);
			}
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			// We need to update all hooks if the client window has changed size or location
			try
			{
				int nextTimerInterval = 500;
				lock (_presentations)
				{
					foreach (PresentationState state in _presentations)
					{
						state.Visuals.HasAttachedBoard = connector.HasAttachedBoard();
						Rect windowRect = NativeInteropHelpers.GetWindowRectEx(new IntPtr(state.SlideShowWindow.HWND));
						bool bIsPositionChange = (state.Geometry.WindowRect != windowRect);
						_windowTracker_LocationAndZOrderUpdate(state, windowRect, false, false, bIsPositionChange);
						nextTimerInterval = Math.Min(nextTimerInterval, bIsPositionChange ? 50 : 500);
					}
				}
				_timer.Interval = nextTimerInterval;
			}
			catch (Exception)
			{
			}
		}

		private void _windowTracker_LocationAndZOrderUpdate(PresentationState state, Rect windowRect, bool bIsIconic, bool bIsMaximized, bool bLocationChange)
		{
			try
			{
				IntPtr slideShowWindowHandle = new IntPtr(state.SlideShowWindow.HWND);
				if (state.ReadingMode && slideShowWindowHandle != IntPtr.Zero)
				{
					// Unfortunately getting the client window handle does not work for the XPS reader so we need to use the top
					// level parent.
					slideShowWindowHandle = new IntPtr(GetTopLevelParent(slideShowWindowHandle));
				}
				IntPtr windowHandle = null != m_reducedFnPromptPresentation && IntPtr.Zero != m_reducedFnPromptPresentation.Handle ? m_reducedFnPromptPresentation.Handle : state.Visuals.TBW.Handle;
				IntPtr insertAfterWindowZOrder = NativeInteropMethods.GetWindow(
					slideShowWindowHandle,
					NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
				NativeInteropMethods.SetWindowPos(
					windowHandle,
					insertAfterWindowZOrder,
					0,
					0,
					0,
					0,
					NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE |
					NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE |
					NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE
					);
				NativeInteropMethods.SetWindowPos(
					state.Visuals.AcetateHandle,
					windowHandle,
					0,
					0,
					0,
					0,
					NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE |
					NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE |
					NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE
					);

				if (bLocationChange)
				{
					state.UpdateLocation();
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void ActivateSlideShow(PresentationState state, bool bNavigateSlides = false)
		{
			try
			{
				state.SlideShowWindow.Activate();
				if (bNavigateSlides)
				{
					// This is required for LINGO-3467 (PowerPoint 2013 only?) since our ink overlay is still below the PowerPoint presentation after calling Activate.
					try
					{
						IntPtr slideShowWindowHandle = new IntPtr(state.SlideShowWindow.HWND);
						if (state.ReadingMode && slideShowWindowHandle != IntPtr.Zero)
						{
							// Unfortunately getting the client window handle does not work for the XPS reader so we need to use the top
							// level parent.
							slideShowWindowHandle = new IntPtr(GetTopLevelParent(slideShowWindowHandle));
						}
						IntPtr insertAfterWindowZOrder = NativeInteropMethods.GetWindow(
							slideShowWindowHandle,
							NativeInteropMethods.GetWindow_Cmd.GW_HWNDPREV);
						IntPtr windowHandle = null != m_reducedFnPromptPresentation && IntPtr.Zero != m_reducedFnPromptPresentation.Handle ? m_reducedFnPromptPresentation.Handle : state.Visuals.TBW.Handle;
						NativeInteropMethods.SetWindowPos(
							windowHandle,
							insertAfterWindowZOrder,
							0,
							0,
							0,
							0,
							NativeInteropMethods.SetWindowPosFlags.SWP_NOMOVE |
							NativeInteropMethods.SetWindowPosFlags.SWP_NOSIZE |
							NativeInteropMethods.SetWindowPosFlags.SWP_NOACTIVATE
											  );
					}
					catch (Exception ex)
					{
					}
				}
			}
			catch (Exception ex)
			{
			}
		}
	
		private void PresentationWindowHandler_DismissContextMenu(PresentationState state)
		{
			if (state != null && state.Visuals.TBW != null)
			{
				state.Visuals.TBW.Dispatcher.BeginInvoke(
					new System.Action(state.Visuals.TBW.DismissContextMenu));
			}
		}
		private void InvokeMonitorForClientWindows()
		{
			if (connector != null)
			{
				try
				{
					connector.Dispatcher.BeginInvoke(new Action(monitorForClientWindows));
				}
				catch( Exception ex)
				{
				}
			}
		}

		public void monitorForClientWindowsThread(object obj)
		{
			Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:monitorForClientWindowsThread", "started");
			while(true)
			{
				if (!m_bApplicationIsActivated && !m_bNotifiedAboutActivation)
				{
					m_bNotifiedAboutActivation = NotifyForAddinProblem(m_hWnd, SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.SOFTWARE_IS_USED_NON_FULLSCREEN);
				}
				InvokeMonitorForClientWindows();
				// Note: we keep the invocation of stuff in the main thread, probably to keep things thread-safe
				if (_evStopWorkerThreads.WaitOne(monitorForClientWindowsTimeout))
				{
					break;
				}
				if (_evForceRemoveOverlay.WaitOne(0))
				{
					break;
				}
			}
			ManualResetEvent ev = obj as ManualResetEvent;
			ev.Set();
			Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:monitorForClientWindowsThread", "exiting");
		}
		private void RegisterChildOfParent(int hChild, int hParent)
		{
			lock(_windowHandlers)
			{
				foreach (int hwnd in _windowHandlers.Keys)
				{
					if (hParent == hwnd)
					{
						_windowHandlers[hwnd].RegisterChildWindow(hChild);
						break;
					}
				}
			}

		}
		public void monitorForClientWindows()
		{
			// Don't fire this again unless it had completed
			if (bMonitoringClientWindows)
			{
				return;
			}
			bMonitoringClientWindows = true;

			try
			{
				var handlesFound = new List<int>();

				int cntDocumentWindow = Application.Windows.Count;

                foreach (OWnd dw in Application.Windows)
				{
					List<int> hwndList = FindWindowsWithCaption(dw.Caption);
					foreach (int hwnd in hwndList)
					{	
						IntPtr hwndPPTtop = NativeInteropHelpers.GetTopLevelParent(new IntPtr(hwnd));
						int iHwndPPTtop = hwndPPTtop.ToInt32();
						if (!NativeInteropMethods.IsWindowVisible(new IntPtr(iHwndPPTtop)))
						{
							// PowerPoint on another session
							break;
						}

						string sClassNameOfHwnd = NativeInteropHelpers.GetClassNameWrapper(new IntPtr(hwnd));
						string sTextHwnd = NativeInteropHelpers.GetWindowTextWrapper(new IntPtr(hwnd));
						if (sClassNameOfHwnd != null)
						{
							if (sClassNameOfHwnd.ToLowerInvariant().StartsWith("dr:"))
							{
								RegisterChildOfParent(hwnd, iHwndPPTtop);
								continue;
							}
							else if (sClassNameOfHwnd.ToLowerInvariant().StartsWith("mdiclient"))
							{
								RegisterChildOfParent(hwnd, iHwndPPTtop);
								continue;
							}
							else if (sTextHwnd.ToLowerInvariant().Equals("slide") || sClassNameOfHwnd.ToLowerInvariant().StartsWith("mdiclass"))
							{
								RegisterChildOfParent(hwnd, iHwndPPTtop);
							}
						}
						handlesFound.Add(iHwndPPTtop);
						if (!_windowHandlers.ContainsKey(iHwndPPTtop))
						{
							if (!pendingXMLAnnotHandlers.Contains(iHwndPPTtop))
							{
								lock(pendingXMLAnnotHandlers)
								{
									pendingXMLAnnotHandlers.Add(iHwndPPTtop);
								}
								if (!selector.AcceptToolChanges)
								{
									selector.AcceptToolChanges = true;
								}
								if (connector != null)
								{
									AddXMLAnnotHandler(iHwndPPTtop);
								}
							}
						}
						else
						{
							if (connector != null)
							{
								connector.Dispatcher.BeginInvoke(
									new UpdateAttachedWindowBoardListDelegate(UpdateAttachedWindowBoardList), 
									new object[] { _windowHandlers[iHwndPPTtop] });
							}

							// This handles the scenario where a presentation is opened after the add-in is launched
							// (e.g. explicitly opening the file or having crash recovery open the file)
							// If the window is not the active window, we don't do anything because we might mess
							// up the warning for slide show without annotations enabled...
							if (_presentations.Count == 0 &&
								dw == Application.ActiveWindow)
							{
								bool bState = IsPresentationImpaired(Application.ActivePresentation);
								if (windowHasDisabledDocument.ContainsKey(iHwndPPTtop) &&
									bState != windowHasDisabledDocument[iHwndPPTtop])
								{
									windowHasDisabledDocument[iHwndPPTtop] = bState;
									if (connector != null)
									{
										connector.Dispatcher.BeginInvoke(
											new UpdateXMLAnnotationHandlerDelegate(UpdateXMLAnnotHandler),
											new object[] { iHwndPPTtop });
									}
								}
							}
						}
					}
				}
				var handlersToRemove = new List<int>();
				lock(_windowHandlersSyncRoot)
				{
					foreach (int entry in _windowHandlers.Keys)
					{
						if (!handlesFound.Contains(entry))
						{
							handlersToRemove.Add(entry);
						}
					}
					RemoveWindowHandlers(handlersToRemove);
				}
			}
			catch (Exception ex)
			{
				Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:monitorForClientWindows",
						   "Exception is: ", ex.Message);
				_evStopWorkerThreads.WaitOne(200);
				// ignore exceptions while monitoring for client windows
			}
			bMonitoringClientWindows = false;
		}
		private bool WindowHasActivePresentation(SBSDKUtilities.XmlAnnotWindowHandler handler)
		{
			bool bFound = false;
			if (handler == null || handler.InkOverlay == null)
			{
				return false;
			}
			lock (_presentations)
			{
				foreach (var state in _presentations)
				{
					int iHwndPPTtop = GetTopLevelParent(new IntPtr(state.SlideShowWindow.HWND));
					if (iHwndPPTtop == handler.InkOverlay.AttachedHWND)
					{
						bFound = true;
						break;
					}
				}
			}
			return bFound;
		}
		private bool NotifyForAddinProblem(int hWndParent, SBSDKUtilities.ReducedFunctionalityDialog.ProblemType problemType)
		{
			Rect rcParent = NativeInteropHelpers.GetWindowRectEx(new IntPtr(hWndParent));
			if (rcParent.Width == 0 || rcParent.Height == 0)
			{
				// The PowerPoint window is not ready
				return false;
			}
			connector.Dispatcher.BeginInvoke(new Action<Rect, SBSDKUtilities.ReducedFunctionalityDialog.ProblemType>(ShowReducedFunctionalityPrompt),
				rcParent, problemType);
			return true;
		}

		private void ShowReducedFunctionalityPrompt(Rect rcParent, SBSDKUtilities.ReducedFunctionalityDialog.ProblemType problemType)
		{
			if (!commsClient.Connected)
			{
				// We do not want to show reduced functionality prompt when VelleVio is not running.
				return;
			}
			if (bIsXP || bIsOffice2003)
			{
				// Fix for LINGO-2362, PPT-XP shows a notification on every slide change
				if (bPopUpMsgShownXP)
				{
					return;
				}
			}
			if (problemType == SBSDKUtilities.ReducedFunctionalityDialog.ProblemType.SLIDE_SHOW_IS_GREYED_OUT_ON_XP)
			{
				bPopUpMsgShownXP = true;
				Settings.SetSetting(null, "PPTPopUpMsgXP", 1);
			}
			SBSDKUtilities.ReducedFunctionalityDialog frm = new SBSDKUtilities.ReducedFunctionalityDialog(problemType);
			if (rcParent.Width == 0 ||
				rcParent.Height == 0 ||
				rcParent.Left <= -32000 ||
				rcParent.Top <= -32000)
			{
				// The window is maximized or minimized, we do not have an initial window position (Office 2013)
				frm.StartPosition = FormStartPosition.CenterScreen;
			}
			else
			{
				frm.Left = (int)(rcParent.Left + rcParent.Width / 2 - 100);
				frm.Top = (int)(rcParent.Top + rcParent.Height / 2 - 50);
			}
			frm.ShowDialog();
		}
		public void UpdateXMLAnnotHandler(int hWnd)
		{
			if (bIsXP)
			{
				// PowerPoint on XP does not allow drawing over its window
				return;
			}
			if (!windowHasDisabledDocument.ContainsKey(hWnd))
			{
				windowHasDisabledDocument[hWnd] = false;
			}
			if (_windowHandlers.ContainsKey(hWnd))
			{
				IOverlayEx ex = _windowHandlers[hWnd].InkOverlayEx;
				if (ex != null)
				{
					if (windowHasDisabledDocument[hWnd])
					{
						ex.SendOverlayMessage("noofficepenstab");
					}
					else
					{
						ex.SendOverlayMessage("resetofficepenstab");
					}
				}
			}
		}
		public void AddXMLAnnotHandler(int hWnd)
		{
			Logger.Log(LogLevel.LOG_LEVEL_TRACE, "VelleVioPowerPointAddin:AddXMLAnnotHandler", "Creating XMLAnnotWindowHandler for {0}", hWnd);
			if (_hook == null && !bIsOffice2007)
			{
				// current limitation of Office mouse events does not consider context menu
				_hook = new MouseHook();
				MouseHook.GlobalMouseUp += MouseHook_GlobalMouseUp;
				_hook.SubscribedToGlobalMouseEvents();
			}
			m_hWnd = hWnd;
			SBSDKUtilities.XmlAnnotWindowHandler handler = null;
			bool bSetNoInkSupport = (bIsXP || !m_bApplicationIsActivated);

			IOverlayEx ex = null;
			IOverlay overlay = InitializeOverlayObjects(new System.IntPtr(m_hWnd), bSetNoInkSupport, out ex);
			if (overlay == null)
			{
				if (pendingXMLAnnotHandlers.Contains(hWnd))
				{
					lock (pendingXMLAnnotHandlers)
					{
						pendingXMLAnnotHandlers.Remove(hWnd);
					}
				}
				return;
			}

			if(!bSetNoInkSupport)
			{
				handler = new SBSDKUtilities.XmlAnnotWindowHandler(new System.IntPtr(hWnd));
				handler.PointerTypeChanged += selector.connector_ToolTypeChanged;
				handler.InkOverlay = overlay;
				handler.InkOverlayEx = ex;
			}
			if (handler != null)
			{
				// we need the handlers in the dictionary because the board might be attached later than the
				// creation of this object
				lock(_windowHandlersSyncRoot)
				{
					_windowHandlers.Add(hWnd, handler);
				}
				handler.Init();
				if (pendingXMLAnnotHandlers.Contains(hWnd))
				{
					lock (pendingXMLAnnotHandlers)
					{
						pendingXMLAnnotHandlers.Remove(hWnd);
					}
				}
				if (selector != null)
				{
					selector.AddXmlAnnotHandler(handler);
				}
			}
			UpdateXMLAnnotHandler(hWnd);
		}

		private IOverlay InitializeOverlayObjects(IntPtr hWnd, bool setNoPensTab, out IOverlayEx overlayEx)
		{
			overlayEx = null;
			IOverlay overlay = commsClient.CreateOverlayForWindow(hWnd, OverlayAccessLevel.ACCESS_LEVEL_PROTECTED);
			if (overlay != null)
			{
				overlay.Closed += overlay_Closed;
				overlayEx = commsClient.GetOverlayEx(overlay);
				if (overlayEx != null)
				{
					if (setNoPensTab)
					{
						overlayEx.SendOverlayMessage("noofficepenstab");
					}
					else
					{
						overlayEx.RegisterAddin(Process.GetCurrentProcess().Id);
						overlayEx.WriteOver += VelleVioPowerPointAddin_WriteOver;
						overlayEx.WindowRegistered(true);
						ToolbarState state;
						state = SettingsHelper.GetToolbarStateFromSettings(connector.HasAttachedBoard(), true);
						overlayEx.SetToolbarState((int)state);
					}
				}
			}
			return overlay;
		}

		private void overlay_Closed(TorneNex.IOverlay sender)
		{
			lock(_windowHandlersSyncRoot)
			{
				foreach (var handler in _windowHandlers.Values)
				{
					if (handler.InkOverlay == sender)
					{
						handler.InkOverlayEx = null;
						handler.InkOverlay = null;
					}
				}
			}
		}
		public void UpdateAttachedWindowBoardList(SBSDKUtilities.XmlAnnotWindowHandler handler)
		{
			handler.UpdateAttachedBoardList();
			if ((handler.InkOverlay == null || handler.InkOverlayEx == null))
			{
				// we should check more often until we control the window handle
				monitorForClientWindowsTimeout = (connector != null && connector.HasAttachedBoard()) ? DefaultMonitorForClientWindowsTimeoutFast : DefaultMonitorForClientWindowsTimeoutSlow;
				// in case the board was attached after the creation of the annotation window
				if (connector.HasAttachedBoard())
				{
					// We only need to register the previous/next...
					bool bSetNoInkSupport = (bIsXP || !m_bApplicationIsActivated);
					int hParent = GetTopLevelParent(handler.HWND);
					IOverlayEx ex = null;
					IOverlay overlay = InitializeOverlayObjects(new System.IntPtr(hParent), bSetNoInkSupport, out ex);
					if (overlay != null && ex != null)
					{
						handler.InkOverlay = overlay;
						handler.InkOverlayEx = ex;
					}
				}
			}
			lock (_presentations)
			{
				foreach (PresentationState state in _presentations)
				{
					if (state.Visuals.TBW != null &&
						!state.Visuals.TBW.IsPageSelectionCMShown)
					{
						_windowTracker_LocationAndZOrderUpdate(state, Rect.Empty, false, false, false);
					}
				}
			}
		}
		private int GetTopLevelParent(IntPtr hWnd)
		{
			IntPtr hWndParent;
			IntPtr hWndChild = hWnd;
			hWndParent = GetParent(hWndChild);
			while (!hWndParent.Equals(IntPtr.Zero))
			{
				hWndChild = hWndParent;
				hWndParent = GetParent(hWndChild);
			}
			return hWndChild.ToInt32();
		}
		private List<int> FindWindowsWithCaption(string caption)
		{
			SBSDKUtilities.EnumWindowData wndData = new SBSDKUtilities.EnumWindowData();
			List<int> result = new List<int>();
			wndData.caption = caption;
			GCHandle gch = GCHandle.Alloc(wndData);
			SBSDKUtilities.WindowsInteropUtils.EnumWindows(new SBSDKUtilities.WindowsInteropUtils.EnumWindowsProc(EnumWindow), GCHandle.ToIntPtr(gch));
			gch.Free();
			if (!wndData.hWnd.Equals(IntPtr.Zero))
			{
				IntPtr hWnd = wndData.hWnd;
				if (!hWnd.Equals(IntPtr.Zero) && hWnd.ToInt32() != 0)
				{
					GCHandle gch2 = GCHandle.Alloc(result);
					// Since we are matching the caption, it should be an affirmative match
					SBSDKUtilities.WindowsInteropUtils.EnumChildWindows(hWnd, new SBSDKUtilities.WindowsInteropUtils.EnumWindowsProc(EnumChildWindow), GCHandle.ToIntPtr(gch2));
					gch2.Free();
				}
			}
			return result;
		}

		private static bool EnumWindow(IntPtr hWnd, IntPtr lParam)
		{
			StringBuilder sbClassName = new StringBuilder(100);
			if (SBSDKUtilities.WindowsInteropUtils.GetClassName(hWnd, sbClassName, 100) > 0)
			{
				if (sbClassName.ToString().Equals("PPTFrameClass") || sbClassName.ToString().Equals("PP12FrameClass"))
				{
					GCHandle gch = GCHandle.FromIntPtr(lParam);
					var wndData = gch.Target as SBSDKUtilities.EnumWindowData;
					StringBuilder sbWindowName = new StringBuilder(512);
					SBSDKUtilities.WindowsInteropUtils.GetWindowText(hWnd, sbWindowName, 512);
					string name = sbWindowName.ToString();
					if (name.Contains(wndData.caption))
					{
						// For PPT widget event a single presentation instance will have multiple process
						// handles, the top-most hWnd is always associated with the active window.
						// VelleVio should not display the border for widget windows in the background.
						wndData.hWnd = hWnd;
						return false;
					}
					else if (name.Equals("Microsoft PowerPoint"))
					{
						// this handles PPT in MDI mode.
						var wndDataMDI = new MDISearchData();
						wndDataMDI.presentationTitle = wndData.caption;
						GCHandle gch2 = GCHandle.Alloc(wndDataMDI);
						// Since we are matching the caption, it should be an affirmative match
						SBSDKUtilities.WindowsInteropUtils.EnumChildWindows(hWnd, new SBSDKUtilities.WindowsInteropUtils.EnumWindowsProc(EnumChildWindowMDI), GCHandle.ToIntPtr(gch2));
						gch2.Free();
						if (wndDataMDI.hWndFound != IntPtr.Zero)
						{
							wndData.hWnd = wndDataMDI.hWndFound;
							return false;
						}
					}
				}
			}
			return true;
		}

		// On Windows XP with PowerPoint 2003, the PowerPoint editing window's parent isn't the PPTFrameClass window.
		// This causes VelleVio to not receive mouse pointer events on the PowerPoint editing window.
		// Both the floating tools pen and ink tool were broken because these tools require VelleVio to receive pointer
		// events on the PowerPoint editing window.
		// The editing window contains the ped with captions like: "Slide 1 pf6", "Slide 1 pf5", etc...
		// For PowerPoint 2013, there are new class names Dr::InkSurfaceWindow and mdiClass.
		private static bool EnumChildWindow(IntPtr hWnd, IntPtr lParam)
		{
			StringBuilder sbClassName = new StringBuilder(100);
			if (SBSDKUtilities.WindowsInteropUtils.GetClassName(hWnd, sbClassName, 100) > 0)
			{
				if (sbClassName.ToString().Equals("paneClassDC"))
				{
					if (SBSDKUtilities.WindowsInteropUtils.GetWindowText(hWnd, sbClassName, 100) > 0)
					{
						if (sbClassName.ToString().Equals("Slide"))
						{
							GCHandle gch = GCHandle.FromIntPtr(lParam);
							var list = gch.Target as List<int>;
							list.Add(hWnd.ToInt32());
						}
					}
				}
				else if (bIsOffice2013)
				{
					if (sbClassName.ToString().Equals("mdiClass") || sbClassName.ToString().Equals("Dr::InkSurfaceWindow"))
					{
						GCHandle gch = GCHandle.FromIntPtr(lParam);
						var list = gch.Target as List<int>;
						list.Add(hWnd.ToInt32());
					}
				}
			}

			return true;
		}

		// Handles PowerPoint 2010 MDI when it is enabled
		// Handles PowerPoint 2003 with "Slide x" view
		private static bool EnumChildWindowMDI(IntPtr hWnd, IntPtr lParam)
		{
			StringBuilder sbClassName = new StringBuilder(100);
			if (SBSDKUtilities.WindowsInteropUtils.GetClassName(hWnd, sbClassName, 100) > 0)
			{
				if (sbClassName.ToString().Equals("mdiClass") &&
					SBSDKUtilities.WindowsInteropUtils.GetWindowText(hWnd, sbClassName, 100) > 0)
				{
					GCHandle gch = GCHandle.FromIntPtr(lParam);
					var wndData = gch.Target as MDISearchData;
					if (sbClassName.ToString().Contains(wndData.presentationTitle))
					{
						wndData.hWndFound = hWnd;
					}
				}
			}

			return true;
		}
		private void selector_CheckSlideTransition(PresentationState state)
		{
			// This is to make sending keys to the slideshow window from the main thread
			connector.Dispatcher.BeginInvoke(new PresentationState.PresentationStateEventHandler(DoCheckSlideTransition), state);
		}

		private void DoCheckSlideTransition(PresentationState state)
		{
			List<int> shapeList = new List<int>();

			try
			{
				if (state.SlideShowWindow != null)
				{
					int idx = state.SlideShowWindow.View.Slide.SlideIndex;
					if (!state.Drawing.SlideShapeAnimation.ContainsKey(idx))
					{
						Shapes shapes = state.SlideShowWindow.View.Slide.Shapes;
						int shapeIdx = 1;
						foreach (Shape sh in shapes)
						{
							AnimationSettings animationSettings = sh.AnimationSettings;
							PpAdvanceMode adv = animationSettings.AdvanceMode;
							float advanceTime = animationSettings.AdvanceTime;
							if (adv == Microsoft.Office.Interop.PowerPoint.PpAdvanceMode.ppAdvanceOnTime && advanceTime > 0)
							{
								if (animationSettings.Animate == Microsoft.Office.Core.MsoTriState.msoTrue)
								{
									animationSettings.Animate = Microsoft.Office.Core.MsoTriState.msoFalse;
									shapeList.Add(shapeIdx);
								}
							}
							++shapeIdx;
						}
						if (shapeList.Count > 0)
						{
							state.Drawing.SlideShapeAnimation.Add(idx, shapeList);
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void AddInkFromAcetateToSlide(PresentationState state, int slideIndex)
		{
			if (state.Visuals != null && state.Visuals.Acetate != null)
			{
				List<int> groupIds;
				List<Stroke> allStrokes = state.Visuals.GetAllStrokes(out groupIds);
				if (allStrokes == null)
				{
					// This happens when a slide show finishes while we have animations on the acetate
					allStrokes = state.PreviousAnnotations;
				}
				state.Visuals.Acetate.RemoveStrokes(groupIds);
				int previousGroupId = -1;
				ShapeRange newShapes = null;
				List<string> names = new List<string>(); // We need to ungroup the shapes since PowerPoint does not support hierarchy of groups

				foreach (Stroke s in allStrokes)
				{
					if (previousGroupId != s.GroupId)	// new group of strokes
					{
						if (names.Count > 1)
						{
							newShapes = state.Presentation.Slides[slideIndex].Shapes.Range(names.ToArray());
							Shape group = newShapes.Group();
							group.Name = String.Format("VelleVioShape-Group{0}", previousGroupId);
						}
						if (names.Count > 0)
						{
							names.Clear();
						}
					}
					Shape sh = AddStrokeToSlide(state, s, slideIndex);
					if (sh != null && sh.Name != null)
					{
						names.Add(sh.Name);
					}
					if (sh != null)
					{
						sh.Tags.Add("highlighter", s.Highlighter ? "true" : "false");
					}

					previousGroupId = s.GroupId;
				}
				if (names.Count > 1)
				{
					newShapes = state.Presentation.Slides[slideIndex].Shapes.Range(names.ToArray());
					// There is a buggy case, don't delete the catch
					try
					{
						Shape group = newShapes.Group();
						group.Name = String.Format("VelleVioShape-Group{0}", previousGroupId);
					}
					catch(Exception ex)
					{
					}
				}
			}
		}

		private Shape AddStrokeToSlide(PresentationState state, Stroke s, int slideIndex)
		{
			byte opacity = s.Highlighter ? (byte)210 : s.Color.A;
			SBSDKUtilities.Line line = new SBSDKUtilities.Line(System.Drawing.Color.FromArgb(opacity, s.Color.R, s.Color.G, s.Color.B));
			line.dashArray = s.DashArray;
			line.thickness = (float)s.StrokeWidth / 2;
			line.AddPoints(s.Points);
			line.Id = s.Id;
			if (s.Points.Count == 1)
			{
				// This is a hack to maintain a clean ink shape (of at least 2 points) for the PowerPoint shape
				// We are creating a single point shape, just need to add a little length to show the stroke on
				// in PowerPoint
				Point p = s.Points[0];
				p.X += 1;
				line.AddPoint(p);
			}
			return Handler_InjectAnnotation(state, line, slideIndex);
		}

		private void MoveVelleVioPolylinesToAcetate(PresentationState state, OSlide slide)
		{
			if (state.Visuals != null && state.Visuals.Acetate != null)
			{
				state.PreviousAnnotations = new List<Stroke>();
				int nbShapes = slide.Shapes.Count;
				for (int shapeIdx = nbShapes; shapeIdx > 0; shapeIdx--)
				{
					Shape sh = slide.Shapes[shapeIdx];
					string name = sh.Name;
					if (name != null && name.StartsWith("VelleVioShape"))
					{
						if (name.StartsWith("VelleVioShape-Group"))
						{
							// It is a group, we need to ungroup it
							state.Visuals.Acetate.ForceGrouping(true);
							state.Visuals.Acetate.SetPointFilteringEnabled(false);
							ShapeRange range = sh.Ungroup();
							foreach (Shape shapeToUngroup in range)
							{
								Stroke sToAcetate = CreateStrokeFromShape(state, shapeToUngroup);
								state.PreviousAnnotations.Add(sToAcetate);

								state.Visuals.AddStroke(sToAcetate);
								shapeToUngroup.Delete();
							}
							state.Visuals.Acetate.ForceGrouping(false);
							state.Visuals.Acetate.SetPointFilteringEnabled(true);
						}
						else
						{
							state.Visuals.Acetate.ForceGrouping(true);
							state.Visuals.Acetate.SetPointFilteringEnabled(false);
							Stroke s = CreateStrokeFromShape(state, sh);
							state.Visuals.AddStroke(s);
							state.PreviousAnnotations.Add(s);
							sh.Delete();
							state.Visuals.Acetate.ForceGrouping(false);
							state.Visuals.Acetate.SetPointFilteringEnabled(true);
						}
					}
				}
			}
		}

		private Stroke CreateStrokeFromShape(PresentationState state, Shape s)
		{
			LineFormat format = s.Line;
			System.Drawing.Color clr = ColorTranslator.FromWin32(format.ForeColor.RGB);
			byte opacity = (byte)((1 - format.Transparency) * 255);
			List<double> dashStyle = ToDoubleList(format.Weight, format.DashStyle);
			var stroke = new Stroke(System.Windows.Media.Color.FromArgb(opacity, 
				clr.R, 
				clr.G, 
				clr.B), 
				format.Weight * 2);
			stroke.DashArray = dashStyle;
			int nbPoints = s.Nodes.Count;
			float[,] points = s.Vertices;
			try
			{
				if (s.Tags != null)
				{
					string sHighlighter = s.Tags["highlighter"];
					if (!String.IsNullOrEmpty(sHighlighter) && sHighlighter == "true")
					{
						stroke.Highlighter = true;
					}
					else
					{
						stroke.Highlighter = false;
					}
				}
				else
				{
					stroke.Highlighter = false;
				}
			}
			catch (Exception ex)
			{
				stroke.Highlighter = false;
			}
			for (int pointIdx = 1; pointIdx <= nbPoints; pointIdx++)
			{
				stroke.AddPoint(DocumentPointToClientPoint(state, points[pointIdx, 1], points[pointIdx, 2]));
			}
			return stroke;
		}

		private void twb_SlideChanged(PresentationState state, int slideIndex)
		{
			try
			{
				if (state.SlideShowWindow != null)
				{
					OSlide previousSlide = state.SlideShowWindow.View.LastSlideViewed;
					AddInkFromAcetateToSlide(state, previousSlide.SlideIndex);

					OSlide currentSlide = state.SlideShowWindow.View.Slide;

					MoveVelleVioPolylinesToAcetate(state, currentSlide);
					m_lastSlideDetected = currentSlide.SlideIndex;
					ClearAnnotationsList(state);
					if (slideIndex == previousSlide.SlideIndex)
					{
						RecoverSlideAnimation(state, previousSlide);
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void ClearAnnotationsList(PresentationState state)
		{
			if (state.Drawing.Annotations.ContainsKey(m_lastSlideDetected))
			{
				state.Drawing.Annotations[m_lastSlideDetected].Clear();
			}
		}
		
		#region VSTO generated code
		private void InternalStartup()
		{
			Startup += new System.EventHandler(ThisAddIn_Startup);
			Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
		}

		public void ExecuteMSO(string cmd)
        {
			if (connector != null)
			{
				connector.Dispatcher.BeginInvoke(new ExecuteMSOHandler(DoExecuteMSO), new object[] { cmd });
			}
        }

        private void DoExecuteMSO(string cmd)
        {
			try
			{
				Application.CommandBars.ExecuteMso(cmd);
			}
			catch (COMException ex)
			{
				uint code = (uint)ex.ErrorCode;
			}
			catch (Exception)
			{
				// just in case
			}
		}

		#endregion

		#region VSTO designer code
		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void Initialize()
		{
			base.Initialize();
			Application = GetHostItem<Microsoft.Office.Interop.PowerPoint.Application>(typeof(Microsoft.Office.Interop.PowerPoint.Application), "Application");
			Globals.VelleVioPowerPointAddin = this;
			System.Windows.Forms.Application.EnableVisualStyles();
			InitializeCachedData();
			InitializeControls();
			InitializeComponents();
			InitializeData();
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void FinishInitialization()
		{
			InternalStartup();
			OnStartup();
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void InitializeDataBindings()
		{
			BeginInitialization();
			BindToData();
			EndInitialization();
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private void InitializeCachedData()
		{
			if (DataHost == null)
			{
				return;
			}
			if (((ICachedDataProvider)DataHost).IsCacheInitialized)
			{
				((ICachedDataProvider)DataHost).FillCachedData(this);
			}
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private void InitializeData()
		{
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private void BindToData()
		{
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		private void StartCaching(string MemberName)
		{
			((ICachedDataProvider)DataHost).StartCaching(this, MemberName);
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		private void StopCaching(string MemberName)
		{
			((ICachedDataProvider)DataHost).StopCaching(this, MemberName);
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		private bool IsCached(string MemberName)
		{
			return ((ICachedDataProvider)DataHost).IsCached(this, MemberName);
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private void BeginInitialization()
		{
			BeginInit();
			CustomTaskPanes.BeginInit();
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private void EndInitialization()
		{
			CustomTaskPanes.EndInit();
			EndInit();
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private void InitializeControls()
		{
			CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private void InitializeComponents()
		{
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		private bool NeedsFill(string MemberName)
		{
			return ((ICachedDataProvider)DataHost).NeedsFill(this, MemberName);
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void OnShutdown()
		{
			((IDisposable)CustomTaskPanes).Dispose();
			base.OnShutdown();
		}
		#endregion

	}
}
