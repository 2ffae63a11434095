namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    /// <summary>
    /// Represents the range of a uploaded file.
    /// </summary>
    public class FileRange
    {
        /// <summary>
        /// Gets or sets the start position in the file (0-9,223,372,036,854,775,807).
        /// </summary>
        public long Start { get; set; }

        /// <summary>
        /// Gets or sets the end position in the file (0-9,223,372,036,854,775,807).
        /// </summary>
        public long End { get; set; }
    }
}
