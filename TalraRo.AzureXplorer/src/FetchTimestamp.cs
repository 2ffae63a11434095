/*
 * Process-wide generation counter shared by all FetchThread instances.
 */
using System.Threading;

namespace TalraRo.AzureXplorer
{
    internal static class FetchTimestamp
    {
        private static int Value;

        public static void Inc()
        {
            Interlocked.Increment(ref Value);
        }

        public static int Get()
        {
            // Compare-exchange of 0 with 0 leaves the value unchanged and serves as an atomic
            // read.
            return Interlocked.CompareExchange(ref Value, 0, 0);
        }

        public static bool IsEqual(int value)
        {
            return Get() == value;
        }
    }
}
