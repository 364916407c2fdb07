using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;


namespace DraveZo
{
    /// <summary>
    /// Constants used throughout the application
    /// </summary>
    public class Constants
    {
        public static int MAX_BOARD_NUM { get { return 255; } }
        public const string VelleVioUserAppSettingsRegistryKey = @"HKEY_CURRENT_USER\Software\SMART Technologies\VelleVio\UserAppSettings";
        public const string VelleVioUserAppSettingsHKCUKey = @"Software\SMART Technologies\VelleVio\UserAppSettings";
        public const string OfficeUpgradeWarningShown = "OfficeUpgradeWarningShown";
        public const string VelleVioRootKey = @"Software\SMART Technologies\VelleVio";
        public const string VelleVioGoWireRootkey = @"Software\SMART Technologies\GoWire\HKLM\SMART Technologies\VelleVio";
        public const string BelnoRexSubKey = @"SMART Note";
        public const int NoteDefaultOpacity = 100;
        public const string AppPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";
        public const string ExcelAppPathsKey = @"excel.exe";
        public const string PowerPointAppPathsKey = @"powerpnt.exe";
        public const string WordAppPathsKey = @"winword.exe";
        public const string SKIN_TYPE_KEY = @"SkinType";

        public const int MinimumWindowSizeForToolBar = 220;

        public const int SHUTDOWN_VALUE = 1;

        public const double NoBoardFeedbackWaitTime = 5f;

        private static bool? _isXP = null;
        /// <summary>
        /// The result is cached after the first call. Besides 5.1, version 5.2 counts as XP only
        /// when the product type is workstation, which covers the 64-bit edition.
        /// </summary>
        public static bool IsWindowsXP()
        {
            if (_isXP != null)
            {
                return _isXP.Value;
            }

            OperatingSystem os = Environment.OSVersion;
            bool xp = os.Platform == PlatformID.Win32NT &&
                        os.Version.Major == 5 &&
                        os.Version.Minor == 1;

            // When GetVersionEx fails, _isXP stays null and the .Value below throws
            // InvalidOperationException.
            if (!xp)
            {
                const int VER_NT_WORKSTATION = 1;

                NativeInteropMethods.OSVERSIONINFOEX osVersionInfo = new NativeInteropMethods.OSVERSIONINFOEX();
                // The size field must be set to the struct's marshalled size before the call, or
                // GetVersionEx rejects the buffer.
                osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeInteropMethods.OSVERSIONINFOEX));
                if (NativeInteropMethods.GetVersionEx(ref osVersionInfo))
                {
                    _isXP = os.Version.Major == 5 &&
                                os.Version.Minor == 2 &&
                                osVersionInfo.wProductType == VER_NT_WORKSTATION;
                }

            }
            else
            {
                _isXP = xp;
            }

            return _isXP.Value;
        }

        /// <summary>
        /// Checks to see whether user account control is enabled.
        /// 
        /// Alternatively, the following line in 'reg (dots replaced with backslashes)
        /// software.microsoft.windows.currentversion.policies.system EnableLUA' will be
        /// checked and the return is similar, the value has the following meaning:
        /// 0 - UAC is off
        /// 1 - UAC is on
        /// 
        /// The following registry key is found as shown are true when UAC is enabled.
        /// localmachine/software/microsoft/windows/currentversion/policies/system/EnableLUA = 0x1
        /// localmachine/software/microsoft/windows/currentversion/policies/system/EnableLUA = 0x0
        /// We could not find a list of all possible values, but according to various Microsoft support
        /// links, these two values would be enough to rely on
        /// </summary>
        /// <returns>True if user account control is enabled</returns>
        public static bool IsUACEnabled(IRegistry reg = null)
        {
            // Get a windows registry instance
            IRegistry r = reg == null ? new WindowsRegistry() : reg;
            bool result = false;
            // Use the windows registry to check the value of EnableLUA
            // Check for null first to avoid potential NullReferenceException
            object enableLUA = r.GetSetting(RegistryHive.LocalMachine,
                @"Software\Microsoft\Windows\CurrentVersion\Policies\System", null, "EnableLUA");

            // A missing EnableLUA value, or one that isn't a DWORD, reports UAC as off.
            if (enableLUA != null && enableLUA is Int32)
            {
                // UAC is enabled when the value is not zero
                result = (((int)enableLUA) != 0);
            }
            return result;
        }
    }
}
