/*
 * Shows one group post with its comment thread and a composer for new comments, keeping both the
 * post and its latest messages in sync with Firestore through live view models. The constructors
 * reach Init either directly or, when only ids are known, after FetchGroup loads the group; Init
 * wires the view models, admin menu, list and composer. The loading state ends only once both the
 * post and the messages have reported their first update, whichever comes last. Listeners are
 * stopped when the page disappears and restarted when it appears, and admins can edit or delete
 * the post from a popup menu.
 */
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.Views.Chats;
using Obvodor.Views.Components;
using Obvodor.Views.CustomRenderers;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
    public class PostViewer : AutocompletePage
	{
        /// <summary>
        /// Live view model for the post document; it stays null until Init runs, and ThisPost reads
        /// its Model, so ThisPost is null until the first snapshot arrives.
        /// </summary>
        DocumentViewModel<Post> ViewModel { get; set; }
        Post ThisPost { get => ViewModel.Model; }
        public string PostId { get; set; }

        KeyboardAwareListView DataList { get; set; }
        StackLayout MainLayout { get; set; }
        public CollectionViewModel<Message> MessagesViewModel { get; set; }

        protected Grid ActionGrid { get; set; }
        protected Frame EntryFrame { get; set; }
        protected Label AddContentIcon { get; set; }
        protected HintEditor CommentEditor { get; set; }

        /// <summary>
        /// PostHasInit and MessagesHaveInit record which first update has arrived, so the second
        /// handler to run knows it can end loading.
        /// </summary>
        bool PostHasInit { get; set; } = false;
        bool MessagesHaveInit { get; set; } = false;
        /// <summary>
        /// Set just before a local comment is inserted, so that the next Add in the message list
        /// scrolls to it once and then clears the flag.
        /// </summary>
        bool DidJustComment { get; set; } = false;
        public Group ThisGroup { get; set; }

        /// <summary>
        /// Only the post's id is kept; the passed post object is not used beyond that.
        /// </summary>
        public PostViewer(Group group, Post post) : this(group, post.Id) { }
        public PostViewer(Group group, string postId) : base(false)
        {
            PostId = postId;
            IsLoading = true;
            Init(group, postId);
        }

        /// <summary>
        /// FetchGroup is not awaited, so this constructor returns with an empty page and Init runs
        /// only once the group snapshot arrives.
        /// </summary>
        public PostViewer(string collectionName, string groupId, string postId) : base(false)
        {
            PostId = postId;
            IsLoading = true;
            FetchGroup(collectionName, groupId, postId);
        }

        public async void FetchGroup(string collectionName, string groupId, string postId)
        {
            var docSnapshot = await Firebase.Firestore.GetCollection<Group>(collectionName).GetDocument(groupId).GetAsync();
            Init(docSnapshot.ModelFromData(), postId);
        }

        void InitViewModels(ICollectionReference<Post> postColRef, string postId)
        {
            // Comments live in a Message subcollection under the post's document, inside the
            // group's Post subcollection.
            var messageColRef = postColRef.GetDocument(postId).GetCollection<Message>();
            // Newest messages come first, 20 at a time; further pages are loaded by AddPage from
            // the list's ItemAppearing handler.
            MessagesViewModel = new CollectionViewModel<Message>(Firebase.Firestore)
            {
                ExplicitPath = messageColRef.GetPath(),
                OrderBy = "CreatedAt",
                OrderByDescending = true,
                Limit = 20
            };

            MessagesViewModel.DocumentChanged += MessagesViewModel_DocumentChanged;
            MessagesViewModel.Updated += OnMessagesInit;

            // Scrolls only for an Add that follows the user's own send; resetting the flag keeps
            // later arrivals from other users from moving the list.
            MessagesViewModel.Items.CollectionChanged += (sender, e) => {
                if (DidJustComment && e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    DataList.ScrollTo(e.NewItems[0], ScrollToPosition.Start, true);
                    DidJustComment = false;
                }
            };
            MessagesViewModel.StartListening();

            ViewModel = new DocumentViewModel<Post>(Firebase.Firestore, postId, postColRef.GetPath());
            ViewModel.Updated += OnPostInit;
            // Every post update, not only the first, is passed on as the pinned item of the
            // message list.
            ViewModel.Updated += (sender, e) => {
                MessagesViewModel.SetPinnedItem(e.Model);
            };
            ViewModel.StartListening();

            BindingContext = ViewModel;
        }

        /// <summary>
        /// One-shot handler that unsubscribes itself; if the post arrived first, it calls
        /// DoneLoading now, otherwise OnPostInit will.
        /// </summary>
        void OnMessagesInit(object sender, CollectionViewModel<Message>.QueryUpdatedArgs e)
        {
            MessagesHaveInit = true;

            if (PostHasInit)
            {
                DoneLoading();
            }
            MessagesViewModel.Updated -= OnMessagesInit;
        }

        /// <summary>
        /// The order matters: ThisGroup must be set before InitViewModels and InitCommentEntry use
        /// it, MessagesViewModel must exist before the list binds to its Items, and MainLayout must
        /// exist before InitCommentEntry appends the composer to it.
        /// </summary>
        void Init(Group group, string postId)
        {
            ShouldSlideForKeyboard = true;
            ThisGroup = group;
            InitViewModels(group.GetSubcollectionRef<Post>(), postId);
            // Only users with Admin access to this group get the settings toolbar item with edit
            // and delete.
            if (User.HasAccess(ThisGroup.Id, "Admin"))
            {
                var editPost = new MenuPopup.MenuItem(i18n.EditPost, EditPost, FontAwesome.Edit);
                var deletePost = new MenuPopup.MenuItem(i18n.DeletePost, DeletePost, FontAwesome.Trash);
                var settings = new ToolbarItem(i18n.Settings, "ic_ellipsis_v", () => {
                    PopupNavigation.Instance.PushAsync(new MenuPopup(editPost, deletePost), true);
                });
                ToolbarItems.Add(settings);
            }

            DataList = new KeyboardAwareListView(ListViewCachingStrategy.RetainElement)
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new PostTemplateSelector(),
                ItemsSource = MessagesViewModel.Items
            };

            // When the last loaded message scrolls into view and more remain, the next page is
            // requested.
            DataList.ItemAppearing += (sender, e) => {
                if (e.Item == MessagesViewModel.Items.LastOrDefault() && !MessagesViewModel.HasFetchedAll)
                {
                    MessagesViewModel.AddPage();
                }
            };

            MainLayout = new StackLayout();
            MainLayout.Children.Add(DataList);

            InitCommentEntry();
            Content = MainLayout;
        }
        
        void EditPost()
        {
            Navigation.PushAsync(new PostEditor(ThisGroup, ThisPost));
        }
        /// <summary>
        /// Removes the post from the nearest list page, drops its entry from the group's custom
        /// links, deletes the document, then returns to a list page.
        /// </summary>
        async void DeletePost()
        {
            IsLoading = true;

            // Walks from the top of the stack down and stops at the first matching page, so only
            // the closest list is updated.
            foreach (var page in Navigation.NavigationStack.Reverse())
            {
                if (page is TabViewer tabViewer)
                {
                    tabViewer.PostsViewModel.RemoveItem(ThisPost);
                    break;
                }

                if (page is GroupProfilePage<Group> groupPage)
                {
                    groupPage.PostsViewModel.RemoveItem(ThisPost);
                    break;
                }

                if (page is GroupProfilePage<Journey> journeyPage)
                {
                    journeyPage.PostsViewModel.RemoveItem(ThisPost);
                    break;
                }
            }

            // Custom links are keyed by the post's document path; the whole map is written back
            // under customLinks.
            var selfLink = ThisPost.DocRefPath;
            if (ThisGroup.CustomLinks.ContainsKey(selfLink))
            {
                ThisGroup.CustomLinks.Remove(selfLink);
                await ThisGroup.GetDocumentRef<Group>().UpdateAsync(new Dictionary<string, object>(){
                    { "customLinks", ThisGroup.CustomLinks }
                });
            }

            await ThisGroup.GetSubcollectionRef<Post>().GetDocument(ThisPost.Id).DeleteAsync();
            IsLoading = false;
            // Returns to the tab page if one is on the stack, otherwise to a group profile page.
            if (Navigation.NavigationStack.Any(p => p is TabViewer))
            {
                await Navigation.PopToAsync(typeof(TabViewer));
            }
            else
            {
                await Navigation.PopToAsync(typeof(GroupProfilePage<Group>));
            }
        }

        /// <summary>
        /// Gives each added or modified message the group's custom links; removed messages and null
        /// models are skipped.
        /// </summary>
        void MessagesViewModel_DocumentChanged(object sender, CollectionViewModel<Message>.DocumentChangedArgs e)
        {
            if (e.Model != null && e.ChangeType != DocumentChangeType.Removed)
            {
                e.Model.CustomLinks = ThisGroup?.CustomLinks;
            }
        }

        async void OnPostInit(object sender, DocumentViewModel<Post>.ModelUpdatedArgs e)
        {
            // Returning here leaves the handler subscribed, so a later update with a model
            // retries.
            if (ThisPost == null) return;
            Title = ThisPost.Title;
            PostHasInit = true;
            if (MessagesHaveInit)
            {
                DoneLoading();
            }
            ViewModel.Updated -= OnPostInit;
            
            //Support Popup if premium
            var lastAskedAt = App.State.CurrentGroupFollower?.DonorAskedAt ?? DateTime.MinValue;
            // A configured value of 0 falls back to 24 hours; for example, with 24 and a last ask
            // 30 hours ago, 30 >= 24 and the ask proceeds.
            var reminderHours = App.State.Globals.DonorAsk.ReminderHours;
            if (reminderHours == 0) { reminderHours = 24; };
            // Asking needs a follower record and a premium post; users who have donated see no
            // popup, but their ask time is still updated.
            if(App.State.CurrentGroupFollower != null && ThisPost.IsPremium)
            {
                if ((DateTime.Now - lastAskedAt).TotalHours >= reminderHours)
                {
                    if (!App.State.AuthUser.HasDonated)
                    {
                        await PopupNavigation.Instance.PushAsync(new Views.Journeys.SupportPopup(), true);
                    }
                    App.State.CurrentGroupFollower.DonorAskedAt = DateTime.Now;
                    await App.State.CurrentGroupFollower.UpsertAsync();
                }
            }

            // Records the current user as a viewer of this post on its first successful load.
            await new Viewer(App.State.AuthUser, ThisPost).UpsertAsync();
        }

        void DoneLoading()
        {
            // Passes the loaded post to the message list as its pinned item before the loading
            // state is cleared.
            MessagesViewModel.SetPinnedItem(ThisPost);
            IsLoading = false;
        }

        /// <summary>
        /// Builds the composer row: a 45-wide add-content icon on the left and, filling the rest, a
        /// rounded frame holding the editor with a 45-wide send icon.
        /// </summary>
        void InitCommentEntry()
        {
            // Needs ThisGroup, which Init sets before calling this.
            CommentEditor = new HintEditor(this, ThisGroup.CustomLinks);
            CommentEditor.Editor.Placeholder = i18n.ChatMessagePlaceholder;
            CommentEditor.Editor.FontSize = 14;
            CommentEditor.Editor.ShowAutocompleteResultsAbove = true;

            var SendIcon = new Label
            {
                FontFamily = FontAwesome.FontLight,
                Text = FontAwesome.Send,
                Margin = 2,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            SendIcon.SetDynamicResource(Label.TextColorProperty, "BlueWhite");

            var SendIconTap = new TapGestureRecognizer();
            SendIconTap.Tapped += SendTap_Tapped;
            SendIcon.GestureRecognizers.Add(SendIconTap);

            AddContentIcon = new Label
            {
                FontFamily = FontAwesome.FontLight,
                Text = FontAwesome.Plus,
                Margin = 2,
                FontSize = 24,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            AddContentIcon.SetDynamicResource(Label.TextColorProperty, "BlueWhite");
            var AddContentIconTap = new TapGestureRecognizer();
            AddContentIconTap.Tapped += (s, e) =>
            {
                // Opens the add-content popup for this post.
                PopupNavigation.Instance.PushAsync(new AddContentPopup(ThisPost), true);
            };
            AddContentIcon.GestureRecognizers.Add(AddContentIconTap);

            Grid editorGrid = new Grid
            {
                ColumnSpacing = 0
            };

            editorGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            editorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            editorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) });

            editorGrid.Children.Add(CommentEditor, 0, 0);
            editorGrid.Children.Add(SendIcon, 1, 0);

            EntryFrame = new Frame
            {
                Content = editorGrid,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = 8,
                Margin = new Thickness(5, 0, 5, 5),
                CornerRadius = 24
            };

            EntryFrame.SetDynamicResource(Frame.BackgroundColorProperty, "PrimaryBackgroundColor");
            EntryFrame.SetDynamicResource(Frame.BorderColorProperty, "TertiaryColor");

            ActionGrid = new Grid
            {
                ColumnSpacing = 0,
                Padding = new Thickness(0,10,0,0)
            };

            ActionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            ActionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) });
            ActionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            ActionGrid.Children.Add(AddContentIcon, 0, 0);
            ActionGrid.Children.Add(EntryFrame, 1, 0);
            ActionGrid.SetDynamicResource(BackgroundColorProperty, "PrimaryBackgroundColor");

            MainLayout.Children.Add(ActionGrid);
        }

        /// <summary>
        /// Shows the comment in the list before the upload finishes; blank or whitespace-only text
        /// is ignored.
        /// </summary>
        async void SendTap_Tapped(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(CommentEditor.Editor.Text))
                return;

            Message message = null;
            try
            {
                IsLoading = true;
                message = new Message(App.State.AuthUser)
                {
                    Content = CommentEditor.Editor.Text.Trim(),
                    Type = "Text",
                    Tags = CommentEditor.Editor.AllTags
                };
                // The id is generated locally, so the message has its full path under this post
                // before it is inserted and upserted.
                message.SetId<Message>(Firebase.Firestore.GenerateUid(), ThisPost.GetSubcollectionRef<Message>().GetPath());

                DidJustComment = true;
                // Inserted at index 1 rather than 0, so the first item of the list stays in place;
                // DidJustComment is already set so the Add triggers the scroll.
                MessagesViewModel.Items.Insert(1, message);
                Analytics.TrackEvent("post_message_sent");
                await message.UpsertAsync();

                // Runs only after the upsert succeeds, so a failed send does not reach this call
                // and the typed text remains.
                CommentEditor.Editor.SendClicked();
                IsLoading = false;
            }
            catch(Exception ex)
            {
                // A permission failure on send leaves the page; other failures remove the unsent
                // comment from the list and end the loading state, keeping the text in the editor.
                if (ex.Message.Contains("permission"))
                {
                    await Navigation.PopAsync();
                }
                else
                {
                    if (message != null)
                    {
                        MessagesViewModel.Items.Remove(message);
                    }
                    DidJustComment = false;
                    IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Null checks cover the FetchGroup path, where the view models do not exist yet when the
        /// page first appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.StartListening();
            MessagesViewModel?.StartListening();
        }
        /// <summary>
        /// Stops both listeners while the page is hidden; OnAppearing restarts them.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.StopListening();
            MessagesViewModel?.StopListening();
        }
    }
}
