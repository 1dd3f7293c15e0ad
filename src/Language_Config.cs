/*
 * Picks the application's UI language at startup and loads its localized string dictionaries. The
 * constructor fills the MainViewModel's supported-language list from the build settings and
 * chooses InitLanguage from a fixed language, a configured one or the OS UI culture.
 * LoadInitLanguageResource or LoadStartupLanguageResource then resolves a language against that
 * list and calls LoadLanguageResource. That method merges XAML files into one dictionary and
 * caches it in app.Properties under "key_dc_1_" plus the lowercased code.
 * SubtitudeLanguageResources copies a cached dictionary into the live application resources, so it
 * has an effect only after the matching load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using ACME.Base;
using ElriFen;
using NLog;
using System.Threading;
using Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter;
using ACME.ViewModel;
using ACME.Resources.Strings;
using ACME.Rex;

namespace ACME
{
    public class Language_Config
    {
        /// <summary>
        /// Set once in the constructor and used by every method for logging, fatal exits, the
        /// MainViewModel lookup and the resource cache.
        /// </summary>
        private ElriFen.App app;

        /// <summary>
        /// Holds "zh-CHS", "zh-CHT" or "en", or the Name of the first supported entry when a fixed
        /// language is set. LoadStartupLanguageResource falls back to it when the requested
        /// language is unsupported.
        /// </summary>
        public string InitLanguage { get; set; }

        public string CurrentLanguage { get; set; }

        /// <summary>
        /// Holds the Key of the chosen supported-language entry, while CurrentLanguage holds its
        /// Name.
        /// </summary>
        public string CurrentLanguageLocale { get; set; }

        public Language_Config()
        {
            app = Application.Current as ElriFen.App;
            app.LogBootInfo("Initialize language configuration.");

            var mainViewModel = app.FindResource("MainViewModel") as ViewModel.MainViewModel;
            // Without the view model there is no supported-language list to fill, so startup
            // cannot continue.
            if (mainViewModel == null)
            {
                app.FatalExit("MainViewModel Error!");  // Exit ACME for the init state must be ACME
                return;
            }
            List<KeyNamePair> localesList = new List<KeyNamePair>();
            localesList.Add(new KeyNamePair { Key = "key_Sp_2", Name = "zh-CHS", DisplayText = CommonStrings.Sp_2 });
            localesList.Add(new KeyNamePair { Key = "key_Tr_1", Name = "zh-CHT", DisplayText = CommonStrings.Tr_1 });
            localesList.Add(new KeyNamePair { Key = "key_Pu_2", Name = "en", DisplayText = CommonStrings.Pu_2 });

            // With no fixed language every entry is offered. A fixed one narrows the list to its
            // match, or to English when the code matches no Name, e.g. "ja" yields only the
            // English entry.
            if (StringUtil.IsNullOrEmpty(BuildProperties.FixLanguage))
            {
                foreach (ACME.ViewModel.KeyNamePair localeItem in localesList)
                {
                    mainViewModel.SupportLang.Add(localeItem);
                }
            }
            else
            {
                ACME.ViewModel.KeyNamePair pair = localesList.FirstOrDefault(p => p.Name == BuildProperties.FixLanguage);
                if (pair == null)
                {
                    app.LogBootInfo("str_Err_No_Language " + BuildProperties.FixLanguage + " CommonStrings.Err_No_Language", LogLevel.Error);
                    mainViewModel.SupportLang.Add(new ACME.ViewModel.KeyNamePair { Key = "key_Pu_2", Name = "en", DisplayText = CommonStrings.Pu_2 });
                }
                else
                {
                    mainViewModel.SupportLang.Add(pair);
                }
            }
            app.LogBootInfo("Supported languages: " + String.Join(", ", mainViewModel.SupportLang.Select(p => p.DisplayText)));

            // With a fixed language the OS culture is ignored entirely, and the single supported
            // entry, English for an unknown fixed language, is the initial language.
            if (!StringUtil.IsNullOrEmpty(BuildProperties.FixLanguage))
            {
                InitLanguage = mainViewModel.SupportLang[0].Name;
                return;
            }

            //format the language to zh-CHS/zh-CHT
            string culture = Thread.CurrentThread.CurrentUICulture.Name;
            // A configured InitLanguage bypasses the OS culture, but it must be one of the three
            // exact codes (the match is case-sensitive) or startup aborts.
            string lang = BuildProperties.InitLanguage;
            if (StringUtil.IsNullOrEmpty(lang))
            {
                // For example, OS culture "zh-TW" gives "zh-CHT", "en-GB" gives "en", and "fr-FR"
                // gives the "en" fallback.
                lang = this.getLang(culture, "en");
                if (lang != "zh-CHS" && lang != "zh-CHT")
                {
                    lang = "en";
                }
            }
            else if (lang != "zh-CHS" && lang != "zh-CHT" && lang != "en")
            {
                app.FatalExit("StartupLanguage Error!");  // Exit ACME for the init state must be ACME
                return;
            }
            InitLanguage = lang;
        }

        public void LoadInitLanguageResource()
        {
            if (StringUtil.IsNullOrEmpty(InitLanguage))
            {
                app.FatalExit("Init Language Failed!");  //Exit ACME for the init state must be ACME
            }
            // Uses the default relative URIs and caches the result under the lowercased
            // InitLanguage.
            LoadLanguageResource(InitLanguage);
        }

        public void LoadStartupLanguageResource()
        {
            // A fixed language takes precedence over the start language. A requested "zh-CHT" is
            // replaced by InitLanguage, while an empty value is derived from the OS culture with
            // InitLanguage as the fallback.
            string lang = StringUtil.IsNullOrEmpty(BuildProperties.FixLanguage) ? BuildProperties.StartLanguage : BuildProperties.FixLanguage;
            if (lang == "zh-CHT")
            {
                lang = this.InitLanguage;
            }
            else if (StringUtil.IsNullOrEmpty(lang))
            {
                //Get the language from OS
                string culture = Thread.CurrentThread.CurrentUICulture.Name;
                lang = this.getLang(culture, InitLanguage);
            }

            var mainViewModel = app.FindResource("MainViewModel") as ViewModel.MainViewModel;
            if (mainViewModel == null)
            {
                return;
            }
            // The requested language must be in SupportLang; otherwise InitLanguage's entry is
            // used. If that entry is absent too, nothing is set or loaded.
            ACME.ViewModel.KeyNamePair pair = mainViewModel.SupportLang.FirstOrDefault(p => p.Name == lang);
            if (pair == null)
            {
                pair = mainViewModel.SupportLang.FirstOrDefault(p => p.Name == InitLanguage);
            }
            if (pair == null)
            {
                app.LogBootInfo("Get OS Language Error!", LogLevel.Error);
                return;
            }
            CurrentLanguageLocale = pair.Key;
            CurrentLanguage = pair.Name;
            LoadLanguageResource(CurrentLanguage);
        }

        public void SubtitudeLanguageResources(string lang)
        {
            // The key is lowercased to match how LoadLanguageResource stores its cache entries,
            // and a missing entry makes this a no-op. Application resources with the same keys are
            // overwritten and others are kept. Any exception while copying is swallowed, so a
            // partial copy can remain.
            var resources = app.Properties["key_dc_1_" + lang.ToLower()] as ResourceDictionary;
            if(resources != null)
                try
                {
                    foreach (var key in resources.Keys)
                    {
                        app.Resources[key] = resources[key];
                    }
                }catch(Exception)
                {
                }
        }

        /// <summary>
        /// Calling getLang with a single argument selects this overload over the one with an
        /// optional parameter. The comparisons are case-sensitive, and any other culture is
        /// returned unchanged.
        /// </summary>
        private string getLang(string culture)
        {
            if (culture == "en-US" || culture == "zh-TW" || culture == "zh-CN")
            {
                return "en";
            }
            return culture;
        }

        private string getLang(string culture, string fallback = "en")
        {
            if (StringUtil.IsNullOrEmpty(culture))
            {
                return fallback;
            }
            // Only the first two hyphen-separated subtags are inspected. "zh-Hant-TW" gives
            // "zh-CHT", "zh-SG" or a bare "zh" gives "zh-CHS", and any language other than Chinese
            // or English gives the fallback.
            string[] parts = culture.Split('-');
            var language = parts[0];
            if (language == "zh")
            {
                if (parts.Length <= 1)
                {
                    return "zh-CHS";
                }
                var subtag = parts[1];
                if (subtag == "Hans" || subtag == "CN")
                {
                    return "zh-CHS";
                }
                if (subtag == "Hant" || subtag == "TW" || subtag == "HK")
                {
                    return "zh-CHT";
                }
                return "zh-CHS";
            }
            if (language == "en") {
                return language;
            }
            else
            {
                return fallback;
            }            
        }

        public void LoadLanguageResource(string langKey, bool relative = true, bool clear = true, bool isInit=false)
        {
            var lowerKey = langKey.ToLower();
            langKey = lowerKey;
            bool convert = false;
            // Traditional Chinese is served from the Simplified files, with each value converted,
            // while the cache key keeps "zh-cht".
            if (langKey.Equals("zh-cht"))
            {
                langKey = "zh-chs";
                convert = true;
            }
            // The files are loaded in order, so entries in the extend file override same-named
            // entries from the main file.
            List<string> paths = new List<string>{
                @"\resources\i18n\"+ langKey + ".xaml",
                @"\resources\i18n\extend\" + langKey + ".xaml"
            };

            bool anyLoaded = false;

            ResourceDictionary langResource = new ResourceDictionary();
            string baseLang = getLang(langKey);
            // When the base code differs, its dictionary is loaded first if not yet cached and
            // then copied in, so the language's own files override it.
            if (baseLang != langKey)
            {
                if (app.Properties["key_dc_1_" + baseLang] == null)
                {
                    LoadLanguageResource(baseLang);
                }
                var baseResource = app.Properties["key_dc_1_" + baseLang] as ResourceDictionary;
                if (baseResource != null)
                {
                    foreach (var item in baseResource.Keys)
                    {
                        langResource[item] = baseResource[item];
                    }
                }
            }

            foreach (string path in paths)
            { 
                app.LogBootInfo("load resource: " + langKey + ",resourcePath: " + path);
                try
                {
                    ResourceDictionary resource = new ResourceDictionary();
                    resource.Source = new Uri(path, (relative && !path.StartsWith("http")) ? UriKind.Relative : UriKind.Absolute);
                    // Set only after the Source assignment succeeds; a file that cannot be loaded
                    // throws there and skips to the catch.
                    anyLoaded = true;

                    if (convert)
                    {
                        foreach (var item in resource.Keys)
                        {
                            // Every value goes through ToString, so non-string resources end up as
                            // strings.
                            resource[item] = ChineseConverter.Convert(resource[item].ToString(), ChineseConversionDirection.SimplifiedToTraditional);
                        }
                    }

                    foreach (var item in resource.Keys)
                    {
                        langResource[item] = resource[item];
                    }
                }
                catch(Exception ex)
                {
                    // A missing file, including an absent extend file, is expected and logged at
                    // Info; other failures are logged at Error.
                    app.LogBootInfo(ex.Message, ex.Message.Contains("Cannot locate resource") || ex.Message.Contains("extend.xaml") ? LogLevel.Info : LogLevel.Error);
                }
            }

            if (anyLoaded)
            {
                app.Properties["key_dc_1_" + lowerKey] = langResource;
            }
            else
            {
                // When neither file loads, any earlier cache entry is removed, so
                // SubtitudeLanguageResources and later base lookups find no dictionary. Base
                // entries copied into langResource are discarded as well.
                app.Properties.Remove("key_dc_1_" + lowerKey);
            }
            app.LogBootInfo("Language resource " + lowerKey + " loaded.");
        }
    }
}
