/*
 * Builds the intentions feed: five FeedTabs in a horizontal header, plus one FeedListViewModel per
 * tab that pairs the tab with its collection and empty-state details. Every tab click goes through
 * SetSelected, which marks only that tab as selected, swaps Items and picks the empty details. The
 * constructor makes the same call for the personal tab once the header exists. AddPage then reads
 * the IsSelected flags to page the selected tab's collection, and only the personal tab has one.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Mivitor.Xampfire.Firestore.Models;

using Obvodor.Views.PrayerFeeds;

namespace Obvodor.ViewModels.PrayerFeeds
{
    public class IntentionsFeedViewModel : PrayerFeedViewModel
    {
        private ObservableCollection<BaseModel> GroupIntentions { get; set; }
        private ObservableCollection<BaseModel> PublicIntentions { get; set; }

        private StackLayout MainLayout { get; set; }

        /// <summary>
        /// The tabs are kept in fields so that SetSelected can compare them by reference.
        /// </summary>
        private FeedTab personalTab;
        private FeedTab groupsTab;
        private FeedTab parishTab;
        private FeedTab dioceseTab;
        private FeedTab globalTab;

        public List<FeedListViewModel<Models.Intention>> TabViewModels { get; set; }

        private EmptyFeedDetails personalEmptyDetails;
        /// <summary>
        /// One instance is shared by the groups, parish, diocese and global tabs, and its IsVisible
        /// is fixed at true.
        /// </summary>
        private EmptyFeedDetails comingSoonEmptyDetails;

        public IntentionsFeedViewModel()
        {
            comingSoonEmptyDetails = new EmptyFeedDetails
            {
                Title = Framework.i18n.IntentionsFeedComingSoon,
                Details = Framework.i18n.IntentionsFeedComingSoonDetails,
                Icon = "construction",
                ButtonCommand = new Command(() => App.CurrentPage.Navigation.PushAsync(new Obvodor.Views.GivePage())),
                ButtonText = Framework.i18n.SupportObvodor,
                IconColor = Constants.Colors.AccentYellow,
                IsVisible = true
            };

            // IsVisible is not set here, because it is bound to the collection's IsEmpty further
            // down.
            personalEmptyDetails = new EmptyFeedDetails
            {
                Title = Framework.i18n.AddAnIntention,
                Details = Framework.i18n.AddAnIntentionDetails,
                Icon = "praying-hands",
                IconColor = Constants.Colors.AccentYellow,
            };


            // IsSelected starts true so the personal tab is highlighted from the start; the
            // SetSelected call at the end of the constructor sets it again.
            personalTab = new FeedTab() { Title = Framework.i18n.Personal, IsSelected = true };
            personalTab.Clicked += (sender, e) => SetSelected(personalTab, App.Instance.AuthManager.IntentionsViewModel.Items);

            GroupIntentions = new ObservableCollection<BaseModel>();
            PublicIntentions = new ObservableCollection<BaseModel>();

            groupsTab = new FeedTab { Title = Framework.i18n.Groups };
            groupsTab.Clicked += (sender, e) => SetSelected(groupsTab, GroupIntentions);

            parishTab = new FeedTab { Title = Framework.i18n.Parish };
            // Each of these three tabs passes a new collection of the Intention entries whose
            // Request starts with 'a', 't' or 'm'. The copy does not follow later changes to
            // PublicIntentions until the tab is clicked again.
            parishTab.Clicked += (sender, e) => SetSelected(parishTab, new ObservableCollection<BaseModel>(PublicIntentions.Where(i => (i as Models.Intention).Request[0] == 'a')));

            dioceseTab = new FeedTab() { Title = Framework.i18n.Diocese };
            dioceseTab.Clicked += (sender, e) => SetSelected(dioceseTab, new ObservableCollection<BaseModel>(PublicIntentions.Where(i => (i as Models.Intention).Request[0] == 't')));

            globalTab = new FeedTab() { Title = Framework.i18n.Global };
            globalTab.Clicked += (sender, e) => SetSelected(globalTab, new ObservableCollection<BaseModel>(PublicIntentions.Where(i => (i as Models.Intention).Request[0] == 'm')));


            // Only the personal entry sets Collection. The other four leave it null, so AddPage
            // does nothing while one of them is selected.
            TabViewModels = new List<FeedListViewModel<Models.Intention>> {
                new FeedListViewModel<Models.Intention>
                {
                    Tab = personalTab,
                    Collection = App.Instance.AuthManager.IntentionsViewModel,
                    EmptyDetails = personalEmptyDetails
                },
                new FeedListViewModel<Models.Intention>
                {
                    Tab = groupsTab,
                    EmptyDetails = comingSoonEmptyDetails
                },
                new FeedListViewModel<Models.Intention>
                {
                    Tab = parishTab,
                    EmptyDetails = comingSoonEmptyDetails
                },
                new FeedListViewModel<Models.Intention>
                {
                    Tab = dioceseTab,
                    EmptyDetails = comingSoonEmptyDetails
                },
                new FeedListViewModel<Models.Intention>
                {
                    Tab = globalTab,
                    EmptyDetails = comingSoonEmptyDetails
                },
            };

            // Empty Feed
            personalEmptyDetails.BindingContext = App.Instance.AuthManager.IntentionsViewModel;
            // The binding path resolves against IntentionsViewModel, so the personal empty message
            // shows only while its IsEmpty property is true.
            personalEmptyDetails.SetBinding(EmptyFeedDetails.IsVisibleProperty, "IsEmpty");

            // Horizontal Tabs
            MainLayout = new StackLayout()
            {
                Margin = new Thickness(10, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = 
                {
                    personalTab,
                    groupsTab,
                    parishTab,
                    dioceseTab,
                    globalTab
                }
            };

            HeaderView = MainLayout;
            // This call must come after MainLayout is assigned, because SetSelected walks
            // MainLayout.Children.
            SetSelected(personalTab, App.Instance.AuthManager.IntentionsViewModel.Items);
        }

        /// <summary>
        /// Makes the given tab the only selected one, shows the given items, and picks the personal
        /// or the coming-soon empty details.
        /// </summary>
        void SetSelected(FeedTab selected, ObservableCollection<BaseModel> items)
        {
            // The foreach casts every child to FeedTab, so MainLayout must hold only FeedTabs; any
            // other view throws InvalidCastException here.
            foreach(FeedTab tab in MainLayout.Children)            
                tab.IsSelected = tab == selected;            

            Items = items;

            // The choice is made by reference: only the personalTab instance gets
            // personalEmptyDetails.
            if (selected == personalTab)
                EmptyDetails = personalEmptyDetails;
            else
                EmptyDetails = comingSoonEmptyDetails;
        }

        public override void AddPage()
        {
            // If personal is selected, this calls IntentionsViewModel.AddPage(). If groups is
            // selected, Collection is null and nothing happens. If no tab is selected,
            // FirstOrDefault returns null and nothing happens either.
            TabViewModels.FirstOrDefault(t => t.Tab.IsSelected)?.Collection?.AddPage();
        }
    }
}
