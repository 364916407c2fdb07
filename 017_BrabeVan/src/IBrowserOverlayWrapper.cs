/*
 * Defines the shared contract for wrappers that pair a DefaultOverlayWindow with a browser window
 * handle. DefaultOverlayWrapper reports Default and IEOverlayWrapper reports IE from
 * GetWrapperType.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Interop;

namespace BrabeVan
{
    using VellaNia;
    using DraveZo.SBSDK;
    using DraveZo;

    public enum BrowserOverlayWrapperType {
        Default, 
        IE,
        Chrome,
        FireFox
    }

    public interface IBrowserOverlayWrapper {
        DefaultOverlayWindow GetOverlayWindow();
        IntPtr GetAttachedHWND();
        int GetProcessId();
        /// <summary>
        /// Both shown implementations close the overlay and then null it.
        /// </summary>
        void OnDispose();
        BrowserOverlayWrapperType GetWrapperType();
        bool NeedSetZorder();
        void setZorder(bool bSet);
        void setTool(IToolSource toolSource, ISBSDKToolChanger toolChanger);
        /// <summary>
        /// -1 means no participant owns the wrapper.
        /// </summary>
        void setOwner(int id);
        int getOwner();
    }
}
