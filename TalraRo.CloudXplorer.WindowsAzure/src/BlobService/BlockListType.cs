namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Defines the view of the blocks in a block blob.
    /// </summary>
    internal enum BlockListType
    {
        /// <summary>
        /// View uncommitted blocks.
        /// </summary>
        Uncommitted,
        /// <summary>
        /// View committed blocks. 
        /// </summary>
        Committed,
        /// <summary>
        /// View uncommitted blocks and commited blocks. 
        /// </summary>
        All,
    }
}
