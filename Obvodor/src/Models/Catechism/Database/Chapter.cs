/*
 * SQLite row for a chapter keyed by chapter_id, with its part and section ids. Its fallback
 * display title is the Framework.i18n.Chapter label, then chapter_id and title.
 */
using SQLite;

namespace Obvodor.Models.Catechism.Database
{
    public class Chapter : CatechismBaseModel
    {
        [PrimaryKey]
        public int chapter_id { get; set; }

        public int part_id { get; set; }

        public int section_id { get; set; }

        public Chapter()
        {
            Format = () => $"{Framework.i18n.Chapter} {chapter_id}: {title}";
        }
    }
}
