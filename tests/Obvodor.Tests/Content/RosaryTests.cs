/*
 * Drives the rosary and chaplet screens through the Phone harness, using text commands for taps
 * and navigation and Swipe for moving between prayers. Swipe works directly on the live
 * Xamarin.Forms page tree and fires a pan gesture on it. Each test builds its own AtHome and
 * disposes it when the test ends. Dismiss clears an alert that may come up when a prayer page
 * opens, so the checks that follow read the prayer itself.
 */
using System.Collections.Generic;
using System.Linq;
using Obvodor.Host;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Content
{
    [Collection("Phone")]
    public class RosaryTests
    {
        /// <summary>
        /// A finger drags the page on top down (the next prayer) or up (the one before) and lets go.
        /// </summary>
        static string Swipe(Phone phone, double totalY)
        {
            // The page lookup and the pan both run inside phone.Do, and the screen is read only
            // after Do returns.
            phone.Do(() =>
            {
                // When a modal page is shown it sits over the main page, so the top of the modal
                // stack is searched before the main page.
                var page = phone.App.MainPage.Navigation.ModalStack.LastOrDefault() ?? phone.App.MainPage;
                // Containers such as tabs and navigation pages are unwrapped down to the page they
                // show, so the search starts at the prayer page itself.
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                // The first view in a depth-first walk that has a pan recognizer is the one
                // swiped; First throws if no view has one, which fails the test.
                var view = Descendants(page).OfType<View>().First(v => v.GestureRecognizers.OfType<PanGestureRecognizer>().Any());
                var pan = (IPanGestureController)view.GestureRecognizers.OfType<PanGestureRecognizer>().First();
                // The drag is sent as one update of totalY followed by completion, so the sign of
                // totalY alone picks the direction.
                pan.SendPan(view, 0, totalY, 1);
                pan.SendPanCompleted(view, 1);
            });
            return phone.Screen();
        }

        /// <summary>
        /// Yields each element before its logical children, recursively, which gives a pre-order
        /// walk of the tree.
        /// </summary>
        static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>
        /// The screen text marks an open alert with "-- alert:", and answering OK returns the new
        /// screen; without an alert the given screen is returned unchanged.
        /// </summary>
        static string Dismiss(Phone phone, string screen) => screen.Contains("-- alert:") ? phone.Run("answer OK") : screen;

        /// <summary>
        /// Six prayers down from the Creed the first mystery begins with its picture; the rosary left there is
        /// offered again at the top of the list. A link names the mysteries and the prayer to start from.
        /// </summary>
        [Fact]
        public void ARosaryPrayedBeadByBeadResumesWhereItWasLeft()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            Assert.Contains("- (image https://media.example/rosary/ros_joy_thumb.png)\n  Joyful Mysteries", phone.Run("tap Rosary"));
            var screen = Dismiss(phone, phone.Run("tap Joyful Mysteries"));
            Assert.Contains("Apostles' Creed", screen);

            // A drag of 100 moves one prayer forward, -100 moves one back, and a drag of 20 is too
            // short to move at all.
            Assert.Contains("Our Father\n", Swipe(phone, 100));
            Assert.Contains("Apostles' Creed", Swipe(phone, -100));
            Assert.Contains("Apostles' Creed", Swipe(phone, 20));
            // Counting from the Creed, these five swipes and the one after them make six forward,
            // which reaches the first mystery.
            for (var i = 0; i < 5; i++)
                Swipe(phone, 100);
            Assert.Contains("The Annunciation", Swipe(phone, 100));
            Assert.Contains("(image https://media.example/rosary/ros_joy1.jpg)", phone.Screen());

            // Two backs leave the prayer page and the mystery list, so tapping Rosary again builds
            // the list afresh and shows the saved position.
            phone.Run("back");
            phone.Run("back");
            screen = phone.Run("tap Rosary");
            Assert.Contains("- (image https://media.example/rosary/ros_joy_thumb.png)\n  Continue", screen);
            Assert.Contains("The Annunciation", Dismiss(phone, phone.Run("tap Continue")));

            // The path names the mysteries and a number for the prayer to open at.
            screen = phone.Run("open https://obvodor.example/rosary/luminous/71");
            Assert.Contains("== Luminous Mysteries (RosaryPage) ==", screen);
            Assert.Contains("The Baptism of Jesus", screen);
        }

        [Fact]
        public void TheDivineMercyChapletGoesFromTheSignOfTheCrossToTheOpeningPrayers()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            var screen = Dismiss(phone, phone.Run("tap Divine Mercy Chaplet"));
            Assert.Contains("(DivineMercyChapletPage)", screen);
            Assert.Contains("In the name of the Father", screen);
            // A single swipe forward from the sign of the cross reaches the opening prayers.
            screen = Swipe(phone, 100);
            Assert.Contains("Opening Prayers", screen);
            Assert.Contains("You expired, Jesus", screen);
        }
    }
}
