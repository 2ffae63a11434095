namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Deployment slot of a hosted service.
    /// </summary>
    public enum DeploymentSlot
    {
        Production,
        Staging
    }
}
