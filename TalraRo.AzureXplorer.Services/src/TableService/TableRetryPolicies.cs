/*
 * Supplies retry strategies for table operations. NoRetry runs the action once. RetryN wraps the
 * action so that only TableRetryWrapperException failures are retried, after a fixed pause.
 */
using System;
using System.Threading;

namespace TalraRo.AzureXplorer.Services.TableService {
    internal static class TableRetryPolicies {
        #region Fields (3) 

        public const int StandardMinBackoff = 1000;
        public const int StandardMaxBackoff = 10 * 1000;
        private static readonly Random Random = new Random();

        #endregion Fields 

        #region Methods (3) 

        // Public Methods (2) 

        public static void NoRetry(Action action) {
            action();
        }

        /// <summary>
        /// The pause is drawn each time the policy runs, between 1000 and 9999 ms because
        /// Random.Next excludes its upper bound, and it is reused for every retry in that run.
        /// </summary>
        public static RetryPolicy RetryN(int numberOfRetries) {
            return new RetryPolicy(action => RetryNImpl(action, numberOfRetries,
                TimeSpan.FromMilliseconds(Random.Next(StandardMinBackoff, StandardMaxBackoff))));
        }

        /// <summary>
        /// Total attempts are numberOfRetries plus one: with 2, the third failure is rethrown.
        /// </summary>
        private static void RetryNImpl(Action action, int numberOfRetries, TimeSpan intervalBetweenRetries) {
            do {
                try {
                    action();
                    return;
                }
                catch (TableRetryWrapperException) {
                    if (numberOfRetries == 0) {
                        throw;
                    }
                    if (intervalBetweenRetries > TimeSpan.Zero) {
                        Thread.Sleep(intervalBetweenRetries);
                    }
                }
            }
            while (numberOfRetries-- > 0);
        }

        #endregion Methods 
    }
}
