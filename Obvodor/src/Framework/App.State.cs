/*
 * Drives the signed-in session from Firebase Auth state changes. On login it reads the user's
 * Firestore record, or creates it if missing, and then attaches a snapshot listener to that
 * record. Each snapshot updates App.State.AuthUser. On the first snapshot after a login, it also
 * refreshes the FCM token and topic subscriptions and starts view models for globals, permissions,
 * goals, intentions, chats, counters and the group documents. Group document updates rebuild the
 * chat list's pinned items. On logout it stops every listener, detaches handlers, drops the view
 * models and resets app state, and all of this starts from StartAuthListener.
 */
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Obvodor.Framework;
using Obvodor.Injections;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Xamarin.Forms;

namespace Obvodor.Framework
{
    /// <summary>
    /// Public view models are created on the first user snapshot after a login and set back to null
    /// on logout, so readers must check them for null.
    /// </summary>
    public class AuthStateManager
    {
        /// <summary>
        /// Null until the auth listener reports a state, then true after a logged-in event and
        /// false after a logged-out event.
        /// </summary>
        public bool? IsAuthenticated { get; private set; } = null;

        public CollectionViewModel<Goal> GoalsViewModel { get; private set; }
        public CollectionViewModel<Chat> ChatsViewModel { get; private set; }
        public CollectionViewModel<Counter> CountersViewModel { get; private set; }
        public DocumentViewModel<Globals> GlobalsViewModel { get; private set; }
        public DocumentViewModel<Permission> PermissionsViewModel { get; private set; }
        public CollectionViewModel<Intention> IntentionsViewModel { get; private set; }
        public DocumentViewModel<Group> ParishViewModel { get; private set; }
        public DocumentViewModel<Group> DioceseViewModel { get; private set; }
        public DocumentViewModel<Group> ObvodorViewModel { get; private set; }

        /// <summary>
        /// Removal delegates returned by the add-listener calls; invoking one detaches that
        /// listener, and null means none is attached.
        /// </summary>
        private System.Action RemoveAuthStateChangedListener;
        private System.Action RemoveCurrentUserListener;

        public event System.EventHandler GoalsChange;
        public event System.EventHandler<UserArgs> UserInit;
        public event System.EventHandler<UserArgs> UserUpdated;
        public event System.EventHandler Logout;

        /// <summary>
        /// Set on each login and cleared once OnUserChange has handled it, so the FCM and
        /// view-model setup runs once per login rather than on every record change.
        /// </summary>
        private bool ShouldRefreshUser { get; set; }
        /// <summary>
        /// Stored from StartAuthListener; when false, OnUserChange refreshes the user and FCM data
        /// but creates no view models.
        /// </summary>
        private bool ListenToRelevantUserData { get; set; }

