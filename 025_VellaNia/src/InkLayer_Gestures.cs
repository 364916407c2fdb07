/*
 * Classifies one pointer stroke as a swipe or a touch. GestureData is created at the press, and
 * AddPoint is called on each move. AddPoint clears the swipe or touch flag once travel from the
 * start exceeds that gesture's limit; the flags never turn back on. EndPoint adds the release
 * point, applies the distance and duration limits, and returns a GestureInfo, or null when neither
 * gesture matches.
 */
using System;
using DraveZo;
using System.Windows;

namespace VellaNia
{
    class GestureInfo
    {
        internal DraveZo.GestureType GestureType { get; set; }
        internal TimePointData PtStart { get; set; }
        internal TimePointData PtEnd { get; set; }
    }

    class GestureData
    {
        private DraveZo.GestureType detectedGestureType;
        private bool bSwipePossible = true;
        private bool bTouchPossible = true;

        private TimePointData ptStart;
        private TimePointData ptEnd;

        private const int MaxVerticalTravelSwipe = 80;
        private const int MinHorizontalTravelSwipe = 200;
        private const int MaxSwipeDurationMs = 600;

        private const int MaxTouchDurationMs = 130;

        internal const int MaxTouchTravelDistance = 30;

        internal const int MaxDoubleTapSeparationMs = 200;
        internal const int MaxDoubleTapTravelDistance = 50;

        internal const int MaxTwoTapSeparationMs = 400;
        internal const int MaxTwoTapVerticalTravelDistance = 80;
        internal const int MaxTwoTapHorizontalTravelDistance = 400;
        
        internal GestureData(Point ptStart)
        {
            this.ptStart = new TimePointData(ptStart);
        }

        internal void AddPoint(Point ptNext)
        {
            // Travel is measured from the start point, so moving back toward it does not restore a
            // cleared flag.
            double distanceYTraveled = Math.Abs(ptNext.Y - ptStart.Point.Y);
            double distanceXTraveled = Math.Abs(ptNext.X - ptStart.Point.X);
            if (bSwipePossible && distanceYTraveled > MaxVerticalTravelSwipe)
            {
                bSwipePossible = false;
            }

            if (bTouchPossible)
            {
                if (distanceXTraveled > MaxTouchTravelDistance || distanceYTraveled > MaxTouchTravelDistance)
                {
                    bTouchPossible = false;
                }
            }
        }

        internal GestureInfo EndPoint(Point ptEnd)
        {
            AddPoint(ptEnd);
            this.ptEnd = new TimePointData(ptEnd);
            
            // Duration runs from the press to the moment EndPoint is called.
            double touchDurationMs = DateTime.Now.Subtract(ptStart.Timestamp).TotalMilliseconds;

            // A swipe needs vertical drift of at most 80 px throughout, more than 200 px of
            // horizontal travel by the end, and at most 600 ms. For example, 250 px across in 400
            // ms with 30 px of drift is a swipe.
            if (bSwipePossible && Math.Abs(ptEnd.X - ptStart.Point.X) > MinHorizontalTravelSwipe && touchDurationMs <= MaxSwipeDurationMs)
            {
                detectedGestureType = GestureType.Swipe;
            }

            // A touch is considered only when no swipe was found; it needs both axes within 30 px
            // and less than 130 ms.
            if (detectedGestureType == GestureType.None && bTouchPossible && touchDurationMs < MaxTouchDurationMs)
            {
                detectedGestureType = GestureType.Touch;
            }

            GestureInfo gestureInfo = null;
            if (detectedGestureType != GestureType.None)
            {
                gestureInfo = new GestureInfo { GestureType = detectedGestureType, PtStart = ptStart, PtEnd = this.ptEnd };
            }

            return gestureInfo;
        }
    }
}
