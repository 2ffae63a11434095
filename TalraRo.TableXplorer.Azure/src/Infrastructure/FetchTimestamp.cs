/*
 * Process-wide counter shared across threads: Inc bumps it atomically, Get reads it atomically,
 * and IsEqual tells a caller whether any Inc happened since its earlier reading.
 */
using System.Threading;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    static class FetchTimestamp
    {
        static int value;

        public static void Inc()
        {
            Interlocked.Increment(ref value);
        }

        public static int Get()
        {
            // Comparing with 0 and writing 0 leaves the value unchanged, so this serves as an
            // atomic read.
            return Interlocked.CompareExchange(ref value, 0, 0);
        }

        public static bool IsEqual(int value)
        {
            return (Get() == value);
        }
    }
}
