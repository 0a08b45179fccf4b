/*
 * Sets up the people feed with an empty Items collection, a disabled SearchBar as the header, and
 * always-visible coming-soon details whose button pushes the give page.
 */
using System.Collections.ObjectModel;

using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Views;

using Xamarin.Forms;

namespace Obvodor.ViewModels.PrayerFeeds
{
    public class PeopleFeedViewModel : PrayerFeedViewModel
    {
        public PeopleFeedViewModel()
        {
            Items = new ObservableCollection<BaseModel>();
            HeaderView = new SearchBar() {IsEnabled = false};

            EmptyDetails = new EmptyFeedDetails
            {
                Title = Framework.i18n.PeopleFeedComingSoon,
                Details = Framework.i18n.PeopleFeedComingSoonDetails,
                Icon = "users",
                ButtonCommand = new Command(() => App.CurrentPage.Navigation.PushAsync(new Obvodor.Views.GivePage())),
                ButtonText = Framework.i18n.SupportObvodor,
                IconColor = Constants.Colors.AccentYellow,
                IsVisible = true
            };
        }

        /// <summary>
        /// Nothing is ever added to Items here, so there is no further page to load.
        /// </summary>
        public override void AddPage() { }
    }
}
