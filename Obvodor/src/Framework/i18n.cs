/*
 * Supplies the app's localized text by reading named entries from the AppResources resource set
 * through one lazily created, shared ResourceManager. Nearly every member is a property that
 * passes a fixed key to Translate(string). That overload adds App.CurrentLanguage, turns it into a
 * CultureInfo through the nested Language class and asks Manager for the string. Properties are
 * re-evaluated on each read, so they follow the language in effect at that moment, whereas the
 * field New and the fields of Language are set once, at type initialization. The last Translate
 * overload turns lookup exceptions into an empty string, and an absent key yields null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace Obvodor.Framework
{
    /// <summary>
    /// Static holder for every localized string, with the nested Language class supplying the
    /// CultureInfo objects. Inside this class, a simple name in an expression binds to one of these
    /// members before any type or namespace of the same name. That matters for names declared below
    /// such as DayOfWeek, Version, Type, Single and Obvodor.
    /// </summary>
    public static class i18n
    {
        /// <summary>
        /// Base name handed to ResourceManager: the namespace-qualified resource name without a
        /// culture suffix or extension. It is read only once, when Manager's factory runs, so
        /// assigning it after the first lookup changes nothing. The initializer of New already
        /// performs a lookup during type initialization, and field initializers run in text order,
        /// so this field must stay above New.
        /// </summary>
        private static string ResourceId = "Obvodor.Resources.AppResources";

        /// <summary>
        /// Created on the first read of Manager.Value rather than when the class loads. A
        /// Lazy&lt;T&gt; built from a delegate alone uses its thread-safe mode, so concurrent first
        /// lookups on several threads share a single ResourceManager. Neutral resources are
        /// searched in the assembly that contains i18n, and culture-specific resources such as
        /// Spanish come from satellite assemblies that ResourceManager locates relative to that
        /// assembly.
        /// </summary>
        private static Lazy<ResourceManager> Manager = new Lazy<ResourceManager>(() =>
        {
            // The constructor opens no resource stream. A wrong base name or absent resources only
            // show up later, inside GetString, as a MissingManifestResourceException, which
            // Translate catches and turns into an empty string.
            return new ResourceManager(ResourceId,
                typeof(i18n).GetTypeInfo().Assembly);
        });


        /// <summary>
        /// Unlike the properties below, this is a field: its initializer runs once, during type
        /// initialization of i18n, with whatever App.CurrentLanguage holds at that moment. Suppose
        /// App.CurrentLanguage is "en" then and "es" later. New keeps the English text, while a
        /// property such as Save returns Spanish on its next read. If this line were moved above
        /// Manager, Translate would meet a null Manager, the catch would swallow the
        /// NullReferenceException and New would be an empty string.
        /// </summary>
        public static string New = Translate("New");


        // Localizations

        public static string TodaySaint => Translate("TodaySaint");
        public static string About => Translate("About");
        public static string Next => Translate("Next");
        public static string Previous => Translate("Previous");
        public static string Login => Translate("Login");
        public static string Logout => Translate("Logout");
        public static string SignUp => Translate("SignUp");
        public static string Search => Translate("Search");
        public static string CreateAccount => Translate("CreateAccount");
        public static string Title => Translate("Title");
        public static string Delete => Translate("Delete");
        public static string Remove => Translate("Remove");
        public static string Cancel => Translate("Cancel");
        public static string Save => Translate("Save");
        public static string Done => Translate("Done");
        /// <summary>
        /// Case matters in keys: this reads the entry "Ok", and an entry spelled "OK" in a resource
        /// file would not be found, so the property would return null.
        /// </summary>
        public static string Ok => Translate("Ok");
        /// <summary>
        /// Short joining words such as Or and Of are single lookups. Combining them with other
        /// text, and the word order each language needs, is left to the code that reads them.
        /// </summary>
        public static string Or => Translate("Or");
        public static string Of => Translate("Of");
        public static string Yes => Translate("Yes");
        public static string No => Translate("No");
        public static string NoThanks => Translate("NoThanks");
        public static string Add => Translate("Add");
        public static string Send => Translate("Send");
        public static string Back => Translate("Back");
        public static string Begins => Translate("Begins");
        public static string Ended => Translate("Ended");
        public static string Profile => Translate("Profile");
        public static string Error => Translate("Error");
        public static string AuthError => Translate("AuthError");
        /// <summary>
        /// Like every property here, this returns an empty string when the resources cannot be
        /// loaded at all, and null when they load but this key is absent. Code that shows it in an
        /// alert gets no fallback message from this class.
        /// </summary>
        public static string SomethingWrong => Translate("SomethingWrong");
        public static string Skip => Translate("Skip");
        public static string Loading => Translate("Loading");
        public static string Downloading => Translate("Downloading");
        /// <summary>
        /// The recurrence labels from Daily through Yearly are independent strings. This class
        /// holds no recurrence logic and maps no enum or number onto them.
        /// </summary>
        public static string Daily => Translate("Daily");
        public static string Weekly => Translate("Weekly");
        /// <summary>
        /// Every and Other are fragments. Any phrase built from them, such as a label for an
        /// every-other interval, is assembled by the caller from separate lookups.
        /// </summary>
        public static string Every => Translate("Every");
        public static string Other => Translate("Other");
        public static string EveryDay => Translate("EveryDay");
        public static string MonthlyByDay => Translate("MonthlyByDay");
        public static string MonthlyByWeek => Translate("MonthlyByWeek");
        public static string MonthlyOnDay => Translate("MonthlyOnDay");
        public static string Yearly => Translate("Yearly");
        public static string Day => Translate("Day");
        /// <summary>
        /// Inside i18n this string property hides System.DayOfWeek in expressions, so code added to
        /// this class must write System.DayOfWeek.Monday rather than DayOfWeek.Monday.
        /// </summary>
        public static string DayOfWeek => Translate("DayOfWeek");
        public static string DayOfMonth => Translate("DayOfMonth");
        public static string WeekOfMonth => Translate("WeekOfMonth");
        public static string MonthOfYear => Translate("MonthOfYear");
        /// <summary>
        /// The five ordinals from First to Fifth are separate properties with no indexer. Code that
        /// starts from a week-of-month number must map it itself, for example 3 to Third, and there
        /// is no entry beyond Fifth.
        /// </summary>
        public static string First => Translate("First");
        public static string Second => Translate("Second");
        public static string Third => Translate("Third");
        public static string Fourth => Translate("Fourth");
        public static string Fifth => Translate("Fifth");
        public static string Submit => Translate("Submit");
        public static string Submitted => Translate("Submitted");
        public static string Approved => Translate("Approved");
        public static string Amen => Translate("Amen");
        public static string Mass => Translate("Mass");
        public static string Confession => Translate("Confession");
        public static string Adoration => Translate("Adoration");
        public static string HolyDay => Translate("HolyDay");
        public static string HolyDayVigil => Translate("HolyDayVigil");
        public static string PoweredBy => Translate("PoweredBy");
        public static string CityStateZip => Translate("CityStateZip");
        public static string MyLocation => Translate("MyLocation");
        /// <summary>
        /// The title is shared, while the Android and iOS messages are separate keys. Nothing here
        /// detects the platform, so the reader of these properties chooses which message to show.
        /// </summary>
        public static string LocationUnavailableTitle => Translate("LocationUnavailableTitle");
        public static string LocationUnavailableAndroid => Translate("LocationUnavailableAndroid");
        public static string LocationUnavailableIos => Translate("LocationUnavailableIos");
        public static string FetchCityFailed => Translate("FetchCityFailed");
        public static string ErrorBadUrl => Translate("ErrorBadUrl");
        public static string HereNow => Translate("HereNow");
        public static string StartPraying => Translate("StartPraying");
        /// <summary>
        /// Keys ending in Title pair with a key of the same stem, here RemovePrayer. Each half is a
        /// separate lookup, so a resource file can hold one without the other, and the absent half
        /// comes back null.
        /// </summary>
        public static string RemovePrayerTitle => Translate("RemovePrayerTitle");
        public static string RemovePrayer => Translate("RemovePrayer");
        public static string AdorecastNotice => Translate("AdorecastNotice");
        public static string Email => Translate("Email");
        public static string EmailInvalid => Translate("EmailInvalid");
        public static string EmailInvalidDesc => Translate("EmailInvalidDesc");
        public static string FirstName => Translate("FirstName");
        public static string LastName => Translate("LastName");
        public static string Password => Translate("Password");
        /// <summary>
        /// These return message text only. No password or name rule is checked here, and the
        /// wording of PasswordCriteria and NameCriteria is not derived from any validation code.
        /// </summary>
        public static string PasswordInvalid => Translate("PasswordInvalid");
        public static string PasswordCriteria => Translate("PasswordCriteria");
        public static string NameInvalid => Translate("NameInvalid");
        public static string NameCriteria => Translate("NameCriteria");
        public static string ParishNeededTitle => Translate("ParishNeededTitle");
        public static string ParishNeeded => Translate("ParishNeeded");
        public static string MissingParishInstructions => Translate("MissingParishInstructions");
        public static string MissingParishButton => Translate("MissingParishButton");
        public static string AddParishButton => Translate("AddParishButton");
        public static string Pastor => Translate("Pastor");
        public static string Bishop => Translate("Bishop");
        public static string LeaderAdmin => Translate("LeaderAdmin");
        public static string Webpage => Translate("Webpage");
        public static string PhoneNumber => Translate("PhoneNumber");
        public static string ParishName => Translate("ParishName");
        public static string ParishAddress => Translate("ParishAddress");
        public static string Address => Translate("Address");
        public static string ParishPicker => Translate("ParishPicker");
        public static string ParishSearch => Translate("ParishSearch");
        public static string GettingThingsReady => Translate("GettingThingsReady");
        public static string GoalsGetStarted => Translate("GoalsGetStarted");
        public static string ForgotPasswordTitle => Translate("ForgotPasswordTitle");
        public static string ForgotPassword => Translate("ForgotPassword");
        public static string ForgotPasswordConfirmation => Translate("ForgotPasswordConfirmation");
        public static string PasswordRequired => Translate("PasswordRequired");
        /// <summary>
        /// Two prompt pairs follow, one for an available update and one for a required update, plus
        /// the button words Update and NotNow. Choosing which pair applies happens outside this
        /// class.
        /// </summary>
        public static string UpdateAvailableTitle => Translate("UpdateAvailableTitle");
        public static string UpdateAvailable => Translate("UpdateAvailable");
        public static string UpdateRequiredTitle => Translate("UpdateRequiredTitle");
        public static string UpdateRequired => Translate("UpdateRequired");
        public static string Update => Translate("Update");
        public static string NotNow => Translate("NotNow");
        public static string GetStarted => Translate("GetStarted");
        public static string Select => Translate("Select");
        public static string UpToDate => Translate("UpToDate");
        /// <summary>
        /// Hides System.Version in expressions inside i18n, the same way DayOfWeek hides its type.
        /// </summary>
        public static string Version => Translate("Version");
        public static string NameIssue => Translate("NameIssue");
        public static string SaySomething => Translate("SaySomething");
        public static string Filter => Translate("Filter");
        public static string Any => Translate("Any");
        /// <summary>
        /// Inside i18n, an expression such as Type.GetType(name) binds to this string property
        /// rather than System.Type. Type-only contexts such as typeof(...) still resolve to types,
        /// because they look up types and not members.
        /// </summary>
        public static string Type => Translate("Type");
        public static string TypeOfEvent => Translate("TypeOfEvent");
        public static string Copy => Translate("Copy");
        public static string Paste => Translate("Paste");
        public static string Settings => Translate("Settings");
        public static string Name => Translate("Name");
        public static string Description => Translate("Description");
        public static string GoTo => Translate("GoTo");
        public static string SetThemeAutomatically => Translate("SetThemeAutomatically");
        public static string ThemeOptions => Translate("ThemeOptions");
        public static string LightTheme => Translate("LightTheme");
        public static string DarkTheme => Translate("DarkTheme");
        public static string CopyToClipboard => Translate("CopyToClipboard");
        public static string Actions => Translate("Actions");
        public static string Edit => Translate("Edit");
        /// <summary>
        /// Mute and Unmute are separate labels. Any toggle between them is made by reading one
        /// property or the other.
        /// </summary>
        public static string Mute => Translate("Mute");
        public static string Unmute => Translate("Unmute");
        public static string SilenceNotifications => Translate("SilenceNotifications");
        public static string Open => Translate("Open");
        public static string Close => Translate("Close");
        public static string Dismiss => Translate("Dismiss");
        public static string WelcomeAboard => Translate("WelcomeAboard");
        public static string UserImpact => Translate("UserImpact");
        public static string UserImpactDetails => Translate("UserImpactDetails");
        public static string PlogImpact => Translate("PlogImpact");
        public static string PlogImpactDetails => Translate("PlogImpactDetails");
        public static string Analytics => Translate("Analytics");
        public static string AnalyticsAllow => Translate("AnalyticsAllow");
        public static string AnalyticsDescription => Translate("AnalyticsDescription");
        public static string SeeAll => Translate("SeeAll");
        public static string Grow => Translate("Grow");
        public static string Sacraments => Translate("Sacraments");
        public static string SacramentsSubtitle => Translate("SacramentsSubtitle");
        public static string GrowSubtitle => Translate("GrowSubtitle");
        public static string PraySubtitle => Translate("PraySubtitle");
        public static string SetYourGoals => Translate("SetYourGoals");
        public static string RecentlyUsed => Translate("RecentlyUsed");
        public static string NoGoalsSet => Translate("NoGoalsSet");
        public static string NoRecents => Translate("NoRecents");
        public static string Give => Translate("Give");
        public static string People => Translate("People");
        public static string Personal => Translate("Personal");
        public static string Page => Translate("Page");
        public static string Group => Translate("Group");
        public static string Groups => Translate("Groups");
        public static string Parish => Translate("Parish");
        public static string Diocese => Translate("Diocese");
        public static string Global => Translate("Global");
        public static string Resources => Translate("Resources");
        public static string Announcements => Translate("Announcements");
        public static string SocialMetaTitle => Translate("SocialMetaTitle");
        public static string SocialMetaDescription => Translate("SocialMetaDescription");
        /// <summary>
        /// It holds a link rather than wording but goes through the same lookup, so each culture's
        /// resource file can carry its own value. When a culture has none, the neutral value is
        /// returned.
        /// </summary>
        public static string SocialMetaImageUrl => Translate("SocialMetaImageUrl");
        public static string IDidIt => Translate("IDidIt");
        public static string GreatJob => Translate("GreatJob");
        public static string AcceptedTodaysChallenge => Translate("AcceptedTodaysChallenge");
        public static string PrayingWithYouNow => Translate("PrayingWithYouNow");
        public static string ChallengeProgressTip => Translate("ChallengeProgressTip");
        public static string ChallengeProgressTitle => Translate("ChallengeProgressTitle");
        public static string ChallengeProgressDetails => Translate("ChallengeProgressDetails");
        public static string ChallengeProgressDismiss => Translate("ChallengeProgressDismiss");
        public static string GiveTitle => Translate("GiveTitle");
        public static string GiveDetails => Translate("GiveDetails");
        public static string AmbassadorTitle => Translate("AmbassadorTitle");
        public static string AmbassadorDetails => Translate("AmbassadorDetails");
        public static string AmbassadorButtonText => Translate("AmbassadorButtonText");
        public static string Obvodor501c3 => Translate("Obvodor501c3");
        public static string EncounterChristTitle => Translate("EncounterChristTitle");
        public static string EncounterChristDetails => Translate("EncounterChristDetails");
        public static string EncounterOthersTitle => Translate("EncounterOthersTitle");
        public static string EncounterOthersDetails => Translate("EncounterOthersDetails");
        public static string ParishEncounterTitle => Translate("ParishEncounterTitle");
        public static string ParishEncounterDetails => Translate("ParishEncounterDetails");
        public static string OnAMission => Translate("OnAMission");
        public static string OnAMissionDetails => Translate("OnAMissionDetails");
        public static string GiveNow => Translate("GiveNow");
        public static string SeeYourImpact => Translate("SeeYourImpact");
        public static string SeeYourImpactDetails => Translate("SeeYourImpactDetails");
        public static string PrayerFeeds => Translate("PrayerFeeds");
        public static string PrayerFeedsDetails => Translate("PrayerFeedsDetails");
        public static string DirectPrayer => Translate("DirectPrayer");
        public static string DirectPrayerDetails => Translate("DirectPrayerDetails");
        public static string WaysToGive => Translate("WaysToGive");
        public static string WaysToGiveDetails => Translate("WaysToGiveDetails");
        public static string FollowRateUs => Translate("FollowRateUs");
        public static string ThankDonors => Translate("ThankDonors");
        public static string SendFeedback => Translate("SendFeedback");
        public static string RateUs => Translate("RateUs");
        public static string RateUsDetails => Translate("RateUsDetails");
        public static string FollowDetails => Translate("FollowDetails");
        public static string Participant => Translate("Participant");
        /// <summary>
        /// Singular and plural forms are stored as separate keys, here Participant and
        /// Participants. This class contains no plural rules and receives no count, so the form is
        /// chosen by the caller.
        /// </summary>
        public static string Participants => Translate("Participants");
        public static string PaidForYouToday => Translate("PaidForYouToday");
        public static string PayItForward => Translate("PayItForward");
        public static string WillYouPayItForward => Translate("WillYouPayItForward");
        public static string ParticipantsCovered => Translate("ParticipantsCovered");
        public static string IntentionsFeedComingSoon => Translate("IntentionsFeedComingSoon");
        public static string IntentionsFeedComingSoonDetails => Translate("IntentionsFeedComingSoonDetails");
        public static string AddAnIntention => Translate("AddAnIntention");
        public static string AddAnIntentionDetails => Translate("AddAnIntentionDetails");
        public static string EventsFeedComingSoon => Translate("EventsFeedComingSoon");
        public static string EventsFeedComingSoonDetails => Translate("EventsFeedComingSoonDetails");
        public static string PeopleFeedComingSoon => Translate("PeopleFeedComingSoon");
        public static string PeopleFeedComingSoonDetails => Translate("PeopleFeedComingSoonDetails");
        public static string Home => Translate("Home");
        public static string Pray => Translate("Pray");
        public static string Prayers => Translate("Prayers");
        public static string MassReadings => Translate("MassReadings");
	public static string MassTimes => Translate("MassTimes");
        public static string FindMassTimes => Translate("FindMassTimes");
	public static string MassTimesSearch => Translate("MassTimesSearch");
	public static string PopeTweets => Translate("PopeTweets");

	public static string Discover => Translate("Discover");
        public static string Goals => Translate("Goals");
        public static string LiveAdoration => Translate("LiveAdoration");
        public static string Inbox => Translate("Inbox");
        /// <summary>
        /// This property shares its name with the root namespace. In expressions inside i18n,
        /// Obvodor.Something binds to this string first, so a fully qualified reference from here
        /// needs the global:: prefix, as in global::Obvodor.Framework.
        /// </summary>
        public static string Obvodor => Translate("Obvodor");
        public static string SupportObvodor => Translate("SupportObvodor");		
        public static string CatholicismUnifiedTitle => Translate("CatholicismUnifiedTitle");
        public static string CatholicismUnified => Translate("CatholicismUnified");
        public static string PrayMoreTitle => Translate("PrayMoreTitle");
        public static string PrayMore => Translate("PrayMore");
        public static string PrayTogetherTitle => Translate("PrayTogetherTitle");
        public static string PrayTogether => Translate("PrayTogether");
        public static string BeautifulResourcesTitle => Translate("BeautifulResourcesTitle");
        public static string BeautifulResources => Translate("BeautifulResources");
        public static string LoginOauth => Translate("LoginOauth");
        public static string LoginEmail => Translate("LoginEmail");
        public static string LoginGoogle => Translate("LoginGoogle");
        public static string LoginApple => Translate("LoginApple");
        public static string LoginFacebook => Translate("LoginFacebook");
        public static string LoginCanceled => Translate("LoginCanceled");
        public static string Stations => Translate("Stations");
        public static string StationsOfTheCross => Translate("StationsOfTheCross");
        public static string WayOfTheCross => Translate("WayOfTheCross");
        /// <summary>
        /// The fourteen station keys carry their number inside the key string, and there is no
        /// indexed accessor. Turning a station number into text means picking the matching
        /// property, for example 7 to Station7; a number outside 1 to 14 has no entry.
        /// </summary>
        public static string Station1 => Translate("Station1");
        public static string Station2 => Translate("Station2");
        public static string Station3 => Translate("Station3");
        public static string Station4 => Translate("Station4");
        public static string Station5 => Translate("Station5");
        public static string Station6 => Translate("Station6");
        public static string Station7 => Translate("Station7");
        public static string Station8 => Translate("Station8");
        public static string Station9 => Translate("Station9");
        public static string Station10 => Translate("Station10");
        public static string Station11 => Translate("Station11");
        public static string Station12 => Translate("Station12");
        public static string Station13 => Translate("Station13");
        public static string Station14 => Translate("Station14");

        public static string Bible => Translate("Bible");
	public static string BibleTitle => Translate("Bible");
	public static string OldTestament => Translate("OldTestament");
        public static string NewTestament => Translate("NewTestament");
        public static string TodaysReadings => Translate("TodaysReadings");
        public static string ReadingForSunday => Translate("ReadingForSunday");
        public static string ChooseADay => Translate("ChooseADay");
        public static string ReadTheBible => Translate("ReadTheBible");
        public static string BibleSearchPlaceholder => Translate("BibleSearchPlaceholder");
        public static string Verse => Translate("Verse");
        public static string VerseEnd => Translate("VerseEnd");
	/// <summary>
	/// Old Testament book names run from here to Maccabees2, and New Testament names run from
	/// Matthew to Revelation. Numbered books put the number after the name, as in Samuel1 and
	/// Samuel2, matching property names, which cannot begin with a digit. The resource entries must
	/// use the same spelling.
	/// </summary>
	public static string Genesis => Translate("Genesis");
	public static string Exodus => Translate("Exodus");
	public static string Leviticus => Translate("Leviticus");
	public static string Numbers => Translate("Numbers");
	public static string Deuteronomy => Translate("Deuteronomy");
	public static string Joshua => Translate("Joshua");
	public static string Judges => Translate("Judges");
	public static string Ruth => Translate("Ruth");
	public static string Samuel1 => Translate("Samuel1");
	public static string Samuel2 => Translate("Samuel2");
	public static string Kings1 => Translate("Kings1");
	public static string Kings2 => Translate("Kings2");
	public static string Chronicles1 => Translate("Chronicles1");
	public static string Chronicles2 => Translate("Chronicles2");
	public static string Ezra => Translate("Ezra");
	public static string Nehemiah => Translate("Nehemiah");
	public static string Tobit => Translate("Tobit");
	public static string Judith => Translate("Judith");
	public static string Esther => Translate("Esther");
	public static string Job => Translate("Job");
	public static string Psalms => Translate("Psalms");
	public static string Proverbs => Translate("Proverbs");
	public static string Ecclesiastes => Translate("Ecclesiastes");
	public static string SongOfSongs => Translate("SongOfSongs");
	public static string Wisdom => Translate("Wisdom");
	public static string Sirach => Translate("Sirach");
	public static string Isaiah => Translate("Isaiah");
	public static string Jeremiah => Translate("Jeremiah");
	public static string Lamentations => Translate("Lamentations");
	public static string Baruch => Translate("Baruch");
	public static string Ezekiel => Translate("Ezekiel");
	public static string Daniel => Translate("Daniel");
	public static string Hosea => Translate("Hosea");
	public static string Joel => Translate("Joel");
	public static string Amos => Translate("Amos");
	public static string Obadiah => Translate("Obadiah");
	public static string Jonah => Translate("Jonah");
	public static string Micah => Translate("Micah");
	public static string Nahum => Translate("Nahum");
	public static string Habakkuk => Translate("Habakkuk");
	public static string Zephaniah => Translate("Zephaniah");
	public static string Haggai => Translate("Haggai");
	public static string Zechariah => Translate("Zechariah");
	public static string Malachi => Translate("Malachi");
	public static string Maccabees1 => Translate("Maccabees1");
	public static string Maccabees2 => Translate("Maccabees2");
	public static string Matthew => Translate("Matthew");
	public static string Mark => Translate("Mark");
	public static string Luke => Translate("Luke");
	/// <summary>
	/// John here and John1, John2 and John3 below are four unrelated keys; none of them derives
	/// from another.
	/// </summary>
	public static string John => Translate("John");
	public static string Acts => Translate("Acts");
	public static string Romans => Translate("Romans");
	public static string Corinthians1 => Translate("Corinthians1");
	public static string Corinthians2 => Translate("Corinthians2");
	public static string Galatians => Translate("Galatians");
	public static string Ephesians => Translate("Ephesians");
	public static string Philippians => Translate("Philippians");
	public static string Colossians => Translate("Colossians");
	public static string Thessalonians1 => Translate("Thessalonians1");
	public static string Thessalonians2 => Translate("Thessalonians2");
	public static string Timothy1 => Translate("Timothy1");
	public static string Timothy2 => Translate("Timothy2");
	public static string Titus => Translate("Titus");
	public static string Philemon => Translate("Philemon");
	public static string Hebrews => Translate("Hebrews");
	public static string James => Translate("James");
	public static string Peter1 => Translate("Peter1");
	public static string Peter2 => Translate("Peter2");
	public static string John1 => Translate("John1");
	public static string John2 => Translate("John2");
	public static string John3 => Translate("John3");
	public static string Jude => Translate("Jude");
	public static string Revelation => Translate("Revelation");

	/// <summary>
	/// Labels used alongside the Catechism entries below. Each is a single lookup and carries no
	/// level number or position.
	/// </summary>
	public static string Part => Translate("Part");
	public static string Section => Translate("Section");
	public static string Article => Translate("Section");
	public static string Chapter => Translate("Chapter");
	public static string Paragraph => Translate("Paragraph");
	public static string Catechism => Translate("Catechism");
	public static string ReadTheCatechism => Translate("ReadTheCatechism");
	public static string CatechismSearchPlaceholder => Translate("CatechismSearchPlaceholder");
	public static string CatechismTitle => Translate("CatechismTitle");
	/// <summary>
	/// Next and previous labels exist for three levels, section, chapter and article, as six
	/// separate keys. The caller picks the pair for the level it is moving through.
	/// </summary>
	public static string CatechismNextSection => Translate("CatechismNextSection");
	public static string CatechismPrevSection => Translate("CatechismPrevSection");
	public static string CatechismNextChapter => Translate("CatechismNextChapter");
	public static string CatechismPrevChapter => Translate("CatechismPrevChapter");
	public static string CatechismNextArticle => Translate("CatechismNextArticle");
	public static string CatechismPrevArticle => Translate("CatechismPrevArticle");
	public static string CrossReferences => Translate("CrossReferences");
	public static string ParagraphSearch => Translate("ParagraphSearch");
	/// <summary>
	/// Only the message lives here; no paragraph range is known or checked in this class.
	/// </summary>
	public static string ParagraphOutOfRange => Translate("ParagraphOutOfRange");
	public static string NoResultsFound => Translate("NoResultsFound");
        public static string TryDifferentSearch => Translate("TryDifferentSearch");
        public static string NewGoal => Translate("NewGoal");
        public static string EditGoal => Translate("EditGoal");
        public static string GoalError => Translate("GoalError");
        public static string DeleteGoalTitle => Translate("DeleteGoalTitle");
        public static string DeleteGoalMessage => Translate("DeleteGoalMessage");
        public static string RecurType => Translate("RecurType");
        /// <summary>
        /// The verb and noun senses use separate keys, so each culture can give different words for
        /// them even where one language uses the same word for both.
        /// </summary>
        public static string PostVerb => Translate("PostVerb");
        public static string PostNoun => Translate("PostNoun");
        public static string Posts => Translate("Posts");
        public static string NewPost => Translate("NewPost");
        public static string EditPost => Translate("EditPost");
        public static string DeletePost => Translate("DeletePost");
        /// <summary>
        /// Follow and Following are separate keys, so a control that switches state reads one or
        /// the other.
        /// </summary>
        public static string Follow => Translate("Follow");
        public static string Following => Translate("Following");
        public static string FollowTitle => Translate("FollowTitle");
        public static string ReceiveNotifications => Translate("ReceiveNotifications");
        public static string ReceiveAllNotifications => Translate("ReceiveAllNotifications");
        public static string MuteNotifications => Translate("MuteNotifications");
        public static string UnfollowDesc => Translate("UnfollowDesc");
        public static string NoPosts => Translate("NoPosts");
        public static string NoPostsAdmin => Translate("NoPostsAdmin");
        public static string GetMyGroupTypeOnline => Translate("GetMyGroupTypeOnline");
        public static string GroupAdminInviteDesc => Translate("GroupAdminInviteDesc");
        public static string GroupAdminInviteThankYou => Translate("GroupAdminInviteDesc");
        public static string IamAnAdmin => Translate("IamAnAdmin");
        public static string InviteSomeone => Translate("InviteSomeone");
        public static string InviteAdminDesc => Translate("InviteAdminDesc");
        public static string RequestInReview => Translate("RequestInReview");
        public static string JourneyInviteTitle => Translate("JourneyInviteTitle");
        public static string JourneyInviteInstructions => Translate("JourneyInviteInstructions");
        public static string CreateSmallGroup => Translate("CreateSmallGroup");
        public static string JoinOtherSmallGroup => Translate("JoinOtherSmallGroup");
        public static string SetReminder => Translate("SetReminder");
        public static string RemoveReminder => Translate("RemoveReminder");
        public static string RemoveReminderPrompt => Translate("RemoveReminderPrompt");
        public static string JourneyGoalBody => Translate("JourneyGoalBody");
        public static string PathwayTrackOrgPickerPlaceholder => Translate("PathwayTrackOrgPickerPlaceholder");
        public static string ChoosePathwayTrackOrg => Translate("ChoosePathwayTrackOrg");
        public static string Draft => Translate("Draft");
        public static string Roles => Translate("Roles");
        public static string PathwaysGetStarted => Translate("PathwaysGetStarted");
        public static string PathwaysPlanSubmit => Translate("PathwaysPlanSubmit");
        public static string PathwaysPlanSubmitted => Translate("PathwaysPlanSubmitted");
        public static string PathwaysPlanApproved => Translate("PathwaysPlanApproved");
        public static string PlanIsReadOnly => Translate("PlanIsReadOnly");
        public static string RosaryGetStartedTitle => Translate("RosaryGetStartedTitle");
        public static string RosaryGetStarted => Translate("RosaryGetStarted");
        public static string Rosary => Translate("Rosary");
        public static string ApostlesCreedTitle => Translate("ApostlesCreedTitle");
        public static string ApostlesCreed => Translate("ApostlesCreed");
        public static string OurFatherTitle => Translate("OurFatherTitle");
        public static string OurFather => Translate("OurFather");
        public static string HailMaryTitle => Translate("HailMaryTitle");
        public static string HailMary => Translate("HailMary");
        public static string GloryBeTitle => Translate("GloryBeTitle");
        public static string GloryBe => Translate("GloryBe");
        public static string OhMyJesusTitle => Translate("OhMyJesusTitle");
        public static string OhMyJesus => Translate("OhMyJesus");
        public static string HailHolyQueenTitle => Translate("HailHolyQueenTitle");
        public static string HailHolyQueen => Translate("HailHolyQueen");
        public static string RosaryPrayerTitle => Translate("RosaryPrayerTitle");
        public static string RosaryPrayer => Translate("RosaryPrayer");
        public static string TodaysMysteries => Translate("TodaysMysteries");
        public static string ContinueRosary => Translate("ContinueRosary");
        public static string Mystery => Translate("Mystery");
        public static string LiveRosary => Translate("LiveRosary");
        /// <summary>
        /// Each of the four mystery families repeats one layout: the family name, a plural heading,
        /// five numbered keys, a Days key, then five Title-and-text pairs. Only the names differ.
        /// Code that walks a family by number, for example JoyfulMystery1 to JoyfulMystery5, must
        /// pick the properties itself, because there is no indexer.
        /// </summary>
        public static string Joyful => Translate("Joyful");
        public static string JoyfulMysteries => Translate("JoyfulMysteries");
        public static string JoyfulMystery1 => Translate("JoyfulMystery1");
        public static string JoyfulMystery2 => Translate("JoyfulMystery2");
        public static string JoyfulMystery3 => Translate("JoyfulMystery3");
        public static string JoyfulMystery4 => Translate("JoyfulMystery4");
        public static string JoyfulMystery5 => Translate("JoyfulMystery5");
        /// <summary>
        /// Read as plain text; no day-of-week calculation is tied to it in this class.
        /// </summary>
        public static string JoyfulDays => Translate("JoyfulDays");
        public static string AnnunciationTitle => Translate("AnnunciationTitle");
        public static string Annunciation => Translate("Annunciation");
        public static string VisitationTitle => Translate("VisitationTitle");
        public static string Visitation => Translate("Visitation");
        public static string NativityTitle => Translate("NativityTitle");
        public static string Nativity => Translate("Nativity");
        public static string PresentationTitle => Translate("PresentationTitle");
        public static string Presentation => Translate("Presentation");
        public static string FindingTempleTitle => Translate("FindingTempleTitle");
        public static string FindingTemple => Translate("FindingTemple");
        /// <summary>
        /// Second family, with the same layout as Joyful.
        /// </summary>
        public static string Luminous => Translate("Luminous");
        public static string LuminousMysteries => Translate("LuminousMysteries");
        public static string LuminousMystery1 => Translate("LuminousMystery1");
        public static string LuminousMystery2 => Translate("LuminousMystery2");
        public static string LuminousMystery3 => Translate("LuminousMystery3");
        public static string LuminousMystery4 => Translate("LuminousMystery4");
        public static string LuminousMystery5 => Translate("LuminousMystery5");
        public static string LuminousDays => Translate("LuminousDays");
        public static string BaptismTitle => Translate("BaptismTitle");
        public static string Baptism => Translate("Baptism");
        public static string WeddingCanaTitle => Translate("WeddingCanaTitle");
        public static string WeddingCana => Translate("WeddingCana");
        public static string ProclamationTitle => Translate("ProclamationTitle");
        public static string Proclamation => Translate("Proclamation");
        public static string TransfigurationTitle => Translate("TransfigurationTitle");
        public static string Transfiguration => Translate("Transfiguration");
        public static string InstitutionEucharistTitle => Translate("InstitutionEucharistTitle");
        public static string InstitutionEucharist => Translate("InstitutionEucharist");
        /// <summary>
        /// Third family, with the same layout.
        /// </summary>
        public static string Sorrowful => Translate("Sorrowful");
        public static string SorrowfulMysteries => Translate("SorrowfulMysteries");
        public static string SorrowfulMystery1 => Translate("SorrowfulMystery1");
        public static string SorrowfulMystery2 => Translate("SorrowfulMystery2");
        public static string SorrowfulMystery3 => Translate("SorrowfulMystery3");
        public static string SorrowfulMystery4 => Translate("SorrowfulMystery4");
        public static string SorrowfulMystery5 => Translate("SorrowfulMystery5");
        public static string SorrowfulDays => Translate("SorrowfulDays");
        public static string AgonyGardenTitle => Translate("AgonyGardenTitle");
        public static string AgonyGarden => Translate("AgonyGarden");
        public static string ScourgingTitle => Translate("ScourgingTitle");
        public static string Scourging => Translate("Scourging");
        public static string CrownThornsTitle => Translate("CrownThornsTitle");
        public static string CrownThorns => Translate("CrownThorns");
        public static string CarryCrossTitle => Translate("CarryCrossTitle");
        public static string CarryCross => Translate("CarryCross");
        public static string CrucifixionTitle => Translate("CrucifixionTitle");
        public static string Crucifixion => Translate("Crucifixion");
        /// <summary>
        /// Fourth family, with the same layout.
        /// </summary>
        public static string Glorious => Translate("Glorious");
        public static string GloriousMysteries => Translate("GloriousMysteries");
        public static string GloriousMystery1 => Translate("GloriousMystery1");
        public static string GloriousMystery2 => Translate("GloriousMystery2");
        public static string GloriousMystery3 => Translate("GloriousMystery3");
        public static string GloriousMystery4 => Translate("GloriousMystery4");
        public static string GloriousMystery5 => Translate("GloriousMystery5");
        public static string GloriousDays => Translate("GloriousDays");
        public static string ResurrectionTitle => Translate("ResurrectionTitle");
        public static string Resurrection => Translate("Resurrection");
        public static string AscensionTitle => Translate("AscensionTitle");
        public static string Ascension => Translate("Ascension");
        public static string DescentSpiritTitle => Translate("DescentSpiritTitle");
        public static string DescentSpirit => Translate("DescentSpirit");
        public static string AssumptionTitle => Translate("AssumptionTitle");
        public static string Assumption => Translate("Assumption");
        public static string CoronationTitle => Translate("CoronationTitle");
        public static string Coronation => Translate("Coronation");
        public static string SignOfTheCross => Translate("SignOfTheCross");
        /// <summary>
        /// The Divine Mercy prayers use the same Title-and-text pairing as the rosary prayers
        /// above, each half its own key.
        /// </summary>
        public static string DivineMercyChaplet => Translate("DivineMercyChaplet");
        public static string JesusITrustInYou => Translate("JesusITrustInYou");
        public static string DivineMercyOpeningPrayersTitle => Translate("DivineMercyOpeningPrayersTitle");
        public static string DivineMercyOpeningPrayers => Translate("DivineMercyOpeningPrayers");
        public static string EternalFatherPrayerTitle => Translate("EternalFatherPrayerTitle");
        public static string EternalFatherPrayer => Translate("EternalFatherPrayer");
        public static string SorrowfulPassionPrayerTitle => Translate("SorrowfulPassionPrayerTitle");
        public static string SorrowfulPassionPrayer => Translate("SorrowfulPassionPrayer");
        public static string HolyGodPrayerTitle => Translate("HolyGodPrayerTitle");
        public static string HolyGodPrayer => Translate("HolyGodPrayer");
        public static string DivineMercyClosingPrayerTitle => Translate("DivineMercyClosingPrayerTitle");
        public static string DivineMercyClosingPrayer => Translate("DivineMercyClosingPrayer");

        /// <summary>
        /// Survey and profile labels start here. PreferredLanguage is only a label: it does not
        /// read or change App.CurrentLanguage.
        /// </summary>
        public static string PreferredLanguage => Translate("PreferredLanguage");
        public static string PreferredBible => Translate("PreferredBible");
        public static string Age => Translate("Age");
        public static string SurveyReason => Translate("SurveyReason");
        public static string Male => Translate("Male");
        public static string Female => Translate("Female");
        public static string Vocation => Translate("Vocation");
        /// <summary>
        /// Hides System.Single in expressions inside i18n. The float keyword is unaffected, because
        /// it is a keyword and not a name lookup.
        /// </summary>
        public static string Single => Translate("Single");
        public static string Dating => Translate("Dating");
        public static string Married => Translate("Married");
        public static string Widow => Translate("Widow");
        public static string Priest => Translate("Priest");
        public static string Religious => Translate("Religious");
        public static string Seminarian => Translate("Seminarian");
        public static string Novitiate => Translate("Novitiate");
        public static string Deacon => Translate("Deacon");

        public static string ChooseYourParish => Translate("ChooseYourParish");
        public static string SelectParish => Translate("SelectParish");
        public static string ParishOrOrder => Translate("ParishOrOrder");
        public static string Profession => Translate("Profession");
        public static string Student => Translate("Student");
        public static string Working => Translate("Working");
        public static string StayAtHomeParent => Translate("StayAtHomeParent");
        public static string Unemployed => Translate("Unemployed");
        public static string Retired => Translate("Retired");
        public static string SurveySubmitted => Translate("SurveySubmitted");

        /// <summary>
        /// Casing differs between related keys: this reads "LentFit", while the keys below read
        /// "Lentfit..." with a lowercase f. Each must match its own resource entry exactly.
        /// </summary>
        public static string LentFit => Translate("LentFit");
        public static string DaysTilLent => Translate("DaysTilLent");
        public static string HeIsRisen => Translate("HeIsRisen");
        public static string LentfitGetStartedTitle => Translate("LentfitGetStartedTitle");
        public static string LentfitGetStarted => Translate("LentfitGetStarted");
        public static string LentfitGoalTitle => Translate("LentfitGoalTitle");
        public static string LentfitGoalBody => Translate("LentfitGoalBody");
        public static string Focus => Translate("Focus");
        public static string Offering => Translate("Offering");
        public static string Pentecost => Translate("Pentecost");
        public static string PentecostCompanion => Translate("PentecostCompanion");
        public static string Alternate => Translate("Alternate");
        public static string Frequency => Translate("Frequency");
        public static string Time => Translate("Time");

        public static string Details => Translate("Details");
        public static string Events => Translate("Events");
        public static string FindEvents => Translate("FindEvents");
        public static string EventSearch => Translate("EventSearch");

        /// <summary>
        /// Another Title-and-body pair: two lookups, with no link between them beyond the shared
        /// stem.
        /// </summary>
        public static string IncompleteFormTitle => Translate("IncompleteFormTitle");
        public static string IncompleteForm => Translate("IncompleteForm");

        /// <summary>
        /// Chat and invite texts follow. The invite code and invite link descriptions come in Title
        /// and Desc pairs, each its own lookup.
        /// </summary>
        public static string NewConvo => Translate("NewConvo");
        public static string EditConvo => Translate("EditConvo");
        public static string ReplaceImage => Translate("ReplaceImage");
        public static string Chat => Translate("Chat");
        public static string Chats => Translate("Chats");
        public static string ChatEmptyMessage => Translate("ChatEmptyMessage");
        public static string Members => Translate("Members");
        public static string Community => Translate("Community");
        public static string SmallGroup => Translate("SmallGroup");
        public static string Invite => Translate("Invite");
        public static string Share => Translate("Share");
        public static string MeetYourInbox => Translate("MeetYourInbox");
        public static string Join => Translate("Join");
        public static string JoinPending => Translate("JoinPending");
        /// <summary>
        /// Another count-dependent pair. Nothing in this class receives a count, so the choice
        /// between them is made by the reader.
        /// </summary>
        public static string JoinedSingular => Translate("JoinedSingular");
        public static string JoinedPlural => Translate("JoinedPlural");
        public static string ShareLink => Translate("ShareLink");
        public static string ShareCode => Translate("ShareCode");
        public static string InviteCodeTitle => Translate("InviteCodeTitle");
        public static string InviteCodeDesc => Translate("InviteCodeDesc");
        public static string InviteLinkTitle => Translate("InviteLinkTitle");
        public static string InviteLinkDesc => Translate("InviteLinkDesc");
        public static string ChooseInviteMethod => Translate("ChooseInviteMethod");
        public static string HeresYourInviteCode => Translate("HeresYourInviteCode");
        /// <summary>
        /// Describes expiry in words only; no expiry time, duration or check is held here.
        /// </summary>
        public static string InviteCodeExpirationDesc => Translate("InviteCodeExpirationDesc");
        public static string InviteCodeExpired => Translate("InviteCodeExpired");
        public static string InviteCodeExpiredDesc => Translate("InviteCodeExpiredDesc");
        public static string InviteCodeInstructions => Translate("InviteCodeInstructions");
        public static string HeresYourInviteLink => Translate("HeresYourInviteLink");
        public static string HeresYourAdminsInviteLink => Translate("HeresYourAdminsInviteLink");
        public static string InviteLinkInstructions => Translate("InviteLinkInstructions");
        public static string InviteLinkShareDesc => Translate("InviteLinkShareDesc");
        public static string InviteAppLinkDesc => Translate("InviteAppLinkDesc");
        public static string InviteAppLinkShareDesc => Translate("InviteAppLinkShareDesc");
        public static string Leave => Translate("Leave");
        /// <summary>
        /// Singular and plural unit words. Any number shown beside them is added by the caller.
        /// </summary>
        public static string Minute => Translate("Minute");
        public static string Minutes => Translate("Minutes");
        public static string RemoveMember => Translate("RemoveMember");
        public static string RemoveMemberPrompt => Translate("RemoveMemberPrompt");
        public static string InviteCode => Translate("InviteCode");
        public static string InviteAFriend => Translate("InviteAFriend");
        public static string EnterInviteCode => Translate("EnterInviteCode");
        public static string EnterInviteCodeDesc => Translate("EnterInviteCodeDesc");
        public static string ChatNameRequired => Translate("ChatNameRequired");
        public static string ChatNamePlaceholder => Translate("ChatNamePlaceholder");
        public static string ChatDescPlaceholder => Translate("ChatDescPlaceholder");
        public static string ChatMessagePlaceholder => Translate("ChatMessagePlaceholder");
        public static string YouveBeenAddedToChat => Translate("YouveBeenAddedToChat");
        public static string YouveBeenAddedToGroup => Translate("YouveBeenAddedToGroup");
        public static string InviteCodeInvalid => Translate("InviteCodeInvalid");
        public static string InviteCodeInvalidDesc => Translate("InviteCodeInvalidDesc");
        public static string InviteLinkInvalid => Translate("InviteLinkInvalid");
        public static string ChatInviteLinkInvalidDesc => Translate("ChatInviteLinkInvalidDesc");
        public static string GroupInviteLinkInvalidDesc => Translate("GroupInviteLinkInvalidDesc");
        public static string Message => Translate("Message");
        public static string NewMessagesAlert => Translate("NewMessagesAlert");

        public static string HolyHints => Translate("HolyHints");
        public static string HolyHintsDesc => Translate("HolyHintsDesc");
        public static string LearnHolyHints => Translate("LearnHolyHints");

        /// <summary>
        /// Singular and plural forms again, followed by intention prompts that are plain lookups.
        /// </summary>
        public static string Intention => Translate("Intention");
        public static string Intentions => Translate("Intentions");
        public static string IntentionsGetStarted => Translate("IntentionsGetStarted");
        public static string EnterIntention => Translate("EnterIntention");
        public static string AddIntention => Translate("AddIntention");
        public static string AddIntentionPrompt => Translate("AddIntentionPrompt");
        public static string AddPersonalIntentionPrompt => Translate("AddPersonalIntentionPrompt");
        public static string PrayerRequest => Translate("PrayerRequest");
        public static string ViewActivity => Translate("ViewActivity");
        public static string PrayerActivity => Translate("PrayerActivity");
        public static string Reactions => Translate("Reactions");
        public static string PrayWithSincerity => Translate("PrayWithSincerity");
        public static string SearchOrCreateIntention => Translate("SearchOrCreateIntention");
        public static string SelectPhoto => Translate("SelectPhoto");
        public static string PhotoFromGallery => Translate("PhotoFromGallery");
        public static string PhotoFromCamera => Translate("PhotoFromCamera");
        public static string MissingPermissions => Translate("MissingPermissions");
        public static string MissingPermissionsMessage => Translate("MissingPermissionsMessage");
        /// <summary>
        /// Labels for kinds of profile field. They are display text only and are not compared with
        /// any stored field type in this class.
        /// </summary>
        public static string ShortAnswer => Translate("ShortAnswer");
        public static string LongAnswer => Translate("LongAnswer");
        public static string MultipleChoice => Translate("MultipleChoice");
        public static string NameOfField => Translate("NameOfField");
        public static string Required => Translate("Required");
        /// <summary>
        /// Properties named True and False are legal because C# is case-sensitive. They are strings
        /// and have no connection to the keywords true and false.
        /// </summary>
        public static string True => Translate("True");
        public static string False => Translate("False");
        public static string ProfileFields => Translate("ProfileFields");
        public static string EditProfileFields => Translate("EditProfileFields");
        public static string GroupInfo => Translate("GroupInfo");
        public static string MultipleChoiceOptions => Translate("MultipleChoiceOptions");
        public static string IsRequired => Translate("IsRequired");
        public static string EditProfileField => Translate("EditProfileField");
        public static string CreateProfileField => Translate("CreateProfileField");
        public static string CurrentPosition => Translate("CurrentPosition");
        public static string MyProfile => Translate("MyProfile");
        public static string ViewProfile => Translate("ViewProfile");
        public static string AdvancedSearch => Translate("AdvancedSearch");
        public static string Warning => Translate("Warning");
        public static string NewRequiredFieldMessage => Translate("NewRequiredFieldMessage");
        public static string MissingFieldsMessage => Translate("MissingFieldsMessage");
        public static string MissingNameMessage => Translate("MissingNameMessage");
        public static string MissingMultChoiceOptions => Translate("MissingMultChoiceOptions");
        public static string MissingValidMultChoiceOptions => Translate("MissingValidMultChoiceOptions");
        public static string LeaveChatWarning => Translate("LeaveChatWarning");
        public static string TabsList => Translate("TabsList");
        public static string CreateTab => Translate("CreateTab");
        public static string EditTab => Translate("EditTab");
        public static string LeaveGroup => Translate("LeaveGroup");
        public static string LeaveGroupWarning => Translate("LeaveGroupWarning");
        public static string EditGroup => Translate("EditGroup");
        public static string CompleteProfile => Translate("CompleteProfile");
        public static string NoValidOptions => Translate("NoValidOptions");
        public static string TypeMissing => Translate("TypeMissing");
        public static string DirectMessage => Translate("DirectMessage");
        public static string ChangeAdminWarning => Translate("ChangeAdminWarning");
        public static string MakeAdmin => Translate("MakeAdmin");
        public static string RemoveAdmin => Translate("RemoveAdmin");
        public static string DeleteChatMessage => Translate("DeleteChatMessage");
        public static string FindAdminsMessage => Translate("FindAdminsMessage");
        public static string Comment => Translate("Comment");
        public static string Comments => Translate("Comments");
        public static string Content => Translate("Content");
        public static string MissingTitleMessage => Translate("MissingTitleMessage");
        public static string MissingContentMessage => Translate("MissingContentMessage");
        public static string MissingContentComment => Translate("MissingContentComment");
        /// <summary>
        /// Relative-time wording. Translate applies no formatting, so the elapsed time and any
        /// number that goes into the MinutesAgo or HoursAgo text is supplied by the caller.
        /// </summary>
        public static string JustNow => Translate("JustNow");
        public static string MinutesAgo => Translate("MinutesAgo");
        public static string HoursAgo => Translate("HoursAgo");
        /// <summary>
        /// These two read the keys "en" and "es", the same names Language passes to GetCultureInfo
        /// below, so each resource file needs entries named after those codes. They are strings,
        /// unlike the CultureInfo fields with the same names in Language.
        /// </summary>
        public static string English => Translate("en");
        public static string Spanish => Translate("es");
        public static string LaunchesWebpage => Translate("LaunchesWebpage");
        public static string EmptyUrlMessage => Translate("EmptyUrlMessage");
        public static string GroupName => Translate("GroupName");
        public static string GroupInfoDesc => Translate("GroupInfoDesc");
        public static string TabsListDesc => Translate("TabsListDesc");
        public static string ProfileFieldsDesc => Translate("ProfileFieldsDesc");
        public static string ProfileDesc => Translate("ProfileDesc");
        public static string NotifyAllDesc => Translate("NotifyAllDesc");
        public static string NotifySomeDesc => Translate("NotifySomeDesc");
        public static string AllowLink => Translate("AllowLink");
        public static string Challenge => Translate("Challenge");
        public static string Challenges => Translate("Challenges");
        public static string Optional => Translate("Optional");
        public static string Thumbnail => Translate("Thumbnail");
        public static string InfoPageTitle => Translate("InfoPageTitle");
        public static string InfoPageDesc => Translate("InfoPageDesc");
        public static string LocationSearch => Translate("LocationSearch");
        public static string CityMissingMessage => Translate("CityMissingMessage");
        public static string NoParishSelected => Translate("NoParishSelected");
        public static string NoParish => Translate("NoParish");
        public static string ParishesFoundMessage => Translate("ParishesFoundMessage");
        public static string NameMissingMessage => Translate("NameMissingMessage");
        public static string EnterCityPlaceholder => Translate("EnterCityPlaceholder");
        public static string NoParishesFound => Translate("NoParishesFound");
        public static string CovidNotice => Translate("CovidNotice");
        public static string NotYetAvailable => Translate("NotYetAvailable");
        /// <summary>
        /// Digits are part of the key and are looked up as written; nothing here parses them.
        /// </summary>
        public static string Romans825 => Translate("Romans825");
        public static string ImageBy => Translate("ImageBy");
        public static string TextBy => Translate("TextBy");
        public static string CoolSignOfTheCross => Translate("CoolSignOfTheCross");
        public static string SelectYourReflection => Translate("SelectYourReflection");
        public static string SelectYourReflectionWarning => Translate("SelectYourReflectionWarning");
        public static string SwipeToContinue => Translate("SwipeToContinue");
        public static string WalkWithOurLord => Translate("WalkWithOurLord");
        /// <summary>
        /// Plural and singular forms of one message. No count reaches this class, so choosing
        /// between them is the reader's task.
        /// </summary>
        public static string DaysSinceMyLastConfession => Translate("DaysSinceMyLastConfession");
        public static string DaySinceMyLastConfession => Translate("DaySinceMyLastConfession");
        public static string LearnMoreAboutConfession => Translate("LearnMoreAboutConfession");
        public static string ExaminationOfConscience => Translate("ExaminationOfConscience");
        public static string IJustConfessed => Translate("IJustConfessed");
        public static string PraiseGod => Translate("PraiseGod");
        public static string GiveThanks => Translate("GiveThanks");
        public static string SelectAnExamination => Translate("SelectAnExamination");
        public static string Help => Translate("Help");
        public static string MyNotes => Translate("MyNotes");
        public static string ItemsSelectedText => Translate("ItemsSelectedText");
        public static string ReturnToExaminations => Translate("ReturnToExaminations");
        public static string MySelections => Translate("MySelections");
        public static string ForgiveMeFather => Translate("ForgiveMeFather");
        public static string ItHasBeen => Translate("ItHasBeen");
        public static string NoneSelected => Translate("NoneSelected");
        public static string InTheConfessional => Translate("InTheConfessional");
        public static string ActOfContritionTitle => Translate("ActOfContritionTitle");
        public static string ActOfContritionPrayer => Translate("ActOfContritionPrayer");
        /// <summary>
        /// Step headings pair with Steps keys that hold the step text. This class does not split
        /// that text into separate steps.
        /// </summary>
        public static string BeforeConfession => Translate("BeforeConfession");
        public static string BeforeConfessionSteps => Translate("BeforeConfessionSteps");
        public static string DuringConfession => Translate("DuringConfession");
        public static string DuringConfessionSteps => Translate("DuringConfessionSteps");
        public static string AfterConfession => Translate("AfterConfession");
        public static string AfterConfessionSteps => Translate("AfterConfessionSteps");
        public static string AboutConfession => Translate("AboutConfession");
        public static string AboutConfessionText => Translate("AboutConfessionText");
        public static string NoNotes => Translate("NoNotes");
        public static string NotesDisclaimer => Translate("NotesDisclaimer");
        public static string ConfessNumber => Translate("ConfessNumber");
        public static string ConfessIntroTitle => Translate("ConfessIntroTitle");
        public static string ConfessIntro => Translate("ConfessIntro");
        /// <summary>
        /// Last localized property. Any key added in this form also needs an entry in the neutral
        /// resources, so that fallback from other cultures has a value to return instead of null.
        /// </summary>
        public static string Introduction => Translate("Introduction");

        /// <summary>
        /// Entry point for all properties: it adds App.CurrentLanguage and delegates. The language
        /// is read on each call, so a change to App.CurrentLanguage affects the very next property
        /// read.
        /// </summary>
        public static string Translate(string key)
        {
            return Translate(key, App.CurrentLanguage);
        }

        /// <summary>
        /// Lets a caller ask for a specific language by code, for example "es", whatever the app
        /// setting is. A null code falls back to App.CurrentLanguage.
        /// </summary>
        public static string Translate(string key, string explicitLang)
        {
            // The name becomes a CultureInfo here, outside the try in the last overload. A name
            // GetCultureInfo does not accept therefore throws to the caller instead of producing
            // an empty string.
            return Translate(Language.CultureInfoForLanguage(explicitLang ?? App.CurrentLanguage), key);
        }

        /// <summary>
        /// Final overload and the only one that touches Manager. GetString walks from ci to its
        /// parent cultures and finally to the neutral resources. With ci for "es-MX", an entry
        /// absent from both the es-MX and es resources still returns the neutral text.
        /// </summary>
        public static string Translate(CultureInfo ci, string key)
        {
            // A null key returns an empty string without touching Manager. Without this check,
            // GetString would throw ArgumentNullException, which the catch below would also turn
            // into an empty string, so the check only avoids that exception path.
            if (key == null)
            {
                return "";
            }

            // Any failure while creating the ResourceManager or reading resources becomes an empty
            // string, so UI text goes blank instead of the exception escaping. One such failure is
            // a MissingManifestResourceException when no usable resources exist. A key that is
            // simply absent does not throw: GetString returns null, and that null is what callers
            // receive.
            try
            {
                // The first call here triggers Manager's lazy creation. A null ci makes GetString
                // use the current thread's UI culture.
                return Manager.Value.GetString(key, ci);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Nested holder for CultureInfo values. Its fields are set once, in text order, when the
        /// class is initialized. Inside it, English and Spanish refer to its own CultureInfo
        /// fields, which shadow the string properties of the same names in i18n.
        /// </summary>
        public static class Language
        {
            /// <summary>
            /// Thin wrapper over CultureInfo.GetCultureInfo, which returns a cached read-only
            /// instance, so repeated calls with the same name do not build new objects. Null throws
            /// ArgumentNullException and an unaccepted name throws CultureNotFoundException;
            /// neither is caught here.
            /// </summary>
            public static CultureInfo CultureInfoForLanguage(string lang)
            {
                return CultureInfo.GetCultureInfo(lang);
            }

            /// <summary>
            /// Set at initialization and not readonly, so code may assign another value.
            /// SupportedLanguages keeps whichever instance this field held when the list was built.
            /// </summary>
            public static CultureInfo English = CultureInfoForLanguage("en");

            public static CultureInfo Spanish = CultureInfoForLanguage("es");

            /// <summary>
            /// Built from English and Spanish, which must stay above it: field initializers run in
            /// text order, and if the list came first it would hold two nulls. English sits at
            /// index 0 and Spanish at index 1.
            /// </summary>
            public static List<CultureInfo> SupportedLanguages = new List<CultureInfo>
            {
                English, Spanish
            };

            /// <summary>
            /// Read from App.CurrentLanguage once, when Language is initialized, and never updated,
            /// so it can differ from the language Translate(string) uses later. If
            /// App.CurrentLanguage is null or not accepted at that moment, this initializer throws
            /// and Language's type initialization fails. After that, every access to a field of
            /// Language throws TypeInitializationException.
            /// </summary>
            public static CultureInfo Current = CultureInfoForLanguage(App.CurrentLanguage);
        }
    }
}
