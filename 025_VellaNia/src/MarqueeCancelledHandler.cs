/*
 * Callback signature with no arguments and no return value, raised when a marquee is cancelled.
 */
namespace VellaNia
{
    public delegate void MarqueeCancelledHandler();
}
