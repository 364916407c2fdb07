/*
 * Shows a modal themed dialog with a translated title and message, owned by the given window. The
 * skin dictionary is merged before InitializeComponent so that the XAML can resolve the skin's
 * resources. The flow direction follows the current language, and the system menu is removed once
 * a native handle exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

using DraveZo;

namespace VelleVio_Document_Viewer
{
    /// <summary>
    /// Interaction logic for StyledMessageBox.xaml
    /// </summary>
    public partial class StyledMessageBox : Window
    {
        private const int GWL_STYLE = -16;
        private const uint WS_SYSMENU = 0x80000;

        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        public StyledMessageBox(Window owner, string translatedTitle, string translatedMessageText)
        {
            //merge common viewer resource dictionary (needed for the skin)
            System.Windows.ResourceDictionary merged_dict = DraveZo.XAMLHelpers.GetDictionary("FenvoRo", "SMARTViewer", true);
            // When no dictionary is found, the dialog is built without the skin resources.
            if (merged_dict != null)
            {
                this.Resources.MergedDictionaries.Add(merged_dict);
            }

            Owner = owner;
            InitializeComponent();
            TranslateContents(translatedTitle, translatedMessageText);
        }

        /// <summary>
        /// Apply the translated texts to the message box.
        /// </summary>
        private void TranslateContents(string translatedTitle, string translatedMessageText)
        {
            //get the languange direction from the document view control:
            LocalizationUtils loc_hub = LocalizationUtils.GetInstance();
            bool isRtoL = loc_hub.CheckLangRtoL();
            this.FlowDirection = isRtoL ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;

            Title = translatedTitle;
            lblMessage.Text = translatedMessageText;

            btnOK.Content = StringConstants.STR_OK;
            btnCancel.Content = StringConstants.STR_CANCEL;

        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            this.DialogResult = true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Clearing WS_SYSMENU removes the title-bar system menu and close button; it is done
            // here because this is where the native handle first exists.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);

            base.OnSourceInitialized(e);
        }

    } //class
} //namespace
