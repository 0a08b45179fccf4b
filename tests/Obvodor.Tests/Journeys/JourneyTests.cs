/*
 * Exercises a seeded journey reached through its link: joining, inviting through a small group,
 * the donation ask on a premium post, a daily reminder, and a challenge that can be marked done
 * and undone. Join is the shared first step: it opens the link, expects the join page and taps
 * Join. The follower record at Follower's path is where most checks read the outcome. Store writes
 * go through Phone.Do, and printed output is read through GoalTests.Printed.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Obvodor.Tests.Goals;
using Obvodor.Tests.Invites;
using Obvodor.Tests.OnBoarding;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Journeys
{
    /// <summary>
    /// The seed's "Advent Journey" (journeys/advent-journey), opened from its link: day 1 "Watch and pray" is a premium
    /// post, day 2 "Pray a decade of the rosary" a challenge.
    /// </summary>
    [Collection("Phone")]
    public class JourneyTests
    {
        /// <summary>
        /// A whole Run command, not just a URL.
        /// </summary>
        const string Link = "open https://obvodor.example/journeys/advent-journey";

        /// <summary>
        /// The follower record of the signed-in user, which exists only after joining.
        /// </summary>
        static string Follower(AtHome home) => $"journeys/advent-journey/followers/{home.Phone.Auth.CurrentUser.Uid}";

        static void Join(AtHome home)
        {
            // Before joining, the link leads to the join page.
            Assert.Contains("(JoinPage)", home.Phone.Run(Link));
            Assert.Contains("== Advent Journey (GroupProfilePage) ==", home.Phone.Run("tap Join"));
        }

        [Fact]
        public void AJourneyAsksToBeJoinedAndBackLeavesIt()
        {
            using var home = new AtHome();
            var screen = home.Phone.Run(Link);
            // Backing out of the join page leaves no follower record.
            Assert.Contains("(JoinPage) ==\nAdvent Journey\n[Join]", screen);
            Assert.Contains("(HomePage)", home.Phone.Run("tap Back"));
            Assert.Null(Store.Get(Follower(home)));

            Join(home);
            // Screen returns the current page without acting.
            Assert.Contains("- Day 1\n  Watch and pray", home.Phone.Screen());
            Assert.Equal("Anna Novak", (string)Store.Get(Follower(home))["username"]);
            home.Phone.Run("back");
            // Once joined, the same link goes straight to the group page and skips the join page.
            Assert.Contains("(GroupProfilePage)", home.Phone.Run(Link));
        }

        [Fact]
        public void InvitingToAJourneyStartsASmallGroupAndThenGivesItsLink()
        {
            using var home = new AtHome();
            Join(home);
            // With no small group yet, Invite first offers to create one.
            Assert.Contains("[Create a small group]", home.Phone.Run("tap Invite"));
            home.Phone.Run("tap Create a small group");
            home.Phone.Run("type 1 = Advent friends");
            Assert.Contains("== Advent friends (ChatPage) ==", home.Phone.Run("tap Save"));
            home.Phone.Run("back");

            // The second Invite, now that the small group exists, gives a link.
            var screen = home.Phone.Run("tap Invite");
            Assert.Contains("The link expires in 3 days.", screen);
            var chatId = (string)Store.Get(Follower(home))["chatId"];
            // The invite is found through the chat id the follower record holds.
            var invite = Store.List("journeyInvites").Find(i => (string)i.Value["smallGroupChatId"] == chatId);
            Assert.Equal("advent-journey", (string)invite.Value["journeyId"]);
            var link = InviteTests.LongLink(Regex.Match(screen, @"http://\S+/links/\S+").Value);
            // Keys are full store paths such as "journeyInvites/abc", so Split('/')[1] yields the
            // invite id "abc". That id and the uid form the invite URL inside the long link.
            Assert.Contains(System.Uri.EscapeDataString($"https://app.example/invite/journey/{invite.Key.Split('/')[1]}/{home.Phone.Auth.CurrentUser.Uid}"), link);
        }

        [Fact]
        public void APremiumPostAsksNonDonorsForSupportOnceAWhile()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            Join(home);
            // Long enough that Dismiss is tapped within it on a slow machine too.
            home.Phone.Do(() => Store.Update("globals/values", new Dictionary<string, object> { ["donorAsk.dismissWaitSecs"] = 60 }));
            var screen = home.Phone.Run("tap Watch and pray");
            Assert.Contains("(SupportPopup)", screen);
            Assert.Contains("Keep Obvodor free", screen);
            // Dismiss tapped within the wait leaves the popup open.
            Assert.Contains("(SupportPopup)", home.Phone.Run("tap Dismiss"));

            var printed = GoalTests.Printed(() => home.Phone.Run("tap Give"));
            // Give stores a donation nonce on the user, and the same nonce goes into the browser
            // URL together with the uid.
            var nonce = (string)Store.Get("users/" + uid)["donation"]["nonce"];
            Assert.False(string.IsNullOrEmpty(nonce));
            Assert.Contains($"Browser opens https://app.example/give?form=give&userId={uid}&nonce={nonce}&utm_source=app-android", printed);
            Assert.Contains("event journey_ask_considered", printed);

            home.Phone.Run("back");
            home.Phone.Run("back");
            // After the ask, the premium post opens straight into the viewer.
            Assert.Contains("(PostViewer)", home.Phone.Run("tap Watch and pray"));
            // donorAskedAt is set, which is what keeps the popup from showing again.
            Assert.NotEqual(System.DateTime.MinValue, (System.DateTime)Store.Get(Follower(home))["donorAskedAt"]);
        }

        [Fact]
        public void TheDailyReminderIsSetByTimeAndRemoved()
        {
            using var home = new AtHome();
            // The journey's goal is stored under the user with a key made from "journeys_" and the
            // journey id.
            var goal = $"users/{home.Phone.Auth.CurrentUser.Uid}/goals/journeys_advent-journey";
            Join(home);
            Assert.Contains("ReminderTimePicker is open", home.Phone.Run("tap Set Reminder"));
            // The picked 24-hour time is shown on the button in 12-hour form.
            Assert.Contains("[7:30 AM]", home.Phone.Run("pick 1 = 07:30"));
            // GoalTests.Reminders keys the scheduled reminder by the same goal id.
            Assert.Equal("Advent Journey: Daily at 07:30", GoalTests.Reminders.Reminders["journeys_advent-journey"]);
            Assert.Contains("https://app.example/journeys/advent-journey", (string)Store.Get(goal)["content"]);

            Assert.Contains("-- alert: Remove Reminder --", home.Phone.Run("tap {Close}"));
            // Removing keeps the goal record but marks it inactive, and the reminder is dropped.
            Assert.Contains("[Set Reminder]", home.Phone.Run("answer Remove"));
            Assert.False((bool)Store.Get(goal)["isActive"]);
            Assert.False(GoalTests.Reminders.Reminders.ContainsKey("journeys_advent-journey"));
        }

        [Fact]
        public void AChallengeDoneIsCelebratedAndCanBeUndone()
        {
            using var home = new AtHome();
            // The challenge's participant record of the signed-in user.
            var participant = $"journeys/advent-journey/posts/day-2/participants/{home.Phone.Auth.CurrentUser.Uid}";
            Join(home);
            home.Phone.Run("tap Pray a decade");
            Assert.Contains("(SuccessPopup) ==\nGreat Job!", home.Phone.Run("tap I Did It"));
            // AMEN closes the popup, and the button becomes a check.
            Assert.Contains("[{CheckCircle}]", home.Phone.Run("tap AMEN"));
            // Completion is recorded twice: a flag on the follower record and a participant record
            // on the post.
            Assert.True((bool)Store.Get(Follower(home))["participatedPosts"]["day-2"]);
            Assert.NotNull(Store.Get(participant));

            // Tapping the check undoes it; the button returns and the participant record is
            // removed.
            Assert.Contains("[I Did It!]", home.Phone.Run("tap {CheckCircle}"));
            Assert.Null(Store.Get(participant));
        }
    }
}
