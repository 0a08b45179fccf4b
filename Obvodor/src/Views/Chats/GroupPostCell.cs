using System;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Obvodor.Models.Groups;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.Groups;
using Obvodor.Views.ValueConverters;
using Obvodor.Extensions;
using Obvodor.Models;
using System.Collections.Generic;
using Obvodor.Framework;

namespace Obvodor.Views.Chats
{
    /// <summary>
    /// Feed cell for a group post: thumbnail at left, name and time above the content, comment
    /// count below. Each binding path is stored so that ResetBindings can rebind whenever the
    /// binding context changes.
    /// </summary>
    public class GroupPostCell : ViewCell
    {
        protected Grid PostGrid { get; set; }
        Label NameLabel { get; set; }
        Label TimestampLabel { get; set; }
        Label CommentsLabel { get; set; }
        View ContentLabel { get; set; }
        StackLayout CommentsInfoLayout { get; set; }
        ContentView ContentContainer { get; set; }

        ImageCircle Thumbnail { get; set; }
        Group ThisGroup { get; set; }
        bool RefreshTagsOnTextChange { get; set; }

        string ThumbnailBindingPath { get; set; }
        string NameBindingPath { get; set; }
        string ContentBindingPath { get; set; }
        string TimestampBindingPath { get; set; }
        string CommentsBindingPath { get; set; }
        GroupPostCellLinkBehavior LinkBehavior { get; set; }

        /// <summary>
        /// Default paths match the Post model's property names. Posts get deep links in their text,
        /// and tags refresh when the text changes.
        /// </summary>
        public GroupPostCell() :
            this("UserThumbnail", "DisplayTitle", "Content", "CreatedAt", "MessageCount", GroupPostCellLinkBehavior.DeepLinks, true) { }

        /// <summary>
        /// Initializes the cell
        /// </summary>
        /// <param name="thumbnailBindingPath">The binding path to the thumbnail url</param>
        /// <param name="nameBindingPath">The binding path to name text</param>
        /// <param name="contentBindingPath">The binding path to the content text</param>
        /// <param name="timestampBinding">The binding path to the post's date</param>
        /// <param name="commentsBinding">The binding path to the post's comment count</param>
        /// <param name="linkBehavior">Which components will it show to link to files or other locations?</param>
        /// <param name="refreshTagsOnTextChange">Should the linkable label refresh its tags when text is changed. It's more performant otherwise</param>
        public GroupPostCell(string thumbnailBindingPath, string nameBindingPath, string contentBindingPath, 
            string timestampBinding = null, string commentsBinding = null,
            GroupPostCellLinkBehavior linkBehavior = GroupPostCellLinkBehavior.DeepLinks,
            bool refreshTagsOnTextChange = true)
        {
            ThumbnailBindingPath = thumbnailBindingPath;
            NameBindingPath = nameBindingPath;
            ContentBindingPath = contentBindingPath;
            TimestampBindingPath = timestampBinding;
            CommentsBindingPath = commentsBinding;
            LinkBehavior = linkBehavior;
            RefreshTagsOnTextChange = refreshTagsOnTextChange;

            PostGrid = new Grid { Padding = new Thickness(5, 10) };
            PostGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            PostGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            PostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            PostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            NameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            TimestampLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            };
            TimestampLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

            // Built after LinkBehavior and RefreshTagsOnTextChange are set, because
            // MakeContentLabel reads both.
            ContentLabel = MakeContentLabel();
            // The content view is wrapped in a container so it can be swapped without rebuilding
            // the grid.
            ContentContainer = new ContentView
            {
                Content = ContentLabel
            };

            CommentsLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            };
            CommentsLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

