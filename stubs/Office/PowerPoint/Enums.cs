// Stand-in for PowerPoint's enums (Microsoft.Office.Interop.PowerPoint Pp*): the members the add-in
// and the host stand-in use, with the type library's values.
namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideShowPointerType
    {
        ppSlideShowPointerArrow = 1,
        ppSlideShowPointerPen = 2,
        ppSlideShowPointerAutoArrow = 4,
        ppSlideShowPointerEraser = 5,
    }

    public enum PpSlideShowState
    {
        ppSlideShowRunning = 1,
        ppSlideShowDone = 5,
    }

    public enum PpMouseActivation
    {
        ppMouseClick = 1,
        ppMouseOver = 2,
    }

    public enum PpActionType
    {
        ppActionMixed = -2,
        ppActionNone = 0,
        ppActionNextSlide = 1,
        ppActionPreviousSlide = 2,
        ppActionFirstSlide = 3,
        ppActionLastSlide = 4,
        ppActionEndShow = 6,
        ppActionHyperlink = 7,
        ppActionRunMacro = 8,
    }

    public enum PpAdvanceMode
    {
        ppAdvanceOnClick = 1,
        ppAdvanceOnTime = 2,
    }

    public enum PpSoundEffectType
    {
        ppSoundNone = 0,
        ppSoundFile = 2,
    }

    public enum PpSlideLayout
    {
        ppLayoutTitle = 1,
        ppLayoutText = 2,
        ppLayoutTitleOnly = 11,
        ppLayoutBlank = 12,
    }
}
