using System;
using System.Collections.Generic;
using System.Windows;
using LorlaLia;
using Xunit;

namespace VelleVio.Tests
{
    // VideoOverlay's choice of video players (IsVideoOverlayWindow) stands in a class derived from
    // SMARTDefaultOverlay, whose fields are WPF windows that Mono cannot load, so it is not tested
    // here. This tests the overlay's board consumer, which hands contacts on to the acetate.
    public class OverlaySBSDKConsumerTests
    {
        [Fact]
        public void OverlaySeesAContactBeforeTheAcetateAndKeepsRegistrationChanges()
        {
            List<string> calls = new List<string>();
            OverlaySBSDKConsumer acetate = new OverlaySBSDKConsumer(null, IntPtr.Zero,
                (hWnd, id, pt) => calls.Add("acetate down " + id), (hWnd, attached) => calls.Add("acetate registration"));
            OverlaySBSDKConsumer overlay = new OverlaySBSDKConsumer(acetate, IntPtr.Zero,
                (hWnd, id, pt) => calls.Add("overlay down " + id), (hWnd, attached) => calls.Add("overlay registration " + attached));

            overlay.OnContactDown(1, 7, new Point(3, 4));
            overlay.WindowRegistrationUpdated(1, true);
            overlay.Reset();
            overlay.OnContactDown(1, 8, new Point(3, 4));

            Assert.Equal(new[] { "overlay down 7", "acetate down 7", "overlay registration True", "acetate down 8" }, calls);
        }
    }
}
