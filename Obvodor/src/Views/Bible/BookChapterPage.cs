/*
 * Shows one chapter of a Bible book as generated HTML in a WebView, under a header with previous
 * and next chevrons and a bound "Chapter N" label. Changing the book, chapter or search term
 * rebuilds the HTML through BuildContent, except while IsLoading is set. Each constructor raises
 * IsLoading before assigning properties and only then calls Init. Init builds the layout, runs the
 * first BuildContent and clears IsLoading. After each render, BuildContent queries the following
 * chapter so the next button knows whether it may advance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Obvodor.Framework;
using Obvodor.Injections;
using Obvodor.Resources;
using Obvodor.Models;
using Obvodor.Models.Bible;
using Obvodor.Views.Components;
using Xamarin.Forms;

namespace Obvodor.Views.Bible
{
    public class BookChapterPage : ObvodorPage, INotifyPropertyChanged
    {
        WebView browser;
        Grid layout;
        Grid headerGrid;
        /// <summary>
        /// Set at the end of each BuildContent run by querying chapter SelectedChapter + 1; stays
        /// false until that query returns.
        /// </summary>
        bool hasNextChapter;

        protected override string AppActivity => "bible";

        protected override PrayResource CurrentResource => new PrayResource.Bible();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        Book currentBook;
        public Book CurrentBook
        {
            get => currentBook;
            // Also sets the page title to the book name; a rebuild only happens once loading has
            // ended, because the WebView does not exist before Init.
            set
            {
                Title = value.Name;
                currentBook = value;
                if (!IsLoading)
                {
                    BuildContent();
                }
                NotifyPropertyChanged();
            }
        }

        int selectedChapter;
        public int SelectedChapter
        {
            get => selectedChapter;
            set
            {
                // Changing chapter drops any verse selection, so a caller that wants one must
                // assign VerseSelection after SelectedChapter, as the constructors do.
                selectedChapter = value;
                VerseSelection = null;
                if (!IsLoading)
                {
                    BuildContent();
                }
                // Raises the change that the header label's binding to SelectedChapter listens
                // for, so the "Chapter N" text follows the prev and next buttons.
                NotifyPropertyChanged();
            }
        }

        public VerseSelectionRange VerseSelection { get; set; }

        string searchTerm;
        public string SearchTerm
        {
            get => searchTerm;
            set
            {
                searchTerm = value;
                // Unlike the other properties, this raises no change notification.
                if (!IsLoading)
                    BuildContent();
            }
        }

        public BookChapterPage(int bookId, int chapter, VerseSelectionRange verseSelect = null) : base(false)
        {
            // Fetching the book is asynchronous, so the whole setup runs on the main thread, and
            // Init waits until CurrentBook is loaded because it reads CurrentBook.Name.
            Device.BeginInvokeOnMainThread(async () => {
                IsLoading = true;

                SelectedChapter = chapter;
                VerseSelection = verseSelect;

                CurrentBook = await App.BibleDatabase.GetBook(bookId);

                Init();
            });
        }

        public BookChapterPage(Book book, int chapter, VerseSelectionRange verseSelect = null) : base(false)
        {
            // Raised first so that the property setters below skip BuildContent; the browser is
            // only created in Init.
            IsLoading = true;
            CurrentBook = book;
            SelectedChapter = chapter;
            VerseSelection = verseSelect;
            Init();
        }

        public BookChapterPage(Verse verse, string search = null) : base(false)
        {
            IsLoading = true;
            CurrentBook = verse.book;
            SelectedChapter = verse.chapter;
            // Selects just the given verse, which both highlights it and sets the scroll target.
            VerseSelection = new VerseSelectionRange(verse.verse_num);
            Title = verse.book.Name;
            SearchTerm = search;
            Init();
        }

        void Init()
        {
            // Records which book and chapter was opened, so CurrentBook must already be set.
            Analytics.TrackEvent("bible_read", new Dictionary<string, object>
            {
                { "book", CurrentBook.Name },
                { "chapter", SelectedChapter }
            });

            Device.BeginInvokeOnMainThread(() => {
                // Makes this page the binding source for the header label's SelectedChapter
                // binding.
                BindingContext = this;

                layout = new Grid()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                headerGrid = new Grid
                {
                    Padding = new Thickness(10, 0)
                };
                headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "TertiaryColor");

                browser = new WebView();

                // The header row sizes to its content and the browser takes all remaining height.
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Auto) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                var prevButton = new Button
                {
                    Text = FontAwesome.ChevronLeft,
                    FontFamily = FontAwesome.Font,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Fill,
                };

                Label label = new Label()
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };

                label.SetBinding(Label.TextProperty, "SelectedChapter", stringFormat: "Chapter {0}");
                label.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");

                var nextButton = new Button
                {
                    Text = FontAwesome.ChevronRight,
                    FontFamily = FontAwesome.Font,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Fill
                };

                nextButton.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");
                prevButton.SetDynamicResource(Button.TextColorProperty, "TertiaryTextColor");

                prevButton.Pressed += (sender, e) => {
                    // Only steps back when the chapter is 2 or higher, so chapter 1 is the floor.
                    if (SelectedChapter - 1 > 0)
                    {
                        SelectedChapter--;
                    }
                };

                nextButton.Pressed += (sender, e) => {
                    // Relies on the flag from the latest BuildContent; before that query returns,
                    // presses are ignored.
                    if (hasNextChapter)
                    {
                        SelectedChapter++;
                    }
                };

                headerGrid.Children.Add(prevButton, 0, 0);
                headerGrid.Children.Add(label, 1, 0);
                headerGrid.Children.Add(nextButton, 2, 0);

                layout.Children.Add(headerGrid, 0, 0);
                layout.Children.Add(browser, 0, 1);

                // Runs while IsLoading is still true; IsLoading is cleared only after Content is
                // set, so later property changes rebuild the HTML.
                BuildContent();

                Content = layout;

                IsLoading = false;
            });

        }

        async void BuildContent()
        {
            // Fetches only the verses of the current chapter of the current book.
            List<Verse> verses = await App.BibleDatabase.GetVerses(CurrentBook.Id, new List<int>() { SelectedChapter });

            if (verses?.Count == 0)
            {
                // An out-of-range chapter falls back to chapter 1; for example, asking for chapter
                // 51 of a 50-chapter book returns no verses, and the setter then rebuilds for
                // chapter 1 when not loading.
                SelectedChapter = 1;
                return;
            }

            HtmlWebViewSource source = new HtmlWebViewSource();
            string verseString = "";
            // The page scrolls to the first selected verse, or to verse 1 when nothing is
            // selected.
            int scrollTo = VerseSelection != null ? VerseSelection.Start : 1;

            foreach (Verse verse in verses)
            {
                // The selection range is inclusive at both ends; with Start 3 and End 5, verses 3,
                // 4 and 5 get the highlight class.
                var highlightClass = VerseSelection != null && (VerseSelection.Start <= verse.verse_num && verse.verse_num <= VerseSelection.End) ? "highlight" : "";
                // The term is regex-escaped and matched ignoring case, and $1 keeps the verse's
                // own casing; searching "lord" turns "The LORD is" into "The <span
                // class='highlight'>LORD</span> is".
                var body = SearchTerm != null ? Regex.Replace(verse.verse, $"({Regex.Escape(SearchTerm)})", "<span class='highlight'>$1</span>", RegexOptions.IgnoreCase) : verse.verse;

                // Each verse gets a superscript number with id citation-N, which the scroll script
                // targets, followed by its text in a span with id verse-N.
                verseString += $"<sup id='citation-{verse.verse_num}' class='citation'>{verse.verse_num}</sup><span id='verse-{verse.verse_num}' class='verse {highlightClass}'>{body}</span>";
            }

            // The platform base URL lets the relative default.css and default.js references
            // resolve.
            source.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
            source.Html = $@"
                <html>
                    <head>
                        <link rel='stylesheet' type='text/css' href='default.css'/>
                        <meta name='viewport' content='width=device-width, initial-scale=1.0'/>
                        <script type='text/javascript' src='default.js'></script>
                    </head>
                    <body>
                        {verseString}
                        <script>location.hash = 'citation-{scrollTo}'</script>
                    </body>
                </html>";

            browser.Source = source;

            // Check for availability of next chapter
            var nextChapterVerses = await App.BibleDatabase.GetVerses(CurrentBook.Id, new List<int>() { SelectedChapter + 1 });
            // Queried after the page is already shown; a chapter counts as present when it has at
            // least one verse.
            hasNextChapter = nextChapterVerses.Count > 0;
        }
    }
}
