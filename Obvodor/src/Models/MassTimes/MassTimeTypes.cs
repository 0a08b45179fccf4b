/*
 * Mass schedule categories as string constants whose values are spaced or plural labels that often
 * differ from the field names, so match against the constant and not the identifier text.
 */
namespace Obvodor.Models.MassTimes
{
    public static class MassTimeTypes
    {
        public const string Weekend = "Weekend";
        public const string Weekday = "Week Days";
        public const string Confession = "Confessions";
        public const string Adoration = "Adorations";
        public const string HolyDay = "Holy Days";
        public const string HolyDayVigil = "Vigil for Holy Days";
    }
}
