/*
 * Hands out UTC tick values that strictly increase across all threads, even when the clock repeats
 * or steps back.
 */
using System;
using System.Threading;

namespace ZalreTia.CommonNoninjectables.Classes
{
    public class HiResDateTime
    {
        private static long _lastTimeStamp = DateTime.UtcNow.Ticks;

        public static long UtcNowTicks
        {
            get
            {
                long original, now;
                // Retries until no other thread changed _lastTimeStamp between the read and the
                // swap.
                do
                {
                    original = _lastTimeStamp;
                    // If the clock hasn't moved past the last value, one tick is added instead:
                    // last 1000 and clock 1000 give 1001.
                    now = Math.Max(DateTime.UtcNow.Ticks, original + 1);
                } while (Interlocked.CompareExchange(ref _lastTimeStamp, now, original) != original);
                return now;
            }
        }   
    }
}
