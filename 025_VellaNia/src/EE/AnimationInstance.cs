using System;
using System.Linq;
using System.Windows;

namespace VellaNia.EE
{
    /// <summary>
    /// One run of an ink animation, shifted to its place, timed from Start.
    /// </summary>
    class AnimationInstance
    {
        internal bool started;
        internal InkAnimationData animation;
        private DateTime _startTime;

        public AnimationInstance(Point offset, InkAnimationData data)
        {
            animation = data.Clone(offset);
        }

        public void Start()
        {
            animation.InitForAnimation();
            _startTime = DateTime.Now;
            started = true;
        }

        /// <summary>
        /// Milliseconds since Start, the unit of the stroke timestamps.
        /// </summary>
        public double GetTimeValue()
        {
            return (DateTime.Now - _startTime).TotalMilliseconds;
        }

        public bool IsComplete
        {
            get { return animation.Strokes.All(s => s.AnimationComplete); }
        }
    }
}
