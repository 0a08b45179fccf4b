/*
 * Holds five group kinds as string constants, each value spelled exactly like its field name.
 */
using Obvodor.Models.MassTimes;

namespace Obvodor.Models.Groups
{
    public static class GroupTypes
    {
        public const string Diocese = "Diocese";
        public const string Parish = "Parish";
        public const string School = "School";
        public const string Ministry = "Ministry";
        public const string Event = "Event";
    }
}
