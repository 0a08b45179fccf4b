/*
 * Keeps fixed, per-language tables of the 73 Bible books under the keys "en" and "es". For each
 * book they hold an id, a chapter count, a translated name, a testament flag and the upper-case
 * abbreviations that map back to its id. The static constructor builds the book lists first and
 * then derives three more tables from them in a fixed order: a name list, one merged
 * abbreviation-to-id dictionary per language, and a "|"-joined string of those abbreviation keys.
 * The public properties pick one entry from each table by App.CurrentLanguage, so callers never
 * pass a language and always get the language current at the moment of the call. ShouldLoadLocal
 * stands apart from the tables and combines network state with the signed-in user's preferred
 * version key. All tables are built once, on the first touch of any static member, and every
 * caller shares them from then on.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Obvodor.Framework;

namespace Obvodor.Models.Bible
{
    /// <summary>
    /// Every member is static, and the data lives in the four dictionaries below, each keyed by the
    /// same two language codes. Because the class declares an explicit static constructor, the
    /// runtime runs that constructor once, just before the first access to any member. Reading
    /// ShouldLoadLocal alone therefore also builds all four tables.
    /// </summary>
    public static class Bible
    {
        /// <summary>
        /// Holds the data the other tables derive from: per language, the list of Book objects in
        /// id order, so index 0 holds id 1 and index 72 holds id 73. It is private and reached from
        /// outside only through the Books property. That property hands out the stored list itself,
        /// so a caller that changes the list changes it for every other caller.
        /// </summary>
        private static readonly Dictionary<string, List<Book>> i18nBooks;
        /// <summary>
        /// Per language, the book names in the same order as the book list, so position i holds the
        /// Name of the book at position i, whose id is i + 1. Readonly fixes only this field's
        /// reference; any code that can see this public field can still modify the dictionary and
        /// the lists inside it.
        /// </summary>
        public static readonly Dictionary<string, List<string>> i18nBookNames;
        /// <summary>
        /// Per language, one flat map from every abbreviation of every book to that book's id,
        /// produced by MergedAbbreviations. Keys are stored exactly as written: upper case, with
        /// accents kept, as in the Spanish "GÉN". The maps use the default string comparer, which
        /// is ordinal and case-sensitive, so "gen" does not find "GEN". The same key can mean
        /// different books in the two languages: "MC" is 40 in English and 48 in Spanish, and "HE"
        /// is 65 in English and 51 in Spanish.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, int>> i18nBookAbbreviations;
        /// <summary>
        /// Per language, every key of the merged abbreviation map joined with "|" into one string
        /// that reads as a regular-expression alternation. This class only builds the string and
        /// never compiles or matches it. Because the field is internal, only code in the same
        /// assembly can read it directly; other code goes through BookAbbreviationsRegexPattern.
        /// </summary>
        internal static readonly Dictionary<string, string> i18nBookAbbreviationsRegexPattern;

        /// <summary>
        /// Evaluated anew on every read and never cached, so it follows changes in connectivity and
        /// in the user's preference between reads.
        /// </summary>
        public static bool ShouldLoadLocal
        { 
            // Only NetworkAccess.Internet counts as online here; None, Local, ConstrainedInternet
            // and Unknown all take the second branch and yield true. When online, a version key
            // equal to "CPDV" (ordinal, case-sensitive) gives true and any other key gives false.
            // A null BibleVersion makes ?.Key null, which compares unequal and also gives false.
            // Only BibleVersion is null-guarded: App.State, AuthUser and Preferences must be
            // non-null whenever the device is online, while the offline branch never touches them.
            get => Connectivity.NetworkAccess == NetworkAccess.Internet ? App.State.AuthUser.Preferences.BibleVersion?.Key == "CPDV" : true;
        }

        /// <summary>
        /// Flattens the per-book abbreviation maps of one language into a single dictionary from
        /// each abbreviation to the value paired with it, which the tables set to that book's own
        /// Id. It walks the books in list order and, within each book, the pairs in the order its
        /// Abbreviations yields them. For example, Genesis contributes GENESIS, GEN, GE and GN, all
        /// mapped to 1; Exodus then adds EXODUS, EXOD and EX, mapped to 2; and so on through id 73.
        /// </summary>
        private static Dictionary<string, int> MergedAbbreviations(List<Book> books)
        {
            // The result is a new dictionary with the default comparer, filled with copied string
            // keys and int values. Later edits to a book's Abbreviations therefore do not show up
            // here, and the Book objects themselves are left unchanged.
            var merged = new Dictionary<string, int>();
            // An empty book list yields an empty dictionary, which the constructor would then turn
            // into an empty pattern string.
            foreach (var book in books)
            {
                // Each book's Abbreviations must be non-null, because foreach over null throws.
                // Since this runs inside the static constructor, such an exception would surface
                // as a TypeInitializationException and leave the whole class unusable.
                foreach (var kv in book.Abbreviations)
                {
                    // Assigning through the indexer overwrites a key that is already present
                    // instead of throwing, as Add would. If two books of one language list the
                    // same abbreviation, the later book in list order wins and no error is raised.
                    merged[kv.Key] = kv.Value;
                }
            }
            // The caller owns the returned dictionary; the constructor stores it directly into
            // i18nBookAbbreviations.
            return merged;
        }

        /// <summary>
        /// Builds every table in a fixed sequence: books, then names, then merged abbreviations,
        /// then pattern strings. Each later step reads a table built before it: names and
        /// abbreviations read i18nBooks, and the patterns read i18nBookAbbreviations. Moving a step
        /// above its source would index a still-null field and throw a NullReferenceException
        /// during type initialization. Once this constructor finishes, none of the four static
        /// readonly fields can be reassigned.
        /// </summary>
        static Bible()
        {
            // Two lists of 73 books each, with ids 1 to 73 in order, so Books[id - 1] is the book
            // with that id. Ids 1 to 46 have IsOldTestament set to true and ids 47 to 73 have it
            // false. Each id has the same ChapterCount in both languages (id 23 has 150 in both),
            // while names and abbreviations differ. Each Name comes from i18n.Translate with an
            // explicit language and is computed once per book here, so stored names do not follow
            // later language switches; only the choice of list does.
            i18nBooks = new Dictionary<string, List<Book>>
            {
                ["en"] = new List<Book>
                {
                    new() { Id = 1, ChapterCount = 50, Name = i18n.Translate(i18n.Language.English, "Genesis"), IsOldTestament = true, Abbreviations = new() { { "GENESIS", 1 }, { "GEN", 1 }, { "GE", 1 }, { "GN", 1 } } },
                    new() { Id = 2, ChapterCount = 40, Name = i18n.Translate(i18n.Language.English, "Exodus"), IsOldTestament = true, Abbreviations = new() { { "EXODUS", 2 }, { "EXOD", 2 }, { "EX", 2 } } },
                    new() { Id = 3, ChapterCount = 27, Name = i18n.Translate(i18n.Language.English, "Leviticus"), IsOldTestament = true, Abbreviations = new() { { "LEVITICUS", 3 }, { "LEV", 3 }, { "LV", 3 }, { "LE", 3 } } },
                    new() { Id = 4, ChapterCount = 36, Name = i18n.Translate(i18n.Language.English, "Numbers"), IsOldTestament = true, Abbreviations = new() { { "NUMBERS", 4 }, { "NUM", 4 }, { "NM", 4 }, { "NU", 4 }, { "NB", 4 } } },
                    new() { Id = 5, ChapterCount = 34, Name = i18n.Translate(i18n.Language.English, "Deuteronomy"), IsOldTestament = true, Abbreviations = new() { { "DEUTERONOMY", 5 }, { "DEUT", 5 }, { "DT", 5 }, { "DE", 5 }, { "DU", 5 } } },
                    new() { Id = 6, ChapterCount = 24, Name = i18n.Translate(i18n.Language.English, "Joshua"), IsOldTestament = true, Abbreviations = new() { { "JOSHUA", 6 }, { "JOSH", 6 }, { "JOS", 6 }, { "JO", 6 } } },
                    new() { Id = 7, ChapterCount = 21, Name = i18n.Translate(i18n.Language.English, "Judges"), IsOldTestament = true, Abbreviations = new() { { "JUDGES", 7 }, { "JUDG", 7 }, { "JDG", 7 }, { "JGS", 7 }, { "JDGS", 7 }, { "JG", 7 } } },
                    new() { Id = 8, ChapterCount = 4, Name = i18n.Translate(i18n.Language.English, "Ruth"), IsOldTestament = true, Abbreviations = new() { { "RUTH", 8 }, { "RU", 8 }, { "RTH", 8 } } },
                    new() { Id = 9, ChapterCount = 31, Name = i18n.Translate(i18n.Language.English, "Samuel1"), IsOldTestament = true, Abbreviations = new() { { "1 SAMUEL", 9 }, { "1 SAM", 9 }, { "1 SM", 9 }, { "1 SA", 9 } } },
                    new() { Id = 10, ChapterCount = 24, Name = i18n.Translate(i18n.Language.English, "Samuel2"), IsOldTestament = true, Abbreviations = new() { { "2 SAMUEL", 10 }, { "2 SAM", 10 }, { "2 SM", 10 }, { "2 SA", 10 } } },
                    new() { Id = 11, ChapterCount = 22, Name = i18n.Translate(i18n.Language.English, "Kings1"), IsOldTestament = true, Abbreviations = new() { { "1 KINGS", 11 }, { "1 KGS", 11 }, { "1 KG", 11 }, { "1 KI", 11 }, { "1 KIN", 11 } } },
                    new() { Id = 12, ChapterCount = 25, Name = i18n.Translate(i18n.Language.English, "Kings2"), IsOldTestament = true, Abbreviations = new() { { "2 KINGS", 12 }, { "2 KGS", 12 }, { "2 KG", 12 }, { "2 KI", 12 }, { "2 KIN", 12 } } },
                    new() { Id = 13, ChapterCount = 29, Name = i18n.Translate(i18n.Language.English, "Chronicles1"), IsOldTestament = true, Abbreviations = new() { { "1 CHRONICLES", 13 }, { "1 CHR", 13 }, { "1 CHRON", 13 }, { "1 CH", 13 } } },
                    new() { Id = 14, ChapterCount = 36, Name = i18n.Translate(i18n.Language.English, "Chronicles2"), IsOldTestament = true, Abbreviations = new() { { "2 CHRONICLES", 14 }, { "2 CHR", 14 }, { "2 CHRON", 14 }, { "2 CH", 14 } } },
                    new() { Id = 15, ChapterCount = 10, Name = i18n.Translate(i18n.Language.English, "Ezra"), IsOldTestament = true, Abbreviations = new() { { "EZRA", 15 }, { "EZR", 15 }, { "EZ", 15 } } },
                    new() { Id = 16, ChapterCount = 13, Name = i18n.Translate(i18n.Language.English, "Nehemiah"), IsOldTestament = true, Abbreviations = new() { { "NEHEMIAH", 16 }, { "NEH", 16 }, { "NE", 16 } } },
                    new() { Id = 17, ChapterCount = 14, Name = i18n.Translate(i18n.Language.English, "Tobit"), IsOldTestament = true, Abbreviations = new() { { "TOBIT", 17 }, { "TOB", 17 }, { "TB", 17 } } },
                    new() { Id = 18, ChapterCount = 16, Name = i18n.Translate(i18n.Language.English, "Judith"), IsOldTestament = true, Abbreviations = new() { { "JUDITH", 18 }, { "JDT", 18 }, { "JTH", 18 } } },
                    new() { Id = 19, ChapterCount = 16, Name = i18n.Translate(i18n.Language.English, "Esther"), IsOldTestament = true, Abbreviations = new() { { "ESTHER", 19 }, { "ESTH", 19 }, { "EST", 19 }, { "ES", 19 } } },
                    new() { Id = 20, ChapterCount = 16, Name = i18n.Translate(i18n.Language.English, "Maccabees1"), IsOldTestament = true, Abbreviations = new() { { "1 MACCABEES", 20 }, { "1 MACC", 20 }, { "1 MC", 20 }, { "1 MA", 20 } } },
                    new() { Id = 21, ChapterCount = 15, Name = i18n.Translate(i18n.Language.English, "Maccabees2"), IsOldTestament = true, Abbreviations = new() { { "2 MACCABEES", 21 }, { "2 MACC", 21 }, { "2 MC", 21 }, { "2 MA", 21 } } },
                    new() { Id = 22, ChapterCount = 42, Name = i18n.Translate(i18n.Language.English, "Job"), IsOldTestament = true, Abbreviations = new() { { "JOB", 22 }, { "JB", 22 } } },
                    new() { Id = 23, ChapterCount = 150, Name = i18n.Translate(i18n.Language.English, "Psalms"), IsOldTestament = true, Abbreviations = new() { { "PSALMS", 23 }, { "PSALM", 23 }, { "PSLM", 23 }, { "PSA", 23 }, { "PSM", 23 }, { "PS", 23 } } },
                    new() { Id = 24, ChapterCount = 31, Name = i18n.Translate(i18n.Language.English, "Proverbs"), IsOldTestament = true, Abbreviations = new() { { "PROVERBS", 24 }, { "PROV", 24 }, { "PRO", 24 }, { "PRV", 24 }, { "PR", 24 } } },
                    new() { Id = 25, ChapterCount = 12, Name = i18n.Translate(i18n.Language.English, "Ecclesiastes"), IsOldTestament = true, Abbreviations = new() { { "ECCLESIASTES", 25 }, { "ECCL", 25 }, { "ECCLES", 25 }, { "ECCLE", 25 }, { "ECC", 25 }, { "EC", 25 } } },
                    new() { Id = 26, ChapterCount = 8, Name = i18n.Translate(i18n.Language.English, "SongOfSongs"), IsOldTestament = true, Abbreviations = new() { { "SONG OF SONGS", 26 }, { "SONG", 26 }, { "SS", 26 }, { "SO", 26 }, { "SG", 26 } } },
                    new() { Id = 27, ChapterCount = 19, Name = i18n.Translate(i18n.Language.English, "Wisdom"), IsOldTestament = true, Abbreviations = new() { { "WISDOM", 27 }, { "WIS", 27 }, { "WS", 27 } } },
                    new() { Id = 28, ChapterCount = 51, Name = i18n.Translate(i18n.Language.English, "Sirach"), IsOldTestament = true, Abbreviations = new() { { "SIRACH", 28 }, { "SIR", 28 } } },
                    new() { Id = 29, ChapterCount = 66, Name = i18n.Translate(i18n.Language.English, "Isaiah"), IsOldTestament = true, Abbreviations = new() { { "ISAIAH", 29 }, { "ISA", 29 }, { "IS", 29 } } },
                    new() { Id = 30, ChapterCount = 52, Name = i18n.Translate(i18n.Language.English, "Jeremiah"), IsOldTestament = true, Abbreviations = new() { { "JEREMIAH", 30 }, { "JER", 30 }, { "JE", 30 }, { "JR", 30 } } },
                    new() { Id = 31, ChapterCount = 5, Name = i18n.Translate(i18n.Language.English, "Lamentations"), IsOldTestament = true, Abbreviations = new() { { "LAMENTATIONS", 31 }, { "LAM", 31 }, { "LA", 31 } } },
                    new() { Id = 32, ChapterCount = 6, Name = i18n.Translate(i18n.Language.English, "Baruch"), IsOldTestament = true, Abbreviations = new() { { "BARUCH", 32 }, { "BAR", 32 }, { "BA", 32 } } },
                    new() { Id = 33, ChapterCount = 48, Name = i18n.Translate(i18n.Language.English, "Ezekiel"), IsOldTestament = true, Abbreviations = new() { { "EZEKIEL", 33 }, { "EZEK", 33 }, { "EZK", 33 }, { "EZE", 33 } } },
                    new() { Id = 34, ChapterCount = 14, Name = i18n.Translate(i18n.Language.English, "Daniel"), IsOldTestament = true, Abbreviations = new() { { "DANIEL", 34 }, { "DAN", 34 }, { "DN", 34 }, { "DA", 34 } } },
                    new() { Id = 35, ChapterCount = 14, Name = i18n.Translate(i18n.Language.English, "Hosea"), IsOldTestament = true, Abbreviations = new() { { "HOSEA", 35 }, { "HOS", 35 }, { "HO", 35 } } },
                    new() { Id = 36, ChapterCount = 3, Name = i18n.Translate(i18n.Language.English, "Joel"), IsOldTestament = true, Abbreviations = new() { { "JOEL", 36 }, { "JOE", 36 }, { "JL", 36 } } },
                    new() { Id = 37, ChapterCount = 9, Name = i18n.Translate(i18n.Language.English, "Amos"), IsOldTestament = true, Abbreviations = new() { { "AMOS", 37 }, { "AM", 37 } } },
                    new() { Id = 38, ChapterCount = 1, Name = i18n.Translate(i18n.Language.English, "Obadiah"), IsOldTestament = true, Abbreviations = new() { { "OBADIAH", 38 }, { "OBAD", 38 }, { "OB", 38 } } },
                    new() { Id = 39, ChapterCount = 4, Name = i18n.Translate(i18n.Language.English, "Jonah"), IsOldTestament = true, Abbreviations = new() { { "JONAH", 39 }, { "JON", 39 }, { "JNH", 39 } } },
                    new() { Id = 40, ChapterCount = 7, Name = i18n.Translate(i18n.Language.English, "Micah"), IsOldTestament = true, Abbreviations = new() { { "MICAH", 40 }, { "MIC", 40 }, { "MI", 40 }, { "MC", 40 } } },
                    new() { Id = 41, ChapterCount = 3, Name = i18n.Translate(i18n.Language.English, "Nahum"), IsOldTestament = true, Abbreviations = new() { { "NAHUM", 41 }, { "NAH", 41 }, { "NA", 41 } } },
                    new() { Id = 42, ChapterCount = 3, Name = i18n.Translate(i18n.Language.English, "Habakkuk"), IsOldTestament = true, Abbreviations = new() { { "HABAKKUK", 42 }, { "HAB", 42 }, { "HB", 42 } } },
                    new() { Id = 43, ChapterCount = 3, Name = i18n.Translate(i18n.Language.English, "Zephaniah"), IsOldTestament = true, Abbreviations = new() { { "ZEPHANIAH", 43 }, { "ZEPH", 43 }, { "ZEP", 43 }, { "ZP", 43 } } },
                    new() { Id = 44, ChapterCount = 2, Name = i18n.Translate(i18n.Language.English, "Haggai"), IsOldTestament = true, Abbreviations = new() { { "HAGGAI", 44 }, { "HAG", 44 }, { "HG", 44 } } },
                    new() { Id = 45, ChapterCount = 14, Name = i18n.Translate(i18n.Language.English, "Zechariah"), IsOldTestament = true, Abbreviations = new() { { "ZECHARIAH", 45 }, { "ZECH", 45 }, { "ZEC", 45 }, { "ZC", 45 } } },
                    new() { Id = 46, ChapterCount = 4, Name = i18n.Translate(i18n.Language.English, "Malachi"), IsOldTestament = true, Abbreviations = new() { { "MALACHI", 46 }, { "MAL", 46 }, { "ML", 46 } } },
                    new() { Id = 47, ChapterCount = 28, Name = i18n.Translate(i18n.Language.English, "Matthew"), IsOldTestament = false, Abbreviations = new() { { "MATTHEW", 47 }, { "MATT", 47 }, { "MAT", 47 }, { "MT", 47 } } },
                    new() { Id = 48, ChapterCount = 16, Name = i18n.Translate(i18n.Language.English, "Mark"), IsOldTestament = false, Abbreviations = new() { { "MARK", 48 }, { "MAR", 48 }, { "MK", 48 }, { "MRK", 48 } } },
                    new() { Id = 49, ChapterCount = 24, Name = i18n.Translate(i18n.Language.English, "Luke"), IsOldTestament = false, Abbreviations = new() { { "LUKE", 49 }, { "LK", 49 }, { "LU", 49 }, { "LUK", 49 } } },
                    new() { Id = 50, ChapterCount = 21, Name = i18n.Translate(i18n.Language.English, "John"), IsOldTestament = false, Abbreviations = new() { { "JOHN", 50 }, { "JN", 50 }, { "JHN", 50 } } },
                    new() { Id = 51, ChapterCount = 28, Name = i18n.Translate(i18n.Language.English, "Acts"), IsOldTestament = false, Abbreviations = new() { { "ACTS OF THE APOSTLES", 51 }, { "ACTS", 51 }, { "AC", 51 } } },
                    new() { Id = 52, ChapterCount = 16, Name = i18n.Translate(i18n.Language.English, "Romans"), IsOldTestament = false, Abbreviations = new() { { "ROMANS", 52 }, { "ROM", 52 }, { "RM", 52 }, { "RO", 52 } } },
                    new() { Id = 53, ChapterCount = 16, Name = i18n.Translate(i18n.Language.English, "Corinthians1"), IsOldTestament = false, Abbreviations = new() { { "1 CORINTHIANS", 53 }, { "1 COR", 53 }, { "1 CO", 53 } } },
                    new() { Id = 54, ChapterCount = 13, Name = i18n.Translate(i18n.Language.English, "Corinthians2"), IsOldTestament = false, Abbreviations = new() { { "2 CORINTHIANS", 54 }, { "2 COR", 54 }, { "2 CO", 54 } } },
                    new() { Id = 55, ChapterCount = 6, Name = i18n.Translate(i18n.Language.English, "Galatians"), IsOldTestament = false, Abbreviations = new() { { "GALATIANS", 55 }, { "GAL", 55 }, { "GA", 55 } } },
                    new() { Id = 56, ChapterCount = 6, Name = i18n.Translate(i18n.Language.English, "Ephesians"), IsOldTestament = false, Abbreviations = new() { { "EPHESIANS", 56 }, { "EPH", 56 }, { "EP", 56 } } },
                    new() { Id = 57, ChapterCount = 4, Name = i18n.Translate(i18n.Language.English, "Philippians"), IsOldTestament = false, Abbreviations = new() { { "PHILIPPIANS", 57 }, { "PHIL", 57 }, { "PHP", 57 } } },
                    new() { Id = 58, ChapterCount = 4, Name = i18n.Translate(i18n.Language.English, "Colossians"), IsOldTestament = false, Abbreviations = new() { { "COLOSSIANS", 58 }, { "COL", 58 }, { "CO", 58 } } },
                    new() { Id = 59, ChapterCount = 5, Name = i18n.Translate(i18n.Language.English, "Thessalonians1"), IsOldTestament = false, Abbreviations = new() { { "1 THESSALONIANS", 59 }, { "1 THESS", 59 }, { "1 THES", 59 }, { "1 TH", 59 } } },
                    new() { Id = 60, ChapterCount = 3, Name = i18n.Translate(i18n.Language.English, "Thessalonians2"), IsOldTestament = false, Abbreviations = new() { { "2 THESSALONIANS", 60 }, { "2 THESS", 60 }, { "2 THES", 60 }, { "2 TH", 60 } } },
                    new() { Id = 61, ChapterCount = 6, Name = i18n.Translate(i18n.Language.English, "Timothy1"), IsOldTestament = false, Abbreviations = new() { { "1 TIMOTHY", 61 }, { "1 TIM", 61 }, { "1 TM", 61 }, { "1 TI", 61 } } },
                    new() { Id = 62, ChapterCount = 4, Name = i18n.Translate(i18n.Language.English, "Timothy2"), IsOldTestament = false, Abbreviations = new() { { "2 TIMOTHY", 62 }, { "2 TIM", 62 }, { "2 TM", 62 }, { "2 TI", 62 } } },
                    new() { Id = 63, ChapterCount = 3, Name = i18n.Translate(i18n.Language.English, "Titus"), IsOldTestament = false, Abbreviations = new() { { "TITUS", 63 }, { "TIT", 63 }, { "TI", 63 } } },
                    new() { Id = 64, ChapterCount = 1, Name = i18n.Translate(i18n.Language.English, "Philemon"), IsOldTestament = false, Abbreviations = new() { { "PHILEMON", 64 }, { "PHLM", 64 }, { "PHILEM", 64 }, { "PHM", 64 } } },
                    new() { Id = 65, ChapterCount = 13, Name = i18n.Translate(i18n.Language.English, "Hebrews"), IsOldTestament = false, Abbreviations = new() { { "HEBREWS", 65 }, { "HEB", 65 }, { "HE", 65 } } },
                    new() { Id = 66, ChapterCount = 5, Name = i18n.Translate(i18n.Language.English, "James"), IsOldTestament = false, Abbreviations = new() { { "JAMES", 66 }, { "JAS", 66 }, { "JA", 66 } } },
                    new() { Id = 67, ChapterCount = 5, Name = i18n.Translate(i18n.Language.English, "Peter1"), IsOldTestament = false, Abbreviations = new() { { "1 PETER", 67 }, { "1 PET", 67 }, { "1 PT", 67 } } },
                    new() { Id = 68, ChapterCount = 3, Name = i18n.Translate(i18n.Language.English, "Peter2"), IsOldTestament = false, Abbreviations = new() { { "2 PETER", 68 }, { "2 PET", 68 }, { "2 PT", 68 } } },
                    new() { Id = 69, ChapterCount = 5, Name = i18n.Translate(i18n.Language.English, "John1"), IsOldTestament = false, Abbreviations = new() { { "1 JOHN", 69 }, { "1 JN", 69 }, { "1 JO", 69 } } },
                    new() { Id = 70, ChapterCount = 1, Name = i18n.Translate(i18n.Language.English, "John2"), IsOldTestament = false, Abbreviations = new() { { "2 JOHN", 70 }, { "2 JN", 70 }, { "2 JO", 70 } } },
                    new() { Id = 71, ChapterCount = 1, Name = i18n.Translate(i18n.Language.English, "John3"), IsOldTestament = false, Abbreviations = new() { { "3 JOHN", 71 }, { "3 JN", 71 }, { "3 JO", 71 } } },
                    new() { Id = 72, ChapterCount = 1, Name = i18n.Translate(i18n.Language.English, "Jude"), IsOldTestament = false, Abbreviations = new() { { "JUDE", 72 }, { "JU", 72 } } },
                    new() { Id = 73, ChapterCount = 22, Name = i18n.Translate(i18n.Language.English, "Revelation"), IsOldTestament = false, Abbreviations = new() { { "REVELATION", 73 }, { "REV", 73 }, { "RE", 73 }, { "RV", 73 }, { "APOC", 73 }, { "APOCALYPSE", 73 } } },
                },
                ["es"] = new List<Book>
                {
                    new() { Id = 1, ChapterCount = 50, Name = i18n.Translate(i18n.Language.Spanish, "Genesis"), IsOldTestament = true, Abbreviations = new() { { "GÉNESIS", 1 }, { "GÉN", 1 }, { "GN", 1 } } },
                    new() { Id = 2, ChapterCount = 40, Name = i18n.Translate(i18n.Language.Spanish, "Exodus"), IsOldTestament = true, Abbreviations = new() { { "ÉXODO", 2 }, { "ÉXOD", 2 }, { "ÉX", 2 } } },
                    new() { Id = 3, ChapterCount = 27, Name = i18n.Translate(i18n.Language.Spanish, "Leviticus"), IsOldTestament = true, Abbreviations = new() { { "LEVÍTICO", 3 }, { "LEV", 3 }, { "LV", 3 } } },
                    new() { Id = 4, ChapterCount = 36, Name = i18n.Translate(i18n.Language.Spanish, "Numbers"), IsOldTestament = true, Abbreviations = new() { { "NÚMEROS", 4 }, { "NÚM", 4 }, { "NM", 4 } } },
                    new() { Id = 5, ChapterCount = 34, Name = i18n.Translate(i18n.Language.Spanish, "Deuteronomy"), IsOldTestament = true, Abbreviations = new() { { "DEUTERONOMIO", 5 }, { "DEUT", 5 }, { "DT", 5 } } },
                    new() { Id = 6, ChapterCount = 24, Name = i18n.Translate(i18n.Language.Spanish, "Joshua"), IsOldTestament = true, Abbreviations = new() { { "JOSUÉ", 6 }, { "JOS", 6 } } },
                    new() { Id = 7, ChapterCount = 21, Name = i18n.Translate(i18n.Language.Spanish, "Judges"), IsOldTestament = true, Abbreviations = new() { { "JUECES", 7 }, { "JUE", 7 }, { "JC", 7 } } },
                    new() { Id = 8, ChapterCount = 4, Name = i18n.Translate(i18n.Language.Spanish, "Ruth"), IsOldTestament = true, Abbreviations = new() { { "RUT", 8 }, { "RU", 8 }, { "RT", 8 } } },
                    new() { Id = 9, ChapterCount = 31, Name = i18n.Translate(i18n.Language.Spanish, "Samuel1"), IsOldTestament = true, Abbreviations = new() { { "1 SAMUEL", 9 }, { "1 SAM", 9 }, { "1 SM", 9 } } },
                    new() { Id = 10, ChapterCount = 24, Name = i18n.Translate(i18n.Language.Spanish, "Samuel2"), IsOldTestament = true, Abbreviations = new() { { "2 SAMUEL", 10 }, { "2 SAM", 10 }, { "2 SM", 10 } } },
                    new() { Id = 11, ChapterCount = 22, Name = i18n.Translate(i18n.Language.Spanish, "Kings1"), IsOldTestament = true, Abbreviations = new() { { "1 REYES", 11 }, { "1 REY", 11 }, { "1 RE", 11 } } },
                    new() { Id = 12, ChapterCount = 25, Name = i18n.Translate(i18n.Language.Spanish, "Kings2"), IsOldTestament = true, Abbreviations = new() { { "2 REYES", 12 }, { "2 REY", 12 }, { "2 RE", 12 } } },
                    new() { Id = 13, ChapterCount = 29, Name = i18n.Translate(i18n.Language.Spanish, "Chronicles1"), IsOldTestament = true, Abbreviations = new() { { "1 CRÓNICAS", 13 }, { "1 CRÓ", 13 }, { "1 CR", 13 } } },
                    new() { Id = 14, ChapterCount = 36, Name = i18n.Translate(i18n.Language.Spanish, "Chronicles2"), IsOldTestament = true, Abbreviations = new() { { "2 CRÓNICAS", 14 }, { "2 CRÓ", 14 }, { "2 CR", 14 } } },
                    new() { Id = 15, ChapterCount = 10, Name = i18n.Translate(i18n.Language.Spanish, "Ezra"), IsOldTestament = true, Abbreviations = new() { { "ESDRAS", 15 }, { "ESD", 15 }, { "ES", 15 } } },
                    new() { Id = 16, ChapterCount = 13, Name = i18n.Translate(i18n.Language.Spanish, "Nehemiah"), IsOldTestament = true, Abbreviations = new() { { "NEHEMÍAS", 16 }, { "NEH", 16 }, { "NE", 16 } } },
                    new() { Id = 17, ChapterCount = 14, Name = i18n.Translate(i18n.Language.Spanish, "Tobit"), IsOldTestament = true, Abbreviations = new() { { "TOBÍAS", 17 }, { "TOB", 17 } } },
                    new() { Id = 18, ChapterCount = 16, Name = i18n.Translate(i18n.Language.Spanish, "Judith"), IsOldTestament = true, Abbreviations = new() { { "JUDIT", 18 }, { "JDT", 18 } } },
                    new() { Id = 19, ChapterCount = 16, Name = i18n.Translate(i18n.Language.Spanish, "Esther"), IsOldTestament = true, Abbreviations = new() { { "ESTER", 19 }, { "EST", 19 } } },
                    new() { Id = 20, ChapterCount = 16, Name = i18n.Translate(i18n.Language.Spanish, "Maccabees1"), IsOldTestament = true, Abbreviations = new() { { "1 MACABEOS", 20 }, { "1 MAC", 20 } } },
                    new() { Id = 21, ChapterCount = 15, Name = i18n.Translate(i18n.Language.Spanish, "Maccabees2"), IsOldTestament = true, Abbreviations = new() { { "2 MACABEOS", 21 }, { "2 MAC", 21 } } },
                    new() { Id = 22, ChapterCount = 42, Name = i18n.Translate(i18n.Language.Spanish, "Job"), IsOldTestament = true, Abbreviations = new() { { "JOB", 22 }, { "JB", 22 } } },
                    new() { Id = 23, ChapterCount = 150, Name = i18n.Translate(i18n.Language.Spanish, "Psalms"), IsOldTestament = true, Abbreviations = new() { { "SALMOS", 23 }, { "SAL", 23 } } },
                    new() { Id = 24, ChapterCount = 31, Name = i18n.Translate(i18n.Language.Spanish, "Proverbs"), IsOldTestament = true, Abbreviations = new() { { "PROVERBIOS", 24 }, { "PROV", 24 }, { "PRO", 24 }, { "PR", 24 } } },
                    new() { Id = 25, ChapterCount = 12, Name = i18n.Translate(i18n.Language.Spanish, "Ecclesiastes"), IsOldTestament = true, Abbreviations = new() { { "ECLESIASTÉS", 25 }, { "ECL", 25 }, { "EC", 25 } } },
                    new() { Id = 26, ChapterCount = 8, Name = i18n.Translate(i18n.Language.Spanish, "SongOfSongs"), IsOldTestament = true, Abbreviations = new() { { "CANTAR DE LOS CANTARES", 26 }, { "CANT", 26 } } },
                    new() { Id = 27, ChapterCount = 19, Name = i18n.Translate(i18n.Language.Spanish, "Wisdom"), IsOldTestament = true, Abbreviations = new() { { "SABIDURÍA", 27 }, { "SAB", 27 } } },
                    new() { Id = 28, ChapterCount = 51, Name = i18n.Translate(i18n.Language.Spanish, "Sirach"), IsOldTestament = true, Abbreviations = new() { { "SIRÁCIDES", 28 }, { "SIR", 28 }, { "SI", 28 } } },
                    new() { Id = 29, ChapterCount = 66, Name = i18n.Translate(i18n.Language.Spanish, "Isaiah"), IsOldTestament = true, Abbreviations = new() { { "ISAÍAS", 29 }, { "IS", 29 } } },
                    new() { Id = 30, ChapterCount = 52, Name = i18n.Translate(i18n.Language.Spanish, "Jeremiah"), IsOldTestament = true, Abbreviations = new() { { "JEREMÍAS", 30 }, { "JER", 30 }, { "JR", 30 } } },
                    new() { Id = 31, ChapterCount = 5, Name = i18n.Translate(i18n.Language.Spanish, "Lamentations"), IsOldTestament = true, Abbreviations = new() { { "LAMENTACIONES", 31 }, { "LAM", 31 } } },
                    new() { Id = 32, ChapterCount = 6, Name = i18n.Translate(i18n.Language.Spanish, "Baruch"), IsOldTestament = true, Abbreviations = new() { { "BARUC", 32 }, { "BAR", 32 }, { "BA", 32 } } },
                    new() { Id = 33, ChapterCount = 48, Name = i18n.Translate(i18n.Language.Spanish, "Ezekiel"), IsOldTestament = true, Abbreviations = new() { { "EZEQUIEL", 33 }, { "EZEQ", 33 }, { "EZ", 33 } } },
                    new() { Id = 34, ChapterCount = 14, Name = i18n.Translate(i18n.Language.Spanish, "Daniel"), IsOldTestament = true, Abbreviations = new() { { "DANIEL", 34 }, { "DAN", 34 }, { "DN", 34 } } },
                    new() { Id = 35, ChapterCount = 14, Name = i18n.Translate(i18n.Language.Spanish, "Hosea"), IsOldTestament = true, Abbreviations = new() { { "OSEAS", 35 }, { "OS", 35 } } },
                    new() { Id = 36, ChapterCount = 3, Name = i18n.Translate(i18n.Language.Spanish, "Joel"), IsOldTestament = true, Abbreviations = new() { { "JOEL", 36 }, { "JL", 36 } } },
                    new() { Id = 37, ChapterCount = 9, Name = i18n.Translate(i18n.Language.Spanish, "Amos"), IsOldTestament = true, Abbreviations = new() { { "AMÓS", 37 }, { "AM", 37 } } },
                    new() { Id = 38, ChapterCount = 1, Name = i18n.Translate(i18n.Language.Spanish, "Obadiah"), IsOldTestament = true, Abbreviations = new() { { "ABDÍAS", 38 }, { "ABD", 38 } } },
                    new() { Id = 39, ChapterCount = 4, Name = i18n.Translate(i18n.Language.Spanish, "Jonah"), IsOldTestament = true, Abbreviations = new() { { "JONÁS", 39 }, { "JON", 39 } } },
                    new() { Id = 40, ChapterCount = 7, Name = i18n.Translate(i18n.Language.Spanish, "Micah"), IsOldTestament = true, Abbreviations = new() { { "MIQUEAS", 40 }, { "MIQ", 40 }, { "MI", 40 } } },
                    new() { Id = 41, ChapterCount = 3, Name = i18n.Translate(i18n.Language.Spanish, "Nahum"), IsOldTestament = true, Abbreviations = new() { { "NAHÚN", 41 }, { "NAH", 41 }, { "NA", 41 } } },
                    new() { Id = 42, ChapterCount = 3, Name = i18n.Translate(i18n.Language.Spanish, "Habakkuk"), IsOldTestament = true, Abbreviations = new() { { "HABACUC", 42 }, { "HAB", 42 } } },
                    new() { Id = 43, ChapterCount = 3, Name = i18n.Translate(i18n.Language.Spanish, "Zephaniah"), IsOldTestament = true, Abbreviations = new() { { "SOFONÍAS", 43 }, { "SOF", 43 }, { "SO", 43 } } },
                    new() { Id = 44, ChapterCount = 2, Name = i18n.Translate(i18n.Language.Spanish, "Haggai"), IsOldTestament = true, Abbreviations = new() { { "AGEO", 44 }, { "AG", 44 } } },
                    new() { Id = 45, ChapterCount = 14, Name = i18n.Translate(i18n.Language.Spanish, "Zechariah"), IsOldTestament = true, Abbreviations = new() { { "ZACARÍAS", 45 }, { "ZAC", 45 }, { "ZA", 45 } } },
                    new() { Id = 46, ChapterCount = 4, Name = i18n.Translate(i18n.Language.Spanish, "Malachi"), IsOldTestament = true, Abbreviations = new() { { "MALAQUÍAS", 46 }, { "MAL", 46 } } },
                    new() { Id = 47, ChapterCount = 28, Name = i18n.Translate(i18n.Language.Spanish, "Matthew"), IsOldTestament = false, Abbreviations = new() { { "MATEO", 47 }, { "MAT", 47 }, { "MT", 47 } } },
                    new() { Id = 48, ChapterCount = 16, Name = i18n.Translate(i18n.Language.Spanish, "Mark"), IsOldTestament = false, Abbreviations = new() { { "MARCOS", 48 }, { "MAR", 48 }, { "MC", 48 } } },
                    new() { Id = 49, ChapterCount = 24, Name = i18n.Translate(i18n.Language.Spanish, "Luke"), IsOldTestament = false, Abbreviations = new() { { "LUCAS", 49 }, { "LUC", 49 }, { "LC", 49 } } },
                    new() { Id = 50, ChapterCount = 21, Name = i18n.Translate(i18n.Language.Spanish, "John"), IsOldTestament = false, Abbreviations = new() { { "JUAN", 50 }, { "JU", 50 }, { "JN", 50 } } },
                    new() { Id = 51, ChapterCount = 28, Name = i18n.Translate(i18n.Language.Spanish, "Acts"), IsOldTestament = false, Abbreviations = new() { { "HECHOS", 51 }, { "HECH", 51 }, { "HCH", 51 }, { "HE", 51 } } },
                    new() { Id = 52, ChapterCount = 16, Name = i18n.Translate(i18n.Language.Spanish, "Romans"), IsOldTestament = false, Abbreviations = new() { { "ROMANOS", 52 }, { "ROM", 52 } } },
                    new() { Id = 53, ChapterCount = 16, Name = i18n.Translate(i18n.Language.Spanish, "Corinthians1"), IsOldTestament = false, Abbreviations = new() { { "1 CORINTIOS", 53 }, { "1 COR", 53 }, { "1 CO", 53 } } },
                    new() { Id = 54, ChapterCount = 13, Name = i18n.Translate(i18n.Language.Spanish, "Corinthians2"), IsOldTestament = false, Abbreviations = new() { { "2 CORINTIOS", 54 }, { "2 COR", 54 }, { "2 CO", 54 } } },
                    new() { Id = 55, ChapterCount = 6, Name = i18n.Translate(i18n.Language.Spanish, "Galatians"), IsOldTestament = false, Abbreviations = new() { { "GÁLATAS", 55 }, { "GÁL", 55 } } },
                    new() { Id = 56, ChapterCount = 6, Name = i18n.Translate(i18n.Language.Spanish, "Ephesians"), IsOldTestament = false, Abbreviations = new() { { "EFESIOS", 56 }, { "EFES", 56 }, { "EF", 56 } } },
                    new() { Id = 57, ChapterCount = 4, Name = i18n.Translate(i18n.Language.Spanish, "Philippians"), IsOldTestament = false, Abbreviations = new() { { "FILIPENSES", 57 }, { "FIL", 57 }, { "FLP", 57 } } },
                    new() { Id = 58, ChapterCount = 4, Name = i18n.Translate(i18n.Language.Spanish, "Colossians"), IsOldTestament = false, Abbreviations = new() { { "COLOSENSES", 58 }, { "COL", 58 } } },
                    new() { Id = 59, ChapterCount = 5, Name = i18n.Translate(i18n.Language.Spanish, "Thessalonians1"), IsOldTestament = false, Abbreviations = new() { { "1 TESALONICENSES", 59 }, { "1 TES", 59 } } },
                    new() { Id = 60, ChapterCount = 3, Name = i18n.Translate(i18n.Language.Spanish, "Thessalonians2"), IsOldTestament = false, Abbreviations = new() { { "2 TESALONICENSES", 60 }, { "2 TES", 60 } } },
                    new() { Id = 61, ChapterCount = 6, Name = i18n.Translate(i18n.Language.Spanish, "Timothy1"), IsOldTestament = false, Abbreviations = new() { { "1 TIMOTEO", 61 }, { "1 TIM", 61 } } },
                    new() { Id = 62, ChapterCount = 4, Name = i18n.Translate(i18n.Language.Spanish, "Timothy2"), IsOldTestament = false, Abbreviations = new() { { "2 TIMOTEO", 62 }, { "2 TIM", 62 } } },
                    new() { Id = 63, ChapterCount = 3, Name = i18n.Translate(i18n.Language.Spanish, "Titus"), IsOldTestament = false, Abbreviations = new() { { "TITO", 63 }, { "TIT", 63 }, { "TI", 63 } } },
                    new() { Id = 64, ChapterCount = 1, Name = i18n.Translate(i18n.Language.Spanish, "Philemon"), IsOldTestament = false, Abbreviations = new() { { "FILEMÓN", 64 }, { "FILEM", 64 }, { "FLM", 64 } } },
                    new() { Id = 65, ChapterCount = 13, Name = i18n.Translate(i18n.Language.Spanish, "Hebrews"), IsOldTestament = false, Abbreviations = new() { { "HEBREOS", 65 }, { "HEB", 65 } } },
                    new() { Id = 66, ChapterCount = 5, Name = i18n.Translate(i18n.Language.Spanish, "James"), IsOldTestament = false, Abbreviations = new() { { "SANTIAGO", 66 }, { "SANT", 66 }, { "STGO", 66 }, { "ST", 66 } } },
                    new() { Id = 67, ChapterCount = 5, Name = i18n.Translate(i18n.Language.Spanish, "Peter1"), IsOldTestament = false, Abbreviations = new() { { "1 PEDRO", 67 }, { "1 PE", 67 } } },
                    new() { Id = 68, ChapterCount = 3, Name = i18n.Translate(i18n.Language.Spanish, "Peter2"), IsOldTestament = false, Abbreviations = new() { { "2 PEDRO", 68 }, { "2 PE", 68 } } },
                    new() { Id = 69, ChapterCount = 5, Name = i18n.Translate(i18n.Language.Spanish, "John1"), IsOldTestament = false, Abbreviations = new() { { "1 JUAN", 69 }, { "1 JN", 69 } } },
                    new() { Id = 70, ChapterCount = 1, Name = i18n.Translate(i18n.Language.Spanish, "John2"), IsOldTestament = false, Abbreviations = new() { { "2 JUAN", 70 }, { "2 JN", 70 } } },
                    new() { Id = 71, ChapterCount = 1, Name = i18n.Translate(i18n.Language.Spanish, "John3"), IsOldTestament = false, Abbreviations = new() { { "3 JUAN", 71 }, { "3 JN", 71 } } },
                    new() { Id = 72, ChapterCount = 1, Name = i18n.Translate(i18n.Language.Spanish, "Jude"), IsOldTestament = false, Abbreviations = new() { { "JUDAS", 72 }, { "JDS", 72 }, { "JUD", 72 } } },
                    new() { Id = 73, ChapterCount = 22, Name = i18n.Translate(i18n.Language.Spanish, "Revelation"), IsOldTestament = false, Abbreviations = new() { { "APOCALIPSIS", 73 }, { "APOC", 73 }, { "AP", 73 } } },
                },
            };

            // Projects each book list to its names in the same order, so positions line up with
            // Books. For example, position 22 in either list is the name of the book with Id 23
            // and 150 chapters. ToList builds a separate list, so reordering this names list does
            // not reorder the book list.
            i18nBookNames = new()
            {
                ["en"] = i18nBooks["en"].Select(b => b.Name).ToList(),
                ["es"] = i18nBooks["es"].Select(b => b.Name).ToList(),
            };

            // This step must come after i18nBooks is set, because MergedAbbreviations walks those
            // lists. Each language gets its own map, so one abbreviation can point to different
            // ids per language: "JU" is 72 in English and 50 in Spanish.
            i18nBookAbbreviations = new()
            {
                ["en"] = MergedAbbreviations(i18nBooks["en"]),
                ["es"] = MergedAbbreviations(i18nBooks["es"]),
            };

            // This step must come after i18nBookAbbreviations is set, because it joins that map's
            // keys. The keys contain only letters (some accented), digits and spaces, as in "1
            // SAM", so none of them carries regex metacharacters. The order of the alternatives is
            // the order in which the dictionary enumerates its keys. In an alternation the first
            // alternative that matches at a position is taken, so where one key is a prefix of
            // another (GE, GEN, GENESIS), that order decides which one matches. Keys GENESIS, GEN
            // and GE enumerated in that order join to "GENESIS|GEN|GE".
            i18nBookAbbreviationsRegexPattern = new()
            {
                ["en"] = string.Join("|", i18nBookAbbreviations["en"].Keys),
                ["es"] = string.Join("|", i18nBookAbbreviations["es"].Keys),
            };
        }

        /// <summary>
        /// Returns the stored list for App.CurrentLanguage, not a copy. The language must be
        /// exactly "en" or "es" (ordinal, case-sensitive). Any other value makes the Dictionary
        /// indexer throw KeyNotFoundException, and null makes it throw ArgumentNullException. With
        /// "es" current, Books[0] has Id 1, 50 chapters and the abbreviations GÉNESIS, GÉN and GN.
        /// </summary>
        public static List<Book> Books { get => i18nBooks[App.CurrentLanguage]; }

        /// <summary>
        /// Follows the same language rule as Books and returns the shared list. The list runs
        /// parallel to Books, so a position picked from it, such as 22, maps back to id 23 by
        /// adding one.
        /// </summary>
        public static List<string> BookNames { get => i18nBookNames[App.CurrentLanguage]; }

        /// <summary>
        /// Follows the same language rule as Books and returns the shared merged map itself. With
        /// "en" current, "1 SAM" gives 9 and "REV" gives 73. "1 Sam" and "1SAM" are absent, because
        /// keys are upper case and keep the space. Reading a missing key through the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, int> BookAbbreviations { get => i18nBookAbbreviations[App.CurrentLanguage]; }

        /// <summary>
        /// Follows the same language rule as Books and returns the string joined once in the
        /// constructor. It switches with App.CurrentLanguage but does not change if
        /// BookAbbreviations is edited later.
        /// </summary>
        public static string BookAbbreviationsRegexPattern { get => i18nBookAbbreviationsRegexPattern[App.CurrentLanguage]; }
    }
}
