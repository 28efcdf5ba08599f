// Part of the replacement for the studio's Swift framework: singleton base, random rolls and time helpers.
using System;

namespace Swift
{
    public class SingleInstance<T> where T : class
    {
        static T instance;
        static readonly object sync = new object();

        // Built on first use through T's parameterless constructor, which may be private.
        public static T Instance
        {
            get
            {
                lock (sync)
                {
                    if (instance == null)
                        instance = (T)Activator.CreateInstance(typeof(T), true);
                    return instance;
                }
            }
        }
    }

    public class RandomUtil : SingleInstance<RandomUtil>
    {
        readonly object sync = new object();

        RandomUtil()
        {
            Random = new Random();
        }

        // Settable so that a test can fix the rolls with a seeded Random.
        public Random Random { get; set; }

        // min inclusive, max exclusive; a fresh roll on every call.
        public int RandomRange(int min, int max)
        {
            lock (sync)
            {
                return Random.Next(min, max);
            }
        }
    }

    // Times are milliseconds since the Unix epoch; DateTimes are local time.
    public static class TimeUtil
    {
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static long GetTime(DateTime time)
        {
            return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds();
        }

        public static DateTime GetDateTime(long time)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime;
        }

        public static DateTime GetTodayDate()
        {
            return DateTime.Today;
        }

        // Calendar days from start to end, with the day starting hourOffset hours after midnight.
        public static int DaysBetweenTwoDateTime(DateTime start, DateTime end, int hourOffset)
        {
            return (end.AddHours(-hourOffset).Date - start.AddHours(-hourOffset).Date).Days;
        }
    }
}
