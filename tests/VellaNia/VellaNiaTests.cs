using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DraveZo;
using VellaNia;
using VellaNia.Eraser;
using VellaNia.Filters;
using VellaNia.Model;
using Xunit;

namespace VelleVio.Tests
{
    public class VellaNiaTests
    {
        private static readonly long Ms = TimeSpan.TicksPerMillisecond;

        private static List<InkPoint> Line(int count, double step)
        {
            return Enumerable.Range(0, count).Select(i => new InkPoint(i * step, 0)).ToList();
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        private static string Pieces(List<InkPoint> points)
        {
            return string.Join(" ", points.Select(p => p.X + (p.IsConnectedToNext ? "" : "|")));
        }

        [Fact]
        public void FilterChainSmoothsASpikeAndThinsAStraightRun()
        {
            long t = DateTime.Now.Ticks;
            AggregratePointProcessor processor = new AggregratePointProcessor();
            List<InkPoint> output = processor.PointerDown(new InkPoint(0, 0, t));
            for (int i = 1; i <= 30; i++)
            {
                output.AddRange(processor.PointerMove(new InkPoint(i * 4, i == 10 ? 30 : 0, t + i * 10 * Ms)));
            }
            output.AddRange(processor.PointerUp(new InkPoint(124, 0, t + 310 * Ms)));

            Assert.Equal(new Point(0, 0), output.First().PointData);
            Assert.Equal(new Point(124, 0), output.Last().PointData);
            Assert.InRange(output.Max(p => p.Y), 5, 20);
            Assert.True(output.Count < 60, "collinear points are dropped: " + output.Count);
        }

        [Fact]
        public void PointRemoverDropsAPointTooSoonAndTooClose()
        {
            long t = DateTime.Now.Ticks;
            PointRemover remover = new PointRemover();
            remover.UpdateLastPoint(new InkPoint(10, 10, t));

            Assert.True(remover.ShouldRemovePoint(new InkPoint(11, 11, t + 100 * Ms)));
            Assert.False(remover.ShouldRemovePoint(new InkPoint(11, 11, t + 600 * Ms)));
            Assert.False(remover.ShouldRemovePoint(new InkPoint(20, 10, t + 100 * Ms)));
        }

        [Fact]
        public void CircleEraserCutsTheStrokeAndKeepsTheRest()
        {
            List<InkPoint> points = Line(11, 10);
            Assert.True(EraseByCircle.Erase(points, new Point(42, 0), 5, new Rect(0, 0, 100, 1)).IsModified);
            Assert.Equal("0 10 20 30 37| 47 50 60 70 80 90 100", Pieces(points));

            points = Line(11, 10);
            EraseByCircle.Erase(points, new Point(45, 0), 3, new Rect(0, 0, 100, 1));
            Assert.Equal("0 10 20 30 40 42| 48 50 60 70 80 90 100", Pieces(points));

            points = Line(11, 10);
            Assert.False(EraseByCircle.Erase(points, new Point(45, 20), 5, new Rect(0, 0, 100, 1)).IsModified);
        }

        [Fact]
        public void PolygonEraserCutsTheStrokeAndKeepsTheRest()
        {
            List<Point> square = new List<Point> { new Point(38, -5), new Point(46, -5), new Point(46, 5), new Point(38, 5) };
            List<InkPoint> points = Line(11, 10);
            Assert.True(EraseByPolygon.Erase(points, square, new Rect(0, 0, 100, 1)).IsModified);
            Assert.Equal("0 10 20 30 38| 46 50 60 70 80 90 100", Pieces(points));

            square = new List<Point> { new Point(-5, -5), new Point(46, -5), new Point(46, 5), new Point(-5, 5) };
            points = Line(11, 10);
            EraseByPolygon.Erase(points, square, new Rect(0, 0, 100, 1));
            Assert.Equal("46 50 60 70 80 90 100", Pieces(points));
        }

        [Fact]
        public void RemovingASegmentKeepsTheSegmentBeforeIt()
        {
            List<InkPoint> points = Line(5, 10);
            Utils.RemoveEntireSegment(points, 2);
            Assert.Equal("0 10 20| 30 40", Pieces(points));
        }

        [Fact]
        public void GestureTimingTellsTapFromSwipe()
        {
            Assert.Equal(GestureType.Swipe, new GestureData(new Point(100, 100)).EndPoint(new Point(350, 130)).GestureType);
            Assert.Equal(GestureType.Tap, new GestureData(new Point(100, 100)).EndPoint(new Point(110, 105)).GestureType);

            GestureData swipeUpAndBack = new GestureData(new Point(100, 100));
            swipeUpAndBack.AddPoint(new Point(200, 200));
            Assert.Null(swipeUpAndBack.EndPoint(new Point(350, 100)));

            GestureData slow = new GestureData(new Point(100, 100));
            Thread.Sleep(650);
            Assert.Null(slow.EndPoint(new Point(350, 100)));
        }

        [Fact]
        public void TouchHeldOneSecondIsAHoldUnlessItMoves()
        {
            Assert.Equal(GestureType.HoldAndRelease, RunHold(new Point(120, 125)));
            Assert.Equal(GestureType.None, RunHold(new Point(160, 100)));
        }

        private static GestureType RunHold(Point moveTo)
        {
            // On a thread of its own, so no other test's dispatcher work shares its timers.
            GestureType detected = GestureType.None;
            Thread thread = new Thread(() =>
            {
                DispatcherFrame frame = new DispatcherFrame();
                TouchAndHoldGestureDetector detector = new TouchAndHoldGestureDetector((type, start, end) => { detected = type; frame.Continue = false; });
                DispatcherTimer timeout = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
                timeout.Tick += (s, e) => { timeout.Stop(); frame.Continue = false; };

                detector.onTouchStart(new Point(100, 100));
                detector.onTouchMove(moveTo);
                timeout.Start();
                Dispatcher.PushFrame(frame);
            });
            thread.Start();
            thread.Join();
            return detected;
        }

        [Fact]
        public void FlickSlowsDownAndBouncesOffTheEdge()
        {
            // A flick to the right at 2 px/ms. FlickData's constructor makes a List<Group>, and
            // Group holds a WPF Color, which Mono cannot load: the state is set directly.
            FlickData flick = (FlickData)FormatterServices.GetUninitializedObject(typeof(FlickData));
            SetField(flick, "_direction", new Vector(1, 0));
            SetField(flick, "_speed", 2.0);
            SetField(flick, "_lastTimeStep", DateTime.Now);

            Rect window = new Rect(0, 0, 1000, 600);
            Rect item = new Rect(700, 100, 50, 50);
            List<Point> path = new List<Point>();
            bool moving = true;
            while (moving && path.Count < 500)
            {
                Thread.Sleep(10);
                item.Location = flick.GetNextPoint(item, window, out moving);
                path.Add(item.Location);
            }

            Assert.False(moving);
            Assert.All(path, p => Assert.Equal(100, p.Y));
            Assert.All(path, p => Assert.True(window.Contains(new Rect(p, item.Size))));
            Assert.True(path.Max(p => p.X) > 900, "reaches the right edge");
            Assert.True(path.Last().X < path.Max(p => p.X), "comes back after the bounce");
        }
    }
}
