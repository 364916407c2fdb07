/*
 * A user control with four toggle buttons for background transparency, reporting the chosen value
 * through TransparencyValueChanged. The CurrentTransparencyValue setter only stores the value and
 * syncs the buttons; it never raises the event. A button click does that, once the control is
 * loaded, by starting a 50 ms DispatcherTimer. The tick stops the timer and raises the event with
 * whatever value is held at that moment. The constructor loads skinned resources, builds the XAML,
 * localizes text, font and flow direction, and checks the default Trans100 button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using DraveZo;
using RenteMex;
using Application = System.Windows.Application;
using Label = System.Windows.Controls.Label;
using UserControl = System.Windows.Controls.UserControl;

namespace BelnoRex
{
  public partial class TransparencyControlPanel : UserControl, IToolbarInfoPanel
  {
    public delegate void TransparencyValueChangeHandler(TransparencyValue newValue);

    public event TransparencyValueChangeHandler TransparencyValueChanged;

    private TransparencyValue _transparencyValue = TransparencyValue.Trans100;
    /// <summary>
    /// One-shot timer: timer_Tick stops it, so each started run raises the event a single time.
    /// </summary>
    private DispatcherTimer timer = new DispatcherTimer();

    public TransparencyControlPanel()
    {
      // Add the resources for this window.
      this.AddSkinnedResource("RenteMex", "DraveZo", false);
      // These resources are added before InitializeComponent, so they are already on this element
      // when its XAML content is built.
      this.AddSkinnedResource("RenteMex", "Toolbar", true);
      this.AddSkinnedResource("RenteMex", "VelleVio", false);
      this.AddSkinnedResource("RenteMex", "ToolbarMenu", true);

      timer = new DispatcherTimer();
      timer.Tick += timer_Tick;
      timer.Interval = TimeSpan.FromMilliseconds(50);

      InitializeComponent();

      TranslateContents();
      // This must run after InitializeComponent because the toggle buttons are created there. It
      // checks buttonOpacity100 for the default Trans100 and raises no event.
      CurrentTransparencyValue = _transparencyValue;
    }

    private void TranslateContents()
    {
      LocalizationUtils localizationUtils = LocalizationUtils.GetInstance();
      string locale = localizationUtils.GetLocale();
      // Right-to-left languages mirror the whole control.
      FlowDirection = localizationUtils.CheckLangRtoL() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
      // Only these four locales override the font; any other locale keeps the inherited font
      // family.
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

      labelNoteOpacity.Content = StringConstants.STR_BACKGROUND_TRANSPARENCY;
      UpdateLayout();
    }

    private void timer_Tick(object sender, EventArgs e)
    {
      timer.Stop();
      // The value sent is read now, so a later click made while the timer was running is the one
      // reported.
      SendNewTransparencyValue();
    }

    #region IToolbarInfoPanel

    public FrameworkElement GetUIComponent()
    {
      return this;
    }

    /// <summary>
    /// The setter discards the handler it is given.
    /// </summary>
    public IMenuRequestHandler MenuRequestHandler { set { }}

    #endregion

    #region GET and SET transparency value

    public TransparencyValue CurrentTransparencyValue { 
      get
      {
        return _transparencyValue;
      }
      set
      {
        selectTransparencyValue(value);
      }
    }

    /// <summary>
    /// At most one button ends up checked; TransOther matches none, so it clears all four. The
    /// button state is rewritten after each click, so clicking the already checked button leaves it
    /// checked.
    /// </summary>
    private void selectTransparencyValue(TransparencyValue value)
    {
      // set current value
      _transparencyValue = value;

      // update toggle buttons
      buttonOpacity100.IsChecked = _transparencyValue == TransparencyValue.Trans100;
      buttonOpacity75.IsChecked = _transparencyValue == TransparencyValue.Trans75;
      buttonOpacity50.IsChecked = _transparencyValue == TransparencyValue.Trans50;
      buttonOpacity25.IsChecked = _transparencyValue == TransparencyValue.Trans25;
    }

    #endregion

    #region Sizing

    public void SetSizingInformation(double windowWidth, double toolsPanelLeft, double toolsPanelWidth, double labelWidth)
    {
      // In right-to-left mode the panel is widened to span from the window's left edge and shifted
      // by 2. Otherwise it is shifted by 8 with its width left alone. For example, toolsPanelLeft
      // 40 and toolsPanelWidth 200 give width 240 and left margin 38 in RTL, or left margin 32 in
      // LTR.
      if (LocalizationUtils.GetInstance().CheckLangRtoL())
      {
        labelNoteOpacity.Width = labelWidth;
        transparencyControlPanel.Width = toolsPanelWidth + toolsPanelLeft;
        transparencyControlPanel.Margin = new Thickness(toolsPanelLeft - 2, -5, 0, 0);
      }
      else
      {
        transparencyControlPanel.Margin = new Thickness(toolsPanelLeft - 8, -5, 0, 0);
        labelNoteOpacity.Width = labelWidth;
      }
    }

    #endregion

    private void buttonOpacity_Click(object sender, RoutedEventArgs e)
    {
      // If the sender is none of the four buttons, TransOther is kept, and all toggles get
      // unchecked.
      TransparencyValue newValue = TransparencyValue.TransOther;
      if (sender == buttonOpacity100)
      {
        newValue = TransparencyValue.Trans100;
      }
      else if (sender == buttonOpacity75)
      {
        newValue = TransparencyValue.Trans75;
      }
      else if (sender == buttonOpacity50)
      {
        newValue = TransparencyValue.Trans50;
      }
      else if (sender == buttonOpacity25)
      {
        newValue = TransparencyValue.Trans25;
      }

      CurrentTransparencyValue = newValue;
      // Logs the selection as a usage event, with the chosen value's enum name as its parameter.
      UTAPI.Event evNoteOpacityChange = new UTAPI.Event(UTEnum.Events.SMART_NOTE, UTEnum.Methods.ACTION);
      evNoteOpacityChange.push(UTEnum.Params.MENU_ITEM_SELECTED, newValue.ToString());
      evNoteOpacityChange.log();

      // Account for the time when the panel is first shown but the window is not yet finished initializing.
      // Otherwise, the value of opacity of the window gets sent down to lowlevel window incorrectly.
      if (IsLoaded)
      {
        timer.Start();
      }
    }

    private void SendNewTransparencyValue()
    {
      // With no subscribers the change is simply not reported.
      if (TransparencyValueChanged != null)
      {
        TransparencyValueChanged(_transparencyValue);
      }
    }

    /// <summary>
    /// Look up the various transparency value.
    /// </summary>
    public enum TransparencyValue
    {
      Trans25 = 25,
      Trans50 = 50,
      Trans75 = 75,
      Trans100 = 100,
      /// <summary>
      /// The fallback value used when a click comes from no known button.
      /// </summary>
      TransOther = 101
    }
  }
}
