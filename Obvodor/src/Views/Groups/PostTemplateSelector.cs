/*
 * Picks the cell layout for each item in a post list by its runtime type: challenge items, post
 * headers and comment messages each get their own template. The three templates are built once and
 * reused for every item.
 */
using Xamarin.Forms;
using Obvodor.Views.Chats;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Models;

namespace Obvodor.Views.Groups
{
    public class PostTemplateSelector :DataTemplateSelector
    {
        private readonly DataTemplate PostTemplate;
        private readonly DataTemplate ChallengeTemplate;
        private readonly DataTemplate CommentTemplate;

        public PostTemplateSelector()
        {
            ChallengeTemplate = new DataTemplate(typeof(ChallengeCell));
            PostTemplate = new DataTemplate(typeof(PostHeaderCell));
            CommentTemplate = new DataTemplate(typeof(PostCommentMessageCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The first matching type test wins, so an item that matches more than one of these
            // types gets the earliest template.
            if (item is Challenge) return ChallengeTemplate;
            if (item is Post) return PostTemplate;
            if (item is Message) return CommentTemplate;
            // Any other item type gets no template.
            return null;
        }
    }
}