        public void StartAuthListener(bool listenToRelevantUserData = true)
        {
            // A second call is ignored while the listener is attached, which also keeps the first
            // call's listenToRelevantUserData value.
            if (RemoveAuthStateChangedListener != null)
                return; // already started
            ListenToRelevantUserData = listenToRelevantUserData;
            System.Console.WriteLine("Starting auth listener...");
            RemoveAuthStateChangedListener = Google.Firebase.Auth.AddAuthStateChangedListener(async (args) =>
            {
                if (args.State == Mivitor.Xampfire.Injections.Firebase.LoginState.LoggedIn)
                {
                    System.Console.WriteLine("Auth listener detected state LOGGED IN. Retrieving user record...");
                    Analytics.TrackEvent("login");
                    IsAuthenticated = true;
                    // Set before the record is read so that the first snapshot from the user
                    // listener below runs the one-time setup.
                    ShouldRefreshUser = true;
                    // Get the authenticated user's record.
                    IDocumentSnapshot<User> userSnap = null;
                    // If the read fails, the error is shown, the user is signed out and no user
                    // listener is started.
                    try
                    {
                        userSnap = await Google.Firebase.Firestore
                       .GetCollection<User>()
                       .GetDocument(Google.Firebase.Auth.CurrentUser.Uid)
                       .GetAsync();
                    }
                    catch (System.Exception e)
                    {
                        System.Console.WriteLine(e);
                        await App.Instance.MainPage.DisplayAlert(i18n.Error, i18n.AuthError + "\n\n" + e.Message, i18n.Ok);
                        Google.Firebase.Auth.SignOut();
                        return;
                    }
                    // A missing record is created from the auth account, reusing an AuthUser left
                    // by SignupUserInfo so that the names given at sign-up are kept.
                    if (!userSnap.Exists)
                    {
                        // User does not exist yet in database. Create new user and continue.
                        System.Console.WriteLine("Auth user record does not exist. Creating new user...");
                        if (App.State.AuthUser == null)
                            App.State.AuthUser = new User();
                        await App.State.AuthUser.UpsertFromAuth();
                        Analytics.TrackEvent("sign_up");
                        System.Console.WriteLine("Auth user record created!");
                    }
                    // The guard keeps a single snapshot listener on the user document; a repeated
                    // logged-in event reuses it.
                    if (RemoveCurrentUserListener == null)
                    {
                        System.Console.WriteLine("Starting user record listener...");
                        RemoveCurrentUserListener = Google.Firebase.Firestore
                            .GetCollection<User>()
                            .GetDocument(Google.Firebase.Auth.CurrentUser.Uid)
                            .AddSnapshotListener(OnUserChange, System.Console.WriteLine);
                    }
                }
                else
                {
                    System.Console.WriteLine("Auth listener detected state LOGGED OUT");
                    // Order matters: listeners are removed before ClearState nulls the view
                    // models, and Logout fires only after state is reset. This also removes the
                    // auth listener itself, so StartAuthListener must be called again to see the
                    // next login.
                    StopAuthListener();
                    ClearState();
                    IsAuthenticated = false;
                    Logout?.Invoke(this, new System.EventArgs());
                }
            });
        }
        /// <summary>
        /// Runs for every snapshot of the user's record. Snapshots that yield no model are ignored.
        /// Otherwise AuthUser is replaced and UserUpdated is raised each time, while the rest runs
        /// only when ShouldRefreshUser is set.
        /// </summary>
        private async void OnUserChange(IDocumentSnapshot<User> userSnap)
        {
            System.Console.WriteLine("Change detected on user listener");
            var user = userSnap.ModelFromData();
            if (user == null) return;
            App.State.AuthUser = user;
            UserUpdated?.Invoke(this, new UserArgs { User = user });
            if (ShouldRefreshUser)
            {
                // Update this CurrentDevice's FCM Token on the User record. This only happens once per app open or refresh so it's a rad way to automatically track which push tokens belong to a user.
                var newToken = await Google.Firebase.InstanceId.FcmToken();
                // Blank tokens are skipped. FcmTokens is keyed by token, so storing the same token
                // again leaves one entry. The change is made on the in-memory user object.
                if (!string.IsNullOrWhiteSpace(newToken)) user.FcmTokens[newToken] = true;

                // Listen to topic subscriptions and update FCM to cross-reference FirestoreUser's topic subscriptions with FCM ones
                SubscribeToFcm();

                //Whether we should listen to the rest of this user's relevant data.
                if (ListenToRelevantUserData)
                {
                    //Listen to Globals
                    if (GlobalsViewModel == null)
                    {
                        // Globals come from a single document with id "values", and each update is
                        // copied into App.State.Globals.
                        GlobalsViewModel = new DocumentViewModel<Globals>(Google.Firebase.Firestore, "values");
                        GlobalsViewModel.Updated += GlobalsViewModel_Updated;
                    }
                    GlobalsViewModel.StartListening();
                    // UserAndGlobalsReady removes itself after its first run, so UserInit fires
                    // once, on the first globals update after the user is known.
                    GlobalsViewModel.Updated += UserAndGlobalsReady;

                    //Listen to Permissions
                    if (PermissionsViewModel == null)
                    {
                        // The permissions document uses the user's id, and its raw snapshot data
                        // is turned into App.State.UserPermissions on each update.
                        PermissionsViewModel = new DocumentViewModel<Permission>(Google.Firebase.Firestore, user.Id);
                        PermissionsViewModel.SnapshotUpdated += PermissionsViewModel_SnapshotUpdated;
                    }

                    //Listen to Goals
                    if (GoalsViewModel == null)
                    {
                        GoalsViewModel = new CollectionViewModel<Goal>(Google.Firebase.Firestore)
                        {
                            Limit = 100
                        };
                        GoalsViewModel.Updated += GoalsViewModel_Updated;
                    }
                    // Set on every refresh, not only at creation, so a reused view model follows
                    // the current user's subcollection.
                    GoalsViewModel.ExplicitPath = user.GetSubcollectionRef<Goal>().GetPath(); //Needed for goals, as they are not living in a root collection.


                    //Listen to Intentions
                    if (IntentionsViewModel == null)
                        IntentionsViewModel = new CollectionViewModel<Intention>(
                            Google.Firebase.Firestore,
                            new WhereClause("userId", "==", user.Id))
                        {
                            OrderBy = nameof(Intention.CreatedAt),
                            OrderByDescending = true
                        };
                    if (ChatsViewModel == null)
                    {
                        var chatsWhereClause = new List<WhereClause>
                        {
                            new WhereClause("memberIndex." + user.Id, "==", true)
                        };
                        // For the account whose id equals Environment.ObvodorUid, chats are
                        // further restricted to those with replies; both clauses must match.
                        if (user.Id == Environment.ObvodorUid)
                        {
                            chatsWhereClause.Add(new WhereClause("hasReplies", "==", true));
                        }
                        //Listen to Chats
                        ChatsViewModel = new CollectionViewModel<Chat>(Google.Firebase.Firestore, chatsWhereClause.ToArray())
                        {
                            OrderBy = nameof(Chat.UpdatedAt),
                            OrderByDescending = true,
                            SortLocally = true,
                            SortOnDocumentUpdated = true
                        };
                    }
                    //Listen to Counters
                    if (CountersViewModel == null)
                    {
                        CountersViewModel = new CollectionViewModel<Counter>(Google.Firebase.Firestore);
                        CountersViewModel.Updated += CountersViewModel_Updated;
                    }

                    //Listen to CRUD for Goals, Intentions, Permissions, Counters and Chats.
                    GoalsViewModel.StartListening();
                    IntentionsViewModel.StartListening();
                    PermissionsViewModel.StartListening();
                    CountersViewModel.StartListening();
                    ChatsViewModel.StartListening();

                    // Called after the chats view model exists, because group updates pin items
                    // into it.
                    RefreshPrimaryGroupListeners();
                }
                ShouldRefreshUser = false;
            }
        }

