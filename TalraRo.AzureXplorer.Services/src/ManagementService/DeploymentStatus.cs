namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Status of a deployment as the Service Management API reports it; None means no deployment.
    /// </summary>
    public enum DeploymentStatus
    {
        None,
        Running,
        Suspended,
        RunningTransitioning,
        SuspendedTransitioning,
        Starting,
        Suspending,
        Deploying,
        Deleting
    }
}
