/*
 * Maps between language names, culture codes and cookie tags for a fixed set of six languages, and
 * keeps the chosen UI culture as a culture code under a per-user registry value.
 * InitializeCultures reads that value, or seeds it with the English default, and applies it to the
 * current UI culture through SetCulture. GetCurrentUiCulture reads the same value on demand, and
 * the cookie helpers turn it into a tag from the matching language entry. Every lookup falls back
 * to the English entry when nothing matches, so the lookup methods never return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using NCheck.Core.Util.URLUtils;

namespace NCheck.Core.LocaleHelper
{
    public static class LocaleHelper
    {
        /// <summary>
        /// Describes one language: Language is the English name matched by
        /// GetUICultureFromLanguage, Culture is the code kept in the registry and matched by the
        /// other lookups, and Tag1 and Tag2 are the hyphen and underscore forms returned for
        /// cookies.
        /// </summary>
        public class SupportedLanguage
        {
            /// <summary>
            /// The English entry is the fallback for every lookup and the value seeded into the
            /// registry, and it is also the first element of SupportedLangauges.
            /// </summary>
            public static SupportedLanguage DefaultLanguage = new SupportedLanguage() { Language = "English", DisplayText = "English", Culture = "en", Code = "EN", Tag1 = "en-US", Tag2 = "en_US" };

            /// <summary>
            /// Gets or sets the language.
            /// </summary>
            /// <value>
            /// The language.
            /// </value>
            public string Language { get; set; }

            /// <summary>
            /// Gets or sets the display text.
            /// </summary>
            /// <value>
            /// The display text.
            /// </value>
            public string DisplayText { get; set; }

            /// <summary>
            /// Gets or sets the code.
            /// </summary>
            /// <value>
            /// The code.
            /// </value>
            public string Code { get; set; }

            /// <summary>
            /// Gets or sets the culture.
            /// </summary>
            /// <value>
            /// The culture.
            /// </value>
            public string Culture { get; set; }

            /// <summary>
            /// Gets or sets the tag1.
            /// </summary>
            /// <value>
            /// The tag1.
            /// </value>
            public string Tag1 { get; set; }

            /// <summary>
            /// Gets or sets the tag2.
            /// </summary>
            /// <value>
            /// The tag2.
            /// </value>
            public string Tag2 { get; set; }

            /// <summary>
            /// Gets the supported langauges.
            /// </summary>
            /// <value>
            /// The supported langauges.
            /// </value>
            public static IList<SupportedLanguage> SupportedLangauges
            {
                get
                {
                    // Builds a new list on each read, so changes to a returned list do not carry
                    // over to the next access; only DefaultLanguage is a shared instance.
                    var supportedLangs = new List<SupportedLanguage>();
                    supportedLangs.Add(DefaultLanguage);
                    supportedLangs.Add(new SupportedLanguage() { Language = "Chinese", DisplayText = "中国人", Culture = "zh", Code = "CN", Tag1 = "zh-CN", Tag2 = "zh_CN" });
                    supportedLangs.Add(new SupportedLanguage() { Language = "Thai", DisplayText = "ไทย", Culture = "th", Code = "TH", Tag1 = "th-TH", Tag2 = "th_TH" });
                    supportedLangs.Add(new SupportedLanguage() { Language = "Spanish", DisplayText = "Española", Culture = "es", Code = "ES", Tag1 = "es-ES", Tag2 = "es_ES" });
                    supportedLangs.Add(new SupportedLanguage() { Language = "French", DisplayText = "Français", Culture = "fr", Code = "FR", Tag1 = "fr-FR", Tag2 = "fr_FR" });
                    supportedLangs.Add(new SupportedLanguage() { Language = "Ukrainian", DisplayText = "Українська", Culture = "uk", Code = "UK", Tag1 = "uk-UA", Tag2 = "uk_UA" });
                    return supportedLangs;
                }
            }
        }

        /// <summary>
        /// To get Current language name of system.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static string GetCurrentLanguageFromUICulture(string culture)
        {
            // Equals here is case-sensitive: "en" matches the English entry, while "EN", "en-US"
            // or null match nothing and fall back to English.
            var currentLang = SupportedLanguage.SupportedLangauges.FirstOrDefault(x => x.Culture.Equals(culture));
            if (currentLang == null)
            {
                currentLang = SupportedLanguage.DefaultLanguage;
            }

            return currentLang.Language;
        }

        /// <summary>
        /// Gets the ui culture from language.
        /// </summary>
        /// <param name="selectedLanguage">The selected language.</param>
        /// <returns></returns>
        public static string GetUICultureFromLanguage(string selectedLanguage)
        {
            // Matches on the English name, not DisplayText: "French" returns "fr", but "Français"
            // falls back to "en".
            var currentLang = SupportedLanguage.SupportedLangauges.FirstOrDefault(x => x.Language.Equals(selectedLanguage));
            if (currentLang == null)
            {
                currentLang = SupportedLanguage.DefaultLanguage;
            }

            return currentLang.Culture;
        }

        /// <summary>
        /// Gets the locale lang cookie value.
        /// </summary>
        /// <returns></returns>
        public static string GetLocaleLangCookieValue()
        {
            // If the registry read threw, culture is an empty string, which matches no entry and
            // yields the English tag.
            var culture = GetCurrentUiCulture();
            var currentLang = SupportedLanguage.SupportedLangauges.FirstOrDefault(x => x.Culture.Equals(culture));
            if (currentLang == null)
            {
                currentLang = SupportedLanguage.DefaultLanguage;
            }

            // %22 is a URL-encoded double quote, so the Chinese entry gives %22zh-CN%22.
            return string.Format("%22{0}%22", currentLang.Tag1);
        }

        /// <summary>
        /// Gets the locale cookie value.
        /// </summary>
        /// <returns></returns>
        public static string GetLocaleCookieValue()
        {
            // GetCurrentUiCulture is called inside the predicate, so the registry is read once for
            // each entry compared until one matches.
            var currentLang = SupportedLanguage.SupportedLangauges.FirstOrDefault(x => x.Culture.Equals(GetCurrentUiCulture()));
            if (currentLang == null)
            {
                currentLang = SupportedLanguage.DefaultLanguage;
            }

            // Returns the underscore form, for example th_TH for culture th.
            return currentLang.Tag2;
        }

        /// <summary>
        /// Local initialize the cultures.
        /// </summary>
        public static void InitializeCultures()
        {
            // Opened writable so that a missing language value can be written back.
            RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(ApplicationConfig.REGISTRY_PATH, true);
            if (rootKey != null)
            {
                object uiCultureInReg = rootKey.GetValue(ApplicationConfig.REGISTRY_LANGUAGE_KEY);

                // A stored value is used as it is, even an empty string, which SetCulture then
                // ignores, leaving the UI culture unchanged.
                string cultureName = uiCultureInReg != null ? (string)uiCultureInReg : SupportedLanguage.DefaultLanguage.Culture;
                if (uiCultureInReg == null)
                {
                    // Seeds the value so that later calls to GetCurrentUiCulture find it.
                    rootKey.SetValue(ApplicationConfig.REGISTRY_LANGUAGE_KEY, SupportedLanguage.DefaultLanguage.Culture);
                }

                rootKey.Close();
                SetCulture(cultureName);
            }
            else
            {
                // First run for this user: creates the key, stores the English culture code and
                // applies it.
                rootKey = Registry.CurrentUser.CreateSubKey(ApplicationConfig.REGISTRY_PATH, true);
                rootKey.SetValue(ApplicationConfig.REGISTRY_LANGUAGE_KEY, SupportedLanguage.DefaultLanguage.Culture);
                rootKey.Close();

                SetCulture(SupportedLanguage.DefaultLanguage.Culture);
            }
        }

        /// <summary>
        /// Gets the index of the current ui culture supported language.
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUiCulture()
        {
            // Stays empty if any registry step throws, because the catch below swallows the
            // exception; the lookups in this class then fall back to English.
            string currentUICulture = "";

            try
            {
                RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(ApplicationConfig.REGISTRY_PATH, true);
                if (rootKey != null)
                {
                    object uiCultureInReg = rootKey.GetValue(ApplicationConfig.REGISTRY_LANGUAGE_KEY);
                    // Null and empty values both count as unset and are replaced by the default,
                    // whereas InitializeCultures keeps an empty value.
                    if (uiCultureInReg != null && !string.IsNullOrEmpty((string)uiCultureInReg))
                    {
                       currentUICulture = (string)uiCultureInReg;
                    }
                    else
                    {
                        currentUICulture = SupportedLanguage.DefaultLanguage.Culture;
                        // Writes the default back so that the value exists on later reads.
                        rootKey.SetValue(ApplicationConfig.REGISTRY_LANGUAGE_KEY, SupportedLanguage.DefaultLanguage.Culture, RegistryValueKind.String);
                    }

                    rootKey.Close();
                }
            }
            catch (Exception)
            {
            }

            return currentUICulture;
        }

        /// <summary>
        /// Sets the index of the current ui culture supported language.
        /// </summary>
        /// <param name="selectedLang">The selected language.</param>
        public static void SetCurrentUiCulture(string selectedLang)
        {
            // CreateSubKey opens the key if it exists or creates it, so this also works before
            // InitializeCultures has run.
            RegistryKey rootKey = Registry.CurrentUser.CreateSubKey(ApplicationConfig.REGISTRY_PATH, true);
            if (rootKey != null)
            {
                // A missing value counts as the English code, so selecting "en" on a fresh key
                // writes nothing.
                var uiCultureInReg = (string)rootKey.GetValue(ApplicationConfig.REGISTRY_LANGUAGE_KEY) ??
                                   SupportedLanguage.DefaultLanguage.Culture;
                // Writes only when the value changes, and a null selection leaves the stored value
                // untouched. The value is stored as given, with no check against the supported
                // list.
                if (selectedLang != null && !uiCultureInReg.Equals(selectedLang))
                {
                    rootKey.SetValue(ApplicationConfig.REGISTRY_LANGUAGE_KEY, selectedLang, RegistryValueKind.String);
                }

                rootKey.Close();
            }
        }

        /// <summary>
        /// Applies a culture name to CultureInfo.CurrentUICulture. Null or empty input does
        /// nothing, and a name .NET does not recognise makes the CultureInfo constructor throw
        /// CultureNotFoundException.
        /// </summary>
        public static void SetCulture(string language)
        {
            if (!string.IsNullOrEmpty(language))
            {
                CultureInfo.CurrentUICulture = new CultureInfo(language);
                // Persian and Hijri calendars replace the default for fa and ar. Neither code is
                // in SupportedLangauges, so these branches run only when such a value arrives from
                // the registry or from a caller.
                if (language.Equals("fa"))
                {
                    CultureInfo.CurrentUICulture.DateTimeFormat.Calendar = new PersianCalendar();
                }

                if (language.Equals("ar"))
                {
                    CultureInfo.CurrentUICulture.DateTimeFormat.Calendar = new HijriCalendar();
                }
            }
        }
    }
}
