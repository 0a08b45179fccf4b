/*
 * Tests member lists and search, profile questions, admin actions and parish claims through the
 * Phone harness and the backend Store. A test gets admin rights in one of two ways. MakeAdmin
 * writes a permissions document for the current user, while SignInAsTheAdmin signs out and signs
 * in as the seed's admin account. JoinTheChoir follows the private choir group with notifications.
 * Each test owns a fresh AtHome, which is disposed with the instance.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Groups
{
    /// <summary>
    /// Members and admins: the member list and its search, profiles, the private St. Brendan Choir and its questions,
    /// the admin's settings (group info, tabs, questions) as the seed's admin of St. Brendan and its choir, and claiming a
    /// parish that has no admin.
    /// </summary>
    [Collection("Phone")]
    public class MemberAndAdminTests : IDisposable
    {
        readonly AtHome home = new AtHome();

        public void Dispose() => home.Dispose();

        string Uid => home.Phone.Auth.CurrentUser.Uid;

        /// <summary>
        /// Writes, inside phone.Do, a permission for the group with type Group, the group id as its
        /// title and the Admin role.
        /// </summary>
        void MakeAdmin(string groupId) => home.Phone.Do(() => Store.Set("permissions/" + Uid,
            new JObject { [groupId] = new JObject { ["type"] = "Group", ["title"] = groupId, ["role"] = "Admin" } }, true));

        /// <summary>
        /// Anna signs out and the seed's admin, Clare Walsh, signs in.
        /// </summary>
        void SignInAsTheAdmin()
        {
            home.Phone.Run("tap {UserCircle}");
            home.Phone.Run("tap Log Out");
            home.Phone.Run("tap Get Started");
            home.Phone.Run("tap Continue with Email");
            home.Phone.Run("type Email = clare@example.org");
            // The email sign-in lands on the Home tab, which confirms the admin is signed in.
            Assert.Contains("tabs: *Home*", home.Phone.Run("type Password = brendan123"));
        }

        void JoinTheChoir()
        {
            home.Phone.Run("open https://obvodor.example/groups/st-brendan-choir");
            home.Phone.Run("tap Follow");
            // Following the private group chooses plain notifications.
            home.Phone.Run("tap Receive Notifications");
        }

        [Fact]
        public void MembersOfAPrivateGroupAreFoundByTheirAnswers()
        {
            JoinTheChoir();
            var screen = home.Phone.Run("tap Members");
            Assert.Contains("- (image https://images.example/images/user-thumb.png)\n  Peter Hale", screen);
            Assert.Contains("Advanced Search", home.Phone.Run("tap Search Members"));
            // Picking a voice answer filters members by the profile answers they have stored.
            home.Phone.Run("pick 1 = Alto");
            screen = home.Phone.Run("tap Search");

            // Exactly one member matches the chosen answer.
            Assert.Contains("Showing Results: 1", screen);
            Assert.Contains("Maria Lopez", screen);
            Assert.DoesNotContain("Peter Hale", screen);
        }

        [Fact]
        public void AnAdminMakesAMemberAdminThenRemovesThem()
        {
            // The test user gains admin rights without signing in as another account.
            MakeAdmin("st-brendan");
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            home.Phone.Run("tap Members");
            home.Phone.Run("tap Maria Lopez");
            home.Phone.Run("tap Settings");
            // Make Admin marks the member with a crown and writes an admins entry holding the
            // display name.
            Assert.Contains("[{Crown}]", home.Phone.Run("tap Make Admin"));
            Assert.Equal("Maria Lopez", (string)Store.Get("groups/st-brendan/admins/maria-lopez")["displayName"]);

            home.Phone.Run("tap Maria Lopez");
            home.Phone.Run("tap Settings");
            Assert.Contains("-- alert: Remove Member --", home.Phone.Run("tap Remove Member"));
            // Removing asks first and then returns to the group; both the follower entry and the
            // admin entry are gone.
            Assert.Contains("(GroupProfilePage)", home.Phone.Run("answer Yes"));
            Assert.Null(Store.Get("groups/st-brendan/followers/maria-lopez"));
            Assert.Null(Store.Get("groups/st-brendan/admins/maria-lopez"));
        }

        [Fact]
        public void MyAnswersInAPrivateGroupNeedTheRequiredOnes()
        {
            // Before following there are no answers to show or save.
            home.Phone.Run("open https://obvodor.example/groups/st-brendan-choir");
            home.Phone.Run("tap Settings");
            // Starts out empty so the value assigned inside the lambda can be read after Printed
            // returns.
            var screen = "";
            // Before following, opening one's own profile must not print an app failure and shows
            // no Save button.
            Assert.DoesNotContain("The app failed", Goals.GoalTests.Printed(() => screen = home.Phone.Run("tap My Profile")));
            Assert.Contains("(FollowerProfilePage)", screen);
            Assert.DoesNotContain("[Save]", screen);
            home.Phone.Run("back");

            JoinTheChoir();
            home.Phone.Run("tap Settings");
            Assert.Contains("(FollowerProfilePage)", home.Phone.Run("tap My Profile"));
            // Saving while a required question is blank shows an alert.
            Assert.Contains("Please fill in all required fields.", home.Phone.Run("tap Save"));
            home.Phone.Run("answer OK");
            home.Phone.Run("pick 1 = Soprano");
            home.Phone.Run("type 3 = Violin");
            Assert.Contains("(GroupProfilePage)", home.Phone.Run("tap Save"));

            // The picked answer and the typed answer are stored under the question keys voice and
            // instrument.
            var answers = Store.Get($"groups/st-brendan-choir/followers/{Uid}")["profileFields"];
            Assert.Equal("Soprano", (string)answers["voice"]);
            Assert.Equal("Violin", (string)answers["instrument"]);
        }

        [Fact]
        public void LeavingFromOnesOwnProfileLeavesTheWholeGroup()
        {
            JoinTheChoir();
            home.Phone.Run("tap Members");
            home.Phone.Run("tap Anna Novak");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Leave Group");
            home.Phone.Run("answer Yes");

            Assert.Null(Store.Get($"groups/st-brendan-choir/followers/{Uid}"));
            // Leaving removes the following entry from the user's preferences, unsubscribes the
            // group's post topic and brings back the Follow button.
            Assert.Null(Store.Get("users/" + Uid)["preferences"]["following"]["st-brendan-choir"]);
            Assert.DoesNotContain("groups_st-brendan-choir_posts", ((Messaging)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.IMessaging>()).Topics);
            Assert.Contains("[Follow]", home.Phone.Run("open https://obvodor.example/groups/st-brendan-choir"));
        }

        [Fact]
        public void AnAdminChangesTheGroupInfoAndItsTabs()
        {
            SignInAsTheAdmin();
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            home.Phone.Run("tap Settings");
            Assert.Contains("(GroupProfileEditorPage)", home.Phone.Run("tap Group Info"));
            // The phone number is typed into the named entry, and saving writes it to the group's
            // profile.
            home.Phone.Run("type PhoneEntry = (217) 555-0199");
            Assert.Contains("(217) 555-0199 (tap)", home.Phone.Run("tap Save"));
            Assert.Equal("(217) 555-0199", (string)Store.Get("groups/st-brendan")["profile"]["phone"]);

            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Tabs");
            // The new Youth tab is added after the existing tabs.
            home.Phone.Run("tap {Plus}");
            home.Phone.Run("type TabNameEntry = Youth");
            home.Phone.Run("tap Done");
            home.Phone.Run("tap Mass Times");
            // Picking position 1 moves Mass Times to the front; once Bulletin is deleted, the
            // stored tabs are Mass Times then Youth, while Community and Members still show before
            // them on the page.
            home.Phone.Run("pick 1 = 1");
            home.Phone.Run("tap Done");
            home.Phone.Run("tap Bulletin");
            home.Phone.Run("tap Delete");

            var tabs = ((JArray)Store.Get("groups/st-brendan")["tabs"]).Select(t => (string)t["name"]);
            Assert.Equal(new[] { "Mass Times", "Youth" }, tabs);
            Assert.Contains("Members (tap)\n  Mass Times (tap)\n  Youth (tap)", home.Phone.Run("back"));
        }

        [Fact]
        public void AnAdminAddsAndDeletesProfileQuestions()
        {
            SignInAsTheAdmin();
            home.Phone.Run("open https://obvodor.example/groups/st-brendan-choir");
            home.Phone.Run("tap Settings");
            // A star after a question's name marks it as required.
            Assert.Contains("- Voice part *\n  Multiple Choice", home.Phone.Run("tap Profile Fields"));
            home.Phone.Run("tap {Plus}");
            // Choosing Multiple Choice shows a button for adding choices.
            Assert.Contains("[{PlusCircle}]", home.Phone.Run("pick 1 = Multiple Choice"));
            home.Phone.Run("type FieldNameEntry = Years in choir");
            home.Phone.Run("pick 1 = Short Answer");
            home.Phone.Run("toggle Required");
            Assert.Contains("- Years in choir *\n  Short Answer", home.Phone.Run("tap Done"));
            Assert.Contains("<Current Position ▾", home.Phone.Run("tap Instrument"));
            // Deleting the Instrument question leaves the original voice question and the new one.
            home.Phone.Run("tap Delete");

            var fields = ((JArray)Store.Get("groups/st-brendan-choir")["profileFields"]).ToList();
            Assert.Equal(new[] { "Voice part", "Years in choir" }, fields.Select(f => (string)f["name"]));
            Assert.True((bool)fields[1]["isRequired"]);
            // The type label Short Answer is stored without its space.
            Assert.Equal("ShortAnswer", (string)fields[1]["type"]);
        }

        [Fact]
        public void ANonAdminClaimsAParishOrInvitesItsAdmin()
        {
            home.Phone.Run("open https://obvodor.example/groups/holy-family");
            // A group with no admin offers a claim prompt.
            Assert.Contains("[I am an admin]", home.Phone.Run("tap Get my group online"));
            Assert.Contains("Your request is being reviewed.", home.Phone.Run("answer I am an admin"));
            home.Phone.Run("answer OK");
            // The claim's id joins the user id and the group id with an underscore, and the claim
            // starts out unapproved.
            var claim = Store.Get($"groupAdmins/{Uid}_holy-family");
            Assert.Equal("holy-family", (string)claim["group"]["id"]);
            Assert.False((bool)claim["isApproved"]);

            home.Phone.Run("tap Get my group online");
            home.Phone.Run("answer Invite someone");
            home.Phone.Run("type Email = pastor@holyfamily.example");
            var screen = home.Phone.Run("tap Invite");
            Assert.Contains("Here's your admin invite link", screen);
            // The invite link shown on screen has a links path.
            Assert.Contains("/links/", screen);
        }
    }
}