        private void CountersViewModel_Updated(object sender, CollectionViewModel<Counter>.QueryUpdatedArgs e)
        {
            // Recomputed in full on each query update as the sum of Count over every counter
            // document; counters of 3 and 5 give 8.
            App.State.LiveUserCount = CountersViewModel.Items.Sum(f => (f as Counter).Count);
        }

        private void PermissionsViewModel_SnapshotUpdated(object sender, DocumentViewModel<Permission>.SnapshotUpdatedArgs e)
        {
            App.State.UserPermissions = new UserPermissions((Dictionary<string, object>)e.Snapshot.Data);
        }

        private void GoalsViewModel_Updated(object sender, CollectionViewModel<Goal>.QueryUpdatedArgs e)
        {
            // Every loaded goal refreshes its system notification on any change to the query, not
            // only the goals that changed.
            foreach (var goal in GoalsViewModel.Items)
                (goal as Goal)?.RefreshSystemNotification();
        }

        private void GlobalsViewModel_Updated(object sender, DocumentViewModel<Globals>.ModelUpdatedArgs e)
        {
            App.State.Globals = e.Model;
        }

        /// <summary>
        /// Creates the group view models on first use, and otherwise points the parish and diocese
        /// view models at the current ids, then starts listening. The obvodor group is always
        /// listened to. Parish and diocese are listened to only when the user has a location set
        /// and the id is not blank. Requires App.State.AuthUser to be set.
        /// </summary>
        public void RefreshPrimaryGroupListeners()
        {
            //Listen to Obvodor
            if (ObvodorViewModel == null)
            {
                ObvodorViewModel = new DocumentViewModel<Group>(Google.Firebase.Firestore, "obvodor");
                ObvodorViewModel.Updated += UpdateGroupsInChatsViewModel;
            }
            if (App.State.AuthUser.HasLocationSet)
            {
                var parishId = App.State.AuthUser.Profile.HomeParishId;
                var dioceseId = App.State.AuthUser.DioceseGroupId;
                //Listen to Parish
                if (!string.IsNullOrWhiteSpace(parishId))
                {
                    if (ParishViewModel == null)
                    {
                        ParishViewModel = new DocumentViewModel<Group>(Google.Firebase.Firestore, parishId);
                        ParishViewModel.Updated += UpdateGroupsInChatsViewModel;
                    }
                    else
                    {
                        ParishViewModel.DocumentId = parishId;
                    }
                }

                //Listen to Diocese
                if (!string.IsNullOrWhiteSpace(dioceseId))
                {
                    if (DioceseViewModel == null)
                    {
                        DioceseViewModel = new DocumentViewModel<Group>(Google.Firebase.Firestore, dioceseId);
                        DioceseViewModel.Updated += UpdateGroupsInChatsViewModel;
                    }
                    else
                    {
                        DioceseViewModel.DocumentId = dioceseId;
                    }
                }
            }
            //listen to CRUD event changes...
            ObvodorViewModel.StartListening();
            // Null-conditional because the parish and diocese view models exist only once a
            // non-blank id has been seen; an existing one keeps its old id if the new id is blank.
            ParishViewModel?.StartListening();
            DioceseViewModel?.StartListening();
        }
        /// <summary>
        /// Rebuilds the pinned chats from scratch whenever any group document updates. It clears
        /// them, pins obvodor, diocese and parish in that order, then pins followed groups. Does
        /// nothing until the chats view model exists.
        /// </summary>
        private void UpdateGroupsInChatsViewModel(object sender, System.EventArgs e)
        {
            //If loading details, preload all official group chats and followings chats
            if (ChatsViewModel == null)
                return;
            ChatsViewModel.RemoveAllPinnedItems();
            //Add Obvodor, Official Group and Following Chats...
            if (ObvodorViewModel?.Model != null)
                ChatsViewModel.SetPinnedItem(ObvodorViewModel.Model);
            if (DioceseViewModel?.Model != null)
                ChatsViewModel.SetPinnedItem(DioceseViewModel.Model);
            if (ParishViewModel?.Model != null)
                ChatsViewModel.SetPinnedItem(ParishViewModel.Model);

            // Followed entries become lightweight objects holding only id, name and thumbnail.
            // Entries typed Journey become Journey instances, and GroupComparer drops duplicates.
            var allGroups = App.State.AuthUser.Preferences.Following.Select((kv) =>
            {
                if (kv.Value.Type == "Journey")
                {
                    var journey = new Journey
                    {
                        Name = kv.Value.GroupName
                    };
                    journey.Profile = new GroupProfile
                    {
                        ThumbnailUrl = kv.Value.GroupThumb
                    };
                    journey.SetId<Journey>(kv.Key);
                    return (Group)journey;
                }
                var group = new Group
                {
                    Name = kv.Value.GroupName
                };
                group.Profile = new GroupProfile
                {
                    ThumbnailUrl = kv.Value.GroupThumb
                };
                group.SetId<Group>(kv.Key);
                return group;
            }).Distinct(new GroupComparer()).ToList();

            // Groups already pinned above from their own documents are left out of the followed
            // list, so each one appears once.
            var excludeIds = new[] { App.State.AuthUser.Profile.HomeParishId, App.State.AuthUser.DioceseGroupId, "obvodor" };
            allGroups = allGroups.Where(g => !excludeIds.Contains(g.Id)).ToList();

            foreach (var followGroup in allGroups)
                ChatsViewModel.SetPinnedItem(followGroup);
        }

