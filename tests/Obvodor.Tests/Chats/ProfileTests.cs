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
            Assert.Contains("[Get Started]", home.Phone.Run("tap Log Out"));
            Assert.Null(home.Phone.Auth.CurrentUser);
        }

        [Fact]
        public void TheProfileShowsTheUsersImpactWhileTheAppShowsStats()
        {
            using var home = new AtHome();
            home.Phone.Do(() => Store.Set("userStats/" + Uid(home), new JObject { ["userCount"] = 3, ["totalUserCount"] = 12, ["plogCount"] = 40, ["totalPlogCount"] = 250 }, false));
            var screen = home.Phone.Run("tap {UserCircle}");
            Assert.Contains("3 / 12", screen);
            Assert.Contains("40 / 250", screen);
            home.Phone.Run("back");

            home.Phone.Do(() => Store.Update("globals/values", new Dictionary<string, object> { ["showUserStats"] = false }));
            Assert.DoesNotContain("3 / 12", home.Phone.Run("tap {UserCircle}"));
        }
    }
}
