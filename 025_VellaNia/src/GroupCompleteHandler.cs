using System.Collections.Generic;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Handler that is triggered after a group has been run through a recognition process.
    /// </summary>
    /// <param name="strokes"> Strokes from a group that was sent to a recognition process.</param>
    public delegate void GroupCompleteHandler(List<InkBase> strokes);
}
