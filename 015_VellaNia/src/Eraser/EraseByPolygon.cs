using System.Collections.Generic;
using System.Windows;
using VellaNia.Model;

namespace VellaNia.Eraser
{
   /// <summary>
   /// Erases the part of a stroke inside a four-cornered area. Only erasePoints[0] to [3] are used,
   /// so a list shorter than four throws.
   /// </summary>
   public static class EraseByPolygon
   {
      public static EraseResult Erase(
          List<InkPoint> points,
          List<Point> erasePoints,
          Rect annotationBound)
      {
         // Unlike the circle eraser, this returns NotModified before the eraser points are looked
         // at.
         if (points.Count == 0)
         {
            return EraseResult.NotModified;
         }

         Rect polygonBoundingRect = Utils.GetBoundForPoints(erasePoints);
         Rect intersect = Rect.Intersect(polygonBoundingRect, annotationBound);
         if (intersect.IsEmpty)
         {
             return EraseResult.NotModified;
         }
         

         if (points.Count == 1)
         {
            // The stroke is a single point, so it is erased only when that point lies inside the
            // area.
            if (Utils.IsInPolygon(erasePoints[0], erasePoints[1], erasePoints[2], erasePoints[3], 
                                         points[0].PointData, false))
            {
                points.Clear();
                return new EraseResult(true, points);
                
            }
            return EraseResult.NotModified;
         }

         bool modified = false;

         for (int i = 1; i < points.Count; ++i)
         {
             if (Utils.IsConnected(points,i-1))
             {
                 InkPoint A = points[i - 1];
                 Point segmentStart = new Point(A.X, points[i - 1].Y);
       
                 InkPoint B = points[i];
                 Point segmentEnd = new Point(points[i].X, B.Y);

            
                 // Check bounding box; if no intersection, go to next point
                 System.Windows.Rect segmentBoundingRect = new Rect(segmentStart, segmentEnd);
                 // The half-unit inflation keeps axis-aligned segments from being rejected by a
                 // zero-width or zero-height box.
                 segmentBoundingRect.Inflate(0.5, 0.5);
                 intersect = Rect.Intersect(segmentBoundingRect, polygonBoundingRect);
                 if (!intersect.IsEmpty)
                 {
                    Utils.IntersectCode intersectCode;
                    Point T = new Point();
                    Point U = new Point();
                    // Compute the intersection positions, if any
                    intersectCode = Utils.IntersectPolygon(
                            erasePoints[0], erasePoints[1], erasePoints[2], erasePoints[3],
                            segmentStart,
                            segmentEnd,
                            ref T,
                            ref U);
                    switch (intersectCode)
                    {
                
                        case Utils.IntersectCode.INTERSECT_TWICE:
                            // Split this segment in two, replacing it with "A to T"
                            // and the segment "U to B", which our for-loop will pick up
                            // next.
                            Utils.SplitSegment(points, i - 1, T, U);
                            i += 2;   // Skip ahead past this codec and the new one we just added
                            break;

                        case Utils.IntersectCode.BOTH_INSIDE:
                            // Delete this segment entirely
                            Utils.RemoveEntireSegment(points, i-1);
                            --i;
                            break;

                        case Utils.IntersectCode.START_INSIDE:
                            // Put T on A's position
                            Utils.ReplaceSegmentStart(points,i-1, T);
                            break;

                        case Utils.IntersectCode.END_INSIDE:
                            // Put T before B, which stays as the start of the next segment
                            Utils.ReplaceSegmentEnd(points, i, T);
                            ++i;  // Skip ahead past this codec
                            break;

                        case Utils.IntersectCode.NO_INTERSECT:
                            break;
                    }
                    // Every result other than NO_INTERSECT has edited the list, so the stroke must
                    // be cleaned up and reported as changed.
                    if (intersectCode != Utils.IntersectCode.NO_INTERSECT)
                    {
                        modified = true;
                    }
                }
            } // end check if endpoints connected
         } // end check for every segment in stroke

          if(modified)
          {
              Utils.PurgeEraserStrokes(points);
              return new EraseResult(true, points);
          }
          else
          {
              return EraseResult.NotModified;
          }
      } // end erase

       
      
   }  //-- end class
}  // -- end namespace
