using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    /// <summary>
    /// A file or folder of a Data Lake store, as a listing returns it.
    /// </summary>
    public interface IDataLakeItem
    {
        string Name { get; }

        IStorageAccount Account { get; }

        Folder Parent { get; }

        string Uri { get; }
    }
}
