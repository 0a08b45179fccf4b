/*
 * Checks how a Goal turns a recurrence kind and its two numbers into a description, stored values
 * and a reminder, and how date helpers count Sundays, journey days and relative post times. Goals
 * are set and saved through home.Phone.Do. The scheduler's Reminders dictionary, keyed by goal id,
 * shows which reminders are scheduled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvodor.Extensions;
using Obvodor.Host.Firebase;
using Obvodor.Host.Services;
using Obvodor.Injections;
using Obvodor.Models;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Rules
{
    /// <summary>
    /// Goal recurrences and reminders, and the date rules of posts, readings and journeys. Their texts follow the
    /// running app's language.
    /// </summary>
    [Collection("Phone")]
    public class CalendarRulesTests : IClassFixture<AtHome>
    {
        readonly AtHome home;

        public CalendarRulesTests(AtHome home) => this.home = home;

        [Fact]
        public void EachRecurrenceIsDescribedAndStoredAsTheReminderReadsIt()
        {
            var goal = new Goal { RemindHour = 7, RemindMinute = 5 };
            // Applies one recurrence on the main thread and returns the description together with
            // the stored data and subdata.
            string Set(string type, int data = 0, int subdata = 0)
            {
                home.Phone.Do(() => goal.SetRecurType(type, data, subdata));
                return $"{goal.RecurDesc} | {goal.RecurData} {goal.RecurSubdata}";
            }

            Assert.Equal("Every day | 0 0", Set("Daily"));
            Assert.Equal("Every Wednesday | 3 0", Set("Weekly", 3));
            // Day-of-month input counts from zero: 4 is stored and shown as day 5.
            Assert.Equal("Monthly on day 5 | 5 0", Set("MonthlyByDay", 4));
            // The week is the data, the weekday the subdata (0 for Sunday).
            Assert.Equal("Every Second Friday | 2 5", Set("MonthlyByWeek", 1, 5));
            // Yearly adds one to both numbers: month 2 becomes 3 (March) and day 14 becomes 15.
            Assert.Equal("Every March 15 | 3 15", Set("Yearly", 2, 14));
            // An unknown kind keeps the last description.
            Assert.Equal("Every March 15 | 1 2", Set("Hourly", 1, 2));

            Assert.Equal("Every March 15, 7:05 AM", goal.RecurDescWithTime);
            goal.RemindTime = new TimeSpan(25, 10, 0);
            // A remind time past 24 hours wraps around: 25:10 shows as 1:10 AM.
            Assert.Equal("1:10 AM", goal.DisplayTime);
        }

        [Fact]
        public void DeactivatingAGoalStopsItsReminderAndClearsTheLentLinkOnlyWhenItIsThatGoal()
        {
            var store = (Firestore)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore>();
            var reminders = ((NotifSchedulerService)DependencyService.Get<INotifScheduler>()).Reminders;
            var uid = App.State.AuthUser.Id;
            Goal Add(string title)
            {
                // Saving a daily goal with a remind hour schedules its reminder, as the Contains
                // checks below show.
                var goal = new Goal { Title = title, RemindHour = 6 };
                home.Phone.Do(() =>
                {
                    goal.SetRecurType("Daily");
                    goal.UpsertAsync().Wait();
                });
                return goal;
            }

            var lent = Add("Lent fast");
            var walk = Add("Morning walk");
            // The dotted field path updates only the nested goal id in the user's document.
            home.Phone.Do(() => store.Update($"users/{uid}", new Dictionary<string, object> { ["preferences.lentfit.goalId"] = lent.Id }));
            Assert.Contains(lent.Id, reminders.Keys);
            Assert.Contains(walk.Id, reminders.Keys);

            // The walk is not the linked goal, so the lent link survives while the walk's reminder
            // is removed.
            home.Phone.Do(() => walk.DeactivateAsync().Wait());
            Assert.False((bool)store.Get($"users/{uid}/goals/{walk.Id}")["isActive"]);
            Assert.DoesNotContain(walk.Id, reminders.Keys);
            Assert.Contains(lent.Id, reminders.Keys);
            Assert.Equal(lent.Id, (string)store.Get($"users/{uid}")["preferences"]["lentfit"]["goalId"]);

            // The static overload deactivates by id; the link points to this goal, so it is
            // cleared to null.
            home.Phone.Do(() => Goal.DeactivateAsync(lent.Id).Wait());
            Assert.DoesNotContain(lent.Id, reminders.Keys);
            Assert.Null((string)store.Get($"users/{uid}")["preferences"]["lentfit"]["goalId"]);
        }

        [Fact]
        public void SundaysJourneyDaysAndPostTimesCountFromToday()
        {
            var sunday = new DateTime(2024, 3, 17);
            // Next returns the day itself when it already is that weekday; from a Saturday it
            // gives the next day, and from a Monday six days on.
            Assert.Equal(sunday, DateTimeExtension.Next(sunday, DayOfWeek.Sunday));
            Assert.Equal(sunday, DateTimeExtension.Next(sunday.AddDays(-1), DayOfWeek.Sunday));
            Assert.Equal(sunday.AddDays(7), DateTimeExtension.Next(sunday.AddDays(1), DayOfWeek.Sunday));

            // A journey's day n opens n days after its start.
            var started = DateTime.Now.Date.AddDays(-3);
            Assert.False(started.IsDayFuture(3));
            // Started three days ago, day 3 is today and so not future; day 4 is tomorrow.
            Assert.True(started.IsDayFuture(4));

            // Times are built in UTC; the fallback below expects the local date, so RelativeDate
            // works from local time.
            var now = DateTime.UtcNow;
            string[] shown = null;
            home.Phone.Do(() => shown = new[] { now.AddSeconds(-30), now.AddMinutes(-5), now.AddHours(-3), now.AddMinutes(5) }
                .Select(d => d.RelativeDate()).ToArray());
            // Thirty seconds ago and a time five minutes ahead both read as just now.
            Assert.Equal(new[] { "just now", "5 minutes ago", "3 hours ago", "just now" }, shown);
            var older = now.AddDays(-2);
            // Two days back drops the relative wording and gives the local short date.
            Assert.Equal(older.ToLocalTime().ToString("d"), older.RelativeDate());
        }
    }
}
