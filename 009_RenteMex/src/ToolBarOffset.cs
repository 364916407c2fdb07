/*
 * Holds how far a toolbar sits along its docked edge and which perpendicular side that distance is
 * measured from, and lets a drag delta change the distance.
 */
namespace RenteMex
{
  public class ToolBarOffset
  {
    #region PROPERTIES

    public double OffsetValue { get; set; }

    public OffsetRelativeLocation RelativeTo { get; set; }

    #endregion PROPERTIES

    #region CONSTRUCTORS

    public ToolBarOffset(double offsetValue, OffsetRelativeLocation relativeTo)
    {
      OffsetValue = offsetValue;
      RelativeTo = relativeTo;
    }

    #endregion CONSTRUCTORS

    #region PUBLIC METHODS

    /// <summary>
    /// Only the delta on the axis of RelativeTo is used. It is added for Left and Top and
    /// subtracted for Right and Bottom; for example, Right 50 moved by x = +20 becomes 30.
    /// </summary>
    public void OffsetBy(double x, double y)
    {
      double offset = OffsetValue;
      switch (RelativeTo)
      {
        case OffsetRelativeLocation.Left:
          offset += x;
          break;

        case OffsetRelativeLocation.Right:
          offset -= x;
          break;

        case OffsetRelativeLocation.Top:
          offset += y;
          break;

        case OffsetRelativeLocation.Bottom:
          offset -= y;
          break;
      }

      OffsetValue = offset;
    }
    #endregion PUBLIC METHODS
  }
}
