/*
 * Shows a group's profile as a scrolling list that starts with the group itself and continues with
 * its announcement posts, plus a pencil button and a settings menu for admins. The constructor
 * builds a document view model for the group and a paged collection view model for the posts under
 * that group's document. The first group snapshot runs OnGroupInit once, which installs the cell
 * templates, tap handlers and menu items and then calls RefreshState. RefreshState loads the
 * user's follower record into the shared App.State, may offer a join popup for journeys, and swaps
 * a chat listener that feeds App.State.CurrentChat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.ViewModels;
using Obvodor.Resources;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Views.Controls;
using Obvodor.Views.Components;
using Obvodor.Views.Invites;
using Obvodor.Views.Chats;
using Obvodor.Views.Journeys;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.ValueConverters;
using static Obvodor.Views.Components.MenuPopup;
using Xamarin.Forms;
using Obvodor.Framework;
using Obvodor.Extensions;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Obvodor.Views.Groups
{
    /// <summary>
    /// T picks the Firestore collection the group document is read from; a T of exactly Journey
    /// also switches posts to day order.
    /// </summary>
    public class GroupProfilePage<T> : ObvodorPage where T : Group
    {
        private NoRowAnimationListView DataList { get; set; }
        private CircleButton AddButton { get; set; }
        public CollectionViewModel<Post> PostsViewModel { get; set; }
        private DocumentViewModel<T> ViewModel { get; set; }
        private DocumentViewModel<Obvodor.Models.Chats.Chat> GroupChatModel { get; set; }
        /// <summary>
        /// Null until the group document's first snapshot arrives; OnAppearing and the loading
        /// binding both test for this.
        /// </summary>
        public T ThisGroup => ViewModel.Model;
        /// <summary>
        /// Set on each group update and non-null only when the group is a Journey, so branches
        /// below use it as the journey test.
        /// </summary>
        private Obvodor.Models.Groups.Journey ThisJourney { get; set; }
        /// <summary>
        /// Rebuilt on each group update and pinned into the post list by UpdateNoPost while there
        /// are no posts.
        /// </summary>
        private NoPost NoPostPlaceholder { get; set; }
        Mivitor.Xampfire.Injections.Firebase.Firestore.ICollectionReference<Post> PostsCollectionRef { get; set; }
        private string GroupId { get; set; }
        private bool IsAdmin { get; set; }
        /// <summary>
        /// When set, RefreshState writes this chat id into the follower record, overriding the
        /// follower's stored chat.
        /// </summary>
        public string OriginChatId { get; set; }
        private MenuPopup GroupMenuPopup { get; set; }
        private ToolbarItem SettingsToolbarItem { get; set; }

        /// <summary>
        /// Only the id of the passed group is used; the model is reloaded from Firestore by the id
        /// constructor.
        /// </summary>
        public GroupProfilePage(T thisGroup): this(thisGroup.Id)
        {
        }

        public GroupProfilePage(string groupId) : base(false)
        {
            NavigationPage.SetBackButtonTitle(this, i18n.Back);

            GroupId = groupId;
            // Reads the group document by id from T's collection; StartListening is called in
            // OnAppearing.
            ViewModel = new DocumentViewModel<T>(Framework.Google.Firebase.Firestore, groupId);

            Init();
            Obvodor.App.Instance.AuthManager.RefreshPrimaryGroupListeners();
        }

        /// <summary>
        /// Appends the item, or inserts it at index when one is given. The ellipsis toolbar item
        /// that opens the popup is created with the first item added, so a user who gets no menu
        /// entries gets no settings button.
        /// </summary>
        private void AddMenuItem(MenuPopup.MenuItem item, int index = -1)
        {
            if (index < 0)
            {
                GroupMenuPopup.AddMenuItem(item);
            }
            else
            {
                GroupMenuPopup.InsertMenuItem(item, index);
            }
            if (this.SettingsToolbarItem == null  )
            {
                SettingsToolbarItem = new ToolbarItem(i18n.Settings, "ic_ellipsis_v", () => { PopupNavigation.Instance.PushAsync(GroupMenuPopup, true); }, ToolbarItemOrder.Default, 0);
                ToolbarItems.Add(SettingsToolbarItem);
            }
            
        }

        private void Init()
        {
            // Computed once at construction, so admin rights gained or lost later have no effect
            // until the page is recreated.
            IsAdmin = User.HasAccess(GroupId, "Admin");

            //Create BindingContext
            BindingContext = ViewModel;

            //Create Posts Model
            PostsCollectionRef = Framework.Google.Firebase.Firestore.GetCollection<T>().GetDocument(GroupId).GetCollection<Post>();
            // Queries the posts subcollection of this group's document for the Announcements tab
            // only, newest first, ten per page; AddPage fetches the next ten.
            PostsViewModel = new CollectionViewModel<Post>(Framework.Google.Firebase.Firestore, new WhereClause("tabId", "==", "Announcements"))
            {
                ExplicitPath = PostsCollectionRef.GetPath(),
                OrderBy = "CreatedAt",
                OrderByDescending = true,
                Limit = 10
            };

            // Journey posts read as a day sequence, so they sort by ascending DayNum, with day 1
            // before day 2. The check compares the exact type parameter, so a page typed as Group
            // keeps date order even when the group is a journey.
            if (typeof(T) == typeof(Journey))
            {
                PostsViewModel.OrderBy = "DayNum";
                PostsViewModel.OrderByDescending = false;
            };

            //Bind title
            SetBinding(Page.TitleProperty, new Binding("Model.Name"));

            //Bind refreshing
            SetBinding(ObvodorPage.IsLoadingProperty, new Binding("Model", converter: new MutateConverter<T, bool>((g) => g == null)));

            // Init Menu Popup
            GroupMenuPopup = new MenuPopup();

            //Generate List
            ViewModel.Updated += OnGroupInit;

            //Update list on post change
            ViewModel.Updated += (sender, e) =>
            {
                // Pinning the group puts it into the list as its header row, and the template
                // selector gives it a header cell; it is pinned again on every update so the
                // header shows current data.
                PostsViewModel.SetPinnedItem(e.Model);
                NoPostPlaceholder = new NoPost(e.Model);
                ThisJourney = e.Model as Journey;
                // Keeps the shared chats list's copy of this group in step with the latest
                // snapshot.
                App.Instance.AuthManager.ChatsViewModel.UpdateItem(e.Model);
            };

            // The list shows PostsViewModel.Items, which holds the pinned group, the posts and the
            // NoPost row side by side.
            DataList = new NoRowAnimationListView(ListViewCachingStrategy.RetainElement)
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemsSource = PostsViewModel.Items,
            };

            var layout = new RelativeLayout();

            layout.Children.Add(DataList,
                      Constraint.RelativeToParent((RelativeLayout p) => p.X),
                      Constraint.RelativeToParent((RelativeLayout p) => p.Y),
                      Constraint.RelativeToParent((RelativeLayout p) => p.Width),
                      Constraint.RelativeToParent((RelativeLayout p) => p.Height)
            );

            if (IsAdmin)
            {
                AddButton = new CircleButton(FontAwesome.Pencil, 50);

                // Places the 50-unit button 10 units in from the right and bottom edges; at a
                // width of 400 its left edge sits at 340 and its right edge at 390.
                layout.Children.Add(AddButton,
                      Constraint.RelativeToParent((RelativeLayout p) => p.Width - 60),
                      Constraint.RelativeToParent((RelativeLayout p) => p.Height - 60),
                      Constraint.Constant(50),
                      Constraint.Constant(50)
                );
            }

            //Add layout to page
            this.Content = layout;
            DataList.ItemSelected += (sender, e) =>
            {
                // Clearing the selection at once removes the row highlight; taps are handled
                // through ItemTapped instead.
                DataList.SelectedItem = null;
            };
            DataList.ItemAppearing += (sender, e) =>
            {
                if (e.Item is Post item) {
                    // Endless scrolling: when the last loaded post comes on screen and more
                    // remain, the next page is requested.
                    if (item.Id == PostsViewModel.Items.LastOrDefault()?.Id && !PostsViewModel.HasFetchedAll) {
                        PostsViewModel.AddPage();
                    }
                };
            };
        }

        /// <summary>
        /// Runs only when the follower record has profile fields. At the first required field the
        /// follower hasn't filled in, it asks the user to complete the profile. OK opens the
        /// follower profile editor, Cancel leaves this page, and either way no more fields are
        /// checked.
        /// </summary>
        private async void CheckProfileFields()
        {
            try
            {
                if (App.State.CurrentGroupFollower?.ProfileFields == null) return;
                foreach (var item in ThisGroup.ProfileFields)
                {
                    if (item.IsRequired && !App.State.CurrentGroupFollower.ProfileFields.ContainsKey(item.Id))
                    {
                        if (await DisplayAlert(i18n.CompleteProfile, i18n.MissingFieldsMessage, i18n.Ok, i18n.Cancel))
                            await Navigation.PushAsync(new FollowerProfilePage(ThisGroup, App.State.AuthUser.Id));
                        else await Navigation.PopAsync();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged, and the page stays as it is.
                System.Console.WriteLine(e);
            }
        }
        /// <summary>
        /// A failed follower lookup is treated as not following.
        /// </summary>
        public async void RefreshState()
        {
            try
            {
                App.State.CurrentGroupFollower = await Follower.GetForGroup(ThisGroup, App.State.AuthUser.Id);
            }
            catch
            {
                App.State.CurrentGroupFollower = null;
            }

            // A non-follower who opens a journey is offered the join popup; plain groups show no
            // prompt.
            if (App.State.CurrentGroupFollower == null && ThisJourney != null)
            {
                await PopupNavigation.Instance.PushAsync(new Views.Journeys.JoinPage(ThisJourney, OriginChatId), true);
            }

            var chatId = App.State.CurrentGroupFollower?.ChatId;

            // An origin chat that differs from the stored one wins and is saved. For example, with
            // stored chat A and origin B, the follower's ChatId becomes B and the listener follows
            // B.
            if (App.State.CurrentGroupFollower != null && OriginChatId != null && OriginChatId != chatId)
            {
                chatId = OriginChatId;
                App.State.CurrentGroupFollower.ChatId = OriginChatId;
                await App.State.CurrentGroupFollower.UpsertAsync(false);
            }
            // With no chat, a local chat with id "placeholder" and MessageCount 1 is published,
            // and any earlier chat listener is stopped.
            if (string.IsNullOrWhiteSpace(chatId))
            {
                App.State.CurrentChat = new Obvodor.Models.Chats.Chat() { Id = "placeholder", MessageCount = 1 };
                GroupChatModel?.StopListening();
            }
            else if (chatId != GroupChatModel?.Model?.Id)
            {
                // Only a changed chat id replaces the listener, so repeated RefreshState calls for
                // the same chat keep the existing subscription.
                GroupChatModel?.StopListening();
                GroupChatModel = new DocumentViewModel<Obvodor.Models.Chats.Chat>(Framework.Google.Firebase.Firestore, chatId);
                GroupChatModel.Updated += (object sender, DocumentViewModel<Obvodor.Models.Chats.Chat>.ModelUpdatedArgs e) =>
                {
                    App.State.CurrentChat = e.Model;
                };
                GroupChatModel.SnapshotUpdated += (object sender, DocumentViewModel<Obvodor.Models.Chats.Chat>.SnapshotUpdatedArgs e) =>
                {
                    // A deleted chat document, or a permission error below, clears the follower's
                    // chat link on a background task.
                    if (!e.Snapshot.Exists) _ = Task.Run(ClearGroupChatAsync);
                };
                GroupChatModel.Errored += (object sender, DocumentViewModel<Obvodor.Models.Chats.Chat>.ErrorArgs e) =>
                {
                    if (e.Message.Contains("permission")) _ = Task.Run(ClearGroupChatAsync);
                };
                GroupChatModel.StartListening();
            }

            // Runs last because the check reads the follower record loaded above.
            CheckProfileFields();
        }

        /// <summary>
        /// Does nothing without a follower record. Otherwise it resets CurrentChat to the local
        /// "placeholder" chat and saves the follower with both ChatId and LastChatId cleared.
        /// </summary>
        public async Task ClearGroupChatAsync()
        {
            if (App.State.CurrentGroupFollower != null)
            {
                App.State.CurrentChat = new Obvodor.Models.Chats.Chat() { Id = "placeholder", MessageCount = 1 };
                App.State.CurrentGroupFollower.ChatId = null;
                App.State.CurrentGroupFollower.LastChatId = null;
                await App.State.CurrentGroupFollower.UpsertAsync(false);
            }
        }

        private void OnGroupInit(object sender, DocumentViewModel<T>.ModelUpdatedArgs ev)
        {
            // Unsubscribes itself so this setup runs once, on the first snapshot, when ThisGroup
            // is known.
            ViewModel.Updated -= OnGroupInit;

            // The selector needs the loaded group to choose journey or plain group cells.
            DataList.ItemTemplate = new GroupProfileTemplateSelector(ThisGroup);

            PostsViewModel.Updated += PostsViewModel_Updated;
            DataList.ItemTapped += DataList_ItemTapped;

            // Two specific group ids log an analytics event when viewed.
            if (ThisGroup.Id == "ueF50OqckNvJTGk17EEc")
            {
                Analytics.TrackEvent("stjoseph_cons_viewed", null);
            }

            if (ThisGroup.Id == "fciqOiaMbunR9LEXIVPf")
            {
                Analytics.TrackEvent("stjoseph_es_cons_viewed", null);
            }

            // AddButton exists only for admins. A new post goes to the Announcements tab, typed
            // Challenge for journeys and Text otherwise.
            if (AddButton != null)
            {
                AddButton.Clicked += (s, e) => { //add
                    Navigation.PushAsync(new PostEditor(ThisGroup, new Post(ThisGroup)
                    {
                        Type = ThisJourney != null ? "Challenge" : "Text",
                        TabId = "Announcements"
                    }));
                };
            }

            // Menu entries appear in call order: admin editors first, then profile, invite and
            // leave.
            if (IsAdmin)
            {
                AddMenuItem(new MenuPopup.MenuItem(i18n.GroupInfo, () =>
                {
                    Navigation.PushAsync(new GroupProfileEditorPage(ViewModel.Model));
                }, null, i18n.GroupInfoDesc));
                AddMenuItem(new MenuPopup.MenuItem(i18n.TabsList, () =>
                {
                    Navigation.PushAsync(new TabEditorPage(ThisGroup));
                }, null, i18n.TabsListDesc));
                // Profile field editing applies only to private groups.
                if (ThisGroup.IsPrivate)
                {
                    AddMenuItem(new MenuPopup.MenuItem(i18n.ProfileFields, () =>
                    {
                        Navigation.PushAsync(new ProfileFieldEditor(ThisGroup));
                    }, null, i18n.ProfileFieldsDesc));
                }
            }
            if (ThisGroup.IsPrivate) {
                AddMenuItem(new MenuPopup.MenuItem(i18n.MyProfile, () =>
                {
                    Navigation.PushAsync(new FollowerProfilePage(ThisGroup, App.State.AuthUser.Id, showCancel: true));
                }, null, i18n.ProfileDesc));
            }
            // When only admins can invite, the menu item is shown to admins only; otherwise
            // everyone sees it except in the "obvodor" group.
            if (ThisGroup.OnlyAdminsCanInvite ? IsAdmin : ThisGroup.Id != "obvodor")
            {
                AddMenuItem(new MenuPopup.MenuItem(i18n.Invite, () =>
                {
                    // Journeys use their own invite page, which takes the follower record; other
                    // groups get an invite link tied to the follower's chat id, if there is one.
                    Navigation.PushAsync(ThisJourney == null ? (Page) new InviteLinkPage(ThisGroup, App.State.CurrentGroupFollower?.ChatId) : new JourneyInvitePage(ThisJourney, App.State.CurrentGroupFollower));
                }, FontAwesome.Envelope));
            }
            var leaveGroupItem = new MenuPopup.MenuItem(i18n.LeaveGroup, LeaveGroup, FontAwesome.SignOut);
            // The "obvodor" group, the user's diocese and the user's home parish cannot be left
            // from here.
            if (ThisGroup.Id != "obvodor" && ThisGroup.Id != App.State.AuthUser.DioceseGroupId && ThisGroup.Id != App.State.AuthUser.Profile.HomeParishId)
            {
                AddMenuItem(leaveGroupItem);
            }

            // This is the first RefreshState call, since OnAppearing skipped it while ThisGroup
            // was still null.
            RefreshState();
        }

        /// <summary>
        /// An admin who is the sole admin only gets a warning. Otherwise the user's admin rights
        /// are removed before unfollowing, and then the page is popped.
        /// </summary>
        private async void LeaveGroup()
        {
            if (IsAdmin)
            {
                // Counts every document in the group's Admin subcollection; a count of 1 means
                // this user is the only admin.
                var isLastAdmin = (await ThisGroup.GetSubcollectionRef<Admin>().QueryAsync()).Documents.Length <= 1;
                if (isLastAdmin)
                {
                    await App.Instance.MainPage.DisplayAlert(i18n.Warning, i18n.FindAdminsMessage, i18n.Ok);
                }
                else
                {
                    var unfollow = await App.Instance.MainPage.DisplayAlert(i18n.Warning, i18n.LeaveGroupWarning, i18n.Leave, i18n.Cancel);
                    if (unfollow)
                    {
                        await Admin.SetAdminAsync(App.State.AuthUser, ThisGroup, false);
                        await App.State.AuthUser.UnfollowAsync(ThisGroup.Id);
                        await App.CurrentPage.Navigation.PopAsync();
                    }
                }
            }
            else
            {
                var unfollow = await App.CurrentPage.DisplayAlert(i18n.Warning, i18n.LeaveGroupWarning, i18n.Leave, i18n.Cancel);
                if (unfollow)
                {
                    await App.State.AuthUser.UnfollowAsync(ThisGroup.Id);
                    await App.CurrentPage.Navigation.PopAsync();
                }
            }
        }

        private void PostsViewModel_Updated(object sender, CollectionViewModel<Post>.QueryUpdatedArgs e)
        {
            UpdateNoPost();
        }

        private void UpdateNoPost()
        {
            // The NoPost row is pinned only while the query has returned no posts.
            if (PostsViewModel.IsEmpty)
                PostsViewModel.SetPinnedItem(NoPostPlaceholder);
            else PostsViewModel.RemovePinnedItem(NoPostPlaceholder);
        }

        private async void DataList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps are ignored while a PostViewer is the current page, so a double tap cannot open
            // two viewers.
            if (e.Item is Post post && !(App.CurrentPage is Views.Groups.PostViewer))
            {

                // Non-admins can't open journey posts whose day hasn't come yet; the offset from
                // StartsAt is DayNum - 1, so day 1 maps to the start day itself.
                if (ThisJourney != null && !IsAdmin && ThisJourney.StartsAt.IsDayFuture(post.DayNum - 1))
                {
                    // Journey-specific wording falls back to the default texts when it is unset.
                    var title = ThisJourney.UnavailableDisplayTitle ?? i18n.Romans825;
                    var message = ThisJourney.UnavailableDisplayMessage ?? i18n.NotYetAvailable;
                    await DisplayAlert(title, message, i18n.Ok);
                    return;
                }

                if (post.Type == "Link")
                {
                    if (IsAdmin)
                    {
                        var result = await DisplayActionSheet(i18n.Actions, i18n.Cancel, i18n.Delete, i18n.Open, i18n.Edit);
                        if (result == i18n.Delete)
                        {
                            if (ThisGroup != null)
                            {
                                // A deleted link is also removed from the group's customLinks map,
                                // keyed by the post's document path, before the post itself is
                                // deleted.
                                var docRefPath = post.DocRefPath;
                                if (ThisGroup.CustomLinks.ContainsKey(docRefPath))
                                {
                                    ThisGroup.CustomLinks.Remove(docRefPath);
                                    await ThisGroup.GetDocumentRef<Group>().UpdateAsync(new Dictionary<string, object>
                                    {
                                        { "customLinks", ThisGroup.CustomLinks }
                                    });
                                }
                            }
                            await post.DeleteAsync();
                        }
                        else if (result == i18n.Open)
                        {
                            // Link posts keep their URL in Content, trimmed of surrounding
                            // whitespace before it is opened.
                            await Browser.OpenAsync(post.Content.Trim());
                        }
                        else if (result == i18n.Edit)
                        {
                            await Navigation.PushAsync(new PostEditor(ThisGroup, post));
                        }
                    }
                    else
                    {
                        await Browser.OpenAsync(post.Content.Trim());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new PostViewer(ThisGroup, post));
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.StartListening();
            PostsViewModel.StartListening();
            GroupChatModel?.StartListening();

            // ThisGroup is null on the first appearance, before any snapshot, and OnGroupInit
            // calls RefreshState then instead. On later appearances the follower and chat state is
            // refreshed and the header row is updated.
            if (ThisGroup != null)
            {
                RefreshState();
                PostsViewModel.UpdateItem(ThisGroup);
            }
        }

        /// <summary>
        /// Stops every listener while the page is hidden, then marks the group's posts as read if
        /// the stored read count differs from PostCount.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.StopListening();
            PostsViewModel.StopListening();
            GroupChatModel?.StopListening();
            try
            {
                // A missing entry leaves readCount at its default, so a group with PostCount 5 and
                // no entry gets its count updated.
                Obvodor.App.State.AuthUser.GroupPostReadCounts.TryGetValue(ThisGroup.Id, out var readCount);
                if (ThisGroup.PostCount != readCount)
                {
                    Obvodor.App.State.AuthUser.SetGroupPostReadCount(ThisGroup);
                    // Pins the group again in the shared chats list once its read count has
                    // changed.
                    App.Instance.AuthManager.ChatsViewModel.SetPinnedItem(ThisGroup);
                }
            }
            catch (Exception e)
            {
                // Any failure here, such as ThisGroup still being null, is only logged, so leaving
                // the page goes ahead.
                System.Console.WriteLine(e);
            }
        }
    }
}
