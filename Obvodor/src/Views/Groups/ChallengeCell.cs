/*
 * Builds a list cell that shows a thumbnail, a bold title, a relative timestamp, the content text
 * and a comment count, each bound to a property path chosen in the constructor. The constructor
 * lays out a two-column grid once. ResetBindings re-applies every binding whenever the binding
 * context changes, and on iOS it first swaps in a new content view. When the content view is a
 * LinkableLabel, a long press opens an action sheet that copies the text or, for group admins,
 * deletes the post and drops its entry from the group's custom links. ChallengeCellWithUrls is the
 * same cell with URLs also allowed in the content.
 */
using System;

using Xamarin.Forms;
using Obvodor.Models;
using Obvodor.Models.Groups;
using Obvodor.Extensions;
using Obvodor.Framework;
using System.Collections.Generic;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.ValueConverters;
using Obvodor.Views.Components;
using Mivitor.Xampfire.Firestore.Models;

namespace Obvodor.Views.Groups
{
    /// <summary>
    /// Uses the default binding paths but lets the content label turn plain URLs into links as well
    /// as deep links.
    /// </summary>
    public class ChallengeCellWithUrls : ChallengeCell
    {
        public ChallengeCellWithUrls()
            : base(
                "UserThumbnail",
                "DisplayTitle",
                "Content",
                "CreatedAt",
                "MessageCount",
                ChallengeCellLinkBehavior.DeepLinksAndUrls
            )
        { }
    }

    public class ChallengeCell : ViewCell
    {
        /// <summary>
        /// Protected so subclasses can reach the grid and add to or rearrange its children.
        /// </summary>
        protected Grid PostGrid { get; set; }
        private Label NameLabel { get; set; }
        private Label TimestampLabel { get; set; }
        private Label CommentsLabel { get; set; }
        private Label ParticipantsLabel { get; set; }
        /// <summary>
        /// Typed as View because MakeContentLabel returns either a LinkableLabel or a plain Label,
        /// depending on LinkBehavior.
        /// </summary>
        private View ContentLabel { get; set; }
        private ContentView ContentContainer { get; set; }
        private ImageCircle Thumbnail { get; set; }
        /// <summary>
        /// Set in HandleLongPress from whichever known page type is current, and stays null if the
        /// current page is none of them.
        /// </summary>
        private Group ThisGroup { get; set; }

        /// <summary>
        /// Stored so ResetBindings can rebuild the bindings for each new context; if the timestamp
        /// or comments path is null or empty, that label gets no binding.
        /// </summary>
        private String ThumbnailBindingPath { get; set; }
        private String NameBindingPath { get; set; }
        private String ContentBindingPath { get; set; }
        private String TimestampBindingPath { get; set; }
        private String CommentsBindingPath { get; set; }
        private ChallengeCellLinkBehavior LinkBehavior { get; set; }
        
        public ChallengeCell()
            : this("UserThumbnail", "DisplayTitle", "Content", "CreatedAt", "MessageCount") { }

        /// <summary>
        /// Only stores the paths and builds the layout; no binding is set until the binding context
        /// changes.
        /// </summary>
        public ChallengeCell(string thumbnailBindingPath, string nameBindingPath, string contentBindingPath, string timestampBinding = null, string commentsBinding = null, ChallengeCellLinkBehavior linkBehavior = ChallengeCellLinkBehavior.DeepLinks)
        {
            ThumbnailBindingPath = thumbnailBindingPath;
            NameBindingPath = nameBindingPath;
            ContentBindingPath = contentBindingPath;
            TimestampBindingPath = timestampBinding;
            CommentsBindingPath = commentsBinding;
            LinkBehavior = linkBehavior;

            // Column 0 is a fixed 50-unit thumbnail column and column 1 takes the rest; row 0
            // sizes to the header and content, and row 1 holds the comment count.
            PostGrid = new Grid() { Padding = new Thickness(5, 10) };
            PostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            PostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            PostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });
            PostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            NameLabel = new Label()
            { 
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };

