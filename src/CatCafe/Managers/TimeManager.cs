using System;
using System.Text;
using Zenject;

namespace CatCafe.Managers
{
    /// <summary>
    /// The game clock: device time plus the time cheated forward from the dev menu, which is kept
    /// in the saved schedule so it survives a restart.
    /// </summary>
    public class TimeManager
    {
        private WorldManager _worldManager;

        [Inject]
        void Initialise(WorldManager worldManager)
        {
            _worldManager = worldManager;
        }

        /// <summary>
        /// UTC game time; saved timestamps and Unix dates are compared against this.
        /// </summary>
        public DateTime GetTime()
        {
            return DateTime.UtcNow + _worldManager.GetCheatedTime();
        }

        /// <summary>
        /// Local game time, for day boundaries the player sees (daily goals, shop resets, FCM days).
        /// </summary>
        public DateTime GetLocalisedTime()
        {
            return DateTime.Now + _worldManager.GetCheatedTime();
        }

        /// <summary>
        /// Moves both clocks forward; the offset adds up over calls.
        /// </summary>
        public void CheatTime(TimeSpan cheatTime)
        {
            _worldManager.CheatTime(cheatTime);
        }

        /// <summary>
        /// The midnight that starts the day of time, moved by dayOffset days: 22:30 with offset 1
        /// gives the coming midnight.
        /// </summary>
        public DateTime Midnight(DateTime time, int dayOffset = 0)
        {
            return time.Date.AddDays(dayOffset);
        }

        /// <summary>
        /// Device time in Unix seconds, without the cheat offset.
        /// </summary>
        public static long GetUnixTimeStampNow()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static DateTime GetDateTimeFromUnixTimestamp(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }

        /// <summary>
        /// Compact duration such as "1h30m" or "45s". The short form keeps the two largest units,
        /// the long form every unit that is not zero ("1h30m15s"). Zero or negative time gives an
        /// empty string.
        /// </summary>
        public static string GetFriendlyTimeString(TimeSpan time, bool shortForm = true)
        {
            // Whole seconds, rounded up, so a countdown reads "1s" until it has fully run out.
            long totalSeconds = (long)Math.Ceiling(time.TotalSeconds);
            if (totalSeconds <= 0)
            {
                return string.Empty;
            }

            long[] amounts = { totalSeconds / 86400, totalSeconds / 3600 % 24, totalSeconds / 60 % 60, totalSeconds % 60 };
            string[] units = { "d", "h", "m", "s" };
            StringBuilder result = new StringBuilder();
            int first = Array.FindIndex(amounts, amount => amount > 0);
            // The short form stops after the unit next to the largest: "1h" rather than "1h0m5s".
            int last = shortForm ? Math.Min(first + 1, amounts.Length - 1) : amounts.Length - 1;
            for (int i = first; i <= last; i++)
            {
                if (amounts[i] > 0)
                {
                    result.Append(amounts[i]).Append(units[i]);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Event timer label: "2d 05h" while a day or more is left, then a clock "04:59:30". Zero or
        /// negative time gives "00:00:00".
        /// </summary>
        public static string GetEventCountdownTimeString(TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }
            if (time.Days > 0)
            {
                return string.Format("{0}d {1:00}h", time.Days, time.Hours);
            }
            return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
        }
    }
}
