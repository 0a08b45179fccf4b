/*
 * Builds the home tab, showing today's date and day title, a live count of users praying, the
 * announcement card, challenge progress, the user's active goals and up to ten recent resources.
 * Goals come from a Firestore listener that starts in OnAppearing. Each Updated event rebuilds all
 * goal tiles. Recent resources are rebuilt in the constructor and again each time the page
 * appears. The constructor wires every binding first, then fills the sections, then starts the
 * asynchronous day-title load without waiting for it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Models;
using static Obvodor.Models.Globals;
using Obvodor.Resources;
using Obvodor.ViewModels;
using Obvodor.Views.Controls;
using Obvodor.Views.Goals;
using Obvodor.Views.ValueConverters;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Obvodor.Views
{
	public partial class HomePage : Components.ObvodorPage
    {
        private bool UpdateNoticeSeen { get; set; }

        /// <summary>
        /// Readings for today fetched by Init; stays null until that call returns, or if it returns
        /// nothing.
        /// </summary>
        private MassReading TodayInfo { get; set; }

        protected override string AppActivity => "home";

        private CollectionViewModel<Goal> GoalsViewModel { get; set; }

        public ChallengeCardsViewModel ChallengesViewModel { get; set; }

        public HomePage() : base(false)
        {
            InitializeComponent();

            Title = i18n.Home;
            IconImageSource = "ic_obvodor";
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping anywhere on the overlay hides the opened challenge card.
            tapGestureRecognizer.Tapped += (sender, e) => { CloseChallengeCard(); };
            ChallengeCardView.GestureRecognizers.Add(tapGestureRecognizer);

            ChallengesViewModel = new ChallengeCardsViewModel();
            ChallengesViewModel.PropertyChanged += ChallengesViewModel_PropertyChanged;
            HeaderLayout.BindingContext = ChallengesViewModel;
			AnnouncementCard.BindingContext = App.State;
			// The card is visible only while App.State.Globals.AnnouncementCard is non-null; the
			// converter turns that object into a bool.
			AnnouncementCard.SetBinding(IsVisibleProperty, 
										"Globals.AnnouncementCard", 
										converter: new MutateConverter<AnnouncementCardInfo, Boolean>(a => 
										           { return a != null; }));

			OpenedChallengeCard.GestureRecognizers.Add(new TapGestureRecognizer());
            // Queries the signed-in user's goal subcollection, keeping only active goals and
            // ordering them newest first by CreatedAt; changes arrive through the Updated handler
            // below.
            GoalsViewModel = new CollectionViewModel<Goal>(Framework.Google.Firebase.Firestore,
                                                           new WhereClause("isActive", "==", true))
            {
                ExplicitPath = App.State.AuthUser.GetSubcollectionRef<Goal>().GetPath(),
                OrderBy = "CreatedAt",
                OrderByDescending = true,
                ReportEachChange = false
            };
            GoalsViewModel.Updated += GoalsViewModel_Updated;

            var date = DateTime.Now;
            // Only English and Spanish get a long date in the "D" pattern; for any other language
            // DateTitle keeps the text the layout gave it.
            if (App.CurrentLanguage == "en") {
                DateTitle.Text = date.ToString("D", new System.Globalization.CultureInfo("en-US"));
            } else if (App.CurrentLanguage == "es") {
                DateTitle.Text = date.ToString("D", new System.Globalization.CultureInfo("es-CO"));
            }

            LiveCountLabel.BindingContext = App.State;
            // The label shows the count, a space, then the localized phrase, e.g. a count of 12
            // gives "12 " followed by the phrase.
            LiveCountLabel.SetBinding(Label.TextProperty, "LiveUserCount",
                                      stringFormat: "{0} " + i18n.PrayingWithYouNow);

            UpdateRecents();

            UpdateChallengeProgressColors();
            // Called with no goals so the empty-goals frame shows until the listener delivers its
            // first results.
            SetGoals();

            // Init is async void, so the constructor returns before the day title has loaded.
            Init();
        }

		void ChallengesViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            // Only IsCompleted affects the colours, so every other property change is ignored.
            if (e.PropertyName == "IsCompleted") {
                UpdateChallengeProgressColors();
            }
		}

		void UpdateChallengeProgressColors()
		{
            // A completed challenge switches the progress area to AccentYellow with Blackish text,
            // otherwise secondary theme colours are used; dynamic resources let the colours follow
            // theme changes.
            var backgroundColor = ChallengesViewModel.IsCompleted ? "AccentYellow" : "SecondaryBackgroundColor";
            var textColor = ChallengesViewModel.IsCompleted ? "Blackish" : "SecondaryTextColor";

            ChallengeCardsProgress.SetDynamicResource(VisualElement.BackgroundColorProperty, backgroundColor);
            ChallengeProgressLabel.SetDynamicResource(Label.TextColorProperty, textColor);
            ChallengeStreakLabel.SetDynamicResource(Label.TextColorProperty, textColor);						
		}

        void GoalsViewModel_Updated(object sender, CollectionViewModel<Goal>.QueryUpdatedArgs e)
        {
            SetGoals(GoalsViewModel.Items);
        }

        /// <summary>
        /// Clears and rebuilds every goal tile on each call; a null or empty sequence leaves the
        /// layout empty and shows NoGoalsFrame. Each item is cast to Goal in the loop.
        /// </summary>
        void SetGoals(System.Collections.Generic.IEnumerable<BaseModel> goals = null)
        {
            GoalsLayout.Children.Clear();
            var anyGoals = goals != null ? goals.Any() : false;
            if (anyGoals)
            {
                foreach (Goal goal in goals)
                    GoalsLayout.Children.Add(new GoalTile
                    {
                        BindingContext = goal
                    });
            }
            NoGoalsFrame.IsVisible = !anyGoals;
        }

        /// <summary>
        /// Same clear-and-rebuild pattern for recent resources, capped at the first ten entries;
        /// NoRecentsFrame shows when there are none.
        /// </summary>
        void UpdateRecents()
        {
            RecentsLayout.Children.Clear();
            var anyResources = App.State.AuthUser.RecentResources.Any();
            if (anyResources)
            {
                foreach (PrayResource resource in App.State.AuthUser.RecentResources.Take(10))
                    RecentsLayout.Children.Add(new ResourceTile
                    {
                        BindingContext = resource
                    });
            }
            NoRecentsFrame.IsVisible = !anyResources;
        }

        /// <summary>
        /// Binds the given challenge into the overlay card and shows it; CloseChallengeCard only
        /// hides the overlay and leaves this binding in place.
        /// </summary>
        public void OpenChallengeCard(Challenge challenge)
        {
            OpenedChallengeCard.BindingContext = challenge;
            ChallengeCardView.IsVisible = true;
        }

        public void CloseChallengeCard()
        {
            ChallengeCardView.IsVisible = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The listener is started each time the page appears, and recents are rebuilt here
            // because they may have changed while another page was shown.
            GoalsViewModel.StartListening();

            UpdateRecents();

            // The update check runs last, after the goals listener starts and the recents are
            // rebuilt.
            await UpdateManager.CheckUpdatedAsync();
        }

        private async void Init()
        {
            TodayInfo = await MassReading.ReadingsForDate(DateTime.Now);

            if (TodayInfo != null)
            {
                // Prefers FullTitle plus Subtitle; when FullTitle is blank it falls back to Title,
                // or an empty string if Title is null.
                if (!string.IsNullOrWhiteSpace(TodayInfo.FullTitle))
                    DayTitle.Text = TodayInfo.FullTitle + " " + TodayInfo.Subtitle;
                else
                    DayTitle.Text = TodayInfo.Title ?? "";
            }
        }

        void ResourcesButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // Switches the root tab bar to its first ResourcesPage child.
            App.Instance.RootTabPage.CurrentPage = App.Instance.RootTabPage.Children.FirstOrDefault(p => p is ResourcesPage);
        }

        void NewGoalButton_Clicked(object sender, EventArgs e)
        {
            // Opens a new, empty Goal in a modal navigation stack.
            Navigation.PushModalAsync(new NavigationPage(new GoalDetailsPage(new Goal())));
        }

        void ChallengeCardsProgress_Tapped(object sender, EventArgs e)
        {
            // Fills the localized progress template with the progress text and the longest streak.
            DisplayAlert(i18n.ChallengeProgressTitle,
                         String.Format(i18n.ChallengeProgressDetails, ChallengesViewModel.ProgressText, ChallengesViewModel.LongestStreak),
                         i18n.ChallengeProgressDismiss);
        }
    }
}
