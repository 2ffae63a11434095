namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// Kinds of transfer operations.
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// Copy operation.
        /// </summary>
        Copy,

        /// <summary>
        /// Move operation.
        /// </summary>
        Move,

        /// <summary>
        /// Rename operation.
        /// </summary>
        Rename,
    }
}
