/*
 * Builds the events feed: five FeedTabs in a horizontal header, where each tab click replaces
 * Items with a different collection. Personal points Items at the intentions collection held by
 * AuthManager. Groups points it at GroupIntentions. Parish, diocese and global each get a filtered
 * copy of PublicIntentions. Unlike the intentions feed, a click sets only Items and never marks a
 * tab as selected. The always-visible coming-soon details offer a button that opens the give page,
 * and AddPage does nothing.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Obvodor.Views.PrayerFeeds;
using Mivitor.Xampfire.Firestore.Models;
using Xamarin.Forms;

namespace Obvodor.ViewModels.PrayerFeeds
{
    public class EventsFeedViewModel : PrayerFeedViewModel
    {
        private ObservableCollection<BaseModel> GroupIntentions { get; set; }
        private ObservableCollection<BaseModel> PublicIntentions { get; set; }

        public EventsFeedViewModel()
        {
            // Horizontal Tabs
            var personalTab = new Obvodor.Views.PrayerFeeds.FeedTab() { Title = Framework.i18n.Personal };
            // Assigning the collection itself rather than a copy means Items follows later changes
            // made to that collection.
            personalTab.Clicked += (sender, e) => Items = App.Instance.AuthManager.IntentionsViewModel.Items;

            GroupIntentions = new ObservableCollection<BaseModel>();
            PublicIntentions = new ObservableCollection<BaseModel>();

            var groupsTab = new Obvodor.Views.PrayerFeeds.FeedTab() { Title = Framework.i18n.Groups };
            groupsTab.Clicked += (sender, e) => Items = GroupIntentions;

            var parishTab = new Obvodor.Views.PrayerFeeds.FeedTab() { Title = Framework.i18n.Parish };
            // Parish, diocese and global build a new collection of the PrayerEvent entries whose
            // Title starts with 'a', 't' or 'm' respectively. Because it is a copy, later changes
            // to PublicIntentions only appear after the tab is clicked again.
            parishTab.Clicked += (sender, e) => Items = new ObservableCollection<BaseModel>(PublicIntentions.Where(i => (i as Models.PrayerEvent).Title[0] == 'a'));

            var dioceseTab = new Obvodor.Views.PrayerFeeds.FeedTab() { Title = Framework.i18n.Diocese };
            dioceseTab.Clicked += (sender, e) => Items = new ObservableCollection<BaseModel>(PublicIntentions.Where(i => (i as Models.PrayerEvent).Title[0] == 't'));

            var globalTab = new Obvodor.Views.PrayerFeeds.FeedTab() { Title = Framework.i18n.Global };
            globalTab.Clicked += (sender, e) => Items = new ObservableCollection<BaseModel>(PublicIntentions.Where(i => (i as Models.PrayerEvent).Title[0] == 'm'));

            // The order of Children sets the left-to-right order of the tabs in the header.
            HeaderView = new StackLayout()
            {
                Margin = new Thickness(10, 0, 0, 0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    personalTab,
                    groupsTab,
                    parishTab,
                    dioceseTab,
                    globalTab
                }
            };

            // IsVisible is fixed at true, so this message does not depend on whether Items is
            // empty.
            EmptyDetails = new EmptyFeedDetails
            {
                Title = Framework.i18n.EventsFeedComingSoon,
                Details = Framework.i18n.EventsFeedComingSoonDetails,
                Icon = "calendar-alt",
                ButtonCommand = new Command(() => App.CurrentPage.Navigation.PushAsync(new Obvodor.Views.GivePage())),
                ButtonText = Framework.i18n.SupportObvodor,
                IconColor = Constants.Colors.AccentYellow,
                IsVisible = true
            };
        }

        public override void AddPage() { }
    }
}
