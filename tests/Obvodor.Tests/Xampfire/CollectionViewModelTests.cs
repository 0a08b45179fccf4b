/*
 * Feeds Note documents from Firestore into CollectionViewModel on a phone started just for this
 * class, and checks paging, change events and pinned items. Notes are written with Put.
 * StartListening, AddPage and any writes that must arrive together run through phone.Do, so the
 * main loop delivers the resulting snapshots before the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Obvodor.Host;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;
using CollectionAttribute = Mivitor.Xampfire.Injections.Firebase.Firestore.CollectionAttribute;

namespace Obvodor.Tests.Xampfire
{
    /// <summary>
    /// The live lists of the app (chats, posts, messages, intentions) as the Firestore stand-in feeds them, on a
    /// freshly started phone whose main loop delivers the listeners' snapshots.
    /// </summary>
    [Xunit.Collection("Phone")]
    public class CollectionViewModelTests : IClassFixture<CollectionViewModelTests.FreshPhone>
    {
        /// <summary>
        /// Starts its own phone on a fresh temp state directory and, when the class is done, stops
        /// it and deletes the directory.
        /// </summary>
        public sealed class FreshPhone : IDisposable
        {
            readonly string state = Path.Combine(Path.GetTempPath(), "obvodor-lists-" + Guid.NewGuid().ToString("N"));
            public Phone Phone { get; }

            public FreshPhone() => Phone = Phone.Start(stateDir: state);

            public void Dispose()
            {
                Phone.Stop();
                Directory.Delete(state, true);
            }
        }

        [Collection("notes")]
        public class Note : BaseModel
        {
            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("rank")]
            public int Rank { get; set; }

            public override Task UpsertAsync(bool overwrite = false) => Task.CompletedTask;
        }

        readonly Phone phone;
        readonly Firestore store;

        public CollectionViewModelTests(FreshPhone fixture)
        {
            phone = fixture.Phone;
            store = (Firestore)DependencyService.Get<IFirestore>();
        }

        /// <summary>
        /// The document id is the last path segment, and the title repeats the rank.
        /// </summary>
        void Put(string path, int rank) =>
            store.Set(path, new Dictionary<string, object> { ["_id"] = path.Split('/').Last(), ["title"] = $"Note {rank}", ["rank"] = rank }, false);

        static int[] Ranks(CollectionViewModel<Note> vm) => vm.Items.Select(i => ((Note)i).Rank).ToArray();

        [Fact]
        public void PagesGrowUntilTheQueryRunsOutAndOnlyNewDocumentsAreReportedAdded()
        {
            for (var rank = 1; rank <= 25; rank++)
                Put($"notes/n{rank:00}", rank);
            var vm = new CollectionViewModel<Note>(store) { Limit = 10, OrderBy = nameof(Note.Rank), OrderByDescending = true };
            var added = new List<string>();
            vm.DocumentChanged += (s, e) => { if (e.ChangeType == DocumentChangeType.Added) added.Add(e.Model.Id); };

            phone.Do(vm.StartListening);
            // With 25 notes, a limit of 10 and rank descending, the first page holds ranks 25 down
            // to 16.
            Assert.Equal(Enumerable.Range(16, 10).Reverse(), Ranks(vm));
            Assert.False(vm.HasFetchedAll);

            // A note written just as the next page is asked for arrives with that page, ahead of the notes shown.
            added.Clear();
            // Writing the note and asking for the next page in the same Do makes n99 part of that
            // page.
            phone.Do(() =>
            {
                Put("notes/n99", 99);
                vm.AddPage();
            });
            // The second page grows to 20 items: 99, then 25 down to 7.
            Assert.Equal(new[] { 99 }.Concat(Enumerable.Range(7, 19).Reverse()), Ranks(vm));
            // Added events go only to n99 and the nine notes new to the list, n15 to n07; the ten
            // already shown are not reported again.
            Assert.Equal(new[] { "n99" }.Concat(Enumerable.Range(7, 9).Reverse().Select(r => $"n{r:00}")), added);
            Assert.False(vm.HasFetchedAll);

            phone.Do(vm.AddPage);
            // A third page would hold 30, but only 26 notes exist, so the query has run out.
            Assert.Equal(26, vm.Items.Count);
            Assert.True(vm.HasFetchedAll);
            vm.Dispose();
        }

        [Fact]
        public void PinnedItemsStayAheadOfALiveListThatAddsAtTheBottom()
        {
            for (var rank = 1; rank <= 6; rank++)
                Put($"boards/b1/notes/m{rank}", rank);
            // ReverseListOrder shows the five highest ranks lowest first: 6 down to 2 are shown as
            // 2 up to 6.
            var vm = new CollectionViewModel<Note>(store)
            {
                ExplicitPath = "boards/b1/notes",
                Limit = 5,
                OrderBy = nameof(Note.Rank),
                OrderByDescending = true,
                ReverseListOrder = true
            };
            var pin = new Note { Id = "pin", Rank = 1000 };
            vm.SetPinnedItem(pin);
            // A pin alone does not make the list non-empty.
            Assert.True(vm.IsEmpty);

            phone.Do(vm.StartListening);
            Assert.Same(pin, vm.Items[0]);
            Assert.Equal(new[] { 1000, 2, 3, 4, 5, 6 }, Ranks(vm));
            Assert.False(vm.IsEmpty);

            // The newest note goes to the bottom and the oldest leaves the page at the top.
            phone.Do(() => Put("boards/b1/notes/m7", 7));
            // Rank 7 enters the top five and rank 2 drops out.
            Assert.Equal(new[] { 1000, 3, 4, 5, 6, 7 }, Ranks(vm));

            var newer = new Note { Id = "pin", Rank = 1001 };
            vm.SetPinnedItem(newer);
            // A pin with the same id replaces the old one at the top.
            Assert.Same(newer, vm.Items[0]);
            vm.RemovePinnedItem(newer);
            // Removing the pin leaves only the five listed notes.
            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, Ranks(vm));
            vm.Dispose();
        }
    }
}
