/*
 * Callback signature reporting whether visible ink is present.
 */
namespace VellaNia
{
    public delegate void VisibleInkStateChangeHandler(bool bHasVisibleInk);
}
