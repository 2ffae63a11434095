namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Represents the listing context for a listing operation.
    /// </summary>
    internal class ListingContext
    {
        /// <summary>
        /// Gets or sets the listing prefix.
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Gets or sets the listing marker.
        /// </summary>
        public string Marker { get; set; }

        /// <summary>
        /// Gets or sets the number of results the listing should return.
        /// </summary>
        public int? MaxResults { get; set; }

        /// <summary>
        /// Gets or sets the delimiter for the listing.
        /// </summary>
        public string Delimiter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include snapshots in blob listings.
        /// </summary>
        public bool IncludeSnapshots { get; set; }
    }
}
