/*
 * Computes and stores where a docked toolbar sits along one edge of a tracked window rectangle. A
 * location is a dock edge plus an offset measured along that edge from one of the two
 * perpendicular sides. GetX and GetY turn that offset into an absolute coordinate that is kept
 * inside the parent rectangle, and MoveToolBar, Normalize and GetLocation all build on them.
 * MoveToolBar replaces Offset with a dragged and clamped copy, Normalize moves the offset to the
 * nearer side, and GetLocation gives the top-left point. GetSavedToolBarLocation and
 * SaveToolBarLocation read and write three values under a per-process key in the current user's
 * registry hive, and a failed read falls back to the defaults.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using DraveZo;

namespace RenteMex
{
  /// <summary>
  /// Represents the location of the toolbar in relation to the tracked window
  /// </summary>
  public class  ToolBarLocation
  {
    /// <summary>
    /// Offset to apply when the normalized window is maximized.
    /// </summary>
    public const int MaximizedWindowPadding = 8;

    /// <summary>
    /// Size of the toolbar's border.
    /// </summary>
    public const int ToolBarMarginSize = 6;

    #region FIELDS
    public static Dock DefaultDockLocation = Dock.Top;
    /// <summary>
    /// The product of the two DPIUtils values is taken once, during static initialization, so a
    /// later change to those values does not update this default.
    /// </summary>
    public static double DefaultOffsetValue = DPIUtils.DPIRenteMexDefaultOffsetX * DPIUtils.DPIX;
    public static OffsetRelativeLocation DefaultOffsetLocation = OffsetRelativeLocation.Right;
    /// <summary>
    /// These three value names are shared by the load and save methods, so renaming one makes
    /// earlier saved settings unreadable.
    /// </summary>
    private const string RegValueNameDockPosition = "DockPosition";
    private const string RegValueNameOffsetValue = "OffsetValue";
    private const string RegValueNameOffsetLocation = "OffsetRelativeLocation";

    #endregion FIELDS

    #region PROPERTIES
    public Dock Dock { get; set; }
    public ToolBarOffset Offset { get; set; }
    #endregion PROPERTIES

    #region CONSTRUCTORS

    public ToolBarLocation(Dock dock, double offsetValue, OffsetRelativeLocation relativeTo)
    {
      Dock = dock;
      // An offset must run along the docked edge, so its reference side has to be perpendicular to
      // that edge; for example, Dock.Top with OffsetRelativeLocation.Bottom throws, while Dock.Top
      // with Left is accepted. Dock has already been assigned when the exception is thrown.
      if (((dock == Dock.Top || dock == Dock.Bottom) && (relativeTo == OffsetRelativeLocation.Top || relativeTo == OffsetRelativeLocation.Bottom)) 
        || ((dock == Dock.Left || dock == Dock.Right) && (relativeTo == OffsetRelativeLocation.Left || relativeTo == OffsetRelativeLocation.Right)))
      {
            throw new ArgumentException("Offset side must be perpendicular to the Dock side");
      }

      Offset = new ToolBarOffset(offsetValue, relativeTo);
    }

    #endregion CONSTRUCTORS

    #region PUBLIC METHODS

    public static ToolBarLocation GetDefault()
    {
      return new ToolBarLocation(DefaultDockLocation, DefaultOffsetValue, DefaultOffsetLocation);
    }

    /// <summary>
    /// The offset is changed on a copy, which is clamped through GetX or GetY and only then
    /// assigned to Offset. A drag that would push the tab past the parent's edge is therefore
    /// stored as the clamped value.
    /// </summary>
    public void MoveToolBar(Rect parentRect, double visibleOffset, Size toolBarSize, double xOffset, double yOffset)
    {
      double xInch = xOffset;
      double yInch = yOffset;
      
      // A zero delta or an unmeasured toolbar leaves Offset exactly as it is.
      if ((xInch == 0 && yInch == 0) || toolBarSize.Width == 0 || toolBarSize.Height == 0)
      {
        return;
      }

      ToolBarOffset offset = new ToolBarOffset(Offset.OffsetValue, Offset.RelativeTo);
      offset.OffsetBy(xOffset, yOffset);
      double x = -1;
      if (Dock == Dock.Top || Dock == Dock.Bottom)
      {        
        // Only the actualOffset out value is used here, not the returned coordinate. With Left
        // 120, parent 0–500, tab 50 and visible offset 10 at a scale of 1: 120+50+10 < 500, so 120
        // is kept, but 460 would be clamped to 440.
        GetX(offset, parentRect, visibleOffset, toolBarSize, out x);
      }
      else
      {
        GetY(offset, parentRect, visibleOffset, toolBarSize, out x);
      }

      if (x != offset.OffsetValue)
      {
        offset.OffsetValue = x;
      }
      Offset = offset;
    }

    /// <summary>
    /// Rebases the offset onto whichever perpendicular side lies in the same half of the parent as
    /// the tab, keeping its clamped absolute position. Unlike MoveToolBar, it changes the existing
    /// Offset object in place. Example: parent from 0 to 800 with Right 700 gives x = 100, which is
    /// below 400, so the offset becomes Left 100.
    /// </summary>
    public void Normalize(Rect parentRect, double visibleOffset, Size toolbarSize)
    {
      if (Dock == Dock.Top || Dock == Dock.Bottom)
      {
        double actualOffset = 0;
        double absoluteX = GetX(Offset, parentRect, visibleOffset, toolbarSize, out actualOffset);
        // An offset already measured from the matching side is left unchanged, and a position
        // exactly at the midpoint matches neither branch.
        if (absoluteX < parentRect.Left + (parentRect.Width / 2) && Offset.RelativeTo == OffsetRelativeLocation.Right)
        {
          Offset.RelativeTo = OffsetRelativeLocation.Left;
          Offset.OffsetValue = absoluteX - parentRect.Left;
        }
        else if (absoluteX > parentRect.Left + (parentRect.Width / 2) && Offset.RelativeTo == OffsetRelativeLocation.Left)
        {
          Offset.RelativeTo = OffsetRelativeLocation.Right;
          Offset.OffsetValue = parentRect.Right - absoluteX;
        }
      }
      else
      {
        double actualOffset = 0;
        double absoluteY = GetY(Offset, parentRect, visibleOffset, toolbarSize, out actualOffset);
        if (absoluteY < parentRect.Top + (parentRect.Height / 2) && Offset.RelativeTo == OffsetRelativeLocation.Bottom)
        {
          Offset.RelativeTo = OffsetRelativeLocation.Top;
          Offset.OffsetValue = absoluteY - parentRect.Top;
        }
        else if (absoluteY > parentRect.Top + (parentRect.Height / 2) && Offset.RelativeTo == OffsetRelativeLocation.Top)
        {
          Offset.RelativeTo = OffsetRelativeLocation.Bottom;
          Offset.OffsetValue = parentRect.Bottom - absoluteY;
        }        
      }
    }

    /// <param name="bIsMaximized">Select the maximized window offset to compensate for the larger window padding</param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public Point GetLocation(Rect parentRect, double visibleOffset, Size toolbarSize, Size toolTabSize, bool bIsMaximized)
    {
      Point location = new Point();

      double actualOffset = 0;
      // Calc border sizes for boundary-proofing
      Size actualToolbarSize = new Size(toolbarSize.Width * DPIUtils.DPIX,
                                        toolbarSize.Height * DPIUtils.DPIX);

      switch (Dock)
      {
        case Dock.Top:
          location.X = GetX(Offset, parentRect, visibleOffset, toolTabSize, out actualOffset);
          if (bIsMaximized)
          {
              location.Y = parentRect.Top + MaximizedWindowPadding;
          }
          else
          {
              location.Y = parentRect.Top;
          }        	
          break;
        case Dock.Bottom:
          location.X = GetX(Offset, parentRect, visibleOffset, toolTabSize, out actualOffset);
          if (bIsMaximized)
          {                  
              // The scaled toolbar height is subtracted so that the toolbar's bottom edge, not its
              // top, meets the parent's bottom.
              location.Y = parentRect.Bottom - actualToolbarSize.Height - MaximizedWindowPadding;                  
          }
          else
          {                    
              location.Y = parentRect.Bottom - actualToolbarSize.Height;
          }
          break;
        case Dock.Left:
          if (bIsMaximized)
          {
              location.X = parentRect.Left + MaximizedWindowPadding;
          }
          else
          {
              location.X = parentRect.Left;
          }        	
          location.Y = GetY(Offset, parentRect, visibleOffset, toolTabSize, out actualOffset);
          break;
        case Dock.Right:        
          if (bIsMaximized)
          {
              // For a right dock, the scaled toolbar width is subtracted so that its right edge
              // meets the parent's right edge.
              location.X = parentRect.Right - actualToolbarSize.Width - MaximizedWindowPadding;
          }
          else
          {
              location.X = parentRect.Right - actualToolbarSize.Width;
          }        	
          location.Y = GetY(Offset, parentRect, visibleOffset, toolTabSize, out actualOffset);      
          break;
      }

      return location;
    }

    /// <summary>
    /// Returns the absolute X and reports, through actualOffset, the offset value that the clamped
    /// position corresponds to. Sizes and the visible offset are scaled by DPIUtils first. The
    /// bound on the right-hand side is checked before the bound on the left-hand side, so when the
    /// parent is narrower than the tab, the left-hand bound decides the result.
    /// </summary>
    public double GetX(ToolBarOffset offset, Rect parentRect, double visibleOffset, Size tooltabSize, out double actualOffset)
    {
      if (offset.RelativeTo == OffsetRelativeLocation.Top || offset.RelativeTo == OffsetRelativeLocation.Bottom)
      {
        throw new ArgumentException("Offset side must be left or right to retrieve X");
      }

      // Calc tab and visible offset sizes for boundary-proofing
      Size actualTooltabSize = new Size(tooltabSize.Width * DPIUtils.DPIX,
                                        tooltabSize.Height * DPIUtils.DPIY);

      double actualVisibleOffset = visibleOffset * DPIUtils.DPIX;
      double x = -1;
      actualOffset = offset.OffsetValue;

      if (offset.RelativeTo == OffsetRelativeLocation.Left)
      {
        x = parentRect.Left + offset.OffsetValue; 
        // Example: parent 100–600, offset Left 480, tab 40, visible 10 at a scale of 1 gives x =
        // 580; 580+40+10 = 630 > 600, so x becomes 550 and actualOffset becomes 450.
        if (x + actualTooltabSize.Width + actualVisibleOffset > parentRect.Right)
        {
          x = parentRect.Right - actualTooltabSize.Width - actualVisibleOffset;
          actualOffset = x - parentRect.Left;
        }
        if (x + actualVisibleOffset < parentRect.Left)
        {
          x = parentRect.Left - actualVisibleOffset;
          actualOffset = -actualVisibleOffset;
        }
      }
      else
      {
        // A Right offset is the distance back from the parent's right edge, so a larger value
        // moves the tab to the left.
        x = parentRect.Right - offset.OffsetValue;
        if (x + actualTooltabSize.Width + actualVisibleOffset > parentRect.Right)
        {
          x = parentRect.Right - actualTooltabSize.Width - actualVisibleOffset;
          actualOffset = actualTooltabSize.Width + actualVisibleOffset;
        }
        if (x + actualVisibleOffset < parentRect.Left)
        {
          x = parentRect.Left;
          actualOffset = parentRect.Width + actualVisibleOffset;
        }
      }

      return x;
    }

    /// <summary>
    /// This is the vertical counterpart of GetX, using Top and Bottom offsets and the DPIUtils.DPIY
    /// scale; the bottom bound is checked before the top bound.
    /// </summary>
    public double GetY(ToolBarOffset offset, Rect parentRect, double visibleOffset, Size tooltabSize, out double actualOffset)
    {
      if (offset.RelativeTo == OffsetRelativeLocation.Left || offset.RelativeTo == OffsetRelativeLocation.Right)
      {
        throw new ArgumentException("Offset side must be top or bottom to retrieve Y");
      }

      // Calc tab and visible offset sizes for boundary-proofing
      Size actualTooltabSize = new Size(tooltabSize.Width * DPIUtils.DPIX,
                                        tooltabSize.Height * DPIUtils.DPIY);

      double actualVisibleOffset = visibleOffset * DPIUtils.DPIY;
      double y = -1;
      actualOffset = offset.OffsetValue;

      if (offset.RelativeTo == OffsetRelativeLocation.Top)
      {
        y = parentRect.Top + offset.OffsetValue;
        if (y + actualTooltabSize.Height + actualVisibleOffset > parentRect.Bottom)
        {
          y = parentRect.Bottom - actualTooltabSize.Height - actualVisibleOffset;
          actualOffset = y - parentRect.Top;
        }
        if (y + actualVisibleOffset < parentRect.Top)
        {
          y = parentRect.Top - actualVisibleOffset;
          actualOffset = -actualVisibleOffset;
        }
      }
      else
      {
        y = parentRect.Bottom - offset.OffsetValue;
        if (y + actualTooltabSize.Height + actualVisibleOffset > parentRect.Bottom)
        {
          y = parentRect.Bottom - actualTooltabSize.Height - actualVisibleOffset;
          actualOffset = actualTooltabSize.Height + actualVisibleOffset;
        }
        if (y + actualVisibleOffset < parentRect.Top)
        {
          y = parentRect.Top;
          actualOffset = parentRect.Height + actualVisibleOffset;
        }
      }

      return y;
    }


    /// <summary>
    /// An empty name returns the defaults without reading the registry. Any exception during the
    /// read or construction is logged and also falls back to GetDefault, for example when the
    /// stored sides are parallel and the constructor throws.
    /// </summary>
    public static ToolBarLocation GetSavedToolBarLocation(string processRegName)
    {
      ToolBarLocation toolbarLocation = null;
      if (!String.IsNullOrEmpty(processRegName))
      {
        string keyName = @"HKEY_CURRENT_USER\Software\SMART Technologies\VelleVio\UserAppSettings\" + processRegName;
        try
        {
          object o = Registry.GetValue(keyName, RegValueNameDockPosition, DefaultDockLocation);
          // A null result, which Registry.GetValue returns when the key does not exist, falls back
          // to the matching default value.
          Dock dockVal = o != null ? (Dock)o : DefaultDockLocation;
          o = Registry.GetValue(keyName, RegValueNameOffsetValue, DefaultOffsetValue);
          int offsetVal = o != null ? (int)o : (int)DefaultOffsetValue;
          o = Registry.GetValue(keyName, RegValueNameOffsetLocation, DefaultOffsetLocation);
          OffsetRelativeLocation offsetLocationVal = o != null ? (OffsetRelativeLocation)o : DefaultOffsetLocation;

          toolbarLocation = new ToolBarLocation(dockVal, offsetVal, offsetLocationVal);
        }
        catch (Exception ex)
        {
          Logger.LogException("ToolBarLocation:GetSavedToolBarLocation", ex);

          toolbarLocation = GetDefault();
        }
      }
      else
      {
        return GetDefault();
      }
      return toolbarLocation;
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1807:AvoidUnnecessaryStringCreation")]
    public static void SaveToolBarLocation(string processRegName, ToolBarLocation toolbarLocation)
    {
      // When the name is empty or the location is null, nothing is written and the call is logged
      // as an error. A failure during the write is also logged rather than thrown.
      if (!String.IsNullOrEmpty(processRegName) && toolbarLocation != null)      
      {
        string keyName = @"HKEY_CURRENT_USER\Software\SMART Technologies\VelleVio\UserAppSettings\" + processRegName;
        try
        {
          Registry.SetValue(keyName, RegValueNameDockPosition, toolbarLocation.Dock, RegistryValueKind.DWord);
          Registry.SetValue(keyName, RegValueNameOffsetValue, toolbarLocation.Offset.OffsetValue, RegistryValueKind.DWord);
          Registry.SetValue(keyName, RegValueNameOffsetLocation, toolbarLocation.Offset.RelativeTo, RegistryValueKind.DWord);
        }
        catch (Exception ex)
        {
          Logger.LogException("ToolBarLocation:SaveToolBarLocation", ex);
        }
      }
      else
      {
        Logger.Log(LogLevel.ERROR, "ToolBarLocation:SaveToolBarLocation", "Invalid parameter! processRegName = {0}", processRegName);
      }
    }
    #endregion PUBLIC METHODS
  }
}
