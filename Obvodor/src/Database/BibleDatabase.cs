/*
 * Reads the Bible SQLite store: book and verse lookups, chapter lists, citation parsing and a
 * search that mixes book-name suggestions with verse text matches. Every query goes through the
 * connection inherited from SQLiteDatabase, so the first call opens Bible.db3. IsValid compares
 * the store's Info version against the app's required Bible version. GetCitation and Search both
 * turn free text into book, chapter and verse numbers before querying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Obvodor.Extensions;
using Obvodor.Models.Bible;
using System.Diagnostics;
using System.Text.RegularExpressions;


namespace Obvodor.Database
{
    public class BibleDatabase : SQLiteDatabase
    {
        public override string Name => "Bible.db3";

        /// <summary>
        /// A failure while reading Info leaves version at 0. If App.State.Globals.Versions is null,
        /// comparing against a null int? is false, so the store counts as invalid.
        /// </summary>
        public override async Task<bool> IsValid()
        {
            if (Database == null) return false;

            var version = 0;

            try {
                version = (await GetInfo()).version;
            } catch { }

            return version >= App.State.Globals.Versions?.Bible;
        }

        public Task<Info> GetInfo ()
        {
            return Database.Table<Info>().FirstAsync();
        }

        public Task<Book> GetBook (int book_id)
        {
            return Database.FindAsync<Book>(b => b.Id == book_id);
        }

        public Task<Book> GetBook (string bookName)
        {
            // Case-insensitive substring match on the book name; a single book is returned even
            // when several names contain the text.
            return Database.FindAsync<Book>(b => b.Name.ToLower().Contains(bookName.ToLower()));
        }

        public Task<List<Book>> GetBooks ()
        {
            return Database.Table<Book>().OrderBy(m => m.Id).ToListAsync();
        }

        /// <summary>
        /// Parses citations such as "John 3:16-18, 20; 4:1". Semicolon groups are handled one at a
        /// time, and every comma-separated verse or range in a group uses that group's single
        /// chapter. This example yields John 3:16, 17, 18 and 20, followed by 4:1. Returns null
        /// when the first group has no colon, when no book matches, or when any step throws.
        /// </summary>
        public async Task<ListGrouping<Book, Verse>> GetCitation (string citation)
        {
            List<Verse> verses;
            // The optional leading digit and space allow numbered books, so "1 John 2:3" gives "1
            // John".
            string bookName = Regex.Match(citation, @"^(?<book>\d?\s?\w+)", RegexOptions.ExplicitCapture).Groups["book"].Value;
            string[] groups = citation.Split(';');

            var parts = Regex.Split(groups[0], @"\s*:\s*");
            if (parts.Length < 2) return null;
            // The chapter is the run of digits at the end of the text before the colon, for
            // example "3" from "John 3".
            string chapter = Regex.Match(parts[0], @"\d+\s*$").Value.Trim();

            string[] verseRange = Regex.Split(parts[1], @"\s*,\s*");

            try
            {
                // Matches the exact name, or any book whose abbreviations text contains it; only
                // the first returned row is used.
                var book = await Database.QueryAsync<Book>("SELECT * FROM Book WHERE name = ? OR abbreviations LIKE ? COLLATE NOCASE", bookName, $"%{bookName}%");
                if (book.Count == 0) return null;

                // All verses of the book are loaded once and then filtered in memory for each
                // range below.
                var allVerses = await Database.QueryAsync<Verse>("SELECT * FROM Verse WHERE book_id = ?", book[0].Id);

                verses = new List<Verse>();
                foreach (var range in verseRange)
                {
                    if (range.Contains('-'))
                    {
                        string[] splitRange = range.Split('-');
                        int starting = Int32.Parse(splitRange[0]);
                        Match match = Regex.Match(splitRange[1], @"^\d+");
                        // Only the leading digits of the range end are parsed, so "18a" ends at
                        // 18; a non-numeric start throws and falls into the catch.
                        int ending = Int32.Parse(match.Captures[0].Value);

                        allVerses.FindAll(c => c.chapter == Int32.Parse(chapter) && c.verse_num >= starting && c.verse_num <= ending)
                                 .ForEach(c => verses.Add(c));
                    }
                    else
                    {
                        allVerses.FindAll(c => c.chapter == Int32.Parse(chapter) && c.verse_num == Int32.Parse(range))
                                 .ForEach(c => verses.Add(c));
                    }
                }

                if (groups.Length > 1)
                {
                    // The remaining groups are parsed recursively with the book name prefixed, so
                    // "John 3:16; 4:1" continues as "John  4:1", and those verses are appended
                    // after this group's.
                    var newGrouping = await GetCitation($"{bookName} {string.Join(";", groups.Skip(1))}");
                    
                    return new ListGrouping<Book, Verse>(book[0], verses.Concat(newGrouping.ToList()));
                }

                return new ListGrouping<Book, Verse>(book[0], verses);
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Citation: {bookName} {parts[0]}:{parts[1]}\n{e.Message}");
                return null;
            }
        }

        /// <summary>
        /// GROUP BY chapter yields one Verse row per distinct chapter; only its chapter number is
        /// kept, then the list is sorted ascending.
        /// </summary>
        public async Task<List<int>> GetChapterNumbers (int bookId)
        {
            var chapterNumbers = new List<int>();
            (await Database.QueryAsync<Verse>("SELECT * FROM Verse WHERE book_id = ? GROUP BY chapter", bookId))
                .ForEach(obj => chapterNumbers.Add(obj.chapter));
            chapterNumbers.Sort();
            return chapterNumbers;
        }

        /// <summary>
        /// Wraps each ascending chapter number in a Chapter that carries the book id.
        /// </summary>
        public async Task<List<Chapter>> GetChapters (int bookId)
        {
            return (await App.BibleDatabase.GetChapterNumbers(bookId))
                .Select(i => new Chapter(){BookId = bookId, Number = i})
                .ToList();
        }

        public Task<List<Verse>> GetVerses (int bookId)
        {
            return Database.QueryAsync<Verse>("SELECT * FROM Verse WHERE book_id = ?", bookId);
        }

        /// <summary>
        /// Returns the verses of the book whose chapter appears anywhere in the list.
        /// </summary>
        public Task<List<Verse>> GetVerses (int bookId, List<int> chapterNumbers)
        {
            return Database.Table<Verse>().Where(v => v.book_id == bookId
                && chapterNumbers.Contains(v.chapter)).ToListAsync();
        }

        public Task<List<Verse>> GetVerses (int bookId, List<int> chapterNumbers,
            List<int> verseNumbers)
        {
            return Database.Table<Verse>().Where(v => v.book_id == bookId
                && chapterNumbers.Contains(v.chapter) && verseNumbers.Contains(v.verse_num))
                    .ToListAsync();
        }

        public Task<Verse> GetVerse (int bookId, int chapter, int verseNum)
        {
            return Database.FindAsync<Verse>(v => v.book_id == bookId
                && v.chapter == chapter && v.verse_num == verseNum);
        }

        public Task<int> VerseCountForChapter(int bookId, int chapter)
        {
            return Database.Table<Verse>().Where(v => v.book_id == bookId
                && v.chapter == chapter).CountAsync();
        }

        /// <summary>
        /// Returns the synthetic citation entries first. When str is longer than two characters and
        /// includeDbResults is set, it then appends up to 200 verses whose text contains str,
        /// ignoring case.
        /// </summary>
        public async Task<List<Verse>> Search (string str, bool includeDbResults = true)
        {
            // For "jn 3:16" the groups are book "jn", chapter "3" and verse "16". An empty chapter
            // or verse becomes 1, so "gen" gives entries at chapter 1, verse 1.
            var result = Regex.Match(str, @"(?<book>[0-9]?\s*[a-z]+)\s*(?<chapter>\d*)[ :]*(?<verse>\d*)",
                RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);

            if (!Int32.TryParse(result.Groups["chapter"]?.Value, out int chapter))
                chapter = 1;

            if (!Int32.TryParse(result.Groups["verse"]?.Value, out int verse))
                verse = 1;

            // Book ids come from the English abbreviation keys that contain the upper-cased book
            // text. If str has no letters, the match fails and the book group is empty. Every key
            // contains "", so every book in the table is offered.
            int[] ids = Models.Bible.Bible.i18nBookAbbreviations["en"]
                .Where(b => b.Key.Contains(result.Groups["book"].Value.ToUpper()))
                .Select(b => b.Value).ToArray();

            var query = string.Join(",", ids);
            var dbResult = await Database.QueryAsync<Book>($"SELECT * FROM Book WHERE id IN ({query})");
                        
            // These entries are not stored verses: both citation and verse text hold the "Name
            // chapter:verse" string, with the Book attached.
            var citations = dbResult.Select(b => {
                var citation = $"{b.Name} {chapter}:{verse}";

                return new Verse() { book = b, chapter = chapter, verse_num = verse,
                    citation = citation, verse = citation
                };
            }).ToList();

            // also match all text strings based using LIKE '%str%'
            if (str.Length > 2 && includeDbResults)
            {
                var words = await Database.Table<Verse>().Where(v => v.verse.ToLower().Contains(str.ToLower()))
                    .Take(200).ToListAsync();

                foreach (var w in words) {
                    // Tags each text hit with the search string it matched.
                    w.query = str;
                    citations.Add(w);
                };
            }

            return citations;
        }
    }
}
