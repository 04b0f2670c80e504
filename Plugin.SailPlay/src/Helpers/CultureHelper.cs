/*
 * The helper resolves localized UI strings from a XAML resource dictionary chosen by the
 * terminal's UI culture. The last culture key and its dictionary are cached in static fields.
 * Lookups, the resource path and window localization all go through GetCultureResourceDictionary.
 * If building the dictionary throws, an uncached en-US dictionary is returned instead.
 */
namespace Plugin.SailPlay.App.Helpers
{
    using Serilog;
    using System;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Работает с получением строковых ресурсов для 'ru-RU' и 'en-US'
    /// </summary>
    public static class CultureHelper
    {
        /// <summary>
        /// The placeholder is the culture key, so "ru-RU" gives ".../Strings.ru-RU.xaml".
        /// </summary>
        private const string CultureStringsResPathFormat = "/Plugin.SailPlay;component/App/Wpf/Res/Strings/Strings.{0}.xaml";

        /// <summary>
        /// Получить текущий язык UI терминала
        /// </summary>
        public static string GetUICultureKey() => PluginContext.Operations.GetHostTerminalSettings()?.UICulture?.ToString();

        /// <summary>
        /// Получить путь к ресурсу для локализации UI
        /// </summary>
        public static string GetCultureUriPath()
        {
            return GetCultureResourceDictionary().Source.OriginalString;
        }

        /// <summary>
        /// Получить локализованное значение для термина
        /// </summary>
        public static string GetCultureString(string key)
        {
            // A key that is missing or not a string yields null, so callers that format the result
            // must handle null.
            return GetCultureResourceDictionary()[key] as string;
        }

        /// <summary>
        /// Устанавливает локализованные Dictionary для определенного <see cref="System.Windows.Window"/>
        /// </summary>
        /// <param name="window">Окно, ресурсы которого, необходимо локализовать</param>
        public static void SetLanguageDictionary(Window window)
        {
            if (window is null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            var currentLangDict = GetCultureResourceDictionary();
            // Only merged dictionaries whose source path contains "Strings." are overwritten; any
            // other dictionaries on the window are left as they are.
            var windowLangDicts = window.Resources.MergedDictionaries
                .Where(item => item.Source.OriginalString.Contains("Strings."));
            foreach (var windowLangDict in windowLangDicts)
            {
                foreach (var langKey in currentLangDict.Keys)
                {
                    string enumeratedValue = null;

                    try
                    {
                        enumeratedValue = currentLangDict[langKey] as string;

                        // Blank values are skipped, so the window keeps its own text for those
                        // keys.
                        if (!string.IsNullOrWhiteSpace(enumeratedValue))
                        {
                            windowLangDict[langKey] = enumeratedValue;
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.Error(exc, "Failed to set key {Key} to localized value {Value}: {ErrorMessage}", langKey, enumeratedValue, exc.Message);
                        // A failing key is logged and skipped, and the remaining keys are still
                        // copied.
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// The cache is shared static state used by every caller of GetCultureResourceDictionary.
        /// </summary>
        static string _lastLangKey = string.Empty;
        static ResourceDictionary _lastResourceDictionary;

        /// <summary>
        /// Получить ресурс для локализации UI
        /// </summary>
        public static ResourceDictionary GetCultureResourceDictionary()
        {
            try
            {
                string langKey = GetUICultureKey();

                // A new dictionary is built only when the culture key changes. For example, after
                // switching from ru-RU to en-US, the first call loads en-US and later calls reuse
                // that instance.
                if (_lastLangKey != langKey)
                {
                    var uri = new Uri(string.Format(CultureStringsResPathFormat, langKey), UriKind.Relative);
                    var resourceDictionary = new ResourceDictionary { Source = uri };
                    _lastResourceDictionary = resourceDictionary;
                    _lastLangKey = langKey;
                    return resourceDictionary;
                }
                else
                {
                    return _lastResourceDictionary;
                }
            }
            catch (Exception)
            {
                // The fallback is not stored in the cache, so the next call tries the current
                // culture again.
                var defaultUri = new Uri(string.Format(CultureStringsResPathFormat, "en-US"), UriKind.Relative);
                return new ResourceDictionary { Source = defaultUri };
            }
        }
    }
}
