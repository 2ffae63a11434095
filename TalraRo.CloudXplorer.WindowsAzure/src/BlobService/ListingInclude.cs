using System;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Defines whether listing results should contain snapshots and/or metadata when fetched
    /// from the blob service.
    /// </summary>
    [Flags]
    public enum ListingInclude
    {
        /// <summary>
        /// Returns blobs and blob directories only.
        /// </summary>
        None,
        
        /// <summary>
        /// Have the resulting collection include snapshots.
        /// </summary>
        IncludeSnapshots,

        /// <summary>
        /// Have the resulting collection include metadata.
        /// </summary>
        IncludeMetadata
    }
}
