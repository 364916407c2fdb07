using System.Windows;
using BelnoRex;
using Xunit;

namespace VelleVio.Tests
{
    public class SkipStateTests
    {
        [Fact]
        public void AJumpIsSkippedUntilThePenComesBack()
        {
            var ss = new SkipState();
            ss.Reset(new Point(0, 0));
            Assert.False(ss.ShouldSkip(new Point(100, 70)));
            // More than 100 across is a jump; a point within 30 of where it started ends the run.
            Assert.True(ss.ShouldSkip(new Point(201, 70)));
            Assert.True(ss.ShouldSkip(new Point(150, 90)));
            Assert.False(ss.ShouldSkip(new Point(110, 80)));
        }

        [Fact]
        public void AtMostFivePointsInARowAreSkipped()
        {
            var ss = new SkipState();
            ss.Reset(new Point(0, 0));
            for (int i = 0; i < 5; i++)
                Assert.True(ss.ShouldSkip(new Point(0, 500)));
            Assert.False(ss.ShouldSkip(new Point(0, 500)));
        }
    }
}
