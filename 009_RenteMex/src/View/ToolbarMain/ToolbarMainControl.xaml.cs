/*
 * A toolbar button that picks its icon, label margin and border size from three flags: whether the
 * install is corporate (read once in the constructor), whether it acts as a drag button, and
 * whether VelleVio ink is active. SetDragButton, SetVelleVioActive and the MiniToolbarMode setter
 * each change state and then call SetBorderHeightAndWidth, which rebuilds the border size from the
 * current values. Mini mode has no field of its own; it is read back from the image's visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Resources;
using DraveZo;
using VelleVioOverlayBase;

namespace RenteMex.View.ToolbarMain
{
    /// <summary>
    /// Interaction logic for ToolbarMainControl.xaml
    /// </summary>
    // ReSharper disable once RedundantExtendsListEntry
    public partial class ToolbarMainControl : Button
    {
        private bool _dragButton = true;
        private bool _bIsCorporate;
        private bool _bIsVelleVioActive = true;

        public ToolbarMainControl()
        {

            // Merged before InitializeComponent, so its resources are available while the XAML
            // loads; a null dictionary is skipped.
            ResourceDictionary tempResourceDictionary = XAMLHelpers.GetDictionary("RenteMex", "Toolbar", true);

            if (tempResourceDictionary != null)
            {
                Resources.MergedDictionaries.Add(tempResourceDictionary);
            }

            InitializeComponent();
            _bIsCorporate = SettingsHelper.IsCorporateInstall(null);
        }

        public void SetDragButton(bool dragButton)
        {
            _dragButton = dragButton;
            SetBorderHeightAndWidth();
        }

        public void SetVelleVioActive(bool bIsActive)
        {
            _bIsVelleVioActive = bIsActive;
            
            // The corporate flag picks the image family and the active flag picks the VelleVio or
            // Microsoft Ink image. If the resource found is not an ImageSource, the current image
            // is kept.
            var src = _bIsCorporate ?
                FindResource(bIsActive ? "CorporateVelleVioImage" : "CorporateMicrosoftInkImage") :
                FindResource(bIsActive ? "EducationVelleVioImage" : "EducationMicrosoftInkImage");
            if (_bIsCorporate)
            {
                // The status marker is shown only on business installs while VelleVio ink is
                // active. On other installs its visibility is left untouched.
                statusIndicatorGrid.Visibility = bIsActive ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }

            if (src is ImageSource)
            {
                miniToolbarImage.Source = src as ImageSource;
            }

            // The MiniToolbarMode setter later replaces this margin on corporate installs with one
            // based on the active flag.
            mainTextLabel.Margin = new System.Windows.Thickness(0, -2, 0, 0);
            SetBorderHeightAndWidth();
        }

        public string Label
        {
            get
            {
                // Returns null when the content is not a string.
                return mainTextLabel.Content as string;
            }

            set
            {
                mainTextLabel.Content = value;
            }
        }

        public bool MiniToolbarMode
        {
            get
            {
                return miniToolbarImage.Visibility == Visibility.Visible;
            }

            set
            {
                miniToolbarImage.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                if (_bIsCorporate)
                {
                    mainTextLabel.Margin = _bIsVelleVioActive ? new System.Windows.Thickness(2, 0, 0, 0) : new System.Windows.Thickness(0);
                }
                else
                {
                    mainTextLabel.Margin = new System.Windows.Thickness(0, -2, 0, 0);
                }

                SetBorderHeightAndWidth();
            }
        }

        public void SetBorderHeightAndWidth()
        {
            // Mini mode comes from the image's visibility, which the MiniToolbarMode setter
            // controls.
            bool miniState = (miniToolbarImage.Visibility == Visibility.Visible);
            int height = 0;
            int width = 0;

            // For example, a corporate drag button in mini mode gets 68 by 24 with VelleVio active
            // and 55 by 24 without it. A non-corporate button that is not a drag button gets 74 by
            // 25 at full size.
            if (_bIsCorporate)
            {
                height = 24;
                if (_dragButton)
                {
                    if (miniState)
                    {
                        width = _bIsVelleVioActive ? 68 : 55;
                    }
                    else
                    {
                        width = 108;
                    }
                }
                else
                {
                    width = miniState ? 50 : 88;
                }
            }
            else
            {
                height = 25;
                if (_dragButton)
                {
                    width = miniState ? 59 : 94;
                }
                else
                {
                    width = miniState ? 44 : 74;
                }
            }

            mainDockPanelBorder.Height = height;
            mainDockPanelBorder.Width = width;
            // Forces an immediate layout pass so the new size applies right away.
            UpdateLayout();
        }
    }
}
