/*
 * Two plain data holders. One ties a Line to a PowerPoint shape and its bounds; the other records
 * an input type, a pending-update flag and its creation time.
 */
using System;
using Microsoft.Office.Interop.PowerPoint;
using DraveZo;
using System.Windows;
using VelleVio.PPTToolbar;
using VellaNia;
using TorneNex;
using SBSDKUtilities;
using System.Windows.Media;
using Microsoft.Office.Core;


namespace TelbeNor
{
    internal class ShapeLineData
    {
        internal Line line = null;
        internal Microsoft.Office.Interop.PowerPoint.Shape shape = null;
        internal System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Empty;
    }
    internal class LastContactData
    {
        internal InputType InputType;
        internal bool PendingUpdate;
        internal DateTime Timestamp = DateTime.Now;
    }
}
