/*
 * Holds one page of a blob listing: the blob properties, the folder prefixes and the marker that
 * requests the next page.
 */
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure {
    internal class ListBlobs {
        internal ListBlobs(IEnumerable<BlobProperties> blobs, IEnumerable<string> blobPrefixes, string marker) {
            Blobs = blobs;
            BlobPrefixes = blobPrefixes;
            Marker = marker;
        }

        public IEnumerable<BlobProperties> Blobs { get; private set; }

        public IEnumerable<string> BlobPrefixes { get; private set; }

        /// <summary>
        /// Null when no further page exists; the container's paging loop stops on null.
        /// </summary>
        public string Marker { get; private set; }
    }
}
