/*
 * Works out which of four Windows client releases is running. Each check takes the major and minor
 * version from Environment.OSVersion. Apart from plain 5.1 for XP, a match also needs the
 * workstation product type from a native GetVersionEx call, so a server release with the same
 * numbers fails. GetWindowsVersionString tries the checks in turn and returns the matching name.
 */
using System;
using System.Runtime.InteropServices;

namespace DraveZo
{
   public class OSUtilities : IOSUtilities
   {
      /// <summary>
      /// This is the wProductType value that the checks below accept as a client edition.
      /// </summary>
      public const int VER_NT_WORKSTATION = 1;

      public const string OS_XP = "Windows XP";
      public const string OS_VISTA = "Windows Vista";
      public const string OS_WIN7 = "Windows 7";
      public const string OS_WIN8 = "Windows 8";

      public bool IsWinXP()
      {
         return IsWindowsXP();
      }

      public bool IsWinVista()
      {
         return IsWindowsVista();
      }

      public bool IsWin7()
      {
         return IsWindows7();
      }

      public bool IsWin8()
      {
         return IsWindows8();
      }

      public string GetWinVersionString()
      {
         return GetWindowsVersionString();
      }

      public static bool IsWindowsXP()
      {
         // XP is 5.1
         OperatingSystem os = Environment.OSVersion;
         bool ok = (os.Platform == PlatformID.Win32NT) && (os.Version.Major == 5) && (os.Version.Minor == 1);
         if (!ok)
         {  // Or if 64-bit XP (which is 5.2 / workstation)
            NativeInteropMethods.OSVERSIONINFOEX osVersionInfo = new NativeInteropMethods.OSVERSIONINFOEX();
            // GetVersionEx expects this size field to be set to the marshalled struct size before
            // the call.
            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeInteropMethods.OSVERSIONINFOEX));
            // If the native call fails, ok stays false and the method returns false.
            if (NativeInteropMethods.GetVersionEx(ref osVersionInfo))
            {
               ok = (os.Version.Major == 5) && (os.Version.Minor == 2) && (osVersionInfo.wProductType == VER_NT_WORKSTATION);
            }
         }

         return ok;
      }

      public static bool IsWindowsVista()
      {
         // Vista is 6.0 / workstation
         OperatingSystem os = Environment.OSVersion;
         NativeInteropMethods.OSVERSIONINFOEX osVersionInfo = new NativeInteropMethods.OSVERSIONINFOEX();
         osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeInteropMethods.OSVERSIONINFOEX));
         // && short-circuits, so a failed GetVersionEx returns false before wProductType is read.
         // The version numbers come from Environment.OSVersion, not from the struct.
         return (NativeInteropMethods.GetVersionEx(ref osVersionInfo) &&
                 (os.Version.Major == 6) && (os.Version.Minor == 0) && (osVersionInfo.wProductType == VER_NT_WORKSTATION));
      }

      public static bool IsWindows7()
      {
         // Windows 7 is 6.1 / workstation
         OperatingSystem os = Environment.OSVersion;
         NativeInteropMethods.OSVERSIONINFOEX osVersionInfo = new NativeInteropMethods.OSVERSIONINFOEX();
         osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeInteropMethods.OSVERSIONINFOEX));
         return (NativeInteropMethods.GetVersionEx(ref osVersionInfo) &&
                 (os.Version.Major == 6) && (os.Version.Minor == 1) && (osVersionInfo.wProductType == VER_NT_WORKSTATION));
      }

      public static bool IsWindows8()
      {
         // Windows 8 is 6.2 / workstation
         OperatingSystem os = Environment.OSVersion;
         NativeInteropMethods.OSVERSIONINFOEX osVersionInfo = new NativeInteropMethods.OSVERSIONINFOEX();
         osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeInteropMethods.OSVERSIONINFOEX));
         return (NativeInteropMethods.GetVersionEx(ref osVersionInfo) &&
                 (os.Version.Major == 6) && (os.Version.Minor == 2) && (osVersionInfo.wProductType == VER_NT_WORKSTATION));
      }

      public static string GetWindowsVersionString()
      {
         // The checks test disjoint version numbers, so at most one can match. Anything else, such
         // as 6.3, falls through to an empty string.
         if (IsWindowsXP())
            return OS_XP;
         if (IsWindowsVista())
            return OS_VISTA;
         if (IsWindows7())
            return OS_WIN7;
         if (IsWindows8())
            return OS_WIN8;

         return string.Empty;
      }
   }
}
