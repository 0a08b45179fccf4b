/*
 * Models a group post in the "posts" collection. Its title, body, preview and tags resolve to the
 * current app language when a translation exists. Getters read translations first and fall back to
 * the raw serialized fields, so setters only change the fallback. Non-serialized properties build
 * display text for day-numbered journey posts and a TaggedText pair for editing. Posts default to
 * the announcements tab, and the Group constructor stamps the signed-in user's id with the group's
 * name and thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using Obvodor.Framework;
using Obvodor.Models.Chats;

/// @cond
namespace Obvodor.Models.Groups
{
    [Collection("posts")]
    public class Post : BaseModel
    {
        /// <summary>
        /// Values for TabId; the parameterless constructor starts every post on TabIdAnnouncements.
        /// </summary>
        public const string TabIdAnnouncements = "Announcements";
        public const string TabIdDays = "Days";

        public const int PreviewContentLength = 200;

        [JsonIgnore]
        public string DisplayTitle => !System.String.IsNullOrWhiteSpace(Title) ? Title : UserName;

        ///
        /// Title may be translated. The `title` field is the fallback
        /// when no translation exists in `translatedTitle`.
        ///
        [JsonProperty("title")]
        public string Title
        {
            // When TranslatedTitle is null the null-conditional yields null and the raw field is
            // returned; the raw title is also passed as GetTranslated's fallback.
            get => TranslatedTitle?.GetTranslated(App.CurrentLanguage, title) ?? title;
            set => title = value;
        }
        private string title;

        ///
        /// Content may be translated. The `content` field is the fallback
        /// when no translation exists in `translatedBody`.
        ///
        [JsonProperty("content")]
        public string Content
        {
            get => TranslatedBody?.GetTranslated(App.CurrentLanguage, content) ?? content;
            set => content = value;
        }
        private string content;

        [JsonIgnore]
        public string Preview
        {
            // With no TranslatedPreview, the preview reads as null and assignments are dropped,
            // since nothing here creates one.
            get => TranslatedPreview?.GetTranslated();
            set => TranslatedPreview?.SetTranslated(value);
        }

        [JsonProperty("translatedTitle")]
        public TranslatedString TranslatedTitle { get; set; }

        [JsonProperty("translatedBody")]
        public TranslatedString TranslatedBody { get; set; }

        [JsonProperty("translatedPreview")]
        public TranslatedString TranslatedPreview { get; set; }

        [JsonProperty("offset")]
        public int Offset { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userThumbnail")]
        public string UserThumbnail { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("tabId")]
        public string TabId { get; set; }

        [JsonProperty("tags")]
        public List<TagIndex> Tags
        {
            get
            {
                List<TagIndex> tags = null;
                // Lookup order is the current language, then the other of "en"/"es", then the raw
                // tags field. For "fr" it tries "fr", then "en", then the field; for "en" it tries
                // "en", then "es".
                TranslatedTags?.TryGetValue(App.CurrentLanguage, out tags);
                // Fallback to another language
                if (tags == null) {
                    var lang = App.CurrentLanguage == "en" ? "es" : "en";
                    TranslatedTags?.TryGetValue(lang, out tags);
                }
                if (tags == null)
                    tags = this.tags;
                return tags;
            }
            set => this.tags = value;
        }
        private List<TagIndex> tags;

        [JsonProperty("translatedTags")]
        public Dictionary<string, List<TagIndex>> TranslatedTags { get; set; }

        // Counters

        [JsonProperty("messageCount")]
        public int MessageCount { get; set; }

        [JsonProperty("viewerCount")]
        public int ViewerCount { get; set; }

        [JsonProperty("dayNum")]
        public int DayNum { get; set; }

        [JsonIgnore]
        public string JourneyTitle => DayNum > 0 ? $"{i18n.Day} {DayNum}" : Title;

        [JsonIgnore]
        public string JourneySubtitle => DayNum > 0 ? Title :
            Content?.Length > 150 ? Content.Substring(0, 150) + "…" : Content;

        [JsonProperty("totalViews")]
        public int TotalViews { get; set; }

        [JsonProperty("isPremium")]
        [JsonConverter(typeof(BoolConverter))]
        public bool IsPremium { get; set; }

        [JsonProperty("participantCount")]
        public int ParticipantCount { get; set; }

        /// <summary>
        /// Only posts whose Type is exactly "Challenge" accept participants.
        /// </summary>
        [JsonIgnore]
        public bool CanParticipate => (Type == "Challenge");

        [JsonIgnore]
        public TaggedText TaggedText {
            get {
                // A new object is built on each read, with markdown stripped from the resolved
                // Content and the resolved tag list.
                return new TaggedText {
                    Text = TagIndex.StripMarkdown(this.Content),
                    Tags = this.Tags
                };
            }
            set {
                // Writes go through the Tags and Content setters, so only the untranslated
                // fallback fields change.
                this.Tags = value.Tags;
                this.Content = value.Text;
            }
        }

        public Post()
        {
            TabId = TabIdAnnouncements;
        }

        public Post(Group group) : this()
        {
            UserId = App.State.AuthUser.Id;
            UserName = group.Name;
            UserThumbnail = group.Profile?.ThumbnailUrl;
        }

        /// <summary>
        /// Uses the dayNum argument rather than DayNum. Because DateTime.Now.Date is midnight
        /// today, a midnight startDate with dayNum 2 counts as past from three days after the start
        /// onward.
        /// </summary>
        public bool IsDayPast(DateTime startDate, int dayNum) =>
             startDate.AddDays(dayNum) < DateTime.Now.Date;

        /// <summary>
        /// True only while today is strictly before startDate plus DayNum days. On that day itself,
        /// both this and IsDayPast (given the same day number) return false.
        /// </summary>
        public bool IsDayFuture(DateTime startDate) =>
            DateTime.Now.Date < startDate.AddDays(DayNum);


        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            var docRef = await GetCollectionRef<Post>().AddAsync(ref model, overwrite);
        }

        public async Task DeleteAsync()
        {
            await GetDocumentRef<Message>().DeleteAsync();
        }
    }

}
