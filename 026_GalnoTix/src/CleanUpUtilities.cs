using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;

namespace GalnoTix
{
    /// <summary>
    /// Static helpers that read the install record from the 32-bit HKLM view and report component
    /// file versions and Office add-in state. They also delete the add-in registry keys from
    /// machine-wide and per-user locations.
    /// </summary>
    class CleanUpUtilities {
        /// <summary>
        /// VelleVio root Reg Key Path
        /// </summary>
        private const string VelleVioRootKey = "Software\\SMART Technologies\\VelleVio";

        // version 1.0
        internal static string[] components_v1_0 = new string[] {   "AboutBox.exe",
                                                        "libUsageTracking.dll",
                                                        "OverlayBase.dll",
                                                        "PDFNet.dll",
                                                        "SBSDKUtilities.dll",
                                                        "SBSDK-vc100-mt-11.0.0-ink.dll",
                                                        "SMARTDocumentHostControl.dll",
                                                        "FenvoRo.dll",
                                                        "VelleVio.exe",
                                                        "VelleVioOverlay.dll",
                                                        "VelleVioDocumentViewer.exe",
                                                        "TORNERENWrapper-vc100-mt-dll",
                                                        "Office\\SBSDKComWrapper-wink.dll",
                                                        "Office\\SBSDKProxyCommon.dll",
                                                        "Office\\VelleVio-SBSDKProxy.exe",
                                                        "Office\\Excel\\SBSDKProxyCommon.dll",
                                                        "Office\\Excel\\SBSDKUtilities.dll",
                                                        "Office\\Excel\\VelleVioComms.dll",
                                                        "Office\\Excel\\VelleVio-Excel-All.dll",
                                                        "Office\\PowerPoint\\SBSDKProxyCommon.dll",
                                                        "Office\\PowerPoint\\SBSDKUtilities.dll",
                                                        "Office\\PowerPoint\\VelleVioComms.dll",
                                                        "Office\\PowerPoint\\VelleVio-PowerPoint-All.dll",
                                                        "Office\\Word\\SBSDKProxyCommon.dll",
                                                        "Office\\Word\\SBSDKUtilities.dll",
                                                        "Office\\Word\\VelleVioComms.dll",
                                                        "Office\\Word\\VelleVio-Word-All.dll"
        };

        // version 2.0
        internal static string[] components = new string[] {   
                                                        "AboutBox.exe",
                                                        "libUsageTracking.dll",
                                                        "PDFNet.dll",
                                                        "SBSDKComWrapper-wink.dll",
                                                        "SBSDKUtilities.dll",
                                                        "SBSDK-vc100-mt-11.0.0-ink.dll",
                                                        "SMARTDocumentHostControl.dll",
                                                        "FenvoRo.dll",
                                                        "VelleVio.exe",
                                                        "VellaNia.dll",
                                                        "DraveZo.dll",
                                                        "VelleVioComms.dll",
                                                        "LorlaLia.dll",
                                                        "VelleVioDocumentViewer.exe",
                                                        "PrinoVia.dll",
                                                        "VelleVioOverlayBase.dll",
                                                        "DraleRix.dll",
                                                        "RenteMex.dll",
                                                        "ObtaDor.dll",
                                                        "BelnoRex.dll",
                                                        "TORNERENWrapper-vc100-mt-dll",
                                                        "VelleVioPrivilegedAccess.exe",
                                                        "PelviLio.exe",
                                                        "BrabeVan.dll",
                                                        "Office\\SBSDKComWrapper-wink.dll",
                                                        "Office\\SBSDKProxyCommon.dll",
                                                        "Office\\VelleVio-SBSDKProxy.exe",
                                                        "Office\\Excel\\SBSDKProxyCommon.dll",
                                                        "Office\\Excel\\SBSDKUtilities.dll",
                                                        "Office\\Excel\\VelleVioComms.dll",
                                                        "Office\\Excel\\VelleVio-Excel-All.dll",
                                                        "Office\\PowerPoint\\SBSDKProxyCommon.dll",
                                                        "Office\\PowerPoint\\SBSDKUtilities.dll",
                                                        "Office\\PowerPoint\\VelleVioComms.dll",
                                                        "Office\\PowerPoint\\VelleVio-PowerPoint-All.dll",
                                                        "Office\\Word\\SBSDKProxyCommon.dll",
                                                        "Office\\Word\\SBSDKUtilities.dll",
                                                        "Office\\Word\\VelleVioComms.dll",
                                                        "Office\\Word\\VelleVio-Word-All.dll"
        };

