// Stand-in for PowerPoint's slide show (Microsoft.Office.Interop.PowerPoint SlideShowWindow and
// SlideShowView), implementing 002's interfaces. Plain state: the slide shown, the clicks played on
// it and the pointer; stepping past the last slide ends on the show's last screen (Done), and Exit
// ends the show, raising SlideShowEnd.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class SlideShowWindowClass : SlideShowWindow
    {
        public readonly SlideShowViewClass View;
        public Presentation Presentation { get; private set; }
        public MsoTriState IsFullScreen { get; set; } = MsoTriState.msoTrue;
        public int HWND { get; set; } = ++Application.lastHwnd;

        internal SlideShowWindowClass(Presentation presentation)
        {
            Presentation = presentation;
            View = new SlideShowViewClass(this);
        }

        SlideShowView SlideShowWindow.View { get { return View; } }

        /// <summary>Brings the show to the front: nothing to keep.</summary>
        public void Activate() { }
    }

    public class SlideShowViewClass : SlideShowView
    {
        private readonly SlideShowWindowClass window;

        /// <summary>Index (from 1) of the slide shown, and the clicks played on it.</summary>
        private int CurrentIndex = 1, ClickIndex;

        public PpSlideShowPointerType PointerType { get; set; } = PpSlideShowPointerType.ppSlideShowPointerAutoArrow;
        public PpSlideShowState State { get; set; } = PpSlideShowState.ppSlideShowRunning;
        public Slide LastSlideViewed { get; private set; }
        public ColorFormat PointerColor { get; } = new ColorFormat();

        internal SlideShowViewClass(SlideShowWindowClass window) { this.window = window; }

        public Slide Slide { get { return window.Presentation.Slides[CurrentIndex]; } }

        public void Next()
        {
            if (CurrentIndex < window.Presentation.Slides.Count)
                GotoSlide(CurrentIndex + 1);
            else
                State = PpSlideShowState.ppSlideShowDone;
        }

        public void Previous()
        {
            if (State == PpSlideShowState.ppSlideShowDone)
                State = PpSlideShowState.ppSlideShowRunning;
            else if (CurrentIndex > 1)
                GotoSlide(CurrentIndex - 1);
        }

        public void GotoSlide(int Index, MsoTriState ResetSlide = MsoTriState.msoTrue)
        {
            LastSlideViewed = Slide;
            CurrentIndex = Index;
            ClickIndex = 0;
            State = PpSlideShowState.ppSlideShowRunning;
        }

        public void Exit()
        {
            State = PpSlideShowState.ppSlideShowDone;
            window.Presentation.SlideShowWindow = null;
            window.Presentation.Application.ShowEnded(window.Presentation);
        }

        public void GotoClick(int Index) { ClickIndex = Index; }

        public int GetClickIndex() { return ClickIndex; }
    }
}
