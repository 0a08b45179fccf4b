/*
 * Checks the text-to-link and link-to-page mappings against a running app, since both depend on
 * its language and state. ParseTags is called directly on a sentence with a Bible citation and a
 * catechism number. DeepLink.Parse is called inside Phone.Do for several URLs, and the results are
 * checked outside it for page type or failure. One invite link also leaves the inviter's id in
 * UserPrefs.
 */
using System;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Views.Bible;
using Obvodor.Views.Groups;
using Obvodor.Views.Invites;
using Xunit;

namespace Obvodor.Tests.Models
{
    /// <summary>
    /// Tags in a text become links, and links open pages: both read the running app (its language and state).
    /// </summary>
    [Collection("Phone")]
    public class TagIndexTests : IDisposable
    {
        /// <summary>
        /// A new app for each test, disposed by Dispose.
        /// </summary>
        readonly AtHome home = new AtHome();

        public void Dispose() => home.Dispose();

        [Fact]
        public void ABibleCitationAndACatechismNumberBecomeDeepLinks()
        {
            var text = "Read Jn 3:16-18 and CCC 1822 today";

            // URLs in the text are not turned into tags here.
            var tags = TagIndex.ParseTags(text, allowUrls: false, lang: "en");

            // Single requires exactly one Bible tag and one catechism tag.
            var verse = tags.Single(t => t.DeepLinkUrl.Contains("/bible/"));
            Assert.Equal("Jn 3:16-18", verse.Tag);
            // Start is the character offset of the tag in the text.
            Assert.Equal(text.IndexOf("Jn"), verse.Start);
            // The verse range 16-18 becomes two separate path segments after the chapter.
            Assert.Equal("https://obvodor.example/bible/50/3/16/18", verse.DeepLinkUrl);

            var paragraph = tags.Single(t => t.DeepLinkUrl.Contains("/catechism"));
            Assert.Equal("CCC 1822", paragraph.Tag);
            Assert.Equal("https://obvodor.example/catechism/1822", paragraph.DeepLinkUrl);
        }

        [Fact]
        public void LinksOfTheAppOpenTheirPagesAndOthersNone()
        {
            DeepLinkResult chapter = null, post = null, invite = null, unknown = null, tile = null;
            // The parses run inside Phone.Do; their results are kept in locals and checked
            // afterwards.
            home.Phone.Do(() =>
            {
                chapter = DeepLink.Parse("https://obvodor.example/bible/50/3");
                post = DeepLink.Parse("https://obvodor.example/groups/st-brendan/posts/p1");
                invite = DeepLink.Parse("https://obvodor.example/invite/group/claim1/user7");
                unknown = DeepLink.Parse("https://obvodor.example/nowhere");
                tile = DeepLink.Parse("https://app.example/bible");
            });

            // Either Bible page type is accepted for a chapter link.
            Assert.True(chapter.Page is WebBiblePage || chapter.Page is BookChapterPage);
            Assert.Equal("p1", Assert.IsType<PostViewer>(post.Page).PostId);
            Assert.IsType<ClaimLinkPopup>(invite.Page);
            // Parsing an invite link also records its last segment as the inviter.
            Assert.Equal("user7", UserPrefs.InvitedById);
            // An unknown path gives no result page, with Success false.
            Assert.False(unknown.Success);
            // A link on the other host also resolves: its bible path opens the table of contents.
            Assert.IsType<TableOfContentsPage>(tile.Page);
        }
    }
}
