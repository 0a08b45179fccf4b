/*
 * These tests walk the examination of conscience from choosing a last confession date through
 * selecting questions, notes, the confession summary and marking it confessed. They then check the
 * JSON the app keeps in the phone's preferences under "Confession", and never look at the backend.
 * A second test opens and closes the help page from the intro.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xunit;

namespace Obvodor.Tests.Content
{
    /// <summary>
    /// The examination of conscience is kept on the phone only (its preferences), never in the backend.
    /// </summary>
    [Collection("Phone")]
    public class ConfessionTests
    {
        [Fact]
        public void AnExaminationIsTakenToTheConfessionalAndClearedOnceConfessed()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            Assert.Contains("Select an Examination (tap)", phone.Run("tap Confession"));
            // A date 12 days ago yields "12 days since my last confession".
            var screen = phone.Run($"pick LastConfessionPicker = {DateTime.Today.AddDays(-12):yyyy-MM-dd}");
            Assert.Contains("12 days since my last confession", screen);
            phone.Run("tap Select an Examination");
            phone.Run("tap The Ten Commandments");
            // Each selected question raises the count on the CONFESS button, here from 0 to 1.
            Assert.Contains("CONFESS (1) (tap)", phone.Run("tap Have I lied?"));
            phone.Run("tap MY NOTES");
            phone.Run("type NotesEditor = Be patient");
            phone.Run("back");

            screen = phone.Run("tap CONFESS");
            // The summary joins the elapsed days, each selected question as a bullet, and the
            // notes.
            Assert.Contains("It has been 12 days since my last confession.\n• Have I lied?\nMy Notes\nBe patient\n[I Just Confessed]", screen);
            Assert.Contains("Praise God!", phone.Run("tap I Just Confessed"));
            screen = phone.Run("tap AMEN");
            Assert.Contains("(ConfessionLandingPage)", screen);
            // Confessing resets the date to today, so 0 days, and clears the selections, so
            // CONFESS shows 0.
            Assert.Contains("0 days since my last confession", screen);
            Assert.Contains("CONFESS (0) (tap)", screen);

            // After confessing, the saved state has today's date, no selected ids and null notes.
            var kept = JObject.Parse(Preferences.Get("Confession", null));
            Assert.Equal(DateTime.Today, (DateTime)kept["confessedAt"]);
            Assert.Empty(kept["selectionIds"]);
            Assert.Equal(JTokenType.Null, kept["notes"].Type);
        }

        [Fact]
        public void TheHelpOnConfessionOpensFromTheIntroAndCloses()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            phone.Run("tap Confession");
            var screen = phone.Run("tap LEARN MORE ABOUT CONFESSION");
            Assert.Contains("== Help (ConfessionHelpPage) ==", screen);
            Assert.Contains("Before Confession", screen);
            Assert.Contains("(ConfessionLandingPage)", phone.Run("tap Done"));
        }
    }
}
