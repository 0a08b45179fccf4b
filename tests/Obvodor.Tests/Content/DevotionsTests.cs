/*
 * These tests follow the Stations of the Cross, which need a reflection chosen before praying and
 * remember it afterwards. They also cover LentFit, opened from a goal notification once the user's
 * preferences name that goal. Store writes and reads go through the `Firestore` instance
 * registered with the dependency service.
 */
using System.Collections.Generic;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Content
{
    /// <summary>
    /// The Stations of the Cross and LentFit.
    /// </summary>
    [Collection("Phone")]
    public class DevotionsTests
    {
        [Fact]
        public void TheStationsArePrayedWithTheChosenReflectionsWhichAreKeptForNextTime()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            Assert.Contains("Select your reflection (tap)", phone.Run("tap Stations"));
            // Praying without a reflection chosen gives a warning instead of opening the first
            // station.
            Assert.Contains("-- alert: Warning --", phone.Run("tap Amen"));
            phone.Run("answer OK");
            phone.Run("tap Select your reflection");
            phone.Run("tap Traditional");

            var screen = phone.Run("tap Amen");
            Assert.Contains("== Jesus is condemned to death (StationsPage) ==", screen);
            Assert.Contains("- (image https://assets.example/stations/classic/14.jpg)", screen);
            // Each station shows its reflection text and a credit line, which can be tapped.
            Assert.Contains("He stays silent before his judges. / Text by Obvodor, Image by Parish Art Guild (tap)", screen);
            phone.Run("tap Text by");
            // The credit offers its sources, and choosing the image's source opens its link in the
            // phone's browser. This is checked from the printed output.
            Assert.Contains("Browser opens https://art.example/guild", Goals.GoalTests.Printed(() => phone.Run("answer Parish Art Guild")));
            phone.Run("back");
            phone.Run("back");
            // Reopening the Stations shows the reflection chosen last time.
            Assert.Contains("Traditional (tap)", phone.Run("tap Stations"));
        }

        [Fact]
        public void TheLentFitReminderOpensLentFit()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            var firestore = (Firestore)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore>();
            // The dotted field path sets only the nested LentFit goal id, which lets a
            // notification for that goal open LentFit.
            phone.Do(() => firestore.Update("users/" + phone.Auth.CurrentUser.Uid, new Dictionary<string, object> { ["preferences.lentfit.goalId"] = "lentfit-daily" }));
            var screen = phone.Run("notify Goal lentfit-daily");
            Assert.Contains("== LentFit (LentfitPage) ==", screen);
            Assert.Contains("-- alert: Get Fit for Lent --", screen);
            phone.Run("answer OK");
            // Dismissing the instructions alert records that they were seen in the user's
            // preferences.
            Assert.True((bool)firestore.Get("users/" + phone.Auth.CurrentUser.Uid)["preferences"]["lentfit"]["seenInstructions"]);
        }
    }
}
