/*
 * Wires the feed list's row events: a tapped intention opens a modal prayer page, any selection is
 * cleared at once, and the last row coming into view asks the bound PrayerFeedViewModel for
 * another page.
 */
using System.ComponentModel;
using System.Linq;
using Obvodor.ViewModels.PrayerFeeds;
using Obvodor.Views.Components;
using Mivitor.Xampfire.Firestore.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.PrayerFeeds
{
    [DesignTimeVisible(true)]
    public partial class FeedList : ContentView
    {
        public FeedList()
        {
            InitializeComponent();
            ItemsList.ItemTapped += (object sender, ItemTappedEventArgs e) => {
                var intention = e.Item as Models.Intention;
                // The empty modal stack check stops a quick second tap from pushing another
                // PrayNowPage over the first.
                if (intention != null && Navigation.ModalStack.Count == 0)
                {
                    Navigation.PushModalAsync(new PrayNowPage(intention));
                }
            };

            ItemsList.ItemSelected += (sender, e) => {
                ItemsList.SelectedItem = null;
            };

            ItemsList.ItemAppearing += (sender, e) =>
            {
                var viewModel = BindingContext as PrayerFeedViewModel;
                if (viewModel != null)
                {
                    // Paging starts only when the row for the view model's current last item
                    // appears.
                    if (e.Item == viewModel.Items.LastOrDefault())
                    {
                        viewModel.AddPage();
                    }
                }
            };
        }
    }
}
