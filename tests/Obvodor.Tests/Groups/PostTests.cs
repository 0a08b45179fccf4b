/*
 * Drives the app through text commands to check a seeded parish group's posts: commenting on an
 * announcement, following and deleting a link post, an admin writing, editing and deleting a post,
 * and custom and web tabs. Each Run call performs one user action and returns the screen as text,
 * which the asserts search for page markers and content. Store reads the backend afterwards to
 * confirm what the UI wrote. MakeAdmin writes a permission record before the group page is
 * reopened, so the page is rebuilt with the admin role. The xUnit "Phone" collection keeps these
 * tests from running in parallel with the other phone-driven classes.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Groups
{
    /// <summary>
    /// The posts of St. Brendan Parish: reading and commenting, challenge posts, link posts, custom tabs, and the
    /// admin's post editor.
    /// </summary>
    [Collection("Phone")]
    public class PostTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so every test
        /// starts with its own signed-in home screen.
        /// </summary>
        readonly AtHome home = new AtHome();

        public void Dispose() => home.Dispose();

        /// <summary>
        /// Read from the current user on each use, not cached.
        /// </summary>
        string Uid => home.Phone.Auth.CurrentUser.Uid;

        /// <summary>
        /// The backend gives Anna the admin role of the group.
        /// </summary>
        void MakeAdmin(string groupId) => home.Phone.Do(() => Store.Set("permissions/" + Uid,
            new JObject { [groupId] = new JObject { ["type"] = "Group", ["title"] = groupId, ["role"] = "Admin" } }, true));

        [Fact]
        public void ACommentOnAnAnnouncementGoesAboveTheOlderOnes()
        {
            // This route reaches the post through the comment tab's group list rather than by
            // opening a deep link.
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap St. Brendan Parish");
            var screen = home.Phone.Run("tap Advent penance service");
            Assert.Contains("== Advent penance service (PostViewer) ==", screen);
            Assert.Contains("Will there be a Spanish-speaking priest?", screen);

            // An empty comment is not sent.
            home.Phone.Run("tap {PaperPlane}");
            // "type 1" fills the first text field on the screen, here the comment box.
            home.Phone.Run("type 1 = Yes, Fr. Luis comes.");
            screen = home.Phone.Run("tap {PaperPlane}");

            // The new comment must come before the older seeded question in the rendered text, so
            // the newest comments are listed first.
            Assert.True(screen.IndexOf("Yes, Fr. Luis comes.") < screen.IndexOf("Will there be a Spanish-speaking priest?"), screen);
            // Only messages from the current user are kept, so the seeded comments do not count.
            // Single then requires that exactly one comment was stored, which also shows the
            // earlier empty send stored nothing.
            var mine = Store.List("groups/st-brendan/posts/advent-penance/messages").Where(m => (string)m.Value["userId"] == Uid).ToList();
            Assert.Equal("Yes, Fr. Luis comes.", (string)mine.Single().Value["content"]);
            // Opening the post also records the user as a viewer of it.
            Assert.NotNull(Store.Get($"groups/st-brendan/posts/advent-penance/viewers/{Uid}"));
        }

        [Fact]
        public void ALinkPostOpensTheBrowserAndAnAdminCanDeleteIt()
        {
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            // Opening the browser shows up only as console output, so stdout is captured while the
            // link post is tapped.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                home.Phone.Run("tap Volunteer form");
            }
            finally
            {
                // Restored in finally so a failing tap does not leave the console redirected for
                // later tests.
                Console.SetOut(console);
            }
            Assert.Contains("Browser opens https://stbrendan.example/volunteer", output.ToString());

            // The admin role is granted only after the non-admin tap, and the group is reopened so
            // the page picks it up.
            MakeAdmin("st-brendan");
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            // For an admin, the same tap offers an Actions choice instead of opening the browser.
            Assert.Contains("-- choose: Actions --", home.Phone.Run("tap Volunteer form"));
            var screen = home.Phone.Run("answer Delete");

            Assert.DoesNotContain("Volunteer form", screen);
            Assert.Null(Store.Get("groups/st-brendan/posts/volunteer-form"));
            // Deleting removes the post and also its entry in the group's customLinks, which must
            // remain as an empty object for the cast to succeed.
            Assert.Empty((JObject)Store.Get("groups/st-brendan")["customLinks"]);
        }

        [Fact]
        public void AnAdminWritesEditsAndDeletesAPost()
        {
            MakeAdmin("st-brendan");
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            // The pencil icon appears once the user is an admin.
            Assert.Contains("(PostEditor)", home.Phone.Run("tap {Pencil}"));
            // Posting without a title raises an alert, which the next line dismisses.
            Assert.Contains("Please enter a title.", home.Phone.Run("tap Post"));
            home.Phone.Run("answer OK");
            home.Phone.Run("type 1 = Parish picnic");
            home.Phone.Run("type 2 = Sunday after the 10 am Mass.");
            var screen = home.Phone.Run("tap Post");

            Assert.Contains("- Parish picnic", screen);
            // The stored post is found by its title. Its full store path is kept for the checks
            // after the edit and the delete.
            var (path, post) = Store.List("groups/st-brendan/posts").Single(p => (string)p.Value["title"] == "Parish picnic");
            // A post written from the group page is filed under the Announcements tab.
            Assert.Equal("Announcements", (string)post["tabId"]);

            home.Phone.Run("tap Parish picnic");
            home.Phone.Run("tap Settings");
            // The editor is reached through the post's Settings menu.
            home.Phone.Run("tap Edit Post");
            home.Phone.Run("type 2 = Sunday after the 10 am and noon Masses.");
            Assert.Contains("Sunday after the 10 am and noon Masses.", home.Phone.Run("tap Save"));
            // The edit rewrites the content at the same path, so no second post is created.
            Assert.Equal("Sunday after the 10 am and noon Masses.", (string)Store.Get(path)["content"]);

            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Edit Post");
            // Delete in the editor returns to the group page, where the post is no longer listed.
            screen = home.Phone.Run("tap Delete");
            Assert.Contains("(GroupProfilePage)", screen);
            Assert.DoesNotContain("Parish picnic", screen);
            Assert.Null(Store.Get(path));
        }

        [Fact]
        public void ACustomTabListsItsOwnPostsAndAWebTabShowsItsPage()
        {
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            // A custom tab opens its own TabViewer page.
            var screen = home.Phone.Run("tap Bulletin");
            Assert.Contains("== Bulletin (TabViewer) ==", screen);
            Assert.Contains("- Bulletin for December 14", screen);
            // A post from another tab must not appear, which shows the tab filters by its own
            // posts.
            Assert.DoesNotContain("Christmas Mass times", screen);

            home.Phone.Run("back");
            // A web tab displays a page at its URL instead of listing posts.
            Assert.Contains("(web https://stbrendan.example/mass-times)", home.Phone.Run("tap Mass Times"));
        }
    }
}
