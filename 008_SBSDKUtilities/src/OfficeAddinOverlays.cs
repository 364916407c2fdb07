using System;
using System.Collections.Generic;
using System.Diagnostics;
using DraveZo;
using TorneNex;

namespace SBSDKUtilities
{
    /// <summary>
    /// The Word and Excel add-ins' link to VelleVio's Office overlay, made as the PowerPoint add-in
    /// makes it: each document window gets a protected overlay that is told this add-in serves it.
    /// A window added while VelleVio can't be reached is joined once the connection is made.
    /// </summary>
    public class OfficeAddinOverlays
    {
        private readonly VelleVioClient commsClient = new VelleVioClient("VALIDKEY");
        private readonly Func<bool> hasAttachedBoard;
        /// <summary>
        /// Each window's callback, given its overlay once joined and nulls once VelleVio closes it.
        /// </summary>
        private readonly Dictionary<IntPtr, Action<IOverlay, IOverlayEx>> windows = new Dictionary<IntPtr, Action<IOverlay, IOverlayEx>>();
        private readonly Dictionary<IntPtr, IOverlayEx> joined = new Dictionary<IntPtr, IOverlayEx>();

        public OfficeAddinOverlays(Func<bool> hasAttachedBoard)
        {
            this.hasAttachedBoard = hasAttachedBoard;
            commsClient.ConnectionStatusChange += OnCommsConnectionStateChange;
        }

        public void Add(IntPtr hWnd, Action<IOverlay, IOverlayEx> overlayChanged)
        {
            lock (windows)
            {
                windows[hWnd] = overlayChanged;
                Join(hWnd);
            }
        }

        public void Remove(IntPtr hWnd)
        {
            lock (windows)
            {
                windows.Remove(hWnd);
                joined.Remove(hWnd);
            }
        }

        public void Shutdown()
        {
            lock (windows)
            {
                foreach (IOverlayEx overlayEx in joined.Values)
                {
                    overlayEx.SendOverlayMessage("addinshuttingdown");
                }
            }
            commsClient.Shutdown();
        }

        private void OnCommsConnectionStateChange(bool isConnected)
        {
            if (isConnected)
            {
                lock (windows)
                {
                    foreach (IntPtr hWnd in windows.Keys)
                    {
                        Join(hWnd);
                    }
                }
            }
        }

        /// <summary>
        /// A new overlay is registered and given the toolbar state; one already joined registers the
        /// add-in again after a reconnect. Either way the overlay then offers the document's pens.
        /// </summary>
        private void Join(IntPtr hWnd)
        {
            IOverlayEx overlayEx;
            if (joined.TryGetValue(hWnd, out overlayEx))
            {
                overlayEx.RegisterAddin(Process.GetCurrentProcess().Id);
            }
            else
            {
                IOverlay overlay = commsClient.CreateOverlayForWindow(hWnd, OverlayAccessLevel.ACCESS_LEVEL_PROTECTED);
                overlayEx = commsClient.GetOverlayEx(overlay);
                if (overlayEx == null)
                {
                    return;
                }
                overlay.Closed += sender => overlay_Closed(hWnd);
                overlayEx.RegisterAddin(Process.GetCurrentProcess().Id);
                overlayEx.WindowRegistered(true);
                overlayEx.SetToolbarState((int)SettingsHelper.GetToolbarStateFromSettings(hasAttachedBoard(), true));
                joined[hWnd] = overlayEx;
                windows[hWnd](overlay, overlayEx);
            }
            overlayEx.SendOverlayMessage("resetofficepenstab");
        }

        private void overlay_Closed(IntPtr hWnd)
        {
            lock (windows)
            {
                Action<IOverlay, IOverlayEx> overlayChanged;
                if (joined.Remove(hWnd) && windows.TryGetValue(hWnd, out overlayChanged))
                {
                    overlayChanged(null, null);
                }
            }
        }
    }
}
