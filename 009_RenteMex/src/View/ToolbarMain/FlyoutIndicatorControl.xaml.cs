using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using DraveZo;
using DraveZo.SBSDK;

namespace RenteMex.View.ToolbarMain
{
    /// <summary>
    /// Interaction logic for FlyoutIndicatorControl.xaml 
    /// </summary>
    public partial class FlyoutIndicatorControl : UserControl
    {

        public static readonly DependencyProperty ContactTypeProperty = DependencyProperty.Register("ContactType", typeof(ContactType), typeof(FlyoutIndicatorControl),
                                                                                                    new UIPropertyMetadata(ContactType.Mouse));
        public static readonly DependencyProperty PenColourProperty   = DependencyProperty.Register("PenColour", typeof(Color), typeof(FlyoutIndicatorControl),
                                                                                                    new UIPropertyMetadata(System.Windows.Media.Colors.Black));
        public static readonly DependencyProperty ToolTypeProperty = DependencyProperty.Register("ToolType", typeof(ToolType), typeof(FlyoutIndicatorControl),
                                                                                                     new UIPropertyMetadata(ToolType.Cursor,
                                                                                                                            OnToolTypeChanged,
                                                                                                                            OnCoerceToolTypeProperty));



        public FlyoutIndicatorControl()
        {
            //Add the required resources
            ResourceDictionary flyoutDictionary = XAMLHelpers.GetDictionary("RenteMex", "Flyout", true);
            if (flyoutDictionary != null)
            {
                this.Resources.MergedDictionaries.Add(flyoutDictionary);

                // These storyboards come from a dictionary shared by all indicators, so each
                // instance adds a handler and every indicator re-evaluates when any animation
                // completes.
                if (flyoutDictionary.Contains("ExpandAndShowAnimation"))
                {
                    (flyoutDictionary["ExpandAndShowAnimation"] as Storyboard).Completed += storyboard_Completed;
                }
                if (flyoutDictionary.Contains("CollapseAndHideAnimation"))
                {
                    (flyoutDictionary["CollapseAndHideAnimation"] as Storyboard).Completed += storyboard_Completed;
                }
            }

            // Set inital state
            FlyoutShowing = false;

            // Intialise Control components
            InitializeComponent();
        }

        #region Private Methods
        /// <summary>
        /// Coerces the ToolType property so that finger is not possible on a non-finger board
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        /// <returns>ToolType.Cursor when data refers to Finger and the board does not support Fingers. Returns data otherwise.</returns>
        private static object OnCoerceToolTypeProperty( DependencyObject sender , object data )
        {
            // Ensure the Tool Type is not set to a type of tool that the hardware does not support.
            if (sender != null && sender is FlyoutIndicatorControl)
            {
                FlyoutIndicatorControl flyoutControl = (sender as FlyoutIndicatorControl);
                if (flyoutControl.ContactType == ContactType.Finger)
                {
                    ToolbarControl toolbarControl = XAMLHelpers.FindParent<ToolbarControl>(sender);
                    if (toolbarControl != null && toolbarControl.AttachedBoardSupportsFinger == false)
                    {
                        return ToolType.Cursor; 
                    }
                }
            }

            return data;
        }
        #endregion


        #region Properties Feilds
        public ContactType ContactType
        {
            get { return (ContactType)GetValue(ContactTypeProperty); }
            set { SetValue(ContactTypeProperty, value); }
        }

        public Color PenColour
        {
            get { return (Color)GetValue(PenColourProperty); }
            set { SetValue(PenColourProperty, value); }
        }

        public ToolType ToolType
        {
            get { return (ToolType)GetValue(ToolTypeProperty); }
            set { SetValue(ToolTypeProperty, value); }
        }

        internal bool FlyoutShowing
        {
            get; set;
        }
        #endregion

        private static void OnToolTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Called when flyout animation is complete.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void storyboard_Completed(object sender, EventArgs e)
        {
            // A pen on Cursor still shows its indicator while that pen is lifted from the tray;
            // with no toolbar found it is treated as not showing.
            if( (this.ContactType == ContactType.Pen || this.ContactType == ContactType.Pen2) && ToolType == ToolType.Cursor)
            {
                // Only show flyout pen controls if there is a pen touching pen tray.
                // Get the toolbar attached to the board, need to know the board status
                ToolbarControl toolbarControl = XAMLHelpers.FindParent<ToolbarControl>(this);
                if (this.ContactType == ContactType.Pen)
                {
                    
                    FlyoutShowing = toolbarControl != null && toolbarControl.AttachedBoardHasPenUp;
                }
                else
                {
                    FlyoutShowing = toolbarControl != null && toolbarControl.AttachedBoardHasPen2Up;
                }
            }
            else
            {
                // Every other contact shows only when its tool is not Cursor.
                FlyoutShowing = (ToolType != ToolType.Cursor); // ToolType != ToolType.Cursor < == > someone changes the ActivityState to active on the board
            }                        
            // The event is raised on every completion, even when FlyoutShowing has not changed.
            OnFlyoutShowingChanged();
        }

        protected void OnFlyoutShowingChanged()
        {
            // Call item changed event handler
            if (FlyoutShowingChanged != null)
            {
                // EventArgs are null, so handlers must not read them.
                FlyoutShowingChanged(this, null);
            }
        }

        public event EventHandler FlyoutShowingChanged;

    }
}
