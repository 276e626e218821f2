using System;
using System.Globalization;

namespace Runaway.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC, as the local time of this device.
        /// </summary>
        public static DateTime FromUnixEpochToLocal(this uint seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }

        /// <summary>
        /// Day, month and two-digit year, e.g. 5 March 2019 gives "05/03/19".
        /// </summary>
        public static string ConvertDateTimeToDDMMYY(this DateTime date)
        {
            return date.ToString("dd/MM/yy", CultureInfo.InvariantCulture);
        }
    }
}
