/*
 * Builds a list cell for one bound item: its linkable content text, an icon, a comment count and a
 * thin separator, stacked vertically with a 16-unit margin. Every label is bound by property name
 * ("Content", "TaggedText", "Icon", "MessageCount"), so the cell's binding context must expose
 * those properties.
 */
using Obvodor.Framework;
using Obvodor.Models.Groups;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.Groups;
using Obvodor.Views.ValueConverters;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Challenges
{
    public class ChallengeCell : ViewCell
    {
        LinkableLabel ChallengeLabel { get; set; }
        Label CommentCountLabel { get; set; }
        Label IconLabel { get; set; }
        StackLayout Layout { get; set; }

        public ChallengeCell()
        {
            ChallengeLabel = new LinkableLabel
            {
                AllowUrls = true,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            ChallengeLabel.SetBinding(Label.TextProperty, "Content");
            ChallengeLabel.SetBinding(LinkableLabel.TaggedTextProperty, "TaggedText");
            // Custom links come from the current page only when it is a PostViewer, and this check
            // runs once, when the cell is built.
            if(App.CurrentPage is PostViewer postViewer)
            {
                ChallengeLabel.CustomLinks = postViewer.ThisGroup?.CustomLinks;
            }

            IconLabel = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
            IconLabel.SetBinding(Label.TextProperty, "Icon");

            CommentCountLabel = new Label { HorizontalTextAlignment = TextAlignment.End, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
            // A count of exactly 1 uses i18n.Comment; any other count, including 0 or 5, uses
            // i18n.Comments.
            var converter = new MutateConverter<int, string>(m => m == 1 ? $"{m} {i18n.Comment}" : $"{m} {i18n.Comments}");
            CommentCountLabel.SetBinding(Label.TextProperty, "MessageCount", converter: converter);

            var boxview = new BoxView { HeightRequest = 1 };
            // A dynamic resource lets the one-unit separator recolor when the theme resources
            // change.
            boxview.SetDynamicResource(VisualElement.BackgroundColorProperty, "InboundChatBubbleColor");

            Layout = new StackLayout
            {
                Children =
                {
                    ChallengeLabel,
                    IconLabel,
                    CommentCountLabel,
                    boxview
                },
                Margin = 16
            };
            View = Layout;
        }
    }
}
