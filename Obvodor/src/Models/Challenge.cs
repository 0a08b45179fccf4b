/*
 * A Challenge card post that Newtonsoft maps to and from Firestore fields, with translated title
 * and body and a set of raw colors. It also carries display state that is not serialized: whether
 * the signed-in user has completed the card, and the text and card colors that follow from that.
 * The DeckId, CardNum and color setters recompute that state as fields arrive. Changes are raised
 * through PropertyChanged so bound views refresh. Saving writes the challenge into a collection
 * under the signed-in user's document.
 */
using Mivitor.Xampfire;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Models
{
    [Collection("challenges")]
    public class Challenge : Post, INotifyPropertyChanged
    {
        // Static vars
        public const string TabIdChallenges = "Challenges";

        // Fields
        private string deckId;
        private int cardNum;
        private string textColor;
        private string completedTextColor;
        private string cardColor;
        private string completedCardColor;
        private bool isCompleted = false;
        private string statusTextColor;
        private string statusCardColor;

        // Properties
        [JsonProperty("deckId")]
        public string DeckId
        {
            get { return deckId; }
            set
            {
                // CardId depends on DeckId, so completion is looked up again whenever it changes.
                deckId = value;
                UpdateCompleted();
            }
        }

        [JsonProperty("cardNum")]
        public int CardNum
        {
            get { return cardNum; }
            set
            {
                // App.State.AuthUser and its CompletedChallenges must already be set before this
                // runs, including during deserialization, because UpdateCompleted reads them.
                cardNum = value;
                UpdateCompleted();
            }
        }

        [JsonProperty("participants")]
        public int Participants { get; set; }

        [JsonIgnore]
        public string CardId { get => string.Format("{0}-{1}", DeckId, CardNum); }

        [JsonProperty("title")]
        protected TranslatedString TitleI18n { get; set; }

        [JsonIgnore]
        public string Title
        {
            // Null when no "title" object was deserialized. The setter then does nothing.
            get => TitleI18n?.GetTranslated();
            set => TitleI18n?.SetTranslated(value);
        }

        [JsonProperty("body")]
        protected TranslatedString BodyI18n { get; set; }

        [JsonIgnore]
        public string Body
        {
            // Same rule as Title: null without a "body" object, and sets are dropped.
            get => BodyI18n?.GetTranslated();
            set => BodyI18n?.SetTranslated(value);
        }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("iconFontSize")]
        public double IconFontSize { get; set; }

        [JsonProperty("textColor")]
        public string TextColor
        {
            get => textColor;
            set
            {
                // Each color setter recomputes the status colors, so the result is right in
                // whatever order the JSON fields are read.
                textColor = value;
                UpdateColors();
            }
        }

        [JsonProperty("completedTextColor")]
        public string CompletedTextColor
        {
            get => completedTextColor;
            set
            {
                completedTextColor = value;
                UpdateColors();
            }
        }

        [JsonProperty("cardColor")]
        public string CardColor
        {
            get => cardColor;
            set
            {
                cardColor = value;
                UpdateColors();
            }
        }

        [JsonProperty("completedCardColor")]
        public string CompletedCardColor
        {
            get => completedCardColor;
            set
            {
                completedCardColor = value;
                UpdateColors();
            }
        }

        [JsonProperty("startsAt")]
        [JsonConverter(typeof(Mivitor.Xampfire.Firestore.Models.DateTimeConverter))]
        public DateTime StartsAt { get; set; }

        [JsonProperty("endsAt")]
        [JsonConverter(typeof(Mivitor.Xampfire.Firestore.Models.DateTimeConverter))]
        public DateTime EndsAt { get; set; }

        // Constructors

        public Challenge() : base()
        {
            // Only this constructor sets TabId. The group constructor sets Type instead.
            TabId = TabIdChallenges;
        }

        public Challenge(Group group) : base(group)
        {
            Type = "Challenge";
        }

        // Methods
        public async override Task UpsertAsync(bool overwrite = false)
        {
            // AddAsync takes its argument by ref, and this cannot be passed by ref, so a local
            // copy is used.
            var challenge = this;
            await App.State.AuthUser.GetDocumentRef<User>().GetCollection<Challenge>().AddAsync(ref challenge, overwrite);
        }

        public void UpdateCompleted()
        {
            // IsCompleted may not change here, but UpdateColors still runs so new color values are
            // applied.
            IsCompleted = App.State.AuthUser.CompletedChallenges.ContainsKey(CardId);
            UpdateColors();
        }

        public void UpdateColors()
        {
            // When completed with no CompletedTextColor, the code falls back to TextColor. When
            // not completed, TextColor is always used.
            StatusTextColor = IsCompleted ? (CompletedTextColor ?? TextColor) : TextColor;
            StatusCardColor = IsCompleted ? (CompletedCardColor ?? CardColor) : CardColor;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public bool IsActive { get => (new DateTime(StartsAt.Year, StartsAt.Month, StartsAt.Day) < DateTime.Now) && (new DateTime(EndsAt.Year, EndsAt.Month, EndsAt.Day) > DateTime.Now); }

        [JsonIgnore]
        public bool IsCompleted
        {
            get => isCompleted;
            set
            {
                // The event is raised only on a real change, so repeated UpdateCompleted calls
                // don't flood bindings.
                if (value != isCompleted)
                {
                    isCompleted = value;
                    NotifyPropertyChanged();
                }
            }
        }

        [JsonIgnore]
        public string StatusTextColor
        {
            get => statusTextColor;
            set
            {
                // Compared as strings, so the same color written another way still counts as a
                // change.
                if (value != statusTextColor)
                {
                    statusTextColor = value;
                    NotifyPropertyChanged();
                }
            }
        }

        [JsonIgnore]
        public string StatusCardColor
        {
            get => statusCardColor;
            set
            {
                // Like StatusTextColor, a null result, when no CardColor was set, is a valid value
                // and notifies once.
                if (value != statusCardColor)
                {
                    statusCardColor = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
