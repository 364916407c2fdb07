using System.Windows;
using System.Windows.Controls;
using SBSDKUtilities;
using DraveZo;


namespace VelleVio.PPTToolbar
{
    /// <summary>
    /// A menu button with a check state
    /// </summary>
    class CheckMenuButton : MenuButton
    {
        #region Public Members


        /// <summary>
        /// Check state
        /// </summary>
        public bool IsChecked
        {
            // Registered on CheckMenuButton with a default of false, so the cast to bool always
            // has a value to unbox.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        #endregion

        #region Dependency Property Declarations

        /// <summary>
        /// IsChecked property
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(CheckMenuButton),
                                        new UIPropertyMetadata(false));
        #endregion
    }
}
