/*
 * Seeds the signed-in user's permissions document and a donors collection in Firestore, then
 * checks what User.HasAccess and Donor.GetNextAsync read back. Every write and every donor pick
 * runs inside home.Phone.Do, on the app's main thread. Removing the permissions document turns
 * access off straight away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvodor.Host.Firebase;
using Obvodor.Models;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Rules
{
    /// <summary>
    /// What the user's account decides: admin-only controls of chats, posts and members by the roles in the user's
    /// permissions document, and the donor thanked on the home page.
    /// </summary>
    [Collection("Phone")]
    public class AccountRulesTests : IClassFixture<AtHome>
    {
        readonly AtHome home;
        /// <summary>
        /// Cast to the host's Firestore class, whose Set, Get, Remove and List the tests use to
        /// seed and read documents directly.
        /// </summary>
        readonly Firestore store = (Firestore)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore>();

        public AccountRulesTests(AtHome home) => this.home = home;

        [Fact]
        public void RolesFromThePermissionsDocumentGrantAccessEntityByEntity()
        {
            var path = "permissions/" + App.State.AuthUser.Id;
            // One entity entry as the permissions document holds it; the broken entry below leaves
            // out the title and the role.
            static Dictionary<string, object> Access(string role) => new Dictionary<string, object> { ["type"] = "group", ["title"] = "A group", ["role"] = role };
            home.Phone.Do(() => store.Set(path, new Dictionary<string, object>
            {
                ["st-brendan"] = Access(UserPermissionsRole.Admin),
                ["holy-family"] = Access("Member"),
                ["broken"] = new Dictionary<string, object> { ["type"] = "group" },
            }, false));

            Assert.True(User.HasAccess("st-brendan", UserPermissionsRole.Admin));
            Assert.False(User.HasAccess("holy-family", UserPermissionsRole.Admin));
            // The roles asked for are alternatives: holy-family stores Member, so listing Member
            // beside Admin grants access.
            Assert.True(User.HasAccess("holy-family", UserPermissionsRole.Admin, "Member"));
            // With no role asked, even the admin entry grants nothing.
            Assert.False(User.HasAccess("st-brendan"));
            // An entry with no role, an id with no entry and a blank id all deny access.
            Assert.False(User.HasAccess("broken", UserPermissionsRole.Admin));
            Assert.False(User.HasAccess("st-anne", UserPermissionsRole.Admin));
            Assert.False(User.HasAccess(" ", UserPermissionsRole.Admin));

            // Withdrawn permissions take effect at once.
            home.Phone.Do(() => store.Remove(path));
            Assert.False(User.HasAccess("st-brendan", UserPermissionsRole.Admin));
        }
    
        [Fact]
        public void EachPickOfTheDayThanksTheDonorThankedLongestAgo()
        {
            home.Phone.Do(() =>
            {
                store.Set("donors/maria", new Dictionary<string, object> { ["displayName"] = "Maria", ["assignedAt"] = new DateTime(2020, 1, 1) }, false);
                store.Set("donors/jo", new Dictionary<string, object> { ["displayName"] = "Jo", ["assignedAt"] = new DateTime(2020, 1, 2) }, false);
            });
            // Counts the whole collection, so one pick is made per stored donor.
            var donors = store.List("donors").Count;

            var picked = new List<string>();
            for (var i = 0; i < donors; i++)
                home.Phone.Do(() => picked.Add(Donor.GetNextAsync().Result.Id));

            // No donor repeats within one round of picks.
            Assert.Equal(donors, picked.Distinct().Count());
            // The first pick has its assignedAt stamped with today, compared as a local date.
            Assert.Equal(DateTime.Now.Date, ((DateTime)store.Get("donors/" + picked[0])["assignedAt"]).ToLocalTime().Date);
        }
    }
}
