/*
 * Builds the troubleshooting settings page. On construction it fills its named controls with
 * localized text, then runs four checks in turn: tablet PC support, Windows version, installed
 * Office version and the Office add-ins. Each check sets a title text and an OK or bad status
 * image from resources, and collapses the explanation and help link when the check passes. The
 * Office version comes from reading an application path from the registry and taking the major
 * version of that executable. Click handlers open help pages or the about box and log the click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using DraveZo;
using System.Diagnostics;
using UTAPI;
using System.Security;
using PrinoVia;

namespace PelviLio
{
    public partial class Troubleshooting : ChangeDetectingStackPanel
    {
        #region Constants

        /// <summary>
        /// Display names for Office major versions, returned by ConvertOfficeVersionToString. There
        /// is no entry for 13, so that version maps to an empty name.
        /// </summary>
        public const string OFFICE_95 = "Office 95";
        public const string OFFICE_97 = "Office 97";
        public const string OFFICE_2000 = "Office 2000";
        public const string OFFICE_XP = "Office XP";
        public const string OFFICE_2003 = "Office 2003";
        public const string OFFICE_2007 = "Office 2007";
        public const string OFFICE_2010 = "Office 2010";
        public const string OFFICE_2013 = "Office 2013";

        #endregion

        #region Private members
        
        /// <summary>
        /// Results of the diagnostic run. Each is written only by its own check.
        /// _bOfficeSupportsInking stays false when no Office is found, because its assignment is
        /// skipped.
        /// </summary>
        private bool _bTabletPCActive;
        private bool _bWindowsSupportsInking;
        private bool _bOfficeSupportsInking;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Constructor
        /// </summary>
        public Troubleshooting()
        {
            // InitializeComponent must run first, since both following calls write to controls it
            // creates from the XAML.
            InitializeComponent();
            
            TranslateContents();

            // Texts set by TranslateContents are only defaults. The diagnostic then replaces
            // several of them, such as the Office title and, when Office is absent, its
            // explanation, so swapping these two calls would hide the results.
            DoDiagnostic();
        }
        #endregion
        #region Public methods
        #endregion
        #region Private methods

        /// <summary>
        /// Assigns the localized strings to the page's texts and link labels, and picks the reading
        /// direction from the current language. All three install-plugin labels share one string.
        /// </summary>
        private void TranslateContents()
        {
            // Set FlowDirection
            FlowDirection = (LocalizationUtils.GetInstance().CheckLangRtoL() == true)
                                ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            tbMoreInfoTablet.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_TABLETPC_EXPLAIN;
            lblTurnOnTabletPC.Content = StringConstants.STR_SETTING_TROUBLESHOOTING_TABLETPC_TURNONBTN;
            tbMoreInfoWinVer.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_WINDOWSVERSION_EXPLAIN;
            
            tbTitleOfficeVer.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_OFFICEVERSION;
            tbMoreInfoOfficeVer.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_OFFICEVERSION_EXPLAIN;

            // Word
            tbMoreInfoWordAddin.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_WORDPLUGIN_EXPLAIN;
            lblWordInstallPlugin.Content = StringConstants.STR_SETTING_TROUBLESHOOTING_HOWTOINSTALLPLUGIN;

            // Excel
            tbMoreInfoExcelAddin.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_EXCELPLUGIN_EXPLAIN;
            lblExcelInstallPlugin.Content = StringConstants.STR_SETTING_TROUBLESHOOTING_HOWTOINSTALLPLUGIN;

            // Powerpoint
            tbMoreInfoPPTAddin.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_PPTPLUGIN_EXPLAIN;
            lblPPTInstallPlugin.Content = StringConstants.STR_SETTING_TROUBLESHOOTING_HOWTOINSTALLPLUGIN;

            lblSupportAddress.Content = StringConstants.STR_ABOUT_WEB;
            lblAboutBox.Content = StringConstants.STR_SETTING_TROUBLESHOOTING_ABOUTINK;
            lblHelp.Content = StringConstants.STR_HELP;
        }

        private void DoDiagnostic()
        {
            CheckTabletPCComponents();
            CheckWindowsOSSupportsInking();
            // Order matters for the Office version row. CheckOfficeInstalled writes it only when a
            // version is found, and CheckAddinsStatus, running afterwards, writes the
            // not-installed texts otherwise.
            CheckOfficeInstalled();
            CheckAddinsStatus();
        }

        /// <summary>
        /// Checks that the required components for tabletPC functionality have been installed.
        /// </summary>
        private void CheckTabletPCComponents(ISystemMetric systemMetric = null)
        {
            // The optional argument lets a caller supply another ISystemMetric. DoDiagnostic
            // passes none, so a new SystemMetric is used; the other checks handle their optional
            // arguments the same way.
            ISystemMetric sysMetric = (systemMetric != null) ? systemMetric : new SystemMetric();
            // Any nonzero value for SM_TABLETPC counts as active. Zero shows the off title, the
            // explanation and the turn-on link.
            _bTabletPCActive = (sysMetric.GetWindowsSystemMetrics(SystemMetric.SM_TABLETPC) != 0);

            tbTitleTablet.Text = (_bTabletPCActive) ? StringConstants.STR_SETTING_TROUBLESHOOTING_TABLETPC_ON :
                                        StringConstants.STR_SETTING_TROUBLESHOOTING_TABLETPC_OFF;
            tbMoreInfoTablet.Visibility = (_bTabletPCActive) ? Visibility.Collapsed : Visibility.Visible;
            lblTurnOnTabletPC.Visibility = (_bTabletPCActive) ? Visibility.Collapsed : Visibility.Visible;
            imgStatusTPC.Source = FindResource((_bTabletPCActive) ? "ImageStatusOK" : "ImageStatusBad") as ImageSource;
        }

        /// <summary>
        /// Checks whether the operating system supports inking.
        /// </summary>
        private void CheckWindowsOSSupportsInking(IOSUtilities osUtilities = null)
        {
            IOSUtilities os = (osUtilities != null) ? osUtilities : new OSUtilities();
            // Only Vista, 7 and 8 pass. Any other version, older or newer, is reported as lacking
            // the inking tools.
            _bWindowsSupportsInking =  os.IsWinVista()
                                    || os.IsWin7()
                                    || os.IsWin8();

            imgStatusWindowVersion.Source = FindResource((_bWindowsSupportsInking) ? "ImageStatusOK" : "ImageStatusBad") as ImageSource;


            // Both titles are format strings into which the version text from GetWinVersionString
            // is inserted.
            tbTitleWinVer.Text = (_bWindowsSupportsInking) ? string.Format(StringConstants.STR_SETTING_TROUBLESHOOTING_WINDOWSVERSION_HAS_TOOLS, os.GetWinVersionString()) :
                                   string.Format(StringConstants.STR_SETTING_TROUBLESHOOTING_WINDOWSVERSION_NO_TOOLS, os.GetWinVersionString());

            tbMoreInfoWinVer.Visibility = (_bWindowsSupportsInking) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Checks to see if Office is installed.  If it is, get the version of Office
        /// and check to see if it is a recognised version. 
        /// </summary>
        private void CheckOfficeInstalled(IRegistry registry = null, IFileInformation fileInformation = null)
        {
            int officeVersion = GetOfficeVersion(registry, fileInformation);
            bool bOfficeFound = (officeVersion != 0);
            // A version of zero means no Office executable was found. In that case this method
            // changes nothing, and CheckAddinsStatus fills in the Office row instead.
            if (bOfficeFound)
            {
                // For example, a major version of 11 gives Office 2003, which is below the
                // threshold of 12. The title then uses the not-installed format with that name,
                // and the bad image is shown. A version of 16 passes the threshold but has no
                // name, so the title keeps its previous text while the image turns OK.
                string strProductName = ConvertOfficeVersionToString(officeVersion);
                // 12 recognises Office 2007
                _bOfficeSupportsInking = (officeVersion >= 12);
                // Display office version
                if (!string.IsNullOrEmpty(strProductName))
                {
                    tbTitleOfficeVer.Text = (_bOfficeSupportsInking)
                                      ? string.Format(StringConstants.STR_SETTING_TROUBLESHOOTING_OFFICEVERSION_INSTALLED, strProductName)
                                      : string.Format(StringConstants.STR_SETTING_TROUBLESHOOTING_OFFICEVERSION_NOT_INSTALLED, strProductName);
                }
                // Bind UI for office version.
                imgStatusOfficeVersion.Source = FindResource((_bOfficeSupportsInking) ? "ImageStatusOK" : "ImageStatusBad") as ImageSource;
                tbMoreInfoOfficeVer.Visibility = (_bOfficeSupportsInking) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void CheckAddinsStatus(IRegistry registry = null, IFileInformation fileInformation = null)
        {
            // Looks the Office version up again on its own. Only whether it is nonzero matters
            // here.
            int officeVersion = GetOfficeVersion(registry, fileInformation);
            bool bOfficeFound = (officeVersion != 0);
            if (bOfficeFound)
            {
                // Each add-in is checked separately and drives its own title, status image,
                // explanation and install link. An installed add-in collapses both its explanation
                // and its link.
                bool bExcelAddinInstalled = OfficeAddinUtils.HasAddinForOfficeApplication(OfficeAddinUtils.OfficeApp.Excel);
                bool bWordAddinInstalled = OfficeAddinUtils.HasAddinForOfficeApplication(OfficeAddinUtils.OfficeApp.Word);
                bool bPPTAddinInstalled = OfficeAddinUtils.HasAddinForOfficeApplication(OfficeAddinUtils.OfficeApp.PowerPoint);

                tbTitleWordAddin.Text = (bWordAddinInstalled) ? StringConstants.STR_SETTING_TROUBLESHOOTING_WORDPLUGIN_INSTALLED :
                                              StringConstants.STR_SETTING_TROUBLESHOOTING_WORDPLUGIN_NOT_INSTALLED;

                tbTitleExcelAddin.Text = (bExcelAddinInstalled) ? StringConstants.STR_SETTING_TROUBLESHOOTING_EXCELPLUGIN_INSTALLED :
                                              StringConstants.STR_SETTING_TROUBLESHOOTING_EXCELPLUGIN_NOT_INSTALLED;

                tbTitlePPTAddin.Text = (bPPTAddinInstalled) ? StringConstants.STR_SETTING_TROUBLESHOOTING_PPTPLUGIN_INSTALLED :
                                             StringConstants.STR_SETTING_TROUBLESHOOTING_PPTPLUGIN_NOT_INSTALLED;
                // status icons
                imgStatusExcelAddin.Source = FindResource((bExcelAddinInstalled) ? "ImageStatusOK" : "ImageStatusBad") as ImageSource;
                imgStatusWordAddin.Source =  FindResource((bWordAddinInstalled) ? "ImageStatusOK" : "ImageStatusBad") as ImageSource;
                imgStatusPPTAddin.Source = FindResource((bPPTAddinInstalled) ? "ImageStatusOK" : "ImageStatusBad") as ImageSource;

                tbMoreInfoExcelAddin.Visibility = (bExcelAddinInstalled) ? Visibility.Collapsed : Visibility.Visible;
                tbMoreInfoWordAddin.Visibility = (bWordAddinInstalled) ? Visibility.Collapsed : Visibility.Visible;
                tbMoreInfoPPTAddin.Visibility = (bPPTAddinInstalled) ? Visibility.Collapsed : Visibility.Visible;

                lblExcelInstallPlugin.Visibility = (bExcelAddinInstalled) ? Visibility.Collapsed : Visibility.Visible;
                lblWordInstallPlugin.Visibility = (bWordAddinInstalled) ? Visibility.Collapsed : Visibility.Visible;
                lblPPTInstallPlugin.Visibility = (bPPTAddinInstalled) ? Visibility.Collapsed : Visibility.Visible;
            }
            else // Office is not installed
            {
                // Clear Office version and notice information
                tbTitleOfficeVer.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_OFFICE_NOT_INSTALLED;
                // With no Office, the version row is forced into the bad state, and the title,
                // separator and icon of each add-in row are collapsed. This branch does not change
                // the add-in explanations or install links.
                tbMoreInfoOfficeVer.Text = StringConstants.STR_SETTING_TROUBLESHOOTING_OFFICE_NOT_INSTALLED_EXPLAIN;
                tbMoreInfoOfficeVer.Visibility = Visibility.Visible;
                imgStatusOfficeVersion.Source = FindResource("ImageStatusBad") as ImageSource;
                
                // PPT Plugin information
                rectPPTSeparator.Visibility = Visibility.Collapsed;
                tbTitlePPTAddin.Visibility = Visibility.Collapsed;
                imgStatusPPTAddin.Visibility = Visibility.Collapsed;
                
                // Excel Plugin information
                rectExcelSeparator.Visibility = Visibility.Collapsed;
                tbTitleExcelAddin.Visibility = Visibility.Collapsed;
                imgStatusExcelAddin.Visibility = Visibility.Collapsed;

                // Word Plugin information
                rectWordSeparator.Visibility = Visibility.Collapsed;
                tbTitleWordAddin.Visibility = Visibility.Collapsed;
                imgStatusWordAddin.Visibility = Visibility.Collapsed;
            }
        }

        private string ConvertOfficeVersionToString(int officeVersion)
        {
            // Maps a major version number to a display name. Zero, 13 and any value not listed,
            // for example 16, give an empty string, which CheckOfficeInstalled treats as no name
            // to show.
            switch(officeVersion)
            {
                case 0 :
                    return string.Empty;
                case 7 :
                    return OFFICE_95;
                case 8 :
                    return OFFICE_97;
                case 9 :
                    return OFFICE_2000;
                case 10 :
                    return OFFICE_XP;
                case 11:
                    return OFFICE_2003;
                case 12 :
                    return OFFICE_2007;
                case 14 :
                    return OFFICE_2010;
                case 15 :
                    return OFFICE_2013;
                default :
                    return string.Empty; 
            }
        }
        #endregion
        #region Handlers
        private void troubleshootingStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void troubleshootingStackPanel_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        void ClickableLabel_Click(object sender, EventArgs ea)
        {
            // Asks TellaLin for the help address under the Troubleshooting key and opens it
            // through the shell with Process.Start. It then logs the click as a help event with
            // the settings name as the connected device. The next two handlers follow the same
            // steps with other keys.
            string helpForm = TellaLin.GetHelpURL("Troubleshooting");
            Process.Start(helpForm);

            Event log = new Event(UTEnum.Events.Help_Main_Dialog, UTEnum.Methods.mouse_click);
            log.push(UTEnum.Params.CONNECTED_DEVICE, "VelleVio Settings");
            log.log();

        }

        void InstallPlugin_Click(object sender, EventArgs ea)
        {
            // Uses the OfficePlugIn help key whichever label raised the click, since sender is
            // never read.
            string helpForm = TellaLin.GetHelpURL("OfficePlugIn");
            Process.Start(helpForm);

            Event log = new Event(UTEnum.Events.Help_Main_Dialog, UTEnum.Methods.mouse_click);
            log.push(UTEnum.Params.CONNECTED_DEVICE, "VelleVio Settings");
            log.log();
        }

        void lblTurnOnTabletPC_Click(object sender, EventArgs ea)
        {
            // Opens the TabletPC help page, reached from the link that is visible only when the
            // tablet check fails.
            string helpForm = TellaLin.GetHelpURL("TabletPC");
            Process.Start(helpForm);

            Event log = new Event(UTEnum.Events.Help_Main_Dialog, UTEnum.Methods.mouse_click);
            log.push(UTEnum.Params.CONNECTED_DEVICE, "VelleVio Settings");
            log.log();
        }

        void lblSupportAddress_Click(object sender, EventArgs ea)
        {
            // Opens a fixed support web address instead of a key looked up through TellaLin, then
            // logs the click the same way.
            string website = "http://vendor.example/contactsupport";
            Process.Start(website);

            Event log = new Event(UTEnum.Events.Help_Main_Dialog, UTEnum.Methods.mouse_click);
            log.push(UTEnum.Params.CONNECTED_DEVICE, "VelleVio Settings");
            log.log();
        }

        void lblAboutBox_Click(object sender, EventArgs e)
        {
            // Only opens the about box. Unlike the other handlers, it logs nothing.
            TellaLin.StartVelleVioAboutBox();
        }

        #endregion
        #region Private utilities

        /// <summary>
        /// Tries Excel, then PowerPoint, then Word, and returns the first positive major version.
        /// For example, with no Excel path and PowerPoint reporting 15, it returns 15 without
        /// looking at Word. When neither Excel nor PowerPoint is found, it returns whatever the
        /// Word lookup gives, which is 0 when that lookup finds nothing.
        /// </summary>
        private int GetOfficeVersion(IRegistry registry = null, IFileInformation fileInformation = null)
        {
            // get the installed office version
            int retVersion = GetOfficeAppVersion("excel.exe", registry, fileInformation);
            if (0 < retVersion) return retVersion;
            retVersion = GetOfficeAppVersion("powerpnt.exe", registry, fileInformation);
            if (0 < retVersion) return retVersion;
            retVersion = GetOfficeAppVersion("winword.exe", registry, fileInformation);
            return retVersion;
        }

        private int GetOfficeAppVersion(string officeAppSubKey, IRegistry registry = null, IFileInformation fileInformation = null)
        {
            int retVersion = 0;
            string strAppPath;
            // Defaults to real registry and file access when no replacement is passed.
            // GetOfficeVersion passes its own optional arguments straight through.
            IRegistry reg = (registry != null) ? registry : new WindowsRegistry();
            IFileInformation fileInfoObj = (fileInformation != null) ? fileInformation : new FileInformation();

            // First looking at current user's area
            strAppPath = string.Empty;
            // Reads the default value of the App Paths subkey named after the executable, first
            // for the current user. A missing or non-string value leaves the path empty.
            object obj = reg.GetSetting(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths", officeAppSubKey, string.Empty);
            if (null != obj && obj is string)
            {
                strAppPath = (string)obj;
            }
            // The machine-wide entry is consulted only when the user entry gave no path, so a user
            // entry takes precedence.
            if (string.IsNullOrEmpty(strAppPath))
            {
                // Then at the local machine
                obj = reg.GetSetting(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths", officeAppSubKey, string.Empty);
                if (null != obj && obj is string)
                {
                    strAppPath = (string)obj;
                }
            }
            // A path that is set but names no existing file gives 0. Any exception while reading
            // the file version also gives 0, because the empty catch ignores it.
            if (!string.IsNullOrEmpty(strAppPath) && fileInfoObj.FileExists(strAppPath))
            {
                try
                {
                    retVersion = fileInfoObj.GetFileMajorPart(strAppPath);
                }
                catch
                { }
            }
            return retVersion;
        }
        #endregion

    }
}
