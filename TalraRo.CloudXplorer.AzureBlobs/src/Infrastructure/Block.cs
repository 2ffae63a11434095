/*
 * Holds one block's name, size and whether it is committed.
 */
namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure {
    public class Block {
        public string Name { get; set; }
        public long Size { get; set; }
        public bool IsCommitted { get; set; }
    }
}
