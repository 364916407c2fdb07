using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DraveZo;
using DraveZo.SBSDK;

namespace RenteMex.View.ToolbarMain
{    
    /// <summary>
    /// Interaction logic for FlyoutControl.xaml 
    /// </summary>
    public partial class FlyoutControl : UserControl
    {
        /// <summary>
        /// Resource dictionaries are merged before InitializeComponent so the XAML's resource
        /// lookups can find them.
        /// </summary>
        public FlyoutControl()
        {
            //Add the required resources
            ResourceDictionary flyoutDictionary = XAMLHelpers.GetDictionary("RenteMex", "Flyout", true);
            if (flyoutDictionary != null)
                this.Resources.MergedDictionaries.Add(flyoutDictionary);

            ResourceDictionary toolbarDictionary = XAMLHelpers.GetDictionary("RenteMex", "Toolbar", true);
            if (toolbarDictionary != null)
                this.Resources.MergedDictionaries.Add(toolbarDictionary);

            // Intialise Control components
            InitializeComponent();

            // Hide flyout if no tools are showing
            if (!mouseCtrl.FlyoutShowing && !fingerCtrl.FlyoutShowing && !penCtrl.FlyoutShowing && !penCtrl2.FlyoutShowing)
            {
                // Hidden keeps the layout space, unlike Collapsed, so the flyout's position stays
                // stable when it reappears.
                this.Visibility = System.Windows.Visibility.Hidden;
            }

            // Observe changes in visibility of flyout indicators
            mouseCtrl.FlyoutShowingChanged  += flyoutIndicatorCtrl_FlyoutShowingChanged;
            fingerCtrl.FlyoutShowingChanged += flyoutIndicatorCtrl_FlyoutShowingChanged;
            penCtrl.FlyoutShowingChanged    += flyoutIndicatorCtrl_FlyoutShowingChanged;
            penCtrl2.FlyoutShowingChanged   += flyoutIndicatorCtrl_FlyoutShowingChanged;    
            
            // Check for a corporate install
            m_bCorpStyle = SettingsHelper.IsCorporateInstall(null);
        }

        #region Public Properties
        /// <summary>
        /// Indicates pen control state.
        /// </summary>
        public FlyoutIndicatorControl PenFlyoutControl
        {
            get { return penCtrl;  }
        }

        /// <summary>
        /// Indicates finger control state.
        /// </summary>
        public FlyoutIndicatorControl FingerFlyoutControl
        {
            get { return fingerCtrl;  }
        }

        /// <summary>
        /// Indicates mouse control state.
        /// </summary>
        public FlyoutIndicatorControl MouseFlyoutControl
        {
            get { return mouseCtrl;  }
        }

        /// <summary>
        /// Indicates pen2 control state.
        /// </summary>
        public FlyoutIndicatorControl Pen2FlyoutControl
        {
            get { return penCtrl2; }
        }

        /// <summary>
        /// Indicates the current render size of the flyout control.
        /// </summary>
        public Size CurrentRenderSize
        {
            get { return this.flyoutBorder.RenderSize; }
        }
        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Called when a flyout incidator visibilty changes. Determine if control should be visbile or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flyoutIndicatorCtrl_FlyoutShowingChanged(object sender, EventArgs e)
        {
            // The flyout stays visible while any one indicator is showing and hides only when all
            // four are off.
            bool hideControlIfNeeded = !mouseCtrl.FlyoutShowing && !fingerCtrl.FlyoutShowing && !penCtrl.FlyoutShowing && !penCtrl2.FlyoutShowing;
            this.Visibility = hideControlIfNeeded ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }
        #endregion

        #region Public Methods 
        /// <summary>
        /// Sets form state to match the specified information.
        /// </summary>
        /// <param name="inputType"></param>
        /// <param name="toolType"></param>
        /// <param name="colour"></param>
        /// <param name="bShowInputType"></param>
        /// <param name="bIsOfficeToolbar"></param>
        internal void SetTool(DraveZo.SBSDK.InputType inputType, ToolType toolType, Color colour, bool bShowInputType, bool bIsOfficeToolbar)
        {
            // Other is the sentinel for input types with no matching indicator; those calls are
            // ignored.
            ContactType contactType = ContactType.Other;

            //Convert using swtich statemment since InputTypes is not nessaarily equal to ContactType.
            switch (inputType)
            {
                case DraveZo.SBSDK.InputType.INPUT_TYPE_FINGER:
                    contactType = ContactType.Finger;
                    break;

                case DraveZo.SBSDK.InputType.INPUT_TYPE_PEN:
                    contactType = ContactType.Pen;
                    break;

                case DraveZo.SBSDK.InputType.INPUT_TYPE_MOUSE:
                    contactType = ContactType.Mouse;
                    break;

                case DraveZo.SBSDK.InputType.INPUT_TYPE_PEN2:
                    contactType = ContactType.Pen2;
                    break;
            }

            // Unmapped input types change nothing, including visibility.
            if (contactType != ContactType.Other)
            {
                SetTool(contactType, toolType, colour, bShowInputType, bIsOfficeToolbar);
            }
        }

