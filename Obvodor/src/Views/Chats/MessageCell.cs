/*
 * Renders one message as a list cell. The cell has an optional timestamp, the author's name, a
 * thumbnail, a text bubble, and a reaction column, placed in a three-column grid. The constructor
 * builds the view tree once. Each time OnBindingContextChanged delivers a Message, it stores the
 * message in ThisMessage and attaches bindings through SetBindings. The reaction and long-press
 * handlers then act on that stored message. In chat mode, the signed-in user's own messages are
 * mirrored and shown without a name. The heart button toggles the user's reaction optimistically
 * and rolls it back if the write fails. A long press offers activity, copy and, for authors or
 * admins, delete.
 */
namespace Obvodor.Views.Chats
{
    using Obvodor.Extensions;
    using Obvodor.Framework;
    using Obvodor.Models;
    using Obvodor.Models.Chats;
    using Obvodor.Resources;
    using Obvodor.Views.Controls;
    using Obvodor.Views.CustomRenderers;
    using Obvodor.Views.Groups;
    using Obvodor.Views.ValueConverters;
    using FFImageLoading.Forms;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// A cell with link detection turned off. The value set here takes effect only when SetBindings
    /// runs for a bound message.
    /// </summary>
    public class UrlDisabledMessageCell : MessageCell
    {
        public UrlDisabledMessageCell()
        {
            this.AllowUrls = false;
        }
    }

    /// <summary>
    /// A non-chat cell. Its timestamp sits under the bubble, the author name is always shown, and
    /// own messages are not mirrored to the right.
    /// </summary>
    public class PostCommentMessageCell : MessageCell
    {
        public PostCommentMessageCell() : base(false)
        {
        }
    }

    public class MessageCell : ViewCell
    {
        /// <summary>
        /// Width of both fixed outer grid columns, which hold the thumbnail and the reaction
        /// controls.
        /// </summary>
        private const double ThumbnailSize = 40;

        /// <summary>
        /// Set only in OnBindingContextChanged. HandleReaction and HandleLongPress read it, so they
        /// rely on a Message having been bound first.
        /// </summary>
        private Message ThisMessage { get; set; }

        private StackLayout MainLayout { get; set; }

        private Label TitleLabel { get; set; }

        private Label TimestampLabel { get; set; }

        private ImageCircle ThumbnailImage { get; set; }

        private Frame MessageBubble { get; set; }

        private LinkableLabel MessageLabel { get; set; }

        private Grid ContentLayout { get; set; }

        private StackLayout ReactionLayout { get; set; }

        private IconButton ReactionIcon { get; set; }

        private Label ReactionCountLabel { get; set; }

        protected bool AllowUrls { get; set; }

        protected bool IsChat { get; set; }

        /// <summary>
        /// Defaults to the chat layout.
        /// </summary>
        public MessageCell() : this(isChat: true)
        {
        }

        public MessageCell(bool isChat)
        {
            this.AllowUrls = true;
            this.IsChat = isChat;

            this.TitleLabel = new Label()
            {
                Margin = new Thickness(55, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
            };

            this.ThumbnailImage = new ImageCircle
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
            };

            this.TimestampLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
            };

            // Outside chat mode the timestamp is placed under the bubble, so it is left-aligned
            // with a small indent rather than centred above the cell.
            if (!this.IsChat)
            {
                this.TimestampLabel.HorizontalOptions = LayoutOptions.Start;
                this.TimestampLabel.Margin = new Thickness(5, 0, 0, 0);
            }

            this.TimestampLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

            var profileTapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the name or the thumbnail opens the author's profile. On a ChatPage it
            // resolves the author as a chat member of that page's chat. On a CommunityChatPage or
            // PostViewer it resolves a follower of the page's group. On any other page the tap
            // does nothing.
            profileTapGestureRecognizer.Tapped += async (sender, e) =>
            {
                var thisMessage = this.BindingContext as Message;
                if (thisMessage != null)
                {
                    if (App.CurrentPage is ChatPage chatPage)
                    {
                        var member = await thisMessage.ToMemberAsync();
                        await PopupNavigation.Instance.PushAsync(new MemberProfilePage(chatPage.ThisChat, member, false));
                    }
                    else if (App.CurrentPage is CommunityChatPage communityChatPage)
                    {
                        var follower = await thisMessage.ToFollowerAsync();
                        await PopupNavigation.Instance.PushAsync(new MemberProfilePage(communityChatPage.ThisGroup, follower));
                    }
                    else if (App.CurrentPage is PostViewer postViewer)
                    {
                        var follower = await thisMessage.ToFollowerAsync();
                        await PopupNavigation.Instance.PushAsync(new MemberProfilePage(postViewer.ThisGroup, follower));
                    }
                }
            };

