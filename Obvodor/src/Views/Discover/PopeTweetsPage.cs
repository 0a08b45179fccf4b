/*
 * Lists tweets from a Firestore collection view model, ordered by CreatedAt with the newest first,
 * in word-wrapped cells. The list is bound to the view model's Items once, in the constructor. The
 * view model listens for changes only between OnAppearing and OnDisappearing.
 */
using Mivitor.Xampfire.Firestore.ViewModels;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.Discover
{
    /// <summary>
    /// The pope's tweets from the "tweets" collection, newest first, listening only while shown.
    /// </summary>
    public class PopeTweetsPage : ObvodorPage
    {
        CollectionViewModel<Tweet> ViewModel { get; set; }

        public PopeTweetsPage() : base(false)
        {
            Title = i18n.PopeTweets;

            ViewModel = new CollectionViewModel<Tweet>(Firebase.Firestore)
            {
                OrderBy = nameof(Tweet.CreatedAt),
                OrderByDescending = true
            };

            // RecycleElement reuses cells as rows scroll, and HasUnevenRows lets each row grow to
            // fit its wrapped text.
            Content = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() => new WordWrapTextCell(nameof(Tweet.Text))),
                ItemsSource = ViewModel.Items
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stopping when the page disappears means a hidden page gets no updates, and the next
            // OnAppearing starts listening again.
            ViewModel.StopListening();
        }
    }
}
