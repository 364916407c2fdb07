using System.Windows;
using System.Windows.Controls;

namespace RenteMex.View.ToolbarMenu
{
    /// <summary>
    /// All Custom MenuButtons on the toolbar menu extend from the MenuButton class
    /// Image and Label are set for each type of MenuButton
    /// </summary>
    public class MenuButton : Button
    {
        /// <summary>
        /// Image holds an Image element rather than an ImageSource, so one instance can have only
        /// one visual parent and should not be shared between buttons.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty
                .Register("Image",
                        typeof(Image),
                        typeof(MenuButton),
                        new UIPropertyMetadata(null));

        public Image Image
        {
            get { return (Image)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Label defaults to an empty string, so templates binding to it see "" rather than null
        /// when no label is set.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty
                .Register("Label",
                        typeof(string),
                        typeof(MenuButton),
                        new UIPropertyMetadata(""));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
    }

}
