/*
 * Runs the WPF application object. On startup it installs a last-chance exception handler, shows
 * the settings dialog and starts usage tracking. On exit it ends the tracking session. Tracking is
 * initialized first and then switched on or off from a registry consent value. The exit path logs
 * the session end before it shuts the service down and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using Microsoft.Win32;


using DraveZo;
using UTAPI;


namespace PelviLio
{
    public class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Subkey looked up first under the local-machine hive in its 32-bit view and then under
        /// the current-user hive; its Participate value decides whether tracking is switched on.
        /// </summary>
        private const string CUST_EXP_KEY = @"Software\SMART Technologies\Customer Experience";
        private const int iSessionTime = 480; // 8 hrs - long enough for most presentations

        /// <summary>
        /// Last-chance handler for exceptions that reach the UI dispatcher. It always logs through
        /// Logger, and on systems other than Windows XP it also writes a detailed event-log entry.
        /// It marks the exception handled, so the application keeps running instead of terminating.
        /// </summary>
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            bool bWriteToEventLog = false;

            Logger.LogException("App:App_DispatcherUnhandledException", e.Exception);

            if (!OSUtilities.IsWindowsXP())
            {
                string message = "PelviLio Application DispatcherUnhandledException";

                // The exception may be null, and then only the header line is written; one level
                // of InnerException is appended, deeper ones are not.
                if (e.Exception != null)
                {
                    message += "\n\nException Source: " + e.Exception.Source;
                    message += "\nException Message: " + e.Exception.Message;
                    message += "\nException StackTrace:\n" + e.Exception.StackTrace;
                    message += "\nException TargetSite:\n   " + Convert.ToString(e.Exception.TargetSite);

                    if (e.Exception.InnerException != null)
                    {
                        message += "\n\nInnerException Source: " + e.Exception.InnerException.Source;
                        message += "\nInnerException Message: " + e.Exception.InnerException.Message;
                        message += "\nInnerException StackTrace:\n" + e.Exception.InnerException.StackTrace;
                        message += "\nInnerException TargetSite:\n   " + Convert.ToString(e.Exception.InnerException.TargetSite);
                    }
                }

                // The flag picks both the entry severity and, further down, whether the app shuts
                // down with exit code -1; with it false the entry is a Warning and execution
                // continues.
                EventLogEntryType entryType = bWriteToEventLog ? EventLogEntryType.Error : EventLogEntryType.Warning;

                // Any failure writing the entry, for example an event source the process may not
                // create, is swallowed so the handler itself cannot throw.
                try
                {
                    EventLog.WriteEntry("PelviLio (Program Log)", message, entryType);
                }
                catch (Exception ex) { }
            }

            if (bWriteToEventLog)
            {

                Shutdown(-1);
            }

            // Without this the WPF runtime would treat the exception as unhandled and terminate
            // the process.
            e.Handled = true;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Registered before any other startup work so that exceptions raised while building
            // the dialog or starting tracking reach the handler.
            DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            SettingsDialog diag = new SettingsDialog();
            diag.Show();

            StartUsageTracking();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            FinalizeUsageTracking();
        }

        /// <summary>
        /// Initializes tracking before consulting consent, so the service exists even when consent
        /// cannot be read. Participate = 1 turns tracking on and any other integer turns it off. A
        /// missing key, or a non-integer value (the cast throws and is caught), leaves bJoinCustExp
        /// null, so neither call is made.
        /// </summary>
        private void StartUsageTracking()
        {
            UsageTrackingConfig utConfig = UsageTrackingConfig.getUTConfig(UTEnum.SMARTProducts.INK.ToString());
            SessionStart start = new SessionStart(UTEnum.SMARTProducts.INK, utConfig.productVersion, UTEnum.TrackedSoftwareTypes.DESK_TOP); // it is safe to initiate the constructor, it is fast.
            UsageTrackingService.initializeUsageTracking(utConfig, start);

            // Verify that the customer has accepted data transfer
            int iValue = 0;
            bool? bJoinCustExp = null;
            try
            {
                RegistryKey custExp = null;
                try
                {
                    // The local-machine lookup is wrapped on its own so that an access failure
                    // there still lets the current-user hive be tried.
                    custExp = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(CUST_EXP_KEY);
                }
                catch 
                {
                }

                if (custExp == null)
                {
                    custExp = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32).OpenSubKey(CUST_EXP_KEY);
                }

                if (custExp != null)
                {
                    iValue = (int)custExp.GetValue("Participate", 0);
                    bJoinCustExp = (iValue == 1);
                }
            }
            catch (Exception)
            {
            }

            if (bJoinCustExp != null)
            {
                if (bJoinCustExp.Value)
                {
                    UsageTrackingService.turnOn();
                }
                else
                {
                    UsageTrackingService.turnOff();
                }
            }
        }
        /// <summary>
        /// Order matters: the end-of-session event is logged while the service is still running,
        /// then the service is shut down and only afterwards disposed.
        /// </summary>
        private void FinalizeUsageTracking()
        {
            // log end session and shutdown the service
            SessionEnd end = new SessionEnd(); // it is safe to initiate the constructor, it is fast.
            end.log();
            UsageTrackingService.shutdown();
            UsageTrackingService.dispose();
        }

        /// <summary>
        /// Called by the single-instance mechanism; the arguments are ignored.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Return true to bring our process to the foreground.
            return true;
        }
    }
}
