using System.Windows;
using System.Windows.Controls;
using DraveZo;

namespace RenteMex.View.ToolbarMenu
{
	/// <summary>
	/// Interaction logic for DefaultNotActivePanel.xaml
	/// </summary>
	public partial class DefaultNotActivePanel : UserControl, IToolbarPanel, IToolbarInfoPanel
	{
		protected ActivationConfig _activationConfig;
		private void TranslateContents()
		{
			LocalizationUtils instance = LocalizationUtils.GetInstance();
			string locale = instance.GetLocale();

			// Unlike the no-boards panel, no locale here changes the text widths; only the font
			// follows the locale.
			switch (locale)
			{
				case "zh_TW":
					FontFamily = new System.Windows.Media.FontFamily("MingLiu");
					break;
				case "zh_CN":
					FontFamily = new System.Windows.Media.FontFamily("SimSun");
					break;
				case "ja":
					FontFamily = new System.Windows.Media.FontFamily("MS Gothic");
					break;
				case "ko":
					FontFamily = new System.Windows.Media.FontFamily("Gulium");
					break;
			}
			textBlockInkOff.Text = StringConstants.STR_INKOFF;
			textBlockUseTools.Text = StringConstants.STR_USEAPPINK;
			// Forces a layout pass so the localized font and text are measured at once.
			UpdateLayout();
		}
		public DefaultNotActivePanel()
		{
			// A null dictionary is skipped and the panel builds with its default resources.
			ResourceDictionary dictionary = XAMLHelpers.GetDictionary("RenteMex", "ToolbarMenu", true);
			if (dictionary != null) Resources.MergedDictionaries.Add(dictionary);

			// Asks the toolbar for an activation checkbox with the localized label, so ink can be
			// switched on from this panel.
			_activationConfig = new ActivationConfig();
			_activationConfig.activationLabel = StringConstants.STR_ACTIVATEVELLEVIO;
			_activationConfig.bShowActivationCheckBox = true;
			// TranslateContents must follow InitializeComponent, since it sets text on named
			// elements created there.
			InitializeComponent();
			TranslateContents();
		}

		#region IToolbarPanel Members

		/// <summary>
		/// The panel is its own UI element.
		/// </summary>
		public System.Windows.FrameworkElement GetUIComponent()
		{
			return this;
		}

		// IMenuRequestHandler
		public IMenuRequestHandler MenuRequestHandler
		{
			set
			{
			}
		}

		#endregion

		#region IToolbarInfoPanel Members

		public ActivationConfig GetDesiredActivationConfig()
		{
			return _activationConfig;
		}

		#endregion

		#region IToolbarPanel Members

		/// <summary>
		/// For toolbar that is able to resize (ex. with menu), this represents the current size and position for the toolbar.
		/// Panel can set position or alignment as they want.
		/// </summary>
		/// <param name="windowWidth"></param>
		/// <param name="toolsPanelLeft"></param>
		/// <param name="toolsPanelWidth"></param>
		/// <param name="labelWidth"></param>
		public void SetSizingInformation(double windowWidth, double toolsPanelLeft, double toolsPanelWidth, double labelWidth)
		{
		}


		#endregion
	}
}
