#pragma warning disable 1591

namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    using Office = Microsoft.Office.Core;

    /// <summary>
    ///The SlideShowWindow object represents a slide show window
    ///</summary>
    [ComImport]
    [GuidAttribute("91493453-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifierAttribute()]
    public interface SlideShowWindow {
    
        /// <summary>
        ///Returns a SlideShowView object that represents the current running slide show.
        ///</summary>
        SlideShowView View {
            // Each get returns a fresh interface wrapper around the current view, so callers
            // should read View again rather than keep an old reference across show changes.
            [DispId(2003)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    
        /// <summary>
        ///Returns a <see cref='Presentation'/> object that represents the parent presentation of this slide show window.
        ///</summary>
        Presentation Presentation {
            // The DispId values start at 2003 in this interface, and each must stay paired with
            // its member for late-bound calls to reach the right one.
            [DispId(2004)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    
        /// <summary>
        ///Returns an <see cref='Office'/>.MsoTriState value that represents whether the slide show is displayed in full-screen mode.
        ///</summary>
        Office.MsoTriState IsFullScreen {
            // The value is an MsoTriState rather than a bool, so callers compare against msoTrue
            // instead of testing a plain boolean.
            [DispId(2005)]
            get;
        }
    
        /// <summary>
        ///Returns the operating system's window handle to the slide show.
        ///</summary>
        int HWND {
            // The handle is declared as a 32-bit int, so it must be widened to IntPtr before it is
            // passed to Win32 calls that take a window handle.
            [DispId(2010)]
            get;
        }
    
        /// <summary>
        ///See NewPowerPoint::SlideShowWindow.Activate.
        ///</summary>
        [DispId(2012)]
        void Activate();
    }
}
