using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows.Forms;

using SBSDKProxyCommon;
using SBSDKComWrapperLib;
using Microsoft.Win32;

namespace TaldaTor
{
    /// <summary>
    /// Hosts the single SBSDKProxy service on a named pipe and keeps the hidden form's message loop
    /// running, because every instance window and Invoke call depends on that loop.
    /// </summary>
    static class Program
    {
        // Restart flags
        [Flags]
        private enum RestartFlags
        {
            RESTART_NONE = 0,
            RESTART_NO_CRASH = 1,
            RESTART_NO_HANG = 2,
            RESTART_NO_PATCH = 4,
            RESTART_NO_REBOOT = 8,

        }

        // Register the application in the Recovery Options so Windows can restart it if necessary
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern uint RegisterApplicationRestart([MarshalAs(UnmanagedType.LPTStr)] string pwzCommandLine, RestartFlags dwFlags);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // This runs before the pipe is opened, so a second copy in the same session exits
            // before it can compete for the pipe address.
            KillProcessIfAlreadyRunning();
            
            // Allow up to an 8 MB message through the pipe. Needed in order to receive screenshots
            int lMaxStringContentLength = 8388608;
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form1 formInstance = new Form1();
            SBSDKProxy.FormInstance = formInstance;


            // If the service is already running or cannot be accessed, exit quietly
            try
            {
                // Open the pipe for listening for commands from the clients (i.e. Modules)
                Uri address = SBSDKProxyAddress.BaseAddress;
                using(ServiceHost serviceHost = new ServiceHost(typeof(SBSDKProxy), address))
                {
                    // use named pipe (unless the SBSDKProxyAddress setting names another address) so any
                    // other executing Modules can pick up. The binding limits the length of a single
                    // string in one message to the 8 MB noted above.
                    System.ServiceModel.Channels.Binding g_binding = SBSDKProxyAddress.CreateBinding(address, lMaxStringContentLength);

                    // Add a timeout to handle any time when Modules may run into errors that would
                    // otherwise cause the instance to never be removed. Set it to "forever".
                    g_binding.ReceiveTimeout = TimeSpan.MaxValue;

                    // NOTE: if the interface is changed, this endpoint should be changed to something different
                    // added to prevent a stale connection being used that is still the old interface,
                    // which would then cause communication errors
                    serviceHost.AddServiceEndpoint(typeof(ISBSDKProxy), g_binding, SBSDKProxyAddress.EndpointName);

                    // Start the service
                    serviceHost.Open();

                    // We need to be able to restart the application if it crashes
                    try
                    {
                        RegisterApplicationRestart(null, RestartFlags.RESTART_NO_REBOOT | RestartFlags.RESTART_NO_PATCH);
                    }
                    catch(DllNotFoundException)
                    {
                        /* No Windows restart manager here */
                    }
                    catch(EntryPointNotFoundException)
                    {
                    }

                    // Blocks until the hidden form closes. The host is closed only after the loop
                    // ends, so clients stay served for as long as the loop runs.
                    Application.Run(formInstance);
                    serviceHost.Close();
                }
            }
            catch(AddressAlreadyInUseException)
            {
                /* Shutdown if service is already running */
            }
            catch(CommunicationObjectFaultedException)
            {
                /* Shutdown if cannot access service */
            }
        }
        /// <summary>
        /// Terminates the current process, not the other one, when another process with the same
        /// name and main module runs in the same session. The first copy therefore keeps the pipe.
        /// </summary>
        private static void KillProcessIfAlreadyRunning()
        {
            System.Diagnostics.Process thisProc = System.Diagnostics.Process.GetCurrentProcess();

            System.Diagnostics.Process[] allProcs = System.Diagnostics.Process.GetProcesses();
            
            foreach(System.Diagnostics.Process testProc in allProcs)
            {
                if(testProc.ProcessName.ToLower() == thisProc.ProcessName.ToLower())
                {
                    try 
                    {
                        // Reading MainModule throws for processes this one cannot open. The empty
                        // catch skips those processes instead of stopping the scan.
                        if(testProc.Id != thisProc.Id &&
                           testProc.SessionId == thisProc.SessionId &&
                           testProc.MainModule.ModuleName == thisProc.MainModule.ModuleName
                           )
                        {
                            thisProc.Kill();
                        }
                    }
                    catch (System.Exception) 
                    {}
                }
            }

        }
    }
}
