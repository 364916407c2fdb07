/*
 * Gathers ink strokes into one group while they arrive close together in time and space and share
 * the same color and opacity. The constructor seeds the group from its first stroke, reads its
 * distance thresholds from settings, and takes a process-wide id. AddStroke checks ShouldAdd
 * unless forced, grows the cached bounds and refreshes lastUpdated. ShouldTimeOut and Poke let
 * callers close the group or keep it open. Bounds and TransformedBounds recompute the box from the
 * member strokes and overwrite the cached bounds that ShouldAdd tests against, so whichever was
 * read last affects later grouping decisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Threading;
using DraveZo;

namespace VellaNia
{
	public class Group
	{
        /// <summary>
        /// This 1800 ms window is used twice: ShouldTimeOut compares it with the wall clock since
        /// lastUpdated, and ShouldAdd compares it with the new stroke's own timestamp.
        /// </summary>
        private const int timeoutMs = 1800;
        private int _groupId = -1;
        private DateTime lastUpdated = DateTime.Now;
        private Rect bounds;
        private List<InkBase> _strokes = new List<InkBase>();
        private Color color;
        private double opacity;

        /// <summary>
        /// Shared by all groups; Interlocked.Increment keeps ids unique across threads, and the
        /// first group gets id 1.
        /// </summary>
        private static int LastGroupId;
        /// <summary>
        /// When an ignore flag is set, the matching edge test in ShouldAdd always passes.
        /// </summary>
        private bool ignoreLeftOffset = false;
        private bool ignoreRightOffset = false;
        private bool ignoreVerticalOffset = false;
        private int leftOffset = 0;
        private int rightOffset = 0;
        private int verticalOffset = 0;

        public Group(InkBase theStroke)
        {
            ReadRegistrySettings();
            _groupId = Interlocked.Increment(ref LastGroupId);
            _strokes.Add(theStroke);
            lastUpdated = DateTime.Now;
            bounds = theStroke.GetBounds();
            color = theStroke.Color;
            opacity = theStroke.Opacity;
        }

        public int Id
        {
            get
            {
                return _groupId;
            }
        }

        public List<InkBase> Strokes
        {
            get
            {
                return _strokes;
            }
        }

        /// <summary>
        /// The pieces go on the end of the list, and nothing happens if stroke is not a member. The
        /// cached bounds are left unchanged.
        /// </summary>
        public void Replace(InkBase stroke, List<InkBase> strokes)
        {
            if (_strokes.Contains(stroke))
            {
                _strokes.Remove(stroke);
                _strokes.AddRange(strokes);
            }
        }

        public Rect Bounds
        {
            get
            {
                // An empty group yields Rect(0,0,0,0). Starting from the first stroke's box, not
                // the zero rect, keeps the origin out of the union.
                Rect theBounds = new Rect(0, 0, 0, 0);
                int count = 0;
                foreach (InkBase stroke in _strokes)
                {
                    if (count == 0)
                    {
                        theBounds = stroke.GetBounds();
                        ++count;
                    }
                    theBounds.Union(stroke.GetBounds());
                }
                bounds = theBounds;
                return bounds;
            }
        }

        public Rect TransformedBounds
        {
            get
            {
                Rect theBounds = new Rect(0, 0, 0, 0);
                int count = 0;
                foreach (InkBase stroke in _strokes)
                {
                    if (count == 0)
                    {
                        theBounds = stroke.GetTransformedBounds();
                        ++count;
                    }
                    theBounds.Union(stroke.GetTransformedBounds());
                }
                // This writes the transformed box into the same cache that Bounds and ShouldAdd
                // use.
                bounds = theBounds;
                return bounds;
            }
        }

        public Color StrokeColor
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public Double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        public bool ShouldTimeOut()
        {
            TimeSpan diff = DateTime.Now.Subtract(lastUpdated);
            return diff.TotalMilliseconds > timeoutMs;
        }

        public void ReadRegistrySettings()
        {
            // read settings from registry
            object objLeftOffset = Settings.GetSettingValue("AutoGrouping", "AutoGroupingLeftOffset");
            object objRightOffset = Settings.GetSettingValue("AutoGrouping", "AutoGroupingRightOffset");
            object objVerticalOffset = Settings.GetSettingValue("AutoGrouping", "AutoGroupingVerticalOffset");
            object objCheckLang = Settings.GetSettingValue("AutoGrouping", "AutoGroupingCheckLanguage");

            // Defaults of 50 apply when a setting is missing or is not stored as an int.
            leftOffset = 50;
            rightOffset = 50;
            verticalOffset = 50;
            bool checkLang = false;

            if (objLeftOffset != null && objLeftOffset is int) leftOffset = (int)objLeftOffset;
            if (objRightOffset != null && objRightOffset is int) rightOffset = (int)objRightOffset;
            if (objVerticalOffset != null && objVerticalOffset is int) verticalOffset = (int)objVerticalOffset;

            if (objCheckLang != null && objCheckLang is int) checkLang = (int)objCheckLang != 0 ;

            bool isRightToLeftLang = LocalizationUtils.GetInstance().CheckLangRtoL();
            // With language checking on, a right-to-left language drops the left-edge test and any
            // other language drops the right-edge test. With it off, an offset of 0 disables that
            // edge.
            ignoreLeftOffset = checkLang ? isRightToLeftLang : leftOffset == 0;
            ignoreRightOffset = checkLang ? !isRightToLeftLang : rightOffset == 0;
            ignoreVerticalOffset = verticalOffset == 0;
        }

        public bool AddStroke(InkBase theStroke, bool forceAddToGroup = false)
        {
            if (theStroke != null)
            {
                // forceAddToGroup skips ShouldAdd, but a null stroke is still rejected.
                if (ShouldAdd(theStroke) || forceAddToGroup)
                {
                    // A stroke already in the group is not added twice, yet bounds and lastUpdated
                    // are still refreshed.
                    if (!_strokes.Contains(theStroke))
					{
						_strokes.Add(theStroke);
					}
                    // A count of one means the list was empty before this add, so the cache is
                    // reset to this stroke's box rather than unioned.
                    if (_strokes.Count == 1)
                    {
                        bounds = theStroke.GetBounds();
                    }
                    else
                    {
                        Rect strokeBounds = theStroke.GetBounds();
                        bounds.Union(strokeBounds);
                    }
                    lastUpdated = DateTime.Now;
                    return true;
                }
            }
            return false;
        }

        public bool ShouldAdd(InkBase theStroke)
        {
            // Color and opacity must match exactly.
            if (!color.Equals(theStroke.Color) || opacity != theStroke.Opacity)
            {
                // Not the same color or opacity - don't add
                return false;
            }

            DateTime changedTime = theStroke.TimeStamp;
            // A stroke stamped earlier than lastUpdated gives a negative difference and passes
            // this test.
            TimeSpan diff = changedTime - lastUpdated;
            if (diff.TotalMilliseconds > timeoutMs)
            {
                return false;
            }

            Rect strokeBounds = theStroke.GetBounds();

            // Both boxes grow by 10 on every side, so gaps under 20 count as touching. For
            // example, a stroke spanning x 100–120 and a group at 135–200 inflate to 90–130 and
            // 125–210, which overlap, so the stroke is added.
            Rect strokeBoundsIntersect = Rect.Inflate(strokeBounds, 10, 10);
            Rect boundsIntersect = Rect.Inflate(bounds, 10, 10);
            strokeBoundsIntersect.Intersect(boundsIntersect);
            if (!strokeBoundsIntersect.IsEmpty)
            {
                return true;
            }

            // Otherwise all three edge tests must pass. With the defaults, the left edges must be
            // within 50, the right edges within 50, and at least one top/bottom pairing within 50.
            if ((ignoreLeftOffset || Math.Abs(strokeBounds.Left - bounds.Left) < leftOffset) &&
                (ignoreRightOffset || Math.Abs(strokeBounds.Right - bounds.Right) < rightOffset) &&
                (ignoreVerticalOffset ||
                Math.Abs(strokeBounds.Top - bounds.Bottom) < verticalOffset ||
                Math.Abs(strokeBounds.Bottom - bounds.Top) < verticalOffset ||
			    Math.Abs(strokeBounds.Bottom - bounds.Bottom) < verticalOffset  || // Word boxes contain letters with the same bottom/baseline 
			    Math.Abs(strokeBounds.Top - bounds.Top) < verticalOffset )        // Ink strokes can be the same top
               )
                {
                    // Close enough to the group's edges, so add it
                    return true;
                }

            return false;

        }

        /// <summary>
        /// Restarts the timeout clock without adding a stroke.
        /// </summary>
        public void Poke()
        {
            lastUpdated = DateTime.Now;
        }

        public DateTime LastUpdatedTime
        {
            get
            {
                return lastUpdated;
            }
        }
	}
}
