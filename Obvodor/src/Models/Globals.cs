/*
 * Models the single app-wide settings document that the client reads from Firestore: version
 * numbers, feature switches, embed and donation URLs, donor-ask and campaign texts, challenge and
 * announcement cards, deep links and a per-language prayers index. GetAsync fetches the "values"
 * document and maps it onto this type through ModelFromData, with each JsonProperty name tying a
 * member to its stored key. Some members are derived rather than stored: PrayersIndex,
 * AnnouncementCardVisible and DeviceVersion are JsonIgnore views, and assigning PrayersIndexStr
 * also fills i18nPrayersIndex. The model is read-only from here, since UpsertAsync always throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obvodor.Framework.Google;
using Obvodor.Models.Bible;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Obvodor.Models
{
    [Collection("globals")]
    public class Globals : BaseModel
    {
        /// <summary>
        /// Expiry durations for chat invites, kept as doubles so fractional values can be stored.
        /// </summary>
        public class ChatInviteInfo
        {
            [JsonProperty("shortcodeExpirationMinutes")]
            public double ShortcodeExpirationMinutes { get; set; }

            [JsonProperty("linkExpirationHours")]
            public double LinkExpirationHours { get; set; }
        }

        public class AnnouncementCardInfo
        {
            [JsonProperty("deepLink")]
            public string DeepLink { get; set; }

            [JsonProperty("image")]
            public string Image { get; set; }

            [JsonProperty("title")]
            public TranslatedString Title { get; set; }

            /// <summary>
            /// BoolConverter is applied to this flag and to the Show* switches, so those stored
            /// values are read through it rather than through Newtonsoft's default bool handling.
            /// </summary>
            [JsonProperty("isVisible"), JsonConverter(typeof(BoolConverter))]
            public bool IsVisible { get; set; }
        }

        /// <summary>
        /// Per-platform build numbers plus a Bible data version; DeviceVersion picks Ios or Android
        /// from here.
        /// </summary>
        public class VersionsObj
        {
            [JsonProperty("ios")]
            public int Ios { get; set; }

            [JsonProperty("android")]
            public int Android { get; set; }

            [JsonProperty("bible")]
            public int Bible { get; set; }

            [JsonProperty("updateRequired")]
            public bool UpdateRequired { get; set; }
        }

        public class DeeplinkObj
        {
            [JsonProperty("tag")]
            public string Tag { get; set; }

            [JsonProperty("url")]
            public string Url { get; set; }
        }

        public class DonorAskInfo
        {
            [JsonProperty("title")]
            public TranslatedString Title { get; set; }
            
            [JsonProperty("thanksTitle")]
            public TranslatedString ThanksTitle { get; set; }

            [JsonProperty("body")]
            public TranslatedString Body { get; set; }

            [JsonProperty("thanksBody")]
            public TranslatedString ThanksBody { get; set; }

            [JsonProperty("button")]
            public TranslatedString Button { get; set; }

            [JsonProperty("dismissWaitSecs")]
            public int DismissWaitSecs { get; set; }

            [JsonProperty("reminderHours")]
            public int ReminderHours { get; set; }

            [JsonProperty("dailyUserCost")]
            public double DailyUserCost { get; set; }

            private CampaignInfo campaign;
            [JsonProperty("campaign")]
            public CampaignInfo Campaign
            {
                // Campaign goes through GetOrInit with its backing field passed by reference, the
                // same pattern DonorAsk, ChallengeCards and DeepLinks use.
                get { return GetOrInit(ref campaign); }
                set { campaign = value; }
            }

            public class CampaignInfo
            {
                private string code;
                [JsonProperty("code")]
                public string Code
                {
                    // The order is the translated code's Value, then the plain stored code, then
                    // "give". For example, with TranslatedCode null and code null the getter
                    // returns "give". If TranslatedCode has a Value, that wins even when code is
                    // also set.
                    get { return TranslatedCode?.Value ?? code ?? "give"; }
                    set { code = value; }
                }

                [JsonProperty("translatedCode")]
                public TranslatedString TranslatedCode { get; set; }

                [JsonProperty("target")]
                public double Target { get; set; }

                [JsonProperty("progress")]
                public double Progress { get; set; }

                /// <summary>
                /// This is a fraction, not a 0–100 percentage: Progress 250 with Target 1000 gives
                /// 0.25. Because both are doubles, a Target of 0 yields Infinity or NaN instead of
                /// throwing.
                /// </summary>
                [JsonIgnore]
                public double ProgressPercent => Progress / Target;
            }
        }

        private DonorAskInfo donorAsk;
        private string prayersIndexStr;
        private List<Challenge> challengeCards;
        private List<DeeplinkObj> deepLinks;

        [JsonProperty("versions")]
        public VersionsObj Versions { get; set; }

        [JsonProperty("adorecastEmbed")]
        public string AdorecastEmbed { get; set; }

        [JsonProperty("liveRosaryEmbed")]
        public string LiveRosaryEmbed { get; set; }

        [JsonProperty("pentecostAppUrl")]
        public string PentecostAppUrl { get; set; }

        [JsonProperty("donateUrl")]
        public string DonateUrl { get; set; }

        [JsonProperty("donorAsk")]
        public DonorAskInfo DonorAsk
        {
            get { return GetOrInit(ref donorAsk); }
            set { donorAsk = value; }
        }

        [JsonProperty("bibleVersions")]
        public Dictionary<string, List<BibleVersion>> BibleVersions { get; set; }

        [JsonProperty("showLentFit"), JsonConverter(typeof(BoolConverter))]
        public bool ShowLentFit { get; set; }

        [JsonProperty("showPentecost"), JsonConverter(typeof(BoolConverter))]
        public bool ShowPentecost { get; set; }

        [JsonProperty("chatInvites")]
        public ChatInviteInfo ChatInvites { get; set; }

        [JsonProperty("prayersIndexStr")]
        public string PrayersIndexStr
        {
            get { return prayersIndexStr; }
            // Each assignment, including the one made during deserialization, also parses the
            // string as JSON into i18nPrayersIndex, a map keyed by language whose values are
            // string-to-string maps. This keeps the raw string and the parsed index in step.
            set
            {
                prayersIndexStr = value;
                i18nPrayersIndex = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>
                    (prayersIndexStr);
            }
        }

        [JsonIgnore]
        public Dictionary<string, Dictionary<string, string>> i18nPrayersIndex { get; set; }

        /// <summary>
        /// Picks the inner map for App.CurrentLanguage. When i18nPrayersIndex is null or lacks that
        /// language, a new empty dictionary is returned on each call, so callers never get null.
        /// For example, with entries only for "en" and a current language of "es", the result is
        /// empty.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> PrayersIndex =>
            (i18nPrayersIndex != null && i18nPrayersIndex.TryGetValue(App.CurrentLanguage, out var index)
                ? index
                : null) ?? new Dictionary<string, string>();

        [JsonProperty("challengeCards")]
        public List<Challenge> ChallengeCards
        {
            get { return GetOrInit(ref challengeCards); }
            set { challengeCards = value; }
        }

        [JsonProperty("announcementCard")]
        public AnnouncementCardInfo AnnouncementCard { get; set; }

        /// <summary>
        /// Evaluates to false when AnnouncementCard is absent, so callers need no null check.
        /// </summary>
        [JsonIgnore]
        public bool AnnouncementCardVisible => AnnouncementCard?.IsVisible ?? false;

        [JsonProperty("deepLinks")]
        public List<DeeplinkObj> DeepLinks
        {
            get { return GetOrInit(ref deepLinks); }
            set { deepLinks = value; }
        }

        [JsonProperty("spotlightButton")]
        public SpotlightButtonInfo SpotlightButton { get; set; }

        [JsonProperty("showUserStats"), JsonConverter(typeof(BoolConverter))]
        public bool ShowUserStats { get; set; }

        /// <summary>
        /// Selects the build number for the running platform; any platform other than iOS or
        /// Android gets 0. On iOS and Android, Versions must be non-null, or reading this throws
        /// NullReferenceException.
        /// </summary>
        [JsonIgnore]
        public int DeviceVersion =>
            Device.RuntimePlatform switch
            {
                Device.iOS => Versions.Ios,
                Device.Android => Versions.Android,
                _ => 0
            };

        /// <summary>
        /// Writing the globals document is not supported through this model; any call throws
        /// NotSupportedException.
        /// </summary>
        public override Task UpsertAsync(bool overwrite = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the fixed "values" document and maps its data onto a new Globals via
        /// ModelFromData. Nothing is cached here, so each call reads Firestore again.
        /// </summary>
        public static async Task<Globals> GetAsync()
        {
            var snapshot = await Firebase.Firestore.GetCollection<Globals>().GetDocument("values").GetAsync();
            return snapshot.ModelFromData();
        }
    }
}
