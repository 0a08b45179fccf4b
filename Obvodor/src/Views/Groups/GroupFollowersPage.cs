/*
 * Shows a group's followers in a paged, live list and lets members of private groups search them
 * by name and profile answers. The constructor picks the followers subcollection under either a
 * journey or a group document, then builds the list and a hidden overlay dialog that holds a name
 * input plus one SearchProfileFieldAnswer per profile field. PerformSearch runs one Firestore
 * query, filters the rest in memory and swaps the list's source to the results.
 * ClearButton_Clicked puts the live items back. The view model listens for changes only while the
 * page is showing.
 */
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
    /// <summary>
    /// ThisGroup is read again by PerformSearch after construction, so its ProfileFields must still
    /// match the answer controls built here from the same list.
    /// </summary>
    public class GroupFollowersPage : ObvodorPage
    {
        // Members
        private Group ThisGroup { get; set; }

        // UI
        private AbsoluteLayout MainLayout { get; set; }
        private StackLayout OuterStackLayout { get; set; }
        private AbsoluteLayout HeaderLayout { get; set; }
        private IconButton CancelButton { get; set; }
        private Label AdvSearchLabel { get; set; }
        private Button SearchButton { get; set; }

        // UI - Advanced Search
        private StackLayout AnswersLayout { get; set; }
        private ContentView AdvSearchView { get; set; }
        private CollectionViewModel<Follower> ViewModel { get; set; }
        private Frame OuterFrame { get; set; }
        private SearchProfileFieldAnswer NameAnswer { get; set; }
        private ListView FollowersList { get; set; }
        private Label SearchLabel { get; set; }
        private IconButton ClearButton { get; set; }

        // Constructors
        public GroupFollowersPage(Group group) : base(false)
        {
            ThisGroup = group;
            Title = i18n.Members;

            // The same followers subcollection sits under a Journey document or a Group document
            // depending on the runtime type, so the path differs; PerformSearch repeats this
            // choice to build its query.
            string path;
            if (group is Journey)
                path = Firebase.Firestore.GetCollection<Journey>().GetDocument(ThisGroup.Id).GetCollection<Follower>().GetPath();
            else
                path = Firebase.Firestore.GetCollection<Group>().GetDocument(ThisGroup.Id).GetCollection<Follower>().GetPath();

            // ExplicitPath points the view model at that subcollection; the page binds to the view
            // model, and the list reads its Items collection directly.
            ViewModel = new CollectionViewModel<Follower>(Firebase.Firestore) { ExplicitPath = path };
            BindingContext = ViewModel;
            FollowersList = new ListView()
            {
                ItemsSource = ViewModel.Items,
                ItemTemplate = new DataTemplate(typeof(GroupFollowerCell)),
                RowHeight = Constants.Values.FixedRowHeight,
            };

            // The profile page's FollowerChanged handler is attached after the push, so edits made
            // there come back through Page_FollowerChanged and update the row in the view model.
            FollowersList.ItemTapped += (sender, e) =>
            {
                var follower = e.Item as Follower;
                var page = new ViewProfile(ThisGroup, follower.Id);
                Navigation.PushAsync(page);

                page.FollowerChanged += Page_FollowerChanged;
            };

            // Infinite scroll: when the row for the last loaded item appears and more remain to
            // fetch, AddPage loads the next page into Items.
            FollowersList.ItemAppearing += (sender, e) =>
            {
                if (e.Item == ViewModel.Items.LastOrDefault() && !ViewModel.HasFetchedAll)
                {
                    ViewModel.AddPage();
                }
            };

            // Header Advanced Search
            CancelButton = new IconButton()
            {
                Text = FontAwesome.Times,
                HorizontalOptions = LayoutOptions.End
            };
            CancelButton.SetDynamicResource(Button.TextColorProperty, "SecondaryTextColor");

            AdvSearchLabel = new Label()
            {
                Text = i18n.AdvancedSearch,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Label and cancel button both span the full header; the label centers its text while
            // the button is placed at the end, so the close icon sits at the right of the title
            // row.
            HeaderLayout = new AbsoluteLayout();
            HeaderLayout.Children.Add(AdvSearchLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            HeaderLayout.Children.Add(CancelButton, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            ScrollView scrollView = new ScrollView();
            AnswersLayout = new StackLayout();

            // The name input is not a real profile field: it is built here as a short answer and
            // kept in NameAnswer, because PerformSearch matches it against Username rather than
            // ProfileFields. Every child of AnswersLayout is a SearchProfileFieldAnswer, and the
            // casting loops in ClearButton_Clicked and PerformSearch rely on that.
            ProfileField nameField = new ProfileField()
            {
                Name = i18n.Name,
                Type = "ShortAnswer",
            };
            NameAnswer = new SearchProfileFieldAnswer(nameField);
            AnswersLayout.Children.Add(NameAnswer);

            foreach (var field in ThisGroup.ProfileFields)
            {
                AnswersLayout.Children.Add(new SearchProfileFieldAnswer(field));
            }
            scrollView.Content = AnswersLayout;

            SearchButton = new Button()
            {
                Text = i18n.Search,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            OuterStackLayout = new StackLayout()
            {
                Children = { HeaderLayout, scrollView, SearchButton }
            };

            OuterFrame = new Frame()
            {
                HasShadow = false,
                Content = OuterStackLayout,
                Margin = 35,
                Padding = 15,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10
            };
            OuterFrame.SetDynamicResource(BackgroundColorProperty, "PrimaryBackgroundColor");

            // Hidden overlay that covers the whole page with a tinted backdrop; tapping the
            // backdrop closes it the same way the cancel button does.
            AdvSearchView = new ContentView()
            {
                BackgroundColor = Color.FromHex("#AA000000"),
                Content = OuterFrame,
                IsVisible = false
            };

            var backgroundGR = new TapGestureRecognizer();
            backgroundGR.Tapped += (s, e) =>
            {
                CancelButton_Clicked(s, e);
            };
            AdvSearchView.GestureRecognizers.Add(backgroundGR);

            // An empty tap recognizer on the frame gives taps inside the dialog a handler of their
            // own, separate from the backdrop recognizer that closes the overlay.
            var frameTapGestureRecognizer = new TapGestureRecognizer();
            OuterFrame.GestureRecognizers.Add(frameTapGestureRecognizer);

            var searchIcon = new Label()
            {
                FontFamily = FontAwesome.FontLight,
                Text = FontAwesome.Search,
                Margin = 2,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            searchIcon.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");

            SearchLabel = new Label()
            {
                Text = "Search Members",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            ClearButton = new IconButton()
            {
                Text = FontAwesome.Times,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false
            };
            ClearButton.SetDynamicResource(Button.TextColorProperty, "SecondaryTextColor");
            ClearButton.Clicked += ClearButton_Clicked;

            // One 35-high row: fixed 45-wide columns for the search icon and the clear button,
            // with the label taking the remaining width.
            var labelsGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (35, GridUnitType.Absolute) },
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) }
                }
            };

            labelsGrid.Children.Add(searchIcon, 0, 0);
            labelsGrid.Children.Add(SearchLabel, 1, 0);
            labelsGrid.Children.Add(ClearButton, 2, 0);

            var searchLabelContainer = new Frame
            {
                Content = labelsGrid,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = 2,
                Margin = 5,
                CornerRadius = 8
            };

            // The search bar, which is the only way to open the overlay, is shown only for private
            // groups.
            if (!ThisGroup.IsPrivate)
                searchLabelContainer.IsVisible = false;

            searchLabelContainer.SetDynamicResource(Frame.BackgroundColorProperty, "SecondaryBackgroundColor");
            searchLabelContainer.SetDynamicResource(Frame.BorderColorProperty, "TertiaryColor");
            var labelsGestureRecognizer = new TapGestureRecognizer();
            labelsGestureRecognizer.Tapped += (sender, e) =>
            {
                AdvSearchView.IsVisible = true;
            };
            searchLabelContainer.GestureRecognizers.Add(labelsGestureRecognizer);

            var mainLayout = new StackLayout()
            {
                Children = { searchLabelContainer, FollowersList }
            };

            // Both children fill the whole layout through the proportional 0,0,1,1 bounds;
            // AdvSearchView is added second so it draws over the list when visible.
            MainLayout = new AbsoluteLayout()
            {
                MinimumHeightRequest = 80
            };
            MainLayout.Children.Add(mainLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            MainLayout.Children.Add(AdvSearchView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            Content = MainLayout;

            // Event Handlers
            CancelButton.Clicked += CancelButton_Clicked;
            SearchButton.Clicked += PerformSearch;
        }

        /// <summary>
        /// Writes the follower edited on the profile page back into the view model so the live list
        /// shows the change.
        /// </summary>
        void Page_FollowerChanged(object sender, ViewProfile.FollowerChangedEventArgs e)
        {
            ViewModel.UpdateItem(e.ThisFollower);
        }

        /// <summary>
        /// Restores the live view model items as the list source, resets every answer (pickers to
        /// Any, entries to empty) and hides the clear button again.
        /// </summary>
        void ClearButton_Clicked(object sender, EventArgs e)
        {
            FollowersList.ItemsSource = ViewModel.Items;

            foreach (SearchProfileFieldAnswer answer in AnswersLayout.Children)
            {
                answer.Clear();
            }

            SearchLabel.Text = i18n.Search;
            ClearButton.IsVisible = false;
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            AdvSearchView.IsVisible = false;
        }

        private async void PerformSearch(object sender, EventArgs e)
        {
            IQuery<Follower> query;
            if (ThisGroup is Journey)
                query = Firebase.Firestore.GetCollection<Journey>().GetDocument(ThisGroup.Id).GetCollection<Follower>();
            else
                query = Firebase.Firestore.GetCollection<Group>().GetDocument(ThisGroup.Id).GetCollection<Follower>();

            // Only the first multiple-choice answer with a real choice (index above 0, since 0 is
            // Any) becomes a server-side equality clause on profileFields.<id>. foundId remembers
            // that field so the in-memory loop below skips it. For example, with both Color = Red
            // and Size = Large picked, Color goes into the query and Size is filtered in memory.
            string foundId = null;
            foreach (SearchProfileFieldAnswer answer in AnswersLayout.Children)
            {
                if (answer.ThisField.Type != "MultipleChoice") continue;
                if (answer.OptionsPicker.SelectedIndex > 0)
                {
                    query = query.Where(new WhereClause("profileFields." + answer.ThisField.Id, "==", answer.OptionsPicker.SelectedItem.ToString()));
                    foundId = answer.ThisField.Id;
                    break;
                }
            }

            // IsLoading is true only while the query is awaited; the filtering below runs on the
            // returned models.
            IsLoading = true;
            var result = await query.QueryAsync();
            IsLoading = false;

            var list = result.ModelsFromData();
            // The name filter is a case-insensitive substring match on Username, and a blank name
            // adds no filter.
            if (!string.IsNullOrWhiteSpace(NameAnswer.Value))
            {
                list = list.Where(f => Filter(f.Username, NameAnswer.Value)).ToList();
            }
            
            // Every other answered field narrows the list in memory; followers without that field
            // are dropped. Picker choices are compared by substring too, so a choice of Red also
            // keeps a stored Dark Red.
            foreach (ProfileField field in ThisGroup.ProfileFields)
            {
                if (field.Id == foundId) continue;
                var answer = AnswersLayout.Children.FirstOrDefault(c => (c as SearchProfileFieldAnswer).ThisField.Id == field.Id) as SearchProfileFieldAnswer;
                
                // Unanswered fields, with the picker still at Any or blank text, add no filter.
                if (field.Type == "MultipleChoice" && answer.OptionsPicker.SelectedIndex == 0) continue;
                if (field.Type == "ShortAnswer" && string.IsNullOrWhiteSpace(answer.Value)) continue;
                if (field.Type == "LongAnswer" && string.IsNullOrWhiteSpace(answer.Value)) continue;

                list = list.Where(f => f.ProfileFields.ContainsKey(field.Id) && Filter(f.ProfileFields[field.Id], answer.Value)).ToList();
            }
            // The results become a separate list source, so live changes to ViewModel.Items stay
            // hidden until ClearButton_Clicked restores them.
            FollowersList.ItemsSource = list.ToList();

            AdvSearchView.IsVisible = false;
            SearchLabel.Text = "Showing Results: " + list.Count().ToString();
            ClearButton.IsVisible = true;
        }

        /// <summary>
        /// Returns true when value contains query ignoring case and false when value is null; for
        /// example, Filter("Maria", "AR") compares "maria" with "ar" and returns true.
        /// </summary>
        private bool Filter(string value, string query)
        {
            return value?.ToLower().Contains(query.ToLower() ?? "") ?? false;
        }

        // Lifecycle
        protected override void OnAppearing()
        {
            // Listening runs only while the page is visible: pushing ViewProfile triggers
            // OnDisappearing and stops it, and coming back here restarts it.
            base.OnAppearing();
            ViewModel.StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.StopListening();
        }
    }

    /// <summary>
    /// One search input for a profile field: a title label plus one control chosen by the field's
    /// kind. Only that control is created, and the other two properties stay null.
    /// </summary>
    public class SearchProfileFieldAnswer : StackLayout
    {
        //Members
        public ProfileField ThisField { get; set; }
        public StatusLabel Name { get; set; }
        public Entry ShortAnswer { get; set; }
        public Entry LongAnswer { get; set; }
        public Picker OptionsPicker { get; set; }
        public System.Collections.Generic.List<string> TheseOptions { get; set; }

        // Properties
        public string Value
        {
            // Reads whichever control exists; for a picker this is the selected option text, which
            // is i18n.Any at index 0.
            get
            {
                if (ThisField.IsMultChoice)
                {
                    return OptionsPicker.SelectedItem?.ToString();
                }
                else if (ThisField.IsShortAnswer)
                {
                    return ShortAnswer.Text;
                }
                return LongAnswer.Text;
            }
        }

        public void Clear()
        {
            if (ThisField.IsMultChoice)
            {
                OptionsPicker.SelectedIndex = 0;
            }
            else if (ThisField.IsShortAnswer)
            {
                ShortAnswer.Text = "";
            }
            else
            {
                LongAnswer.Text = "";
            }
        }
        public object ProfileField { get; internal set; }

        // Constructors
        public SearchProfileFieldAnswer(ProfileField field)
        {
            ThisField = field;

            Name = new StatusLabel(field.Title);
            Children.Add(Name);

            // Any is put at index 0, so SelectedIndex 0 means no filter both in PerformSearch and
            // after Clear.
            TheseOptions = field.MultChoiceOptions.Select(f => f.Option).ToList();
            TheseOptions.Insert(0, i18n.Any);

            if (field.IsMultChoice)
            {
                OptionsPicker = new Picker()
                {
                    ItemsSource = TheseOptions,
                    SelectedIndex = 0
                };
            Children.Add(OptionsPicker);
            }
            else if (ThisField.IsShortAnswer)
            {
                ShortAnswer = new Entry();
                Children.Add(ShortAnswer);
            }
            else
            {
                LongAnswer = new Entry();
                Children.Add(LongAnswer);
            }
        }
    }
}
