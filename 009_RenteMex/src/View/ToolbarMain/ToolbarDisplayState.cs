using System;
using System.Windows;
using DraveZo;
using System.Windows.Controls;
using RenteMex.Utility;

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
        ToolbarActive,
        ToolbarDisabled,
        ToolbarWarning
    }
}
