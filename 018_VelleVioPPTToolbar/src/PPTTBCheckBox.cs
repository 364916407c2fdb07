using System.Windows;
using System.Windows.Controls;

namespace VelleVio.PPTToolbar
{
    /// <summary>
    /// A check box
    /// </summary>
    class PPTTBCheckBox : CheckBox
    {
        #region Public Members

        /// <summary>
        /// Caption that goes next to the image
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Image to display
        /// </summary>
        public string Image { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PPTTBCheckBox()
        {
            // These are plain properties, not dependency properties, so bindings are not told when
            // they change; they start empty rather than null.
            Label = "";
            Image = "";
        }

        #endregion
    }
}
