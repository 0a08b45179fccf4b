/*
 * These tests cover the profile page reached from the person icon: a name edit saved to both the
 * store and the auth user, logging out, and the impact numbers. The impact test writes invitations
 * and plogs straight into the store inside `Phone.Do`, then reads the figures the app shows and
 * the `userStats` document it keeps. A global flag in `globals/values` turns those figures off.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xunit;
using static Obvodor.Tests.Chats.ChatTests;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Chats
{
    /// <summary>
    /// The user's own profile page (the person icon on the home tabs).
    /// </summary>
    [Collection("Phone")]
    public class ProfileTests
    {
        /// <summary>
        /// Field 1 is the first name. Saving it updates the user document and also the auth display
        /// name, which joins the new first name with the existing last name.
        /// </summary>
        [Fact]
        public void AProfileEditIsSavedAndLoggingOutReturnsToTheStart()
        {
            using var home = new AtHome();
            var uid = Uid(home);
            Assert.Contains("(ProfilePage)", home.Phone.Run("tap {UserCircle}"));
            home.Phone.Run("type 1 = Anne");
            Assert.Contains("(HomePage)", home.Phone.Run("tap Save"));
            Assert.Equal("Anne", (string)Store.Get("users/" + uid)["firstName"]);
            Assert.Equal("Anne Novak", home.Phone.Auth.CurrentUser.DisplayName);

            Assert.Contains("< = Anne>", home.Phone.Run("tap {UserCircle}"));
            // Logging out clears the auth user and returns to the start screen with its Get
            // Started button.
            Assert.Contains("[Get Started]", home.Phone.Run("tap Log Out"));
            Assert.Null(home.Phone.Auth.CurrentUser);
        }

        [Fact]
        public void TheProfileShowsTheUsersImpactWhileTheAppShowsStats()
        {
            using var home = new AtHome();
            // The user prays once on the retreat intention, so the user has one plog of their own.
            home.Phone.Run("notify Chat youth");
            home.Phone.Run("tap {PrayingHands}");
            home.Phone.Run("tap {Rosary}");
            home.Phone.Run("back");
            // A friend the user invited, and one that friend invited, who prayed twice.
            home.Phone.Do(() =>
            {
                Store.Set("users/friend", new JObject { ["invitedById"] = Uid(home) }, false);
                Store.Set("users/friend-of-friend", new JObject { ["invitedById"] = "friend" }, false);
                Store.Set("plogs/one", new JObject { ["userId"] = "friend-of-friend" }, false);
                Store.Set("plogs/two", new JObject { ["userId"] = "friend-of-friend" }, false);
            });
            // The invite chain runs from the user to "friend" to "friend-of-friend", two links
            // deep, and that depth is recorded as `deepestChain`.
            Assert.Contains("1 / 2\n1 / 3", home.Phone.Run("tap {UserCircle}"));
            Assert.Equal(2, (int)Store.Get("userStats/" + Uid(home))["deepestChain"]);
            home.Phone.Run("back");

            // With `showUserStats` false, the profile no longer shows the impact figures.
            home.Phone.Do(() => Store.Update("globals/values", new Dictionary<string, object> { ["showUserStats"] = false }));
            Assert.DoesNotContain("1 / 2", home.Phone.Run("tap {UserCircle}"));
        }
    }
}
