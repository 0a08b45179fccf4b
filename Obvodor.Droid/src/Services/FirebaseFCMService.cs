/*
 * Keeps the signed-in user's FCM token map in Firestore current and turns incoming notification
 * messages into local notifications. When a new token arrives and the Forms app is not running, it
 * initializes Firebase and waits for the auth listener's UserInit event before writing. Otherwise
 * it polls the shared App.State until an authenticated user id appears. UpdateTokenForUser marks
 * the new token true and the previously stored token false, then writes the whole map. Incoming
 * messages are dropped when the current user sent them or when they belong to the chat page
 * already open.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Obvodor.Droid.Utils;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Views.Chats;
using Firebase.Messaging;
using Mivitor.Xampfire.Firestore.Models;

namespace Obvodor.Droid.Services
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseFCMService : FirebaseMessagingService
    {
        private AuthStateManager AuthManager { get; set; }
        private string NewToken { get; set; }

        public override async void OnNewToken(string newToken)
        {
            base.OnNewToken(newToken);
            if (newToken == null) return;
            // The token is kept in a property because, without the running app, it is written
            // later by AuthManager_UserInit.
            NewToken = newToken;
            if (App.Instance == null)
            {
                FirebaseHelper.InitFirebase(this);
                AuthManager = new AuthStateManager();
                AuthManager.UserInit += AuthManager_UserInit;
                AuthManager.StartAuthListener(false);
            }
            else
            {
                // Polls every 25 ms with no limit until the app state holds a user with an id.
                while (App.State?.AuthUser?.Id == null)
                {
                    await Task.Delay(25);
                }
                await UpdateTokenForUser(App.State.AuthUser, newToken);
            }
        }

        private async void AuthManager_UserInit(object sender, UserArgs e)
        {
            // Unsubscribing first means only the first UserInit event writes the token.
            AuthManager.UserInit -= AuthManager_UserInit;
            await UpdateTokenForUser(e.User, NewToken);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            var messageNotif = message.GetNotification();
            if (messageNotif != null)
            {
                // chatIndex becomes the notification id and request code. Messages without a
                // parsable chatIndex all use 0 and so replace one another.
                var chatIndex = 0;
                if (message.Data.TryGetValue("userId", out var userId))
                {
                    // Notifications for messages this user sent are not shown on their own device.
                    if (userId == App.State.AuthUser?.Id)
                        return;
                }
                if (message.Data.TryGetValue("chatIndex", out var chatIndexString))
                {
                    if (int.TryParse(chatIndexString, out var parsed))
                        chatIndex = parsed;

                    if (message.Data.TryGetValue("chatId", out var chatId))
                    {
                        // The open-chat check runs only when the message also carries chatIndex.
                        if ((App.CurrentPage as ChatPage)?.ThisChat.Id == chatId)
                            return;
                    }
                }

                FirebaseHelper.PushLocalNotif(this, messageNotif.Title, messageNotif.Body, message.Data, chatIndex);
            }
        }

        private async Task UpdateTokenForUser(User user, string newToken)
        {
            // Example: new token "b" and stored last token "a" give the entries b = true and a =
            // false. Any other entries already in the map are written back unchanged.
            user.FcmTokens[newToken] = true;
            var lastToken = UserPrefs.LastFcmToken;
            if (!string.IsNullOrWhiteSpace(lastToken))
                user.FcmTokens[lastToken] = false;
            var success = false;
            // Retries with a pause between attempts and no limit until the write succeeds; the
            // token is saved locally only after success.
            while (!success)
            {
                try
                {
                    await user.GetDocumentRef<User>().UpdateAsync(new Dictionary<string, object>
                    {
                        { "fcmTokens", user.FcmTokens }
                    });
                    success = true;
                    // Recording the token only after a successful write keeps it available to be
                    // marked false on the next rotation.
                    UserPrefs.LastFcmToken = newToken;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to update new FcmToken: " + ex);
                    success = false;
                    await Task.Delay(TimeSpan.FromSeconds(5));
                }
            }
        }

        public override void OnDestroy()
        {
            // The listener exists only if OnNewToken started it while the app was not running.
            AuthManager?.StopAuthListener();
            base.OnDestroy();
        }
    }
}
