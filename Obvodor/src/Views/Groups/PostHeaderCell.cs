/*
 * Builds the list header cell that shows a group post's text, a participation button pair, and
 * participant and comment counts above a separator. The constructor lays out the controls and
 * binds the text and count labels to the post that the cell receives as its binding context. The
 * two challenge buttons take the app state as their own binding context, so
 * OnBindingContextChanged binds them to the current group follower's participation data. Those
 * bindings need the actual post, which is only known once the context arrives.
 */
using System.Collections.Generic;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.Views.Controls;
using Obvodor.Views.Chats;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.ValueConverters;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
    public class PostHeaderCell : ViewCell
    {
        Models.Groups.Post ThisPost { get; set; }
        LinkableLabel PostLabel { get; set; }
        Label CommentsLabel { get; set; }
        Label ParticipantsLabel { get; set; }
        StackLayout Layout { get; set; }
        PrimaryButton ChallengeButton { get; set; }
        IconButton ChallengeCompleteButton { get; set; }

        public PostHeaderCell()
        {
            PostLabel = new LinkableLabel();

            PostLabel = new LinkableLabel
            {
                AllowUrls = true,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                RefreshOnTextChange = false
            };
            PostLabel.SetBinding(Label.TextProperty, nameof(Post.Content));
            PostLabel.SetBinding(LinkableLabel.TaggedTextProperty, nameof(Post.TaggedText));

            // Custom links are read once, when the cell is built, from whichever page is current
            // at that moment; if that page is not a PostViewer, or it has no group, none are set.
            if (App.CurrentPage is PostViewer ThisViewer)
            {
                PostLabel.CustomLinks = ThisViewer.ThisGroup?.CustomLinks;
            }

            CommentsLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            ParticipantsLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            // The converters choose singular or plural wording from the count, for example 1 gives
            // "1" plus the singular comment text and 3 gives "3" plus the plural text.
            CommentsLabel.SetBinding(Label.TextProperty, nameof(Post.MessageCount), converter: new MutateConverter<int, string>(m => m == 1 ? $"{m} {i18n.Comment}" : $"{m} {i18n.Comments}"));
            ParticipantsLabel.SetBinding(Label.TextProperty, nameof(Post.ParticipantCount), converter: new MutateConverter<int, string>(m => m == 1 ? $"{m} {i18n.Participant}" : $"{m} {i18n.Participants}"));
            // A post with zero comments hides the comments label instead of showing a zero count.
            CommentsLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(Post.MessageCount), converter: new MutateConverter<int, bool>(i => i > 0));

            // Both buttons keep the app state as their binding source, so the binding paths set
            // later resolve against it rather than against the post.
            ChallengeButton = new PrimaryButton
            {
                Text = i18n.IDidIt,
                BindingContext = App.State,
                WidthRequest = 120
            };
            ChallengeCompleteButton = new IconButton(FontAwesome.CheckCircle, null)
            {
                BindingContext = App.State,
                FontSize = 30
            };
            ChallengeCompleteButton.SetDynamicResource(Button.TextColorProperty, nameof(Constants.Colors.SecondaryTextColor));

            var FooterStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Margin = new Thickness(0, 10),
                Children =
                {
                    ChallengeButton, ChallengeCompleteButton, ParticipantsLabel, CommentsLabel
                }
            };

            var Separator = new BoxView
            {
                HeightRequest = 1
            };
            Separator.SetDynamicResource(BoxView.BackgroundColorProperty, nameof(Constants.Colors.InboundChatBubbleColor));

            Layout = new StackLayout
            {
                Children =
                {
                    PostLabel, FooterStack, Separator
                },
                Margin = 16
            };
            View = Layout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other kind of binding context leaves the button and participant bindings
            // unchanged.
            if (BindingContext is Models.Groups.Post Post)
            {
                ThisPost = Post;
                string CurrentGroupFollower = $"{nameof(ViewModels.AppState.AppStateViewModel.CurrentGroupFollower)}";

                // Each converter captures this post, and rebinding on every context change
                // replaces the previous binding, so a reused cell tests the post it now shows.
                ChallengeButton.SetBinding(VisualElement.IsVisibleProperty, $"{CurrentGroupFollower}.{nameof(Follower.ParticipatedPosts)}",
                    converter: new MutateConverter<Dictionary<string, bool>, bool>(p => Post.CanParticipate && !p.ContainsKey(Post.Id))
                );

                ChallengeButton.SetBinding(Button.CommandProperty, $"{CurrentGroupFollower}.{nameof(Follower.ToggleCompleted)}");
                ChallengeButton.CommandParameter = Post;
                // This condition is the inverse of the button's, so when the post allows
                // participation exactly one of the two shows, and when it does not, neither shows.
                ChallengeCompleteButton.SetBinding(VisualElement.IsVisibleProperty, $"{CurrentGroupFollower}.{nameof(Follower.ParticipatedPosts)}",
                    converter: new MutateConverter<Dictionary<string, bool>, bool>(p => Post.CanParticipate && p.ContainsKey(Post.Id))
                );

                // Both buttons call the same toggle command with the post, so one press marks the
                // post done and the other undoes it.
                ChallengeCompleteButton.SetBinding(Button.CommandProperty, $"{CurrentGroupFollower}.{nameof(Follower.ToggleCompleted)}");
                ChallengeCompleteButton.CommandParameter = Post;

                // This binding is set here rather than in the constructor because it also needs
                // the post's CanParticipate flag.
                ParticipantsLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(Post.ParticipantCount), converter: new MutateConverter<int, bool>(i => i > 0 && Post.CanParticipate));

            }
        }
    }
}