            // Subclasses set AllowUrls in their own constructors, which run after this one, so the
            // value read here is always true; SetBindings passes on the subclass's value.
            this.MessageLabel = new LinkableLabel()
            {
                AllowUrls = this.AllowUrls,
                RefreshOnTextChange = false,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };

            this.MessageBubble = new Frame()
            {
                HasShadow = false,
                Content = this.MessageLabel,
                CornerRadius = 10,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(14, 10),
            };

            var bubbleStackLayout = new StackLayout();

            bubbleStackLayout.Children.Add(this.MessageBubble);
            bubbleStackLayout.Spacing = 2;

            // The heart button's tap runs HandleReaction. The glyph and font are replaced by
            // bindings once a message is bound.
            this.ReactionIcon = new IconButton(FontAwesome.Heart, this.HandleReaction)
            {
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20,
            };
            this.ReactionIcon.SetDynamicResource(Button.TextColorProperty, "SecondaryTextColor");

            this.ReactionCountLabel = new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
            };

            this.ReactionLayout = new StackLayout { Spacing = 0 };

            this.ReactionLayout.Children.Add(this.ReactionIcon);
            this.ReactionLayout.Children.Add(this.ReactionCountLabel);

            this.ReactionLayout.HorizontalOptions = LayoutOptions.End;
            this.ReactionLayout.VerticalOptions = LayoutOptions.Center;

