/*
 * Holds request helpers for storage calls; the one shown returns a query builder that already
 * holds restype=service, to which callers add more parameters.
 */
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;



namespace TalraRo.CloudXplorer.WindowsAzure
{
    internal static class StorageRequest
    {
        private static UriQueryBuilder GetStorageUriQueryBuilder()
        {
            var builder = new UriQueryBuilder();

            builder.Add("restype", "service");

            return builder;
        }
    }
}
