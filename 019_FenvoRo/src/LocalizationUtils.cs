/*
 * Singleton that provides translated strings and locale details. In a 32-bit process the
 * constructor starts the native wrapper DLL, and a failure to load or call it switches to
 * fallbacks. The culture comes from a LanguageId value under the current user's registry key. In a
 * 64-bit process the DLL is never used: strings are read from *.strings files in a language folder
 * found through the machine-wide registry. Each public getter picks the DLL, the loaded dictionary
 * or a plain fallback based on the availability flag and the process bitness.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;
using Microsoft.Win32;
using System.Text;
using System.Text.RegularExpressions;

namespace FenvoRo
{
    public class LocalizationUtils
    {
        #region Fields
        private const string LocalizationDllName = "TORNERENWrapper-vc100-mt.dll";
        private const string LANGUAGE_REG_KEY = @"Software\Example Vendor\Language Setup\VelleVio";
        private const string PRODUCT_NAME = "VelleVio";
        private const string VELLEVIO_STRINGS_FILENAME = "VelleVio";
        private const string LANGUAGES_FOLDER = "LanguagesFolder";

        /// <summary>
        /// Created lazily by GetInstance and never reset.
        /// </summary>
        private static LocalizationUtils _instance = null;
        bool bLocalizationDLLAvailable = true;
        CultureInfo cultureInfo;

        /// <summary>
        /// Static and filled only by loadLanguages; when a key appears more than once, the first
        /// value read is kept.
        /// </summary>
        static Dictionary<string, string> m_strings = new Dictionary<string, string>();
        #endregion

        #region DLL imported methods
        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern void InitializeWrapper(string productId, string stringsFileName, string localeOverride = "");

        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern void GetTranslatedStringWrapper(string key, StringBuilder translatedString, string comment = "");

        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern bool IsRightToLeftWrapper();

        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern void GetLocaleCodeWrapper(StringBuilder sb);

        [DllImport(LocalizationDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern void UninitializeLocalizationWrapper();
        #endregion

        #region Private methods
        /// <summary>
        /// SetLanguage must run before loadStrings, because getLanguageFolder builds folder names
        /// from cultureInfo.
        /// </summary>
        private LocalizationUtils()
        {
            if (IntPtr.Size < 8)
            {
                try
                {
                    // The DLL is only resolved when first called, so a missing DLL or entry point
                    // throws here and is caught below.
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
        /// The DLL is shut down only if it was started successfully; in 64-bit processes the flag
        /// is already false.
        /// </summary>
        ~LocalizationUtils()
        {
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
        }

        private void SetLanguage()
        {
            // CreateSubKey opens the key, creating it if needed, so regKey is not null on success.
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(LANGUAGE_REG_KEY);
            int language = 1033;
            try
            {
                object value = regKey.GetValue("LanguageId");
                if (null != value)
                {
                    // A value of another registry type makes this cast throw, and the catch then
                    // falls back to 1033 (en-US).
                    language = (int)value;
                }
            }
            catch (Exception)
            {
                language = 1033;
            }

            // This LCID is not passed straight to CultureInfo; it is replaced by 1027.
            if (16442 == language)
            {
                cultureInfo = new CultureInfo(1027); //1027: <LanguageName xml:lang="ca">Català</LanguageName>
            }
            else
            {
                cultureInfo = new CultureInfo(language);
            }
        }

        /// <summary>
        /// Returns null when no LanguagesFolder is registered or no matching subfolder exists. The
        /// 32-bit registry view means a 64-bit process reads the same key a 32-bit install wrote.
        /// </summary>
        private string getLanguageFolder()
        {
            string languagesFolder = null;

            //we need to check entries related to language change in registry.
            RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (null != hklm)
            {
                RegistryKey languageRegKey = hklm.OpenSubKey(LANGUAGE_REG_KEY);
                if (null != languageRegKey)
                {
                    object lFolder = languageRegKey.GetValue(LANGUAGES_FOLDER, null);
                    if (null != lFolder)
                    {
                        languagesFolder = lFolder as string;
                    }
                }
            }
            string language = null;

            if (null != languagesFolder)
            {
                language = GetISO();
                if (language == "ca-ES")
                {
                    language = "va"; //Catalan (Valencià): <Locale>va</Locale>
                }
                // For example, "fr-FR" becomes the folder "fr_FR"; if that is missing, "fr" is
                // tried. For "ca-ES" the first try is "va" and the fallback is "ca".
                language = language.Replace('-', '_');
                language = Path.Combine(languagesFolder, language);
                if (!Directory.Exists(language))
                {
                    language = Path.Combine(languagesFolder, GetISO_2Letter());
                    if (!Directory.Exists(language))
                    {
                        //directory with specific langauge name followed by language code does not exist.
                        language = null;
                    }
                }
            }
            return language;
        }

        /// <summary>
        /// Reads every *.strings file in the language folder and reports whether at least one entry
        /// was loaded.
        /// </summary>
        bool loadStrings()
        {
            string langFolder = this.getLanguageFolder();
            if (null != langFolder)
            {
                string[] strFiles = Directory.GetFiles(langFolder, "*.strings");
                if (null != strFiles)
                {
                    foreach (string file in strFiles)
                    {
                        loadLanguages(file);
                    }
                }
            }
            return m_strings.Count > 0;
        }

        void loadLanguages(string filename)
        {
            // A line matches only if it is exactly "key"="value"; with no extra spaces. The groups
            // are greedy, so "a"="b"="c"; yields the key a"="b and the value c.
            string regEx = @"^""(.*)""=""(.*)"";$";
            Regex regex = new Regex(regEx);
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        //discard binary code parts.(some lines)
                        Match match = regex.Match(line); 
                        if (match.Success)
                        {
                            string key = match.Groups[1].Value;
                            // Literal backslash-n sequences become real newlines in keys too, so
                            // callers must look up keys using actual newline characters.
                            key = key.Replace("\\n","\n");
                            string value = match.Groups[2].Value;
                            value = value.Replace("\\n", "\n");
                            if (!m_strings.ContainsKey(key))
                            {
                                m_strings[key] = value; 
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Public methods
        public static LocalizationUtils GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LocalizationUtils();
            }

            return _instance;
        }

        /// <summary>
        /// Without the DLL, a 32-bit process returns the source text unchanged; a 64-bit process
        /// returns the loaded translation or, if there is none, the source.
        /// </summary>
        public string GetTranslatedString(string source, string comment = "")
        {
            if (bLocalizationDLLAvailable)
            {
                // The native wrapper writes into this 1024-character buffer.
                StringBuilder translatedStr = new StringBuilder(1024);
                GetTranslatedStringWrapper(source, translatedStr, comment);
                return translatedStr.ToString();
            }
            else
            {
                if (IntPtr.Size == 8 && m_strings.ContainsKey(source))
                {
                    return m_strings[source];
                }
                return source;
            }
        }

        public bool CheckLangRtoL()
        {
            if (bLocalizationDLLAvailable)
            {
                return IsRightToLeftWrapper();
            }
            else if (IntPtr.Size == 8)
            {
                // Without the DLL, right-to-left is decided from the two-letter language: Arabic,
                // Hebrew or Urdu.
                return (GetISO_2Letter() == "ar") || (GetISO_2Letter() == "he") || (GetISO_2Letter() == "ur");
            }
            else
            {
                return false;
            }
        }

        public int GetLanguageId()
        {
            return cultureInfo.LCID;
        }

        public string GetISO_2Letter()
        {
            return cultureInfo.TwoLetterISOLanguageName;
        }

        public string GetISO()
        {
            // CultureInfo.ToString gives the culture name, for example "en-US".
            return cultureInfo.ToString();
        }

        public string GetLocale()
        {
            if (bLocalizationDLLAvailable)
            {
                // The locale code must fit within the 10-character capacity given to the wrapper.
                StringBuilder sb = new StringBuilder(10);
                GetLocaleCodeWrapper(sb);
                return sb.ToString();
            }
            else if (IntPtr.Size == 8)
            {
                // For example, "pt-BR" becomes "pt_BR". A 32-bit process without the DLL gets
                // null.
                return GetISO().Replace("-", "_");
            }
            return null;
        }
        #endregion
    }
}
