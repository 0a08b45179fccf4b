/*
 * Holds the two invite kind strings, "link" and "shortcode", as static fields.
 */
namespace Obvodor.Models.Invites
{
    public class InviteType
    {
        public static string Link = "link";
        public static string ShortCode = "shortcode";
    }
}
