/*
 * Wraps an append blob in Azure storage so the explorer can take snapshots of it and create or
 * upload it. GetBlob builds a fresh CloudAppendBlob reference from the cached BlobProperties name,
 * optionally pinned to a snapshot time, and every operation here starts by calling it. After a
 * successful create or upload, the service's length, ETag and last-modified time are copied back
 * into the shared Properties object, so callers see the updated state without another fetch.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    [Serializable]
    public class AppendBlob : Blob
    {
        internal AppendBlob(Container container, BlobProperties properties)
            : this(container, null, properties)
        {
        }

        internal AppendBlob(Container container, Folder parent, BlobProperties properties)
            : base(container, parent, properties)
        {
        }

        protected AppendBlob(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Each segment of the name except the last becomes a nested directory reference. For
        /// example, "a/b/c.log" splits into ["a","b","c.log"], giving directory "a", then "b", then
        /// blob "c.log", while "c.log" alone is referenced directly on the container. Forward
        /// slashes and backslashes both count as separators.
        /// </summary>
        protected override ICloudBlob GetBlob(DateTime? snapshot = null)
        {
            var cloudBlobContainer = Container.GetContainer(Container.Account, Container.Name);
            DateTimeOffset? snapShotTime = null;
            if (snapshot.HasValue)
            {
                // A local or unspecified snapshot time is converted to UTC before it is passed to
                // the storage reference.
                snapShotTime = snapshot.Value.ToUniversalTime();
            }

            CloudAppendBlob blob;
            var blobNames = Properties.Name.Split('/', '\\');
            if (blobNames.Length > 1)
            {
                var directory = cloudBlobContainer.GetDirectoryReference(blobNames[0]);
                for (int i = 1; i < blobNames.Length - 1; i++)
                {
                    directory = directory.GetDirectoryReference(blobNames[i]);
                }

                blob = directory.GetAppendBlobReference(blobNames[blobNames.Length - 1], snapShotTime);
            }
            else
            {
                blob = cloudBlobContainer.GetAppendBlobReference(blobNames[0], snapShotTime);
            }

            // Copies the container client's location mode and retry policy to the blob's client,
            // so requests for this blob follow the container's settings.
            blob.ServiceClient.DefaultRequestOptions.LocationMode = cloudBlobContainer.ServiceClient.DefaultRequestOptions.LocationMode;
            blob.ServiceClient.DefaultRequestOptions.RetryPolicy = cloudBlobContainer.ServiceClient.DefaultRequestOptions.RetryPolicy;

            return blob;
        }

        /// <summary>
        /// Creates a server-side snapshot and returns properties describing it. Length comes from
        /// this blob's cached Properties rather than from the snapshot response, and the snapshot
        /// time is returned as a UTC DateTime.
        /// </summary>
        public override async Task<BlobProperties> CreateSnapshotAsync()
        {
            var blob = (CloudAppendBlob)GetBlob();
            var snapshot = await blob.CreateSnapshotAsync(null, null, null, BlobStorage.GetOperationContext());
            return new BlobProperties(snapshot.Name)
                   {
                       BlobType = BlobType.AppendBlob,
                       Length = Properties.Length,
                       Snapshot = snapshot.SnapshotTime.Value.UtcDateTime,
                       CacheControl = snapshot.Properties.CacheControl,
                       ContentDisposition = snapshot.Properties.ContentDisposition,
                       ContentEncoding = snapshot.Properties.ContentEncoding,
                       ContentLanguage = snapshot.Properties.ContentLanguage,
                       ContentType = snapshot.Properties.ContentType,
                       ContentMD5 = snapshot.Properties.ContentMD5,
                       ETag = snapshot.Properties.ETag,
                       LastModifiedUtc = snapshot.Properties.LastModified.Value.UtcDateTime
                   };
        }

        /// <summary>
        /// Creates or replaces the blob without an access condition, so any existing append blob of
        /// that name is overwritten with an empty one.
        /// </summary>
        public override async Task PutAsync(Stream stream)
        {
            var blob = (CloudAppendBlob)GetBlob();
            await blob.CreateOrReplaceAsync(null, null, BlobStorage.GetOperationContext());
            Properties.Length = blob.Properties.Length;
            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
        }

        public override async Task PutAsync(string path, long length, bool failIfExists, Func<long, bool> callback)
        {
            var blob = (CloudAppendBlob)GetBlob();
            try
            {
                AccessCondition accessCondition = null;
                if (failIfExists)
                {
                    // An If-None-Match of "*" matches any existing ETag, so the service refuses
                    // the create when a blob already exists under this name.
                    accessCondition = new AccessCondition { IfNoneMatchETag = "*" };
                }
                await blob.CreateOrReplaceAsync(accessCondition, null, BlobStorage.GetOperationContext());
                // A given file is appended to the new blob and reported as sent in one step; the
                // appends do not update the blob's length here, so its properties are read again.
                // The create-blob dialog passes no path and gets an empty blob.
                if (path != null)
                {
                    await blob.AppendFromFileAsync(path, null, null, BlobStorage.GetOperationContext());
                    await blob.FetchAttributesAsync(null, null, BlobStorage.GetOperationContext());
                    callback?.Invoke(length);
                }
                // When no file was appended, these values come straight from the create response.
                Properties.Length = blob.Properties.Length;
                Properties.ETag = blob.Properties.ETag;
                Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
            }
            catch (StorageException ex)
            {
                // With failIfExists, a 412 (blob already there) is swallowed and the properties
                // stay unchanged; any other status is rethrown. Without failIfExists every
                // StorageException is rethrown.
                if (!failIfExists || ex.RequestInformation.HttpStatusCode != 412)
                {
                    throw;
                }
            }
        }
    }
}
