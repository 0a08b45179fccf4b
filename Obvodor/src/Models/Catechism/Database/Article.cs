/*
 * SQLite row for a catechism article, with ids placing it under its part, section and chapter. Its
 * fallback display title reads as the Framework.i18n.Article label, then article_id and title.
 */
using SQLite;

namespace Obvodor.Models.Catechism.Database
{
    public class Article : CatechismBaseModel
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public int part_id { get; set; }

        public int section_id { get; set; }

        public int chapter_id { get; set; }

        public int article_id { get; set; }

        public Article()
        {
            Format = () => $"{Framework.i18n.Article} {article_id}: {title}";
        }
    }
}