            // The grid has a fixed 40-unit column, a star column for the bubble, and another fixed
            // 40-unit column, in one auto-height row. Thumbnail and reactions start in columns 0
            // and 2, and SetBindings swaps them for own chat messages.
            this.ContentLayout = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() { Width = new GridLength(ThumbnailSize, GridUnitType.Absolute) },
                    new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition() { Width = new GridLength(ThumbnailSize, GridUnitType.Absolute) },
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Auto),
                    },
                },
            };

            this.ContentLayout.Children.Add(this.ThumbnailImage, 0, 0);
            this.ContentLayout.Children.Add(bubbleStackLayout, 1, 0);
            this.ContentLayout.Children.Add(this.ReactionLayout, 2, 0);

            // One recognizer is shared by both views, so the thumbnail and the name open the same
            // profile.
            this.ThumbnailImage.GestureRecognizers.Add(profileTapGestureRecognizer);
            this.TitleLabel.GestureRecognizers.Add(profileTapGestureRecognizer);

            this.MainLayout = new StackLayout
            {
                Margin = 10,
                Children = { this.TitleLabel, this.ContentLayout },
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // In chat mode the timestamp becomes a centred header above the name. Otherwise it is
            // appended inside the bubble stack, under the text.
            if (this.IsChat)
            {
                this.MainLayout.Children.Insert(0, this.TimestampLabel);
            }
            else
            {
                bubbleStackLayout.Children.Add(this.TimestampLabel);
            }

            this.View = this.MainLayout;
        }

        /// <summary>
        /// Runs on every new Message context. Each SetBinding replaces any earlier binding on that
        /// property, so a recycled cell is rebound cleanly.
        /// </summary>
        private void SetBindings()
        {
            this.MessageLabel.AllowUrls = this.AllowUrls;
            this.TitleLabel.SetBinding(Label.TextProperty, "UserName");
            // The name is hidden only for the signed-in user's messages in chat mode. In non-chat
            // cells every author's name shows.
            this.TitleLabel.SetBinding(VisualElement.IsVisibleProperty, "UserId", converter: new MutateConverter<string, bool>(id => id != App.State.AuthUser.Id || !this.IsChat));

            this.ThumbnailImage.SetBinding(CachedImage.SourceProperty, "UserThumbnail");

            // CreatedAt is shown as relative text produced by the RelativeDate extension.
            this.TimestampLabel.SetBinding(Label.TextProperty, "CreatedAt", converter: new MutateConverter<System.DateTime, string>(d => d.RelativeDate()));

            this.ReactionCountLabel.SetBinding(Label.TextProperty, "ReactionCount");

            // Messages of type "Intention" show a praying-hands glyph. Every other type shows a
            // heart.
            this.ReactionIcon.SetBinding(Button.TextProperty, "Type", converter: new MutateConverter<string, string>(t => { return t == "Intention" ? FontAwesome.PrayingHands : FontAwesome.Heart; }));
            // The font family switches between the solid and light variants depending on whether
            // the user has reacted.
            this.ReactionIcon.SetBinding(Button.FontFamilyProperty, "HasReacted", converter: new MutateConverter<bool, string>(r => r ? FontAwesome.FontSolid : FontAwesome.FontLight));

            this.MessageLabel.SetBinding(LinkableLabel.CustomLinksProperty, "CustomLinks");
            this.MessageLabel.SetBinding(Label.TextProperty, "Content");
            this.MessageLabel.SetBinding(LinkableLabel.TaggedTextProperty, "TaggedText");
            this.MessageLabel.SetBinding(Label.TextColorProperty, "TextColor");
            // The converter turns the message Type into a command, so HandleLongPress knows
            // whether to open the prayer activity page or the reaction activity page.
            this.MessageLabel.SetBinding(LinkableLabel.LongPressCommandProperty, "Type", converter: new MutateConverter<string, Command>(t => new Command(() =>
            {
                this.HandleLongPress(t);
            })));

            this.MessageBubble.SetBinding(VisualElement.BackgroundColorProperty, "BubbleBackgroundColor");
            // In chat mode, the user's own messages align to the end. All others align to the
            // start.
            this.MessageBubble.SetBinding(View.HorizontalOptionsProperty, "UserId", converter: new MutateConverter<string, LayoutOptions>(id => { return id == App.State.AuthUser.Id && this.IsChat ? LayoutOptions.End : LayoutOptions.Start; }));

            // The thumbnail and reaction bindings move in opposite directions. For an own chat
            // message the thumbnail goes to column 2 and the reactions to column 0. For any other
            // message they go to 0 and 2.
            this.ThumbnailImage.SetBinding(Grid.ColumnProperty, "UserId", converter: new MutateConverter<string, int>(id => { return id == App.State.AuthUser.Id && this.IsChat ? 2 : 0; }));
            this.ReactionLayout.SetBinding(Grid.ColumnProperty, "UserId", converter: new MutateConverter<string, int>(id => { return id == App.State.AuthUser.Id && this.IsChat ? 0 : 2; }));
        }

        /// <summary>
        /// Intention messages open a prayer popup instead of toggling. Otherwise the toggle runs
        /// only when the current page is a GenericChatPage&lt;Message&gt; or a PostViewer, and each
        /// branch uses that page's view model and IsLoading flag.
        /// </summary>
        private async void HandleReaction()
        {
            if (this.ThisMessage.Type == "Intention")
            {
                await PopupNavigation.Instance.PushAsync(new PrayReactionPage(this.BindingContext as Message));
            }
            else
            {
                if (App.CurrentPage is GenericChatPage<Message> chatPage)
                {
                    // A tap while an earlier reaction write is still pending is ignored, so two
                    // writes for the same page cannot overlap.
                    if (chatPage.IsLoading)
                    {
                        return;
                    }

                    chatPage.IsLoading = true;

                    // A reaction exists when the user's id is a key in ReactionsIndex, whatever
                    // type is stored under that key.
                    var hasReacted = this.ThisMessage.ReactionsIndex.ContainsKey(App.State.AuthUser.Id);
                    var reaction = new Reaction(App.State.AuthUser, this.ThisMessage)
                    {
                        Type = "Heart",
                    };
                    // Keeps the stored type so a failed delete restores it exactly. For example,
                    // if the index held "Heart", removing it and then failing puts "Heart" back.
                    // If there was no reaction, this value is never read.
                    var previousType = hasReacted ? this.ThisMessage.ReactionsIndex[App.State.AuthUser.Id] : reaction.Type;

                    try
                    {
                        // The index is changed and the view model updated before the await, so the
                        // heart changes immediately. The Firestore write follows.
                        if (hasReacted)
                        {
                            this.ThisMessage.ReactionsIndex.Remove(App.State.AuthUser.Id);
                            chatPage.ViewModel.UpdateItem(this.ThisMessage);
                            Analytics.TrackEvent("message_unliked", null);

                            await reaction.DeleteAsync();
                        }
                        else
                        {
                            this.ThisMessage.ReactionsIndex[App.State.AuthUser.Id] = reaction.Type;
                            chatPage.ViewModel.UpdateItem(this.ThisMessage);
                            Analytics.TrackEvent("message_liked", null);

                            await reaction.UpsertAsync(false);
                        }
                    }
                    catch (System.Exception)
                    {
                        // Undoes the optimistic change and refreshes the row. The exception is not
                        // rethrown, and the analytics event already sent stays sent.
                        if (hasReacted)
                        {
                            this.ThisMessage.ReactionsIndex[App.State.AuthUser.Id] = previousType;
                        }
                        else
                        {
                            this.ThisMessage.ReactionsIndex.Remove(App.State.AuthUser.Id);
                        }

                        chatPage.ViewModel.UpdateItem(this.ThisMessage);
                    }
                    finally
                    {
                        // The loading state is cleared whether or not the write succeeds.
                        chatPage.IsLoading = false;
                    }
                }

                // Same optimistic toggle and rollback as above, applied to the PostViewer's
                // MessagesViewModel.
                if (App.CurrentPage is PostViewer postViewer)
                {
                    if (postViewer.IsLoading)
                    {
                        return;
                    }

                    postViewer.IsLoading = true;

                    var hasReacted = this.ThisMessage.ReactionsIndex.ContainsKey(App.State.AuthUser.Id);
                    var reaction = new Reaction(App.State.AuthUser, this.ThisMessage)
                    {
                        Type = "Heart",
                    };

                    var previousType = hasReacted ? this.ThisMessage.ReactionsIndex[App.State.AuthUser.Id] : reaction.Type;

                    try
                    {
                        if (hasReacted)
                        {
                            this.ThisMessage.ReactionsIndex.Remove(App.State.AuthUser.Id);
                            postViewer.MessagesViewModel.UpdateItem(this.ThisMessage);
                            Analytics.TrackEvent("message_unliked", null);

                            await reaction.DeleteAsync();
                        }
                        else
                        {
                            this.ThisMessage.ReactionsIndex[App.State.AuthUser.Id] = reaction.Type;
                            postViewer.MessagesViewModel.UpdateItem(this.ThisMessage);
                            Analytics.TrackEvent("message_liked", null);

                            await reaction.UpsertAsync(false);
                        }
                    }
                    catch (System.Exception)
                    {
                        if (hasReacted)
                        {
                            this.ThisMessage.ReactionsIndex[App.State.AuthUser.Id] = previousType;
                        }
                        else
                        {
                            this.ThisMessage.ReactionsIndex.Remove(App.State.AuthUser.Id);
                        }

                        postViewer.MessagesViewModel.UpdateItem(this.ThisMessage);
                    }
                    finally
                    {
                        postViewer.IsLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Delete is offered when the user wrote the message or holds the Admin role on the current
        /// chat or community. On other pages, only authors get it. Passing a null destruction label
        /// leaves the delete button out.
        /// </summary>
        private async void HandleLongPress(string type)
        {
            var hasAccess = false;

            if (App.CurrentPage is ChatPage chatPage)
            {
                hasAccess = User.HasAccess(chatPage.ThisChat.Id, new string[] { "Admin" });
            }
            else if (App.CurrentPage is CommunityChatPage groupPage)
            {
                hasAccess = User.HasAccess(groupPage.ThisGroup.Id, new string[] { "Admin" });
            }

            var destruction = (this.ThisMessage.UserId == App.State.AuthUser.Id || hasAccess)
                ? i18n.Delete
                : null;

            var action = await App.CurrentPage.DisplayActionSheet(
                title: i18n.Actions,
                cancel: i18n.Cancel,
                destruction: destruction,
                buttons: new string[]
                {
                    i18n.ViewActivity,
                    i18n.CopyToClipboard,
                });

            // The chosen label is compared against the localized strings. Cancel, or dismissing
            // the sheet, matches none of them, so nothing happens.
            if (action == i18n.ViewActivity)
            {
                if (type == "Intention")
                {
                    await App.CurrentPage.Navigation.PushAsync(new PrayerActivityPage(this.ThisMessage, fetchMessage: false));
                }
                else
                {
                    await App.CurrentPage.Navigation.PushAsync(new ReactionActivityPage(this.ThisMessage, refresh: false));
                }
            }
            else if (action == i18n.Delete)
            {
                // Deletes the message as soon as Delete is picked, with no further confirmation.
                await this.ThisMessage.DeleteAsync();
            }
            else if (action == i18n.CopyToClipboard)
            {
                // Copies the raw Content rather than the tagged or linked text.
                await Clipboard.SetTextAsync(this.ThisMessage.Content);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null or non-Message context leaves ThisMessage and the existing bindings
            // unchanged.
            if (this.BindingContext is Message message)
            {
                this.ThisMessage = message;
                this.SetBindings();
            }
        }
    }
}
