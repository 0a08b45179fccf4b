using System.Collections.Generic;

namespace Obvodor.Models.Catechism {
    public static partial class Catechism {
        /// <summary>
        /// The resource files load once when the class is first used; a failing load surfaces as a
        /// type initializer exception, not at lookup.
        /// </summary>
        public static readonly Dictionary<string, List<TocEntry>> i18nEntries = new Dictionary<string, List<TocEntry>>
        {
            {
                "en", LoadEntries ("Obvodor.Resources.Data.Catechism_EN.tsv")
            },
            {
                "de", LoadEntries ("Obvodor.Resources.Data.Catechism_DE.tsv")
            },
            {
                "es", LoadEntries ("Obvodor.Resources.Data.Catechism_ES.tsv")
            }
        };

        public static List<TocEntry> Entries {
            get {
                // Throws KeyNotFoundException unless App.CurrentLanguage is exactly "en", "de" or "es".
                return i18nEntries[App.CurrentLanguage];
            }
        }
    }
}
