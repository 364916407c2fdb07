using System.Windows;
using WindowTracker;
using VelleVioOverlayBase;
using RenteMex;
using SMARTBoard;
using DraveZo;
using System.Security.Principal;


namespace PrinoVia
{
    /// <summary>
    /// The argument reports whether ink writing over the application is turned on.
    /// </summary>
    public delegate void WriteOverEnabledHandler(bool bVelleVioEnabled);
    /// <summary>
    /// Identifies which office application the overlay is attached to.
    /// </summary>
    public enum OfficeApps
    {
        OFFICE_PPT,
        OFFICE_WORD,
        OFFICE_EXCEL
    };

}
