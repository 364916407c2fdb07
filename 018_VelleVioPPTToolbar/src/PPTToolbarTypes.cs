using System;
using System.Windows;

namespace VelleVio.PPTToolbar
{
    /// <summary>
    /// What the toolbar and the pointer window read from the running show (002's PPTInfoProvider).
    /// </summary>
    public interface IPPTInfoProvider
    {
        int GetSlideCount();
        int GetCurrentSlideIndex(out int clickIndex);
        string[] GetSlideNames();
        int GetIndexForPage(string pageName);
        Rect GetPresentationRect();
        bool ShouldEnablePreviousBtn();
        IntPtr GetSlideShowHandle();
    }

    /// <summary>
    /// The "PowerPointToolbarMode" setting, written by the settings program (011). Minimal is the
    /// hidden toolbar.
    /// Bit 0 hides the toolbar, and bits 1 and 2 set orientation. ShowToolbar is 0, so the
    /// toolbar is tested through the HideToolbar bit. Loading checks only the horizontal bit,
    /// and anything else selects vertical.
    /// </summary>
    [Flags]
    public enum PPTToolbarMode
    {
        ShowToolbar = 0x0,
        HideToolbar = 0x1,
        Minimal = HideToolbar,
        HorizontalOrientation = 0x2,
        VerticalOrientation = 0x4,
    }

    public delegate void ButtonClickHandler();
    public delegate void CloseButtonClickHandler();
    public delegate void SlideChangedHandler(int beforeChangeIndex);
    public delegate void ActionRequestHandler(string requestType, params object[] args);
}
