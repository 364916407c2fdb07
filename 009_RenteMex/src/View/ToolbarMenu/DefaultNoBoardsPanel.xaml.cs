/*
 * Builds the toolbar panel shown when no boards are present. It loads shared resources, then sets
 * locale-specific fonts or widths and the localized texts. Its two buttons each log a window
 * property-change event and raise VelleVioActivatedChanged, NoBoard for Hide and VelleVioActive
 * for Keep. It offers an activation config with an empty label and no checkbox, and ignores the
 * menu handler, activation state and sizing calls.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using DraveZo;

namespace RenteMex.View.ToolbarMenu
{
	/// <summary>
	/// Interaction logic for DefaultNoBoardsPanel.xaml
	/// </summary>
	public partial class DefaultNoBoardsPanel : UserControl, IToolbarPanel, IToolbarInfoPanel
	{
		public event VelleVioActivationChangeHandler VelleVioActivatedChanged;
		protected ActivationConfig _activationConfig;
		private void TranslateContents()
		{
			LocalizationUtils instance = LocalizationUtils.GetInstance();
			string locale = instance.GetLocale();

			// Locales with no case here keep the font and widths set in the XAML.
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
				case "ml_IN":
				case "pl":
				case "gd":
				case "kk":
				case "ru":
					// Both text blocks get the same fixed width of 240 for these five locales.
					this.textBlockNoBoards1.Width = 240;
					this.textBlockNoBoards2.Width = 240;
					break;
			}
			textBlockNoBoards1.Text = StringConstants.STR_NOBOARDS_NO_BOARDS_CONNECTED;
			textBlockNoBoards2.Text = StringConstants.STR_NOBOARDS_HIDE_OVERLAYS;
			btnNoBoardsShutdownNo.Content = StringConstants.STR_NOBOARDS_KEEP;
			btnNoBoardsShutdownYes.Content = StringConstants.STR_NOBOARDS_HIDE;

			UpdateLayout();
		}

		public DefaultNoBoardsPanel()
		{
			// The dictionary is merged before InitializeComponent, so resource lookups made while
			// the markup loads can find its entries; a null result just skips the merge.
			ResourceDictionary dictionary = XAMLHelpers.GetDictionary("RenteMex", "ToolbarMenu", true);
			if (dictionary != null) Resources.MergedDictionaries.Add(dictionary);

			_activationConfig = new ActivationConfig();
			_activationConfig.activationLabel = "";
			_activationConfig.bShowActivationCheckBox = false;
			InitializeComponent();
			// This must follow InitializeComponent, because it writes to the named elements that
			// the markup creates.
			TranslateContents();
		}

		private void ButtonNoBoardsShutdownYesClick(object sender, RoutedEventArgs e)
		{
			// With no subscriber, Hide neither logs nor reports anything.
			if (this.VelleVioActivatedChanged != null)
			{
				// HIDE
				UTAPI.Event mEvent = new UTAPI.Event(UTEnum.Events.WINDOWEVENTS, UTEnum.Methods.PROPERTYCHANGE);
				mEvent.push(UTEnum.Params.OPTION, "false");
				mEvent.log();

				// Hide and Keep pass the same three true flags, and differ only in the mode and in
				// the logged option.
				this.VelleVioActivatedChanged(OverlayMode.NoBoard, true, true, true);
			}
		}

		/// <summary>
		/// Keep: logs option "true", then reports VelleVioActive. With no subscriber nothing is
		/// logged or reported.
		/// </summary>
		private void ButtonNoBoardsShutdownNoClick(object sender, RoutedEventArgs e)
		{
			if (this.VelleVioActivatedChanged != null)
			{
				// KEEP
				UTAPI.Event mEvent = new UTAPI.Event(UTEnum.Events.WINDOWEVENTS, UTEnum.Methods.PROPERTYCHANGE);
				mEvent.push(UTEnum.Params.OPTION, "true");
				mEvent.log();

				this.VelleVioActivatedChanged(OverlayMode.VelleVioActive, true, true, true);
			}
		}

		#region IToolbarPanel Members

		public System.Windows.FrameworkElement GetUIComponent()
		{
			return this;
		}

		// IMenuRequestHandler
		public IMenuRequestHandler MenuRequestHandler
		{
			// The handler is discarded, because this panel issues no menu requests.
			set
			{
			}
		}

		#endregion

		#region IToolbarInfoPanel Members

		/// <summary>
		/// The activation state is ignored, because the panel's content does not change with it.
		/// </summary>
		public void SetVelleVioActivated(bool bIsActive)
		{
		}

		public ActivationConfig GetDesiredActivationConfig()
		{
			// The same instance is returned on every call, so a caller's changes to it remain
			// visible to later callers.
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