            Thumbnail = new ImageCircle
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };

            var nameAndTime = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { NameLabel, TimestampLabel },
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var headerAndContent = new StackLayout
            {
                Children = { nameAndTime, ContentContainer }
            };

            CommentsInfoLayout = new StackLayout
            {
                Children = { CommentsLabel }
            };

            PostGrid.Children.Add(Thumbnail, 0, 0);
            PostGrid.Children.Add(headerAndContent, 1, 0);
            PostGrid.Children.Add(CommentsInfoLayout, 1, 1);

            View = new StackLayout
            {
                Children =
                {
                    new LineSeparator(),
                    PostGrid
                }
            };
        }

        /// <summary>
        /// Any behavior other than None gives a LinkableLabel, which allows plain URLs only
        /// under DeepLinksAndUrls. None gives a plain label that truncates to one tail-clipped
        /// line.
        /// </summary>
        View MakeContentLabel()
        {
            var fontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            if (LinkBehavior != GroupPostCellLinkBehavior.None)
            {
                return new LinkableLabel
                {
                    FontSize = fontSize,
                    AllowUrls = LinkBehavior == GroupPostCellLinkBehavior.DeepLinksAndUrls,
                    RefreshOnTextChange = RefreshTagsOnTextChange
                };
            }
            else
            {
                return new Label
                {
                    FontSize = fontSize,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
            }
        }

        /// <summary>
        /// Runs on every binding context change, so recycled cells get fresh bindings for the new
        /// item.
        /// </summary>
        protected void ResetBindings()
        {
            // Linkable Label Fix for iOS
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the content view is replaced outright. The container is cleared first so
                // that the old view is detached before the new one is added.
                ContentContainer.Content = null;
                ContentLabel = MakeContentLabel();
                ContentContainer.Content = ContentLabel;
            }

            Thumbnail.SetBinding(CachedImage.SourceProperty, ThumbnailBindingPath);
            NameLabel.SetBinding(Label.TextProperty, NameBindingPath);

            var textProperty = Label.TextProperty;

            if (ContentLabel is LinkableLabel)
            {
                ContentLabel.SetBinding(LinkableLabel.TaggedTextProperty, "TaggedText");
                // The long-press command is rebuilt for each new Content value, so it always
                // copies the text of the post currently bound.
                ContentLabel.SetBinding(LinkableLabel.LongPressCommandProperty, "Content", converter: new MutateConverter<string, Command>(t =>
                {
                    return new Command(() => HandleLongPress(t));
                }));
            }

            // This binds Label.TextProperty even on a LinkableLabel, alongside TaggedText.
            ContentLabel.SetBinding(textProperty, ContentBindingPath);

            // Posts of type "Link" hide both the body and the comment count. Any other type, null
            // included, shows them.
            var contentConverter = new MutateConverter<string, bool>(t => t != "Link");

            ContentContainer.SetBinding(VisualElement.IsVisibleProperty, "Type", converter: contentConverter);
            CommentsInfoLayout.SetBinding(VisualElement.IsVisibleProperty, "Type", converter: contentConverter);

            // Timestamp and comment bindings are optional. A null or empty path leaves that label
            // unbound.
            if (TimestampBindingPath?.Length > 0)
                TimestampLabel.SetBinding(Label.TextProperty, TimestampBindingPath, converter: new MutateConverter<DateTime, string>(d => d.RelativeDate()));

            if (CommentsBindingPath?.Length > 0)
            {
                // Only exactly one takes the singular, so 0 gives "0 Comments", 1 gives "1
                // Comment" and 5 gives "5 Comments".
                var commentsConverter = new MutateConverter<int, string>(m => m == 1 ? $"{m} {i18n.Comment}" : $"{m} {i18n.Comments}");
                CommentsLabel.SetBinding(Label.TextProperty, CommentsBindingPath, converter: commentsConverter);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            ResetBindings();
        }

        /// <summary>
        /// async void because it is fired from a Command with nothing to await it. It shows Copy to
        /// everyone and Delete only to admins of the current group.
        /// </summary>
        async void HandleLongPress(string postContent)
        {
            var post = BindingContext as Post;

            if (post == null)
                return;

            string deleteText = null;

            string groupId = null;

            // The group comes from whichever page is on top. On any other page groupId stays null
            // and ThisGroup keeps the value from an earlier press.
            if (App.CurrentPage is GroupProfilePage<Group> groupProfilePage)
            {
                groupId = groupProfilePage.ThisGroup.Id;
                ThisGroup = groupProfilePage.ThisGroup;
            }
            else if (App.CurrentPage is TabViewer tabViewer)
            {
                groupId = tabViewer.ThisGroup.Id;
                ThisGroup = tabViewer.ThisGroup;
            }

            // A null deleteText makes DisplayActionSheet show no destructive button.
            if (User.HasAccess(groupId, "Admin"))
                deleteText = i18n.Delete;

            var action = await App.CurrentPage.DisplayActionSheet(i18n.Actions, i18n.Cancel, deleteText, i18n.CopyToClipboard);

            if (action == i18n.Delete)
            {
                if (ThisGroup != null)
                {
                    var docRefPath = post.DocRefPath;

                    // If the post is also a custom link of the group, that entry is dropped. The
                    // whole customLinks map is then written back before the post itself is
                    // deleted.
                    if (ThisGroup.CustomLinks.ContainsKey(docRefPath))
                    {
                        ThisGroup.CustomLinks.Remove(docRefPath);

                        var dic = new Dictionary<string, object>
                        {
                            ["customLinks"] = ThisGroup.CustomLinks
                        };

                        await ThisGroup.GetDocumentRef<Group>().UpdateAsync(dic);
                    }
                }

                await post.DeleteAsync();
            }
            else if (action == i18n.CopyToClipboard)
            {
                await Clipboard.SetTextAsync(postContent);
            }
        }
    }
}
