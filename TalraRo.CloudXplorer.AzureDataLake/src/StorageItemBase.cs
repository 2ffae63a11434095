namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// StorageItemBase in <see cref="TalraRo.CloudXplorer.Azure.DataLake"/>
    /// </summary>
    public abstract class StorageItemBase
    {
        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        public object Tag
        {
            // Free storage for callers; none of the derived items serialize or compare it.
            get;
            set;
        }
    }
}
