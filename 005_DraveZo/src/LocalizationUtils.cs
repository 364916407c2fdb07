/*
 * Provides translated UI strings, the user's language and text direction through one shared
 * instance created on first use. The language comes from a LanguageId value under the current
 * user's registry key and becomes a CultureInfo. In a 32-bit process, translation, locale code and
 * right-to-left checks go to a native wrapper DLL. In a 64-bit process they are answered from
 * .strings files, read once at construction from a per-language folder named in the 32-bit HKLM
 * view. When neither source applies, lookups fall back to the key itself, false or null.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace DraveZo
{
    public class LocalizationUtils
    {
        /// <summary>
        /// Set by the first GetInstance call and reused by every later one.
        /// </summary>
        private static LocalizationUtils _instance = null;

        /// <summary>
        /// Native library behind every DllImport below; it is only initialized in a 32-bit process.
        /// </summary>
        private const string LocalizationDllName = "TORNERENWrapper-vc100-mt.dll";
        private const string LANGUAGE_REG_KEY = @"Software\DaltaTor\Language Setup\VelleVio";
        private const string PRODUCT_NAME = "VelleVio";
        private const string VELLEVIO_STRINGS_FILENAME = "VelleVio";
        private const string LANGUAGES_FOLDER = "LanguagesFolder";

        /// <summary>
        /// Locales as GetLocale reports them.
        /// </summary>
        public const string ZH_TW = "zh_TW";
        public const string ZH_CN = "zh_CN";
        public const string JA = "ja_JP";
        public const string KO = "ko_KR";
        public const string RU = "ru_RU";

        private CultureInfo cultureInfo;

        [DllImport(LocalizationDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern void InitializeWrapper(string productId, string stringsFileName, string localeOverride = "");

        [DllImport(LocalizationDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetTranslatedStringWrapper(string key, StringBuilder translatedString, string comment = "");

        [DllImport(LocalizationDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsRightToLeftWrapper();

        [DllImport(LocalizationDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetLocaleCodeWrapper(StringBuilder sb);

        [DllImport(LocalizationDllName, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UninitializeLocalizationWrapper();

        /// <summary>
        /// Key-to-translation table for the 64-bit path. It is static and filled by loadStrings
        /// during construction, and the first value read for a key is the one kept.
        /// </summary>
        private static Dictionary<string, string> m_strings = new Dictionary<string, string>();

        /// <summary>
        /// Starts true. It is cleared when the native initialize call throws, or when the process
        /// is 64-bit, which sends lookups to m_strings instead.
        /// </summary>
        private bool bLocalizationDLLAvailable = true;

        private LocalizationUtils()
        {
            // IntPtr.Size is 4 in a 32-bit process, so the native DLL is only loaded there; a
            // missing or unloadable DLL surfaces as an exception caught below.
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
            // Must run before loadStrings, because the language folder it picks depends on
            // cultureInfo.
            SetLanguage();

            if (IntPtr.Size == 8)
            {
                bLocalizationDLLAvailable = false;
                loadStrings();
            }
        }

        /// <summary>
        /// Releases the native wrapper only if initialization succeeded. Errors are swallowed,
        /// because an exception escaping a finalizer would end the process.
        /// </summary>
        ~LocalizationUtils()
        {
            if (bLocalizationDLLAvailable)
            {
                try
                {
                    UninitializeLocalizationWrapper();
                }
                catch (Exception) { }
            }
        }

        private void SetLanguage()
        {

            // CreateSubKey opens the key or creates it, so it is not null here; a missing
            // LanguageId value keeps the English default.
            RegistryKey localeRegkey = Registry.CurrentUser.CreateSubKey(LANGUAGE_REG_KEY);
            int languageId = 0x0409; // if reading from reg key fails, then use English
            try
            {
                Object o = localeRegkey.GetValue("LanguageId");
                if (o != null)
                {
                    // Only a DWORD value unboxes to int; a string or other kind throws
                    // InvalidCastException, and the catch restores 0x0409.
                    languageId = (int)o;
                }
            }
            catch (Exception) { languageId = 0x0409; }

            // The language id 0x403A is mapped to Catalan (0x0403)
            if (languageId == 0x403A)
            {
                cultureInfo = new CultureInfo(0x0403);
            }
            else
            {
                // An id that CultureInfo does not recognize throws here and is not caught, so
                // construction fails.
                cultureInfo = new CultureInfo(languageId);
            }

        }

        public static LocalizationUtils GetInstance()
        {
            if (_instance == null) _instance = new LocalizationUtils();
            return _instance;
        }


        /// <summary>
        /// Returns the translation of source, or source itself when the 64-bit table has no entry
        /// or a 32-bit process could not load the DLL.
        /// </summary>
        public string GetTranslatedString(string source, string comment = "")
        {
            if (bLocalizationDLLAvailable)
            {
                // Preallocated so the native call has room to write the translated text into it.
                StringBuilder strBuilder = new StringBuilder(1024);
                GetTranslatedStringWrapper(source, strBuilder, comment);
                return strBuilder.ToString();
            }
            else
            {
                if (IntPtr.Size == 8)
                {
                    if (m_strings.ContainsKey(source))
                    {
                        return m_strings[source];
                    }
                }
            }

            return source;
        }


        /// <summary>
        /// The native DLL decides in 32-bit. In 64-bit, only Arabic, Hebrew and Urdu two-letter
        /// codes count as right-to-left. A 32-bit process without the DLL reports false.
        /// </summary>
        public bool CheckLangRtoL()
        {
            if (bLocalizationDLLAvailable)
            {
                return IsRightToLeftWrapper();
            }
            else if (IntPtr.Size == 8)
            {
                return GetISO_2Letter() == "ar" || GetISO_2Letter() == "he" || GetISO_2Letter() == "ur";
            }

            return false;
        }

        public int GetLanguageId()
        {
            return cultureInfo.LCID;
        }

        public string GetISO_2Letter()
        {
            return cultureInfo.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// CultureInfo.ToString gives the culture name, such as "fr-FR".
        /// </summary>
        public string GetISO()
        {
            return cultureInfo.ToString();
        }

        /// <summary>
        /// On the 64-bit path, culture "ja-JP" becomes "ja_JP", matching the JA constant. The
        /// native path uses a 10-character buffer, and a 32-bit process without the DLL gets null.
        /// </summary>
        public string GetLocale()
        {
            if (bLocalizationDLLAvailable)
            {
                StringBuilder strBuilder = new StringBuilder(10);
                GetLocaleCodeWrapper(strBuilder);
                return strBuilder.ToString();
            }
            else
            {
                if (IntPtr.Size == 8)
                {
                    return GetISO().Replace('-', '_');
                }
            }

            return null;
        }


        /// <summary>
        /// Reads every *.strings file in the chosen language folder into m_strings. The result
        /// reports whether any string was loaded, but the constructor ignores it.
        /// </summary>
        private bool loadStrings()
        {
            string langFolder = getLanguageFolder();

            if (langFolder != null)
            {
                // Files are read in the order GetFiles returns them; since loadLanguages keeps the
                // first value, an earlier file wins on duplicate keys.
                string[] list = Directory.GetFiles(langFolder, "*.strings");
                if (list != null)
                {
                    foreach (string filename in list)
                    {
                        loadLanguages(filename);
                    }
                }
            }

            return m_strings.Count > 0;
        }

        /// <summary>
        /// Reads LanguagesFolder from the 32-bit registry view of HKLM, so a 64-bit process sees
        /// the same entry a 32-bit process would.
        /// </summary>
        private string getLanguageFolder()
        {
            string langFolder = null;
            string folderPath = null;
            RegistryKey hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (hive != null)
            {
                RegistryKey key = hive.OpenSubKey(LANGUAGE_REG_KEY);
                if (key != null)
                {
                    Object obj = key.GetValue(LANGUAGES_FOLDER, null);
                    if (obj != null)
                    {
                        langFolder = obj as String;
                    }
                }
            }

            if (langFolder != null)
            {
                string isoLang = GetISO();

                // Catalan/Spain: the language folder is "va", but iso-code is "ca-ES"
                if (isoLang == "ca-ES")
                {
                    isoLang = "va";
                }

                // Tries the full name first, e.g. root\pt_BR, then falls back to root\pt. The
                // result is null when neither folder exists or the registry value is missing.
                isoLang = isoLang.Replace('-', '_');
                folderPath = Path.Combine(langFolder, isoLang);
                if (!Directory.Exists(folderPath))
                {
                    folderPath = Path.Combine(langFolder, GetISO_2Letter());
                    if (!Directory.Exists(folderPath))
                    {
                        folderPath = null;
                    }

                }
            }

            return folderPath;
        }


        private void loadLanguages(string filename)
        {
            // Matches whole lines of the form "key"="value"; so blank lines, comments and any
            // other text are skipped.
            string stringRegex = "^\"(.*)\"=\"(.*)\";$";

            Regex line = new Regex(stringRegex);

            // A read error stops this file silently, and strings already added from it stay in the
            // table.
            try
            {
                using (StreamReader reader = new StreamReader(filename))
                {
                    string str = null;
                    while ((str = reader.ReadLine()) != null)
                    {
                        Match match = line.Match(str);
                        if (match.Success)
                        {
                            string key = match.Groups[1].Value;
                            // Turns the two-character escape \n into a real newline in both key
                            // and value, so "A\nB"="C\nD"; stores key A, newline, B. Other escapes
                            // are left as written.
                            key = key.Replace("\\n", "\n");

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
            catch (Exception) { }
        }

    }
}
