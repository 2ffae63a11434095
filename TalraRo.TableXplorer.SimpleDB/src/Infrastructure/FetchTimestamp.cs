namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    using System.Threading;

    /// <summary>
    /// Simple singleton wrapper
    /// </summary>
    internal static class FetchTimestamp
    {
        /// <summary>
        /// Shared counter touched only through Interlocked; it starts at zero and wraps on overflow
        /// instead of throwing.
        /// </summary>
        private static int value = default(int);

        /// <summary>
        /// Increments timestamp
        /// </summary>
        public static void Inc()
        {
            Interlocked.Increment(ref value);
        }

        /// <summary>
        /// Gets timestamp
        /// </summary>
        /// <returns></returns>
        public static int Get()
        {
            // CompareExchange with 0 against 0 never changes the value and returns it as an atomic
            // read, so readers on other threads see the latest increment.
            return Interlocked.CompareExchange(ref value, 0, 0);
        }

        /// <summary>
        /// Determines whether the timestamp is equal to the passed value
        /// </summary>
        /// <param name="value">The timestamp to evaluate</param>
        /// <returns>True if passed value is equal to the timestamp</returns>
        public static bool IsEqual(int value)
        {
            return Get() == value;
        }
    }
}
