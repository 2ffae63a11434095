using System;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// A retry policy that executes the specified action synchronously.
    /// </summary>
    /// <param name="action">Action to be executed.</param>
    public delegate void RetryPolicy(Action action);
}
