/*
 * Holds one feed tab's pieces as bindable properties, so setting any of them notifies the
 * Xamarin.Forms bindings. IntentionsFeedViewModel builds one of these per tab and later looks up
 * the selected one through Tab.IsSelected to page its Collection.
 */
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Xamarin.Forms;

namespace Obvodor.ViewModels.PrayerFeeds
{
    // A helper class that pairs an intentions collection viewmodel (including paged view of intentions, etc)
    // with a tab, and empty feed details
    public class FeedListViewModel<T> : BindableObject where T : BaseModel
    {
        /// <summary>
        /// All three properties default to null. A tab built without a Collection therefore leaves
        /// Collection null, which the null checks in IntentionsFeedViewModel.AddPage rely on.
        /// </summary>
        public static readonly BindableProperty CollectionProperty = BindableProperty.Create(nameof(Collection), typeof(CollectionViewModel<T>), typeof(FeedListViewModel<T>), default(CollectionViewModel<T>));
        public static readonly BindableProperty TabProperty = BindableProperty.Create(nameof(Tab), typeof(Views.PrayerFeeds.FeedTab), typeof(FeedListViewModel<T>), default(Views.PrayerFeeds.FeedTab));
        public static readonly BindableProperty EmptyDetailsProperty = BindableProperty.Create(nameof(EmptyDetails), typeof(EmptyFeedDetails), typeof(FeedListViewModel<T>), default(EmptyFeedDetails));

        public CollectionViewModel<T> Collection
        {
            get => (CollectionViewModel<T>)GetValue(CollectionProperty);
            set => SetValue(CollectionProperty, value);
        }

        public Obvodor.Views.PrayerFeeds.FeedTab Tab
        {
            get => (Obvodor.Views.PrayerFeeds.FeedTab)GetValue(TabProperty);
            set => SetValue(TabProperty, value);
        }

        public EmptyFeedDetails EmptyDetails
        {
            get => (EmptyFeedDetails)GetValue(EmptyDetailsProperty);
            set => SetValue(EmptyDetailsProperty, value);
        }

        public FeedListViewModel() { }
    }
}
