/*
 * Shows a group tab either as a web page or as a live, paged list of challenges. The constructor
 * picks the mode from the tab's UrlPath: a non-blank path is loaded in a WebView, and otherwise
 * Init sets up a Firestore-backed collection view model that lists challenges newest first, 40 per
 * page. The list uses ChallengeCellWithUrls and requests another page when its last loaded item
 * appears, and admins also get a button to create a challenge. OnAppearing and OnDisappearing
 * start and stop the view model's listening only in list mode, because the view model is never
 * created in web mode.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
    public class ChallengesPage : ObvodorPage
    {
        private ListView DataList { get; set; }
        private CircleButton AddButton { get; set; }
        public CollectionViewModel<Challenge> ChallengesViewModel { get; set; }
        public Group ThisGroup { get; set; }
        private GroupTab ThisTab { get; set; }
        private NoPost NoPostPlaceholder { get; set; }
        private ICollectionReference<Challenge> ChallengesColRef { get; set; }
        private bool IsAdmin { get; set; }

        private WebView TabWebView { get; set; }

        public ObservableCollection<BaseModel> GroupDataItems { get; set; }
        public ChallengesPage(Group group, GroupTab tab) : base(false)
        {
            Title = tab.Name;
            ThisGroup = group;
            ThisTab = tab;

            // A blank or whitespace UrlPath means list mode; the checks in OnAppearing and
            // OnDisappearing must agree with this one, since ChallengesViewModel is created only
            // in Init.
            if (!string.IsNullOrWhiteSpace(ThisTab.UrlPath))
            {
                InitWebView();
            }
            else
            {
                Init();
            }

            App.Instance.AuthManager.RefreshPrimaryGroupListeners();
        }

        private void Init()
        {

            // This admin check decides whether the add button is created.
            IsAdmin = User.HasAccess(ThisGroup.Id, "Admin");
            // Challenges are stored in a subcollection under this group's document.
            ChallengesColRef = Obvodor.Framework.Google.Firebase.Firestore.GetCollection<Group>().GetDocument(ThisGroup.Id).GetCollection<Challenge>();
            

            // Orders by CreatedAt, newest first, 40 at a time; the AddPage call below loads items
            // past the first 40.
            ChallengesViewModel = new CollectionViewModel<Challenge>(Obvodor.Framework.Google.Firebase.Firestore)
            {
                ExplicitPath = ChallengesColRef.GetPath(),
                OrderBy = "CreatedAt",
                OrderByDescending = true,
                Limit = 40
            };
            BindingContext = ChallengesViewModel;

            // Uneven rows let each ChallengeCell size itself to its content.
            DataList = new ListView(ListViewCachingStrategy.RetainElement)
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };

            DataList.ItemTemplate = new DataTemplate(typeof(ChallengeCellWithUrls));
            DataList.ItemsSource = ChallengesViewModel.Items;

            RelativeLayout DataLayout = new RelativeLayout();

            // The list fills the whole layout; the add button, when present, is added afterwards
            // so it is drawn on top.
            DataLayout.Children.Add(DataList,
                Constraint.RelativeToParent(p => p.X),
                Constraint.RelativeToParent(p => p.Y),
                Constraint.RelativeToParent(p => p.Width),
                Constraint.RelativeToParent(p => p.Height));

            if (IsAdmin)
            {
                AddButton = new CircleButton(FontAwesome.Pencil, 50);
                AddButton.Clicked += (s, e) =>
                {
                    Navigation.PushAsync(new ObvodorPostEditor(ThisGroup, new Challenge(ThisGroup)));
                };
                // A 50x50 button placed 10 units in from the bottom-right corner, at width minus
                // 60 and height minus 60.
                DataLayout.Children.Add(AddButton,
                    Constraint.RelativeToParent(p => p.Width - 60),
                    Constraint.RelativeToParent(p => p.Height - 60),
                    Constraint.Constant(50),
                    Constraint.Constant(50));
            }


            Content = DataLayout;

            // Clearing the selection stops the row staying highlighted and lets the same row be
            // selected again.
            DataList.ItemSelected += (sender, e) =>
            {
                DataList.SelectedItem = null;
            };

            DataList.ItemAppearing += (s, e) =>
            {
                if (e.Item is Challenge challenge)
                {
                    // Paging trigger: when the appearing item has the same Id as the last loaded
                    // item and not everything has been fetched, the next page is requested.
                    if (challenge.Id == ChallengesViewModel.Items.LastOrDefault()?.Id)
                    {
                        if (!ChallengesViewModel.HasFetchedAll)
                        {
                            ChallengesViewModel.AddPage();
                        }
                    }
                }
            };

            DataList.ItemTapped += DataList_ItemTapped;


        }

        private void DataList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var ChallengeItem = e.Item as Challenge;

            // Nothing is pushed when a ChallengeViewer is already the current page, so repeated
            // taps do not stack viewers.
            if (ChallengeItem != null && !(App.CurrentPage is ChallengeViewer))
            {
                Navigation.PushAsync(new ChallengeViewer(ThisGroup, ChallengeItem));
            }
        }

        private void InitWebView()
        {
            TabWebView = new WebView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            TabWebView.Navigating += WebView_Navigating;
            Content = TabWebView;
            // The source is assigned after the Navigating handler is attached, so the first
            // navigation also raises the event.
            TabWebView.Source = ThisTab.UrlPath;
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
        }

        void PostsViewModel_Updated(object sender, CollectionViewModel<Post>.QueryUpdatedArgs e)
        {
            UpdateNoPost();
        }

        void UpdateNoPost()
        {
            // Pins the placeholder while the collection is empty and removes it otherwise.
            if (ChallengesViewModel.IsEmpty)
            {
                ChallengesViewModel.SetPinnedItem(NoPostPlaceholder);
            }
            else
            {
                ChallengesViewModel.RemovePinnedItem(NoPostPlaceholder);
            }
        }

        public void FeedTabClicked()
        {
            // Sets the view model's Items as the list source again.
            DataList.ItemsSource = ChallengesViewModel.Items;
        }
        public void FollowerTabClicked()
        {
            Navigation.PushAsync(new GroupFollowersPage(ThisGroup));
        }

        protected override void OnAppearing(){
            base.OnAppearing();

            // Uses the same UrlPath test as the constructor, so listening starts only in list
            // mode.
            if (string.IsNullOrWhiteSpace(ThisTab.UrlPath))
            {
                ChallengesViewModel.StartListening();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (string.IsNullOrWhiteSpace(ThisTab.UrlPath))
            {
                // Stopping here keeps the Firestore listener running only while the page is
                // visible.
                ChallengesViewModel.StopListening();
            }
        }
    }
}
