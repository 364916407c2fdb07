using System.Windows;
using System.Windows.Controls;
using SBSDKUtilities;
using DraveZo;


namespace VelleVio.PPTToolbar
{
    /// <summary>
    /// A generic menu button class
    /// </summary>
    class MenuButton : Button
    {
        #region Public Members

        /// <summary>
        /// Image to display on the button
        /// </summary>
        public string Image
        {
            // Backed by a dependency property so templates and styles can bind to it; the default
            // is an empty string, not null.
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// "Label" for the Menu Button - The caption that goes next to the image
        /// </summary>
        public string Label
        {
            // Also a dependency property with an empty-string default, so bindings see a change
            // when it is set.
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        #endregion

        #region Dependency Property Declarations

        /// <summary>
        /// Image property
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(string), typeof(MenuButton),
                                        new UIPropertyMetadata(""));

        /// <summary>
        /// Label Property
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(MenuButton),
                                        new UIPropertyMetadata(""));
        #endregion
    }
}
