/*
 * Shows a chosen Bible book as a list of its chapter numbers and opens the tapped chapter in a new
 * page. The book comes either from a lookup by id in the static book list or is passed in
 * directly, and both constructors then run the same Init. On a tap the page opens a web-based
 * chapter page or a local chapter page, depending on the global ShouldLoadLocal flag. The file
 * also holds a small start/end verse range type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Obvodor.Views.Components;
using Obvodor.Models;
using Xamarin.Forms;
using Obvodor.Models.Bible;
using Obvodor.Views.Controls;
using Obvodor.Extensions;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Obvodor.Injections;
using Obvodor.Framework;
using Obvodor.Framework.Google;

namespace Obvodor.Views.Bible
{
    public class VerseSelectionRange
    {
        public int Start { get; set; }
        public int End { get; set; }

        /// <summary>
        /// A single-verse range: Start and End are the same verse.
        /// </summary>
        public VerseSelectionRange(int start)
        {
            Start = start;
            End = start;
        }

        public VerseSelectionRange(int start, int end)
        {
            Start = start;
            End = end;
        }
    }

    public class BookPage : ObvodorPage
    {


        private Book CurrentBook { get; set; }

        public BookPage(int bookId) : base(false)
        {
            // FirstOrDefault yields null for an unknown id, and Init needs a non-null book because
            // it reads Name at once.
            CurrentBook = Models.Bible.Bible.Books.FirstOrDefault(b => b.Id == bookId);
            Init();
        }

        public BookPage(Book book) : base(false)
        {
            CurrentBook = book;
            Init();
        }

        protected override string AppActivity => "bible";
        protected override PrayResource CurrentResource => new PrayResource.Bible();

        public void Init()
        {
            On<iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Automatic);

            Title = CurrentBook.Name;

            Analytics.TrackEvent("bible_book_viewed", new Dictionary<string, object>{ { "book", CurrentBook.Name } });

            var listView = new Xamarin.Forms.ListView(ListViewCachingStrategy.RecycleElement);
            // Items are plain ints 1 through ChapterCount, so a book with 3 chapters lists 1, 2
            // and 3.
            listView.ItemsSource = Enumerable.Range(1, CurrentBook.ChapterCount);

            // The binding path "." binds the int itself, and the doubled braces leave a literal
            // {0} in the format string, so chapter 3 shows as the localized chapter word followed
            // by 3.
            listView.ItemTemplate = new DataTemplate(typeof(TextCell))
            {
                Bindings = { { TextCell.TextProperty, new Binding(".", BindingMode.Default, null, null, $"{i18n.Chapter} {{0}}") } },
                Values = { { TextCell.TextColorProperty, Constants.Colors.SecondaryTextColor } }
            };

            listView.ItemTapped += (sender, e) =>
            {
                // Clearing the selection removes the row highlight, so the tapped chapter does not
                // stay marked when the user comes back.
                listView.SelectedItem = null;

                int chapterNumber = (int)e.Item;
                Xamarin.Forms.Page page;
                if(!Models.Bible.Bible.ShouldLoadLocal)
                {
                    // The web page takes the chapter as a string; the local page takes the int.
                    page = new WebBiblePage(CurrentBook.Id, chapterNumber.ToString());
                }
                else
                {
                    page = new BookChapterPage(CurrentBook.Id, chapterNumber);
                }
                Navigation.PushAsync(page);
            };

            Content = listView;
        }
    }
}
