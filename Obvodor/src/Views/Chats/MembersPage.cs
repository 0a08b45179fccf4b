/*
 * Shows the members of one chat as a paged list backed by a Firestore collection view model that
 * reads only that chat's Member subcollection, sorted by DisplayName. Tapping a row opens a
 * profile popup, and its MemberChanged event writes the edited member back into the view model.
 * Scrolling to the last loaded row fetches the next page. A round button floating over the list
 * opens the invite popup. The view model listens only between OnAppearing and OnDisappearing.
 */
namespace Obvodor.Views.Chats
{
    using System.Linq;
    using Obvodor.Framework;
    using Obvodor.Framework.Google;
    using Obvodor.Models.Chats;
    using Obvodor.Resources;
    using Obvodor.Views.Components;
    using Obvodor.Views.Controls;
    using Obvodor.Views.Invites;
    using Mivitor.Xampfire.Firestore.ViewModels;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    using static Obvodor.Views.Chats.MemberProfilePage;

    public class MembersPage : ObvodorPage
    {
        private Chat ThisChat { get; set; }

        private CollectionViewModel<Member> ViewModel { get; set; }

        private CircleButton AddButton { get; set; }

        public MembersPage(Chat chat) : base(false)
        {
            this.ThisChat = chat;
            this.Title = i18n.Members;
            // The path goes from the Chat collection to this chat's document and then to its
            // Member subcollection, so the list holds this chat's members only.
            this.ViewModel = new CollectionViewModel<Member>(Firebase.Firestore)
            {
                ExplicitPath = Firebase.Firestore.GetCollection<Chat>()
                    .GetDocument(this.ThisChat.Id)
                    .GetCollection<Member>()
                    .GetPath(),
                OrderBy = "DisplayName",
            };

            this.BindingContext = this.ViewModel;

            var list = new ListView()
            {
                ItemsSource = this.ViewModel.Items,
                ItemTemplate = new DataTemplate(typeof(MemberCell)),
                RowHeight = Constants.Values.FixedRowHeight,
            };

            list.ItemTapped += (sender, e) =>
            {
                var member = e.Item as Member;
                var page = new MemberProfilePage(this.ThisChat, member, true);
                PopupNavigation.Instance.PushAsync(page);
                // Because of this subscription, changes made in the popup reach this list through
                // Page_MemberChanged.
                page.MemberChanged += this.Page_MemberChanged;
            };

            list.ItemAppearing += (sender, e) =>
            {
                // Paging is driven by the list itself. For example, with 20 items loaded, the 20th
                // item appearing calls AddPage. Once new items are appended, a new last item
                // exists, and its appearance fetches again. This repeats until HasFetchedAll is
                // true.
                if (e.Item == this.ViewModel.Items.LastOrDefault() && !this.ViewModel.HasFetchedAll)
                {
                    this.ViewModel.AddPage();
                }
            };

            var layout = new RelativeLayout();

            layout.Children.Add(list,
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToParent(parent => parent.Y),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            this.AddButton = new CircleButton(FontAwesome.Plus, 50)
            {
                Command = new Command(() =>
                {
                    PopupNavigation.Instance.PushAsync(new InvitePage(this.ThisChat));
                }),
            };

            // The button is a 50 by 50 square placed at width minus 60 and height minus 60, which
            // leaves a 10-unit gap on the right and bottom. For a 400-wide parent, it spans x from
            // 340 to 390.
            layout.Children.Add(
                this.AddButton,
                Constraint.RelativeToParent(parent => parent.Width - 60),
                Constraint.RelativeToParent(parent => parent.Height - 60),
                Constraint.Constant(50),
                Constraint.Constant(50));

            this.Content = layout;
        }

        private void Page_MemberChanged(object sender, MemberChangedEventArgs e)
        {
            // Replaces the matching item in the bound collection so the row shows the edited
            // member without a refetch.
            this.ViewModel.UpdateItem(e.ThisMember);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Listening is paired with StopListening in OnDisappearing, so updates arrive only
            // while this page is shown.
            this.ViewModel.StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.ViewModel.StopListening();
        }
    }
}
