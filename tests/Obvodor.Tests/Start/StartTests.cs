/*
 * Drives a phone through email sign-up, then restarts it on the same state directory to check that
 * the session was kept.
 */
using System;
using System.IO;
using Obvodor.Host;
using Xunit;

namespace Obvodor.Tests.Start
{
    /// <summary>
    /// The phone stand-in is one per process (Xamarin.Forms' application and services are global), so the tests
    /// that drive it share this collection and run one at a time.
    /// </summary>
    [Collection("Phone")]
    public class StartTests
    {
        [Fact]
        public void ANewAccountMadeWithEmailStaysSignedInAfterARestart()
        {
            // A unique temp directory keeps the saved state apart from other runs; the finally
            // deletes it recursively.
            var state = Path.Combine(Path.GetTempPath(), "obvodor-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                var phone = Phone.Start(stateDir: state);
                Assert.Contains("(LoadingPage)", phone.LaunchScreen);
                Assert.Contains("[Get Started]", phone.Screen());

                Assert.Contains("[Create Account]", phone.Run("tap Get Started"));
                Assert.Contains("(RegisterPopupPage)", phone.Run("tap Create Account"));
                phone.Run("type First Name = Anna");
                phone.Run("type Last Name = Novak");
                phone.Run("type Email = anna@example.org");
                // The first password is rejected with an alert, which must be answered before
                // typing again.
                Assert.Contains("-- alert: Invalid Password --", phone.Run("type Password = abc"));
                phone.Run("answer OK");
                // The accepted password finishes registration and leads on to picking a parish.
                var screen = phone.Run("type Password = secret123");
                Assert.Contains("(ParishPickerPage)", screen);
                Assert.Contains("<search Enter your city = >", screen);
                phone.Stop();

                // Starting again on the same directory restores the signed-in user and the page
                // already reached.
                var again = Phone.Start(stateDir: state);
                Assert.Equal("anna@example.org", again.Auth.CurrentUser.Email);
                Assert.Contains("(ParishPickerPage)", again.Screen());
                again.Stop();
            }
            finally
            {
                Directory.Delete(state, true);
            }
        }
    }
}
