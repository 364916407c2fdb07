/*
 * Starts and stops the viewer process. On startup it takes the first command-line argument as the
 * document to open and flags it as a capture temporary file if its path contains the marker name.
 * It registers the joined arguments for restart after a crash, picks the skin, and starts usage
 * tracking. It then logs one product-use event that records whether the default executable for
 * .pdf files is this viewer. On exit it ends the tracking session and shuts the service down. The
 * static fields set here are read later by the main window.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

using Microsoft.Win32;

using UTAPI;

using ViewerSBSDKUtilities;

using DraveZo;

namespace VelleVio_Document_Viewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const string DOCVIEWER_TEMPFILE_NAME = "VelleVio1CaptureTemporaryFile";
        private const string DOCVIEWER_EXECUTABLE_NAME = "VelleVioDocumentViewer.exe";
        private const string CUST_EXP_KEY = @"Software\SMART Technologies\Customer Experience";
        private const int iSessionTime = 480;

        /// <summary>
        /// Mirrors the ASSOCSTR values that AssocQueryString takes; only Executable is used here.
        /// </summary>
        public enum AssocStr
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
        }

        /// <summary>
        /// Mirrors the ASSOCF flags; Init_ByExeName and Open_ByExeName share the value 0x2, and
        /// only Verify is passed in this file.
        /// </summary>
        [Flags]
        public enum AssocF
        {
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
        }

        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint AssocQueryString(
            AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In, Out] ref uint pcchOut);

        /// <summary>
        /// Set once at startup and read by the main window; it stays null when no arguments are
        /// given.
        /// </summary>
        public static string startupFilename;
        public static bool isCaptureTemporaryFile;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // All arguments are joined into one quoted string for the restart command line, e.g.
            // args "a.pdf" and "x" give "\"a.pdf x\"".
            string arguments = "\"";
            
            if (e.Args.Length > 0)
            {
                startupFilename = e.Args[0];

                if (startupFilename.Contains(DOCVIEWER_TEMPFILE_NAME))
                {
                    isCaptureTemporaryFile = true;
                }

                foreach (string arg in e.Args)
                {
                    arguments = arguments + arg + " ";
                }

                arguments = arguments.TrimEnd();
                arguments = arguments + "\"";
            }

            // Passing null when there are no arguments registers a restart with an empty command
            // line.
            NativeInteropMethods.RegisterApplicationRestart(e.Args.Length > 0 ? arguments : null, NativeInteropMethods.RestartFlags.Default);

            SetSkinType();
            StartUsageTracking();

            // The event is built after StartUsageTracking so that the service is initialized
            // before log() is called.
            UTAPI.Event assoc_check_evt = new UTAPI.Event(UTEnum.Events.COMMAND, UTEnum.Methods.PRODUCT_USE);
            assoc_check_evt.push(UTEnum.Params.PROCESS, DOCVIEWER_EXECUTABLE_NAME);

            string association = GetAssociationForFileExtention(AssocStr.Executable, ".pdf");
            // An empty association (nothing registered, or the size query returned 0) never
            // contains the exe name, so it records "false".
            assoc_check_evt.push(UTEnum.Params.FILE_PATH, (association.Contains(DOCVIEWER_EXECUTABLE_NAME) ? "true" : "false"));

            assoc_check_evt.log();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            FinalizeUsageTracking();
        }

        /// <summary>
        /// Later steps override earlier ones: the default skin, then the launcher skin if either
        /// installed check passes, then a stored override, which wins only when it is an int.
        /// </summary>
        private void SetSkinType()
        {
            this.Properties["SkinType"] = SkinType.VelleVio;

            if (DraveZo.TellaLin.IsMeetingProInstalled() || DraveZo.TellaLin.IsMeetingProPEInstalled())
            {
                this.Properties["SkinType"] = SkinType.MeetingProLauncher;
            }

            object value = Settings.GetSettingValue(null, "SkinTypeOverride", null);
            if ((value != null) && (value is int))
            {
                this.Properties["SkinType"] = (SkinType)value;
            }
        }

        private void StartUsageTracking()
        {
            // initialize UTIL service
            UTAPI.UsageTrackingConfig utConfig = UTAPI.UsageTrackingConfig.getUTConfig(
                UTEnum.SMARTProducts.DOC_VIEWER.ToString());
            UTAPI.SessionStart sesStart = new UTAPI.SessionStart(
                UTEnum.SMARTProducts.DOC_VIEWER,
                utConfig.productVersion, UTEnum.TrackedSoftwareTypes.WPF);

            UTAPI.UsageTrackingService.initializeUsageTracking(utConfig, sesStart);

            // If neither registry key exists, or the value can't be cast to int, bParticipateValue
            // stays null and the tracking state is left as the service set it.
            int isOn = 0;
            bool? bParticipateValue = null;
            try
            {
                RegistryKey usageRegKey = null;

                try
                {
                    // The 32-bit view of HKLM is tried first; if it throws or the key is missing,
                    // HKCU is used.
                    usageRegKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(CUST_EXP_KEY);
                }
                catch { }

                if (usageRegKey == null)
                {
                    usageRegKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32).OpenSubKey(CUST_EXP_KEY);
                }
                
                if (usageRegKey != null)
                {
                    isOn = (int)usageRegKey.GetValue("Participate", 0);
                    // Only a value of exactly 1 turns tracking on; any other stored value turns it
                    // off.
                    bParticipateValue = isOn == 1 ? true : false;
                }
            }
            catch (Exception) { }

            if (bParticipateValue != null)
            {
                if (bParticipateValue == true)
                {
                    UTAPI.UsageTrackingService.turnOn();
                }
                else
                {
                    UTAPI.UsageTrackingService.turnOff();
                }
            }
        }

        private void FinalizeUsageTracking()
        {
            //Session END Event
            UTAPI.SessionEnd sesEnd = new UTAPI.SessionEnd();
            sesEnd.log();

            // shutdown service
            UTAPI.UsageTrackingService.shutdown();
            UTAPI.UsageTrackingService.dispose();
        }

        /// <summary>
        /// Uses the two-call pattern: the first call with a null buffer only reports the needed
        /// length in pcchOut, and the second call fills a buffer of that size.
        /// </summary>
        private string GetAssociationForFileExtention(AssocStr assocStr, string docFileExtention)
        {
            uint pcchOut = 0;
            AssocQueryString(AssocF.Verify, assocStr, docFileExtention, null, null, ref pcchOut);
            if (pcchOut == 0)
            {
                return String.Empty;
            }

            StringBuilder buffer = new StringBuilder((int)pcchOut);
            AssocQueryString(AssocF.Verify, assocStr, docFileExtention, null, buffer, ref pcchOut);
            return buffer.ToString();
        }

    }
}
