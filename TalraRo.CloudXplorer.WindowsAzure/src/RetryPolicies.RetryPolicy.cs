using System;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// Defines a retry policy.
    /// </summary>
    /// <param name="action">An action that will be retried according to a policy.</param>
    internal delegate void RetryPolicy(Action action);
}
