namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Days of week, named as cron expressions write them.
    /// </summary>
    public enum DayOfWeekShort
    {
        /// <summary>
        /// Sun is 0 through Sat 6, matching System.DayOfWeek and cron day numbers.
        /// </summary>
        Sun,
        Mon,
        Tue,
        Wed,
        Thu,
        Fri,
        Sat
    }

    /// <summary>
    /// Week order in month.
    /// </summary>
    public enum WeekNumber
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5
    }
}
