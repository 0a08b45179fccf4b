/*
 * Publishes minimum Android versions into globals/values and checks the prompt shown on each
 * resume. Resume sends the app to sleep and back and returns the resulting screen. Said captures
 * what one command printed and restores the console afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Rules
{
    /// <summary>
    /// The update prompt follows the minimum version the app's settings (globals/values) publish for the platform.
    /// </summary>
    [Collection("Phone")]
    public class UpdateRulesTests : IClassFixture<AtHome>
    {
        readonly AtHome home;

        public UpdateRulesTests(AtHome home) => this.home = home;

        string Resume()
        {
            // Only the screen after resume is returned, since that is where any prompt appears.
            home.Phone.Run("sleep");
            return home.Phone.Run("resume");
        }

        string Said(string command)
        {
            var said = new StringWriter();
            var console = Console.Out;
            Console.SetOut(said);
            try
            {
                home.Phone.Run(command);
            }
            finally
            {
                Console.SetOut(console);
            }
            return said.ToString();
        }

        [Fact]
        public void ANewerVersionIsOfferedOnceAndARequiredOneSendsToTheStoreEachTime()
        {
            var store = (Firestore)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore>();
            // Dotted field updates change only the Android version and the required flag.
            void Publish(int android, bool required) => home.Phone.Do(() => store.Update("globals/values",
                new Dictionary<string, object> { ["versions.android"] = android, ["versions.updateRequired"] = required }));

            // This build (100) is the published one: nothing to ask.
            Assert.DoesNotContain("-- alert:", Resume());

            Publish(101, false);
            Assert.Contains("-- alert: Update Available --", Resume());
            // Dismissing an optional update opens nothing, and the next resume does not ask again.
            Assert.DoesNotContain("Phone opens", Said("answer Not Now"));
            Assert.DoesNotContain("-- alert:", Resume());

            Publish(102, true);
            Assert.Contains("-- alert: Update Required --", Resume());
            // A required update opens the store and closes the alert, yet each later resume asks
            // again.
            Assert.Contains("Phone opens https://play.google.com/store/apps/details?id=", Said("answer Update"));
            Assert.DoesNotContain("-- alert:", home.Phone.Screen());
            Assert.Contains("-- alert: Update Required --", Resume());
        }
    }
}
