/*
 * Tests the survey fields on the profile page and what Save writes to the user record. Picking an
 * age shows the vocation choice, and the vocation then decides whether a parish-or-order field or
 * a profession choice appears. The Spanish test shows that labels follow the app language while
 * stored values stay the same. The last tests cover the Bible picker and a changed email that asks
 * for reauthentication.
 */
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.OnBoarding
{
    /// <summary>
    /// The survey part of the profile (location, parish, Bible, language, age, vocation, profession, gender).
    /// </summary>
    [Collection("Phone")]
    public class SurveyTests
    {
        [Fact]
        public void TheSurveyAsksAdultsTheirVocationAndTheLaityTheirProfession()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            // Vocation is hidden until an age is picked.
            Assert.DoesNotContain("Vocation", home.Phone.Run("tap {UserCircle}"));

            // "pick 2 = 30" sets the second picker, the age.
            var screen = home.Phone.Run("pick 2 = 30");
            Assert.Contains("Vocation", screen);
            // A priest is asked for a parish or order and not for a profession.
            screen = home.Phone.Run("pick 3 = Priest");
            Assert.Contains("<Parish or Order", screen);
            Assert.DoesNotContain("Profession", screen);
            // A married person is asked for a profession instead.
            screen = home.Phone.Run("pick 3 = Married");
            Assert.DoesNotContain("<Parish or Order", screen);
            Assert.Contains("Profession", screen);
            home.Phone.Run("pick 4 = Working");
            home.Phone.Run("tap Female");
            Assert.Contains("tabs: *Home*", home.Phone.Run("tap Save"));

            var profile = Store.Get("users/" + uid)["profile"];
            // The picked age is stored as a birth year: for an age of 30 this is the current year
            // minus 30.
            Assert.Equal(System.DateTime.Now.Year - 30, (int)profile["birthYear"]);
            Assert.Equal("Married", (string)profile["vocation"]);
            Assert.Equal("Working", (string)profile["profession"]);
            Assert.Equal("Female", (string)profile["gender"]);
        }

        [Fact]
        public void InSpanishTheLaityAreAskedTheirProfessionToo()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            home.Phone.Run("tap {UserCircle}");
            // Switching the language to Spanish; Save then applies it before the profile is
            // reopened.
            home.Phone.Run("pick 1 = Spanish");
            home.Phone.Run("tap Save");
            home.Phone.Run("tap {UserCircle}");
            home.Phone.Run("pick 2 = 30");
            // The same flow shows Spanish labels and options.
            Assert.Contains("Ocupación", home.Phone.Run("pick 3 = Casado(a)"));
            home.Phone.Run("pick 4 = Trabajo");
            home.Phone.Run("tap Guardar");

            var profile = Store.Get("users/" + uid)["profile"];
            // Stored values stay in English whatever the language.
            Assert.Equal("Married", (string)profile["vocation"]);
            Assert.Equal("Working", (string)profile["profession"]);
        }

        [Fact]
        public void TheBiblePickerChangesThePreferredBible()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            home.Phone.Run("tap {UserCircle}");

            var screen = home.Phone.Run("tap King James Version");
            Assert.Contains("(BiblePicker)", screen);
            // The current Bible is listed with a check, and the list goes on with the other
            // versions.
            Assert.Contains("- King James Version\n  Public domain (sample chapters)\n  {Check}\n- Douay-Rheims", screen);
            Assert.Contains("[Douay-Rheims]", home.Phone.Run("tap Douay-Rheims"));
            home.Phone.Run("tap Save");

            // Save stores the version key of the chosen Bible.
            Assert.Equal("DRA", (string)Store.Get("users/" + uid)["preferences"]["bibleVersion"]["key"]);
            // No age chosen keeps the birth year.
            Assert.Equal(0, (int)Store.Get("users/" + uid)["profile"]["birthYear"]);
        }

        [Fact]
        public void ANewEmailAsksForThePasswordAndCancelKeepsTheOldOne()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            home.Phone.Run("tap {UserCircle}");
            // "type 3" fills the email field with a new address.
            home.Phone.Run("type 3 = anna.novak@example.org");
            // A changed email asks for the password before it is saved.
            Assert.Contains("(ReauthenticatePage)", home.Phone.Run("tap Save"));
            var screen = "";
            // Cancelling must not print a failure and must return to the profile.
            Assert.DoesNotContain("The app failed", Framework.FrameworkTests.Printed(() => screen = home.Phone.Run("tap Cancel")));
            Assert.Contains("(ProfilePage)", screen);
            // The stored email is left unchanged.
            Assert.Equal("anna@example.org", (string)Store.Get("users/" + uid)["email"]);
        }
    }
}
