using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SBSDKUtilities;
using DraveZo;

namespace VelleVio.PPTToolbar
{
    /// <summary>
    /// The FlyoutButton is a MenuButton representative of a button that has a menu associated with it.
    /// </summary>
    class FlyoutButton : MenuButton
    {
    }
}
