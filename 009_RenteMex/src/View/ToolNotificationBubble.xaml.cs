/*
 * Shows a small notification window at a pointer position, optionally with an arrow pointing at
 * it, holding a hyperlink that opens a knowledge-base page and a checkbox that writes the
 * DontShowBubbleAgain setting. The constructor stores the pointer point, the parent rectangle and
 * the dock side. Once the window is loaded, Bubble_Loaded uses the measured size to shift the
 * window off the point, rotate the arrow, keep the bubble inside the parent and start a delayed
 * fade. The window closes itself on a mouse press or when the fade finishes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using DraveZo;

namespace RenteMex.View
{
	/// <summary>
	/// Interaction logic for ToolNotificationBubble.xaml
	/// </summary>
	public partial class ToolNotificationBubble : Window
	{
		/// <summary>
		/// WindowLeftAdjustment is added to the horizontally centred Left for top and bottom
		/// docking. WindowTopAdjustment is subtracted from or added to the vertically centred Top
		/// for left and right docking.
		/// </summary>
		private const double WindowLeftAdjustment = 1.01;
		private const double WindowTopAdjustment = 0.5;
		private IntPtr _hwnd = IntPtr.Zero;
		/// <summary>
		/// Area the bubble is kept inside horizontally once it is loaded. An empty Rect turns this
		/// clamping off.
		/// </summary>
		private Rect m_parentRect;

		/// <summary>
		/// Side of the bubble the arrow is docked on. It decides how Bubble_Loaded offsets the
		/// window and rotates the arrow.
		/// </summary>
		private Dock m_dock = Dock.Top;


		public ToolNotificationBubble(System.Windows.Point pointerPt, Rect rectParent, Dock dock, bool bShowBubbleArrow)
		{
			// Add theme
			this.AddSkinnedResource("VellaNia", "Bubble");

			// The toolbar dictionary is merged before InitializeComponent so the XAML can find its
			// resources. A missing dictionary is skipped.
			ResourceDictionary toolbarResources = XAMLHelpers.GetDictionary("RenteMex", "ToolbarMenu");
			if (toolbarResources != null)
				this.Resources.MergedDictionaries.Add(toolbarResources);

			InitializeComponent();

			// The point is only the starting position. Bubble_Loaded moves the window off it once
			// ActualWidth and ActualHeight are known.
			Left = pointerPt.X;
			Top = pointerPt.Y;

			m_parentRect = rectParent;

			m_dock = dock;

			DockPanel.SetDock(Arrow, m_dock);

			// When the arrow is collapsed, the bubble body gets a small margin on the dock side
			// only.
			if (!bShowBubbleArrow)
			{
				Arrow.Visibility = Visibility.Collapsed;

				switch (dock)
				{
					case Dock.Top:
						ToolBubbleWindow.Margin = new Thickness(0, 1, 0, 0);
						break;
					case Dock.Bottom:
						ToolBubbleWindow.Margin = new Thickness(0, 0, 0, 3);
						break;
					case Dock.Left:
						ToolBubbleWindow.Margin = new Thickness(1, 0, 0, 0);
						break;
					case Dock.Right:
						ToolBubbleWindow.Margin = new Thickness(0, 0, 1, 0);
						break;
				}
			}

			TranslateContents();
		}

		private void TranslateContents()
		{
			// Right-to-left languages mirror the whole window.
			this.FlowDirection = LocalizationUtils.GetInstance().CheckLangRtoL() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
			checkBoxDontRemind.Text = StringConstants.STR_BREADCRUMB_REMINDER;
			// Existing inlines are removed so the text block holds only the hyperlink built below.
			textVelleVioIsChanging.Inlines.Clear();

			//add the hyperlink to show the knowledge base article.
			Hyperlink link = new Hyperlink();
			link.Foreground = Brushes.White;
			link.Click += HyperlinkClick ;
			link.Inlines.Add(StringConstants.STR_VELLEVIO_IS_CHANGING);
			textVelleVioIsChanging.Inlines.Add(link);

		}
		private void HyperlinkClick(object sender, RoutedEventArgs e)
		{
			// Starts the page from the absolute URI string returned by GetTortaVioChangingKbUrl.
			System.Diagnostics.Process.Start(GetTortaVioChangingKbUrl().ToString());
		}

		/// <summary>
		/// Method to get the kburl for the is changing article.
		/// </summary>
		private Uri GetTortaVioChangingKbUrl()
		{
			// The article number is passed to TellaLin.GetKBURL, and its result must be an
			// absolute URI or the Uri constructor throws.
			string kbNum = TellaLin.GetKBURL("170794");
			Uri uriTortaVioChanging = new Uri(kbNum);

			return uriTortaVioChanging;
		}

		private void Bubble_Loaded(object sender, RoutedEventArgs e)
		{
			// This runs after layout, so ActualWidth and ActualHeight are real. Example for
			// Dock.Top, with the pointer at X = 500 and ActualWidth = 200: Left becomes 500 - 100
			// + 1.01 = 401.01, which centres the bubble on the point, and angle stays 0.
			double angle = 0;

            switch (m_dock)
            {
                case Dock.Left:
                    Top = Top - ActualHeight / 2 - WindowTopAdjustment;
                    angle = 270;
                    break;
                case Dock.Right:
                    // Right docking places the window to the left of the point, pulled back by the
                    // border's right margin. The arrow gets a matching negative left margin.
                    Left = Left - ActualWidth + borderBubble.Margin.Right;
                    Top = Top - ActualHeight / 2 + WindowTopAdjustment;
                
                    Arrow.Margin = new Thickness(
                        0 - borderBubble.Margin.Right, 
                        0,
                        0,
                        0);

                    angle = 90;
                    break;
                case Dock.Top:
                    Left = Left - ActualWidth / 2 + WindowLeftAdjustment;
                    break;
                case Dock.Bottom:
                    Left = Left - ActualWidth / 2 + WindowLeftAdjustment;
                    // Bottom docking lifts the window fully above the point. The arrow's negative
                    // top margin makes it overlap the border.
                    Top = Top - ActualHeight + borderBubble.Margin.Bottom + 1;

                    Arrow.Margin = new Thickness(
                        0,
                        0 - borderBubble.Margin.Bottom - 0.6,
                        0,
                        0);

                    angle = 180;
                    break;
            }

			// The arrow is rotated about its own centre: 0 for top, 90 for right, 180 for bottom
			// and 270 for left.
			Arrow.RenderTransform = new RotateTransform(angle, Arrow.ActualWidth / 2, Arrow.ActualHeight / 2);

			// Keep the bubble inside the parent rectangle
			System.Windows.Rect bubbleRect = new Rect(Left, Top, Width, Height);
			// Only horizontal overflow is corrected. Example: with parent Right 1000, bubble Left
			// 900 and Width 200, distance is 100, so Left becomes 800 and the arrow's left margin
			// grows by 100 to stay over the same screen point. Both checks use the unmoved
			// bubbleRect.
			if (!m_parentRect.IsEmpty && !m_parentRect.Contains(bubbleRect))
			{
				double distance = 0.0;

				// Are we off the right of the board?
				if (bubbleRect.Right > m_parentRect.Right)
				{
					Left = m_parentRect.Right - Width;
					distance = bubbleRect.Right - m_parentRect.Right;

					Arrow.Margin = new Thickness(
						Arrow.Margin.Left + distance,
						Arrow.Margin.Top,
						Arrow.Margin.Right - distance,
						Arrow.Margin.Bottom);

				}

				// Are we off the left of the board?
				if (bubbleRect.Left < m_parentRect.Left)
				{
					Left = m_parentRect.Left;
					distance = m_parentRect.Left - bubbleRect.Left;

					Arrow.Margin = new Thickness(
						Arrow.Margin.Left - distance,
						Arrow.Margin.Top,
						Arrow.Margin.Right + distance,
						Arrow.Margin.Bottom);
				}
			}
			// The native handle exists by the time Loaded fires. Adding WS_EX_NOACTIVATE keeps
			// clicks on the bubble from activating it and taking focus from other windows.
			_hwnd = new System.Windows.Interop.WindowInteropHelper(this as Window).Handle;
			NativeInteropMethods.SetWindowLong(_hwnd, NativeInteropMethods.GWL_EXSTYLE, NativeInteropMethods.GetWindowLong(_hwnd, NativeInteropMethods.GWL_EXSTYLE) | NativeInteropMethods.WS_EX_NOACTIVATE);

			// Opacity holds for 10 seconds, then fades to 0 over 1 second, and Completed closes
			// the window.
			var opacityAnimation = new System.Windows.Media.Animation.DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1)));
			opacityAnimation.BeginTime = TimeSpan.FromSeconds(10);
			opacityAnimation.Completed += opacityAnimation_Completed;
			this.BeginAnimation(OpacityProperty, opacityAnimation);
		}

		private void Bubble_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Any mouse press dismisses the bubble at once, without waiting for the fade.
			_hwnd = IntPtr.Zero;
			this.Close();
		}

		void opacityAnimation_Completed(object sender, EventArgs e)
		{
			_hwnd = IntPtr.Zero;
			this.Close();
		}

		/// <summary>
		/// Event handler for the CheckBox status change.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxChanged(object sender, RoutedEventArgs e)
		{
			CheckBox cb = sender as CheckBox;

			// nullable bool
			bool? nullableb = cb.IsChecked;
			// Stores 1 under DontShowBubbleAgain when the box is checked and 0 when it is cleared.
			bool b = nullableb.Value;

			if (b)
			{
				Settings.SetSetting(
					null,
					"DontShowBubbleAgain",
					1,
					false
				); 
			}
			else
			{
				Settings.SetSetting(
					null,
					"DontShowBubbleAgain",
					0,
					false
				);
			}

		}
	}
}
