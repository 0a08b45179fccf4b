using System.Web;

namespace Obvodor.Models.Catechism
{
    public class SearchResult
    {
        private string snippet;

        public string Path { get; set; }

        public string Query { get; set; }

        public string CustomTitle { get; set; }

        public string Paragraph { get; set; }

        public string Snippet
        {
            // Stored raw and HTML-decoded on every read, so an entity like &amp; reads back as &.
            get => HttpUtility.HtmlDecode(snippet);
            set => snippet = value;
        }

        /// <summary>
        /// CustomTitle wins whenever it is non-null, even when empty.
        /// </summary>
        public string Title => CustomTitle ?? Snippet;

        public string LoadMoreUrl { get; set; }
    }
}
