using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Globalization;

namespace VelleVio.PPTToolbar
{

    /// <summary>
    /// LocalizationUtils - interface to the Localization wrapper DLL
    /// </summary>
    public class LocalizationUtils
    {
        #region Constants
        private const string LocalizationDllName = "TORNERENWrapper-vc100-mt.dll";
        private const string LANGUAGE_REG_KEY = "Software\\SMART Technologies\\Language Setup\\VelleVio";
        private const string PRODUCT_NAME = "VelleVio";
        private const string VELLEVIO_STRINGS_FILENAME = "VelleVio";
        private const string LANGUAGES_FOLDER = "LanguagesFolder";
        #endregion

        #region DllImports (Don't touch these directly.)
        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InitializeWrapper", CharSet = CharSet.Auto)]
        static extern void InitializeWrapper(string productId, string stringsFileName, string localeOverride = "");

        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetTranslatedStringWrapper", CharSet = CharSet.Auto)]
        static extern void GetTranslatedStringWrapper(string key, StringBuilder translatedString, string comment = "");

        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "IsRightToLeftWrapper", CharSet = CharSet.Auto)]
        static extern bool IsRightToLeftWrapper();

        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetLocaleCodeWrapper", CharSet = CharSet.Auto)]
        static extern void GetLocaleCodeWrapper(StringBuilder sb);

        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "UninitializeLocalizationWrapper", CharSet = CharSet.Auto)]
        static extern void UninitializeLocalizationWrapper();
        #endregion

        #region Public Members
        /// <summary>
        /// Singleton instance pointer
        /// </summary>
        private static LocalizationUtils _instance = null;

        private bool bLocalizationDLLAvailable = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor - private because class is singleton.
        /// </summary>
        private LocalizationUtils()
        {
            if (IntPtr.Size < 8)
            {
                try
                {
                    InitializeWrapper(PRODUCT_NAME, VELLEVIO_STRINGS_FILENAME);
                }
                catch (Exception)
                {
                    bLocalizationDLLAvailable = false;
                }
            }
            SetLanguage();
            if (IntPtr.Size == 8)
            {
                bLocalizationDLLAvailable = false;
                loadStrings();
            }
        }

        /// <summary>
        /// Destructor - uninitializes wrapper
        /// </summary>
        ~LocalizationUtils()
        {
#if !DISABLE_LOCALIZATION
            if (bLocalizationDLLAvailable)
            {
                try
                {
                    UninitializeLocalizationWrapper();
                }
                catch (Exception)
                {

                }
            }
#endif // !DISABLE_LOCALIZATION
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Gets the interface instance
        /// </summary>
        /// <returns>The interface instance pointer</returns>
        public static LocalizationUtils GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LocalizationUtils();
            }
            return _instance;
        }
        #endregion

        #region Public methods

        #region Public member functions
        /// <summary>
        /// Returns the translated string of source.
        /// </summary>
        /// <param name="source">The string to translate.</param>
        /// <param name="comment">The context of this string to give the translation team.</param>
        /// <returns>The translated string according the the user's language setting.
        /// If string is not found or an error occurs, source is returned.</returns>
        public string GetTranslatedString(string source, string comment = "")
        {
#if !DISABLE_LOCALIZATION
            if (bLocalizationDLLAvailable)
            {
                try
                {
                    StringBuilder sb = new StringBuilder(1024);
                    GetTranslatedStringWrapper(source, sb, comment);
                    return sb.ToString();
                }
                catch (Exception)
                {
                    // Do nothing - fall through
                }
            }
            if (IntPtr.Size == 8 && m_strings.ContainsKey(source))
            {
                return m_strings[source];
            }
#endif // !DISABLE_LOCALIZATION
            return source;
        }

        /// <summary>
        /// Checks if the language is right to left
        /// </summary>
        /// <returns>True if RTL</returns>
        public bool CheckLangRtoL()
        {
#if !DISABLE_LOCALIZATION
            if (bLocalizationDLLAvailable)
            {
                try
                {
                    if (IsRightToLeftWrapper())
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // Do nothing - fall through
                }
            }
#endif // !DISABLE_LOCALIZATION
            if (IntPtr.Size == 8)
            {
                if (GetISO_2Letter() == "ar" || GetISO_2Letter() == "he" || GetISO_2Letter() == "ur")
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns the language id
        /// </summary>
        /// <returns>The numerical language ID</returns>
        public int GetLanguageId()
        {
            return cultureInfo.LCID;
        }

        /// <summary>
        /// Returns the language string
        /// </summary>
        /// <returns>The two letter ISO format string of the language</returns>
        public string GetISO_2Letter()
        {
            return cultureInfo.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Returns the ISO language name. It could be 2 letter or a 2-letter/2-letter format (separated by the -
        /// nation).
        /// </summary>
        /// <returns>The ISO language shortname</returns>
        public string GetISO()
        {
            return cultureInfo.ToString();
        }

        /// <summary>
        /// Returns a locale code string like "en_US".
        /// </summary>
        /// <returns>The locale code, or null if it cannot be determined</returns>
        public string GetLocale()
        {
            // Only the 32-bit native code has the ability to get the locale, so we pass this function call
            // over to the wrapper.
#if !DISABLE_LOCALIZATION
            if (bLocalizationDLLAvailable)
            {
                try
                {
                    StringBuilder sb = new StringBuilder(10);
                    GetLocaleCodeWrapper(sb);
                    return sb.ToString();
                }
                catch (Exception)
                {
                    // Do nothing - fall through
                }
            }
#endif // !DISABLE_LOCALIZATION
            if (IntPtr.Size == 8)
            {
                return GetISO().Replace("-", "_");
            }
            return null;
        }
        #endregion
        #endregion

        #region Private methods
        /// <summary>
        /// Loads all of the strings from disk
        /// </summary>
        /// <returns>True if success</returns>
        private bool loadStrings()
        {
            string sLanguagesFolder = getLanguageFolder();
            if (sLanguagesFolder != null)
            {
                string[] stringFiles = Directory.GetFiles(sLanguagesFolder, "*.strings");
                if (stringFiles != null)
                {
                    foreach (string stringFile in stringFiles)
                    {
                        loadLanguages(stringFile);
                    }
                }
            }

            return m_strings.Count > 0;
        }

        /// <summary>
        /// Returns the path to the language folder for the current language
        /// </summary>
        /// <returns>Filename string</returns>
        private string getLanguageFolder()
        {
            string sLanguagesFolder = null;
            string sLanguageFolder = null;
            RegistryKey rkLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (rkLocalMachine != null)
            {
                RegistryKey rkLanguages = rkLocalMachine.OpenSubKey(LANGUAGE_REG_KEY);
                if (rkLanguages != null)
                {
                    Object objLanguagesFolder = rkLanguages.GetValue(LANGUAGES_FOLDER);
                    if (objLanguagesFolder != null)
                    {
                        sLanguagesFolder = objLanguagesFolder as string;
                    }
                }
            }
            if (sLanguagesFolder != null)
            {
                string sLanguageName = GetISO();
                if (sLanguageName == "ca-ES")
                {
                    sLanguageName = "va";
                }
                sLanguageName = sLanguageName.Replace('-', '_');
                sLanguageFolder = Path.Combine(sLanguagesFolder, sLanguageName);
                if (!Directory.Exists(sLanguageFolder))
                {
                    sLanguageFolder = Path.Combine(sLanguagesFolder, GetISO_2Letter());
                    if (!Directory.Exists(sLanguageFolder))
                    {
                        sLanguageFolder = null;
                    }
                }
            }
            return sLanguageFolder;
        }

        /// <summary>
        /// Loads all of the strings from file into the m_strings dictionary
        /// </summary>
        /// <param name="filename">Path of the strings file</param>
        private void loadLanguages(string filename)
        {
            string pattern = "^\"(.*)\"=\"(.*)\";$";

            Regex r = new Regex(pattern);

            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    string curLine = null;

                    while ((curLine = sr.ReadLine()) != null)
                    {
                        Match m = r.Match(curLine);
                        if (m.Success)
                        {
                            string sKey = m.Groups[1].Value;
                            sKey = sKey.Replace("\\n", "\n");
                            string sValue = m.Groups[2].Value;
                            sValue = sValue.Replace("\\n", "\n");
                            if (!m_strings.ContainsKey(sKey))
                            {
                                m_strings[sKey] = sValue;
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sets the language
        /// </summary>
        private void SetLanguage()
        {
            RegistryKey languageKey = Registry.CurrentUser.CreateSubKey(LANGUAGE_REG_KEY);
            int languageId = 1033;
            try
            {
                object objLanguageId = languageKey.GetValue("LanguageId");
                if (objLanguageId != null)
                {
                    languageId = (int)objLanguageId;
                }
            }
            catch (Exception)
            {
                languageId = 1033;
            }

            if (languageId == 16442)
            {
                cultureInfo = new System.Globalization.CultureInfo(1027);
            }
            else
            {
                cultureInfo = new System.Globalization.CultureInfo(languageId);
            }
        }

        #region Members
        /// <summary>
        /// Dictionary of translated strings
        /// </summary>
        static Dictionary<string, string> m_strings = new Dictionary<string,string>();
        /// <summary>
        /// Current culture information
        /// </summary>
        private System.Globalization.CultureInfo cultureInfo;
        #endregion // Members

        #endregion // Private methods

    }
}
