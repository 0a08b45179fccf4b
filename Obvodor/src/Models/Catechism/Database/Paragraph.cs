/*
 * SQLite row for one catechism paragraph, with ids for every level above it, plus text and
 * subtext. It sets no Format, so formattedTitle stays null unless it is assigned.
 */
using SQLite;

namespace Obvodor.Models.Catechism.Database
{
    public class Paragraph : CatechismBaseModel
    {
        [PrimaryKey, AutoIncrement]
        public int paragraph_id { get; set; }

        public int part_id { get; set; }

        public int section_id { get; set; }

        public int chapter_id { get; set; }

        public int article_id { get; set; }

        public int subsection_id { get; set; }

        public string text { get; set; }

        public string subtext { get; set; }

        /// <summary>
        /// Joins five ids with dots and leaves subsection_id out; part 1, section 2, chapter 3,
        /// article 4, paragraph 27 gives "1.2.3.4.27".
        /// </summary>
        public string citation => $"{part_id}.{section_id}.{chapter_id}.{article_id}.{paragraph_id}";
    }
}
