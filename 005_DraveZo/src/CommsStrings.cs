/*
 * Holds the fixed strings used as message types, subtypes, event names, parameter keys and member
 * names in exchanges over the VelleVioComms library, grouped by role so both sides share one
 * spelling. The class has only public const string fields and no behavior. Because each is a
 * const, any assembly that references one copies its text in when that assembly is built. Changing
 * a value therefore means rebuilding every referencing assembly too, or the two sides will hold
 * different texts.
 */
using System;
using System.Windows;

namespace DraveZo
{
    /// <summary>
    /// Class to hold string constants used to communicate over VelleVioComms library
    /// </summary>
    public class CommsStrings
    {
        /// <summary>
        /// Message types.
        /// </summary>
        public const string MsgAuthenticate = "Authenticate";
        /// <summary>
        /// Several message names here lack the Msg prefix, but only the text of each constant ends
        /// up in a message. WindowRegistrationRequest and OverlayMessage hold the same text as the
        /// equally named constants in CommsStringsOffice.
        /// </summary>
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
        /// Message subtypes.
        /// </summary>
        public const string MsgSubGetTextForStrokes = "GetTextForStrokes";
        public const string MsgSubGetSearchDataForStrokes = "GetSearchDataForStrokes";
        public const string MsgSubGetStroke = "GetStroke";
        public const string MsgSubGetAllStrokes = "GetAllStrokes";
        public const string MsgSubAddStroke = "AddStroke";
        public const string MsgSubRemoveStrokes = "RemoveStrokes";
        /// <summary>
        /// MsgOverlayEvent and MsgOverlaySetViewport sit in the subtype group despite their Msg
        /// prefix.
        /// </summary>
        public const string MsgOverlayEvent = "OverlayEvent";
        public const string MsgOverlaySetViewport = "OverlaySetViewport";

        /// <summary>
        /// Event names.
        /// </summary>
        public const string EventClosed = "Closed";
        public const string EventStroke = "Stroke";
        public const string EventStrokeGroup = "StrokeGroup";
        public const string EventWriteOver = "WriteOver";
        public const string EventGesture = "Gesture";
        public const string EventAcetateCreated = "AcetateCreated";

        /// <summary>
        /// These five have no heading of their own and follow the event names; each identifier
        /// matches its text.
        /// </summary>
        public const string SettingUpdated = "SettingUpdated";
        public const string ClearInk = "ClearInk";
        public const string ClearInkOnApplication = "ClearInkOnApplication";
        public const string IsWindowInked = "IsWindowInked";
        public const string InkChanged = "InkChanged";

        /// <summary>
        /// Param names.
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
        /// Identifier and text differ here: ParamStrokeIds is "Strokes", while the singular
        /// ParamStrokeId below is "StrokeId". ParamStrokeHighlighter, ParamStrokeCalligraphic,
        /// ParamPointStart and ParamPointEnd likewise differ from their texts.
        /// </summary>
        public const string ParamStrokeIds = "Strokes";
        public const string ParamOpts = "Opts";
        public const string ParamStatus = "Status";
        public const string ParamText = "Text";
        public const string ParamStrokeId = "StrokeId";
        public const string ParamColor = "Color";
        public const string ParamStrokeWidth = "StrokeWidth";
        public const string ParamStrokeHighlighter = "Highlighter";
        public const string ParamStrokeCalligraphic = "Calligraphic";
        public const string ParamPoints = "Points";
        public const string ParamViewport = "Viewport";
        public const string ParamGestureType = "GestureType";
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
        /// Member Names
        /// </summary>
        public const string InkEnable = "InkEnable";
        public const string InkDisable = "InkDisable";
    }
}
