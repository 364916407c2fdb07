/*
 * Reads slide-show state from a PowerPoint SlideShowWindow through COM interop and reports it as
 * slide counts, indices, names and screen rectangles. Most queries check the window, and where
 * they read it the view, first, and treat an ended show as having no slides or no current slide.
 * Assigning a new window through the SlideShowWindow property clears the cached presentation
 * rectangle, so GetPresentationRect goes back to reading window bounds. GetSlideNames relies on
 * GetSlideCount both to size its array and to decide whether to return null.
 */
using Microsoft.Office.Interop.PowerPoint;
using VelleVio.PPTToolbar;
using DraveZo;
using System;
using System.Windows;

namespace TelbeNor
{
    public class PPTInfoProvider : IPPTInfoProvider
    {
        private SlideShowWindow _slideShowWindow;
        /// <summary>
        /// Rect.Empty means nothing is cached; GetPresentationRect queries the window only while
        /// this is empty, and subclasses may fill it.
        /// </summary>
        protected Rect presentationRect = Rect.Empty;

        public PPTInfoProvider(SlideShowWindow slideShowWindow)
        {
            SlideShowWindow = slideShowWindow;
        }

        public SlideShowWindow SlideShowWindow
        {
            get
            {
                return _slideShowWindow;
            }

            set
            {
                // Cleared before the swap so bounds taken from the previous window are not reused
                // for the new one.
                presentationRect = Rect.Empty;
                _slideShowWindow = value;
            }
        }

        public int GetSlideCount()
        {
            // An ended show counts as zero slides even though the presentation still holds them.
            if (SlideShowWindow == null || SlideShowWindow.View.State == PpSlideShowState.ppSlideShowDone)
                return 0;
            return SlideShowWindow.Presentation.Slides.Count;
        }

        /// <summary>
        /// Returns -1 when there is no window or view or the show has ended, -5 when a COM call
        /// throws, 0 when the view has no slide, and otherwise the 1-based SlideIndex; clickIndex
        /// is set only once the view has been read.
        /// </summary>
        public int GetCurrentSlideIndex(out int clickIndex)
        {
            // Set before anything else so every return path, including the catch, leaves the out
            // parameter defined.
            clickIndex = -1;
            try
            {
                if (SlideShowWindow != null && SlideShowWindow.View != null)
                {
                    if (SlideShowWindow.View.State == PpSlideShowState.ppSlideShowDone)
                        return -1;
                    clickIndex = SlideShowWindow.View.GetClickIndex();
                    return SlideShowWindow.View.Slide == null ? 0 : SlideShowWindow.View.Slide.SlideIndex;
                }
            }
            catch (Exception)
            {
                return -5;
            }

            return -1;
        }

        /// <summary>
        /// Returns null when GetSlideCount is 0; otherwise each slide lands at SlideIndex - 1, so
        /// slide 3 is stored in names[2].
        /// </summary>
        public string[] GetSlideNames()
        {
            int count = GetSlideCount();
            string[] names = null;

            if (count > 0)
            {
                names = new string[count];

                foreach (Slide s in SlideShowWindow.Presentation.Slides)
                {
                    string stringForIndex = "";

                    // Title, text frame and text are checked in turn, so the title's text is read
                    // only when all three report msoTrue.
                    if (s.Shapes.HasTitle == Microsoft.Office.Core.MsoTriState.msoTrue)
                    {
                        if (s.Shapes.Title.HasTextFrame == Microsoft.Office.Core.MsoTriState.msoTrue)
                        {
                            if (s.Shapes.Title.TextFrame.HasText == Microsoft.Office.Core.MsoTriState.msoTrue)
                                stringForIndex = s.Shapes.Title.TextFrame.TextRange.Text;
                        }
                    }

                    // Falls back to the first placeholder, using a 1-based COM index, when the
                    // title gave nothing; if that lookup throws, the text stays empty.
                    if (stringForIndex.Length == 0)
                    {
                        try
                        {
                            var potentialPlaceholder = s.Shapes.Placeholders[1];
                            stringForIndex = potentialPlaceholder.HasTextFrame == Microsoft.Office.Core.MsoTriState.msoTrue && potentialPlaceholder.TextFrame.HasText == Microsoft.Office.Core.MsoTriState.msoTrue ?
                                potentialPlaceholder.TextFrame.TextRange.Text : "";
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Whitespace-only text counts as no text, so such a slide gets the format that
                    // takes only its index.
                    if (string.IsNullOrWhiteSpace(stringForIndex))
                        names[s.SlideIndex - 1] = string.Format(StringConstants.STR_PPT_SLIDE_NO_TEXT, s.SlideIndex);
                    else
                        names[s.SlideIndex - 1] = string.Format(StringConstants.STR_PPT_SLIDE_TEXT, s.SlideIndex, stringForIndex);
                }
            }

            return names;
        }

        /// <summary>
        /// Matches on the slide's Name property, not its title text, and the first match wins; 0
        /// means no match or no window, which never collides with a real 1-based index.
        /// </summary>
        public int GetIndexForPage(string pageName)
        {
            if (SlideShowWindow != null)
            {
                foreach (Slide s in SlideShowWindow.Presentation.Slides)
                {
                    if (s.Name == pageName)
                        return s.SlideIndex;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the cached rectangle when one is set, and otherwise asks the native helper for
        /// the window's bounds; with no window and no cache it returns Rect.Empty.
        /// </summary>
        public virtual Rect GetPresentationRect()
        {
            Rect rc = presentationRect;
            if (SlideShowWindow != null && presentationRect.IsEmpty)
            {
                rc = NativeInteropHelpers.GetWindowRectEx(new IntPtr(SlideShowWindow.HWND));
            }
            return rc;
        }

        public bool ShouldEnablePreviousBtn()
        {
            // An ended show always enables the Previous button.
            if (SlideShowWindow != null && SlideShowWindow.View != null && SlideShowWindow.View.State == PpSlideShowState.ppSlideShowDone)
                return true;

            bool shouldEnable = true;
            if (SlideShowWindow != null && SlideShowWindow.View != null && SlideShowWindow.View.Slide != null)
            {
                SlideShowWindow.View.GetClickIndex();
                // Disabled only on slide 1 at click index 0; on slide 1 after one click the index
                // is 1 and the button stays enabled.
                shouldEnable = SlideShowWindow.View.Slide.SlideIndex != 1 || SlideShowWindow.View.GetClickIndex() > 0;
            }
            return shouldEnable;
        }

        public IntPtr GetSlideShowHandle()
        {
            // Requires a non-null SlideShowWindow, because HWND is read without a check.
            return new IntPtr(SlideShowWindow.HWND);
        }
    }
}
