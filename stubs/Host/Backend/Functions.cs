// Stand-in for the app's Cloud Functions (HTTP triggers under Environment.CloudFunctionDomain): queryNearbyGroups,
// handleGroupAdminInvite and initInboxForExistingUser, working on the Firestore stand-in's store.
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
