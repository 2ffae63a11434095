using System;
using System.Threading;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    using TalraRo.CloudXplorer.WindowsAzure.BlobService;

    static class RetryPolicies
    {
        private static readonly Random Random = new Random();

        /// <summary>
        /// The lower bound on the backoff delta.
        /// </summary>
        public const int StandardMinBackoff = 1000;

        /// <summary>
        /// The upper bound on the backoff delta.
        /// </summary>
        public const int StandardMaxBackoff = 10000;

        /// <summary>
        /// Retry mechanism which does NOT retry.
        /// </summary>
        public static void NoRetry(Action action)
        {
            // Just attempt and return.
            action();
        }

        /// <summary>
        /// Gets a retry mechanism which will attempt to retry N times.
        /// </summary>
        /// <param name="numberOfRetries"> number of retry </param>
        public static RetryPolicy RetryN(int numberOfRetries)
        {
            // A delay of 1000 to 9999 ms is picked each time the policy runs, and reused for every
            // retry in that run.
            return action => RetryNImpl(action, numberOfRetries, TimeSpan.FromMilliseconds(Random.Next(RetryPolicies.StandardMinBackoff, RetryPolicies.StandardMaxBackoff)));
        }

        /// <summary>
        /// Makes up to numberOfRetries + 1 attempts. With 2, it tries, waits, tries, waits, tries,
        /// then rethrows. Only AzureServerException is retried; other exceptions propagate at once.
        /// </summary>
        private static void RetryNImpl(Action action, int numberOfRetries, TimeSpan intervalBetweenRetries)
        {
            do
            {
                try
                {
                    action();
                    return;
                }
                catch (AzureServerException)
                {
                    if (numberOfRetries == 0)
                    {
                        throw;
                    }

                    if (intervalBetweenRetries > TimeSpan.Zero)
                    {
                        Thread.Sleep(intervalBetweenRetries);
                    }
                }
            }
            while (numberOfRetries-- > 0);
        }
    }
}
