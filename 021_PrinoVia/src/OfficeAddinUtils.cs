/*
 * Decides whether the VelleVio Office add-in is registered as active for Word, Excel or
 * PowerPoint, and writes or removes its per-user registration. An instance holds the Office
 * application and whether its process is 64-bit, and HasInstalledAddin uses it to check HKCU and
 * then HKLM through FoundActiveAddin. InstallOfficeAddin and UninstallOfficeAddin touch only HKCU
 * keys and return at once when UseHKLMOverride finds a machine-wide registration. Uninstall saves
 * the add-in's LoadBehavior under a per-user preference key, and install reads it back when it
 * recreates the add-in key.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using DraveZo;
using ObtaDor;
using System.IO;

namespace PrinoVia
{
    /// <summary>
    /// A class to utility methods for determining installed Office Addins.
    /// </summary>
    public class OfficeAddinUtils
    {
        /// <summary>
        /// A list of supported Office applications 
        /// </summary>
        public enum OfficeApp
        {
            Excel, PowerPoint, Word, Unknown
        }
        /// <summary>
        /// Office application whose add-in key is checked; it supplies both the Office subkey
        /// segment and the add-in key name in FoundActiveAddin.
        /// </summary>
        private OfficeApp _oApp;
        /// <summary>
        /// True when the Office process runs as 64-bit; selects the 64-bit or 32-bit view of HKLM
        /// in HasInstalledAddin.
        /// </summary>
        private bool bIs64BitProcess = false;

        /// <summary>
        /// Resolves the window to its owning process through ProcessInfo, takes that process's
        /// bitness from Is64BitProcess, and maps the process name to an OfficeApp value.
        /// </summary>
        private OfficeAddinUtils(PrivilegedAccessClient pac, IntPtr hWndAttached)
        {
            ProcessInfo pi = new ProcessInfo(hWndAttached);
            Process process = Process.GetProcessById(pi.ProcessId);
            bIs64BitProcess = Is64BitProcess(pac, process);

            // With a null name, _oApp keeps its default value, Excel, the first enum member.
            if (pi.ProcessName != null)
            {
                // The name is lower-cased before matching, so "WINWORD" becomes "winword" and maps
                // to Word; any other name gives Unknown.
                switch (pi.ProcessName.ToLower())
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
		/// <summary>
		/// Builds an instance from a known application and bitness without a running process;
		/// HasAddinForOfficeApplication uses this to probe both registry views.
		/// </summary>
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
        /// Resolves application and bitness from the attached window, then runs the registry check
        /// on that temporary instance.
        /// </summary>
        internal static bool HasInstalledAddin(PrivilegedAccessClient pac, IntPtr hWndAttached)
        {
            OfficeAddinUtils tempUtils = new OfficeAddinUtils(pac, hWndAttached);
            return HasInstalledAddin(tempUtils);
        }

        /// <summary>
        /// HKCU is read through its default view; HKLM is opened only when HKCU has no active
        /// entry, in the view matching the process bitness, so a 32-bit process is checked against
        /// the 32-bit (WOW6432Node) view.
        /// </summary>
        internal static bool HasInstalledAddin(OfficeAddinUtils utils)
        {
            // First check the current user... addin is available for office to use.
            if (!utils.FoundActiveAddin(Registry.CurrentUser))
            {
                RegistryKey rootKey;
                // Next check the HKLM
                if (utils.bIs64BitProcess)
                {
                    // The base key is closed on both the found and the not-found path.
                    rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    if (rootKey != null)
                    {
                        if (!utils.FoundActiveAddin(rootKey))
                        {
                            rootKey.Close();
                            return false;
                        }
                        rootKey.Close();
                    }
                }
                else
                {
                    // This view is also used on a 32-bit OS, where Is64BitProcess returns false.
                    rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    if (rootKey != null)
                    {
                        if (!utils.FoundActiveAddin(rootKey))
                        {
                            rootKey.Close();
                            return false;
                        }
                        rootKey.Close();
                    }
                }
            }
            // Reached when HKCU had an active entry or the HKLM check found one.
            return true;
        }

        /// <summary>
        /// Tries the 64-bit HKLM view first and the 32-bit view second; HKCU is checked again in
        /// each pass because both go through HasInstalledAddin.
        /// </summary>
        public static bool HasAddinForOfficeApplication(OfficeApp officeApplication)
        {
            bool bHasOfficeAddin = false;

            // First try a 64-bit process.
            bHasOfficeAddin = HasInstalledAddin(new OfficeAddinUtils(officeApplication, true));

            // If we didn't find it then try a 32-bit process.
            if (!bHasOfficeAddin)
            {
                // Pass false instead of true for a 32-bit process.
                bHasOfficeAddin = HasInstalledAddin(new OfficeAddinUtils(officeApplication, false));
            }

            return bHasOfficeAddin;
        }
        /// <summary>
        /// For Excel the path is "Software\Microsoft\Office\Excel\Addins\VelleVio-Excel-All"; Word
        /// and Unknown both keep the Word add-in name, with Unknown adding "Unknown" as the
        /// application segment.
        /// </summary>
        private bool FoundActiveAddin(RegistryKey rootKey)
        {
            string officeApp = _oApp.ToString();
            string addinRegKey = "VelleVio-Word-All";
            if (_oApp == OfficeApp.Excel)
            {
                addinRegKey = "VelleVio-Excel-All";
            }
            else if (_oApp == OfficeApp.PowerPoint)
            {
                addinRegKey = "VelleVio-PowerPoint-All";
            }
            string path = "Software\\Microsoft\\Office\\" + officeApp + "\\Addins\\" + addinRegKey;
            RegistryKey key = rootKey.OpenSubKey(path);
            if (key != null)
            {
                // LoadBehavior is expected as a DWORD, which GetValue returns boxed as an int.
                Object loadBehaviorObj = key.GetValue("LoadBehavior");
                if (loadBehaviorObj != null)
                {
                    int loadBehavior = (int) loadBehaviorObj;
                    // Only 3 counts as active, the Office value for loaded at startup; any other
                    // value, such as 2, gives false.
                    return loadBehavior == 3;
                }
                key.Close();
            }
            return false;
        }
        /// <summary>
        /// Base path shared by install, uninstall and the HKLM override check.
        /// </summary>
        private static string OFFICE_ADDIN_KEY = "Software\\Microsoft\\Office";

        /// <summary>
        /// IsWow64Process reports whether the process is 32-bit running under WOW64, so on a 64-bit
        /// OS the result is its negation: 32-bit Excel gives bResult true and the method returns
        /// false.
        /// </summary>
        private static bool Is64BitProcess(PrivilegedAccessClient pac, Process process)
        {
            // Can't be true if it's not a 64-bit OS.
            if (!Environment.Is64BitOperatingSystem)
            {
                return false;
            }

            bool bResult = false;
            try
            {
                // Can only indicate valid results is if the current process = 64-bit OS since by definition is
                // reporting a pseudo handle anyway for the current process.
                if (!NativeInteropMethods.IsWow64Process(process.Handle, out bResult))
                {
                    // If the native call itself fails, the process is treated as 32-bit.
                    return false;
                }
            }
            catch (Exception)
            {
                // Reading process.Handle can throw, for example when access to another process is
                // denied; the privileged client is then asked by process id, and without a client
                // bResult stays false, so the process counts as 64-bit.
                bResult = pac != null ? pac.IsWow64Process(process.Id) : false;
            }

            return !bResult;
        }

        /// <summary>
        /// inkLocation is joined directly to the relative .vsto path, so it must end with a
        /// separator: "C:\App\" plus "Office\Excel\VelleVio-Excel-All.vsto" gives the full file
        /// name.
        /// </summary>
        public static void InstallOfficeAddin(string inkLocation, OfficeApps theApp)
        {
            if (OfficeAddinUtils.UseHKLMOverride())
                return;

            // Determine which add-in key to use, as well as the addin name.
            string addinFilename = "";
            string hklmAddinKey = "";
            string addinDesc = "";
            string addinFriendlyName = "";
            switch (theApp)
            {
                case OfficeApps.OFFICE_PPT:
                    addinFilename = "Office\\PowerPoint\\VelleVio-PowerPoint-All.vsto";
                    hklmAddinKey = OFFICE_ADDIN_KEY + "\\PowerPoint\\Addins\\VelleVio-PowerPoint-All";
                    addinDesc = "VelleVio-PowerPoint";
                    addinFriendlyName = "VelleVio-PowerPoint-All";
                    break;
                case OfficeApps.OFFICE_EXCEL:
                    addinFilename = "Office\\Excel\\VelleVio-Excel-All.vsto";
                    hklmAddinKey = OFFICE_ADDIN_KEY + "\\Excel\\Addins\\VelleVio-Excel-All";
                    addinDesc = "VelleVio-Excel";
                    addinFriendlyName = "VelleVio-Excel-All";
                    break;
                case OfficeApps.OFFICE_WORD:
                    addinFilename = "Office\\Word\\VelleVio-Word-All.vsto";
                    hklmAddinKey = OFFICE_ADDIN_KEY + "\\Word\\Addins\\VelleVio-Word-All";
                    addinDesc = "VelleVio-Word";
                    addinFriendlyName = "VelleVio-Word-All";
                    break;
                default:
                    break;
            }

            // Build the manifest URI, which will be set as the vstolocal file.
            string friendlyName = "file:///" + inkLocation + addinFilename + "|vstolocal";

            // This is the full filename of the vsto file.
            string addinFullFilename = inkLocation + addinFilename;
            if (!File.Exists(addinFullFilename))
            {
                return;
            }

            RegistryKey parentKey = null;
            RegistryKey userKey = null;
            // LoadBehavior precedence: default 3, then the saved per-user preference, then the
            // value in an existing add-in key, which wins over both.
            int iLoadBehavior = 3;

            // First look at HKCU to save the user's preference across installs/updates.
            try 
            {
                userKey = Registry.CurrentUser.OpenSubKey("Software\\DaltaTor\\VelleVio\\OfficeAddinLoadBehavior");
            }
            catch (Exception)
            {
            }

            iLoadBehavior = 3;
            if (userKey != null)
            {
                try
                {
                    // The preference is stored under the description, such as "VelleVio-Excel"; a
                    // missing value unboxes null and throws, which falls back to 3.
                    iLoadBehavior = (int)userKey.GetValue(addinDesc);
                }
                catch (Exception)
                {
                    iLoadBehavior = 3;
                }
            }

            // Check the registry for the addin and keep its current load behavior.
            try 
            {
                parentKey = Registry.CurrentUser.OpenSubKey(hklmAddinKey);
                if (parentKey != null)
                {
                    // Missing LoadBehavior yields 3, and a non-Int32 value is ignored, leaving the
                    // preference in place.
                    Object obj = parentKey.GetValue("LoadBehavior", 3);
                    if (obj != null && obj is Int32)
                    {
                        iLoadBehavior = (int)obj;
                    }
                }
            }
            catch (Exception)
            {
                parentKey = null;
            }

            // Remove the existing addin key.
            if (null != parentKey)
            {
                // The old key is closed and deleted so that no stale values survive into the
                // recreated key; throwOnMissingSubKey false keeps a missing key from throwing.
                parentKey.Close();
                try
                {
                    Registry.CurrentUser.DeleteSubKey(hklmAddinKey, false);
                }
                catch (Exception)
                {
                }
            }


            // Add the addins registry keys.
            try
            {
                // CreateSubKey returns a writable key, creating it when needed.
                parentKey = Registry.CurrentUser.CreateSubKey(hklmAddinKey);
            }
            catch (Exception)
            {
                parentKey = null;
            }
            if (parentKey != null)
            {
                try
                {
                    parentKey.SetValue("Description", addinDesc);
                    parentKey.SetValue("FriendlyName", addinFriendlyName);
                    parentKey.SetValue("LoadBehavior", iLoadBehavior);
                    parentKey.SetValue("Manifest", friendlyName);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads the HKCU add-in key's LoadBehavior, deletes that key unless saveStateOnly is set,
        /// then saves the LoadBehavior as the user's preference so a later InstallOfficeAddin
        /// restores it.
        /// </summary>
        public static void UninstallOfficeAddin(OfficeApps theApp, bool saveStateOnly=false)
        {
            if (OfficeAddinUtils.UseHKLMOverride())
                return;

            // Determine which add-in key to use, as well as the addin name.
            string hklmAddinKey = "";
            string addinDesc = "";
            switch (theApp)
            {
                case OfficeApps.OFFICE_PPT:
                    hklmAddinKey = OFFICE_ADDIN_KEY + "\\PowerPoint\\Addins\\VelleVio-PowerPoint-All";
                    addinDesc = "VelleVio-PowerPoint";
                    break;
                case OfficeApps.OFFICE_EXCEL:
                    hklmAddinKey = OFFICE_ADDIN_KEY + "\\Excel\\Addins\\VelleVio-Excel-All";
                    addinDesc = "VelleVio-Excel";
                    break;
                case OfficeApps.OFFICE_WORD:
                    hklmAddinKey = OFFICE_ADDIN_KEY + "\\Word\\Addins\\VelleVio-Word-All";
                    addinDesc = "VelleVio-Word";
                    break;
                default:
                    break;
            }

            // Check the registry for the addin. 
            RegistryKey parentKey = null;
            RegistryKey userKey = null;
            try
            {
                parentKey = Registry.CurrentUser.OpenSubKey(hklmAddinKey);
            }
            catch (Exception)
            {
            }
            // When no add-in key exists, 3 is stored as the preference.
            int iLoadBehavior = 3;
            if (parentKey != null)
            {
                try
                {
                    iLoadBehavior = (int)parentKey.GetValue("LoadBehavior");
                }
                catch (Exception)
                {
                    iLoadBehavior = 3;
                }
                
                try
                {
                    // This is used when the office addin is uninstalled since the user is 
                    // switching to touch.
                    if (!saveStateOnly)
                        Registry.CurrentUser.DeleteSubKey(hklmAddinKey);
                }
                catch (Exception)
                {
                    // A failed deletion returns before the preference is saved.
                    return;
                }
            }


            // Now, store the user's preference under the HKCU key.
            try
            { 
                // The value name is the add-in description, matching what InstallOfficeAddin reads
                // back.
                userKey = Registry.CurrentUser.CreateSubKey("Software\\DaltaTor\\VelleVio\\OfficeAddinLoadBehavior");
                userKey.SetValue(addinDesc, iLoadBehavior); 
           }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True when the machine-wide Word add-in key exists in HKLM; only the Word key is checked,
        /// yet the result governs all three applications, and any registry error counts as no
        /// override.
        /// </summary>
        public static bool UseHKLMOverride()
        {
            bool ret = false;
            try
            {
                RegistryKey officeAddinKey = Registry.LocalMachine.OpenSubKey(OFFICE_ADDIN_KEY + "\\Word\\Addins\\VelleVio-Word-All");
                ret = (officeAddinKey != null) ? true : false;
            }
            catch (Exception)
            {
            }
            return ret;
        }
    }
}
