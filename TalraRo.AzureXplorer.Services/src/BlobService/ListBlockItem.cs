namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Plain data holder for one block of a blob's block list; the parser decides the values.
    /// </summary>
    public class ListBlockItem
    {
        /// <summary>
        /// Gets or sets the name of the block.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the size of the block.
        /// </summary>
        /// <value>The size.</value>
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is committed.
        /// </summary>
        /// <value><c>true</c> if this instance is committed; otherwise, <c>false</c>.</value>
        public bool IsCommitted { get; set; }
    }
}
