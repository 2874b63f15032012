using System;
using System.Collections.Generic;


namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Help class for generate cron expressions.
    /// </summary>
    public static class CronExpressionHelper
    {
        // Schedule every 5 minutes
        private const string CONST_MINUTES_FORMAT = "0 0/{0} * 1/1 * ? *";

        // Schedule every 2 hours
        private const string CONST_HOURLY_EVERY_FORMAT = "0 0 0/{0} 1/1 * ? *";

        // Run every day at 1:30
        private const string CONST_HOURLY_AT_FORMAT = "0 {1} {0} 1/1 * ? *";

        // Run every two days at noon
        private const string CONST_DAILY_AT_WITH_WEEKENDS_FORMAT = "0 {2} {1} 1/{0} * ? *";

        // Run at noon that is not on a Saturday or Sunday
        private const string CONST_DAILY_AT_EXCLUDE_WEEKENDS_FORMAT = "0 {1} {0} ? * MON-FRI *";

        // Run at noon that is on a Sunday
        private const string CONST_WEEKLY_AT_FORMAT = "0 {1} {0} ? * {2} *";

        // Run at the first day every two month at 7:30 PM
        private const string CONST_MONTHLY_FORMAT = "0 {3} {2} {1} 1/{0} ? *";

         // Run at the first friday every two month at 7:30 PM
        private const string CONST_MONTHLY_OPTIONNAL_FORMAT = "0 {4} {3} ? 1/{2} {1}#{0} *";

        // Run every year on January 1 at 23:20
        private const string CONST_YEARLY_FORMAT = "0 {3} {2} {1} {0} ? *";

        // Run every year on the first Thursday of April at 11:20 am
        private const string CONST_YEARLY_OPTIONNAL_FORMAT = "0 {4} {3} ? {2} {1}#{0} *";

        /// <summary>
        /// Generate schedule expression, every X minutes.
        /// </summary>
        /// <param name="minutesInterval">Every X minute.</param>
        /// <returns>Format expression.</returns>
        public static string GetMinutes(int minutesInterval)
        {
            // Every format has seven space-separated fields: seconds, minutes, hours, day of
            // month, month, day of week, year. Exactly one of day of month and day of week is "?".
            // Arguments are inserted unchecked, so out-of-range values reach the expression as
            // given. For example, GetMinutes(5) gives "0 0/5 * 1/1 * ? *".
            return string.Format(CONST_MINUTES_FORMAT, minutesInterval);
        }

        /// <summary>
        /// Generate schedule expression, every Y hours. 
        /// </summary>
        /// <param name="everyHour">Every Y hour.</param>
        /// <returns>Format expression.</returns>
        public static string GetHourly(int everyHour)
        {
            // GetHourly(2) gives "0 0 0/2 1/1 * ? *", which fires on the hour every second hour
            // starting from hour 0.
            return string.Format(CONST_HOURLY_EVERY_FORMAT, everyHour);
        }

        /// <summary>
        /// Generate schedule expression, at hh:mm, every day.
        /// </summary>
        /// <param name="hour">Hour in full format. See <see cref="DateTime.Hour"/>.</param>
        /// <param name="minutes">Minutes. See <see cref="DateTime.Minute"/>.</param>
        /// <returns>Format expression.</returns>
        public static string GetHourly(int hour, int minutes)
        {
            // The format puts minutes ({1}) before hours ({0}) to follow the field order.
            // GetHourly(1, 30) gives "0 30 1 1/1 * ? *", daily at 1:30.
            return string.Format(CONST_HOURLY_AT_FORMAT, hour, minutes);
        }

        /// <summary>
        /// Generate schedule expression, every N (x days)(including weekends) at HH:mm.
        /// </summary>
        /// <param name="days">Day period.</param>
        /// <param name="hour">Hours at. See <see cref="DateTime.Hour"/>.</param>
        /// <param name="minutes">Minutes at. See <see cref="DateTime.Minute"/>.</param>
        /// <returns>Format expression.</returns>
        public static string GetDailyWithWeekends(int days, int hour, int minutes)
        {
            // GetDailyWithWeekends(2, 12, 0) gives "0 0 12 1/2 * ? *", every second day of the
            // month counting from the 1st, at noon.
            return string.Format(CONST_DAILY_AT_WITH_WEEKENDS_FORMAT, days, hour, minutes);
        }

        /// <summary>
        /// Generate schedule expression, every day without weekends(excluding weekends) at HH:mm.
        /// </summary>
        /// <param name="hour">Hours at. See <see cref="DateTime.Hour"/>.</param>
        /// <param name="minutes">Minutes at. See <see cref="DateTime.Minute"/>.</param>
        /// <returns>Format expression.</returns>
        public static string GetDailyWithoutWeekends(int hour, int minutes)
        {
            // GetDailyWithoutWeekends(12, 0) gives "0 0 12 ? * MON-FRI *".
            return string.Format(CONST_DAILY_AT_EXCLUDE_WEEKENDS_FORMAT, hour, minutes);
        }

        /// <summary>
        /// Generate schedule expression, every N week at HH:mm.
        /// </summary>
        /// <param name="hour">Hours at. See <see cref="DateTime.Hour"/>.</param>
        /// <param name="minutes">Minutes at. See <see cref="DateTime.Minute"/>.</param>
        /// <param name="week">Days of week. See <see cref="DayOfWeekShort"/>.</param>
        /// <returns>Format expression.</returns>
        public static string GetWeekley(int hour, int minutes, DayOfWeekShort[] week)
        {
            // Each day's enum name is upper-cased and joined with commas into the day-of-week
            // field, so member names must be abbreviations the cron parser accepts. Hour 12,
            // minutes 0 and two days whose names upper-case to MON and FRI give "0 0 12 ? *
            // MON,FRI *". An empty array leaves that field empty.
            var weeks = new List<string>();
            foreach (DayOfWeekShort w in week)
            {
                weeks.Add(w.ToString().ToUpper());
            }

            return string.Format(CONST_WEEKLY_AT_FORMAT, hour, minutes, string.Join(",", weeks.ToArray()));
        }

        /// <summary>
        /// Generate schedule expression, every month at HH:mm.
        /// </summary>
        /// <param name="month">Month period. Every X month.</param>
        /// <param name="day">Day in mouth. See <see cref="DateTime.Day"/>.</param>
        /// <param name="hour">Hour at. See <see cref="DateTime.Hour"/>.</param>
        /// <param name="minutes">Minutes at. See <see cref="DateTime.Minute"/>.</param>
        /// <returns>Format expression.</returns>
        public static string GetMonthly(int month, int day, int hour, int minutes)
        {
            // GetMonthly(2, 1, 19, 30) gives "0 30 19 1 1/2 ? *": the 1st of every second month at
            // 19:30.
            return string.Format(CONST_MONTHLY_FORMAT, month, day, hour, minutes);
        }

        /// <summary>
        /// Generate schedule expression, every month at HH:mm and week of month.
        /// </summary>
        /// <param name="wn">Week order in month. See <see cref="WeekNumber"/>.</param>
        /// <param name="dw">Day in week. Friday e.g. See <see cref="DayOfWeekShort"/>.</param>
        /// <param name="month">Month period.</param>
        /// <param name="hour">Hours at. See <see cref="DateTime.Hour"/>.</param>
        /// <param name="minutes">Minutes. See <see cref="DateTime.Minute"/>.</param>
        /// <returns>Format expression.</returns>
        public static string GetMonthly(WeekNumber wn, DayOfWeekShort dw, int month, int hour, int minutes)
        {
            // (int)wn becomes the N in "DAY#N", so WeekNumber's numeric values must be the week
            // positions the cron syntax expects. Here month is an interval, not a month number.
            return string.Format(CONST_MONTHLY_OPTIONNAL_FORMAT, (int)wn, dw.ToString().ToUpper(), month, hour, minutes);
        }

        /// <summary>
        /// Generate schedule expression, every year at HH:mm.
        /// </summary>
        /// <param name="month">Month.</param>
        /// <param name="day">Day.</param>
        /// <param name="hour">Hours at. See <see cref="DateTime.Hour"/>.</param>
        /// <param name="minutes">Minutes. See <see cref="DateTime.Minute"/>.</param>
        /// <returns>Format expression.</returns>
        public static string GetYearly(int month, int day, int hour, int minutes)
        {
            // Here month is a fixed month, not an interval. GetYearly(1, 1, 23, 20) gives "0 20 23
            // 1 1 ? *".
            return string.Format(CONST_YEARLY_FORMAT, month, day, hour, minutes);
        }

        /// <summary>
        /// Generate schedule expression, every year at HH:mm and week of month..
        /// </summary>
        /// <param name="wn">Week order in month. See <see cref="WeekNumber"/>.</param>
        /// <param name="dw">>Day in week. Friday e.g. See <see cref="DayOfWeekShort"/>.</param>
        /// <param name="month">Month.</param>
        /// <param name="hour">Hours at. See <see cref="DateTime.Hour"/>.</param>
        /// <param name="minutes">Minutes. See <see cref="DateTime.Minute"/>.</param>
        /// <returns>Format expression.</returns>
        public static string GetYearly(WeekNumber wn, DayOfWeekShort dw, int month, int hour, int minutes)
        {
            // Unlike the monthly overload, month is a fixed month number, e.g. 4 for April.
            return string.Format(CONST_YEARLY_OPTIONNAL_FORMAT, (int)wn, dw.ToString().ToUpper(), month, hour, minutes);
        }
    }
}