        /// <summary>
        /// Raises UserInit with the current AuthUser, unsubscribes itself so it cannot run again
        /// for this subscription, then awaits LoggedInAsync on that user.
        /// </summary>
        private async void UserAndGlobalsReady(object sender, DocumentViewModel<Globals>.ModelUpdatedArgs e)
        {
            UserInit?.Invoke(this, new UserArgs { User = App.State.AuthUser });
            GlobalsViewModel.Updated -= UserAndGlobalsReady;
            await App.State.AuthUser.LoggedInAsync();
        }

        /// <summary>
        /// Only has an effect before the User record exists; the names of the last try are picked
        /// up when the record is first created on login.
        /// </summary>
        public void SignupUserInfo(string firstName, string lastName)
        {
            if (App.State.AuthUser == null || App.State.AuthUser.IsNew)
                App.State.AuthUser = new User { FirstName = firstName, LastName = lastName };
        }

        /// <summary>
        /// Removes the auth listener first, then the user listener, and stops every view model. The
        /// view models and their handlers are kept until ClearState.
        /// </summary>
        public void StopAuthListener()
        {
            RemoveAuthStateChangedListener?.Invoke();
            RemoveAuthStateChangedListener = null;
            StopUserListener();
        }
        private void StopUserListener()
        {
            RemoveCurrentUserListener?.Invoke();
            RemoveCurrentUserListener = null;
            GoalsViewModel?.StopListening();
            IntentionsViewModel?.StopListening();
            PermissionsViewModel?.StopListening();
            CountersViewModel?.StopListening();
            ChatsViewModel?.StopListening();
            GlobalsViewModel?.StopListening();
            ObvodorViewModel?.StopListening();
            DioceseViewModel?.StopListening();
            ParishViewModel?.StopListening();
        }

