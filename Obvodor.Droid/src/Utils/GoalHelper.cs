/*
 * Schedules and delivers goal reminder alarms. SetReminder works out the next reminder time after
 * now from the goal's recurrence type. It then cancels any earlier alarm under the goal's Index
 * and sets an exact wake-up alarm whose intent carries the goal as JSON. AlarmReceiver handles
 * that alarm by posting a notification and calling SetReminder again for the following occurrence.
 * After a device boot, it reloads the signed-in user's goals from Firestore and schedules each
 * one. Goal.Index is the shared key: it serves as the alarm's request code and as the notification
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Obvodor.Models;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;

namespace Obvodor.Droid.Utils
{
    public static class GoalScheduler
    {
        public static void SetReminder(Context context, Goal goal, bool isReschedule = false)
        {
            var now = DateTime.Now;
     
            // Every case starts from today at the reminder hour and minute, with seconds set to
            // zero.
            var dateTime = new DateTime(now.Year, now.Month, now.Day, goal.RemindHour, goal.RemindMinute, 0);
            
            switch (goal.RecurType)
            {
                case "Daily":
                    // Example: now 14:30 with a 09:00 reminder moves the date to tomorrow at
                    // 09:00.
                    if (dateTime < now)
                        dateTime = dateTime.AddDays(1);
                    break;
                case "Weekly":
                    // RecurData is read as a DayOfWeek, where 0 is Sunday. Values above 6 fall
                    // back to Sunday.
                    var targetDay = (DayOfWeek)goal.RecurData;
                    if ((int)targetDay > 6)
                    {
                        targetDay = DayOfWeek.Sunday;
                    }
                    // The loop moves at least past now and onto the target day. If today is the
                    // target day but its time has passed, the result is a week later.
                    while (dateTime <= now || dateTime.DayOfWeek != targetDay)
                    {
                        dateTime = dateTime.AddDays(1);
                    }
                    break;
                case "MonthlyByDay":
                    dateTime = MonthlyByDay(goal, dateTime);
                    // After moving one month, the day is computed again so clamping uses the new
                    // month's length. Example: day 31 gives Feb 28 or 29 in February and Mar 31 in
                    // March.
                    if (dateTime < now)
                    {
                        dateTime = dateTime.AddMonths(1);
                        dateTime = MonthlyByDay(goal, dateTime);
                    }
                    break;
                case "MonthlyByWeek":
                    // RecurData is the occurrence within the month (1 to 4, or above 4 for the
                    // last) and RecurSubdata the day-of-week number.
                    dateTime = MonthlyByWeek(goal, dateTime);
                    if (dateTime < now)
                    {
                        dateTime = dateTime.AddMonths(1);
                        dateTime = MonthlyByWeek(goal, dateTime);
                    }
                    break;
                case "Yearly":
                    // For yearly goals, RecurData is the month and RecurSubdata the day of the
                    // month.
                    dateTime = new DateTime(dateTime.Year, goal.RecurData, goal.RecurSubdata, goal.RemindHour, goal.RemindMinute, 0);
                    if (dateTime < now)
                    {
                        dateTime = dateTime.AddYears(1);
                    }
                    break;
            }
            // An unrecognised RecurType keeps today's time. If that time has passed, nothing is
            // scheduled, and since this returns before CancelReminder, any earlier alarm stays in
            // place.
            if (dateTime <= DateTime.Now) return;

            // Clears the previous alarm for this Index so a goal never holds two.
            CancelReminder(context, goal);

            var intent = new Intent(context, typeof(AlarmReceiver));
            var goalData = JsonConvert.SerializeObject(goal);
            intent.PutExtra("goalId", goal.Id);
            intent.PutExtra("goalData", goalData);

            // Request code goal.Index gives each goal its own alarm slot. Goals sharing an Index
            // replace each other's alarm.
            var pendingIntent = PendingIntent.GetBroadcast(context, goal.Index, intent, PendingIntentFlags.UpdateCurrent);            
            var dt = Java.Util.Calendar.Instance;
            dt.Set(Java.Util.CalendarField.Year, dateTime.Year);
            // Java Calendar months start at zero, hence the -1. Calendar.Instance uses the default
            // time zone, as DateTime.Now does.
            dt.Set(Java.Util.CalendarField.Month, dateTime.Month - 1);
            dt.Set(Java.Util.CalendarField.DayOfMonth, dateTime.Day);
            dt.Set(Java.Util.CalendarField.HourOfDay, dateTime.Hour);
            dt.Set(Java.Util.CalendarField.Minute, dateTime.Minute);
            dt.Set(Java.Util.CalendarField.Second, 0);


            var alarmManager = (AlarmManager)context.GetSystemService("alarm");
            // RtcWakeup fires at wall-clock time and wakes the device if it is asleep.
            alarmManager.SetExact(AlarmType.RtcWakeup, dt.TimeInMillis, pendingIntent);
        }

        public static void CancelReminder(Context context, Goal goal)
        {
            // Intent matching ignores extras. This bare intent, with the same request code,
            // therefore finds the alarm set by SetReminder.
            var intent = new Intent(context, typeof(AlarmReceiver));
            var pendingIntent = PendingIntent.GetBroadcast(context, goal.Index, intent, PendingIntentFlags.UpdateCurrent);

            var alarmManager = (AlarmManager)context.GetSystemService("alarm");
            alarmManager.Cancel(pendingIntent);
            // Cancelling the pending intent as well removes it from the system, not just from the
            // alarm manager.
            pendingIntent.Cancel();
        }

        public static void NotifyAndReschedule(Context context, Goal goal)
        {
            // The goalId extra routes the notification to the reminders channel. goal.Index serves
            // as both notification id and request code.
            FirebaseHelper.PushLocalNotif(context, goal.Title, goal.Content ?? "",
                new Dictionary<string, string>
                {
                    { "goalId", goal.Id }
                }, goal.Index);
            // When this runs at the alarm time, now is already at or just past that time. The next
            // calculation therefore lands on the following occurrence.
            SetReminder(context, goal, isReschedule: true);
        }

        private static DateTime MonthlyByDay(Goal goal, DateTime date)
        {
            var targetDay = goal.RecurData;
            var daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);
            if (targetDay > daysInMonth) targetDay = daysInMonth;
            return new DateTime(date.Year, date.Month, targetDay, goal.RemindHour, goal.RemindMinute, 0);
        }

        private static DateTime MonthlyByWeek(Goal goal, DateTime date)
        {
            // Example: RecurData 2 with RecurSubdata 1 selects the month's Mondays and returns the
            // second. RecurData 5 returns the last Monday.
            var isLastWeek = goal.RecurData > 4;
            var daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);
            var range = Enumerable.Range(1, daysInMonth);
            var days = range.Select(i => new DateTime(date.Year, date.Month, i, goal.RemindHour, goal.RemindMinute, 0)).ToList();
            days = days.Where(d => (int)d.DayOfWeek == goal.RecurSubdata).ToList();

            if (!isLastWeek)
                return days[goal.RecurData - 1];
            return days.LastOrDefault();
        }
    }

    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { "android.intent.extra.ALARM_COUNT", "android.intent.action.BOOT_COMPLETED"})]
    public class AlarmReceiver : BroadcastReceiver
    {
        // GoAsync is called before the first await because OnReceive has already returned by the
        // time the await resumes. It keeps the broadcast alive until Finish in the finally block.
        public override async void OnReceive(Context context, Intent intent)
        {
            try
            {
                FirebaseHelper.InitFirebase(context);
                if (intent.Action == "android.intent.action.BOOT_COMPLETED")
                {
                    var uid = Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid;
                    // Without a signed-in user there is no goal collection to load, so nothing is
                    // rescheduled after boot.
                    if (string.IsNullOrWhiteSpace(uid)) return;
                    var pendingResult = GoAsync();
                    try
                    {
                        var query = new Mivitor.Xampfire.Android.Injections.Firebase.Firestore.FirestoreImpl()
                            .GetCollection<User>()
                            .GetDocument(uid)
                            .GetCollection<Goal>();
                        var goals = (await query.QueryAsync()).ModelsFromData();
                        foreach (var goal in goals)
                        {
                            // SetReminder cancels before setting, so repeated boots do not stack
                            // alarms.
                            GoalScheduler.SetReminder(context, goal);
                        }
                    }
                    finally
                    {
                        pendingResult.Finish();
                    }
                }
                else
                {
                    var goalData = intent.GetStringExtra("goalData");
                    var goalId = intent.GetStringExtra("goalId");
                    var goal = JsonConvert.DeserializeObject<Goal>(goalData);
                    // The Id comes from the separate goalId extra and overrides whatever the JSON
                    // held.
                    goal.Id = goalId;
                    GoalScheduler.NotifyAndReschedule(context, goal);
                }
                
            }
            catch(Exception ex)
            {
                // Failures are only logged, so the broadcast ends without rescheduling.
                Console.WriteLine(ex);
            }
        }

    }
}
