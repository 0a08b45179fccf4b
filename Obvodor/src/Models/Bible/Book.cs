/*
 * SQLite-mapped book record in which the is_ot column stores the testament flag as an integer;
 * Ignore-marked members stay out of the table.
 */
using System.Collections.Generic;
using SQLite;

namespace Obvodor.Models.Bible
{
    public class Book
    {
        #region vars
        [Column("id"), PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Column("name")]
        public string Name { get; set; }
        [Column("is_ot")]
        public int IsOT { get; set; }

        [Ignore]
        public Dictionary<string, int> Abbreviations { get; set; }

        [Ignore]
        public bool IsOldTestament
        {
            // Only a stored 1 counts as Old Testament; any other value reads false.
            get { return IsOT == 1; }
            set { IsOT = value ? 1 : 0; }
        }

        [Ignore]
        public int ChapterCount { get; set; }

        [Ignore]
        public string verse => Name;
        #endregion
    }
}
