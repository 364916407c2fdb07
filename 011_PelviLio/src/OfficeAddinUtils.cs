/*
 * Inspects and maintains registry registrations of the VelleVio add-ins for the hosts in
 * OfficeApp. Detection resolves the host from a window's process or from an explicit value. It
 * then looks for the add-in key under the current user and, failing that, under the local machine
 * in the 32- or 64-bit view matching the host's bitness. Only a LoadBehavior of 3 counts as
 * active. Install and uninstall touch current-user keys only, carry LoadBehavior across a
 * remove-and-reinstall through a per-user store, and do nothing when the local-machine Word key
 * exists.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;

using ObtaDor;
using DraveZo;

namespace PelviLio
{
    public class OfficeAddinUtils
    {
        /// <summary>
        /// Root path under which each host's Addins subkey lives; every add-in key here is built by
        /// appending host and add-in names to it.
        /// </summary>
        private static string OFFICE_ADDIN_KEY = @"Software\Microsoft\Office";
        
        private OfficeApp _oApp;
        /// <summary>
        /// Chooses the local-machine registry view that HasInstalledAddin searches.
        /// </summary>
        private bool bIs64BitProcess = false;

        public enum OfficeApp
        {
            Excel,
            PowerPoint,
            Word,
            Unknown
        }

        internal static bool HasInstalledAddin(PrivilegedAccessClient pac, IntPtr hWndAttached)
        {
            OfficeAddinUtils oau = new OfficeAddinUtils(pac, hWndAttached);
            return OfficeAddinUtils.HasInstalledAddin(oau);
        }

        /// <summary>
        /// A current-user registration returns true at once; otherwise the result depends on the
        /// local-machine key in the view matching bIs64BitProcess. For example, with no
        /// current-user key and a 32-bit host, only the 32-bit local-machine view is checked.
        /// </summary>
        internal static bool HasInstalledAddin(OfficeAddinUtils utils)
        {
            if (!utils.FoundActiveAddin(Registry.CurrentUser))
            {
                if (utils.bIs64BitProcess)
                {
                    RegistryKey hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                                                  RegistryView.Registry64);
                    if (hklmKey != null)
                    {
                        if (!utils.FoundActiveAddin(hklmKey))
                        {
                            hklmKey.Close();
                            return false;
                        }
                        hklmKey.Close();
                    }
                }
                else
                {
                    RegistryKey hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                                                  RegistryView.Registry32);
                    if (hklmKey != null)
                    {
                        if (!utils.FoundActiveAddin(hklmKey))
                        {
                            hklmKey.Close();
                            return false;
                        }
                        hklmKey.Close();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves the host from the window's owning process: bitness comes from Is64BitProcess
        /// and the application from the lower-cased process name. A null name leaves _oApp at its
        /// default, the first enum member, Excel.
        /// </summary>
        private OfficeAddinUtils(PrivilegedAccessClient pac, IntPtr hWndAttached)
        {
            ProcessInfo procInfo = new ProcessInfo(hWndAttached);
            Process p = Process.GetProcessById(procInfo.ProcessId);

            bIs64BitProcess = Is64BitProcess(pac, p);

            if (procInfo.ProcessName != null)
            {
                switch (procInfo.ProcessName.ToLower())
                {
                    case "winword":
                        _oApp = OfficeApp.Word;
                        break;
                    case "excel":
                        _oApp = OfficeApp.Excel;
                        break;
                    case "powerpnt":
                        _oApp = OfficeApp.PowerPoint;
                        break;
                    default:
                        _oApp = OfficeApp.Unknown;
                        break;
                }
            }
        }

        private OfficeAddinUtils(OfficeApp officeApplication, bool bIs64Bit)
        {
            _oApp = officeApplication;
            bIs64BitProcess = bIs64Bit;
        }

        private OfficeAddinUtils(PrivilegedAccessClient pac, OfficeApp officeApplication, bool bIs64Bit, bool bIsOffice2007)
        {
            bIs64BitProcess = false;
            _oApp = officeApplication;
        }
        /// <summary>
        /// Tries the 64-bit view first and the 32-bit view second, so a registration in either
        /// local-machine view, or under the current user, yields true.
        /// </summary>
        public static bool HasAddinForOfficeApplication(OfficeApp officeApplication)
        {
            bool bFoundAddin = false;

            bFoundAddin = OfficeAddinUtils.HasInstalledAddin(new OfficeAddinUtils(officeApplication, true));

            if (!bFoundAddin)
            {
                bFoundAddin = OfficeAddinUtils.HasInstalledAddin(new OfficeAddinUtils(officeApplication, false));
            }

            return bFoundAddin;
        }

        /// <summary>
        /// Builds the add-in key from host and add-in name; for example, Excel gives
        /// Software\Microsoft\Office\Excel\Addins\RalviVex. Word and Unknown both use the Word
        /// add-in name, Unknown with "Unknown" as the host segment. A LoadBehavior stored as a
        /// non-integer makes the cast throw.
        /// </summary>
        private bool FoundActiveAddin(RegistryKey rootKey)
        {
            string sOffice = _oApp.ToString();
            string sAddinName = "VelleVio-Word-All";

            if (_oApp == OfficeApp.Excel)
            {
                sAddinName = "RalviVex";
            }
            else if (_oApp == OfficeApp.PowerPoint)
            {
                sAddinName = "VelleVio-PowerPoint-All";
            }

            string keyString = string.Format(@"{0}\{1}\Addins\{2}", OFFICE_ADDIN_KEY, sOffice, sAddinName);
            RegistryKey addin = rootKey.OpenSubKey(keyString);
            if (addin != null)
            {
                object behavior = addin.GetValue("LoadBehavior");
                if (behavior != null)
                {
                    int iValue = (int)behavior;
                    return (iValue == 3);
                }
                addin.Close();
            }

            return false;
        }

        /// <summary>
        /// The process counts as 64-bit when it is not running under WOW64, and only on a 64-bit
        /// OS. If the native call reports failure the result is false. If querying the handle
        /// throws, the check is delegated to pac by process id, and with no pac the process counts
        /// as 64-bit.
        /// </summary>
        private static bool Is64BitProcess(PrivilegedAccessClient pac, Process process)
        {
            if (!Environment.Is64BitOperatingSystem)
            {
                // only a 64 bit OS can have a 64 bit Office
                return false;
            }

            bool processWow64 = false;

            try
            {
                if (!NativeInteropMethods.IsWow64Process(process.Handle, out processWow64))
                {
                    return false;
                }

            }
            catch (Exception e)
            {
                // Elevation failed, or the OS doesn't support Win64 bit(?)
                processWow64 = (pac != null) ? pac.IsWow64Process(process.Id) : false;
            }

            // a process is 64 bit if is not 32
            return !processWow64;
        }
        /// <summary>
        /// Re-registers one host's add-in under the current user, pointing at the manifest below
        /// inkLocation. inkLocation is concatenated directly and so needs a trailing separator. An
        /// unmatched theApp leaves filePath empty, and File.Exists on a directory path then returns
        /// false, ending the call.
        /// </summary>
        public static void InstallOfficeAddin(string inkLocation, OfficeApps theApp)
        {
            if (UseHKLMOverride()) return;

            // our configuration information
            string filePath = "";
            string complete = "";
            string friendly = "";
            string inkName = "";
            switch (theApp)
            {
                case OfficeApps.OFFICE_PPT:
                    filePath = @"Office\PowerPoint\VelleVio-PowerPoint-All.vsto";
                    complete = OFFICE_ADDIN_KEY + @"\PowerPoint\Addins\VelleVio-PowerPoint-All";
                    friendly = "VelleVio-PowerPoint";
                    inkName = "VelleVio-PowerPoint-All";
                    break;
                case OfficeApps.OFFICE_EXCEL:
                    filePath = @"Office\Excel\RalviVex.vsto";
                    complete = OFFICE_ADDIN_KEY + @"\Excel\Addins\RalviVex";
                    friendly = "VelleVio-Excel";
                    inkName = "RalviVex";
                    break;
                case OfficeApps.OFFICE_WORD:
                    filePath = @"Office\Word\VelleVio-Word-All.vsto";
                    complete = OFFICE_ADDIN_KEY + @"\Word\Addins\VelleVio-Word-All";
                    friendly = "VelleVio-Word";
                    inkName = "VelleVio-Word-All";
                    break;
                default:
                    break;
            }

            string manifest = "file:///" + inkLocation + filePath + "|vstolocal";
            if (File.Exists(inkLocation + filePath) == false)
            {
                return;
            }
                
            // use whatever behavior was there before
            RegistryKey rVSTO = null, rByUser = null;
            try
            {
                rByUser = Registry.CurrentUser.OpenSubKey(@"Software\SMART Technologies\VelleVio\OfficeAddinLoadBehavior");
            }
            catch (System.Exception e)
            {
            }

            // LoadBehavior precedence: it defaults to 3, is replaced by the value saved per user
            // under the friendly name, and is replaced again by an integer already in the add-in
            // key. A missing saved value makes the cast throw and falls back to 3.
            int loadBehavior = 3;
            if (rByUser != null)
            {
                try
                {
                    loadBehavior = (int)rByUser.GetValue(friendly);
                }
                catch (System.Exception e1)
                {
                    loadBehavior = 3;
                }
            }

            try
            {
                rVSTO = Registry.CurrentUser.OpenSubKey(complete);
                if (rVSTO != null)
                {
                    object lb = rVSTO.GetValue("LoadBehavior", 3);
                    if (lb != null)
                    {
                        if (lb is int)
                        {
                            loadBehavior = (int)lb;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                rVSTO = null;
            }

            // Make sure the registry is cleaned up before rewriting the keys
            if (rVSTO != null)
            {
                // Closed before deletion; DeleteSubKey with false does not throw when the key is
                // already gone.
                rVSTO.Close();
                try
                {
                    Registry.CurrentUser.DeleteSubKey(complete, false);
                }
                catch (System.Exception e)
                {
                }
            }

            // Write out the keys
            try
            {
                // CreateSubKey opens the key for writing, creating it and any missing parent keys.
                rVSTO = Registry.CurrentUser.CreateSubKey(complete);
            }
            catch (System.Exception e)
            {
                rVSTO = null;
            }

            if (rVSTO != null)
            {
                try
                {
                    rVSTO.SetValue("Description", friendly);
                    rVSTO.SetValue("FriendlyName", inkName);
                    rVSTO.SetValue("LoadBehavior", loadBehavior);
                    rVSTO.SetValue("Manifest", manifest);
                }
                catch (System.Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Saves the add-in's current LoadBehavior per user, using 3 if the key or value is
        /// missing, then deletes the add-in key unless saveStateOnly is set. If the deletion
        /// throws, the method returns before anything is saved.
        /// </summary>
        public static void UninstallOfficeAddin(OfficeApps theApp, bool saveStateOnly = false)
        {
            if (UseHKLMOverride()) return;
            
            string filePath = "";
            string friendly = "";
            switch (theApp)
            {
                case OfficeApps.OFFICE_PPT:
                    filePath = OFFICE_ADDIN_KEY + @"\PowerPoint\Addins\VelleVio-PowerPoint-All";
                    friendly = "VelleVio-PowerPoint";
                    break;
                case OfficeApps.OFFICE_EXCEL:
                    filePath = OFFICE_ADDIN_KEY + @"\Excel\Addins\RalviVex";
                    friendly = "VelleVio-Excel";
                    break;
                case OfficeApps.OFFICE_WORD:
                    filePath = OFFICE_ADDIN_KEY + @"\Word\Addins\VelleVio-Word-All";
                    friendly = "VelleVio-Word";
                    break;
                default:
                    break;
            }

            // Save the LoadBehavior for future use
            RegistryKey rVSTO = null, rByUser = null;
            try
            {
                rVSTO = Registry.CurrentUser.OpenSubKey(filePath);
            }
            catch (System.Exception e)
            {
            }

            int loadBehavior = 3;
            if (rVSTO != null)
            {
                try
                {
                    loadBehavior = (int)rVSTO.GetValue("LoadBehavior");
                }
                catch (System.Exception e1)
                {
                    loadBehavior = 3;
                }
                
                // Uninstall the add-in
                try
                {
                    if (!saveStateOnly)
                    {
                        Registry.CurrentUser.DeleteSubKey(filePath);
                    }
                }
                catch (System.Exception e)
                {
                    return;
                }
            }
                
            try
            {
                // Written even when the add-in key was absent, and then the stored value is 3;
                // InstallOfficeAddin reads it back under the same friendly name.
                rByUser = Registry.CurrentUser.CreateSubKey(@"Software\SMART Technologies\VelleVio\OfficeAddinLoadBehavior");
                rByUser.SetValue(friendly, loadBehavior);
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// True when the Word add-in key exists under the local-machine Office path; install and
        /// uninstall then return at once for every host, not only Word. Read failures count as no
        /// override.
        /// </summary>
        public static bool UseHKLMOverride()
        {
            bool bOverride = false;

            try
            {
                bOverride = (Registry.LocalMachine.OpenSubKey(OFFICE_ADDIN_KEY + @"\Word\Addins\VelleVio-Word-All") != null);
            }
            catch (System.Exception e)
            {
            }

            return bOverride;
        }
    }
}
