/*
 * Read-only queries over the catechism SQLite store, organised as parts, sections, chapters,
 * articles and paragraphs, with subsections under chapters and articles. Each query below the part
 * level filters on the whole chain of parent ids it is given and orders results by the child's own
 * id. IsValid only checks that the Info row carries a positive version, whereas the Bible store
 * compares against a required version.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Obvodor.Models.Catechism.Database;

using SQLite;

namespace Obvodor.Database
{
    public class CatechismDatabase : SQLiteDatabase
    {
        public override string Name => "Catechism.db3";

        /// <summary>
        /// A missing or unreadable Info row leaves version at 0, which counts as invalid.
        /// </summary>
        public override async Task<bool> IsValid()
        {
            if (Database == null) return false;

            var version = 0;

            try {
                version = (await GetInfo()).version;
            } catch { }

            return version > 0;
        }

        /// <summary>
        /// Returns the first Info row, which is the only input IsValid relies on.
        /// </summary>
        public Task<Info> GetInfo ()
        {
            return Database.Table<Info>().FirstAsync();
        }

        public Task<Part> GetPart (int partId)
        {
            return Database.FindAsync<Part>(k => k.part_id == partId);
        }

        public Task<List<Part>> GetParts ()
        {
            return Database.Table<Part>().OrderBy(p => p.part_id).ToListAsync();
        }

        /// <summary>
        /// A section is matched on both part and section id; the section id alone is not used as a
        /// key.
        /// </summary>
        public Task<Section> GetSection (int partId, int sectionId)
        {
            return Database.FindAsync<Section>(k => k.part_id == partId &&
                k.section_id == sectionId);
        }

        public Task<List<Section>> GetSections (int partId)
        {
            return Database.Table<Section>().Where(s => s.part_id == partId)
                .OrderBy(s => s.section_id).OrderBy(s => s.section_id).ToListAsync();
        }

        /// <summary>
        /// An article needs all four ids, so a chapter id taken from another section finds nothing.
        /// </summary>
        public Task<Article> GetArticle (int partId, int sectionId, int chapterId, int articleId)
        {
            return Database.FindAsync<Article>(k => k.part_id == partId &&
                k.section_id == sectionId && k.chapter_id == chapterId && k.article_id == articleId);
        }

        /// <summary>
        /// Skips the chapter filter, so it returns the articles of every chapter in the section,
        /// merged in article id order.
        /// </summary>
        public Task<List<Article>> GetArticles (int partId, int sectionId)
        {
            return Database.Table<Article>().Where(a => a.part_id == partId &&
                a.section_id == sectionId).OrderBy(a => a.article_id).ToListAsync();
        }

        public Task<List<Article>> GetArticles (int partId, int sectionId, int chapterId)
        {
            return Database.Table<Article>().Where(a => a.part_id == partId &&
                a.section_id == sectionId && a.chapter_id == chapterId)
                    .OrderBy(a => a.article_id).ToListAsync();
        }

        public Task<Chapter> GetChapter (int partId, int sectionId, int chapterId)
        {
            return Database.FindAsync<Chapter>(k => k.part_id == partId &&
                k.section_id == sectionId && k.chapter_id == chapterId);
        }

        public Task<List<Chapter>> GetChapters (int partId, int sectionId)
        {
            return Database.Table<Chapter>().Where(c => c.part_id == partId &&
                c.section_id == sectionId).OrderBy(c => c.chapter_id).ToListAsync();
        }

        /// <summary>
        /// Paragraphs are looked up by paragraph_id alone with no parent ids, unlike chapters and
        /// articles.
        /// </summary>
        public Task<Paragraph> GetParagraph (int paragraph_id)
        {
            return Database.FindAsync<Paragraph>(k => k.paragraph_id == paragraph_id);
        }

        /// <summary>
        /// Returns the paragraphs whose id is in the list, sorted by id whatever the list's order;
        /// ids with no row are simply absent.
        /// </summary>
        public Task<List<Paragraph>> GetParagraphs (List<int> paragraphNumbers)
        {
            return Database.Table<Paragraph>().Where(p => paragraphNumbers.Contains(p.paragraph_id))
                .OrderBy(p => p.paragraph_id).ToListAsync();
        }

        /// <summary>
        /// From here each overload narrows by one more level: part; then part and section; then
        /// chapter; then article. All of them sort by paragraph id.
        /// </summary>
        public Task<List<Paragraph>> GetParagraphs (int partId)
        {
            return Database.Table<Paragraph>().Where(p => p.part_id == partId)
                .OrderBy(p => p.paragraph_id).ToListAsync();
        }

        public Task<List<Paragraph>> GetParagraphs (int partId, int sectionId)
        {
            return Database.Table<Paragraph>().Where(p => p.part_id == partId &&
                p.section_id == sectionId).OrderBy(p => p.paragraph_id).ToListAsync();
        }

        public Task<List<Paragraph>> GetParagraphs(int partId, int sectionId, int chapterId)
        {
            return Database.Table<Paragraph>().Where(p => p.part_id == partId &&
                p.section_id == sectionId && p.chapter_id == chapterId)
                    .OrderBy(p => p.paragraph_id).ToListAsync();
        }

        public Task<List<Paragraph>> GetParagraphs (int partId, int sectionId, int chapterId,
            int articleId)
        {
            return Database.Table<Paragraph>().Where(p => p.part_id == partId &&
                p.section_id == sectionId && p.chapter_id == chapterId && p.article_id == articleId)
                    .OrderBy(p => p.paragraph_id).ToListAsync();
        }

        /// <summary>
        /// Returns the subsections of a chapter across all its articles; the next overload narrows
        /// them to one article.
        /// </summary>
        public Task<List<Subsection>> GetSubsections(int partId, int sectionId,
            int chapterId)
        {
            return Database.Table<Subsection>().Where(s => s.part_id == partId &&
                s.section_id == sectionId && s.chapter_id == chapterId).OrderBy(s => s.subsection_id)
                    .ToListAsync();
        }

        public Task<List<Subsection>> GetSubsections(int partId, int sectionId,
            int chapterId, int articleId)
        {
            return Database.Table<Subsection>().Where(s => s.part_id == partId &&
                s.section_id == sectionId && s.chapter_id == chapterId && s.article_id == articleId)
                    .OrderBy(s => s.subsection_id).ToListAsync();
        }

        /// <summary>
        /// Case-insensitive substring match on paragraph text, with no cap on the number of results
        /// and no ordering.
        /// </summary>
        public Task<List<Paragraph>> Search (string str)
        {
            return Database.Table<Paragraph>().Where(v => v.text.ToLower().Contains(str.ToLower()))
                .ToListAsync();
        }
    }
}
