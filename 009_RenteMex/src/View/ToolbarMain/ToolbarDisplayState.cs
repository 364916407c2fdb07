using System;
using System.Windows;
using DraveZo;
using System.Windows.Controls;

namespace RenteMex.View.ToolbarMain
{
	/// <summary>
	/// Enum for toolbar states.
	/// </summary>
    public enum ToolbarDisplayState
    {
        /// <summary>
        /// The checkbox converter treats ToolbarWarning the same as ToolbarActive.
        /// </summary>
        ToolbarActive, Button = ToolbarActive, OPENED = ToolbarActive, // VelleVio on
        ToolbarDisabled, FlyoutShown = ToolbarDisabled, COLLAPSED = ToolbarDisabled, // VelleVio off
        ToolbarWarning, FlyoutHidden = ToolbarWarning, SQUEEZED = ToolbarWarning // no boards
    }
}
