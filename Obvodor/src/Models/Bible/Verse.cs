/*
 * Holds one Bible verse row for SQLite and for data binding, loading its book and citation lazily
 * from App.BibleDatabase. Reading book or citation while its backing field is null starts a
 * background fetch and returns the current value, null at first. When the fetch finishes, the
 * setter raises PropertyChanged so bound views refresh. Equality and hashing use only book_id,
 * chapter and verse_num.
 */
using SQLite;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Obvodor.Models.Bible {
    public class Verse : INotifyPropertyChanged {
        private Book _book;
        private string _citation;

        [PrimaryKey,
        AutoIncrement]
        public int book_id { get; set; }
        public int chapter { get; set; }
        public int verse_num { get; set; }
        public string verse { get; set; }
        public bool isHighlighted { get; set; }
        public string query { get; set; }

        public string Title => string.Format("{0} {1}", Framework.i18n.Verse, verse_num);

        public string citation {
            get {
                #pragma warning disable 4014
                // Each read before the fetch completes starts another Task.Run, because _citation
                // stays null until the await returns.
                if (_citation == null) Task.Run(async () => {
                    citation = await getCitation();
                });

                #pragma warning restore 4014

                return _citation;
            }
            set {
                if(value != _citation) {
                    _citation = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(citation)));
                }
            }
        }

        public Book book {
            get {
                #pragma warning disable 4014
                if (_book == null) Task.Run(async () => {
                    book = await getBook();
                });

                #pragma warning restore 4014

                return _book;
            }
            set {
                if(value != _book) {
                    _book = value;
                    // Keeps book_id in step with the assigned Book; assigning null resets it to 0.
                    book_id = value == null ? 0 : value.Id;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(book)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private async Task<string> getCitation() {
            // Assigning book here also raises its PropertyChanged and fills _book as a side
            // effect.
            book = await App.BibleDatabase.GetBook(book_id);
            return string.Format("{0} {1}:{2}", book.Name, chapter, verse_num);
        }

        private Task<Book> getBook() {
            return App.BibleDatabase.GetBook(book_id);
        }

        public override bool Equals(object obj) {
            // Requires an exact type match, so an instance of a subclass never equals a Verse.
            if (obj == null || !GetType().Equals(obj.GetType()))
                return false;

            var item = (Verse)obj;
            return book_id == item.book_id && chapter == item.chapter && verse_num == item.verse_num;
        }

        /// <summary>
        /// Packs the three keys into 10-bit fields, so book 1, chapter 2, verse 3 gives
        /// (1&lt;&lt;20)|(2&lt;&lt;10)|3 = 1050627; the fields stay distinct only while chapter and
        /// verse_num are below 1024.
        /// </summary>
        public override int GetHashCode() => (book_id << 20) | (chapter << 10) | verse_num;
    }
}
