using System;

namespace DraveZo
{
    /// <summary>
    /// Logger levels; the registry's debug-level DWORD is read as one of these numbers.
    /// </summary>
    public enum LogLevel
    {
        OFF = 0,
        BUG = 1,
        ERROR = 2, Error = ERROR, LOG_LEVEL_ERROR = ERROR,
        WARNING = 3,
        INFO = 4, Info = INFO, LOG_LEVEL_INFO = INFO,
        DEBUG = 5, Debug = DEBUG,
        VERBOSE = 6, Verbose = VERBOSE, LOG_LEVEL_TRACE = VERBOSE,
        ALL = 7,
    }

    /// <summary>
    /// The kind of board tool. Pen, Eraser and Selection index DraleRix's tool XML table, so
    /// they come first and before LAST; the drawing tools come before ANNOTATION.
    /// </summary>
    public enum ToolType
    {
        Pen, PEN = Pen, ePen = Pen, PENTOOL = Pen, PenTool = Pen, MarkerPen = Pen, ACLI_TOOL_INK = Pen,
        Eraser, ERASER = Eraser, eEraser = Eraser, EraserTool = Eraser, MarkerEraser = Eraser, ACLI_TOOL_ERASER = Eraser,
        Selection, ANNOTATION = Selection, SelectionTool = Selection, MarkerPointer = Selection, HAND = Selection, eAction = Selection,
        Cursor = Selection, CURSOR = Selection, Pointer = Selection, Mouse = Selection,
        LAST,
        Highlighter, HIGHLIGHTER = Highlighter, HighlighterTool = Highlighter, HighlightPen = Highlighter, MarkerHighlighter = Highlighter, ACLI_TOOL_HIGHLIGHTER = Highlighter, eHighlighter = Highlighter,
        Other, MODE = Other, UNKNOWN = Other,
        UnSet, UNDEFINED = UnSet, None = UnSet, Null = UnSet, eInkTools = UnSet,
        CalligraphicInk, eCalligraphicInk = CalligraphicInk,
    }

    /// <summary>
    /// Board pen sizes, thinnest first.
    /// </summary>
    public enum PenSize
    {
        Thinner, THIN_INKTOOL = Thinner,
        Thin, NORMAL_SBWIDTH = Thin,
        Thick, THICK_INKTOOL = Thick,
        Thicker, THICKEST_SBWIDTH = Thicker,
    }

    /// <summary>
    /// Pen colours the board tools take; None leaves the colour to the board.
    /// </summary>
    public enum PenColor
    {
        None, NoColor = None, Transparent = None, Auto = None,
        Black,
        Red,
        Green,
        Blue,
        Yellow, HighlighterYellow = Yellow,
        Highlighter, HighlighterGreen = Highlighter,
    }

    /// <summary>
    /// How the toolbar is shown (the "ToolbarMode" setting).
    /// </summary>
    public enum ToolbarState
    {
        ShowAlways = 0, Auto = ShowAlways, Attached = ShowAlways, None = ShowAlways, NONE = ShowAlways, ORIGINAL_TOOLBAR = ShowAlways, OVERLAYCLOSING = ShowAlways,
        VISIBLE = ShowAlways, VISIBLE_Y_TOOLS = ShowAlways, // 021's Office tools panel shows through MenuPanelInactive, not a state
        ShowIfForeground = 1, FEATUREPANEL = ShowIfForeground, TrackingOnly = ShowIfForeground,
        ShowTemporary = 2, FEATURETILE = ShowTemporary, FullScreen = ShowTemporary, // hidden over a full-screen window until shown for a while
        HIDDEN = 3, Hiding = HIDDEN, TRANSITION = HIDDEN, TB_HIDE = HIDDEN, TrackingAndAttached = HIDDEN, // shown only on a window with ink
        NORMAL = 4, UNINITIALIZED = NORMAL, Minimal = NORMAL, // never shown (001's start value, until the settings are read)
        PRESENTATION_STATE = 5, // a slide show runs in the window, with its own toolbar (018)
    }

    public enum SkinType
    {
        Standard, standard = Standard, SI = Standard, VelleVio = Standard, SMART = Standard, SKIN_BLACK_DX9 = Standard,
        Corporate, corporate = Corporate, MeetingPro = Corporate, MeetingProLauncher = Corporate, SKIN_CORPORATE_DX9 = Corporate,
        Unified,
        Touch,
        Small,
        NEXT,
    }

    /// <summary>
    /// What an overlay does over its application. Modes from NoBoards on are the ones without
    /// boards (callers compare with &lt; and &gt;=).
    /// </summary>
    public enum OverlayMode
    {
        Active, VELLEVIOMODE = Active, UserMode = Active, TransparentMode = Active, VelleVioActive = Active, Overlay = Active, DRAW = Active,
        BackgroundOnlyActive, VELLEVIONOMENUMODE = BackgroundOnlyActive, AwesomeMode = BackgroundOnlyActive, StationaryMode = BackgroundOnlyActive,
        Disabled, OVERLAYMODE = Disabled, DefaultMode = Disabled, OffMode = Disabled, Off = Disabled,
        BackgroundOnly, VELLEVIOPENMODE = BackgroundOnly, WritingMode = BackgroundOnly, InactiveMode = BackgroundOnly, Suspended = BackgroundOnly,
        NoBoards, HIDDEN = NoBoards, NoBoard = NoBoards, InstantMode = NoBoards, RecordingMode = NoBoards, InActiveMouse = NoBoards, AUTO_RESETTER = NoBoards,
        VideoOverlay, NOMENU = VideoOverlay,
    }

    /// <summary>
    /// The "StartupMode" setting, a set of flags.
    /// </summary>
    [Flags]
    public enum StartupMode
    {
        COMPLETE = 0, None = COMPLETE,
        HIDDEN = 1, StartWithWindows = HIDDEN,
        VISIBLE = 2, StartHidden = VISIBLE,
        SIMPLE_INK = 4,
        LEGACY_INK_MODE = 8,
    }
}
