// Stand-in for the app's Cloud Functions (HTTP triggers under Environment.CloudFunctionDomain): queryNearbyGroups,
// handleGroupAdminInvite and initInboxForExistingUser, and the Firestore triggers (members, messages and their reactions
// and plogs, admins and permissions, counters), working on the Firestore stand-in's store.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obvodor.Host.Firebase;

namespace Obvodor.Host.Backend
{
    public class Functions
    {
        const double KmPerMile = 1.609344;

        readonly Firestore firestore;

        /// <summary>
        /// The id of the app's official account, which writes the welcome message.
        /// </summary>
        public Func<string> OfficialUid { get; set; }

        public Functions(Firestore firestore)
        {
            this.firestore = firestore;
            // The triggers on chats/{id}/members/{uid} and users/{uid}: a new member is put in the chat's memberIndex (the
            // inbox lists it) and a deleted one taken out, and a user's pendingChatId is cleared once the user is a member
            // of that chat.
            firestore.Written += (path, doc) =>
            {
                var parts = path.Split('/');
                if (parts.Length == 4 && parts[0] == "chats" && parts[2] == "members" && firestore.Get("chats/" + parts[1]) != null)
                    firestore.Update("chats/" + parts[1], new System.Collections.Generic.Dictionary<string, object> { ["memberIndex." + parts[3]] = doc != null ? true : firestore.FieldValueDelete });
                else if (parts.Length == 2 && parts[0] == "users" && doc?["pendingChatId"]?.Type == JTokenType.String && firestore.Get($"chats/{doc["pendingChatId"]}/members/{parts[1]}") != null)
                    firestore.Update(path, new System.Collections.Generic.Dictionary<string, object> { ["pendingChatId"] = null });
            };
            // The trigger on chats/{id}/messages/{mid}: the chat's messageCount and lastMessage (the newest message's text).
            firestore.Written += (path, doc) =>
            {
                var parts = path.Split('/');
                if (parts.Length != 4 || parts[0] != "chats" || parts[2] != "messages" || firestore.Get("chats/" + parts[1]) == null)
                    return;
                var messages = firestore.List($"chats/{parts[1]}/messages").Select(m => m.Value).OrderBy(m => (DateTime?)m["createdAt"]).ToList();
                firestore.Update("chats/" + parts[1], new System.Collections.Generic.Dictionary<string, object> { ["messageCount"] = messages.Count, ["lastMessage"] = (string)messages.LastOrDefault()?["content"] });
            };
            // The trigger on a new chats/{id} (createdAt is updatedAt only on the write that makes it) that is not a direct
            // message: its owner (userId) becomes its first member and admin.
            firestore.Written += (path, doc) =>
            {
                var parts = path.Split('/');
                if (parts.Length != 2 || parts[0] != "chats" || doc?["userId"]?.Type != JTokenType.String || doc["isDirectMessage"]?.Type == JTokenType.Boolean && (bool)doc["isDirectMessage"]
                    || !JToken.DeepEquals(doc["createdAt"], doc["updatedAt"]))
                    return;
                var owner = firestore.Get("users/" + doc["userId"]) ?? new JObject();
                var stub = new JObject { ["displayName"] = $"{owner["firstName"]} {owner["lastName"]}".Trim(), ["thumbnail"] = owner["thumbnail"] };
                firestore.Set($"{path}/members/{doc["userId"]}", stub, false);
                firestore.Set($"{path}/admins/{doc["userId"]}", stub, false);
            };
            // The triggers on the admins/{uid} of a chat or group: while the record stands, permissions/{uid} gives the user
            // the Admin role on it and the member's or follower's isAdmin is true.
            firestore.Written += (path, doc) =>
            {
                var parts = path.Split('/');
                if (parts.Length != 4 || parts[0] != "chats" && parts[0] != "groups" && parts[0] != "journeys" || parts[2] != "admins")
                    return;
                var access = new JObject { ["type"] = parts[0] == "chats" ? "Chat" : "Group", ["title"] = firestore.Get(parts[0] + "/" + parts[1])?["name"], ["role"] = "Admin" };
                firestore.Set("permissions/" + parts[3], new System.Collections.Generic.Dictionary<string, object> { [parts[1]] = doc != null ? access : firestore.FieldValueDelete }, true);
                var record = $"{parts[0]}/{parts[1]}/{(parts[0] == "chats" ? "members" : "followers")}/{parts[3]}";
                if (firestore.Get(record) != null)
                    firestore.Update(record, new System.Collections.Generic.Dictionary<string, object> { ["isAdmin"] = doc != null });
            };
            // The triggers on a message's reactions/{uid} and plogs/{id}: the message's reactionsIndex (each user's reaction)
            // and plogsIndex (how often each user prayed) follow them.
            firestore.Written += (path, doc) =>
            {
                var parts = path.Split('/');
                var message = string.Join("/", parts.Take(parts.Length - 2));
                if (parts.Length < 6 || parts[parts.Length - 4] != "messages" || firestore.Get(message) == null)
                    return;
                if (parts[parts.Length - 2] == "reactions")
                    firestore.Update(message, new System.Collections.Generic.Dictionary<string, object> { ["reactionsIndex"] = new JObject(
                        firestore.List(message + "/reactions").Select(r => new JProperty(r.Key.Split('/').Last(), r.Value["type"]))) });
                else if (parts[parts.Length - 2] == "plogs")
                    firestore.Update(message, new System.Collections.Generic.Dictionary<string, object> { ["plogsIndex"] = new JObject(
                        firestore.List(message + "/plogs").GroupBy(p => (string)p.Value["userId"]).Select(g => new JProperty(g.Key, g.Count()))) });
            };
            // The stats job keeps userStats/{uid} as users and prayers (the documents of any plogs collection) are written:
            // userCount is the number of users whose invitedById is the user, totalUserCount those reached through invites
            // at any depth and deepestChain the longest invite chain below the user; plogCount is the number of the user's
            // prayers and totalPlogCount that of the user's and the whole invite tree's.
            firestore.Written += (path, doc) =>
            {
                var parts = path.Split('/');
                if (!(parts.Length == 2 && parts[0] == "users") && parts[parts.Length - 2] != "plogs")
                    return;
                var users = firestore.List("users");
                var invitees = users.ToLookup(u => (string)u.Value["invitedById"], u => u.Key.Split('/').Last());
                var plogs = firestore.ListGroup("plogs").ToLookup(p => (string)p.Value["userId"]);
                foreach (var user in users.Select(u => u.Key.Split('/').Last()))
                {
                    // The invite tree, level by level; a user already reached is not counted again.
                    var reached = new System.Collections.Generic.HashSet<string> { user };
                    var level = invitees[user].Where(reached.Add).ToList();
                    var userCount = level.Count;
                    var depth = 0;
                    for (; level.Count > 0; depth++)
                        level = level.SelectMany(u => invitees[u]).Where(reached.Add).ToList();
                    var stats = new JObject
                    {
                        ["userCount"] = userCount,
                        ["totalUserCount"] = reached.Count - 1,
                        ["deepestChain"] = depth,
                        ["plogCount"] = plogs[user].Count(),
                        ["totalPlogCount"] = reached.Sum(u => plogs[u].Count()),
                    };
                    var old = firestore.Get("userStats/" + user);
                    if (old == null || stats.Properties().Any(s => !JToken.DeepEquals(s.Value, old[s.Name])))
                        firestore.Set("userStats/" + user, stats, true);
                }
            };
            // The trigger on counters/{id}/users/{uid}: the counter's count is the number of users on the page.
            firestore.Written += (path, doc) =>
            {
                var parts = path.Split('/');
                if (parts.Length == 4 && parts[0] == "counters" && parts[2] == "users" && firestore.Get(parts[0] + "/" + parts[1]) != null)
                    firestore.Update(parts[0] + "/" + parts[1], new System.Collections.Generic.Dictionary<string, object> { ["count"] = firestore.List(parts[0] + "/" + parts[1] + "/users").Count });
            };
            // The triggers on a group's or journey's posts and followers, on a post's participants and on the messages of a
            // group, journey or post: the parent's postCount, followerCount, participantCount or messageCount is the number of
            // its documents.
            firestore.Written += (path, doc) =>
            {
                var parts = path.Split('/');
                var parent = string.Join("/", parts.Take(parts.Length - 2));
                var field = parts[0] != "groups" && parts[0] != "journeys" || parts.Length < 4 ? null
                    : parts.Length == 4 && parts[2] == "posts" ? "postCount" : parts.Length == 4 && parts[2] == "followers" ? "followerCount"
                    : parts.Length == 6 && parts[2] == "posts" && parts[4] == "participants" ? "participantCount"
                    : parts[parts.Length - 2] == "messages" ? "messageCount" : null;
                if (field != null && firestore.Get(parent) != null)
                    firestore.Update(parent, new System.Collections.Generic.Dictionary<string, object> { [field] = firestore.List(parent + "/" + parts[parts.Length - 2]).Count });
            };
        }

