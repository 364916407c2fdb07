using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;

namespace SBSDKUtilities
{
    public class ActivationHelper
    {
        /// <summary>
        /// Returns true if any Office product with a partial product key reports LicenseStatus 1,
        /// or if the WMI query itself fails, so a query error is treated as activated.
        /// </summary>
        public static bool  IsOfficeActivated()
        {
            //Follow MSDN check implementation:
            //http://msdn.microsoft.com/en-us/library/office/jj219423(v=office.15).aspx

            ManagementObjectSearcher query = null;

            try
            {
                query = new ManagementObjectSearcher("root\\cimv2", "SELECT LicenseStatus FROM OfficeSoftwareProtectionProduct WHERE PartialProductKey <> null");
                foreach (ManagementObject wmiObject in query.Get())
                {
                    try
                    {

                        string licenseStatus = wmiObject["LicenseStatus"].ToString();
                        switch (licenseStatus)
                        {
                            case "0": //0 – Unlicensed
                            case "2": // 2 – Initial grace
                            case "3": // 3 – Out of Tolerance Grace
                            case "4": // 4 – Non-Genuine Grace
                            case "5": // 5 – Notification
                            case "6": // 6 – Extended Grace
                                // Non-licensed and grace states keep scanning the remaining
                                // products instead of returning false at once.
                                continue;
                            case "1": // 1 – Licensed
                                return true;
                            default:
                                continue;
                        }
                    }
                    catch
                    {
                        // This call may fail if no property for the WMI object is set.
                    }
                }
            }
            catch (ManagementException ex)
            {
                // If the query could not be executed (computer is during shutdown,
                // permission denied ...) allow to display this menu item
                return true;
            }
            return false;
        }
    }
}
