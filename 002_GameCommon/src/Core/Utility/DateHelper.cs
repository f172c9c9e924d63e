using System;
using System.Globalization;

namespace Core.Utility
{
    // Day and week numbers of the service time. Days count from 0001-01-01, a Monday, so weeks run Monday to Sunday.
    public static class DateHelper
    {
        public static int DayIndex
        {
            get { return GetDayIndex(Clock.ServiceNow); }
        }

        public static int WeekIndex
        {
            get { return DayIndex / 7; }
        }

        public static int GetDayIndex(DateTime time)
        {
            return (int)(time.Date.Ticks / TimeSpan.TicksPerDay);
        }

        // The week's Monday, e.g. "2024-01-08".
        public static string GetWeekKey(DateTime time)
        {
            var monday = new DateTime((GetDayIndex(time) / 7 * 7) * TimeSpan.TicksPerDay);
            return monday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
