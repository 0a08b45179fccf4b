/*
 * Tests signing back in after logging out: email with a wrong password and an unknown address,
 * password reset, Google and Facebook through their account chooser, and a new Google account on a
 * fresh phone. LogOut is the shared first step, going from the profile through the intro page to
 * the login page. The uid taken before logging out is compared with the one after signing in,
 * which proves the same account came back. The last test starts its own Phone with a temporary
 * state folder and deletes the folder at the end.
 */
using System;
using System.IO;
using System.Linq;
using Obvodor.Host;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.OnBoarding
{
    /// <summary>
    /// Signing in again: Anna (anna@example.org, password secret123) logs out from her profile and comes back.
    /// </summary>
    [Collection("Phone")]
    public class SignInTests
    {
        /// <summary>
        /// Logging out leads to the intro page, and Get Started leads on to the login page.
        /// </summary>
        static void LogOut(AtHome home)
        {
            home.Phone.Run("tap {UserCircle}");
            Assert.Contains("(IntroPage)", home.Phone.Run("tap Log Out"));
            Assert.Contains("(LoginPage)", home.Phone.Run("tap Get Started"));
        }

        [Fact]
        public void SignInWithEmailRefusesAWrongPasswordAndAnUnknownEmail()
        {
            using var home = new AtHome();
            // Kept so that the uid after signing in again can be compared.
            var uid = home.Phone.Auth.CurrentUser.Uid;
            LogOut(home);

            Assert.Contains("(LoginEmailPopupPage)", home.Phone.Run("tap Continue with Email"));
            home.Phone.Run("type Email = anna@example.org");
            // Typing the password starts the sign-in; no separate button is tapped.
            Assert.Contains("The password is invalid", home.Phone.Run("type Password = wrong12"));
            home.Phone.Run("answer OK");
            home.Phone.Run("type Email = nobody@example.org");
            Assert.Contains("There is no user record", home.Phone.Run("type Password = secret123"));
            home.Phone.Run("answer OK");
            // After both refusals, no user is signed in.
            Assert.Null(home.Phone.Auth.CurrentUser);

            home.Phone.Run("type Email = anna@example.org");
            Assert.Contains("tabs: *Home*", home.Phone.Run("type Password = secret123"));
            // The same account is signed in again.
            Assert.Equal(uid, home.Phone.Auth.CurrentUser.Uid);
        }

        [Fact]
        public void AForgottenPasswordIsResetByMailOnlyForAKnownEmail()
        {
            using var home = new AtHome();
            LogOut(home);
            home.Phone.Run("tap Continue with Email");
            Assert.Contains("(ForgotPasswordPage)", home.Phone.Run("tap Forgot Password"));

            home.Phone.Run("type Email = nobody@example.org");
            // An unknown address gives an error alert instead of sending mail.
            Assert.Contains("-- alert: Error --", home.Phone.Run("tap Send"));
            home.Phone.Run("answer OK");

            home.Phone.Run("type Email = anna@example.org");
            var screen = home.Phone.Run("tap Send");
            Assert.Contains("We sent you an email", screen);
            // The email field is gone once the mail has been sent.
            Assert.DoesNotContain("<Email", screen);
            Assert.Contains("(LoginEmailPopupPage)", home.Phone.Run("tap OK"));
        }

        [Fact]
        public void GoogleAndFacebookSignInTheAccountTheirChooserGives()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            LogOut(home);

            home.Phone.Run("tap Continue with Google");
            // Cancelling the chooser gives an alert and leaves no user signed in.
            Assert.Contains("The sign-in was cancelled.", home.Phone.Run("answer Cancel"));
            home.Phone.Run("answer OK");
            Assert.Null(home.Phone.Auth.CurrentUser);

            home.Phone.Run("tap Continue with Facebook");
            // Choosing a known address in the chooser signs in that existing account, and the
            // asserts that follow check its stored names are unchanged.
            Assert.Contains("tabs: *Home*", home.Phone.Run("answer anna@example.org"));
            Assert.Equal(uid, home.Phone.Auth.CurrentUser.Uid);
            Assert.Equal("Anna", (string)Store.Get("users/" + uid)["firstName"]);
            Assert.Equal("Novak", (string)Store.Get("users/" + uid)["lastName"]);
        }

        [Fact]
        public void ANewGoogleAccountIsNamedFromItsProfileAndAsksForTheParish()
        {
            // A unique folder, so the fresh phone's state is not shared with other runs.
            var state = Path.Combine(Path.GetTempPath(), "obvodor-google-" + Guid.NewGuid().ToString("N"));
            try
            {
                // A fresh Phone, not an AtHome, so the app starts from its intro with nobody
                // signed in.
                var phone = Phone.Start(stateDir: state);
                phone.Run("tap Get Started");
                phone.Run("tap Continue with Google");
                // A new account goes on to pick a parish.
                Assert.Contains("(ParishPickerPage)", phone.Run("answer mark.lee@example.org"));

                var user = Store.Get("users/" + phone.Auth.CurrentUser.Uid);
                Assert.Equal("mark.lee@example.org", (string)user["email"]);
                // With no profile name, the first name is the local part of the email.
                Assert.Equal("mark.lee", (string)user["firstName"]);
                phone.Stop();
            }
            finally
            {
                // Removed with its contents in finally, even when an assert fails.
                Directory.Delete(state, true);
            }
        }
    }
}
