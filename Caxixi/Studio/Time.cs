using System;

namespace Caxixi.Studio
{
    /// <summary>
    /// High resolution Time
    /// </summary>
    public static class Time
    {
        static Time()
        {
            // Sync up with system clock rollover so that time values will always result
            // in exactly the right second, but with millisecond values being relative 
            // to the tick counter
            int startSecond, endSecond;
            DateTime now = System.DateTime.Now;
            startSecond = now.Second;
            // This busy-waits up to one second for the clock's second to change, then records the
            // tick counter's millisecond phase at that rollover.
            do
            {
                now = System.DateTime.Now;
                endSecond = now.Second;
            } while (startSecond == endSecond);
            _Offset = (Environment.TickCount % 1000 + 1000) % 1000;
        }
        
        public static DateTime Now
        {
            get
            {
                // The tick counter goes negative after about 25 days, so the remainder is taken
                // into 0..999.
                int tickMs = (Environment.TickCount % 1000 + 1000) % 1000;
                // The milliseconds are counted since the recorded phase. For example, _Offset 700
                // and a tick remainder of 200 give 1000 - 500 = 500 ms.
                int offsetMs = (tickMs >= _Offset) ? 
                    tickMs - _Offset : 1000 - (_Offset - tickMs);
                DateTime now = System.DateTime.Now;
                DateTime time = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, offsetMs);
                // Near a second boundary the two clocks can disagree on the second; the one nearest
                // the system clock is taken, so the time never steps back by a second.
                if ((time - now).TotalMilliseconds > 500) time = time.AddSeconds(-1);
                else if ((now - time).TotalMilliseconds > 500) time = time.AddSeconds(1);
                return time;
            }
        }

        private static int _Offset;
    }
}
