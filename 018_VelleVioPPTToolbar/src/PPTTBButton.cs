using System.Windows;
using System.Windows.Controls;

namespace VelleVio.PPTToolbar
{
    /// <summary>
    /// A generic menu button class
    /// </summary>
    class PPTTBButton : MenuButton
    {
    }
}
