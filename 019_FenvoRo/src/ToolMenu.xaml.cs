/*
 * Hosts defaultToolsPanel in a separate window and forwards the panel's tool-change event to this
 * window's OffBoardToolChanged subscribers. The subscription made in the constructor is removed by
 * Dispose. SetToolMenuWindowUI unchecks every tool button before checking the given tool's, so
 * only that tool shows as selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DraveZo;

namespace FenvoRo
{
    /// <summary>
    /// The off-board window to use for the tool menu.
    /// </summary>
    public partial class ToolMenuWindow : Window
    {
        public event OffBoardToolChangeHandler OffBoardToolChanged;

        public ToolMenuWindow()
        {
            InitializeComponent();
            defaultToolsPanel.OffBoardToolChanged += defautToolsPanel_OffBoardToolChanged;
        }

        public void Dispose()
        {
            defaultToolsPanel.OffBoardToolChanged -= defautToolsPanel_OffBoardToolChanged;
        }

        void defautToolsPanel_OffBoardToolChanged(InkTool tool)
        {
            // Raised only when a handler is attached.
            if (OffBoardToolChanged != null) { OffBoardToolChanged(tool); }
        }

        public void ResetToolMenuWindow()
        {
            defaultToolsPanel.ResetInkToolUI();
        }

        public void SetToolMenuWindowUI(InkTool tool)
        {
            defaultToolsPanel.ResetAllToolButtons();
            defaultToolsPanel.SetButtonIsChecked(tool, true);
        }
    }

    
    
}
