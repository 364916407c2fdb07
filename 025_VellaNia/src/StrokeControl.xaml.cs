using System.Windows;
using System.Windows.Controls;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for StrokeControl.xaml
    /// </summary>
    public partial class StrokeControl : UserControl
    {
        /// <summary>
        /// Subscribers receive only the button type and no sender, so a handler cannot tell which
        /// control raised the event.
        /// </summary>
        public delegate void ButtonClickedHandler(StrokeControlButtonType type);

        public event ButtonClickedHandler ButtonClicked;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bTextRecognitionAvailable">true if text recognition is available, false otherwise</param>
        public StrokeControl(bool bTextRecognitionAvailable = false)
        {
            // Must run first, because the named buttons are null until the XAML is loaded.
            InitializeComponent();

            // Without recognition the InsertAsText button stays in the layout but is disabled, so
            // the control keeps the same width either way.
            if (!bTextRecognitionAvailable)
            {
                BtnInsertAsText.IsEnabled = false;
            }
        }

        /// <summary>
        /// clicking InsertAsText
        /// </summary>
        private void InsertAsText(object sender, RoutedEventArgs e)
        {
            ButtonClickedEvent(StrokeControlButtonType.InsertAsText);
        }


        /// <summary>
        /// clicking delete
        /// </summary>
        private void Delete(object sender, RoutedEventArgs e)
        {
            ButtonClickedEvent(StrokeControlButtonType.Delete);
        }


        /// <summary>
        /// clicking cut
        /// </summary>
        private void Cut(object sender, RoutedEventArgs e)
        {
            ButtonClickedEvent(StrokeControlButtonType.Cut);
        }


        /// <summary>
        /// helper routine for click operation
        /// </summary>
        /// <param name="type">the type of button clicked</param>
        private void ButtonClickedEvent(StrokeControlButtonType type)
        {
            // With no subscriber, a click is ignored instead of throwing.
            if (ButtonClicked != null)
            {
                ButtonClicked(type);
            }
        }

        /// <summary>
        /// clicking select multiple
        /// </summary>
        private void SelectMultiple(object sender, RoutedEventArgs e)
        {
            ButtonClickedEvent(StrokeControlButtonType.SelectMultiple);
        }

        /// <summary>
        /// determine the location inside this control the given point is at
        /// </summary>
        /// <param name="ptLocal">in local coordinates</param>
        /// <returns>the type of button that the point is at (or 'None')</returns>
        public StrokeControlButtonType HitTest(Point ptLocal)
        {
            // Buttons are tested in the order Delete, InsertAsText, SelectMultiple, and the first
            // hit wins. The point is translated into each button's own coordinates, because
            // InputHitTest works in the coordinates of the element it is called on.
            if (BtnDelete.InputHitTest(TranslatePoint(ptLocal, BtnDelete)) != null)
            {
                return StrokeControlButtonType.Delete;
            }

            if (BtnInsertAsText.InputHitTest(TranslatePoint(ptLocal, BtnInsertAsText)) != null)
            {
                return StrokeControlButtonType.InsertAsText;
            }

            if (BtnSelectMutiple.InputHitTest(TranslatePoint(ptLocal, BtnSelectMutiple)) != null)
            {
                return StrokeControlButtonType.SelectMultiple;
            }
            // Points on the separators or outside every button give None.
            return StrokeControlButtonType.None;
        }
    }
}