        public void MapTo(Server server, string path)
        {
            server.Map(path + "queryNearbyGroups", r => Server.Json(NearbyParishes(r.Params["latitude"], r.Params["longitude"], r.Params["radiusMi"])));
            server.Map(path + "handleGroupAdminInvite", r => HandleGroupAdminInvite(r));
            server.Map(path + "initInboxForExistingUser", r => InitInbox(r.Params["id"]));
        }

        static double? Number(string value) =>
            double.TryParse(value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : (double?)null;

        /// <summary>
        /// The parishes within the radius of the point, each as its document with "_id"; none without a point.
        /// </summary>
        JArray NearbyParishes(string latitude, string longitude, string radiusMi)
        {
            var lat = Number(latitude);
            var lon = Number(longitude);
            var radiusKm = (Number(radiusMi) ?? 25) * KmPerMile;
            var groups = firestore.List("groups").Where(g => lat != null && lon != null && (string)g.Value["type"] == "Parish"
                && g.Value.SelectToken("location.geopoint") is JObject point
                && Places.DistanceKm(lat.Value, lon.Value, (double)point["latitude"], (double)point["longitude"]) <= radiusKm);
            return new JArray(groups.Select(g =>
            {
                g.Value["_id"] = g.Key.Split('/').Last();
                return g.Value;
            }));
        }

        /// <summary>
        /// Mails the invitation to be an admin of the group (the mail is printed).
        /// </summary>
        Server.Response HandleGroupAdminInvite(Server.Request request)
        {
            var p = request.Params;
            Console.WriteLine($"Mail to {p["email"]}: {p["requestorName"]} ({p["requestorEmail"]}) invites you to be an admin of " +
                $"{p["groupName"]} ({p["groupType"]}, {p["groupId"]}) on Obvodor.");
            return Server.Json(new { success = true });
        }

        /// <summary>
        /// Gives a user without chats the direct chat with the official account, opened by a welcome message.
        /// </summary>
        Server.Response InitInbox(string userId)
        {
            var user = userId == null ? null : firestore.Get("users/" + userId);
            if (user == null)
                return Server.Json(new { error = "No such user" }, 404);
            var officialId = OfficialUid();
            var chatId = string.Join("_", new[] { userId, officialId }.OrderBy(id => id, StringComparer.Ordinal));
            if (firestore.Get("chats/" + chatId) != null)
                return Server.Json(new { success = true, chatId });
            var official = firestore.Get("users/" + officialId) ?? new JObject { ["firstName"] = "Obvodor" };
            string Name(JObject u) => $"{u["firstName"]} {u["lastName"]}".Trim();
            const string welcome = "Welcome to Obvodor! Write to us here any time.";
            firestore.Set("chats/" + chatId, new JObject
            {
                ["name"] = Name(official),
                ["thumbUrl"] = official["thumbnail"],
                ["userId"] = officialId,
                ["isDirectMessage"] = true,
                ["memberIndex"] = new JObject { [userId] = true, [officialId] = true },
                ["directMembers"] = new JObject
                {
                    [userId] = new JObject { ["index"] = true, ["displayName"] = Name(user), ["thumbnail"] = user["thumbnail"] },
                    [officialId] = new JObject { ["index"] = true, ["displayName"] = Name(official), ["thumbnail"] = official["thumbnail"] },
                },
                ["lastMessage"] = welcome,
                ["messageCount"] = 1,
            }, false);
            firestore.Set($"chats/{chatId}/messages/{StandIn.RandomId(20)}", new JObject
            {
                ["content"] = welcome,
                ["type"] = "Text",
                ["userId"] = officialId,
                ["userName"] = Name(official),
                ["userThumbnail"] = official["thumbnail"],
            }, false);
            return Server.Json(new { success = true, chatId });
        }
    }
}
