/*
 * Covers creating, editing and deleting goals from the home tab. Each test checks the screen, the
 * goal documents in the store and the reminders held by the scheduler service. Reminders casts the
 * registered INotifScheduler to its host class so tests can read its Reminders dictionary, which
 * is keyed by goal id. Printed captures console output during one action, such as analytics
 * events.
 */
using System;
using System.IO;
using System.Linq;
using Obvodor.Host.Services;
using Obvodor.Injections;
using Obvodor.Tests.OnBoarding;
using Xamarin.Forms;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Goals
{
    /// <summary>
    /// Goals from the home page's tiles: each active goal keeps a reminder on the phone (the INotifScheduler stand-in
    /// keeps them by goal id).
    /// </summary>
    [Collection("Phone")]
    public class GoalTests
    {
        internal static NotifSchedulerService Reminders => (NotifSchedulerService)DependencyService.Get<INotifScheduler>();

        /// <summary>
        /// What the app and its stand-ins print while the action runs (the browser, the share sheet, analytics).
        /// </summary>
        internal static string Printed(Action action)
        {
            // The old writer is put back in the finally block, even when the action throws.
            var screen = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(screen);
            }
            return printed.ToString();
        }

        [Fact]
        public void ANewGoalIsSavedWithItsRecurrenceAndReminder()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            Assert.Contains("(GoalDetailsPage)", home.Phone.Run("tap New goal"));
            // Saving with no title shows an error alert and does not create a goal.
            Assert.Contains("-- alert: Error --", home.Phone.Run("tap Save"));
            home.Phone.Run("answer OK");

            home.Phone.Run("type 1 = Pray the rosary");
            home.Phone.Run("pick Repeat = Monthly by week");
            home.Phone.Run("pick Week of the month = Second");
            home.Phone.Run("pick Day of the week = Friday");
            home.Phone.Run("pick 4 = 19:30");
            home.Phone.Run("type 2 = With the family");
            // screen is assigned inside the lambda so the page after Save can be checked alongside
            // what was printed.
            string screen = null;
            Assert.Contains("event goal_added", Printed(() => screen = home.Phone.Run("tap Save")));
            // Monthly by week with Second and Friday reads as every second Friday, and 19:30 shows
            // as 7:30 PM.
            Assert.Contains("Pray the rosary (tap)\nEvery Second Friday, 7:30 PM", screen);

            var (path, goal) = Store.List($"users/{uid}/goals").Single();
            Assert.Equal("MonthlyByWeek", (string)goal["recurType"]);
            // The second week is stored as 2 in recurData, and Friday is stored as 5 in
            // recurSubdata.
            Assert.Equal(2, (int)goal["recurData"]);
            Assert.Equal(5, (int)goal["recurSubdata"]);
            Assert.Equal("With the family", (string)goal["content"]);
            // The reminder is keyed by the goal's document id, the last segment of its store path.
            Assert.Equal("Pray the rosary: MonthlyByWeek at 19:30", Reminders.Reminders[path.Split('/').Last()]);
        }

        [Fact]
        public void AGoalIsViewedEditedAndDeletedWithItsReminder()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            home.Phone.Run("tap New goal");
            home.Phone.Run("type 1 = Read the Gospel");
            home.Phone.Run("tap Save");
            var id = Store.List($"users/{uid}/goals").Single().Key.Split('/').Last();

            var screen = home.Phone.Run("tap Read the Gospel");
            Assert.Contains("== Read the Gospel (GoalViewPage) ==", screen);
            // A goal saved with nothing picked repeats daily at midnight.
            Assert.Contains("Every day, 12:00 AM", screen);
            home.Phone.Run("tap Settings");
            screen = home.Phone.Run("tap Edit");
            Assert.Contains("== Edit Goal (GoalDetailsPage) ==", screen);
            Assert.Contains("<Repeat… ▾ Daily>", screen);
            home.Phone.Run("pick Repeat = Yearly");
            home.Phone.Run("pick Month of the year = March");
            home.Phone.Run("pick Day of the month = 19");
            // Editing an existing goal does not log goal_added a second time.
            Assert.DoesNotContain("event goal_added", Printed(() => screen = home.Phone.Run("tap Save")));
            Assert.Contains("Every March 19, 12:00 AM", screen);
            // The reminder under the same id is replaced with the new recurrence and time.
            Assert.Equal("Read the Gospel: Yearly at 00:00", Reminders.Reminders[id]);

            home.Phone.Run("tap Settings");
            Assert.Contains("-- alert: Delete Goal --", home.Phone.Run("tap Delete"));
            Assert.Contains("You haven't set any goals yet.", home.Phone.Run("answer Delete"));
            // Deleting marks the goal inactive instead of removing its document, and the
            // recurrence stays: March is stored as 3 and the 19th as 19.
            var goal = Store.Get($"users/{uid}/goals/{id}");
            Assert.False((bool)goal["isActive"]);
            Assert.Equal(3, (int)goal["recurData"]);
            Assert.Equal(19, (int)goal["recurSubdata"]);
            // The deleted goal's reminder is removed from the scheduler.
            Assert.False(Reminders.Reminders.ContainsKey(id));
        }
    }
}
