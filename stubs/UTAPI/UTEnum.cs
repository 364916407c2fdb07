// Stand-in for the enums of the outside usage-tracking library (UTEnum): only the members the callers use.
namespace UTEnum
{
    public enum Events
    {
        ACETATELAYER_EVENT, ANNOTATIONS_EVENT, COMMAND, ConvertToText, CopyAnnotation, DLG_SETTINGS, DeleteAnnotation,
        FloatingToolbarDialOpened, GENERIC_CLICK, Help_Main_Dialog, INKNOTES_SETTINGS, MoveAnnotation, NullConfigurationChanged,
        OVERLAY_INIT, POS_HELPCENTER, POS_PELVILIO, POS_SETTINGS_GENERAL, RUNTIME_ERROR, SMART_NOTE, USR_MEDIA_PANEL,
        UsingDefaultOverlay, VERSIONS_INFO, VelleVioActivatedChanged, WINDOWEVENTS, eClearAll, eScreenCapture,
        eSetCalligraphicPen, eSetEraser, eSetHighlighter, eSetPen, eVelleVioAbout, eVelleVioHelp,
    }

    public enum Methods
    {
        ACTION, BTN_CLICK, BUTTON_CLICK, END, INFO, Initiate, LOG, LoadFrame, NULL, NullOverlay, PRODUCT_USE, PROPERTYCHANGE,
        SB_Ink, Unknown, mLocal, mouse_click,
    }

    public enum Params
    {
        ADDITIONAL_INFO, AppName, BUTTON, CONNECTED_DEVICE, ContactMode, DELETE_AFTER_CONVERTLAYER, FILE_PATH, INAPP_STARTUP_MODE,
        INPUTVALUE, MENU_ITEM_SELECTED, NAME, NEW_NOTE_OPACITY, NumberOfAnnotations, OPTION, OUTPUTTYPE, OUTPUTVALUE,
        OVERLAY_INIT_PROCESS_NAME, OVERLAY_INIT_TYPE, PELVILIO_LAUNCH_STOP, POS_HELPTOPICS_TITLE, PROCESS, RUNTIME_ERROR_TYPE,
        STARTUP_MODE, TOOLBAR_USAGE_MODE, USE_DROP_SHADOWS, VALUE, VelleVioState, WidgetAttribute, eAppName, eColor, eInputType,
        eToggle, eWidth,
    }

    public enum SMARTProducts { DOC_VIEWER, INK, SI2 }

    public enum TrackedSoftwareTypes { BASIC, DESK_TOP, WPF }
}
