using System;
using System.Windows;
using System.Drawing;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security.Principal;
using System.Diagnostics;
using DraveZo;

namespace ObtaDor
{
    /// <summary>
    /// Routes window and input operations through a helper process over a named pipe. If a call
    /// fails, it falls back to running the operation locally in-process.
    /// </summary>
    public class PrivilegedAccessClient
    {
        #region Class Members

        private bool _bShouldTryPac;
        private static PrivilegedAccessClient _instance;

        public bool ShouldTryPAC { get { return _bShouldTryPac; } }

        #endregion

        #region Class Methods

        private PrivilegedAccessClient(bool ignoreUACSetting = false)
        {
            // Computed once; later UAC changes do not affect the input methods.
            _bShouldTryPac = Constants.IsUACEnabled();
            StartProxyIfRequired(ignoreUACSetting);
        }

        private static void StartProxyIfRequired(bool ignoreUACSetting = false)
        {
            // Check if we potentially need PAC, if not there is no point in starting a Process
            if (ignoreUACSetting || Constants.IsUACEnabled())
            {
                // Matched by process name only, so any process with that name counts as the helper
                // already running.
                Process[] processes = Process.GetProcessesByName("VelleVioPrivilegedAccess");
                if (processes == null || processes.Length == 0)
                {
                    // Rather than running the process found above, we're going to run the one from the currently
                    // installed verison, otherwise we could have the wrong version

                    Microsoft.Win32.RegistryKey registrykey = null;
                    // The per-user key is tried first; the 32-bit machine view is the fallback.
                    registrykey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\DaltaTor\GoWire\" + @"HKLM\DaltaTor\VelleVio");
                    if (registrykey != null)
                    {
                        registrykey = registrykey.OpenSubKey("Install Information");
                    }
                    // Fallback to standard 32 bit OS to account for PAC needed on non-64 bit OS
                    if (registrykey == null)
                    {
                        Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                        registrykey = localMachine.OpenSubKey(@"SOFTWARE\DaltaTor\VelleVio\Install Information");
                    }

                    if (registrykey != null)
                    {
                        string installLocation = (string)registrykey.GetValue("Install Path");
                        if (installLocation != null)
                        {
                            string pacPath = System.IO.Path.Combine(installLocation, "VelleVioPrivilegedAccess.exe");
                            Process.Start(pacPath);
                            // A fixed wait with no readiness check; a first call can still fail
                            // and use the local fallback.
                            System.Threading.Thread.Sleep(300); // wait for the process to start up
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Not thread-safe. If construction throws, this returns null and the next call tries
        /// again. Once an instance exists, later calls only restart the helper.
        /// </summary>
        public static PrivilegedAccessClient StartInstance(bool ignoreUACSetting = false)
        {
            if (_instance == null)
            {
                try
                {
                    _instance = new PrivilegedAccessClient(ignoreUACSetting);
                }
                catch (Exception)
                {
                    _instance = null;
                }
            }
            else
            {
                StartProxyIfRequired(ignoreUACSetting);
            }
            return _instance;
        }

        public System.Windows.Rect GetWindowRectEx(IntPtr hWnd)
        {
            Rect retVal = new Rect();
            try
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                EndpointAddress address = new EndpointAddress("net.pipe://localhost/vellevioservices_pa/VelleVioPrivilegedAccessPipe");
                // Each call opens a new channel factory and a new connection; nothing is cached
                // between calls.
                using (ChannelFactory<IPrivilegedAccess> factory = new ChannelFactory<IPrivilegedAccess>(binding, address))
                {
                    IPrivilegedAccess proxy = factory.CreateChannel();
                    retVal = proxy.GetWindowRectEx(hWnd);
                }
            }
            catch (Exception)
            {
                // Any failure, including a timeout or the helper not running, uses the local query
                // and then tries to start the helper for next time.
                retVal = NativeInteropHelpers.GetWindowRectEx(hWnd, null);
                StartProxyIfRequired();
            }
            return retVal;
        }

        public bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, NativeInteropMethods.SetWindowPosFlags uFlags)
        {
            bool retVal = false;
            try
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                EndpointAddress address = new EndpointAddress("net.pipe://localhost/vellevioservices_pa/VelleVioPrivilegedAccessPipe");
                using (ChannelFactory<IPrivilegedAccess> factory = new ChannelFactory<IPrivilegedAccess>(binding, address))
                {
                    IPrivilegedAccess proxy = factory.CreateChannel();
                    retVal = proxy.SetWindowPos(hWnd, hWndInsertAfter, X, Y, cx, cy, uFlags);
                }
            }
            catch (Exception)
            {
                // In the fallback path the result of the local call is discarded, so this returns
                // false even when the move succeeded.
                NativeInteropMethods.SetWindowPos(hWnd, hWndInsertAfter, X, Y, cx, cy, uFlags);
                StartProxyIfRequired();
            }
            return retVal;
        }

        public bool SendTextInput(string s)
        {
            try
            {
                if (this.ShouldTryPAC)
                {
                    NetNamedPipeBinding binding = new NetNamedPipeBinding();
                    EndpointAddress address = new EndpointAddress("net.pipe://localhost/vellevioservices_pa/VelleVioPrivilegedAccessPipe");
                    using (ChannelFactory<IPrivilegedAccess> factory = new ChannelFactory<IPrivilegedAccess>(binding, address))
                    {
                        IPrivilegedAccess proxy = factory.CreateChannel();
                        proxy.SendTextInput(s);
                    }
                }
                else
                {
                    SendInputUtils.DoSendInput(s);
                }
                // True means the helper handled the input. False means the local path ran after
                // the helper failed.
                return true;
            }
            catch (Exception)
            {
                // Input can be delivered twice if the helper sent it and then a later step threw.
                SendInputUtils.DoSendInput(s);
                StartProxyIfRequired(false);
                return false;
            }
        }

        public bool SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen)
        {
            try
            {
                if (this.ShouldTryPAC)
                {
                    NetNamedPipeBinding binding = new NetNamedPipeBinding();
                    EndpointAddress address = new EndpointAddress("net.pipe://localhost/vellevioservices_pa/VelleVioPrivilegedAccessPipe");
                    using (ChannelFactory<IPrivilegedAccess> factory = new ChannelFactory<IPrivilegedAccess>(binding, address))
                    {
                        IPrivilegedAccess proxy = factory.CreateChannel();
                        proxy.SendMouseInput_Drawing(flags, ptScreen);
                    }
                }
                else
                {
                    SendInputUtils.DoSendMouseInput(flags, ptScreen);
                }
                return true;
            }
            catch (Exception)
            {
                SendInputUtils.DoSendMouseInput(flags, ptScreen);
                StartProxyIfRequired(false);
                return false;
            }
        }

        public bool SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen)
        {
            try
            {
                if (this.ShouldTryPAC)
                {
                    NetNamedPipeBinding binding = new NetNamedPipeBinding();
                    EndpointAddress address = new EndpointAddress("net.pipe://localhost/vellevioservices_pa/VelleVioPrivilegedAccessPipe");
                    using (ChannelFactory<IPrivilegedAccess> factory = new ChannelFactory<IPrivilegedAccess>(binding, address))
                    {
                        IPrivilegedAccess proxy = factory.CreateChannel();
                        proxy.SendMouseInput(flags, ptScreen);
                    }
                }
                else
                {
                    SendInputUtils.DoSendMouseInput(flags, ptScreen);
                }
                return true;
            }
            catch (Exception)
            {
                SendInputUtils.DoSendMouseInput(flags, ptScreen);
                StartProxyIfRequired(false);
                return false;
            }
        }

