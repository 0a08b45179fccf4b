/*
 * Two sets of pathway string constants: the kinds of step, two of whose values contain spaces
 * unlike their field names, and the draft, submitted and approved plan statuses.
 */
namespace Obvodor.Models.Pathways
{
    public static class PathwayStepType
    {
        public const string None = "None";
        public const string Resource = "Resource";
        public const string Text = "Text";
        public const string OneOrMore = "One Or More";
        public const string MultChoice = "Multiple Choice";
    }

    public static class PlanStatus
    {
        public const string Draft = "Draft";
        public const string Submitted = "Submitted";
        public const string Approved = "Approved";
    }
}
