namespace TalraRo.TableXplorer.Azure.Query
{
    /// <summary>
    /// A parsed query: the table it names, if any.
    /// </summary>
    internal abstract class QueryBase
    {
        public string Table { get; protected set; }
    }
}
