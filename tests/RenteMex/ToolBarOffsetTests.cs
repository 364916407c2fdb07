using RenteMex;
using Xunit;

namespace VelleVio.Tests
{
    // ToolBarLocation (saving and reading the per-application position) has a
    // System.Windows.Controls.Dock property, which Mono cannot load; only its offset is tested.
    public class ToolBarOffsetTests
    {
        [Fact]
        public void OffsetsFromRightOrBottomShrinkWhenTheToolbarMovesThatWay()
        {
            ToolBarOffset left = new ToolBarOffset(100, OffsetRelativeLocation.Left);
            ToolBarOffset right = new ToolBarOffset(100, OffsetRelativeLocation.Right);
            ToolBarOffset bottom = new ToolBarOffset(100, OffsetRelativeLocation.Bottom);

            left.OffsetBy(30, 50);
            right.OffsetBy(30, 50);
            bottom.OffsetBy(30, 50);

            Assert.Equal(130, left.OffsetValue);
            Assert.Equal(70, right.OffsetValue);
            Assert.Equal(50, bottom.OffsetValue);
        }
    }
}
