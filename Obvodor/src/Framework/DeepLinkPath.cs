/*
 * Route paths for links into sections of the app, kept as constants so that link handling uses the
 * same strings everywhere.
 */
namespace Obvodor.Framework
{
 public static class DeepLinkPath
    {
        public const string Rosary = "/rosary";
        public const string Adoration = "/adoration";
        public const string Confession = "/confession";
        public const string MassTimes = "/masstimes";
        public const string Pope = "/pope";
        public const string Bible = "/bible";
        public const string Catechism = "/catechism";
        public const string Readings = "/readings";
        public const string Prayers = "/prayers";
        /// <summary>
        /// Support maps to the "/give" route.
        /// </summary>
        public const string Support = "/give";
        public const string Invite = "/invite";
        public const string Groups = "/groups";
        public const string Journeys = "/journeys";
        public const string Chaplet = "/chaplet";
        public const string Stations = "/stations";
        public const string NewInvite = "/invite/new";
        /// <summary>
        /// A bare segment with no slash; DivineMercy is Chaplet followed by "/" and this segment.
        /// </summary>
        public const string DivineMercyChaplet = "dmc";
        public const string DivineMercy = "/chaplet/dmc";
    }

}