        /// <summary>
        /// Sets form state to match the specified information.
        /// </summary>
        internal void SetTool(ContactType contactType, ToolType toolType, Color colour, bool bShowInputType, bool bIsOfficeToolbar)
        {
            // Any non-Cursor tool forces the flyout visible at once, before the indicator's
            // animation completes and updates FlyoutShowing.
            if (this.Visibility == System.Windows.Visibility.Hidden && toolType != ToolType.Cursor)
            {
                this.Visibility = System.Windows.Visibility.Visible;
            }

            //Choose the correct flyout to use and make any formatting changes noted.
            if (ContactType.Mouse == contactType)
            {
                // On the office toolbar the indicator's own Visibility is left untouched; the tool
                // and colour are still updated.
                if (!bIsOfficeToolbar)
                {
                    mouseCtrl.Visibility = System.Windows.Visibility.Visible;
                }
                mouseCtrl.ToolType = toolType;
                mouseCtrl.PenColour = colour;

                // Hiding the input-type image tightens the margins. The flag records this so the
                // later restore runs only once, and only after a hide.
                if (!bShowInputType)
                {
                    mouseCtrl.ContactTypeImageLabel.Visibility = System.Windows.Visibility.Collapsed;
                        
                    if (m_bCorpStyle)
                    {
                        mouseCtrl.Margin = new Thickness(3, 0, 3, 0);
                    }
                    else
                    {
                        mouseCtrl.Margin = new Thickness(5, 0, 0, 0);
                    }
                    // Each indicator's margins differ for corporate and standard styles, so every
                    // branch keeps its own pair of values.
                    m_bMouseCtrlBackToNormal = true;
                }
                else if (m_bMouseCtrlBackToNormal)
                {
                    m_bMouseCtrlBackToNormal = false;
                    mouseCtrl.ContactTypeImageLabel.Visibility = System.Windows.Visibility.Visible;
                    if (m_bCorpStyle)
                    {
                        mouseCtrl.Margin = new Thickness(0, 0, 1, 0);
                    }
                    else
                    {
                        mouseCtrl.Margin = new Thickness(2, 0, 2, 0);
                    }
                }
            }
            else if (ContactType.Finger == contactType)
            {
                if (!bIsOfficeToolbar)
                {
                    fingerCtrl.Visibility = System.Windows.Visibility.Visible;
                }
                fingerCtrl.ToolType = toolType;
                fingerCtrl.PenColour = colour;

                if (!bShowInputType)
                {
                    fingerCtrl.ContactTypeImageLabel.Visibility = System.Windows.Visibility.Collapsed;
                    if (m_bCorpStyle)
                    {
                        fingerCtrl.Margin = new Thickness(1, 0, 2, 0);
                    }
                    else
                    {
                        fingerCtrl.Margin = new Thickness(1, 0, 0, 0);
                    }
                    m_bFingerCtrlBackToNormal = true;
                }
                else if (m_bFingerCtrlBackToNormal)
                {
                    m_bFingerCtrlBackToNormal = false;
                    fingerCtrl.ContactTypeImageLabel.Visibility = System.Windows.Visibility.Visible;
                    if (m_bCorpStyle)
                    {
                        fingerCtrl.Margin = new Thickness(0, 0, 1, 0);
                    }
                    else
                    {
                        fingerCtrl.Margin = new Thickness(0, 0, 2, 0);
                    }
                }
            }
            else if (ContactType.Pen == contactType)
            {
                if (!bIsOfficeToolbar)
                {
                    penCtrl.Visibility = System.Windows.Visibility.Visible;
                }
                penCtrl.ToolType = toolType;
                penCtrl.PenColour = colour;

                if (!bShowInputType)
                {
                    penCtrl.ContactTypeImageLabel.Visibility = System.Windows.Visibility.Collapsed;
                    if (m_bCorpStyle)
                    {
                        penCtrl.Margin = new Thickness(0, 0, 2, 0);
                    }
                    else
                    {
                        penCtrl.Margin = new Thickness(0, 0, 5, 0);
                    }
                    m_bPenCtrlBackToNormal = true;
                }
                else if (m_bPenCtrlBackToNormal)
                {
                    // Unlike mouse and finger, the pen restore leaves the margin as set while
                    // hidden and only shows the image again.
                    m_bPenCtrlBackToNormal = false;
                    penCtrl.ContactTypeImageLabel.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else if (ContactType.Pen2 == contactType)
            {
                if (!bIsOfficeToolbar)
                {
                    penCtrl2.Visibility = System.Windows.Visibility.Visible;
                }
                penCtrl2.ToolType = toolType;
                penCtrl2.PenColour = colour;

                if (!bShowInputType)
                {
                    penCtrl2.ContactTypeImageLabel.Visibility = System.Windows.Visibility.Collapsed;

                    if (m_bCorpStyle)
                    {
                        penCtrl2.Margin = new Thickness(0, 0, 2, 0);
                    }
                    else
                    {
                        penCtrl2.Margin = new Thickness(0, 0, 5, 0);
                    }

                    m_bPen2CtrlBackToNormal = true;
                }
                else if (m_bPen2CtrlBackToNormal)
                {
                    m_bPen2CtrlBackToNormal = false;
                    penCtrl2.ContactTypeImageLabel.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        #endregion

        #region Private Attributes
        /// <summary>
        /// True indicates mouse contact control was modified due to bShowInputType == false .. false otherwise
        /// </summary>
        private bool m_bMouseCtrlBackToNormal;

        /// <summary>
        /// True indicates finger contact control was modified due to bShowInputType == false .. false otherwise
        /// </summary>
        private bool m_bFingerCtrlBackToNormal;

        /// <summary>
        /// True indicates pen contact control was modified due to bShowInputType == false .. false otherwise
        /// </summary>
        private bool m_bPenCtrlBackToNormal;

        /// <summary>
        /// True indicates pen2 contact control was modified due to bShowInputType == false .. false otherwise
        /// </summary>
        private bool m_bPen2CtrlBackToNormal;

        /// <summary>
        /// True indicates a corporate install was found
        /// </summary>
        private bool m_bCorpStyle;
        #endregion

    };
}
