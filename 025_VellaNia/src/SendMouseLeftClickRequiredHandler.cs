/*
 * Callback signature carrying the point where a left mouse click is required.
 */
using System.Windows;

namespace VellaNia
{
    public delegate void SendMouseLeftClickRequiredHandler(Point pt);
}
