/*
 * Thins a stroke by dropping points that lie almost on a straight line with their neighbours. It
 * keeps a window of three points: A is the last point output, B the pending candidate, C the
 * newest input. B is dropped when the angle at B is nearly straight and C lies within a few pixels
 * of A on each axis; otherwise B is output as a move and the window slides on. StartFilter outputs
 * the first point, EndFilter runs the last point through MoveFilter and then outputs it as the
 * end, and a disabled filter passes every call on unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using VellaNia.Model;

namespace VellaNia.Filters
{
    /// <summary>
    /// Filter for removing the unnecessary points from a stroke based on
    /// the collinarity of consecutive points.
    /// </summary>
	public class CCollinearFilter : IPointFilter
    {
		/// <summary>
		/// Compared with the cosine of the angle A-B-C; a straight line gives -1, so values at or
		/// below this count as collinear.
		/// </summary>
		private static float kDefaultCosThetaThreshold = -0.975F;		// Roughly 12.8 degrees
		/// <summary>
		/// Upper bound on each axis of the distance from A to C for B to be dropped.
		/// </summary>
		private static float kDefaultSegmentLengthThreshold = 5 ;			// In pixels
		
		private Point _ptA;
		private Point _ptB;
        private Point _ptC;
		
		private float _fLengthBA;
		private float _fLengthBC;
		
		private System.Drawing.SizeF _sizeBA;
		private System.Drawing.SizeF _sizeBC;
		
		/// <summary>
		/// 1 after StartFilter, when only A is known; 2 once B has been set.
		/// </summary>
		private int _count;

		private int _ptsIn;
		private int _ptsOut;
		
		private bool _bStarted = false;

        // Constructors

        public CCollinearFilter()
        {
        }

        // static function for determining if two points are near.
        private static bool near(Point pt1, Point pt2)
        {
            return CCollinearFilter.near(pt1.X, pt2.X) && CCollinearFilter.near(pt1.Y, pt2.Y);
        }

        /// <summary>
        /// Tiny fixed tolerance for treating two coordinates as equal.
        /// </summary>
        private static bool near(double a, double b)
        {
            return Math.Abs(a - b) < .0000999999747378752;
        }



        // Public/protected methods

        public override void
		StartFilter(InkPoint pt)
		{
			if (!this._isEnabled)
			{
				base.StartFilter(pt);
			}
			else
			{
				this.ClearOutputBuffer();
				
				this._ptA.X = pt.X;
				this._ptA.Y = pt.Y;
				
				this._count = 1;
				
				this.OutputPoint(pt, IPointFilter.PointFilterOutputType.OUTPUT_TYPE_START);
				
				this._ptsIn = 1;
				this._ptsOut = 1;

				this._bStarted = true;
			}
		}
		
		public override void
		MoveFilter(InkPoint pt)
		{
			if (!this._isEnabled)
			{
				base.MoveFilter(pt);
			}
			else
			{
				// A move before any start, or after EndFilter, starts a new stroke with this
				// point.
				if (!this._bStarted)
				{
					this.StartFilter(pt);
				}
				else
				{
					this._ptsIn++;
					if (this._count == 1)
					{
						// Initialze the values
						this._ptB.X = pt.X;
						this._ptB.Y = pt.Y;
						
						// BA runs from B back to A; it is kept between calls and reused when the
						// window slides.
						this._sizeBA.Width = (float)(this._ptA.X - this._ptB.X);
						this._sizeBA.Height = (float)(this._ptA.Y - this._ptB.Y);
						this._fLengthBA = (float)Math.Sqrt(Math.Pow(this._sizeBA.Width, 2) + Math.Pow(this._sizeBA.Height, 2));
						
						// Set the count
						this._count = 2;
					}
					else
					{
                        float fCosTheta;
                        Size sizeAC;
                        float fDot;

                        // Compute what we need
                        this._ptC.X = pt.X;
                        this._ptC.Y = pt.Y;
						
						this._sizeBC.Width = (float)(this._ptC.X - this._ptB.X);
						this._sizeBC.Height = (float)(this._ptC.Y - this._ptB.Y);
						this._fLengthBC = (float)Math.Sqrt(Math.Pow(this._sizeBC.Width, 2) + Math.Pow(this._sizeBC.Height, 2));
						
						sizeAC = new Size(Math.Abs(this._ptC.X - this._ptA.X), Math.Abs(this._ptC.Y - this._ptA.Y));

                        // The dot product of BA and BC divided by both lengths is the cosine of
                        // the angle at B. A (0,0), B (1,0), C (2,0): BA (-1,0), BC (1,0), dot -1,
                        // cos -1; A to C is (2,0), within 5, so B is dropped.
                        fDot = (float)(this._sizeBA.Width * this._sizeBC.Width + this._sizeBA.Height * this._sizeBC.Height);

						// When B coincides with A or C a length is about zero, so the angle is
						// forced to straight and only the distance test decides.
						if (near(this._ptB, this._ptA) || near(this._ptB, this._ptC))
						{
                            fCosTheta = -1f;
						}
						else
						{
							fCosTheta = fDot/(this._fLengthBA * this._fLengthBC);
						}
						
						// if the point is collinear or segment distance fall below the threshold,
						// then it can be discarded
						if (fCosTheta <= CCollinearFilter.kDefaultCosThetaThreshold && 
							sizeAC.Width <= CCollinearFilter.kDefaultSegmentLengthThreshold &&
							sizeAC.Height <= CCollinearFilter.kDefaultSegmentLengthThreshold)
						{
                            // With A and B coinciding, B moves to C and the A–B vector and its
                            // length are rebuilt from the new B.
                            if (near(_ptA, _ptB))
                            {
                                // maintain the chain of non-collinear points.
                                _ptB = _ptC;

                                this._sizeBA.Width = (float)(this._ptA.X - this._ptB.X);
                                this._sizeBA.Height = (float)(this._ptA.Y - this._ptB.Y);
						
						        this._fLengthBA = (float)Math.Sqrt(Math.Pow(this._sizeBA.Width, 2) + Math.Pow(this._sizeBA.Height, 2));
                            }
                            else
                            {


                                // maintain the chain of non-collinear points.
                                _ptB = _ptC;
                            }


						}
						else
						{
							// we require a sufficient distance between the last point we output and PtB
							InkPoint pPtOut = new InkPoint(this._ptB.X, this._ptB.Y, pt.Timestamp);
							// The output point takes the current input's timestamp, not B's.
							this.OutputPoint(pPtOut, IPointFilter.PointFilterOutputType.OUTPUT_TYPE_MOVE);
							
							this._ptsOut++;
							
							// continue to maintain a chain of possibly non-collinear points
							this._ptA = this._ptB;
							this._ptB = this._ptC;
							
							// The new A is the old B and the new B is C, so the new BA is minus
							// the old BC and its length is reused.
							this._sizeBA.Width = (-this._sizeBC.Width);
							this._sizeBA.Height = (-this._sizeBC.Height);
							
							this._fLengthBA = this._fLengthBC;
						}
					}
				}	
			}			
		}
		
		public override void
		EndFilter(InkPoint pt)
		{
			if (!this._isEnabled)
			{
				base.EndFilter(pt);
			}
			else
			{
				// MoveFilter first decides the pending B against this last point; clearing
				// _bStarted lets the next move start a fresh stroke.
				this.MoveFilter(pt);
				this.OutputPoint(pt, IPointFilter.PointFilterOutputType.OUTPUT_TYPE_END);
				this._ptsOut = this._ptsOut + 1;
				this._bStarted = false;
			}
		}
     }
}
