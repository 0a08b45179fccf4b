/*
 * Holds the six reaction names as string constants, each spelled exactly like its own field name.
 */
using Xamarin.Forms;

namespace Obvodor.Models.Chats
{
    public static class ReactionType
    {
        public const string Heart = "Heart";
        public const string Like = "Like";
        public const string Praise = "Praise";
        public const string Wow = "Wow";
        public const string Mourn = "Mourn";
        public const string Joy = "Joy";
    }
}
