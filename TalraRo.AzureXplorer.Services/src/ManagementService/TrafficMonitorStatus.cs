namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Monitor status of a Traffic Manager definition or endpoint.
    /// </summary>
    public enum TrafficMonitorStatus
    {
        CheckingEndpoints,
        CheckingEndpoint,
        Online,
        Degraded,
        Inactive,
        Disabled,
        Stopped,
        EndpointDoesNotExist
    }
}
