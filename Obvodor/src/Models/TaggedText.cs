using System.Collections.Generic;

namespace Obvodor.Models
{
    /// <summary>
    /// Plain text with the tags (links) found in it, as a linkable label shows it.
    /// </summary>
    public class TaggedText
    {
        public string Text { get; set; }

        public List<TagIndex> Tags { get; set; }
    }
}
