/*
 * SQLite row for a subsection keyed by subsection_id, with its part, section, chapter and article
 * ids. Its fallback display title is the raw title, so formattedTitle is null when title is null.
 */
using SQLite;

namespace Obvodor.Models.Catechism.Database
{
    public class Subsection : CatechismBaseModel
    {
        [PrimaryKey]
        public int subsection_id { get; set; }

        public int part_id { get; set; }

        public int section_id { get; set; }

        public int chapter_id { get; set; }

        public int article_id { get; set; }

        public Subsection()
        {
            Format = () => title;
        }
    }
}
