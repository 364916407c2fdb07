/*
 * Shows a modal password prompt. The constructor merges a shared resource dictionary, builds the
 * XAML controls, then applies localized text and flow direction. A caller such as the security
 * handler sets ShowError before ShowDialog, then reads Password once the dialog returns true.
 * OnSourceInitialized strips the title-bar system menu through Win32 once the window handle
 * exists.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using DraveZo;

namespace FenvoRo
{
    /// <summary>
    /// Interaction logic for PasswordDlg.xaml
    /// </summary>
    public partial class PasswordDlg : System.Windows.Window
    {
        /// <summary>
        /// Style index passed to GetWindowLong and SetWindowLong so both read and write the
        /// window's style bits.
        /// </summary>
        private const int GWL_STYLE = -16; // hex FFFFFFF0
        private const UInt32 WS_SYSMENU = 0x80000; // hex 00080000

        [DllImport("user32.dll")]
        private static extern UInt32 GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, UInt32 dwNewLong);

        public PasswordDlg()
        {
            // The dictionary is merged before InitializeComponent, so its resources are already
            // present when the XAML elements load; a null result leaves only the window's own
            // resources.
            System.Windows.ResourceDictionary dict = DraveZo.XAMLHelpers.GetDictionary("FenvoRo", "SMARTViewer", true);
            if (dict != null)
            {
                this.Resources.MergedDictionaries.Add(dict);
            }

            InitializeComponent();
            // Must follow InitializeComponent, because the named controls it sets do not exist
            // before then.
            TranslateContents();
        }

        public bool ShowError
        {
            set
            {
                if (value)
                {
                    lblError.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed keeps the label's layout space, so the dialog
                    // does not resize when the error appears.
                    lblError.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Gets the Password
        /// </summary>
        public string Password
        {
            get { return passwordBox.Password; }
        }

        private void TranslateContents()
        {
            LocalizationUtils loc = LocalizationUtils.GetInstance();
            bool bRtoL = loc.CheckLangRtoL();

            if (bRtoL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

            // Now, translate UI elements based on locale language.
            Title = StringConstants.STR_VIEWER_PW_TITLE;
            lblPassword.Content = StringConstants.STR_VIEWER_PW_LABEL;
            lblError.Content = StringConstants.STR_VIEWER_PW_ERROR;
            btnOK.Content = StringConstants.STR_OK;
            btnCancel.Content = StringConstants.STR_CANCEL;
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Remove the system menu from this dialog (because this dialog doesn't need the min, max,
            // restore etc. buttons for the title bar).  Bug 08318
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
            IntPtr hwnd = helper.Handle;
            // Clearing only the WS_SYSMENU bit keeps every other style bit intact; this runs here
            // because the handle is not available earlier.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            base.OnSourceInitialized(e);
        }
    }
}
