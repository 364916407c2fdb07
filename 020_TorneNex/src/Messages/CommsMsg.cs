using DraveZo;

namespace TorneNex.Messages
{
    /// <summary>
    /// Parameter keys, and the message types that replies name, as the server writes them.
    /// </summary>
    public static class CommsMsg
    {
        public const string AuthTokenTag = CommsStrings.ParamAuthToken;
        public const string StatusTag = CommsStrings.ParamStatus;
        public const string HWNDTag = CommsStrings.ParamHWND;
        public const string AcetateHWNDTag = CommsStrings.ParamAcetateHWND;
        public const string OverlayIdTag = CommsStrings.ParamOverlayId;
        public const string ProcessID = CommsStrings.ParamProcessID;
        public const string RegisterTag = CommsStrings.ParamRegister;
        public const string ForceGroupingTag = CommsStrings.ParamForceGrouping;
        public const string EnablePointFilteringTag = CommsStrings.ParamEnablePointFiltering;
        public const string ToolbarStateTag = CommsStrings.ParamToolbarState;
        public const string AccessLevelTag = CommsStrings.ParamAccessLevel;
        public const string ForceCreateTag = CommsStrings.ParamForceCreate;
        public const string OptsTag = CommsStrings.ParamOpts;
        public const string ViewportTag = CommsStrings.ParamViewport;
        public const string StrokesTag = CommsStrings.ParamStrokeIds;
        public const string TextTag = CommsStrings.ParamText;
        public const string StrokeIdTag = CommsStrings.ParamStrokeId;
        public const string PointsTag = CommsStrings.ParamPoints;
        public const string ColorTag = CommsStrings.ParamColor;
        public const string StrokeWidthTag = CommsStrings.ParamStrokeWidth;
        public const string CalligraphicTag = CommsStrings.ParamStrokeCalligraphic;
        public const string HighlighterTag = CommsStrings.ParamStrokeHighlighter;
        public const string DashStyleTag = CommsStrings.ParamDashStyle;
        public const string GroupIdTag = CommsStrings.ParamGroupId;
        public const string HasInkTag = "HasInk";
        public const string FindOverlayWindow = CommsStrings.MsgFindOverlayWindow;
        public const string OverlayRequest = CommsStrings.MsgOverlayRequest;
    }

    /// <summary>
    /// Message types (the "Type" value).
    /// </summary>
    public static class CommsMsgType
    {
        public const string Authenticate = CommsStrings.MsgAuthenticate;
        public const string InkEnable = CommsStrings.InkEnable;
        public const string InkDisable = CommsStrings.InkDisable;
        public const string ClearInk = CommsStrings.ClearInk;
        public const string ClearInkOnApplication = CommsStrings.ClearInkOnApplication;
        public const string IsWindowInked = CommsStrings.IsWindowInked;
        public const string InkChanged = CommsStrings.InkChanged;
        public const string RegisterAddin = CommsStrings.RegisterAddin;
        public const string WindowRegistered = CommsStrings.WindowRegistered;
        public const string OverlayMessage = CommsStrings.OverlayMessage;
        public const string SettingUpdated = CommsStrings.SettingUpdated;
        public const string FindOverlayWindow = CommsStrings.MsgFindOverlayWindow;
        public const string ConfigureOverlay = CommsStrings.MsgConfigureOverlay;
        public const string OverlaySetViewport = CommsStrings.MsgOverlaySetViewport;
        public const string OverlayRequest = CommsStrings.MsgOverlayRequest;
        public const string RegisterForOverlayEvent = CommsStrings.MsgRegisterForOverlayEvent;
        public const string UnRegisterForOverlayEvent = CommsStrings.MsgUnRegisterForOverlayEvent;
        public const string Toolbar = CommsStrings.MsgToolbar;
        public const string OverlayGroupingState = CommsStrings.MsgOverlayGroupingState;
        public const string PointFiltering = CommsStrings.MsgPointFiltering;
    }

    /// <summary>
    /// Sub types of OverlayRequest.
    /// </summary>
    public static class CommsMsgSubType
    {
        public const string GetTextForStrokes = CommsStrings.MsgSubGetTextForStrokes;
        public const string GetStroke = CommsStrings.MsgSubGetStroke;
        public const string GetAllStrokes = CommsStrings.MsgSubGetAllStrokes;
        public const string AddStroke = CommsStrings.MsgSubAddStroke;
        public const string RemoveStrokes = CommsStrings.MsgSubRemoveStrokes;
    }
}
