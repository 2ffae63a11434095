namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    /// <summary>
    /// Collection of identities.
    /// </summary>
    internal class IdentitySet : CollectionPage<Identity>
    {
    }
}
