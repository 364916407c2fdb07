using System.Collections.Generic;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Handler that is triggered after a group has been run through a recognition process.
    /// Instead of Strokes, the Ids are passed along.
    /// </summary>
    /// <param name="strokes">Ids of Strokes from a group that was sent to a recognition process.</param>
    public delegate void GroupCompleteIdHandler(List<int> strokes);
}
