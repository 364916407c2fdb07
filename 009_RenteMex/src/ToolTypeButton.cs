/*
 * A WPF Button for choosing a tool in a toolbar flyout. It carries the input type, pen colour,
 * tool type, a hidden flag and slide-in and slide-out storyboards as dependency properties, so
 * styles, triggers and bindings can read and animate them. The CLR properties only wrap GetValue
 * and SetValue with a cast. Clicking the button also opens its tooltip when that tooltip is a
 * ToolTip element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DraveZo;
using DraveZo.SBSDK;

namespace RenteMex
{
    /// <summary>
    /// Button which represents allows the for tool selection 
    /// when using an toolbar flyout.
    /// </summary>
    public class ToolTypeButton : Button
    {
        /// <summary>
        /// A button with no value set or bound reports mouse input.
        /// </summary>
        public static readonly DependencyProperty InputTypeProperty = DependencyProperty.Register("InputType", typeof(DraveZo.SBSDK.InputType), typeof(ToolTypeButton),
                                                                                                  new UIPropertyMetadata(DraveZo.SBSDK.InputType.INPUT_TYPE_MOUSE));

        public static readonly DependencyProperty PenColourProperty = DependencyProperty.Register("PenColour", typeof(System.Windows.Media.Color), typeof(ToolTypeButton),
                                                                                                   new UIPropertyMetadata(System.Windows.Media.Colors.Black));

        /// <summary>
        /// Cursor is the tool type of a newly created button until one is assigned.
        /// </summary>
        public static readonly DependencyProperty ToolTypeProperty = DependencyProperty.Register("ToolType", typeof(ToolType), typeof(ToolTypeButton),
                                                                                                 new UIPropertyMetadata(ToolType.Cursor));

        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register("IsHidden", typeof(bool), typeof(ToolTypeButton),
                                                                                                 new UIPropertyMetadata(false));

        /// <summary>
        /// A single Storyboard instance is the default for both slide properties. Every button that
        /// sets neither property therefore shares this same empty object, so changes made to the
        /// default reach all such buttons.
        /// </summary>
        private static readonly Storyboard DefaultSlideAnimation = new Storyboard();

        public static readonly DependencyProperty SlideInAnimationProperty = DependencyProperty.Register("SlideInAnimation", typeof(Storyboard), typeof(ToolTypeButton),
                                                                                                         new UIPropertyMetadata(DefaultSlideAnimation));

        public static readonly DependencyProperty SlideOutAnimationProperty = DependencyProperty.Register("SlideOutAnimation", typeof(Storyboard), typeof(ToolTypeButton),
                                                                                                          new UIPropertyMetadata(DefaultSlideAnimation));


        /// <remarks>
        /// This is a workaround for a problem when tooltips are stacked.  If one tooltip is open when the user hovers over the next the
        /// next tootip does not appear until the first closes due to a mouse move.  This sets the tool tip to open on a click event.
        /// </remarks>
        protected override void OnClick()
        {
            // The base click runs first, so Click handlers and any bound command fire before the
            // tooltip is forced open.
            base.OnClick();

            // Only a ToolTip element has IsOpen. When the tooltip is plain text or other content
            // the as-cast would give null, so the is-check keeps the assignment from throwing.
            if( this.ToolTip != null && this.ToolTip is ToolTip ) 
            {
                (this.ToolTip as ToolTip).IsOpen = true;
            }
        }

        #region Properties Feilds
        public DraveZo.SBSDK.InputType 
            InputType
        {    get { return (DraveZo.SBSDK.InputType)GetValue(InputTypeProperty); }
            set { SetValue(InputTypeProperty, value); }
        }
        
        public System.Windows.Media.Color 
            PenColour
        {    get { return (System.Windows.Media.Color)GetValue(PenColourProperty); }
            set { SetValue(PenColourProperty, value); }
        }
        
        public ToolType 
            ToolType
        {    get { return (ToolType)GetValue(ToolTypeProperty); }
            set { SetValue(ToolTypeProperty, value); }
        }
        
        public bool 
            IsHidden
        {    get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }
        
        public Storyboard 
            SlideInAnimation
        {    get { return (Storyboard)GetValue(SlideInAnimationProperty); }
            set { SetValue(SlideInAnimationProperty, value); }
        }
        
        public Storyboard 
            SlideOutAnimation
        {    get { return (Storyboard)GetValue(SlideOutAnimationProperty); }
            set { SetValue(SlideOutAnimationProperty, value); }
        }
        #endregion
    }
}
