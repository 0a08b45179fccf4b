/*
 * Serves as the abstract base that each feed viewmodel derives from. Subclasses fill in Items,
 * HeaderView and EmptyDetails, views bind to these properties, and each subclass supplies its own
 * paging through AddPage.
 */
using System.Collections.ObjectModel;

using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;

using Xamarin.Forms;
using Obvodor.Views;

namespace Obvodor.ViewModels.PrayerFeeds
{
    public abstract class PrayerFeedViewModel : BindableObject
    {
        /// <summary>
        /// All three properties default to null, so Items and HeaderView stay null until a subclass
        /// assigns them.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(ObservableCollection<BaseModel>), typeof(PrayerFeedViewModel), default(ObservableCollection<BaseModel>));
        public static readonly BindableProperty HeaderViewProperty = BindableProperty.Create(nameof(HeaderView), typeof(View), typeof(PrayerFeedViewModel), default(View));
        public static readonly BindableProperty EmptyDetailsProperty = BindableProperty.Create(nameof(EmptyDetails), typeof(EmptyFeedDetails), typeof(PrayerFeedViewModel), null);

        protected PrayerFeedViewModel() { }

        /// <summary>
        /// Asks the feed for another page of items. The events and people feeds implement it as a
        /// no-op.
        /// </summary>
        public abstract void AddPage();

        public ObservableCollection<BaseModel> Items
        {
            get => (ObservableCollection<BaseModel>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public View HeaderView
        {
            get => (View)GetValue(HeaderViewProperty);
            set => SetValue(HeaderViewProperty, value);
        }

        public EmptyFeedDetails EmptyDetails
        {
            get => (EmptyFeedDetails)GetValue(EmptyDetailsProperty);
            set => SetValue(EmptyDetailsProperty, value);
        }
    }
}
