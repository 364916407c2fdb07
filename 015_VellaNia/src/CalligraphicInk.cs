/*
 * Draws a calligraphic stroke as a filled WPF outline rather than a stroked line, with a width
 * that depends on the direction of travel relative to a fixed 60° nib. While drawing, AddPoint
 * feeds each point into a live PolyLineSegment, and starts a new figure whenever the width from
 * AdjustPenSize changes or the polyline grows long. On completion, SmoothPoints rewrites the
 * stored points with a sliding Bernstein-weighted window. RedrawPath then turns them into pieces
 * via GetSegments and GenerateSegment (Hermite curve subdivision) and into a filled geometry via
 * CreateWPFPath. _lastPenWidth is shared by AdjustPenSize and both its callers, so width
 * rate-limiting depends on points being visited in order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using VellaNia.Model;

namespace VellaNia
{
    public class CalligraphicInk : InkBase
    {
        /// <summary>
        /// AddPoint starts a new path figure once the active polyline already holds this many
        /// points.
        /// </summary>
        private const int SplitThreshhold = 100;

        #region Constants

        /// <summary>
        /// Nib angle in degrees. AdjustPenSize measures each segment's direction against it, giving
        /// the full factor along this direction and the minimum across it.
        /// </summary>
        private const float BRUSH_ANGLE = 60f;

        private const float SUBSEGMENT_LENGTH = 6f;

        /// <summary>
        /// Must equal SUBSEGMENT_LENGTH squared. GenerateSegment compares squared chord lengths
        /// against it to avoid a square root, and divides long chords by a literal 6 to pick the
        /// piece count.
        /// </summary>
        private const float SUBSEGMENT_LENGTH_SQUARED = 36;

        /// <summary>
        /// Floor for every computed thickness, applied in AdjustPenSize and again per piece in
        /// GenerateSegment.
        /// </summary>
        private const float MIN_PEN_THICKNESS = 0.3f;

        private const float MIN_POINT_SPACING = 0.5f;

        /// <summary>
        /// Lower clamp on the direction factor. With the 0.65 divisor in AdjustPenSize, the
        /// thinnest line is 0.3 / 0.65 ≈ 0.46 of the pen width and the widest is 1 / 0.65 ≈ 1.54.
        /// </summary>
        private const float MIN_WIDTH_PERCENT = 0.3f;

        /// <summary>
        /// In rate-limited calls the width may change by at most this much per unit of segment
        /// length, e.g. 0.6 over a 4-unit segment.
        /// </summary>
        private const float MAX_WIDTH_DELTA = 0.15f;

        /// <summary>
        /// CreateWPFPath adds a round joint when the unit directions of consecutive pieces have a
        /// dot product below this, i.e. when they turn by more than about 36.9°.
        /// </summary>
        private const float FILLING_CIRCLE_DOTPRODUCT = 0.8f;

        /// <summary>
        /// Caps and joints are arcs ending 1° short of their start point, because an arc whose end
        /// equals its start has no single circle through it. With the large-arc flag, the arc
        /// covers 359° of the circle.
        /// </summary>
        private const float ENDPOINT_ARC_DEGREES = 359.0f;

        /// <summary>
        /// Window size of SmoothPoints. Its weights come from row FILTER_LENGTH - 1 of m_pascals,
        /// so it must stay at most 13.
        /// </summary>
        private const int FILTER_LENGTH = 5;

        private const float THIN_INK_HALO_SIZE = 16f;

        #endregion

        /// <summary>
        /// Figure and polyline receiving live points in AddPoint. Both are replaced whenever
        /// AddPoint splits the stroke.
        /// </summary>
        private PathFigure _activeFigure;
        private PolyLineSegment _activeSegment;
        /// <summary>
        /// Width of the most recent segment, shared by AddPoint, AdjustPenSize and GetSegments;
        /// every AdjustPenSize call overwrites it.
        /// </summary>
        private double _lastPenWidth;
        /// <summary>
        /// Rows 0 to 12 of Pascal's triangle, filled by the constructor; SmoothPoints reads row 4.
        /// </summary>
        private List<List<int>> m_pascals = new List<List<int>>();

        /// <summary>
        /// One straight piece of the final outline: its endpoints, its thickness, whether the
        /// outline continues into the next piece, and its precomputed direction and length.
        /// CreateWPFPath skips zero-length pieces when starting a run.
        /// </summary>
        public struct InkSegment
        {
            public Point pFrom;
            public Point pTo;
            public float fThickness;
            public bool bIsConnectedToNextSegment;
            public float fDx;
            public float fDy;
            public float fLength;
        }



        /// <summary>
        /// The nominal width and the rate-limiting baseline both start at penWidth. The binomial
        /// table has to be built here because SmoothPoints depends on it.
        /// </summary>
        public CalligraphicInk(Color color, double penWidth)
            : base(color, penWidth)
        {
            _penWidth = _lastPenWidth = penWidth;
            CalcPascals();
        }

        /// <summary>
        /// Binomial coefficient i choose j, computed as the falling product i·(i−1)…(i−j+1) divided
        /// by j!; e.g. (4, 2) gives 12 / 2 = 6. For i = 12 the numerator reaches 12! = 479001600,
        /// which still fits an int, while 13! would not.
        /// </summary>
        private int CalcCoefficient(int i, int j)
        {
            int result = 1;
            int result2 = 1;
            for (int k = i; k > i - j; k--)
                result *= k;
            for (; j > 0; j--)
                result2 *= j;
            return result / result2;
        }

        /// <summary>
        /// Builds 13 rows, row i holding i + 1 coefficients, so row 4 is 1, 4, 6, 4, 1.
        /// </summary>
        private void CalcPascals()
        {
            for (int i = 0; i < 13; i++)
            {
                List<int> list = new List<int>();
                for (int j = 0; j <= i; j++)
                    list.Add(CalcCoefficient(i, j));
                m_pascals.Add(list);
            }
        }

        /// <summary>
        /// Returns true only when this point began a new figure. The first point is only recorded;
        /// from the second on, the width of the segment ending here is computed with rate limiting.
        /// </summary>
        public override bool AddPoint(InkPoint point)
        {
            base.AddPoint(point);

            bool newPathStarted = false;
            double calculatedPenWidthMidPoint = _penWidth;
            double previousPenWidth = _lastPenWidth;

            if (Points.Count < 2)
            {
                return false;
            }

            // AdjustPenSize overwrites _lastPenWidth, which is why the earlier value was saved
            // above for the comparison below.
            AdjustPenSize(ref calculatedPenWidthMidPoint, Points[Points.Count - 2].PointData, point.PointData, true);

            // A new figure is needed for the first segment, after SplitThreshhold points, or when
            // the width moved by more than 1e-5, since each figure is initialised with a single
            // width.
            if (ShouldSplitStroke() || Math.Abs(previousPenWidth - calculatedPenWidthMidPoint) > 1e-05)
            {
                if (_activeSegment != null)
                {
                    _activeSegment.Points.Add(point.PointData); // Need an overlapping point between path figures
                }

                // The new figure starts at the current point, where the old polyline also ends.
                // _lastPenWidth is then set to the clamped width passed here.
                InitializePath(_color, calculatedPenWidthMidPoint, out _activeFigure, false);
                _lastPenWidth = calculatedPenWidthMidPoint;
                newPathStarted = true;
                _activeFigure.StartPoint = point.PointData;
                _activeSegment = new PolyLineSegment();
                _activeFigure.Segments.Add(_activeSegment);
            }
            else
            {
                // The width is unchanged within 1e-5, so the point simply extends the live
                // polyline.
                _activeSegment.Points.Add(point.PointData);
            }

            return newPathStarted;
        }

        /// <summary>
        /// True before any figure exists, or once the live polyline has reached SplitThreshhold
        /// points.
        /// </summary>
        private bool ShouldSplitStroke()
        {
            return _activeSegment == null || _activeSegment != null && _activeSegment.Points.Count >= SplitThreshhold;
        }

        /// <summary>
        /// Rebuilds the whole filled geometry from the stored points and installs it on the first
        /// Path in _uiElements. When no Path exists, it creates one filled with the ink colour and
        /// rendered through _matrix. Always returns false.
        /// </summary>
        public override bool RedrawPath()
        {
            // GetSegments calls AdjustPenSize for every pair, so afterwards _lastPenWidth reflects
            // the last pair.
            List<InkSegment> segments = GetSegments(1f);
            PathGeometry pathGeometry = CreateWPFPath(segments);

            Path path;
            if (_uiElements.Count > 0)
            {
                path = _uiElements[0] as Path;
            }
            else
            {
                path = new Path();
                path.Fill = new SolidColorBrush(_color);
                path.RenderTransform = new MatrixTransform(_matrix);
                _uiElements.Add(path);
            }

            // WPF doesn't handle a path with a single point so must use an ellipse to achieve a dot appearance
            if (Points.Count == 1)
            {
                // Two 180° arcs between the points half a pen width left and right of the dot
                // close into a full circle of diameter _penWidth.
                Point startPoint = new Point(Points[0].X - _penWidth / 2, Points[0].Y);
                Point endPoint = new Point(Points[0].X + _penWidth / 2, Points[0].Y);
                ArcSegment outerArc = new ArcSegment(endPoint, new Size(_penWidth / 2, _penWidth / 2), 180f,
                    true, SweepDirection.Clockwise, false);
                ArcSegment innerArc = new ArcSegment(startPoint, new Size(_penWidth / 2, _penWidth / 2), 180f,
                    true, SweepDirection.Clockwise, false);
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = startPoint;
                pathFigure.Segments.Add(outerArc);
                pathFigure.Segments.Add(innerArc);
                pathGeometry.Figures.Add(pathFigure);
            }

            // Caps, joints and edges overlap; under Nonzero, areas covered twice with the same
            // winding stay filled instead of being cut out as with EvenOdd.
            pathGeometry.FillRule = FillRule.Nonzero;

            path.Data = pathGeometry;
            return false;
        }

        public override InkBase NewInk()
        {
            return new CalligraphicInk(_color, _penWidth);
        }

        /// <param name="point">point on the stroke</param>
        public override bool CompleteStroke(InkPoint point)
        {
            // Smoothing runs before the redraw so the final outline follows the filtered points.
            // _uiElements is cleared so that RedrawPath builds a fresh Path instead of reusing the
            // live one.
            base.CompleteStroke(point);

            SmoothPoints();
            _uiElements.Clear();
            RedrawPath();
            return AddClickHelper();
        }

        /// <summary>
        /// Scales fPenSize by the segment's direction: the angle relative to BRUSH_ANGLE, folded
        /// into 0..180, maps to a factor falling linearly from 1 at 0° to 0 at 90° and back to 1 at
        /// 180°. That factor is clamped to MIN_WIDTH_PERCENT and divided by 0.65. E.g. pen 10
        /// moving right: 0° − 60° = −60° → 300° → 120°, factor 0.33, width 10·0.33/0.65 ≈ 5.13.
        /// </summary>
        private void AdjustPenSize(ref double fPenSize, Point fpFrom, Point fpTo, bool bUseLast)
        {
            // Equal points give Atan2(0, 0) = 0, so a zero-length move is treated as horizontal.
            // With bUseLast its allowed change is 0, so the width stays at _lastPenWidth.
            double fDx = fpTo.X - fpFrom.X;
            double fDy = fpTo.Y - fpFrom.Y;
            double fAngle = Math.Atan2(fDy, fDx) * 180d / (float)Math.PI;

            // Atan2 yields −180..180, so after subtracting 60 the value lies in −240..120. Adding
            // 360 and then subtracting 180 where needed lands it in 0..180, giving opposite
            // directions the same width.
            fAngle -= BRUSH_ANGLE;
            if (fAngle < 0d)
            {
                fAngle += 360d;
            }
            if (fAngle > 180d)
            {
                fAngle -= 180d;
            }

            double fWidthPercent = 0d;
            if (fAngle >= 0d && fAngle <= 90d)
            {
                fWidthPercent = 1d - fAngle / 90d;
            }
            else if (fAngle > 90d && fAngle <= 180d)
            {
                fWidthPercent = (fAngle - 90d) / 90d;
            }

            if (fWidthPercent < MIN_WIDTH_PERCENT)
            {
                fWidthPercent = MIN_WIDTH_PERCENT;
            }

            double fNewWidth = fPenSize * fWidthPercent / 0.65f;

            // With bUseLast the width may move from _lastPenWidth by at most MAX_WIDTH_DELTA times
            // the segment length; e.g. last 10, target 5.13, length 4 gives 10 − 0.6 = 9.4.
            // Without it the target is used as is, which GetSegments relies on at stroke starts.
            if (bUseLast)
            {
                // limit how quickly the width may change over the length of the segment
                double fLength = Math.Sqrt(fDx * fDx + fDy * fDy);
                double fMaxDelta = MAX_WIDTH_DELTA * fLength;
                double fDelta = fNewWidth - _lastPenWidth;
                if (fDelta > fMaxDelta)
                {
                    fNewWidth = _lastPenWidth + fMaxDelta;
                }
                else if (fDelta < -fMaxDelta)
                {
                    fNewWidth = _lastPenWidth - fMaxDelta;
                }
            }

            // The unclamped width becomes the new baseline; only the returned value is floored at
            // MIN_PEN_THICKNESS and cut to float precision.
            _lastPenWidth = fNewWidth;
            fPenSize = (float)Math.Max(MIN_PEN_THICKNESS, fNewWidth);
        }

        /// <summary>
        /// Nominal width floored at 0.5; this is the base that GetSegments scales per pair.
        /// </summary>
        private double GetAdjustedCalligraphicPenWidth()
        {
            return Math.Max(0.5, _penWidth);
        }

        /// <summary>
        /// Whether stored point iIndex continues to the next one. Out-of-range indices count as
        /// unconnected, which ends a stroke at the last point.
        /// </summary>
        private bool IsConnected(int iIndex)
        {
            if (Points.Count > 0 && iIndex < Points.Count)
            {
                return Points[iIndex].IsConnectedToNext;
            }

            return false;
        }

        /// <summary>
        /// Walks consecutive point pairs and turns each connected pair into one or more
        /// InkSegments. A pair's end width comes from AdjustPenSize, rate-limited against the
        /// previous pair except at a stroke start. Its start width is the previous pair's end
        /// width, so width changes carry smoothly from pair to pair.
        /// </summary>
        private List<InkSegment> GetSegments(float fScaling)
        {
            double fAdjustedPenWidth = GetAdjustedCalligraphicPenWidth();

            // express all points as WPF points
            int nPointCount = Points.Count;
            Point[] pPoints = new Point[nPointCount];
            for (int i = 0; i < nPointCount; ++i)
            {
                pPoints[i] = Points[i].PointData;
            }

            // creates segments
            List<InkSegment> segments = new List<InkSegment>();

            double fCurrentThickness = fAdjustedPenWidth;
            for (int i = 0; i < nPointCount - 1; ++i)
            {
                double fThickness = (float)fAdjustedPenWidth;
                // At a stroke start there is no earlier width to limit against, so the
                // direction-based width is used directly and also taken as the start width.
                if (i == 0 || !IsConnected(i - 1))
                {
                    AdjustPenSize(ref fThickness, pPoints[i], pPoints[i + 1], false);
                    fCurrentThickness = fThickness;
                }
                else
                {
                    AdjustPenSize(ref fThickness, pPoints[i], pPoints[i + 1], true);
                }

                // Pairs whose first point isn't connected produce no piece, yet AdjustPenSize
                // above has still updated _lastPenWidth.
                if (IsConnected(i))
                {
                    // Control points for the curve through pPoints[i] and pPoints[i+1]. Neighbours
                    // are used when they belong to the same stroke; otherwise the end point is
                    // repeated, which makes the tangent there half the chord.
                    Point[] fourPoints = new Point[]
                    {
                        i > 0 && IsConnected(i - 1) ? pPoints[i - 1] : pPoints[i],
                        pPoints[i],
                        pPoints[i + 1],
                        i < nPointCount - 2 && IsConnected(i + 1) ? pPoints[i + 2] : pPoints[i + 1]
                    };

                    GenerateSegment(fourPoints, segments, (float)fCurrentThickness, (float)fThickness, i < nPointCount - 1 ? IsConnected(i + 1) : false);
                }
                fCurrentThickness = fThickness;
            }

            pPoints = null;

            return segments;
        }

        /// <summary>
        /// Appends the straight pieces for the chord from pPoints[1] to pPoints[2]. Chords of
        /// length 6 or less become one piece at the start thickness. Longer chords are sampled on a
        /// cubic Hermite curve with Catmull-Rom tangents: half of pPoints[2] − pPoints[0] at the
        /// start and half of pPoints[3] − pPoints[1] at the end.
        /// </summary>
        private void GenerateSegment(Point[] pPoints, List<InkSegment> segments, float fStartThickness, float fEndThickness, bool bIsConnectedToNextSegment)
        {
            double fDx = pPoints[2].X - pPoints[1].X;
            double fDy = pPoints[2].Y - pPoints[1].Y;
            double fLengthSQ = (fDx * fDx) + (fDy * fDy);

            if (fLengthSQ <= SUBSEGMENT_LENGTH_SQUARED)
            {
                // assumption made here that segments with only 2 points means that they are unconnected
                float fThickness = Math.Max(MIN_PEN_THICKNESS, fStartThickness);

                // divisions weren't needed for cardinal spline calculations, so don't subdivide yet
                InkSegment pSegment = new InkSegment
                {
                    pFrom = pPoints[1],
                    pTo = pPoints[2],
                    fThickness = fThickness,
                    bIsConnectedToNextSegment = bIsConnectedToNextSegment,
                    fDx = (float)fDx,
                    fDy = (float)fDy,
                    fLength = (float)Math.Sqrt(fLengthSQ)
                };

                segments.Add(pSegment);
                return;
            }
            float half = 0.5f;
            // qx1, qx2, qx3b and qx4b (and their y counterparts) are the coefficients d, c, b, a
            // of a·t³ + b·t² + c·t + d, which equals pPoints[1] at t = 0 and pPoints[2] at t = 1.
            float qx3 = (float)(pPoints[2].X - pPoints[0].X) * half;
            float qx4 = (float)(pPoints[3].X - pPoints[1].X) * half;
            float qx1 = (float)pPoints[1].X;
            float qx2 = (float)qx3;
            float qx3b = (float)(-3 * pPoints[1].X - 2 * qx3 + 3 * pPoints[2].X - qx4);
            float qx4b = (float)(2 * pPoints[1].X + qx3 - 2 * pPoints[2].X + qx4);

            float qy3 = (float)(pPoints[2].Y - pPoints[0].Y) * half;
            float qy4 = (float)(pPoints[3].Y - pPoints[1].Y) * half;
            float qy1 = (float)pPoints[1].Y;
            float qy2 = qy3;
            float qy3b = (float)(-3 * pPoints[1].Y - 2 * qy3 + 3 * pPoints[2].Y - qy4);
            float qy4b = (float)(2 * pPoints[1].Y + qy3 - 2 * pPoints[2].Y + qy4);

            float fLength = (float)Math.Sqrt(fLengthSQ);

            // One piece per started 6 units of chord; e.g. a 20-unit chord gives 4 pieces, sampled
            // at t = 0.25, 0.5, 0.75 and 1.
            int nSubsectionCount = (int)Math.Ceiling(fLength / 6f);
            float fDivisionSize = 1f / nSubsectionCount;

            Point pLast = pPoints[1];
            float fCurrentDivision = fDivisionSize;
            float fCurrentThickness = fStartThickness;
            // Thickness moves linearly, with piece k getting start + k·delta. The last piece
            // therefore stays one step short of fEndThickness, which the next chord starts from.
            float fThicknessDelta = (fEndThickness - fStartThickness) * fDivisionSize;

            for (int i = 0; i < nSubsectionCount; ++i)
            {
                float dSquared = fCurrentDivision * fCurrentDivision;
                float dCubed = dSquared * fCurrentDivision;
                Point pCurrent = new Point(qx4b * dCubed + qx3b * dSquared + qx2 * fCurrentDivision + qx1,
                    qy4b * dCubed + qy3b * dSquared + qy2 * fCurrentDivision + qy1
                );

                float fThickness = Math.Max(MIN_PEN_THICKNESS, fCurrentThickness);

                InkSegment pSegment = new InkSegment
                {
                    pFrom = pLast,
                    pTo = pCurrent,
                    fThickness = fThickness,
                    bIsConnectedToNextSegment = true,
                    fDx = (float)(pCurrent.X - pLast.X),
                    fDy = (float)(pCurrent.Y - pLast.Y)
                };

                pSegment.fLength = (float)Math.Sqrt(pSegment.fDx * pSegment.fDx + pSegment.fDy * pSegment.fDy);

                segments.Add(pSegment);

                fCurrentDivision += fDivisionSize;
                pLast = pCurrent;
                fCurrentThickness += fThicknessDelta;
            }

            // After subdividing, the end point is connected to the next segment or not
            InkSegment is2 = segments[segments.Count - 1];
            // InkSegment is a struct, so the list hands out a copy; the changed copy has to be
            // written back, done here by replacing the last entry.
            is2.bIsConnectedToNextSegment = bIsConnectedToNextSegment;
            segments.RemoveAt(segments.Count - 1);
            segments.Add(is2);
        }

        /// <summary>
        /// Turns each run of connected pieces into one PathFigure tracing a closed outline: a round
        /// cap at the start, one side forwards with extra round joints at sharp turns, a round cap
        /// at the end, then the other side backwards to the start. Edges are LineSegments with
        /// isStroked false, so the figure contributes only fill.
        /// </summary>
        private PathGeometry CreateWPFPath(List<InkSegment> segments)
        {
            PathGeometry newPath = new PathGeometry();

            int subpathLoop = 0;

            int currentSegmentLoop;
            for (currentSegmentLoop = 0; currentSegmentLoop < segments.Count; currentSegmentLoop++)
            {
                // A zero-length piece gives no direction, so a run never starts on one; the outer
                // loop moves past it.
                if (segments[currentSegmentLoop].fLength == 0)
                {
                    continue;
                }

                // Remembers where this run starts, for the backward pass.
                subpathLoop = currentSegmentLoop;

                PathFigure pathFigure = new PathFigure();
                newPath.Figures.Add(pathFigure);
                // The start cap begins half a thickness ahead of pFrom along the travel direction
                // and sweeps 359° clockwise around pFrom, giving an almost full circle of the
                // piece's thickness.
                double endpointStartAngle = Math.Atan2(segments[currentSegmentLoop].fDy, segments[currentSegmentLoop].fDx) * 180f / (float)Math.PI;
                float fwidth = segments[currentSegmentLoop].fThickness;
                Point startSubpath = new Point(
                    segments[currentSegmentLoop].pFrom.X + (fwidth * 0.5f * Math.Cos(endpointStartAngle * Math.PI / 180d)),
                    segments[currentSegmentLoop].pFrom.Y + (fwidth * 0.5f * Math.Sin(endpointStartAngle * Math.PI / 180d))
                    );
                pathFigure.StartPoint = startSubpath;

                double endpointEndAngle = endpointStartAngle + ENDPOINT_ARC_DEGREES;
                Point endSubpath = new Point(
                    segments[currentSegmentLoop].pFrom.X + (fwidth * 0.5f * Math.Cos(endpointEndAngle * Math.PI / 180d)),
                    segments[currentSegmentLoop].pFrom.Y + (fwidth * 0.5f * Math.Sin(endpointEndAngle * Math.PI / 180d))
                    );
                pathFigure.Segments.Add(new ArcSegment(endSubpath, new Size(fwidth * 0.5, fwidth * 0.5), 0, true, SweepDirection.Clockwise, false));

                for (; currentSegmentLoop < segments.Count; currentSegmentLoop++)
                {
                    // Vector to add width to stroke (outline)
                    float width1 = segments[currentSegmentLoop].fThickness * 0.5f;
                    // The far end uses the next piece's half width when the run continues, so the
                    // edge tapers into the next piece instead of stepping.
                    float width2 = (currentSegmentLoop + 1 < segments.Count && segments[currentSegmentLoop].bIsConnectedToNextSegment)
                        ? segments[currentSegmentLoop + 1].fThickness * 0.5f
                        : width1;


                    // Calculate the vectors to extend the stroke out by the width
                    // of the ink
                    if (segments[currentSegmentLoop].fLength > 0)
                    {
                        // (fDy, −fDx) / fLength is the unit normal. For a piece going right (fDx >
                        // 0, fDy = 0) it is (0, −1), the upward side in WPF's y-down coordinates.
                        float sinPart = segments[currentSegmentLoop].fDy / segments[currentSegmentLoop].fLength;
                        float cosPart = -segments[currentSegmentLoop].fDx / segments[currentSegmentLoop].fLength;

                        pathFigure.Segments.Add(new LineSegment(new Point(segments[currentSegmentLoop].pFrom.X + (sinPart * width1),
                            segments[currentSegmentLoop].pFrom.Y + (cosPart * width1)), false));
                        pathFigure.Segments.Add(new LineSegment(new Point(segments[currentSegmentLoop].pTo.X + (sinPart * width2),
                                    segments[currentSegmentLoop].pTo.Y + (cosPart * width2)), false));

                        // Add a small filling circle for between subpath sections with a non linear change in outline
                        // Assumption here is that if the dot-product of the normalized vectors is less than the threshold
                        // that a filling circle is needed
                        if (segments[currentSegmentLoop].bIsConnectedToNextSegment && currentSegmentLoop != segments.Count - 1)
                        {
                            // The joint circle has radius width2 around pTo; a right-angle turn,
                            // for example, gives a dot product of 0 and so gets one.
                            if (segments[currentSegmentLoop + 1].fLength == 0 ||
                              ((segments[currentSegmentLoop].fDx / segments[currentSegmentLoop].fLength *
                             segments[currentSegmentLoop + 1].fDx / segments[currentSegmentLoop + 1].fLength) + ((segments[currentSegmentLoop].fDy / segments[currentSegmentLoop].fLength *
                             segments[currentSegmentLoop + 1].fDy / segments[currentSegmentLoop + 1].fLength))) < FILLING_CIRCLE_DOTPRODUCT)
                            {
                                float endpointStartAngle2 = (float)Math.Atan2(segments[currentSegmentLoop].fDy, segments[currentSegmentLoop].fDx) * 180f / (float)Math.PI;

                                Point startSubpath0 = new Point(
                                    segments[currentSegmentLoop].pTo.X + (width2 * Math.Cos(endpointStartAngle2 * Math.PI / 180d)),
                                    segments[currentSegmentLoop].pTo.Y + (width2 * Math.Sin(endpointStartAngle2 * Math.PI / 180d)
                                    ));

                                double endpointEndAngle2 = endpointStartAngle2 + ENDPOINT_ARC_DEGREES;
                                Point endSubpath0 = new Point(
                                  segments[currentSegmentLoop].pTo.X + (width2 * Math.Cos(endpointEndAngle2 * Math.PI / 180d)),
                                  segments[currentSegmentLoop].pTo.Y + (width2 * Math.Sin(endpointEndAngle2 * Math.PI / 180d))
                                );

                                pathFigure.Segments.Add(new LineSegment(startSubpath0, false));
                                pathFigure.Segments.Add(new ArcSegment(endSubpath0, new Size(width2, width2), 0, true, SweepDirection.Clockwise, false));
                            }
                        }

                    }

                    // the path has ended if the segments aren't connected
                    if (!segments[currentSegmentLoop].bIsConnectedToNextSegment || currentSegmentLoop == segments.Count - 1)
                    {
                        break;
                    }
                }

                // define a half circle at the end of the segment
                float endpointStartAngle3 = (float)Math.Atan2(-segments[currentSegmentLoop].fDy, -segments[currentSegmentLoop].fDx) * 180f / (float)Math.PI;
                // The end cap mirrors the start cap: it begins half a thickness behind pTo, along
                // the reversed direction, and circles pTo at the last piece's thickness.
                float fwidth2 = segments[currentSegmentLoop].fThickness;
                Point startSubpath2 = new Point(
                    segments[currentSegmentLoop].pTo.X + (fwidth2 * 0.5f * Math.Cos(endpointStartAngle3 * Math.PI / 180d)),
                    segments[currentSegmentLoop].pTo.Y + (fwidth2 * 0.5f * Math.Sin(endpointStartAngle3 * Math.PI / 180d))
                    );

                double endpointEndAngle3 = endpointStartAngle3 + ENDPOINT_ARC_DEGREES;
                Point endSubpath2 = new Point(
                    segments[currentSegmentLoop].pTo.X + (fwidth2 * 0.5f * Math.Cos(endpointEndAngle3 * Math.PI / 180d)),
                    segments[currentSegmentLoop].pTo.Y + (fwidth2 * 0.5f * Math.Sin(endpointEndAngle3 * Math.PI / 180d))
                    );

                pathFigure.Segments.Add(new LineSegment(startSubpath2, false));
                pathFigure.Segments.Add(new ArcSegment(endSubpath2, new Size(fwidth2 * 0.5f, fwidth2 * 0.5f), 0, true, SweepDirection.Clockwise, false));

                // Offset for the outline of the segment in the negative direction of
                // the original line that makes up the segment.
                // This is the backward looking offset.
                for (int index = currentSegmentLoop; index >= subpathLoop; index--)
                {
                    if (segments[index].fLength > 0)
                    {
                        // The negated normal gives the opposite side. Each piece runs from pTo at
                        // its own half width back to pFrom, at the previous piece's half width
                        // when that one connects into it.
                        float sinPart = -segments[index].fDy / segments[index].fLength;
                        float cosPart = segments[index].fDx / segments[index].fLength;

                        float widthCurrent = segments[index].fThickness * 0.5f;
                        float widthPrevious = (index - 1 >= 0 && segments[index - 1].bIsConnectedToNextSegment)
                            ? segments[index - 1].fThickness * 0.5f
                            : widthCurrent;

                        pathFigure.Segments.Add(new LineSegment(new Point(segments[index].pTo.X + (sinPart * widthCurrent),
                          segments[index].pTo.Y + (cosPart * widthCurrent)), false));
                        pathFigure.Segments.Add(new LineSegment(new Point(segments[index].pFrom.X + (sinPart * widthPrevious),
                          segments[index].pFrom.Y + (cosPart * widthPrevious)), false));
                    }
                }
            }

            return newPath;
        }

        /// <summary>
        /// Replaces the stored points with a sliding five-point smoothing. Row i of filterMatrix
        /// holds the degree-4 Bernstein weights C(4, j)·t^j·(1 − t)^(4 − j) at t = i/4, so each
        /// output point lies on the Bézier curve of the window's five points. Rows 0 and 4 return
        /// the window's first and last point unchanged, and the middle row is 1, 4, 6, 4, 1 over
        /// 16.
        /// </summary>
        private void SmoothPoints()
        {
            int nPointCount = Points.Count;
            // With fewer than five points the window loop below runs zero times, so four points
            // are also left as drawn.
            if (nPointCount < 4)
            {
                return;
            }
            float fDivision = 1f / (FILTER_LENGTH - 1);

            double[,] filterMatrix = new double[FILTER_LENGTH, FILTER_LENGTH];
            for (int i = 0; i < FILTER_LENGTH; ++i)
            {
                for (int j = 0; j < FILTER_LENGTH; ++j)
                {
                    filterMatrix[i, j] = m_pascals[FILTER_LENGTH - 1][j] * Math.Pow(i * fDivision, j) * Math.Pow(1f - (i * fDivision), (FILTER_LENGTH - 1) - j);
                }
            }

            Point[] points = new Point[FILTER_LENGTH];
            // Windows start at each index in turn and read Points after earlier windows have
            // rewritten them, so overlapping windows smooth the same point repeatedly; e.g. 7
            // points give windows starting at 0, 1 and 2.
            for (int i = 0; i < nPointCount - FILTER_LENGTH + 1; ++i)
            {
                // express all points as WPF points
                for (int j = 0; j < FILTER_LENGTH; ++j)
                {
                    points[j] = Points[i + j].PointData;
                }

                for(int j = 0; j < FILTER_LENGTH; ++j)
                {
                    // Each output point is built fresh from the weighted sum of the window.
                    InkPoint newPoint = new InkPoint(0d, 0d);

                    // matrix multiplication by cardinal spline filter matrix
                    for (int matrixRow = 0; matrixRow < FILTER_LENGTH; ++matrixRow)
                    {
                        newPoint.X += (float)(filterMatrix[j, matrixRow] * points[matrixRow].X);
                        newPoint.Y += (float)filterMatrix[j, matrixRow] * points[matrixRow].Y;
                    }

                    // update the stored point
                    InkPoint editedPoint = Points[i + j];
                    editedPoint = newPoint;
                    // RemoveAt followed by Insert puts the new point at the same index, leaving
                    // later indices where they were.
                    Points.RemoveAt(i + j);
                    Points.Insert(i + j, editedPoint);
                }
            }

            points = null;
        }
    }

}
