/*
 * Options for one blob listing request: prefix, continuation marker, result cap, flat or
 * hierarchical mode, and extra includes.
 */
namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    internal class ListContext
    {
        public string Prefix { get; set; }

        public string Marker { get; set; }

        public int? MaxResults { get; set; }

        public bool UseFlatListing { get; set; }

        public ListInclude Includes { get; set; }
    }
}
