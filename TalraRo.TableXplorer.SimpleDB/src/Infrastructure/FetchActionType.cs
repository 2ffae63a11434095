namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    /// <summary>
    /// How a query fetches rows: a new query, its first page, the next page appended, or all
    /// remaining pages.
    /// </summary>
    internal enum FetchActionType
    {
        Fetch,
        FetchFirst,
        Append,
        FetchAll
    }
}
