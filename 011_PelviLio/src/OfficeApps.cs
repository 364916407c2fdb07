/*
 * Enumeration of three application identifiers, with underlying values 0, 1 and 2 in declared
 * order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using Microsoft.Win32;
using DraveZo;

namespace PelviLio
{
    public enum OfficeApps
    {
        OFFICE_PPT,
        OFFICE_WORD,
        OFFICE_EXCEL
    };
}
