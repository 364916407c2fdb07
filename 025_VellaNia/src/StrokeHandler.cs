/*
 * Callback signature that receives a single InkBase stroke and returns nothing.
 */
namespace VellaNia
{
    public delegate void StrokeHandler(InkBase stroke);
}
