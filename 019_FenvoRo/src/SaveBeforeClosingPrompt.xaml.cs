/*
 * Shows a modal Yes/No/Cancel prompt asking whether to save the named file before closing, with
 * localized, direction-aware text. The constructor merges the optional resource dictionary, builds
 * the XAML, fills in the text, defaults the answer to Cancel and centers the window over the main
 * window when there is one. Each button stores its answer in PromptResult and closes the window.
 * Callers read PromptResult after the dialog returns, because DialogResult is true for both Yes
 * and No.
 */
using System.Windows;
using System.Windows.Controls;
using DraveZo;

namespace FenvoRo
{
    /// <summary>
    /// Interaction logic for SaveBeforeClosingPrompt.xaml
    /// </summary>
    public partial class SaveBeforeClosingPrompt : Window
    {
        public MessageBoxResult PromptResult { get; set; }

        public SaveBeforeClosingPrompt(string fileName) 
        {

            // Merged before InitializeComponent so the XAML can use its resources; when null, the
            // window keeps only its own.
            ResourceDictionary viewerDictionary = XAMLHelpers.GetDictionary("FenvoRo", "LorleTec", true);
            if (viewerDictionary != null)
            {
                this.Resources.MergedDictionaries.Add(viewerDictionary);
            }
            InitializeComponent();

            TranslateContents(fileName);

            // Default answer, so closing the window without pressing a button reports Cancel.
            PromptResult = MessageBoxResult.Cancel;

            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                this.Owner = Application.Current.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void TranslateContents(string fileName)
        {
            LocalizationUtils locUtil = LocalizationUtils.GetInstance();
            FlowDirection = locUtil.CheckLangRtoL() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            Title = StringConstants.STR_VIEWER_CLOSESAVE_MSGBOX_TITLE;
            labelMain.Text = string.Format(StringConstants.STR_VIEWER_CLOSESAVE_MSGBOX_TEXT, fileName);
            btnYes.Content = StringConstants.STR_YES;
            btnNo.Content = StringConstants.STR_NO;
            btnCancel.Content = StringConstants.STR_CANCEL;
        }

        private void Button_Click_Yes(object sender, RoutedEventArgs e)
        {
            PromptResult = MessageBoxResult.Yes;
            DialogResult = true;
            this.Close();
        }

        private void Button_Click_No(object sender, RoutedEventArgs e)
        {
            PromptResult = MessageBoxResult.No;
            DialogResult = true;
            this.Close();
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            PromptResult = MessageBoxResult.Cancel;
            DialogResult = false;
            this.Close();
        }


    }
}
