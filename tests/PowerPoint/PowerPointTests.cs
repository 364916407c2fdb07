using System;
using DraveZo;
using Microsoft.Office.Interop.PowerPoint;
using TelbeNor;
using VelleVio.PPTToolbar;
using Xunit;

namespace VelleVio.Tests
{
    public class PowerPointTests
    {
        [Fact]
        public void GeometryConvertsPixelsAndSlidePoints()
        {
            PowerPointGeometry.Init(1.5, 1.25);
            try
            {
                Assert.Equal(720f, PowerPointGeometry.PixelsToPointsX(1440), 3);
                Assert.Equal(72f, PowerPointGeometry.PixelsToPointsY(120), 3);
                Assert.Equal(1440.0, PowerPointGeometry.PointsToPixelsX(720f), 3);
                // The slide shown at twice its size: 1440 px are 360 pt of the slide, and back.
                Assert.Equal(360f, PowerPointGeometry.PixelsToScaledPointsX(1440, 2.0), 3);
                Assert.Equal(1440.0, PowerPointGeometry.ScaledPointsToPixelsX(360f, 2.0), 3);
                // A scale within 0.003 of zero counts as 1.
                Assert.Equal(96f, PowerPointGeometry.PixelsToScaledPointsY(160, 0.002), 3);
            }
            finally
            {
                PowerPointGeometry.Init(1.0, 1.0);
            }
        }

        private static SlideShowWindowClass RunShow(out Presentation pres)
        {
            pres = new Application().Presentations.Add();
            pres.Slides.Add(1, PpSlideLayout.ppLayoutTitle).Shapes.Title.TextFrame.TextRange.Text = "Intro";
            pres.Slides.Add(2, PpSlideLayout.ppLayoutBlank);
            return pres.SlideShowSettings.Run();
        }

        // PPTInfoProvider takes 002's embedded SlideShowWindow interface, which only 002 can name.
        private static IPPTInfoProvider Provider(SlideShowWindowClass wn)
        {
            return (IPPTInfoProvider)Activator.CreateInstance(typeof(PPTInfoProvider), wn);
        }

        [Fact]
        public void InfoProviderReadsTheRunningShow()
        {
            Presentation pres;
            SlideShowWindowClass wn = RunShow(out pres);
            IPPTInfoProvider info = Provider(wn);
            int click;

            Assert.Equal(2, info.GetSlideCount());
            Assert.Equal(new[] { string.Format(StringConstants.STR_PPT_SLIDE_TEXT, 1, "Intro"), string.Format(StringConstants.STR_PPT_SLIDE_NO_TEXT, 2) }, info.GetSlideNames());
            Assert.Equal(2, info.GetIndexForPage(pres.Slides[2].Name));
            Assert.Equal(0, info.GetIndexForPage("Slide0"));
            Assert.Equal(1, info.GetCurrentSlideIndex(out click));
            Assert.False(info.ShouldEnablePreviousBtn());

            wn.View.GotoClick(1);
            Assert.Equal(1, info.GetCurrentSlideIndex(out click));
            Assert.Equal(1, click);
            Assert.True(info.ShouldEnablePreviousBtn());

            wn.View.Next();
            Assert.Equal(2, info.GetCurrentSlideIndex(out click));
            wn.View.Next();
            // Past the last slide: the show is done, has no slides to offer and can step back.
            Assert.Equal(-1, info.GetCurrentSlideIndex(out click));
            Assert.Equal(-1, click);
            Assert.Equal(0, info.GetSlideCount());
            Assert.Null(info.GetSlideNames());
            Assert.True(info.ShouldEnablePreviousBtn());
        }

        [Fact]
        public void InfoProviderReportsAShowItCanNoLongerRead()
        {
            Presentation pres;
            IPPTInfoProvider info = Provider(RunShow(out pres));
            pres.Slides.Items.Clear();
            int click;

            Assert.Equal(ToolBarWindow.PPTAccessError, info.GetCurrentSlideIndex(out click));
        }
    }
}
