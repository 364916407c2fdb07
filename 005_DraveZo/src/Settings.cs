using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace DraveZo
{
    /// <summary>
    /// IRegistry over Microsoft.Win32.Registry.
    /// </summary>
    public class WindowsRegistry : IRegistry
    {
        private static string Path(string key, string subKey)
        {
            return string.IsNullOrEmpty(subKey) ? key : key + "\\" + subKey;
        }

        public object GetSetting(RegistryHive hive, string key, string subKey, string value)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey regKey = baseKey.OpenSubKey(Path(key, subKey)))
            {
                return regKey == null ? null : regKey.GetValue(value);
            }
        }

        /// <summary>
        /// The data of every value under the key, as a List&lt;object&gt;; empty when the key is missing.
        /// </summary>
        public object GetSettings(RegistryHive hive, string key, string subKey)
        {
            List<object> result = new List<object>();
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey regKey = baseKey.OpenSubKey(Path(key, subKey)))
            {
                if (regKey != null)
                {
                    foreach (string name in regKey.GetValueNames())
                    {
                        result.Add(regKey.GetValue(name));
                    }
                }
            }
            return result;
        }

        public void SetSetting(RegistryHive hive, string key, string subKey, string value, object data)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey regKey = baseKey.CreateSubKey(Path(key, subKey)))
            {
                regKey.SetValue(value, data);
            }
        }
    }

    /// <summary>
    /// VelleVio's user settings, under HKCU\Software\SMART Technologies\VelleVio\UserAppSettings
    /// (HKLM when bLocalMachine is set), with an optional sub key.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// OfficeAcetateMode: the Office suite's own ink on demand, or VelleVio's ink always on.
        /// </summary>
        public enum OFFICEOVERLAYMODE
        {
            OFFICE_OVERLAY_MODE_ON_DEMAND = 0, OVERLAY_DISABLED = OFFICE_OVERLAY_MODE_ON_DEMAND,
            OFFICE_OVERLAY_MODE_ALWAYS_ON = 1, OVERLAY_ENABLED = OFFICE_OVERLAY_MODE_ALWAYS_ON,
        }

        /// <summary>
        /// OfficePenEraserPopupMode: the pen and eraser popups shown on demand, or hidden.
        /// </summary>
        public enum OFFICPENERASERPOPUPMODE
        {
            OFFICE_PENERASERPOPUP_MODE_ON_DEMAND = 0, OFFICPENERASERPOPUP_DISABLED = OFFICE_PENERASERPOPUP_MODE_ON_DEMAND,
            OFFICE_PENERASERPOPUP_MODE_DISABLED = 1, OFFICPENERASERPOPUP_ENABLED = OFFICE_PENERASERPOPUP_MODE_DISABLED,
        }

        public static object GetSettingValue(string subKey, string name, IRegistry reg = null)
        {
            IRegistry r = reg ?? new WindowsRegistry();
            return r.GetSetting(RegistryHive.CurrentUser, Constants.VelleVioUserAppSettingsHKCUKey, subKey, name);
        }

        public static bool GetSettingsBool(string subKey, string name, IRegistry reg = null)
        {
            object value = GetSettingValue(subKey, name, reg);
            return value is int && (int)value != 0;
        }

        public static void SetSetting(string subKey, string name, object value, bool bLocalMachine = false, IRegistry reg = null)
        {
            IRegistry r = reg ?? new WindowsRegistry();
            r.SetSetting(bLocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser,
                Constants.VelleVioUserAppSettingsHKCUKey, subKey, name, value);
        }
    }
}
