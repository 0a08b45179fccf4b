/*
 * String tags that name the kinds of activity in the app, kept as constants so every use shares
 * one literal; Divine Mercy uses the short tag "dmc", the same segment DeepLinkPath uses for its
 * chaplet.
 */
namespace Obvodor
{
    public static class AppActivityType
    {
        public const string Home            = "home";
        public const string Adoration       = "adoration";
        public const string Rosary          = "rosary";
        public const string DivineMercy     = "dmc";
        public const string Bible           = "bible";
        public const string Readings        = "readings";
        public const string Catechism       = "catechism";
        public const string PrayerCard      = "prayer-card";
        public const string Intentions      = "intentions";
        public const string PrayerEvent     = "prayer-event";
        public const string Other           = "other";
    }
}
