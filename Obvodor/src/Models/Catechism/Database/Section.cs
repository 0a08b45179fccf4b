/*
 * SQLite row for a section within a part. Its fallback display title is "Section", then section_id
 * and title, with "Section" written as a fixed string rather than taken from Framework.i18n.
 */
using SQLite;

namespace Obvodor.Models.Catechism.Database
{
    public class Section : CatechismBaseModel
    {
        [PrimaryKey]
        public int section_id { get; set; }

        public int part_id { get; set; }

        public Section()
        {
            Format = () => $"Section {section_id}: {title}";
        }
    }
}
