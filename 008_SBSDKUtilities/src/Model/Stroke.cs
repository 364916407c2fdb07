using System;
using System.Collections.Generic;
using System.Windows;
using DraveZo;

namespace SBSDKUtilities.Model
{
    /// <summary>
    /// The stroke of one SDK XML annotation: its tool (erase is Eraser, polyline Pen, anything else
    /// Selection) and its points in screen coordinates.
    /// </summary>
    public class Stroke
    {
        /// <summary>
        /// Widest gap InterpolatePoints leaves between two points, in pixels.
        /// </summary>
        private const double MaxGap = 3.0;

        public SBSDKHelper.ToolType ToolType { get; private set; }
        public Point[] Points { get; private set; }

        public static Stroke FromXml(string xmlAnnotation)
        {
            DraveZo.ToolType tool = ToolManagerHelper.GetToolTypeFromXMLAnnotation(xmlAnnotation);
            Stroke s = new Stroke();
            s.ToolType = tool == DraveZo.ToolType.Eraser ? SBSDKHelper.ToolType.Eraser :
                tool == DraveZo.ToolType.Pen ? SBSDKHelper.ToolType.Pen : SBSDKHelper.ToolType.Selection;
            s.Points = ToolManagerHelper.GetPointsFromXMLAnnotation(xmlAnnotation, tool).ToArray();
            return s;
        }

        /// <summary>
        /// Adds evenly spaced points between neighbours further apart than MaxGap; for example
        /// (0,0) and (9,0) become (0,0), (3,0), (6,0), (9,0).
        /// </summary>
        public void InterpolatePoints()
        {
            List<Point> pts = new List<Point>();
            for (int i = 0; i < Points.Length; i++)
            {
                if (i > 0)
                {
                    Vector gap = Points[i] - Points[i - 1];
                    int steps = (int)Math.Ceiling(gap.Length / MaxGap);
                    for (int j = 1; j < steps; j++)
                    {
                        pts.Add(Points[i - 1] + gap * j / steps);
                    }
                }
                pts.Add(Points[i]);
            }
            Points = pts.ToArray();
        }
    }
}
