using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Obvodor;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Views.Components;
using Obvodor.Views.Groups;
using Obvodor.Views.Invites;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.Controls;
using Mivitor.Xampfire;
using Obvodor.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Obvodor.Resources;
using Rg.Plugins.Popup.Services;

namespace Obvodor.Views.Chats
{
    /// <summary>
    /// Conversation list sharing the app-wide chats view model. The list fills the page, with a
    /// floating compose button in the bottom-right corner.
    /// </summary>
    public class InboxPage : ObvodorPage
    {
        /// <summary>
        /// Read on each access, not cached, so the page always uses the auth manager's current view
        /// model.
        /// </summary>
        CollectionViewModel<Chat> ChatsViewModel
        {
            get
            {
                return App.Instance.AuthManager.ChatsViewModel;
            }
        }

        DateTime GroupsLastUpdatedAt { get; set; }

        public InboxPage() : base(false)
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetLargeTitleDisplay(Xamarin.Forms.PlatformConfiguration.iOSSpecific.LargeTitleDisplayMode.Always);
            Title = Framework.i18n.Inbox;
            Framework.Analytics.TrackEvent("inbox_viewed");

            var newConvo = new MenuPopup.MenuItem(Framework.i18n.NewConvo, () =>
            {
                Navigation.PushAsync(new ChatEditor(new Chat()));
            }, FontAwesome.Edit);

            var inviteFriend = new MenuPopup.MenuItem(Framework.i18n.InviteAFriend, () =>
            {
                PopupNavigation.Instance.PushAsync(new AppInvitePage());
            }, FontAwesome.Envelope);

            var inviteCode = new MenuPopup.MenuItem(Framework.i18n.EnterInviteCode, () =>
            {
                PopupNavigation.Instance.PushAsync(new ClaimCodePopup());
            }, FontAwesome.Users);

            var toolbarItem = new ToolbarItem(Framework.i18n.Settings, "ic_ellipsis_v", () =>
            {
                PopupNavigation.Instance.PushAsync(new MenuPopup(new MenuPopup.MenuItem[] { newConvo, inviteFriend, inviteCode }));
            });

            ToolbarItems.Add(toolbarItem);

            BindingContext = ChatsViewModel;

            var list = new NoRowAnimationListView
            {
                ItemsSource = ChatsViewModel.Items,
                ItemTemplate = new DataTemplate(typeof(InboxCell)),
                RowHeight = 65
            };

            // Items may be journeys, groups or chats. Journey is tested before Group, which
            // matters if Journey derives from Group. The selection is cleared afterwards so the
            // same row can be tapped again.
            list.ItemTapped += async (object sender, ItemTappedEventArgs e) =>
            {
                switch (e.Item)
                {
                    case Journey j:
                        await Navigation.PushAsync(new GroupProfilePage<Journey>(j));
                        break;
                    case Group g:
                        await Navigation.PushAsync(new GroupProfilePage<Group>(g));
                        break;
                    case Chat c:
                        var cp = new ChatPage(c);
                        // Sending a message pushes the updated chat back into the shared list, so
                        // its last message and ordering refresh.
                        cp.MessageSent += ChatPage_MessageSent;
                        await Navigation.PushAsync(cp);
                        break;
                }

                list.SelectedItem = null;
            };

            var rootLayout = new RelativeLayout();
            rootLayout.Children.Add(list,
                widthConstraint: Constraint.RelativeToParent((p) => p.Width),
                heightConstraint: Constraint.RelativeToParent((p) => p.Height),
                xConstraint: Constraint.RelativeToParent((p) => p.X),
                yConstraint: Constraint.RelativeToParent((p) => p.Y));

            var createButton = new CircleButton(FontAwesome.Edit, 50)
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new ChatEditor(new Chat()));
                })
            };

            // The button sits 80 from the right and bottom edges at 50×50, which leaves a 30
            // margin.
            rootLayout.Children.Add(createButton,
                xConstraint: Constraint.RelativeToParent(p => p.Width - 80),
                yConstraint: Constraint.RelativeToParent(p => p.Height - 80),
                widthConstraint: Constraint.Constant(50),
                heightConstraint: Constraint.Constant(50));

            Content = rootLayout;
        }

        void ChatPage_MessageSent(object sender, ChatPage.MessageSentArgs e)
        {
            ChatsViewModel.UpdateItem(e.Chat);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var user = App.State.AuthUser;

            // The first view marks the onboarding flag and saves the user in the background
            // without waiting for it. Later appearances skip the write because the flag is then
            // set.
            if (user.Preferences.Onboarding.SeenInbox == false)
            {
                user.Preferences.Onboarding.SeenInbox = true;
                Task.Run(() => user.UpsertAsync(false));
            }
        }
    }
}
