/*
 * A dictionary from language code to text that picks one entry for display, falling back to
 * another language and then to a caller-supplied default.
 */
namespace Obvodor.Models
{
    using System.Collections.Generic;

    public class TranslatedString : Dictionary<string, string>
    {
        public string Value => GetTranslated();

        /// <summary>
        /// Whitespace-only entries count as missing. Example: with lang "fr" missing, "en" is
        /// tried, and with lang "en" missing, "es" is tried. The result is null when every step
        /// comes up empty and no fallback is given.
        /// </summary>
        public string GetTranslated(string lang = null, string fallback = null, bool tryOtherLang = true)
        {
            lang = lang ?? App.CurrentLanguage;

            // 1. Returned the translated string
            string value = TryGetValue(lang, out var translated) ? translated : null;
            if (string.IsNullOrWhiteSpace(value))
            {
                // 2. Return value for 'es' if language arg is 'en', otherwise return value for 'en'
                if (tryOtherLang)
                {
                    var oppositeLang = lang == "en" ? "es" : "en";
                    value = TryGetValue(oppositeLang, out var oppositeTranslated) ? oppositeTranslated : null;
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        value = fallback;
                    }
                }
                else value = fallback;
                // 3. Return fallback
            }
            return value;
        }

        public string SetTranslated(string value, string lang = null)
        {
            // Overwrites any existing entry for the language, using the current language when lang
            // is null, and returns the stored value.
            return this[lang ?? App.CurrentLanguage] = value;
        }
    }
}