        /// <summary>
        /// This is the list of keys to remove from HKCU/Software/Microsoft/Office/X
        /// </summary>
        private static readonly string[] AddinKeys = new string[]
        {
            "Excel",
            "PowerPoint",
            "Word"
        };

        /// <summary>
        /// Office 2007 product GUID
        /// </summary>
        private const string Office2007 = "{0638C49D-BB8B-4CD1-B191-050E8F325736}";

        /// <summary>
        /// Office 2010 product GUID
        /// </summary>
        private const string Office2010 = "{398E906A-826B-48DD-9791-549C649CACE5}";

        /// <summary>
        /// Offcie 2013 product GUID
        /// </summary>
        private const string Office2013 = "{C8A65ABE-3270-4FD7-B854-50C8082C8F39}";

        /// <summary>
        /// CharSet.Auto binds the Unicode entry point. pcchBuf is the buffer size in characters on
        /// input and the path length on output. The return value is an install state code, not a
        /// length.
        /// </summary>
        [DllImport("MSI.DLL", CharSet = CharSet.Auto)]
        static extern uint MsiLocateComponent(string szComponent, StringBuilder lpPathBuf, ref int pcchBuf);

        /// <summary>
        /// This loads a string with the file versions of all the components in installation folder
        /// </summary>
        /// <param name="installPath">path where VelleVio Components are installed</param>
        /// <returns>file version string</returns>
        internal static string loadComponentVersions_v1_0(string installPath) {
            StringBuilder sb = new StringBuilder();
            // Entries are reported in array order, one "name<TAB>version" line each. A missing or
            // unreadable file gives an empty version, e.g. "PDFNet.dll\t\r\n".
            foreach (string component in components_v1_0) {
                // Plain concatenation, so installPath must already end with a backslash, e.g.
                // "C:\Dir\" + "Office\Word\VelleVioComms.dll".
                sb.Append(string.Format("{0}\t{1}\r\n", component, getVersionString(installPath + component)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// This loads a string with the file versions of all the components in installation folder
        /// </summary>
        /// <param name="installPath">path where VelleVio Components are installed</param>
        /// <returns>file version string</returns>
        internal static string loadComponentVersions(string installPath) {
            StringBuilder sb = new StringBuilder();
            foreach (string component in components) {
                // Same line format and path rule as loadComponentVersions_v1_0; only the component
                // list differs.
                sb.Append(string.Format("{0}\t{1}\r\n", component, getVersionString(installPath + component)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// This returns the file version string or blank if it fails
        /// </summary>
        /// <param name="filePath">path and name of file to check</param>
        /// <returns>version string or blank</returns>
        private static string getVersionString(string filePath) {
            try {
                // GetVersionInfo throws for a missing file. That and any other failure fall
                // through to the empty string below.
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                if (fileVersionInfo != null) {
                    return fileVersionInfo.FileVersion;
                }
            }
            catch (Exception) { }

            return "";
        }

        /// <summary>
        /// This loads a string with all the install information and returns it.
        /// </summary>
        /// <returns>a string containing install information</returns>
        internal static string loadInstallData() {
            string installVer;                      // installed SMART-Ink version
            string installPath;                     // VelleVio install path
            bool office2007Installed;               // is 2007 installed
            bool office2010Installed;               // is 2010 installed

            bool excelLoadStatus;                   // load status of addin in Excel
            bool pptLoadStatus;                     // load status of addin in PPT
            bool wordLoadStatus;                    // load status of addin in Word

            string componentInfo;                   // file versions for install components
            string officeInfo;                      // office add-in information

            // Fills every value from the registry, MSI and the file system. For a 1.0 install the
            // three load statuses stay false.
            loadInstallInformation(out installPath,
                out installVer,
                out office2007Installed,
                out office2010Installed,
                out excelLoadStatus,
                out pptLoadStatus,
                out wordLoadStatus,
                out componentInfo,
                out officeInfo);

            StringBuilder sb = new StringBuilder();

            // Report layout: header line, blank line, add-in status, install line, Office
            // editions, then the component block and the add-in block.
            sb.AppendLine(string.Format("VelleVio {0} - {1}", installVer, installPath));
            sb.AppendLine();
            // OK means the add-in key's LoadBehavior is exactly 3. A missing key or any other
            // value reads as Fail.
            sb.AppendLine(string.Format("Excel Status = {0}, PPT Status = {1}, Word Status = {2}", (excelLoadStatus ? "OK" : "Fail"), (pptLoadStatus ? "OK" : "Fail"), (wordLoadStatus ? "OK" : "Fail")));
            sb.AppendLine(string.Format("VelleVio {0} installed to {1}\r\n", (installVer), (installPath)));
            // Builds a comma-separated list: both editions give "Office 2007, Office 2010", and
            // neither gives "None".
            string officeVersion = "";
            if (office2007Installed) {
                if (!string.IsNullOrEmpty(officeVersion))
                    officeVersion += ", ";
                officeVersion += "Office 2007";
            }
            if (office2010Installed) {
                if (!string.IsNullOrEmpty(officeVersion))
                    officeVersion += ", ";
                officeVersion += "Office 2010";
            }
            if (string.IsNullOrEmpty(officeVersion))
                officeVersion = "None";
            sb.AppendLine(string.Format("Installed Office Versions: {0}", officeVersion));
            sb.AppendLine(componentInfo);
            sb.AppendLine(officeInfo);
            return sb.ToString();
        }

        /// <summary>
        /// This method determines whether VelleVio is installed and if so,
        /// where and what is the installed version.
        /// </summary>
        /// <param name="installPath">where SMART-Ink is installed</param>
        /// <param name="installVer">the version of VelleVio installed</param>
        /// <param name="bOffice2007Installed">is Office 2007 installed</param>
        /// <param name="bOffice2010Installed">is Office 2010 installed</param>
        /// <param name="excelLoadStatus">is Excel's LoadBehavior = 3</param>
        /// <param name="pptLoadStatus">is PPT's LoadBehavior = 3</param>
        /// <param name="wordLoadStatus">is Word's LoadBehavior = 3</param>
        /// <param name="componentInfo">list of components and their file versions - dev only</param>
        /// <param name="officeInfo">list of office information - dev only</param>
        internal static void loadInstallInformation(out string installPath, out string installVer, out bool bOffice2007Installed, out bool bOffice2010Installed, out bool excelLoadStatus, out bool pptLoadStatus, out bool wordLoadStatus, out string componentInfo, out string officeInfo) {
            // Both stay null when the install key is missing. Version becomes "" when only that
            // value is missing.
            installPath = null;
            installVer = null;

            // The 32-bit view is read, so on 64-bit Windows the key is looked up under
            // WOW6432Node.
            RegistryKey pathKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (pathKey != null) {
                RegistryKey productKey = pathKey.OpenSubKey(VelleVioRootKey);
                if (productKey != null) {
                    RegistryKey installKey = productKey.OpenSubKey("Install Information");
                    if (installKey != null) {
                        installPath = installKey.GetValue("Install Path") != null ? (string)installKey.GetValue("Install Path") : null;
                        installVer = installKey.GetValue("Version") != null ? (string)installKey.GetValue("Version") : "";
                        installKey.Close();
                    }
                    productKey.Close();
                }
                pathKey.Close();
            }

            // Every out parameter must be assigned before return. These defaults stand for the 1.0
            // branch, which never sets the load statuses.
            excelLoadStatus = pptLoadStatus = wordLoadStatus = false;
            componentInfo = officeInfo = null;
            bOffice2007Installed = IsOffice2007Installed();
            bOffice2010Installed = IsOffice2010Installed();

            // A version of "1.0" or starting with "1.0.", e.g. "1.0.250", takes the 1.0 lists. A
            // missing or empty version takes the current ones.
            if (installVer != null && (installVer == "1.0" || installVer.StartsWith("1.0.", StringComparison.Ordinal))) {
                componentInfo = loadComponentVersions_v1_0(installPath);
                officeInfo = loadOfficeInformation_v1_0(bOffice2007Installed, bOffice2010Installed);
            } else {
                componentInfo = loadComponentVersions(installPath);
                officeInfo = loadOfficeInformation(bOffice2007Installed, bOffice2010Installed, out excelLoadStatus, out pptLoadStatus, out wordLoadStatus);
            }
        }

        /// <summary>
        /// This returns a string that has the QA install information
        /// </summary>
        /// <param name="bOffice2007Installed">is 2007 installed</param>
        /// <param name="bOffice2010Installed">is 2010 installed</param>
        /// <param name="excelLoadStatus">out: load status of addin in Excel</param>
        /// <param name="pptLoadStatus">out: load status of addin in PPT</param>
        /// <param name="wordLoadStatus">out: load status of addin in Word</param>
        /// <returns></returns>
        private static string loadOfficeInformation(bool bOffice2007Installed, bool bOffice2010Installed, out bool excelLoadStatus, out bool pptLoadStatus, out bool wordLoadStatus) {
            // Statuses only become true inside the branches below, so a missing Office key leaves
            // all three false.
            excelLoadStatus = pptLoadStatus = wordLoadStatus = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Office 2007 - " + (bOffice2007Installed ? "installed"  : "not installed"));
            sb.AppendLine("Office 2010 - " + (bOffice2010Installed ? "installed" : "not installed"));

            // Only the current user's hive is read here, whereas removal walks every loaded
            // profile.
            RegistryKey c = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office");
            if (c != null) {
                // Reused for all three add-ins. Each branch assigns it before printing, so no
                // value carries over from the previous product.
                int loadBehaviour = -1;

                // Excel
                RegistryKey subKey = c.OpenSubKey("Excel\\Addins\\VelleVio-Excel-All");
                sb.AppendLine("VelleVio-Excel-All:");
                if (subKey != null) {
                    sb.AppendLine("\t\tManifest: " + (subKey.GetValue("Manifest") != null ? (string)subKey.GetValue("Manifest") : "Not found"));
                    // A missing LoadBehavior value is shown as -1 and counts as not loaded.
                    loadBehaviour = (subKey.GetValue("LoadBehavior") != null ? (int)subKey.GetValue("LoadBehavior") : -1);
                    sb.AppendLine("\t\tLoadBehavior: " + loadBehaviour.ToString());
                    excelLoadStatus = (loadBehaviour == 3);
                    subKey.Close();
                } else {
                    sb.AppendLine("\t\tNot found");
                }

                // PowerPoint
                subKey = c.OpenSubKey("PowerPoint\\Addins\\VelleVio-PowerPoint-All");
                sb.AppendLine("VelleVio-PowerPoint-All:");
                if (subKey != null) {
                    sb.AppendLine("\t\tManifest: " + (subKey.GetValue("Manifest") != null ? (string)subKey.GetValue("Manifest") : "Not found"));
                    loadBehaviour = (subKey.GetValue("LoadBehavior") != null ? (int)subKey.GetValue("LoadBehavior") : -1);
                    sb.AppendLine("\t\tLoadBehavior: " + loadBehaviour.ToString());
                    pptLoadStatus = (loadBehaviour == 3);
                    subKey.Close();
                } else {
                    sb.AppendLine("\t\tNot found");
                }

                // Word
                subKey = c.OpenSubKey("Word\\Addins\\VelleVio-Word-All");
                sb.AppendLine("VelleVio-Word-All:");
                if (subKey != null) {
                    sb.AppendLine("\t\tManifest: " + (subKey.GetValue("Manifest") != null ? (string)subKey.GetValue("Manifest") : "Not found"));
                    loadBehaviour = (subKey.GetValue("LoadBehavior") != null ? (int)subKey.GetValue("LoadBehavior") : -1);
                    sb.AppendLine("\t\tLoadBehavior: " + loadBehaviour.ToString());
                    wordLoadStatus = (loadBehaviour == 3);
                    subKey.Close();
                } else {
                    sb.AppendLine("\t\tNot found");
                }

                c.Close();
            }

            // Each add-in contributes a name line followed by either tab-indented Manifest and
            // LoadBehavior lines or a single "Not found" line.
            return sb.ToString();
        }

        /// <summary>
        /// This returns a string that has the QA install information
        /// </summary>
        /// <param name="bOffice2007Installed">is 2007 installed</param>
        /// <param name="bOffice2010Installed">is 2010 installed</param>
        /// <returns></returns>
        private static string loadOfficeInformation_v1_0(bool bOffice2007Installed, bool bOffice2010Installed) {
            // this version does not support version 1.0 data
            return "Loading of Add-in status from this version is not supported";
        }

        /// <summary>
        /// This method searched all the user folders from users to find the information
        /// indicating which office add-ins have been loaded and cleans up the appropriate keys.
        /// </summary>
        public static void RemoveAddIns() {

            // first clean up version 1.0
            cleanUpVersion1_0();

            // open base for user keys
            RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry32);
            // HKEY_USERS only lists hives that are currently loaded, so profiles of users who are
            // not logged on are not touched.
            if (usersKey != null) {
                // enumerate the sub keys
                string[] userIdentifiers = usersKey.GetSubKeyNames();
                // The name array outlives the key, so the key can be closed before the loop. Each
                // user is reopened in cleanUpForUserIdentifier.
                usersKey.Close();

                // loop the user keys
                foreach (string userIdentifier in userIdentifiers) {
                    // Entries without an Office branch, such as the _Classes hives, are skipped
                    // there because their Office key does not open.
                    cleanUpForUserIdentifier(userIdentifier);
                }
            }
        }

        /// <summary>
        /// This takes care of the registry entries made by version 1.0 of VelleVio.  These entries
        /// are entirely different and must be cleansed separately from the more recent version's entries.
        /// </summary>
        private static void cleanUpVersion1_0() {
            // Each of these opens its own base key and only deletes keys it finds, so none depends
            // on another having run.
            cleanUpOffice2007_Version1_0();
            cleanUpOffice2010_32_Version1_0();
            cleanUpOffice2010_64_Version1_0();
        }

        /// <summary>
        /// This method removes add-ins when the registry entries are found in a users folder.
        /// It removes the key for each instance where an add-in was loaded.
        /// </summary>
        /// <param name="userIdentifier">user identified from HKEY_USERS</param>
        private static void cleanUpForUserIdentifier(string userIdentifier) {

            // open the hive
            RegistryKey hiveKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Default);

            if (hiveKey != null) {
                // build key path
                string keyPath = string.Format("{0}\\Software\\Microsoft\\Office", userIdentifier);
                // Relative to HKEY_USERS, e.g. "<sid>\Software\Microsoft\Office".
                RegistryKey officeKey = hiveKey.OpenSubKey(keyPath);

                // Addins is opened writable because the delete is issued on it. The add-in key
                // itself is opened read-only just to test that it exists.
                if (officeKey != null) {
                    // open each component's key
                    // Excel
                    RegistryKey component = officeKey.OpenSubKey("Excel\\Addins", true);
                    if (component != null) {
                        RegistryKey addinKey = component.OpenSubKey("VelleVio-Excel-All");
                        if (addinKey != null) {
                            // Closed before deletion. DeleteSubKey(name) throws when the key is
                            // missing, hence the test, and also when the key still has subkeys.
                            addinKey.Close();
                            component.DeleteSubKey("VelleVio-Excel-All");
                        }
                        component.Close();
                    }

                    // PPT
                    component = officeKey.OpenSubKey("PowerPoint\\Addins", true);
                    if (component != null) {
                        RegistryKey addinKey = component.OpenSubKey("VelleVio-PowerPoint-All");
                        if (addinKey != null) {
                            addinKey.Close();
                            component.DeleteSubKey("VelleVio-PowerPoint-All");
                        }
                        component.Close();
                    }

                    // Word
                    component = officeKey.OpenSubKey("Word\\Addins", true);
                    if (component != null) {
                        RegistryKey addinKey = component.OpenSubKey("VelleVio-Word-All");
                        if (addinKey != null) {
                            addinKey.Close();
                            component.DeleteSubKey("VelleVio-Word-All");
                        }
                        component.Close();
                    }
                }
            }
        }

        /// <summary>
        /// This method removes HKLM(32bit)/Software/Microsoft/Office/12.0/User Settings/TestPropagation
        /// </summary>
        private static void cleanUpOffice2007_Version1_0() {
            // open the hive for the local machine
            RegistryKey hiveKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            if (hiveKey != null) {
                // build key path
                RegistryKey testPropKey = hiveKey.OpenSubKey("Software\\Microsoft\\Office\\12.0\\User Settings\\TestPropagation", true);

                // Opened writable above because the deletes run on this key. When it is missing,
                // both the Create and Delete branches are skipped.
                if (testPropKey != null) {
                    // create
                    bool deleted = false;
                    // Each delete has its own try because throwOnMissing is true, so one absent
                    // add-in does not stop the others. The deleted flag records whether any one
                    // succeeded.
                    try {
                        // Only the leaf add-in key is removed. Its Software\Microsoft\Office\...
                        // parents stay until deleteEmptySubkeyTree prunes them.
                        testPropKey.DeleteSubKey("Create\\Software\\Microsoft\\Office\\Excel\\Addins\\VelleVio-Excel-All", true);
                        deleted = true;
                    } catch (Exception ex) { }
                    try {
                        testPropKey.DeleteSubKey("Create\\Software\\Microsoft\\Office\\PowerPoint\\Addins\\VelleVio-PowerPoint-All", true);
                        deleted = true;
                    } catch (Exception ex) { }
                    try {
                        testPropKey.DeleteSubKey("Create\\Software\\Microsoft\\Office\\Word\\Addins\\VelleVio-Word-All", true);
                        deleted = true;
                    } catch (Exception ex) { }
                    // Parents are pruned only after at least one add-in key in this branch was
                    // removed.
                    if (deleted) {
                        if (deleteEmptySubkeyTree("Create", testPropKey)) {
                            try {
                                testPropKey.DeleteSubKey("Create");
                            }
                            catch (Exception ex) { }
                        }
                    }

                    // delete
                    deleted = false;
                    // The Delete branch mirrors Create, with the same three add-in paths and the
                    // same pruning rule.
                    try {
                        testPropKey.DeleteSubKey("Delete\\Software\\Microsoft\\Office\\Excel\\Addins\\VelleVio-Excel-All", true);
                        deleted = true;
                    } catch (Exception ex) { }
                    try {
                        testPropKey.DeleteSubKey("Delete\\Software\\Microsoft\\Office\\PowerPoint\\Addins\\VelleVio-PowerPoint-All", true);
                        deleted = true;
                    } catch (Exception ex) { }
                    try {
                        testPropKey.DeleteSubKey("Delete\\Software\\Microsoft\\Office\\Word\\Addins\\VelleVio-Word-All", true);
                        deleted = true;
                    } catch (Exception ex) { }
                    if (deleted) {
                        if (deleteEmptySubkeyTree("Delete", testPropKey)) {
                            try {
                                testPropKey.DeleteSubKey("Delete");
                            }
                            catch (Exception ex) { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method cleans up the registry if the entered subkey has sub keys that only reference empty keys
        /// </summary>
        /// <param name="subkey">the key you want to remove (subkey of testPropKey)</param>
        /// <param name="testPropKey">the parent key (or a few levels down the product subkeys are)</param>
        /// <returns>true if the hive is empty</returns>
        private static bool deleteEmptySubkeyTree(string subkey, RegistryKey testPropKey) {
            // Walks subkey\Software\Microsoft\Office\{Excel,PowerPoint,Word}\Addins and removes
            // each level bottom-up once it has no subkeys. Only subkeys are counted, so a key
            // holding values but no subkeys counts as empty and is deleted along with its values.
            int subKeyCount = 0;
            RegistryKey key = testPropKey.OpenSubKey(subkey, true);
            if (key != null) {
                RegistryKey softwareKey = key.OpenSubKey("Software", true);
                if (softwareKey != null) {
                    RegistryKey microsoftKey = softwareKey.OpenSubKey("Microsoft", true);
                    if (microsoftKey != null) {
                        RegistryKey officeKey = microsoftKey.OpenSubKey("Office", true);
                        if (officeKey != null) {
                            // Only the three products in AddinKeys are pruned. Any other product
                            // key under Office keeps Office and every level above it.
                            foreach (string productKey in AddinKeys) {
                                RegistryKey product = officeKey.OpenSubKey(productKey, true);
                                if (product != null) {
                                    // check for addins
                                    RegistryKey addinsKey = product.OpenSubKey("Addins", true);
                                    if (addinsKey != null) {
                                        // remove if valid
                                        subKeyCount = addinsKey.SubKeyCount;
                                        addinsKey.Close();
                                        if (subKeyCount == 0) {
                                            product.DeleteSubKey("Addins");
                                        }
                                    }

                                    // remove the product's key if empty
                                    subKeyCount = product.SubKeyCount;
                                    product.Close();
                                    if (subKeyCount == 0) {
                                        officeKey.DeleteSubKey(productKey);
                                    }
                                }
                            }

                            // remove the office key if empty
                            subKeyCount = officeKey.SubKeyCount;
                            officeKey.Close();
                            if (subKeyCount == 0) {
                                microsoftKey.DeleteSubKey("Office");
                            }
                        }

                        // remove the Microsoft Key if empty
                        subKeyCount = microsoftKey.SubKeyCount;
                        microsoftKey.Close();
                        if (subKeyCount == 0) {
                            softwareKey.DeleteSubKey("Microsoft");
                        }
                    }

                    // remove the software key if empty
                    subKeyCount = softwareKey.SubKeyCount;
                    softwareKey.Close();
                    if (subKeyCount == 0) {
                        key.DeleteSubKey("Software");
                    }
                }

                // remove the subkey is empty
                subKeyCount = key.SubKeyCount;
                key.Close();
                if (subKeyCount == 0) {
                    testPropKey.DeleteSubKey(subkey);
                }
            }

            // remove the entire key set if empty
            return (testPropKey.SubKeyCount == 0);
        }

        /// <summary>
        /// This method removes the add-in keys under HKLM(32bit)/Software/Microsoft/Office
        /// </summary>
        private static void cleanUpOffice2010_32_Version1_0() {
            // open the hive for the local machine
            RegistryKey hiveKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            // 32-bit view; on 64-bit Windows this is the WOW6432Node branch.
            if (hiveKey != null) {
                cleanUpOffice2010(hiveKey);
            }
        }

        /// <summary>
        /// This method removes the add-in keys under HKLM(64bit)/Software/Microsoft/Office
        /// </summary>
        private static void cleanUpOffice2010_64_Version1_0() {
            // open the hive for the local machine
            RegistryKey hiveKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // On 32-bit Windows the 64-bit view falls back to the 32-bit one, so this pass
            // revisits keys already cleaned and finds nothing.
            if (hiveKey != null) {
                cleanUpOffice2010(hiveKey);
            }
        }

        /// <summary>
        /// Removes machine-wide add-in keys under Software\Microsoft\Office in whichever view
        /// baseKey was opened with.
        /// </summary>
        private static void cleanUpOffice2010(RegistryKey baseKey) {
            // build key path
            RegistryKey officeKey = baseKey.OpenSubKey("Software\\Microsoft\\Office");

            // officeKey is null when Software\Microsoft\Office is missing, and the callee checks
            // for that. It is opened read-only since the writes go through the writable Addins
            // keys.
            cleanUpAddinsFromOfficeBaseKey(officeKey);
        }

        /// <summary>
        /// This method removes add-in sub keys if they exist
        /// </summary>
        /// <param name="officeBaseKey">base key in the hierarchy that contains the Excel, PowerPoint, Word keys</param>
        private static void cleanUpAddinsFromOfficeBaseKey(RegistryKey officeBaseKey) {
            // Same per-product steps as cleanUpForUserIdentifier, applied to one Office base key.
            // Products without an Addins key are skipped.
            if (officeBaseKey != null) {
                // open each component's key
                // Excel
                RegistryKey component = officeBaseKey.OpenSubKey("Excel\\Addins", true);
                if (component != null) {
                    RegistryKey addinKey = component.OpenSubKey("VelleVio-Excel-All");
                    if (addinKey != null) {
                        addinKey.Close();
                        component.DeleteSubKey("VelleVio-Excel-All");
                    }
                    component.Close();
                }

                // PPT
                component = officeBaseKey.OpenSubKey("PowerPoint\\Addins", true);
                if (component != null) {
                    RegistryKey addinKey = component.OpenSubKey("VelleVio-PowerPoint-All");
                    if (addinKey != null) {
                        addinKey.Close();
                        component.DeleteSubKey("VelleVio-PowerPoint-All");
                    }
                    component.Close();
                }

                // Word
                component = officeBaseKey.OpenSubKey("Word\\Addins", true);
                if (component != null) {
                    RegistryKey addinKey = component.OpenSubKey("VelleVio-Word-All");
                    if (addinKey != null) {
                        addinKey.Close();
                        component.DeleteSubKey("VelleVio-Word-All");
                    }
                    component.Close();
                }
            }
        }

        #region 32-bit/64-bit Office detection

        /// <summary>
        /// 2007 Product Found
        /// </summary>
        /// <returns>Returns <b>true</b> if a 2007 product is found</returns>
        private static bool IsOffice2007Installed() {
            // in native 2007 add-in scenario, this will tell if a 32-bit product if installed
            return IsComponentInstalled(Office2007);
        }

        /// <summary>
        /// 2010 Product Found
        /// </summary>
        /// <returns>Returns <b>true</b> if a 2010 product is found</returns>
        private static bool IsOffice2010Installed() {
            // in native 2010 add-in scenario, this will tell if a 32-bit product if installed
            return IsComponentInstalled(Office2010);
        }

        /// <summary>
        /// 2013 Product Found
        /// </summary>
        /// <returns>Returns <b>true</b> if a 2013 product is found (32bit or 64bit)</returns>
        private static bool IsOffice2013Installed() {
            return IsComponentInstalled(Office2013);
        }

        /// <summary>
        /// Determines install state of a named product/component
        /// </summary>
        /// <param name="component">SKU identifier of product/component (ie: {234GDLKJ-345G-...})</param>
        /// <returns>Returns <b>true</b> if the component/product is installed, <b>false</b> otherwise</returns>
        private static bool IsComponentInstalled(string component) {
            // Capacity and len agree at 1024 characters. The located path written into strB is not
            // used; only the returned state matters.
            StringBuilder strB = new StringBuilder(1024);
            int len = 1024;
            // Any state other than 3, such as absent, advertised or unknown, reports not
            // installed.
            uint cbPathLength = MsiLocateComponent(component, strB, ref len);

            // 3 = installed locally
            return (cbPathLength == 3);
        }
        #endregion
    }
}
