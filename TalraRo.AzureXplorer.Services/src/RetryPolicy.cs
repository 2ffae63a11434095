using System;

namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// Runs an action according to a retry policy.
    /// </summary>
    public delegate void RetryPolicy(Action action);
}
