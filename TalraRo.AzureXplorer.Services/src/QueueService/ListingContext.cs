/*
 * Carries listing inputs: a prefix, a marker and a nullable maximum result count.
 */
namespace TalraRo.AzureXplorer.Services.QueueService {
    internal class ListingContext {
        #region Properties (3) 

        public string Prefix { get; set; }

        public string Marker { get; set; }

        public int? MaxResults { get; set; }

        #endregion Properties 
    }
}
