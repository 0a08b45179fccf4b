/*
 * Chapter reference; Title prefixes the number with the localized chapter label.
 */
namespace Obvodor.Models.Bible
{
    public class Chapter
    {
        public int BookId { get; set; }

        public int Number { get; set; }
        
        public string Title { get { return string.Format("{0} {1}", Framework.i18n.Chapter, Number); } }

    }
}
