/*
 * Stores and claims invitations that link a user to a chat, group or journey document in
 * Firestore. Subclasses map the abstract DocumentId and DocumentName onto their own JSON keys.
 * UpsertAsync writes an invite to its subtype's collection. ClaimAsync reads one back by
 * collection name and id, then enrolls the signed-in user by adding a chat Member record,
 * following the target, or both.
 */
using System;
using System.Threading.Tasks;
using Obvodor.Framework.Google;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;

namespace Obvodor.Models.Invites
{
    public abstract class Invite : BaseModel
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        /// <summary>
        /// Abstract so each subclass can serialize the target id under its own JSON key, as
        /// JourneyInvite does with "journeyId".
        /// </summary>
        [JsonProperty("documentId")]
        public abstract string DocumentId { get; set; }

        [JsonProperty("documentName")]
        public abstract string DocumentName { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// AddAsync takes its model by ref and needs the concrete type, so the instance is
        /// pattern-matched into a typed local. An Invite of any other subtype writes nothing.
        /// </summary>
        public override async Task UpsertAsync(bool overwrite = false)
        {
            if (this is ChatInvite chatInvite) await GetCollectionRef<ChatInvite>().AddAsync(ref chatInvite, overwrite);
            else if (this is GroupInvite groupInvite) await GetCollectionRef<GroupInvite>().AddAsync(ref groupInvite, overwrite);
            else if (this is JourneyInvite journeyInvite) await GetCollectionRef<JourneyInvite>().AddAsync(ref journeyInvite, overwrite);
        }

        public class ClaimResult
        {
            public string Id { get; set; }

            public string ErrorReason { get; set; }
        }

        /// <summary>
        /// Returns null when the document is missing or enrollment throws a non-permission error.
        /// The collection name picks the concrete type, and any name other than the chat or group
        /// collection is read as a JourneyInvite.
        /// </summary>
        public static async Task<Invite> ClaimAsync(string inviteId, string inviteCollection)
        {
            Invite invite = null;

            if (inviteCollection == GetCollectionName<ChatInvite>()) invite = (await Framework.Google.Firebase.Firestore.GetCollection<ChatInvite>(inviteCollection).GetDocument(inviteId).GetAsync())?.ModelFromData();
            else if (inviteCollection == GetCollectionName<GroupInvite>()) invite = (await Framework.Google.Firebase.Firestore.GetCollection<GroupInvite>(inviteCollection).GetDocument(inviteId).GetAsync())?.ModelFromData();
            else invite = (await Framework.Google.Firebase.Firestore.GetCollection<JourneyInvite>(inviteCollection).GetDocument(inviteId).GetAsync())?.ModelFromData();

            if (invite is null) return null;

            try
            {
                if (invite is ChatInvite chatInvite)
                {
                    // The member record carries the invite id, tying the new membership to the
                    // invite that granted it.
                    Member member = new Member(App.State.AuthUser) { InviteId = inviteId };
                    await Framework.Google.Firebase.Firestore.GetCollection<Chat>().GetDocument(invite.DocumentId).GetCollection<Member>().AddAsync(ref member, false);

                    // A chat invite may also name a journey. Following it passes the chat id last,
                    // as group and journey claims pass their small group chat id.
                    if (!String.IsNullOrWhiteSpace(chatInvite.JourneyId))
                    {
                        await App.State.AuthUser.FollowAsync((await Framework.Google.Firebase.Firestore.GetCollection<Journey>().GetDocument(chatInvite.JourneyId).GetAsync()).ModelFromData(), true, false, inviteId, invite.DocumentId);
                    }
                }
                else if (invite is GroupInvite groupInvite)
                {
                    // Group and journey claims follow the target first, then join its small group
                    // chat only when one is set.
                    await App.State.AuthUser.FollowAsync((await Framework.Google.Firebase.Firestore.GetCollection<Group>().GetDocument(invite.DocumentId).GetAsync()).ModelFromData(), true, false, inviteId, groupInvite.SmallGroupChatId);

                    if (!String.IsNullOrWhiteSpace(groupInvite.SmallGroupChatId))
                    {
                        Member member = new Member(App.State.AuthUser) { InviteId = inviteId };
                        await Framework.Google.Firebase.Firestore.GetCollection<Chat>().GetDocument(groupInvite.SmallGroupChatId).GetCollection<Member>().AddAsync(ref member, false);
                    }
                }
                else if (invite is JourneyInvite journeyInvite)
                {
                    await App.State.AuthUser.FollowAsync((await Framework.Google.Firebase.Firestore.GetCollection<Journey>().GetDocument(invite.DocumentId).GetAsync()).ModelFromData(), true, false, inviteId, journeyInvite.SmallGroupChatId);

                    if (!String.IsNullOrWhiteSpace(journeyInvite.SmallGroupChatId))
                    {
                        Member member = new Member(App.State.AuthUser) { InviteId = inviteId };
                        await Framework.Google.Firebase.Firestore.GetCollection<Chat>().GetDocument(journeyInvite.SmallGroupChatId).GetCollection<Member>().AddAsync(ref member, false);
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors whose message mentions "permission" are swallowed and the invite is still
                // returned. Any other error is printed and yields null.
                if (!exc.Message.Contains("permission"))
                {
                    System.Console.WriteLine(exc);
                    return null;
                }
            }

            return invite;
        }
    }
}
