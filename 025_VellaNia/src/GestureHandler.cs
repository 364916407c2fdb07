/*
 * Callback signature for gestures; TouchAndHoldGestureDetector passes the same point as start and
 * end.
 */
using System.Windows;
using DraveZo;

namespace VellaNia
{
    public delegate void GestureHandler(GestureType type, Point ptStart, Point ptEnd);
}
