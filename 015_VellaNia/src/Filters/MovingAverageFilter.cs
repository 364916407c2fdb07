using System.Windows;
using VellaNia.Model;

namespace VellaNia.Filters
{
    /// <summary>
    /// Smoothing the stroke path using a Moving Average filter
    /// </summary>
    public class MovingAverageFilter : IPointFilter
    {
    private float m_x1;
	private float m_x2;
	private float m_x3;
    private float m_y1;
	private float m_y2;
	private float m_y3;
	
	private bool bStarted = false;

	public override void
	StartFilter(InkPoint pt)
	{
		if (!this._isEnabled)
		{
			base.StartFilter(pt);
		}
		else
		{
			// Initialize the points
			this.m_x1 = this.m_x2 = this.m_x3 = (float)pt.X * 9;
			this.m_y1 = this.m_y2 = this.m_y3 = (float)pt.Y * 9;
			
			this.ClearOutputBuffer();
			this.OutputPoint(pt, IPointFilter.PointFilterOutputType.OUTPUT_TYPE_START);
			
			bStarted = true;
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
			if (!bStarted)
			{
				StartFilter(pt);
			}
			else
			{
			// Update x3 and y3
			this.m_x3 = 9 * (float)pt.X;
			this.m_y3 = 9 * (float)pt.Y;
			 
			// Calculate output points
			Point pt0;
            pt0 = default(Point);
            Point pt1;
            pt1 = default(Point);
			Point pt2;
            pt2 = default(Point);
			
			// Example: when all stored values equal 9x, pt0 = (18x + 9x) / 27 = x and pt1 = (72x +
			// 9x) / 81 = x. A still pen therefore stays in place.
			pt0.X = (double)((2 * this.m_x1 + this.m_x2) / 27);
			pt0.Y = (double)((2 * this.m_y1 + this.m_y2) / 27);
			
			pt1.X = (double)((4 * (this.m_x1 + this.m_x2) + this.m_x3) / 81);
			pt1.Y = (double)((4 * (this.m_y1 + this.m_y2) + this.m_y3) / 81);
			
			this.m_x1 = (8 * (this.m_x1 + this.m_x3) + 11 * this.m_x2) / 27;
			pt2.X = (double) (this.m_x1 / 9);
			
			this.m_y1 = (8 * (this.m_y1 + this.m_y3) + 11 * this.m_y2) / 27;
			pt2.Y = (double) (this.m_y1 / 9);
			
			this.m_x2 = this.m_x3;
			this.m_y2 = this.m_y3;
			
			// The buffer is cleared before each output, so it holds only this move's three points
			// whenever this filter is last in the chain.
			this.ClearOutputBuffer();            
			this.OutputPoint(new InkPoint(pt0.X, pt0.Y, pt.Timestamp), IPointFilter.PointFilterOutputType.OUTPUT_TYPE_MOVE);
			this.OutputPoint(new InkPoint(pt1.X, pt1.Y, pt.Timestamp), IPointFilter.PointFilterOutputType.OUTPUT_TYPE_MOVE);
			this.OutputPoint(new InkPoint(pt2.X, pt2.Y, pt.Timestamp), IPointFilter.PointFilterOutputType.OUTPUT_TYPE_MOVE);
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
			// Without a next filter, the buffer holds the three points from this final move. Index
			// 2 is replaced by the raw end point so the stroke ends exactly where the pen did.
			if (!bStarted)
				this.StartFilter(pt);
			this.MoveFilter(pt);
			
			// We need to overwrite our last point on the output queue because we smoothed
			// the last point with a very ugly value
			
		    if (this._pNextFilter != null)
			{
				// Pass the point to the next filter in the chain
				this._pNextFilter.EndFilter(pt);
			}
			else
			{
				// Ok, we overwrite the last point in the output queue with the current
				// point.
                this._outputBuffer[2] = pt;
			}
			
			bStarted = false;
		}
	}

    }
}
