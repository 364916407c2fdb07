/*
 * Adds a fallback for assemblies the runtime cannot find. Once Init has hooked the current
 * AppDomain's AssemblyResolve event, each failed load is turned into a file name and loaded from
 * the VelleVio install folder returned by TellaLin. Any failure yields null, which leaves the load
 * failed just as the runtime had it.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;

namespace DraveZo
{
    /// <summary>
    /// Utility class for loading external managed code libraries (e.g. Microsoft.Office.Interact.PowerPoint.dll
    /// or libUsageTracking.dll)
    /// </summary>
    public class LoaderUtils
    {
        public static void Init()
        {
            // Each call adds another subscription, so calling Init twice makes the handler run
            // twice per failed load.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // Skips names containing "resources", such as satellite resource assemblies.
                if (string.IsNullOrEmpty(args.Name) || args.Name.Contains("resources"))
                    return null;

                string finalAssemblyName = null;

                // A full name like "libUsageTracking, Culture=neutral" becomes
                // "libUsageTracking.dll"; a name without a comma is used unchanged, with no
                // extension added.
                int commaIndex = args.Name.IndexOf(",");
                if (commaIndex != -1)
                {
                    finalAssemblyName = args.Name.Substring(0, commaIndex);
                    finalAssemblyName += ".dll";
                }
                else
                {
                    finalAssemblyName = args.Name;
                }

                if (string.IsNullOrWhiteSpace(finalAssemblyName))
                    return null;

                switch (finalAssemblyName)
                {
                    case "libUsageTracking.dll":
                        {
                            // IntPtr.Size is 8 in a 64-bit process, where this assembly is left
                            // unresolved.
                            if (IntPtr.Size >= 8)
                                return null; // 64 bit OS doesn't need to resolve libUsageTracking.dll
                        }
                        break;
                }

                return LoadFromAssemblyName(finalAssemblyName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Assembly LoadFromAssemblyName(string assemblyName)
        {
            try
            {
                string VelleVioLocation = TellaLin.GetVelleVioInstallLocation();
                string pathToAssembly = Path.Combine(VelleVioLocation, assemblyName);
                Assembly assemblyLoaded = Assembly.LoadFile(pathToAssembly);
                return assemblyLoaded;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
