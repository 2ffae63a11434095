/*
 * Pairs a start and an end offset as settable long values.
 */
namespace TalraRo.AzureXplorer.Services.BlobService {
    internal class PageRange {
        #region Properties (2) 

        public long Start { get; set; }

        public long End { get; set; }

        #endregion Properties 
    }
}
