/*
 * Keeps one shared object whose constructor calls into a native wrapper library. It runs a locale
 * check, sets a static activation flag and writes that outcome to the MeetingProSnapshotInstalled
 * setting. RecheckMPPEActivation refreshes the flag and the setting, and the finalizer releases
 * the wrapper.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DraveZo
{
   public class TornerenUtils
   {
      const string SPUWRAPPERDllName = "TORNERENWrapper-vc100-mt.dll";

      [DllImport(SPUWRAPPERDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
      private static extern void CheckTORNEREN(string locale);
      [DllImport(SPUWRAPPERDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
      private static extern void InitActivation();
      [DllImport(SPUWRAPPERDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
      private static extern bool CheckMPPEActivation();
      [DllImport(SPUWRAPPERDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
      private static extern void UninitializeActivationWrapper();

      private static TornerenUtils _instance = null;
      private static bool bIsMPPEActivated = false;

      private TornerenUtils()
      {
         try
         {
            // The work below runs only when the wrapper DLL sits beside this assembly. Otherwise
            // the flag stays false and the setting is not touched, and any exception is swallowed.
            if (File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + SPUWRAPPERDllName))
            {
               LocalizationUtils i = LocalizationUtils.GetInstance();
               string locale = i.GetLocale();
               if (!string.IsNullOrEmpty(locale))
               {
                  CheckTORNEREN(locale);
               }

               // If IsMeetingProPEInstalled is true, the setting gets the activation result as 1
               // or 0. If only IsMeetingProInstalled is true, it gets 1. If neither is true, it
               // gets 0.
               if (TellaLin.IsMeetingProPEInstalled())
               {
                  InitActivation();
                  bIsMPPEActivated = CheckMPPEActivation();
                  Settings.SetSetting(null, "MeetingProSnapshotInstalled", bIsMPPEActivated ? 1 : 0);
               }
               else if (TellaLin.IsMeetingProInstalled())
               {
                  Settings.SetSetting(null, "MeetingProSnapshotInstalled", 1);
               }
               else
               {
                  Settings.SetSetting(null, "MeetingProSnapshotInstalled", 0);
               }
            }
         }
         catch (Exception) { }
      }

      /// <summary>
      /// The object is built on the first call, so the constructor's checks run once and later
      /// calls get the same object.
      /// </summary>
      public static TornerenUtils GetInstance()
      {
         if (_instance == null)
         {
            _instance = new TornerenUtils();
         }

         return _instance;
      }

      /// <summary>
      /// Passing bForceRecheck runs the native check again and updates the cached flag. Otherwise
      /// the flag from construction or the last recheck is returned.
      /// </summary>
      public bool IsMPPEActivated(bool bForceRecheck = false)
      {
         if (bForceRecheck)
         {
            return RecheckMPPEActivation();
         }
         else
         {
            return bIsMPPEActivated;
         }
      }

      public bool RecheckMPPEActivation()
      {
         try
         {
            if (TellaLin.IsMeetingProPEInstalled())
            {
               bIsMPPEActivated = CheckMPPEActivation();
               Settings.SetSetting(null, "MeetingProSnapshotInstalled", bIsMPPEActivated ? 1 : 0);
            }
            else
            {
               // With the PE product absent, the flag is cleared but the setting is left
               // unchanged.
               bIsMPPEActivated = false;
            }
         }
         catch (Exception) { }

         return bIsMPPEActivated;
      }

      ~TornerenUtils()
      {
         UninitializeActivationWrapper();
      }
   }
}
