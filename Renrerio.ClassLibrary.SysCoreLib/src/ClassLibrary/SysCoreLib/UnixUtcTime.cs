/*
 * Converts between local DateTime values and whole seconds since 1970-01-01 UTC, using the
 * machine's current time zone. The static methods do the conversions. The COM-visible instance
 * methods add text on top: they format results with DATETIME_FORMAT, and they parse strings in
 * that layout, filling missing parts from the current time.
 */
using System;
using System.Runtime.InteropServices;

namespace Renrerio.ClassLibrary.SysCoreLib
{
    [ComVisible(true)]
    public class UnixUtcTime
    {
        /// <summary>
        /// Month/day/year, then a 24-hour time, which is the same slash, space and colon layout the
        /// string parser splits on.
        /// </summary>
        private const string DATETIME_FORMAT = "M/d/yyyy HH:mm:ss";
        /// <summary>
        /// Converts local date/time to UTC Unix time
        /// </summary>
        /// <param name="localDateTime">Local time</param>
        /// <returns>UTC Unix Time</returns>
        [ComVisible(false)]
        public static int ToUnixUtcTime(DateTime localDateTime)
        {
            TimeZone thisTimeZone = TimeZone.CurrentTimeZone;
            DateTime dt1970 = new DateTime(1970, 1, 1);
            // Converts to UTC, subtracts the epoch and truncates the fractional seconds when
            // casting to int.
            return (int)thisTimeZone.ToUniversalTime(localDateTime).Subtract(dt1970).TotalSeconds;
        }

        /// <summary>
        /// Converts utc time to specific local time
        /// </summary>
        /// <param name="unixDateTime">Unix time to convert</param>
        /// <returns>Local time</returns>
        [ComVisible(false)]
        public static DateTime ToLocalTime(int unixDateTime)
        {
            TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
            DateTime epoch = new DateTime(1970, 1, 1);
            // Splits the seconds into hours, minutes and seconds for TimeSpan. For example, 90061
            // gives sec 1, totalMinutes 1501, hours 25 and minutes 1, a span of one day, 1:01:01.
            int sec = unixDateTime % 60;
            int totalMinutes = unixDateTime / 60;
            int hours = totalMinutes / 60;
            int minutes = totalMinutes % 60;

            var span = new TimeSpan(hours, minutes, sec);
            var dt = epoch.Add(span);
            // The epoch plus the span is treated as UTC and shifted into the current local zone.
            return currentTimeZone.ToLocalTime(dt);
        }

        /// <summary>
        /// Converts Unix time to local time
        /// </summary>
        /// <param name="unixUtcTime">Unix time value</param>
        /// <returns>Local time</returns>
        [ComVisible(true)]
        public string ToLocalDateTime(int unixUtcTime)
        {
            return ToLocalTime(unixUtcTime).ToString(DATETIME_FORMAT);
        }

        /// <summary>
        /// Converts local time to Unix UTC time
        /// <paramref name="localDateTime"/> local time
        /// <returbs>Unix time value</returns>
        [ComVisible(true)]
        public int ToUnixUtcTime(string localDateTime)
        {
            // Defaults taken from the current local time, used for any date or time part the
            // string leaves out.
            int month = DateTime.Now.Month;
            int day = DateTime.Now.Day;
            int year = DateTime.Now.Year;
            int hour = DateTime.Now.Hour;
            int min = DateTime.Now.Minute;
            int sec = DateTime.Now.Second;

            if (!string.IsNullOrEmpty(localDateTime))
            {
                // The date and the time are separated by a space, and their parts by '/' and ':'.
                // For "7/15" the month becomes 7 and the day 15, while the year, hour, minute and
                // second stay at the current values.
                string[] arrDate = localDateTime.Split(' ');
                var dates = arrDate[0].Split('/');
                var times = arrDate.Length > 1 ? arrDate[1].Split(':') : new string[0];

                if (dates.Length > 0)
                {
                    month = Convert.ToInt32(dates[0]);
                }

                if (dates.Length > 1)
                {
                    day = Convert.ToInt32(dates[1]);
                }

                if (dates.Length > 2)
                {
                    year = Convert.ToInt32(dates[2]);
                }

                // The time fields are read only when text follows the space; the hour is required
                // there, and the minutes and seconds are optional.
                if (arrDate.Length > 1)
                {
                    hour = Convert.ToInt32(times[0]);
                    if (times.Length > 1)
                    {
                        min = Convert.ToInt32(times[1]);
                    }

                    if (times.Length > 2)
                    {
                        sec = Convert.ToInt32(times[2]);
                    }
                }
            }
            // The assembled local time goes through the static converter, so the same time-zone
            // rules apply.
            return ToUnixUtcTime(new DateTime(year, month, day, hour, min, sec));
        }

        /// <summary>
        /// Converts to UTC
        /// <returbs>Unix time value</returns>
        public int  GetUnixUtcTime()
        {
            // Current local time as seconds since the Unix epoch.
            return ToUnixUtcTime(DateTime.Now);
        }
    }
}
