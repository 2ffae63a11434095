namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Status of an asynchronous management operation.
    /// </summary>
    public enum OperationStatus
    {
        InProgress,
        Succeeded,
        Failed
    }
}
