using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Media;

namespace GalnoTix {
    /// <summary>
    /// Interaction logic for CleanUpUtilityMainWindow.xaml
    /// </summary>
    public partial class CleanUpUtilityMainWindow : Window {

        // temp container variables for getting data to the main thread
        string _componentVersions = "";
        /// <summary>
        /// Written by the loader thread through the out parameters. showInstallInformation reads
        /// them on the UI thread, and BeginInvoke queues it only after the writes.
        /// </summary>
        string _officeInformation = "";

        string installVer = "";
        string installPath;
        bool bOffice2007Installed;
        bool bOffice2010Installed;
        bool excelLoadStatus, pptLoadStatus, wordLoadStatus;

        public CleanUpUtilityMainWindow() {
            InitializeComponent();

            populateInstallInfo();
        }

        /// <summary>
        /// This method populates the status bar and spawns
        /// a new thread to collect install information
        /// </summary>
        private void populateInstallInfo() {
            statusBarText.Text = "Loading install information";
            // Registry, MSI and file-version lookups run off the UI thread. The thread is a
            // foreground thread, so the process does not end until it finishes.
            new Thread(loadInstallInformation).Start();
        }

        /// <summary>
        /// This method is called when installation information is gathered.  It
        /// updates the UI and adds the data to the <code>TextBoxInfo</code> text field.
        /// </summary>
        private void showInstallInformation() {
            this.inkVerLabel.Content = string.Format("VelleVio {0} - {1}", installVer, installPath);

            // Appends rather than replaces, so each Refresh adds another block below the previous
            // one. Clear empties the box.
            this.TextBoxInfo.AppendText("\r\n");
            this.TextBoxInfo.AppendText(string.Format("VelleVio {0} installed to {1}\r\n", installVer, installPath));
            this.TextBoxInfo.AppendText(_componentVersions);
            this.TextBoxInfo.AppendText(_officeInformation);
            // Green when LoadBehavior is 3 and red otherwise. A 1.0 install always shows red
            // because its statuses are never set.
            this.excelStatus.Foreground = new SolidColorBrush(excelLoadStatus ? Color.FromRgb(34, 139, 34) : Colors.Red);
            this.pptStatus.Foreground = new SolidColorBrush(pptLoadStatus ? Color.FromRgb(34, 139, 34) : Colors.Red);
            this.wordStatus.Foreground = new SolidColorBrush(wordLoadStatus ? Color.FromRgb(34, 139, 34) : Colors.Red);

            string officeVersion = "";
            if (bOffice2007Installed) {
                if (!string.IsNullOrEmpty(officeVersion))
                    officeVersion += ", ";
                officeVersion += "Office 2007";
            }
            if (bOffice2010Installed) {
                if (!string.IsNullOrEmpty(officeVersion))
                    officeVersion += ", ";
                officeVersion += "Office 2010";
            }
            if (string.IsNullOrEmpty(officeVersion))
                officeVersion = "None";
            this.officeVersions.Content = string.Format("Installed Office Versions: {0}", officeVersion);
            statusBarText.Text = "";
        }


        /// <summary>
        /// This method gathers the install information and hands it to the UI thread
        /// </summary>
        private void loadInstallInformation() {
            CleanUpUtilities.loadInstallInformation(out installPath, out installVer, out bOffice2007Installed, out bOffice2010Installed, out excelLoadStatus, out pptLoadStatus, out wordLoadStatus, out _componentVersions, out _officeInformation);
            // Controls may only be touched on the dispatcher thread, so the UI update is queued
            // there.
            this.Dispatcher.BeginInvoke(new Action(showInstallInformation));
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            statusBarText.Text = "Working ...";

            // Removal runs off the UI thread, and status text changes are posted back through the
            // dispatcher.
            new Thread(doCleanUp).Start();
        }

        private void doCleanUp() {
            // the thread itself will set a new status, but we need to tell the
            // main window to break out the thread and do what the thread does
            this.Dispatcher.BeginInvoke(new Action<string>(setStatusText), "Remove Office Add-ins");
            CleanUpUtilities.RemoveAddIns();
            this.Dispatcher.BeginInvoke(new Action<string>(setStatusText), "");
        }

        private void setStatusText(string text) {
            // A null text leaves the current status unchanged.
            if (text != null)
                this.statusBarText.Text = text;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {
            this.populateInstallInfo();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e) {
            this.TextBoxInfo.Clear();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e) {
            Clipboard.SetText(this.TextBoxInfo.Text);
        }
    }
}
