namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// State of a server-side operation such as a copy.
    /// </summary>
    internal enum AsyncOperationStatus
    {
        NotStarted,
        InProgress,
        Completed,
        Failed
    }
}
