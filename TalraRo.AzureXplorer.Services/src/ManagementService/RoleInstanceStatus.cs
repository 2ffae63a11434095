namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Status of a role instance as the Service Management API reports it.
    /// </summary>
    public enum RoleInstanceStatus
    {
        RoleStateUnknown,
        CreatingVM,
        StartingVM,
        CreatingRole,
        StartingRole,
        ReadyRole,
        BusyRole,
        StoppingRole,
        StoppingVM,
        DeletingVM,
        StoppedVM,
        RestartingRole,
        CyclingRole,
        FailedStartingRole,
        FailedStartingVM,
        UnresponsiveRole,
        Initializing,
        Started,
        Ready,
        Busy,
        Stopping,
        Stopped,
        Unresponsive
    }
}
