/*
 * Lists the books in Models.Bible.Bible.Books by name. Tapping a book pushes its BookPage, and
 * ObvodorPage records the "bible" activity and a Bible resource each time the page appears.
 */
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Bible;
using Obvodor.Views.Components;
using Xamarin.Forms;

namespace Obvodor.Views.Bible
{
    /// <summary>
    /// The Bible's entry: the books of the current language; a tapped book opens its chapter list.
    /// </summary>
    public class TableOfContentsPage : ObvodorPage
    {
        protected override string AppActivity => "bible";
        protected override PrayResource CurrentResource => new PrayResource.Bible();

        public TableOfContentsPage() : base(false)
        {
            Title = i18n.Bible;

            var listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = Models.Bible.Bible.Books,
                ItemTemplate = new DataTemplate(typeof(TextCell))
                {
                    Bindings = { { TextCell.TextProperty, new Binding(nameof(Book.Name)) } },
                    Values = { { TextCell.TextColorProperty, Constants.Colors.SecondaryTextColor } }
                }
            };

            listView.ItemTapped += (sender, e) =>
            {
                // Clearing the selection keeps the tapped row from staying highlighted after
                // returning from BookPage.
                listView.SelectedItem = null;
                Navigation.PushAsync(new BookPage((Book)e.Item));
            };

            // ObvodorPage moves this list into RootLayout, full size, beneath the loading line.
            Content = listView;
        }
    }
}
