namespace TalraRo.AzureXplorer.Common
{
    public enum NotificationEvent
    {
        Add,
        AddTree,
        Remove,
        RemoveTree,
        Changed,
        Reserved1,
        Reserved2,
        Reserved3,
        Reserved4,
        LostFocus,

        // The blob jobs send these names; the blob window's handlers read the ones above.
        Updated = Changed,
        FolderCreated = Changed,
        FolderDeleted = Remove,
        FolderStructureChanged = RemoveTree,
        BlobCopied = Add,
        BlobDeleted = Remove,
    }
}
