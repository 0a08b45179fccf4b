/*
 * One table-of-contents line: a title, a paragraph range string, a path and an integer indentation
 * depth.
 */
namespace Obvodor.Models.Catechism
{
    public class TocEntry
    {
        public string Title { get; set; }

        public string ParagraphRange { get; set; }

        public string Path { get; set; }

        public int Indentation { get; set; }
    }
}