        public bool IsWow64Process(int processId)
        {
            try
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                EndpointAddress address = new EndpointAddress("net.pipe://localhost/vellevioservices_pa/VelleVioPrivilegedAccessPipe");
                using (ChannelFactory<IPrivilegedAccess> factory = new ChannelFactory<IPrivilegedAccess>(binding, address))
                {
                    IPrivilegedAccess proxy = factory.CreateChannel();
                    return proxy.IsWow64Process(processId);
                }
            }
            catch (Exception)
            {
                StartProxyIfRequired(false);
                return false;
            }
        }

        public bool MoveToTopOfZOrder(IntPtr hWnd)
        {
            bool retVal = false;
            try
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                EndpointAddress address = new EndpointAddress("net.pipe://localhost/vellevioservices_pa/VelleVioPrivilegedAccessPipe");
                using (ChannelFactory<IPrivilegedAccess> factory = new ChannelFactory<IPrivilegedAccess>(binding, address))
                {
                    IPrivilegedAccess proxy = factory.CreateChannel();
                    retVal = proxy.MoveToTopOfZOrder(hWnd);
                }
            }
            catch (Exception)
            {
                retVal = NativeInteropHelpers.MoveToTopOfZOrder(hWnd);
                StartProxyIfRequired();
            }
            return retVal;
        }

        #endregion
    }
}
