/*
 * A WPF user control showing a row of buttons for the select, pen, highlighter, eraser and color
 * tools; each click handler passes a fixed command string through UpdateToolbar to the callback
 * given to the constructor. The constructor merges a resource dictionary loaded from the RenteMex
 * assembly and builds an activation config with its label set and the check box shown. It then
 * loads the XAML, and only after that does TranslateContents set fonts and labels for the current
 * locale.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using RenteMex;
using DraveZo;

namespace PrinoVia
{
    public partial class OfficeToolbarToolPanel : UserControl, IToolbarPanel, IToolbarInfoPanel
    {
        /// <summary>
        /// Built once in the constructor, and the same instance is returned by every
        /// GetDesiredActivationConfig call, so callers share it.
        /// </summary>
        private ActivationConfig _activationConfig;
        /// <summary>
        /// May be null, in which case UpdateToolbar drops button events.
        /// </summary>
        private Action<String> _buttonClickedEvent;
        private IMenuRequestHandler _requestHandler;

        public OfficeToolbarToolPanel(Action<String> buttonClickedEvent)
        {
            //Merge this resource dictionary with the XAML resource dictionary from
            //the separate RenteMex dll
            ResourceDictionary dict = XAMLHelpers.GetDictionary("RenteMex", "ToolbarMenu", true);
            // When the dictionary cannot be loaded, the control keeps only its own XAML resources.
            if (dict != null)
            {
                this.Resources.MergedDictionaries.Add(dict);
            }

            _activationConfig = new ActivationConfig();
            _activationConfig.activationLabel = DraveZo.StringConstants.STR_ACTIVATEVELLEVIO;
            _activationConfig.bShowActivationCheckBox = true;
            _buttonClickedEvent = buttonClickedEvent;

            // Must run before TranslateContents, which writes to named elements that
            // InitializeComponent creates; called earlier, those fields would still be null.
            InitializeComponent();
            TranslateContents();
        }
        private void TranslateContents()
        {
            LocalizationUtils locUtils = LocalizationUtils.GetInstance();
            String sLocale = locUtils.GetLocale();
            // Only these locale codes change fonts or margins; any other locale keeps the
            // inherited font and the XAML margins. For "fr", margins change instead of the font,
            // for example the pens message gets 22 units left and right and 5 above.
            switch (sLocale)
            {
                case "zh_TW":
                     this.FontFamily = new FontFamily("MingLiu");
                    break;
                case "zh_CN":
                     this.FontFamily = new FontFamily("SimSun");
                    break;
                 case "ja":
                    this.FontFamily = new FontFamily("MS Gothic");
                    break;
                case "ko":
                     this.FontFamily = new FontFamily("Gulium");
                    break;
                case "fr":
                    microsoftInkToolsPanel.Margin = new System.Windows.Thickness(0, 5, 0, 0);
                    OfficePensText.Margin = new System.Windows.Thickness(22, 5, 22, 0);
                break;
            }
            SelectText.Text = DraveZo.StringConstants.STR_CURSOR_TOOL;
            PenText.Text = DraveZo.StringConstants.STR_PEN;
            HighlighterText.Text = DraveZo.StringConstants.STR_HIGHLIGHTER;
            EraserText.Text = DraveZo.StringConstants.STR_ERASER;
            ColorSelectText.Text = DraveZo.StringConstants.STR_COLOR_SELECT;
            OfficePensText.Text = DraveZo.StringConstants.STR_OFFICE_PENS_MESSAGE;
        }
        public FrameworkElement GetUIComponent()
        {
            // The control is its own UI element, so the host places this instance directly.
            return this;
        }

        public IMenuRequestHandler MenuRequestHandler
        {
            set { _requestHandler = value; }
        }

        public ActivationConfig GetDesiredActivationConfig()
        {
            return _activationConfig;
        }

        public void SetSizingInformation(double windowWidth, double toolsPanelLeft, double toolsPanelWidth, double labelWidth)
        {
        }

        /// <summary>
        /// Shared by all five button handlers; the string names the requested tool change.
        /// </summary>
        private void UpdateToolbar(String eventStr)
        {
            if (_buttonClickedEvent != null)
            {
                _buttonClickedEvent(eventStr);
            }
        }

        private void SelectionToolButton_Click(object sender, RoutedEventArgs e)
        {
           UpdateToolbar("ChangeToolToSelect");
        }

        private void PenToolButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateToolbar("ChangeToolToPen");
        }


        private void HighlighterToolButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateToolbar("ChangeToolToHighlighter");
        }

        private void EraserToolButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateToolbar("ChangeToolToEraser");
        }

        private void ChooseColorButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateToolbar("ChangeToolChooseColor");
        }
    }
}
