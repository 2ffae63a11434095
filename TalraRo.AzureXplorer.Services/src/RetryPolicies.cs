using System;
using System.Threading;

namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// Retry policies for the blob, queue and table clients; only AzureServerException is retried.
    /// </summary>
    internal static class RetryPolicies
    {
        private static readonly Random Random = new Random();

        public const int StandardMinBackoff = 1000;

        public const int StandardMaxBackoff = 10000;

        public static void NoRetry(Action action)
        {
            action();
        }

        public static RetryPolicy RetryN(int numberOfRetries)
        {
            return action => RetryNImpl(action, numberOfRetries, TimeSpan.FromMilliseconds(Random.Next(StandardMinBackoff, StandardMaxBackoff)));
        }

        /// <summary>
        /// Makes up to numberOfRetries + 1 attempts, waiting between them, then rethrows.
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
