/*
 * Builds an ordered list of overlay prototypes and uses it to pick an overlay for a given window.
 * The constructor collects candidate directories: the "Overlays" folder beside the application,
 * then string entries read under the local machine hive and then the current user hive. It loads
 * every exported IOverlay type from the DLLs found there. Plugins are loaded before the built-in
 * overlays are appended, so the version checks only compare plugins with each other.
 * CreateOverlayForWindow returns the first non-null overlay in list order, which is why
 * SMARTDefaultOverlay is added last as the fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

using DraveZo;
using VelleVioOverlayBase;
using LorlaLia;
using PrinoVia;
using BrabeVan;
using MelvoLio;
using ObtaDor;

namespace VelleVio
{
    class OverlayController
    {
        /// <summary>
        /// Setting name read under the Fabrikam Ink key in both the machine and user hives.
        /// </summary>
        static private string _subKeyLocation = "OverlayLocations";

        static private string[] _subkeyLocations = {
            "Software",
            "Fabrikam Software",
            "Fabrikam Ink",
            "OverlayLocations",
        };
        
        /// <summary>
        /// Created once in the constructor and passed to every CreateOverlay call.
        /// </summary>
        readonly private IWindowTracker _windowTracker;
        readonly private IRegistry _windowsRegistry;
        /// <summary>
        /// List order is the search order used by CreateOverlayForWindow.
        /// </summary>
        private List<IOverlay> _availableOverlays = new List<IOverlay>();

        internal OverlayController(IRegistry windowsRegistry)
        {
            _windowsRegistry = windowsRegistry;

            IList<String> possibleOverlayLocations = new List<String>();
            // Added first, so overlays in the application folder are loaded before any
            // registry-listed location.
            AddLocation(possibleOverlayLocations, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Overlays"));

            // Process Machine Overlay Locations
            foreach (Object item in (List<Object>)_windowsRegistry.GetSettings(
                                                RegistryHive.LocalMachine,
                                                "Software\\Fabrikam Software\\Fabrikam Ink",
                                                _subKeyLocation ))
            {
                // Entries that are not strings are skipped. AddLocation also drops any path
                // already listed or not present on disk.
                if (item is String)
                {
                    AddLocation(possibleOverlayLocations, item as String);
                }
            }

            // Process User Overlay Locations
            foreach (Object item in (List<Object>)_windowsRegistry.GetSettings(
                                                RegistryHive.CurrentUser,
                                                "Software\\Fabrikam Software\\Fabrikam Ink",
                                                _subKeyLocation))
            {
                if (item is String)
                {
                    AddLocation(possibleOverlayLocations, item as String);
                }
            }

            // Gather possible overlays
            foreach(String location in possibleOverlayLocations)
            {
                // Plugins are loaded here, before any built-in overlay is in the list.
                LoadOverlaysFromLocation(location);
            }

            _windowTracker = new WindowTracker(new NativeInterop());

            // Built-in overlays

            // The null overlay is added explicitly, as it cannot be
            // instantiated through a specific overlay helper.
            _availableOverlays.Add(new NullOverlay());

            _availableOverlays.Add(new LyncWBOverlay());
            _availableOverlays.Add(new OfficeOverlay());
            _availableOverlays.Add(new BrowserOverlay());
            _availableOverlays.Add(new VideoOverlay());
            _availableOverlays.Add(new GoogleEarthOverlay());

            // Leave the default overlay at the end of the list as a fallback.
            _availableOverlays.Add(new SMARTDefaultOverlay());
        }

        /// <summary>
        /// Contains uses exact, case-sensitive string equality, so "C:\A" and "c:\a\" count as two
        /// locations.
        /// </summary>
        private static void AddLocation(IList<String> locations, String location)
        {
            if (!locations.Contains(location) && Directory.Exists(location))
            {
                locations.Add(location);
            }
        }

        private void LoadOverlaysFromLocation(String location)
        {
            string[] files = null;
            
            try
            {
                // Searches subfolders too. If the search throws, the exception is logged, files
                // stays null and this location contributes nothing.
                files = System.IO.Directory.GetFiles( location, "*.dll", System.IO.SearchOption.AllDirectories);

            }
            catch (Exception e)
            {
                Logger.LogException("OverlayController:LoadOverlaysFromLocation:GetFiles", e);
            }

            if (files != null)
            {
                foreach (string fileName in files)
                {
                    // The base assembly is excluded by an exact, case-sensitive file-name match.
                    if (!System.IO.Path.GetFileName(fileName).Equals("VelleVioOverlayBase.dll"))
                    {
                        try
                        {
                            // Any exception from loading, type inspection or construction is
                            // caught below. It abandons the remaining types of this file, and the
                            // next file is still processed.
                            Assembly assembly = Assembly.LoadFile(fileName);

                            foreach (Type type in assembly.GetExportedTypes())
                            {
                                if ((type.GetInterface("VelleVioOverlayBase.IOverlay") != null))
                                {

                                    // Create an instance of this overlay
                                    ConstructorInfo constructor = type.GetConstructor(new Type[] { });
                                    // A type with no public parameterless constructor leaves
                                    // constructor null, so Invoke throws and the catch below ends
                                    // this assembly.
                                    IOverlay overlay = (IOverlay)constructor.Invoke(new Object[] { });

                                    if (overlay != null)
                                    {
                                        // We have a couple of options at this point. 
                                        // - if the new overlay is older than any installed ones of the same name -> ignore it
                                        // - if the new overlay is newer than an installed one -> remove the old one & install this
                                        // - if this overlay doesn't exist in the available list -> add it

                                        bool ignoreOverlay = false;
                                        List<IOverlay> overlaysToRemove = new List<IOverlay>();

                                        // Collects every entry the new overlay is newer than. The
                                        // loop stops at the first entry that is newer than the new
                                        // overlay, and anything already collected is still removed
                                        // below even though the new overlay is then ignored.
                                        foreach (IOverlay availableOverlay in _availableOverlays)
                                        {
                                            if ( overlay.GetOverlayInfo().IsNewerThan(availableOverlay.GetOverlayInfo())) 
                                            {
                                                overlaysToRemove.Add(availableOverlay);
                                            }
                                            else if (availableOverlay.GetOverlayInfo().IsNewerThan(overlay.GetOverlayInfo()))
                                            {
                                                ignoreOverlay = true;
                                                break;
                                            }
                                        }

                                        // Removal happens after the loop because changing
                                        // _availableOverlays during its enumeration would throw.
                                        foreach (IOverlay overlayToRemove in overlaysToRemove)
                                        {
                                            _availableOverlays.Remove(overlayToRemove);
                                        }

                                        if (!ignoreOverlay)
                                        {
                                            _availableOverlays.Add(overlay);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogException("OverlayController:LoadOverlaysFromLocation", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the prototypes in list order and returns the first overlay a prototype creates for
        /// the window's process. With excludeNullOverlay set, NullOverlay prototypes are skipped,
        /// so the search falls through to the later overlays.
        /// </summary>
        internal IOverlay CreateOverlayForWindow(IOverlayHelper helper, IntPtr hWnd, Boolean excludeNullOverlay)
        {
            IOverlay overlay = null;

            ProcessInfo processInfo = new ProcessInfo(hWnd);

            if (processInfo != null)
            {
                foreach (IOverlay availableOverlay in this._availableOverlays)
                {
                    if (!excludeNullOverlay || !(availableOverlay is NullOverlay))
                    {
                        overlay = availableOverlay.CreateOverlay(helper, processInfo, _windowTracker);

                        if (overlay != null)
                        {
                            break;
                        }
                    }
                }
            }
            // Null when no prototype produced an overlay for this window.
            return overlay;
        }
    }
}
