/*
 * Holds one signed-in person's record as stored in the Firestore "users" collection, with Json.NET
 * property names mapping each field and nested object to the stored document. Most methods change
 * fields in memory first and then save them, either by writing the whole document through
 * UpsertAsync or by updating a single field path. Following and unfollowing keep three things in
 * step: the group's follower document, the "preferences.following" map and the push-topic
 * subscriptions. Read counts, donation state and access checks are compared against app-wide state
 * reached through App.State and App.Instance.AuthManager.
 */
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models;
using Obvodor.Models.Bible;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Models.Pathways;
using Obvodor.Views.OnBoarding;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obvodor.Models
{
    /// <summary>
    /// Instances load from and save to the "users" collection; UpsertAsync and GetAsync both go
    /// through this collection.
    /// </summary>
    [Mivitor.Xampfire.Injections.Firebase.Firestore.Collection("users")]
    public class User : BaseModel, IUserStub
    {
        [JsonProperty("firstName") ]
        public string FirstName { get; set; }
        [JsonProperty("lastName") ]
        public string LastName { get; set; }
        [JsonProperty("email") ]
        public string Email { get; set; }
        [JsonProperty("phone") ]
        public string Phone { get; set; }
        [JsonProperty("invitedById") ]
        public string InvitedById { get; set; }
        [JsonProperty("dioceseId")]
        public string DioceseId { get; set; }
        [JsonProperty("dioceseGroupId")]
        public string DioceseGroupId { get; set; }
        [JsonProperty("thumbnail") ]
        public string Thumbnail { get; set; }
        [JsonProperty("image") ]
        public string Image { get; set; }
        [JsonIgnore]
        public StorageHelper.ImageReference ImageReference
        {
            // The full image falls back to the thumbnail when Image is null, so a record with only
            // a thumbnail still yields a usable full-size URL.
            get => new StorageHelper.ImageReference { ImageUrl = this.Image ?? this.Thumbnail, ThumbUrl = this.Thumbnail };
        }
        [JsonIgnore]
        public string FullName => $"{FirstName} {LastName}";
        /// <summary>
        /// Example: "Ana" and "Lopez" give "Ana L."; an empty or null last name gives just "Ana",
        /// which keeps LastName[0] from running on an empty string.
        /// </summary>
        [JsonIgnore]
        public string ShortName => string.IsNullOrEmpty(LastName) ? FirstName : $"{FirstName} {LastName[0]}.";


        /// <summary>
        /// Maps each interest key to a numeric weight; the Interests property below exposes only
        /// the keys.
        /// </summary>
        [JsonProperty("interests")]
        public Dictionary<string, double> InterestsHash { get; set; }

        Dictionary<string, int> chatReadCounts;
        [JsonProperty("chatReadCounts")]
        public Dictionary<string, int> ChatReadCounts
        {
            // Like the other lazily backed members, the getter passes the backing field by ref to
            // GetOrInit so the helper can assign it, while the setter stores whatever it is given,
            // including null.
            get => GetOrInit(ref this.chatReadCounts);
            set => this.chatReadCounts = value;
        }

        Dictionary<string, int> groupReadCounts;
        [JsonProperty("groupReadCounts")]
        public Dictionary<string, int> GroupPostReadCounts
        {
            get => GetOrInit(ref this.groupReadCounts);
            set => this.groupReadCounts = value;
        }

        Dictionary<string, int> groupMessageReadCounts;
        [JsonProperty("groupMessageReadCounts")]
        public Dictionary<string, int> GroupMessageReadCounts
        {
            get => GetOrInit(ref this.groupMessageReadCounts);
            set => this.groupMessageReadCounts = value;
        }

        /// <summary>
        /// Stored and serialized with the record; no method shown here reads or writes it.
        /// </summary>
        [JsonProperty("pendingChatId")]
        public string PendingChatId { get; set; }


        [JsonIgnore]
        public bool InboxHasUnread
        {
            get
            {
                // Items that are not Chat, and chats whose count is missing, add 0 to the sum.
                var totalMessages = App.Instance.AuthManager.ChatsViewModel?.Items?.Sum(c => (c as Chat)?.MessageCount ?? 0);
                var totalRead = ChatReadCounts.Values.Sum();
                // Chats count as unread when the messages across all listed chats outnumber the
                // read marks, for example 10 + 5 = 15 messages against 12 recorded gives true. If
                // ChatsViewModel or its Items is null, the lifted comparison against null is
                // false.
                var inboxChatUnread = App.Instance.AuthManager.ChatsViewModel?.Items?.Sum(c => (c as Chat)?.MessageCount ?? 0) > ChatReadCounts.Values.Sum();

                // The three post counts are added with lifted nullable arithmetic, so if any of
                // the three view models or models is null the total is null and groupUnread below
                // is false.
                var groupPosts = App.Instance.AuthManager.ObvodorViewModel?.Model?.PostCount + App.Instance.AuthManager.DioceseViewModel?.Model?.PostCount + App.Instance.AuthManager.ParishViewModel?.Model?.PostCount;
                // GroupPostReadCounts holds the post count captured by SetGroupPostReadCount, so
                // any posts added since then make the total exceed the sum.
                var groupUnread = groupPosts > GroupPostReadCounts.Values.Sum();

                return groupUnread || inboxChatUnread;
            }
        }

        /// <summary>
        /// Keys are device push tokens; LogoutAsync sets the current device's token to false
        /// instead of removing it.
        /// </summary>
        Dictionary<string, bool> fcmTokens;
        [JsonProperty("fcmTokens")]
        public Dictionary<string, bool> FcmTokens
        {
            get => GetOrInit(ref this.fcmTokens);
            set => this.fcmTokens = value;
        }


        Dictionary<string, bool> completedChallenges;
        [JsonProperty("completedChallenges")]
        public Dictionary<string, bool> CompletedChallenges
        {
            get => GetOrInit(ref this.completedChallenges);
            set => this.completedChallenges = value;
        }

        Dictionary<string, int> achievementsProgress;
        [JsonProperty("achievementsProgress")]
        public Dictionary<string, int> AchievementsProgress
        {
            get => GetOrInit(ref this.achievementsProgress);
            set => this.achievementsProgress = value;
        }

        [JsonProperty("currentActivity")]
        public string CurrentActivity { get; set; }

        /// <summary>
        /// Upper bound on RecentResources, enforced by AddRecentResource after each insert.
        /// </summary>
        public const int RecentResourceMax = 50;
        List<PrayResource> recentResources;
        [JsonProperty("recentResources")]
        public List<PrayResource> RecentResources { get => GetOrInit(ref this.recentResources); set => recentResources = value; }

        Donation donation;
        [JsonProperty("donation")]
        public Donation Donation
        {
            get => GetOrInit(ref this.donation);
            set => this.donation = value;
        }

        Donor donor;
        [JsonProperty("donor")]
        public Donor Donor
        {
            get => GetOrInit(ref this.donor);
            set => this.donor = value;
        }

        [JsonIgnore]
        public bool HasDonated
        {
            get
            {
                // Cost accrued since the donation was created: days elapsed, fractional part
                // included, times the configured daily cost per user.
                var costElapsed = (DateTime.Now - Donation.CreatedAt).TotalDays * App.State.Globals.DonorAsk.DailyUserCost;
                var amountPledged = Donation.Details?.Amount;

                // Example: 20 days at 0.5 per day is 10, below a pledge of 25, so true; after 50
                // days it reaches 25, which is not below 25, so false. A null Amount makes the
                // comparison false.
                return costElapsed < amountPledged;
            }
        }

        PreferencesObject prefsObj;
        [JsonProperty("preferences")]
        public PreferencesObject Preferences { get => GetOrInit(ref this.prefsObj); set => prefsObj = value; }

        FavoritesObject favoritesObj;
        [JsonProperty("favorites")]
        public FavoritesObject Favorites { get => GetOrInit(ref this.favoritesObj); set => favoritesObj = value; }

        PathwaysObject pathwaysObj;
        [JsonProperty("pathways")]
        public PathwaysObject Pathways { get => GetOrInit(ref this.pathwaysObj); set => pathwaysObj = value; }

        ProfileObject profileObj;
        [JsonProperty("profile")]
        public ProfileObject Profile { get => GetOrInit(ref this.profileObj); set => profileObj = value; }

        /// <summary>
        /// A fresh list built on each read, so adding to it does not change InterestsHash.
        /// </summary>
        [JsonIgnore]
        public List<string> Interests => InterestsHash.Keys.ToList();
        [JsonIgnore]
        public bool HasNameSet => !string.IsNullOrWhiteSpace(FirstName);
        /// <summary>
        /// Reads Profile, which goes through its lazy getter, and reports only whether a home
        /// location object is present.
        /// </summary>
        [JsonIgnore]
        public bool HasLocationSet => Profile.HomeLocation != null;
        [JsonIgnore]
        public string DisplayName => FullName;

        public class PreferencesObject
        {
            RosaryObject rosary;
            [JsonProperty("rosary")]
            public RosaryObject Rosary { get => GetOrInit(ref this.rosary); set => rosary = value; }

            StationsObject stations;
            [JsonProperty("stations")]
            public StationsObject Stations { get => GetOrInit(ref this.stations); set => stations = value; }

            LentfitObject lentfit;
            [JsonProperty("lentfit")]
            public LentfitObject Lentfit { get => GetOrInit(ref this.lentfit); set => lentfit = value; }

            Dictionary<string, FollowGroupObject> following;
            [JsonProperty("following")]
            public Dictionary<string, FollowGroupObject> Following { get => GetOrInit(ref this.following); set => following = value; }

            OnboardingObject onboarding;
            [JsonProperty("onboarding")]
            public OnboardingObject Onboarding { get => GetOrInit(ref this.onboarding); set => onboarding = value; }

            /// <summary>
            /// Unlike the other members, this one falls back to BibleVersion.Default on null and
            /// stores that value, so later reads return the same instance until it is set again.
            /// </summary>
            BibleVersion bibleVersion;
            [JsonProperty("bibleVersion")]
            public BibleVersion BibleVersion
            {
                get
                {
                    if (bibleVersion == null)
                    {
                        bibleVersion = BibleVersion.Default;
                    }
                    return bibleVersion;
                }
                set => bibleVersion = value;
            }

            /// <summary>
            /// The flags in these preference objects are read and written through BoolConverter.
            /// </summary>
            public class RosaryObject
            {
                [JsonProperty("seenInstructions") ]
                [JsonConverter(typeof(BoolConverter))]
                public bool SeenInstructions { get; set; }
                [JsonProperty("lastMystery") ]
                public int LastMystery { get; set; }
                [JsonProperty("lastPrayer") ]
                public int LastPrayer { get; set; }
                [JsonProperty("vibrateEnabled")]
                [JsonConverter(typeof(BoolConverter))]
                public bool VibrateEnabled { get; set; }
            }

            public class StationsObject
            {
                [JsonProperty("seenInstructions") ]
                [JsonConverter(typeof(BoolConverter))]
                public bool SeenInstructions { get; set; }
                [JsonProperty("imageSetId") ]
                public string ImageSetId { get; set; }
                [JsonProperty("reflectionSetId")]
                public string ReflectionSetId { get; set; }
            }

            public class LentfitObject
            {
                [JsonProperty("seenInstructions") ]
                [JsonConverter(typeof(BoolConverter))]
                public bool SeenInstructions { get; set; }
                [JsonProperty("goalId")]
                public string GoalId { get; set; }
            }

            public class OnboardingObject
            {
                [JsonProperty("seenInbox")]
                [JsonConverter(typeof(BoolConverter))]
                public bool SeenInbox { get; set; }
            }

            /// <summary>
            /// One entry per followed group in Following, keyed by group id; FollowAsync fills it,
            /// and UnfollowAsync reads Type to decide which collection holds the follower document.
            /// </summary>
            public class FollowGroupObject
            {
                [JsonProperty("groupName")]
                public string GroupName { get; set; }
                [JsonProperty("groupAddress") ]
                public string GroupAddress { get; set; }
                [JsonProperty("groupThumb") ]
                public string GroupThumb { get; set; }
                [JsonProperty("type") ]
                public string Type { get; set; }
                [JsonProperty("notifyEnabled")]
                [JsonConverter(typeof(BoolConverter))]
                public bool NotifyEnabled { get; set; }
                [JsonProperty("notifyChatEnabled")]
                [JsonConverter(typeof(BoolConverter))]
                public bool NotifyChatEnabled { get; set; }
            }
        }

        /// <summary>
        /// These three maps have no lazy initializer, so each one is null until it is set or
        /// deserialized.
        /// </summary>
        public class FavoritesObject
        {
            [JsonProperty("prayers") ]
            public Dictionary<string, string> Prayers { get; set; }
            [JsonProperty("events") ]
            public Dictionary<string, string> Events { get; set; }
            [JsonProperty("posts") ]
            public Dictionary<string, string> Posts { get; set; }
        }

        public class PathwaysObject
        {
            [JsonProperty("dioceseId")]
            public string DioceseId { get; set; }
            [JsonProperty("roles")]
            public Dictionary<string, string> Roles { get; set; }
        }

        public class ProfileObject
        {
            /// <summary>
            /// A plain int, so 0 means no birth year has been stored; UpdateFullProfile derives it
            /// from an age.
            /// </summary>
            [JsonProperty("birthYear")]
            public int BirthYear { get; set; }
            [JsonProperty("gender") ]
            public string Gender { get; set; }
            [JsonProperty("vocation") ]
            public string Vocation { get; set; }
            [JsonProperty("homeLocation") ]
            public HomeLocObject HomeLocation { get; set; }

            [JsonProperty("homeParishId") ]
            public string HomeParishId { get; set; }
            [JsonProperty("homeParishName") ]
            public string HomeParishName { get; set; }
            [JsonProperty("missingParishLocation") ]
            public string MissingParishLocation { get; set; }

            [JsonProperty("vocationDetails")]
            public string VocationDetails { get; set; }

            [JsonProperty("profession")]
            public string Profession { get; set; }

            [JsonProperty("children")]
            public int Children { get; set; }

            [JsonProperty("involvement")]
            public string Involvement { get; set; }

            [JsonProperty("applicationLanguage")]
            public string ApplicationLanguage { get; set; }

            public class HomeLocObject
            {
                [JsonProperty("city") ]
                public string City { get; set; }
                [JsonProperty("county") ]
                public string County { get; set; }
                [JsonProperty("state") ]
                public string State { get; set; }
                [JsonProperty("country") ]
                public string Country { get; set; }
            }
        }

        /// <summary>
        /// The account whose id equals Environment.ObvodorUid passes every check regardless of
        /// roles.
        /// </summary>
        public static bool HasAccess(string entityId, params string[] roles)
        {
            var accesses = App.State.UserPermissions?.Accesses;

            // Besides the special account, access needs loaded permissions, a non-blank entity id
            // with an entry, and a role listed in roles. Example: an entry with role "admin"
            // passes HasAccess(id, "admin", "editor"). Calling with no roles gives an empty array,
            // so only the special account passes.
            return (App.State.AuthUser.Id == Environment.ObvodorUid) || (accesses != null
                && !string.IsNullOrWhiteSpace(entityId)
                && accesses.ContainsKey(entityId)
                && roles.Contains(accesses[entityId].Role));
        }

        /// <summary>
        /// Explicit interface member that forwards IUserStub.Id to the inherited Id.
        /// </summary>
        string IUserStub.Id => Id;

        public async Task UpsertFromAuth()
        {
            // Copies identity fields from the current auth account onto this model and then saves
            // it without the overwrite flag.
            var profile = Firebase.Auth.CurrentUser;
            Id = profile.Uid;
            Phone = profile.PhoneNumber;
            Email = profile.Email;
            InvitedById = UserPrefs.InvitedById;
            Profile.ApplicationLanguage = App.CurrentLanguage;
            // When the auth account has no photo, fixed default image addresses fill both fields;
            // otherwise the single auth photo URL serves as both thumbnail and full image.
            if (string.IsNullOrWhiteSpace(profile.PhotoUrl))
            {
                Thumbnail = "https://images.example/images/user-thumb.png";
                Image = "https://images.example/images/user-thumb-lg.png";
            }
            else
            {
                Thumbnail = profile.PhotoUrl;
                Image = profile.PhotoUrl;
            }
            if (profile.DisplayName != null)
            {
                // The last space-separated word becomes the last name and the rest becomes the
                // first name; for example "Mary Ann Smith" gives "Mary Ann" and "Smith".
                var last = profile.DisplayName.Split(' ').Last();
                var first = profile.DisplayName.Replace(" " + last, "");
                FirstName = first;
                LastName = last;
            }

            await UpsertAsync();
        }

        public async Task UpdateInitialProfile(Views.Components.HomeSelectedEventArgs selectedArgs)
        {
            // The location is set before UpdateParishAndDiocese runs, so the single overwrite save
            // below writes the location, diocese and parish fields together.
            Profile.HomeLocation = selectedArgs.Location;

            Firebase.Analytics.SetAnalyticsUserProperty("language", App.CurrentLanguage);
            
            await UpdateParishAndDiocese(selectedArgs.Parish, selectedArgs.Diocese);
            await UpsertAsync(true);
        }

        public Task<bool> UpdateFullProfile(string firstName, string lastName, StorageHelper.ImageReference imageRef, string email, Group homeParish, User.ProfileObject.HomeLocObject homeLocation, int age, string gender, string vocation, string vocationDetails, string profession, string preferredLanguage, BibleVersion bibleVersion)
        {
            // The returned task finishes only through tcs: true after finishUpdate saves, false
            // when the email change fails or the popup is cancelled. Callers therefore await the
            // whole re-authentication flow, not only this method's synchronous part.
            var tcs = new TaskCompletionSource<bool>();
            // Applies every profile field and saves. It runs either at once or only after
            // re-authentication and a successful email change, so no field changes when that step
            // fails or is cancelled.
            async void finishUpdate()
            {
                FirstName = firstName;
                LastName = lastName;
                Image = imageRef.ImageUrl;
                Thumbnail = imageRef.ThumbUrl;
                // A null email leaves the stored email as it is.
                if (email != null)
                {
                    Email = email;
                }
                Profile.HomeLocation = homeLocation;
                Profile.Gender = gender;
                // Birth year is derived from age: age 30 gives the current year minus 30, so it
                // can be off by one around the birthday. No age chosen (-1) keeps the birth year.
                if (age >= 0)
                    Profile.BirthYear = DateTime.Now.Year - age;
                Profile.ApplicationLanguage = preferredLanguage;
                Firebase.Analytics.SetAnalyticsUserProperty("language", App.CurrentLanguage);
                Preferences.BibleVersion = bibleVersion;

                // Ages below Constants.Values.AdultAge clear vocation, vocation details and
                // profession instead of keeping the values passed in.
                if (age >= Constants.Values.AdultAge)
                {
                    Profile.Vocation = vocation;
                    Profile.VocationDetails = vocationDetails;
                    Profile.Profession = profession;
                }
                else
                {
                    Profile.Vocation = null;
                    Profile.VocationDetails = null;
                    Profile.Profession = null;
                }

                await UpdateParishAndDiocese(homeParish);

                // update profile after home parish so update happens for new diocese and parish
                if (!string.IsNullOrWhiteSpace(FirstName))
                {
                    await Firebase.Auth.UpdateProfile(FirstName + " " + LastName, imageRef.ThumbUrl);
                }

                // Overwrite save after the diocese and parish changes, so the whole updated record
                // replaces the stored document.
                await UpsertAsync(true);
                tcs.SetResult(true);
            }

            // Changing to a different email needs a fresh sign-in first, so the update waits for
            // the re-authentication popup; an unchanged or null email goes straight to
            // finishUpdate.
            if (email != null && email != Firebase.Auth.CurrentUser.Email)
            {
                var page = new ReauthenticatePage();
                page.Complete += async (sender, e) =>
                {
                    try
                    {
                        // UpdateEmail must succeed before finishUpdate runs; if it throws, the
                        // user sees the message, the result is false and no profile fields are
                        // changed.
                        await Firebase.Auth.UpdateEmail(email);
                        finishUpdate();
                    }
                    catch (Exception exc)
                    {
                        await App.Instance.MainPage.DisplayAlert(i18n.Error, exc.Message, i18n.Ok);
                        tcs.SetResult(false);
                    }
                    // Runs after both the success and failure paths, so the popup is closed either
                    // way.
                    await PopupNavigation.Instance.PopAsync();
                };
                // The popup closes itself on cancel.
                page.Cancel += (sender, e) =>
                {
                    tcs.SetResult(false);
                };
                // Not awaited; this method returns tcs.Task at once and the handlers above set its
                // result later.
                PopupNavigation.Instance.PushAsync(page);
            }
            else
            {
                finishUpdate();
            }
            return tcs.Task;
        }

        public async Task UpdateNameAndImage(string firstName, string lastName, StorageHelper.ImageReference imageRef)
        {
            FirstName = firstName;
            LastName = lastName;
            Image = imageRef.ImageUrl;
            Thumbnail = imageRef.ThumbUrl;

            // The auth profile update and the document save run at the same time because neither
            // depends on the other; the auth profile receives the thumbnail, not the full image.
            await Task.WhenAll(
                Firebase.Auth.UpdateProfile(this.FirstName + " " + this.LastName, imageRef.ThumbUrl),
                UpsertAsync()
            );
        }

        async Task UpdateParishAndDiocese(Group newParish, Diocese newDiocese = null)
        {
            // The target diocese comes from the explicit diocese, else the parish's diocese, else
            // the current one. Example: no diocese passed, parish in "d2", current "d1" means a
            // change; if the parish has no diocese either, the id stays the same and no diocese
            // work happens.
            var newDioceseId = newDiocese?.Id ?? newParish.DioceseId ?? this.DioceseId;
            if (DioceseId != newDioceseId)
            {
                // The previous diocese's primary group is unfollowed before the new one is looked
                // up; a missing previous diocese gives a null id, which UnfollowAsync ignores.
                var prevDiocese = await GetModelAsync<Diocese>(DioceseId);
                await UnfollowAsync(prevDiocese?.PrimaryGroupId);

                newDiocese = newDiocese ?? await GetModelAsync<Diocese>(newDioceseId);
                // If the new diocese cannot be loaded, DioceseId and DioceseGroupId keep their old
                // values.
                if (newDiocese != null)
                {
                    var dioceseGroup = await newDiocese.GetPrimaryGroupAsync();
                    await FollowAsync(dioceseGroup, true);

                    DioceseId = newDioceseId;
                    DioceseGroupId = dioceseGroup.Id;
                }
            }
            // Pathways.DioceseId is set only while it is empty, so later diocese changes leave it
            // as it is.
            if (Pathways.DioceseId == null)
            {
                Pathways.DioceseId = DioceseId;
            }
                
            // update recent firestore groups
            if (Profile.HomeParishId != newParish.Id)
            {
                await UnfollowAsync(Profile.HomeParishId);
                // A parish without an id is not followed; its Location.Address is stored in
                // MissingParishLocation below.
                if (newParish.Id != null)
                {
                    await FollowAsync(newParish, true, true);
                }
            }
            Profile.HomeParishId = newParish.Id;
            Profile.HomeParishName = newParish.Name;
            Profile.MissingParishLocation = newParish.Id == null ? newParish.Location.Address : null;
            // Called after the diocese and parish ids are settled so the listeners use the new
            // ids.
            App.Instance.AuthManager.RefreshPrimaryGroupListeners();
        }

        public async Task FollowAsync(Group group, bool notifyEnabled, bool notifyChatEnabled = false, string inviteId = null, string smallGroupChatId = null)
        {
            // A null group or blank id does nothing, so callers can pass lookups that may have
            // failed.
            if (string.IsNullOrWhiteSpace(group?.Id))
            {
                return;
            }
            try
            {
                // The follower document is keyed by the signed-in user's id and carries that
                // user's name and thumbnail, plus the invite and chat ids when given.
                var followerData = new Dictionary<string, object>{
                    { "username", App.State.AuthUser.FullName },
                    { "thumbnail", App.State.AuthUser.Thumbnail }
                };
                if (!string.IsNullOrWhiteSpace(inviteId))
                {
                    followerData.Add("inviteId", inviteId);
                }
                if (!string.IsNullOrWhiteSpace(smallGroupChatId))
                {
                    followerData.Add("chatId", smallGroupChatId);
                }
                // The local entry is written before the save because the update replaces the whole
                // "preferences.following" map with the in-memory one. Type records the group's
                // runtime class name, which UnfollowAsync checks against "Journey".
                this.Preferences.Following[group.Id] = new PreferencesObject.FollowGroupObject
                {
                    Type = group.GetType().Name,
                    GroupName = group.Name,
                    GroupAddress = group.Location?.Address,
                    GroupThumb = group.ImageUrl,
                    NotifyEnabled = notifyEnabled,
                    NotifyChatEnabled = notifyChatEnabled
                };
                // The follower document and the user's following map are written at the same time;
                // the push topics change only after both writes succeed.
                await Task.WhenAll(
                    group.GetDocumentRef<Group>().GetCollection<Follower>().AddAsync(App.State.AuthUser.Id, followerData),
                    GetDocumentRef<User>().UpdateAsync(new Dictionary<string, object>{
                        { "preferences.following", ToDictionary(Preferences.Following) } }));

                Firebase.Messaging.SetFcmTopicSubscription(Constants.PushTopics.GroupPosts(group.Id), notifyEnabled);
                Firebase.Messaging.SetFcmTopicSubscription(Constants.PushTopics.GroupMessages(group.Id), notifyChatEnabled);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        public async Task UnfollowAsync(string groupId)
        {
            if (string.IsNullOrWhiteSpace(groupId))
            {
                return;
            }
            try
            {
                // The journey check must run before Remove, since the Type stored in the entry is
                // lost once it is removed. A null path sends the lookup below to the default
                // collection.
                var journeysPath = Preferences.Following.TryGetValue(groupId, out var followed) && followed.Type == "Journey" ? GetCollectionName<Journey>() : null;
                Preferences.Following.Remove(groupId);
                var chatManager = App.Instance.AuthManager.ChatsViewModel;
                // Drops any chat-list item with the same id as the group, so a group's chat
                // disappears from the inbox when the group is unfollowed.
                var itemToRemove = chatManager.Items.FirstOrDefault(i => i.Id == groupId);
                chatManager.Items.Remove(itemToRemove);
                // The follower document is under journeys for a followed journey, else under groups.
                await Firebase.Firestore
                    .GetCollection<Group>(journeysPath)
                    .GetDocument(groupId)
                    .GetCollection<Follower>()
                    .GetDocument(App.State.AuthUser.Id)
                    .DeleteAsync();

                // Both topic subscriptions are turned off whatever the stored notify flags were.
                Firebase.Messaging.SetFcmTopicSubscription(Constants.PushTopics.GroupPosts(groupId), false);
                Firebase.Messaging.SetFcmTopicSubscription(Constants.PushTopics.GroupMessages(groupId), false);

                // Writes the reduced map, so the stored following list matches the in-memory one
                // after the removal.
                await GetDocumentRef<User>().UpdateAsync(new Dictionary<string, object>{
                    { "preferences.following", ToDictionary(Preferences.Following) }
                });
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            try
            {
                // A local copy is needed because AddAsync takes its model by ref, and this cannot
                // be passed by ref inside a class.
                var self = this;
                // The overwrite flag is passed through to AddAsync; methods that rebuild the whole
                // profile pass true, and the smaller updates use the default false.
                await Firebase.Firestore.GetCollection<User>().AddAsync(ref self, overwrite);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        public static async Task<User> GetAsync(string userId)
        {
            // Reads the document with the given id and converts its data to a User through
            // ModelFromData.
            var snap = await Firebase.Firestore.GetCollection<User>().GetDocument(userId).GetAsync();
            return snap.ModelFromData();
        }

        public async Task LoggedInAsync()
        {
            // A new donor is fetched only when the user has not donated and the current one
            // reports NeedsRefresh; the record is saved in every case.
            if (!HasDonated)
            {
                if (Donor.NeedsRefresh)
                {
                    Donor = await Obvodor.Models.Donor.GetNextAsync();
                }
            }
            await UpsertAsync();
        }

        public async Task<IQuerySnapshot<Pathways.Plan>> GetPlansAsync()
        {
            // Returns the plans whose userId field equals this user's id.
            return await Firebase.Firestore.GetCollection<Plan>()
                .Where("userId", "==", Id).QueryAsync();
        }

        public async Task SetPathwayRolesAsync(Dictionary<string, object> roles)
        {
            // Updates only the "pathways.roles" field path in the stored document; the in-memory
            // Pathways.Roles is left unchanged.
            await GetDocumentRef<User>().UpdateAsync(new Dictionary<string, object>
            {
                { "pathways.roles", roles }
            });
        }

        /// <summary>
        /// Stores the chat's current message count as its read mark, which InboxHasUnread compares
        /// with later counts. These setters are async void, so callers cannot await the save.
        /// </summary>
        public async void SetChatReadCount(Chat chat)
        {
            ChatReadCounts[chat.Id] = chat.MessageCount;
            await UpsertAsync();
        }

        public async void SetGroupPostReadCount(Group group)
        {
            // The post count recorded here is summed in InboxHasUnread, so reading a group clears
            // its share of the unread total.
            GroupPostReadCounts[group.Id] = group.PostCount;
            await UpsertAsync();
        }

        public async void SetGroupMessageReadCount(Group group)
        {
            // Records a separate read mark for group messages, kept apart from the post marks.
            GroupMessageReadCounts[group.Id] = group.MessageCount;
            await UpsertAsync();
        }

        public async void SetCurrentActivity(string activity)
        {
            // Skips the save when the activity has not changed.
            if (activity == CurrentActivity)
            {
                return;
            }
            CurrentActivity = activity;

            await UpsertAsync();
        }

        public async void AddRecentResource(PrayResource resource)
        {
            if (resource == null)
            {
                return;
            }
            // Resources are matched by Link, so opening one already in the list moves it to the
            // front instead of adding a copy.
            RecentResources.RemoveAll(r => r.Link == resource.Link);
            RecentResources.Insert(0, resource);

            // Example: with 50 items, adding a new link gives 51 and removes the single item at
            // index 50; re-adding an existing link keeps the count unchanged.
            if (RecentResources.Count > RecentResourceMax)
            {
                RecentResources.RemoveRange(RecentResourceMax, RecentResources.Count - RecentResourceMax);
            }
            await UpsertAsync();
        }

        public async Task LogoutAsync()
        {
            // The current device's token is marked false rather than removed, so the stored map
            // keeps a record of the token.
            var token = await Firebase.InstanceId.FcmToken();
            if (!string.IsNullOrWhiteSpace(token))
            {
                FcmTokens[token] = false;
            }
            try
            {
                // The save runs before SignOut, so the token change is written while the user is
                // still signed in.
                await UpsertAsync();
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
            Firebase.Auth.SignOut();
        }
    }
}