        /// <summary>
        /// Runs after the listeners are stopped. FCM topics are dropped while AuthUser still
        /// exists, and reminders are cancelled for each loaded goal. Handlers added at creation are
        /// detached before each view model is dropped, and only then is the app state reset.
        /// </summary>
        private void ClearState()
        {
            UnsubscribeFromFcm();
            //unsubscribe events
            if (GoalsViewModel != null)
            {
                foreach (var goal in GoalsViewModel.Items)
                {
                    if (goal is Goal g)
                        DependencyService.Get<INotifScheduler>().CancelGoalReminder(g);
                }
                GoalsViewModel.Updated -= GoalsViewModel_Updated;
                GoalsViewModel = null;
            }
            IntentionsViewModel = null;
            if (PermissionsViewModel != null)
            {
                PermissionsViewModel.SnapshotUpdated -= PermissionsViewModel_SnapshotUpdated;
                PermissionsViewModel = null;
            }
            if (CountersViewModel != null)
            {
                CountersViewModel.Updated -= CountersViewModel_Updated;
                CountersViewModel = null;
            }
            ChatsViewModel = null;
            if (GlobalsViewModel != null)
            {
                GlobalsViewModel.Updated -= GlobalsViewModel_Updated;
                GlobalsViewModel = null;
            }

            if (ObvodorViewModel != null)
            {
                ObvodorViewModel.Updated -= UpdateGroupsInChatsViewModel;
                ObvodorViewModel = null;
            }

            if (DioceseViewModel != null)
            {
                DioceseViewModel.Updated -= UpdateGroupsInChatsViewModel;
                DioceseViewModel = null;
            }

            if (ParishViewModel != null)
            {
                ParishViewModel.Updated -= UpdateGroupsInChatsViewModel;
                ParishViewModel = null;
            }

            App.Instance.ResetState();
        }


        // Subscribe to all necessary FCM topics based on user follows
        private async void SubscribeToFcm()
        {
            // Every user is made to follow the obvodor group before topics are set, and the follow
            // call is awaited before the loop reads Following.
            if (!App.State.AuthUser.Preferences.Following.ContainsKey("obvodor"))
            {
                await App.State.AuthUser.FollowAsync(new Group { Id = "obvodor", Name = "Obvodor Announcements" }, true);
            }

            foreach (var kv in App.State.AuthUser.Preferences.Following)
            {
                // Posts and messages topics are subscribed separately, each only when its flag is
                // on; nothing here unsubscribes a topic whose flag is off.
                if (kv.Value.NotifyEnabled)
                    Google.Firebase.Messaging.SetFcmTopicSubscription(
                        Constants.PushTopics.GroupPosts(kv.Key), true);
                if (kv.Value.NotifyChatEnabled)
                    Google.Firebase.Messaging.SetFcmTopicSubscription(
                        Constants.PushTopics.GroupMessages(kv.Key), true);
            }
        }
        // Unsubscribe from all topics for this user (when logged out)
        private void UnsubscribeFromFcm()
        {
            // Null-conditional reads let logout run even when no user or preferences were loaded.
            var following = App.State.AuthUser?.Preferences?.Following;
            if (following == null)
                return;
            foreach (var kv in following)
            {
                // The obvodor topics stay subscribed after logout. Every other followed group
                // loses both its posts and messages topics, whatever its flags.
                if (kv.Key != "obvodor")
                {
                    Google.Firebase.Messaging.SetFcmTopicSubscription(
                            Constants.PushTopics.GroupPosts(kv.Key), false);
                    Google.Firebase.Messaging.SetFcmTopicSubscription(
                        Constants.PushTopics.GroupMessages(kv.Key), false);
                }
            }
        }
    }
}
