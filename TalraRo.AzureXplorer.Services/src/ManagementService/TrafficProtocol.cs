namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Protocol a Traffic Manager monitor probes with; written upper case.
    /// </summary>
    public enum TrafficProtocol
    {
        HTTP,
        HTTPS
    }
}
