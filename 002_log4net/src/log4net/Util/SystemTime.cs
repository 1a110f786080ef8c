/*
 * Supplies the current time through a swappable delegate, which SetTime pins to one value and
 * Reset restores.
 */
namespace log4net.Util
{
    using System;

    public static class SystemTime
    {
        public static Func<DateTime> Now = () => DateTime.Now;

        public static void SetTime(DateTime time)
        {
            // Captures time, so each later Now() call returns that same value until Reset.
            Now = () => time;
        }

        public static void Reset()
        {
            Now = () => DateTime.Now;
        }
    }
}
