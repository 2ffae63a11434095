namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// The resource a management request addresses; UriHelper.ConstructManagementUri maps each to its path.
    /// </summary>
    public enum ManagementRequestType
    {
        AffinityGroup,
        AffinityGroups,
        Certificate,
        Certificates,
        Deployment,
        DeploymentSlot,
        DeploymentSlotUpdate,
        HostedService,
        HostedServices,
        Locations,
        Operation,
        RebootRoleInstance,
        ReimageRoleInstance,
        SqlFirewallRule,
        SqlFirewallRules,
        SqlServer,
        SqlServers,
        StorageAccount,
        StorageAccountKeys,
        StorageAccounts,
        TrafficProfile,
        TrafficProfileDefinitions,
        TrafficProfiles
    }
}
