/*
 * Declares an enum with one value for each of three Office applications.
 */
using System.Windows;
using VelleVioOverlayBase;
using RenteMex;
using DraveZo;
using System.Security.Principal;


namespace PrinoVia
{
    public enum OfficeApps
    {
        OFFICE_PPT,
        OFFICE_WORD,
        OFFICE_EXCEL
    };

}
