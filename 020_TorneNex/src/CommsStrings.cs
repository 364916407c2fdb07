/*
 * Holds fixed string names as compile-time constants. They cover message types, message subtypes,
 * event names and parameter keys. The class has no methods or state; its values are read wherever
 * the constants are referenced.
 */
using System;
using System.Linq;

namespace TorneNex
{
	/// <summary>
	/// No access modifier is declared, so the class is internal to its assembly. Each member is a
	/// const, so its value is copied into referencing code at compile time and a change takes
	/// effect only after a rebuild.
	/// </summary>
	class CommsStrings
	{
		/// <summary>
		/// The value drops the Msg prefix, while the next four constants have no prefix and equal
		/// their names.
		/// </summary>
		public const string MsgAuthenticate = "Authenticate";
		public const string RegisterAddin = "RegisterAddin";
		public const string WindowRegistrationRequest = "WindowRegistrationRequest";
		public const string WindowRegistered = "WindowRegistered";
		public const string OverlayMessage = "OverlayMessage";
		public const string MsgFindOverlayWindow = "FindOverlayWindow";
		public const string MsgConfigureOverlay = "ConfigureOverlay";
		public const string MsgOverlayRequest = "OverlayRequest";
		public const string MsgRegisterForOverlayEvent = "RegisterForOverlayEvent";
		public const string MsgUnRegisterForOverlayEvent = "UnRegisterForOverlayEvent";
		public const string MsgToolbar = "Toolbar";
		public const string MsgOverlayGroupingState = "OverlayGroupingState";
		public const string MsgPointFiltering = "PointFiltering";
		/// <summary>
		/// MsgSub values also drop their prefix, e.g. MsgSubGetStroke is the text GetStroke, so
		/// match on the value, not the constant name.
		/// </summary>
		public const string MsgSubGetTextForStrokes = "GetTextForStrokes";
		public const string MsgSubGetSearchDataForStrokes = "GetSearchDataForStrokes";
		public const string MsgSubGetStroke = "GetStroke";
		public const string MsgSubGetAllStrokes = "GetAllStrokes";
		public const string MsgSubAddStroke = "AddStroke";
		public const string MsgSubRemoveStrokes = "RemoveStrokes";
		public const string MsgOverlayEvent = "OverlayEvent";
		public const string MsgOverlaySetViewport = "OverlaySetViewport";
		/// <summary>
		/// Event constants hold bare names such as Closed or Stroke, with no Event prefix in the
		/// value.
		/// </summary>
		public const string EventClosed = "Closed";
		public const string EventStroke = "Stroke";
		public const string EventStrokeGroup = "StrokeGroup";
		public const string EventWriteOver = "WriteOver";
		public const string EventGesture = "Gesture";
		public const string EventAcetateCreated = "AcetateCreated";
		public const string SettingUpdated = "SettingUpdated";

		/// <summary>
		/// These four constants have no prefix in either name or value.
		/// </summary>
		public const string ClearInk = "ClearInk";
		public const string ClearInkOnApplication = "ClearInkOnApplication";
		public const string IsWindowInked = "IsWindowInked";
		public const string InkChanged = "InkChanged";

		/// <summary>
		/// Param values mostly equal the name minus Param, e.g. ParamType is Type.
		/// </summary>
		public const string ParamType = "Type";
		public const string ParamSubType = "SubType";
		public const string ParamAuthToken = "AuthToken";
		public const string ParamGroupId = "GroupId";
		public const string ParamHWND = "HWND";
		public const string ParamAcetateHWND = "AcetateHWND";
		public const string ParamOverlayId = "OverlayId";
		public const string ParamProcessID = "ProcessID";
		public const string ParamForceCreate = "ForceCreate";
		/// <summary>
		/// This breaks that pattern: the value is the plural Strokes, not StrokeIds, while
		/// ParamStrokeId below stays StrokeId.
		/// </summary>
		public const string ParamStrokeIds = "Strokes";
		public const string ParamOpts = "Opts";
		public const string ParamStatus = "Status"; // return status from overlay calls
		public const string ParamText = "Text";
		public const string ParamStrokeId = "StrokeId";
		public const string ParamColor = "Color";
		public const string ParamStrokeWidth = "StrokeWidth";
		/// <summary>
		/// The value drops the Stroke part and is just Highlighter; ParamStrokeCalligraphic below
		/// does the same.
		/// </summary>
		public const string ParamStrokeHighlighter = "Highlighter";
		public const string ParamStrokeCalligraphic = "Calligraphic";
		public const string ParamPoints = "Points";
		public const string ParamViewport = "Viewport";
		public const string ParamGestureType = "GestureType";
		/// <summary>
		/// Word order flips in the values: ParamPointStart is StartPoint, and ParamPointEnd is
		/// EndPoint.
		/// </summary>
		public const string ParamPointStart = "StartPoint";
		public const string ParamPointEnd = "EndPoint";
		public const string ParamKey = "Key";
		public const string ParamAccessLevel = "AccessLevel";
		public const string ParamForceGrouping = "ForceGrouping";
		public const string ParamEnablePointFiltering = "EnablePointFiltering";
		public const string ParamDashStyle = "DashStyle";
		public const string ParamToolbarState = "ToolbarState";
		public const string ParamRegister = "Register";

		/// <summary>
		/// These values match their names exactly.
		/// </summary>
		public const string InkEnable = "InkEnable";
		public const string InkDisable = "InkDisable";
	}
}
