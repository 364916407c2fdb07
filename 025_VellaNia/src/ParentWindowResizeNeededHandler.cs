/*
 * Callback signature carrying an ExpansionRelativeLocation direction and an integer factor for a
 * parent resize.
 */
using DraveZo;

namespace VellaNia
{
    public delegate void ParentWindowResizeNeededHandler(ExpansionRelativeLocation towards, int factor);
}
