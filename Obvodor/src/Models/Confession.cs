/*
 * Models the confession data kept in Firestore as a tree of examinations, each holding sections,
 * each holding options. Selection state is not stored in the options but in
 * UserPrefs.Confession.SelectionIds, keyed by option Id, so every Option instance with the same Id
 * reads and writes the same flag. AllOptions and SelectedOptions are lazy and re-walk the tree on
 * each enumeration. ClearSelections resets the options and the stored preferences, then starts
 * App.State.AuthUser.UpsertAsync in the background.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Firestore = Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Obvodor.Models
{
    [Firestore.Collection("confession")]
    public class Confession : BaseModel
    {
        [JsonProperty("examinations")]
        public List<Examination> Examinations { get; set; }

        /// <summary>
        /// Flattens every option of every section of every examination, in list order.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Option> AllOptions => Examinations.SelectMany(e => e.Sections.SelectMany(s => s.Options));

        [JsonIgnore]
        public IEnumerable<Option> SelectedOptions => AllOptions.Where(o => o.IsSelected);

        public void ClearSelections()
        {
            // Each selected option is set to false while its Id is still in SelectionIds, so the
            // setter sees a change and fires PropertyChanged; clearing the set first would make
            // every IsSelected already false and no bound view would hear of it. ToList snapshots
            // the selection before the loop alters it.
            SelectedOptions.ToList().ForEach(o => o.IsSelected = false);

            UserPrefs.Confession.SelectionIds.Clear();
            UserPrefs.Confession.ExaminationId = null;

            // Runs on the thread pool without being awaited, so ClearSelections returns before
            // that write finishes.
            Task.Run(() => App.State.AuthUser.UpsertAsync());
        }

        /// <summary>
        /// The document id is the current language code, so each language has its own confession
        /// document.
        /// </summary>
        public static async Task<Confession> GetAsync()
            => (await Firebase.Firestore.GetCollection<Confession>()
                    .GetDocument(App.CurrentLanguage)
                    .GetAsync())
                .ModelFromData();

        public class Examination
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("sections")]
            public List<Section> Sections { get; set; }
        }

        public class Section
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("options")]
            public List<Option> Options { get; set; }
        }

        public class Option : INotifyPropertyChanged
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonIgnore]
            public bool IsSelected
            {
                get => UserPrefs.Confession.SelectionIds.Contains(Id);
                set
                {
                    // Skipping unchanged values keeps Add and Remove to real transitions and fires
                    // PropertyChanged only on an actual change.
                    if (IsSelected != value)
                    {
                        if (value)
                        {
                            UserPrefs.Confession.SelectionIds.Add(Id);
                        }
                        else
                        {
                            UserPrefs.Confession.SelectionIds.Remove(Id);
                        }
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                    }
                }
            }
            
            public event PropertyChangedEventHandler PropertyChanged;
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // A local copy is needed because this cannot be passed by ref inside a class; any
            // reassignment AddAsync makes to model is not copied back to this.
            var model = this;
            await GetCollectionRef<Confession>().AddAsync(ref model, overwrite);
        }
    }
}
