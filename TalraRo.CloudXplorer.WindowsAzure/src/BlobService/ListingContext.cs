/*
 * Groups the prefix, marker, optional result cap, delimiter and include flags of one listing
 * request into a single object with no logic.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    internal class ListingContext
    {
        public string Prefix { get; set; }
        public string Marker { get; set; }
        public int? MaxResults { get; set; }
        public string Delimiter { get; set; }
        public ListingInclude Includes { get; set; }
    }
}
