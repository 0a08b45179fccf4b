/*
 * Firebase startup and local notification helpers for Android. InitFirebase checks that Google
 * Play Services is available before calling FirebaseApp.InitializeApp. Exceptions from that call
 * are only logged, so calling it again is harmless to the caller. PushLocalNotif builds a
 * notification whose tap opens MainActivity with the given data as intent extras. It picks a
 * channel from the keys in that data and posts the notification under the request code as its id.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Android.Media;
using Android.Net;
using Android.OS;
using AndroidX.Core.App;
using Obvodor.Droid;
using Firebase;
using Firebase.Messaging;
using Mivitor.Xampfire.Firestore.Models;

namespace Obvodor.Droid.Utils
{
    public static class FirebaseHelper
    {
        public static void InitFirebase(Context context)
        {
            // Without Play Services, Firebase is left uninitialized and the method returns
            // silently.
            if (!CheckPlayServicesAvailable(context)) return;
            try
            {
                FirebaseApp.InitializeApp(context);
            }
            catch
            {
                Console.WriteLine("Unable to Initialize Firebase - is it already init?");
            }
        }

        static bool CheckPlayServicesAvailable(Context context)
        {
            int resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
            if (resultCode != Android.Gms.Common.ConnectionResult.Success)
            {
                // A fix-up dialog can only be shown from an Activity. Services and receivers
                // passing their own context just get false.
                if (context is Activity activity && Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorDialog(activity, resultCode, 1).Show();

                return false;
            }

            return true;
        }

        public static void PushLocalNotif(Context context, string title, string content, IDictionary<string, string> extras, int requestCode)
        {
            var intent = new Intent(context, typeof(MainActivity));
            // NewTask is needed when starting an activity from a service or receiver context.
            // ClearTask makes the tap start a fresh MainActivity task.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            foreach (var extra in extras)
            {
                intent.PutExtra(extra.Key, extra.Value);
            }
            var defaultSoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            // With UpdateCurrent, a pending intent that already exists for the same request code
            // has its extras replaced by this intent's.
            var pendingIntent = PendingIntent.GetActivity(context, requestCode, intent, PendingIntentFlags.UpdateCurrent);
            // chatId selects the chats channel and goalId the reminders channel. When both keys
            // are present, chatId wins. The channel id given to the builder is the text of the
            // chosen string resource.
            var channelNameResId = Resource.String.NotificationChannel_General;
            if (extras.ContainsKey("chatId"))
            {
                channelNameResId = Resource.String.NotificationChannel_Chats;
            }
            else if (extras.ContainsKey("goalId"))
            {
                channelNameResId = Resource.String.NotificationChannels_Reminders;
            }
            var notification = new NotificationCompat.Builder(context, context.GetString(channelNameResId))
                .SetContentTitle(title)
                .SetContentText(content)
                .SetSmallIcon(Resource.Drawable.ic_note_add)
                .SetSound(defaultSoundUri)
                .SetColor(AndroidX.Core.Content.ContextCompat.GetColor(context, Resource.Color.app_primary_color))
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .Build();

            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            // Posting with an id already shown replaces that notification instead of adding
            // another.
            notificationManager.Notify(requestCode, notification);

        }
    }
}
