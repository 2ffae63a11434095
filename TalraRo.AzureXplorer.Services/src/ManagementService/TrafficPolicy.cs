namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Load-balancing method of a Traffic Manager definition.
    /// </summary>
    public enum TrafficPolicy
    {
        Performance,
        Failover,
        RoundRobin
    }
}
