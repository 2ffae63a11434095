namespace TalraRo.CloudXplorer.Infrastructure
{
    /// <summary>
    /// The values are the list's column indices, as ListManager.SortIndex holds them.
    /// </summary>
    internal enum SortType
    {
        ByName = 0,
        BySize = 1,
        ByDate = 2,
        ByType = 3
    }
}
