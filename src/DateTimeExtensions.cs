using System;
using System.Globalization;

namespace meltetix
{
    /// <summary>
    /// Dates and times as the server carries them: dates as "yyyyMMdd" (text, or the same digits
    /// as an int, 20240115), times as "HHmmss" (text, or an int, 80000 for 08:00:00, where the
    /// text may also lose its leading zero).
    /// </summary>
    public static class DateTimeExtensions
    {
        private const string DateFormat = "yyyyMMdd";
        private const string TimeFormat = "HHmmss";

        /// <summary>
        /// 15 January 2024 gives 20240115.
        /// </summary>
        public static int ToDateInt(this DateTime date)
        {
            return date.Year * 10000 + date.Month * 100 + date.Day;
        }

        /// <summary>
        /// 08:05:30 gives 80530.
        /// </summary>
        public static int ToTimeInt(this DateTime time)
        {
            return time.Hour * 10000 + time.Minute * 100 + time.Second;
        }

        /// <summary>
        /// 15 January 2024 gives "20240115".
        /// </summary>
        public static string ToDateString(this DateTime date)
        {
            return date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 08:05:30 gives "080530".
        /// </summary>
        public static string ToTimeString(this DateTime time)
        {
            return time.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unix seconds of a local date and time.
        /// </summary>
        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Local)).ToUnixTimeSeconds();
        }

        /// <summary>
        /// "20240115" gives 15 January 2024; null when the text is not such a date.
        /// </summary>
        public static DateTime? ToDate(this string date)
        {
            DateTime result;
            if (DateTime.TryParseExact(date, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// 20240115 gives 15 January 2024; null when the number is not such a date.
        /// </summary>
        public static DateTime? ToDate(this int? date)
        {
            return date?.ToString(CultureInfo.InvariantCulture).ToDate();
        }

        /// <summary>
        /// "080530" or "80530" gives today's date at 08:05:30 (only its TimeOfDay is read);
        /// midnight when the text is not such a time.
        /// </summary>
        public static DateTime FromStringToTime(this string time)
        {
            DateTime result;
            if (time != null && DateTime.TryParseExact(time.PadLeft(6, '0'), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out result))
            {
                return DateTime.Today.Add(result.TimeOfDay);
            }
            return DateTime.Today;
        }

        /// <summary>
        /// The date "20240115" with the time "080530" gives 15 January 2024 08:05:30; null when
        /// the date is not such a date.
        /// </summary>
        public static DateTime? FormatDateTime(this string date, string time)
        {
            var day = date.ToDate();
            if (day == null)
            {
                return null;
            }
            return day.Value.Add(time.FromStringToTime().TimeOfDay);
        }
    }
}
