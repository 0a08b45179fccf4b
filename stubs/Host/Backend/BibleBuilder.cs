// Stand-in for the Bible database the app downloads from Storage ({lang}/Bible.db3): built once into the state folder's
// storage from data/bible.json ({version, notes, books: [{id, name, abbreviations, ot, chapters: {n: {verse: text}}}]}),
// with the tables Book, Verse and Info as Models/Bible and Database/BibleDatabase read them.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SQLite;

namespace Obvodor.Host.Backend
{
    public static class BibleBuilder
    {
        class Source
        {
            public int Version { get; set; }
            public string Notes { get; set; }
            public List<BookSource> Books { get; set; }
        }

        class BookSource
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Abbreviations { get; set; }
            public bool Ot { get; set; }
            public Dictionary<int, Dictionary<int, string>> Chapters { get; set; }
        }

        /// <summary>
        /// Writes {stateDir}/storage/en/Bible.db3 when it is missing; returns its path.
        /// </summary>
        public static string Build(string dataDir, string stateDir)
        {
            var file = Path.Combine(stateDir, "storage", "en", "Bible.db3");
            var sourceFile = Path.Combine(dataDir, "bible.json");
            if (File.Exists(file) || !File.Exists(sourceFile))
                return file;
            var source = JsonConvert.DeserializeObject<Source>(File.ReadAllText(sourceFile));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var db = new SQLiteConnection(file + ".part"))
            {
                db.RunInTransaction(() =>
                {
                    db.Execute("CREATE TABLE Book (id INTEGER PRIMARY KEY, name TEXT, is_ot INTEGER, abbreviations TEXT)");
                    db.Execute("CREATE TABLE Verse (book_id INTEGER, chapter INTEGER, verse_num INTEGER, verse TEXT)");
                    db.Execute("CREATE TABLE Info (version INTEGER, notes TEXT)");
                    db.Execute("INSERT INTO Info (version, notes) VALUES (?, ?)", source.Version, source.Notes);
                    foreach (var book in source.Books)
                    {
                        db.Execute("INSERT INTO Book (id, name, is_ot, abbreviations) VALUES (?, ?, ?, ?)", book.Id, book.Name, book.Ot ? 1 : 0, book.Abbreviations);
                        foreach (var chapter in book.Chapters)
                            foreach (var verse in chapter.Value)
                                db.Execute("INSERT INTO Verse (book_id, chapter, verse_num, verse) VALUES (?, ?, ?, ?)", book.Id, chapter.Key, verse.Key, verse.Value);
                    }
                });
            }
            File.Move(file + ".part", file);
            return file;
        }
    }
}