            TimestampLabel = new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            };
            TimestampLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

            // LinkBehavior must already be set at this point, because MakeContentLabel reads it to
            // choose the label type.
            ContentLabel = MakeContentLabel();
            // Wrapped in a ContentView so ResetBindings can replace the content label without
            // touching the grid.
            ContentContainer = new ContentView()
            {
                Content = ContentLabel
            };
            
            CommentsLabel = new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            };
            CommentsLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

            Thumbnail = new ImageCircle()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };

            PostGrid.Children.Add(Thumbnail, 0, 0);
            // Right column, top row: a horizontal row of name and timestamp, with the content
            // container below it.
            PostGrid.Children.Add(new StackLayout() { Children = { new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { NameLabel, TimestampLabel } }, ContentContainer } }, 1, 0);
            PostGrid.Children.Add(new StackLayout() { Children = { CommentsLabel } }, 1, 1);
            // The separator line sits above the grid, so it divides consecutive cells in the list.
            View = new StackLayout() { Children = { new LineSeparator(), PostGrid } };

        }

        /// <summary>
        /// None gives a plain Label, DeepLinks gives a LinkableLabel with AllowUrls false, and
        /// DeepLinksAndUrls gives one with AllowUrls true.
        /// </summary>
        private View MakeContentLabel()
        {
            double size = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            if (LinkBehavior != ChallengeCellLinkBehavior.None)
            {
                return new LinkableLabel() { FontSize = size, AllowUrls = LinkBehavior == ChallengeCellLinkBehavior.DeepLinksAndUrls };
            }
            else
            {
                return new Label() { FontSize = size };
            }
        }

        protected void ResetBindings()
        {
            // On iOS a fresh content label is created for every new binding context; the container
            // is cleared first so the old view is detached before the new one is set.
            if (Device.RuntimePlatform == "iOS")
            {
                ContentContainer.Content = null;
                ContentLabel = MakeContentLabel();
                ContentContainer.Content = ContentLabel;
            }

            Thumbnail.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding(ThumbnailBindingPath));
            NameLabel.SetBinding(Label.TextProperty, new Binding(NameBindingPath));

            BindableProperty contentProperty = Label.TextProperty;
            // Only a LinkableLabel gets the TaggedText binding and the long-press command; a plain
            // Label gets just the text binding below.
            if (ContentLabel is LinkableLabel linkableLabel)
            {
                contentProperty = Label.TextProperty;
                linkableLabel.SetBinding(LinkableLabel.TaggedTextProperty, "TaggedText");
                // The converter wraps the current content string in a command, so a long press
                // acts on the text from the most recent binding update.
                linkableLabel.SetBinding(LinkableLabel.LongPressCommandProperty, "Content", converter: new MutateConverter<string, Command>((t) => { return new Command(() => HandleLongPress(t)); }));
            }
            ContentLabel.SetBinding(contentProperty, ContentBindingPath);

            if (TimestampBindingPath?.Length > 0)
            {
                // Converts the bound DateTime to a relative date string through the RelativeDate
                // extension.
                TimestampLabel.SetBinding(Label.TextProperty, TimestampBindingPath, converter: new MutateConverter<DateTime, String>(d => { return d.RelativeDate(); }));
            }

            if (CommentsBindingPath?.Length > 0)
            {
                // The singular form is used only for exactly 1: a count of 1 gives "1 " plus
                // i18n.Comment, while 0 or 5 gives the plural i18n.Comments.
                MutateConverter<int, string> converter = new MutateConverter<int, String>(m => 
                    { return m == 1 ? $"{m} {i18n.Comment}" : $"{m} {i18n.Comments}"; }
                );
                CommentsLabel.SetBinding(Label.TextProperty, CommentsBindingPath, converter: converter);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs after the base handler, so the cell is rebound to the new context each time
            // that context changes.
            ResetBindings();
        }

        /// <summary>
        /// Declared async void because it is called from a Command; it returns without doing
        /// anything if the context is not a Post.
        /// </summary>
        private async void HandleLongPress(string postContent)
        {
            var ThisPost = BindingContext as Post;
            if (ThisPost == null) { return; }

            String delString = null;

            String groupId = null;
            // The group id comes from whichever of three page types is current; otherwise groupId
            // stays null and is passed to HasAccess as null.
            if (App.CurrentPage is GroupProfilePage<Group> ppage)
            {
                groupId = ppage.ThisGroup.Id;
                ThisGroup = ppage.ThisGroup;
            }
            else if (App.CurrentPage is TabViewer tpage)
            {
                groupId = tpage.ThisGroup.Id;
                ThisGroup = tpage.ThisGroup;
            }
            else if (App.CurrentPage is ChallengesPage cpage)
            {
                groupId = cpage.ThisGroup.Id;
                ThisGroup = cpage.ThisGroup;
            }

            // For non-admins delString stays null, so the action sheet shows no destructive button
            // and only copying can be chosen.
            if (User.HasAccess(groupId, "Admin"))
            {
                delString = i18n.Delete;
            }

            // The result is compared against the same localized labels that were shown, so Cancel
            // or a dismissal matches neither branch.
            string result = await App.CurrentPage.DisplayActionSheet(i18n.Actions, i18n.Cancel, delString, i18n.CopyToClipboard);

            if (result == i18n.Delete)
            {
                if (ThisGroup != null)
                {
                    String docRefPath = ThisPost.DocRefPath;
                    // The group's custom link keyed by this post's document path is removed
                    // locally first. Only the customLinks field is then written back to the group
                    // document, and after that the post itself is deleted.
                    if (ThisGroup.CustomLinks.ContainsKey(docRefPath))
                    {
                        ThisGroup.CustomLinks.Remove(docRefPath);
                        await ThisGroup.GetDocumentRef<Group>().UpdateAsync(new Dictionary<String, Object>()
                        {
                            { "customLinks", ThisGroup.CustomLinks }
                        });
                    }
                }

                await ThisPost.DeleteAsync();
            }
            else if (result == i18n.CopyToClipboard)
            {
                await Xamarin.Essentials.Clipboard.SetTextAsync(postContent);
            }
        }
    }
}
