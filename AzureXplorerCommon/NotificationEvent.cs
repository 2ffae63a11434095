namespace TalraRo.AzureXplorer.Common
{
    public enum NotificationEvent
    {
        Add,
        AddTree,
        Remove,
        RemoveTree,
        Updated,
        Changed,
        Reserved1,
        Reserved2,
        Reserved3,
        Reserved4,
        FolderCreated,
        FolderDeleted,
        FolderStructureChanged,
        BlobCopied,
        BlobDeleted,
        LostFocus
    }
}
