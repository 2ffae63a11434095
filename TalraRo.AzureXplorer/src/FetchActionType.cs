/*
 * Names the three kinds of fetch a caller can request.
 */
namespace TalraRo.AzureXplorer
{
    internal enum FetchActionType
    {
        Fetch,
        Append,
        FetchAll
    }
}
