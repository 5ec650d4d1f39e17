/*
 * Formats and parses times with the invariant culture, so the strings do not change with the
 * device's regional settings. The current time comes from the device's local clock. The two string
 * forms are a date only, and a date with 24-hour time.
 */
using System;
using System.Globalization;

namespace SyreVik
{
    /// <summary>
    /// Local time and the "yyyy/MM/dd HH:mm:ss" strings the game stores times in.
    /// </summary>
    public static class DateTimeHelper
    {
        private const string DateFormat = "yyyy/MM/dd";
        private const string DateTimeFormat = "yyyy/MM/dd HH:mm:ss";

        public static DayOfWeek TodayOfWeek
        {
            get { return GetLocalTime().DayOfWeek; }
        }

        public static DateTime GetLocalTime()
        {
            return DateTime.Now;
        }

        public static string GetCurrentDate()
        {
            return GetLocalTime().ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public static string GetCurrentDateTime()
        {
            return GetLocalTime().ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime GetDate(string inDate)
        {
            // Keeps only the date part, with the time of day set to midnight.
            return TimeStringToDate(inDate).Date;
        }

        public static DateTime TimeStringToDate(string inTime)
        {
            // DateTime.Parse throws a FormatException when the string cannot be read as a date.
            return DateTime.Parse(inTime, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "HH:mm:ss", the hours not wrapped at a day.
        /// </summary>
        public static string SecondsToTimeString(int inSeconds)
        {
            TimeSpan span = TimeSpan.FromSeconds(inSeconds);
            // TotalHours keeps whole days in the hours: 90061 seconds is 25.01 hours and prints as
            // "25:01:01".
            return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        public static string SecondsToDateTimeString(int inSeconds, bool inShowSeconds = true)
        {
            return TimeSpanToDateTimeString(TimeSpan.FromSeconds(inSeconds), inShowSeconds);
        }

        /// <summary>
        /// "[d day ]HH:mm[:ss]".
        /// </summary>
        public static string TimeSpanToDateTimeString(TimeSpan inSpan, bool inShowSeconds = true)
        {
            // 90061 seconds gives "1d 01:01:01", or "1d 01:01" without seconds; under one day the
            // day part is left out.
            string text = inSpan.Days > 0 ? inSpan.Days + "d " : string.Empty;
            text += string.Format("{0:00}:{1:00}", inSpan.Hours, inSpan.Minutes);
            if (inShowSeconds)
                text += string.Format(":{0:00}", inSpan.Seconds);
            return text;
        }
    }
}
