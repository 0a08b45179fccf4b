/*
 * SQLite row for a part keyed by part_id. Its fallback display title is the bare title, or "" when
 * title is null.
 */
using SQLite;

namespace Obvodor.Models.Catechism.Database
{
    public class Part : CatechismBaseModel
    {
        [PrimaryKey]
        public int part_id { get; set; }

        public Part()
        {
            Format = () => title ?? "";
        }
    }
}
