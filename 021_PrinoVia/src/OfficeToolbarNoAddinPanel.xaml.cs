/*
 * Toolbar info panel shown while the add-in is inactive. It holds a warning text and a hyperlink
 * that opens the add-in help page through the shell.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DraveZo;
using RenteMex;

namespace PrinoVia
{
    /// <summary>
    /// Interaction logic for OfficeToolbarNoAddinPanel.xaml
    /// </summary>
    public partial class OfficeToolbarNoAddinPanel : UserControl, IToolbarInfoPanel
    {
        public OfficeToolbarNoAddinPanel()
        {
            // Merges the shared ToolbarMenu resources before InitializeComponent, so the XAML can
            // resolve them.
            System.Windows.ResourceDictionary loadedDictionary = XAMLHelpers.GetDictionary("RenteMex",
                                                                                   "ToolbarMenu",
                                                                                   true);
            if (loadedDictionary != null)
                Resources.MergedDictionaries.Add(loadedDictionary);
            InitializeComponent();
            TranslateContents();
        }

        private void TranslateContents()
        {
            LocalizationUtils locUtils = LocalizationUtils.GetInstance();
            string tempStr = locUtils.GetLocale();
            // Four locales get a font override; every other locale keeps the inherited font.
            switch (tempStr)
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
                    FontFamily = new FontFamily("Gulim");
                    break;
                default:
                    break;
            }

            extraInfoText1.Text = StringConstants.STR_OFFICE_OVERLAY_WARN;

            // Cleared first, so the text holds only the link, even if this runs again.
            extraInfoText2.Inlines.Clear();
            Hyperlink hyperlink = new Hyperlink();
            hyperlink.Click += new System.Windows.RoutedEventHandler(this.HyperlinkClick);
            hyperlink.Inlines.Add(StringConstants.STR_OFFICE_OVERLAY_TOUCH);
            extraInfoText2.Inlines.Add(hyperlink);
        }

        private System.Uri GetHelpURI()
        {
            string url = TellaLin.GetHelpURL("OfficePlugIn");
            System.Uri uri = new System.Uri(url);

            return uri;
        }

        private void HyperlinkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Process.Start with a URL string hands it to the shell's default handler.
            Process.Start(GetHelpURI().ToString());
        }
        #region IToolbarInfoPanel members

        public FrameworkElement GetUIComponent()
        {
            return this;
        }

        /// <summary>
        /// Menu requests are not used by this panel, so the setter discards the value.
        /// </summary>
        public IMenuRequestHandler MenuRequestHandler
        {
            set { }
        }

        /// <summary>
        /// The panel ignores sizing information.
        /// </summary>
        public void SetSizingInformation(double windowWidth, double toolsPanelLeft, double toolsPanelWidth, double labelWidth)
        {
        }
        #endregion

    }
}
