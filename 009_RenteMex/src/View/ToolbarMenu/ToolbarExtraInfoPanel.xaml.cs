/*
 * A toolbar info panel that shows a clickable help link, uses a locale-specific font, and sits
 * just to the right of the tools panel. TranslateContents sets the font and rebuilds the link in
 * extraInfoText2. It runs from the constructor, on Loaded, and after SetVelleVioActive once the
 * control is loaded. Clicking the link opens a knowledge-base URL.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using DraveZo;

namespace RenteMex.View.ToolbarMenu
{
    /// <summary>
    /// Interaction logic for ToolbarExtraInfoPanel.xaml
    /// </summary>
    public partial class ToolbarExtraInfoPanel : UserControl, IToolbarInfoPanel
    {

        private bool _bVelleVioActive = false;

        #region Public Functions

        public ToolbarExtraInfoPanel()
        {
            ResourceDictionary dictionary = XAMLHelpers.GetDictionary("RenteMex", "ToolbarMenu", true);
            if (dictionary != null)
            {
                // Merged before InitializeComponent so resource references in the XAML can resolve
                // while it is parsed.
                Resources.MergedDictionaries.Add(dictionary);
            }

            InitializeComponent();
            TranslateContents();
        }

        private void ToolbarExtraInfoPanel_Loaded(object sender, RoutedEventArgs e)
        {
            TranslateContents();
        }

        private void TranslateContents()
        {
            LocalizationUtils localization = LocalizationUtils.GetInstance();
            string locale = localization.GetLocale();
            // Any other locale keeps whatever font the control already has.
            switch (locale)
            {
                case "zh_TW":
                    FontFamily = new FontFamily("MingLiu");
                    break;
                case "zh_CN":
                    FontFamily = new FontFamily("SimSun");
                    break;
                case "ja":
                    FontFamily = new FontFamily("MS Gothic");
                    break;
                case "ko":
                    FontFamily = new FontFamily("Gulium");
                    break;
            }

            // The inlines are cleared and a new link built on every call, so calling this from the
            // constructor, Loaded and SetVelleVioActive does not stack up duplicate links.
            extraInfoText2.Inlines.Clear();
            Hyperlink link = new Hyperlink();
            link.Click += HyperlinkClick;
            link.Inlines.Add(StringConstants.STR_VELLEVIO_IS_CHANGING);
            extraInfoText2.Inlines.Add(link);
        }

        private System.Uri GetHelpURI()
        {
            string qsParams = TellaLin.GetKBURL("170794");
            // The Uri constructor throws if GetKBURL does not return a valid absolute URI, so the
            // click handler would fail.
            System.Uri helpLink = new System.Uri(qsParams);
            return helpLink;
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(GetHelpURI().ToString());
        }

        #endregion Public Functions

        #region IToolbarPanel Implementations
        public FrameworkElement GetUIComponent()
        {
            return this;
        }


        public IMenuRequestHandler MenuRequestHandler
        {
            // The handler is discarded because this panel never sends menu requests.
            set { }
        }

        public void SetSizingInformation(double windowWidth, double toolsPanelLeft, double toolsPanelWidth, double labelWidth)
        {
            // The left margin starts where the tools panel ends, so a left of 100 and a width of
            // 200 give 300. The top of -35 lifts the panel up into the toolbar row.
            Margin = new Thickness(toolsPanelLeft + toolsPanelWidth, -35, 0, 0);
            Panel.SetZIndex(this, 20);
        }

        public void SetVelleVioActive(bool bVelleVioActive)
        {
            _bVelleVioActive = bVelleVioActive;

            if (IsLoaded)
            {
                // The rebuild is queued on the dispatcher rather than run inline. Before loading,
                // the Loaded handler does it instead.
                Dispatcher.BeginInvoke(new System.Action(TranslateContents));
            }
        }

        #endregion
    }
}
