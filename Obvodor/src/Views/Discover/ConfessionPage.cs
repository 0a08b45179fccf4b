/*
 * Shows a fixed set of prayers as a list that can be tapped. The page keeps only the entries of
 * the global prayers index whose keys are in a hard-coded list, sorts them by their text and shows
 * that text in word-wrapping cells. Tapping a row opens that prayer's details page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Groups;
using Obvodor.Views.Components;
using Xamarin.Forms;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Framework.Google;
using Obvodor.Framework.Google.Response;
using Obvodor.Views.Controls;
using Obvodor.Views.Prayers;

namespace Obvodor.Views.Discover
{
    public class ConfessionPage : ObvodorPage
    {
		protected override PrayResource CurrentResource => new PrayResource.Confession();

        ListView PrayersList { get; set; }

        public ConfessionPage() : base(false)
        {
            Title = i18n.Confession;

            // Keys are matched against the index keys; any key that is absent from the index is
            // left out of the list without error.
            var prayerIds = new[] {
                "vyYCQkqmYFgNK32d9SfE",
                "ulIIrSHNCWTeVZ40xDSG",
                "2XSEvgXX9j8HjuMUTq3t",
                "o0SeoM1F3v9d6265U07r",
                "7Jbtjdz5hBr4yCtIP2qg",
                "W5sI7MY0chdH28MhIhlU",
                "1axfEcjFILkU2GZkOb2g"
            };

            // The query runs only when the list enumerates it, and rows are ordered by the value
            // string, not by their order in the key array.
            var prayers = from p in App.State.Globals.PrayersIndex
                          where prayerIds.Contains(p.Key)
                          orderby p.Value
                          select p;

            PrayersList = new ListView(ListViewCachingStrategy.RecycleElement) { HasUnevenRows = true };
            PrayersList.ItemTemplate = new DataTemplate(() => new WordWrapTextCell("Value"));
            PrayersList.ItemsSource = prayers;
            PrayersList.ItemTapped += async (sender, e) =>
            {
                // The cast holds because each item comes straight from the index query as a
                // string-to-string pair.
                var pair = (KeyValuePair<string, string>)e.Item;
                await Navigation.PushAsync(new PrayerDetailsPage(pair.Key, false));
                // The selection is cleared after the details page has been pushed, so the row does
                // not stay highlighted and can be tapped again.
                PrayersList.SelectedItem = null;
            };

            Content = PrayersList;
        }
    }
}
