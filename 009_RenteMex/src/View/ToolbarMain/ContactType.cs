using System;
using System.Windows;
using DraveZo;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace RenteMex.View.ToolbarMain
{    
    /// <summary>
    /// Type of contact used on the toolbar.
    /// </summary>
    public enum ContactType
    {
        /// <summary>
        /// Pen2 is listed apart from Pen, matching the separate hasPen2Up state event.
        /// </summary>
        Mouse,
        Finger,
        Pen,
        Pen2,
        Other
    }
}
