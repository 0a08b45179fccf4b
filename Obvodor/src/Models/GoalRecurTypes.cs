/*
 * String constants for goal recurrence kinds, where monthly recurrence is split into a by-day and
 * a by-week variant.
 */
namespace Obvodor.Models
{
    public static class GoalRecurTypes
    {
        public const string Daily = "Daily";
        public const string Weekly = "Weekly";
        public const string MonthlyByDay = "MonthlyByDay";
        public const string MonthlyByWeek = "MonthlyByWeek";
        public const string Yearly = "Yearly";
    }
}
