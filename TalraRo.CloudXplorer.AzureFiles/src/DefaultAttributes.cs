namespace TalraRo.CloudXplorer.AzureFiles
{
    /// <summary>
    /// Holds the same five content headers that FileProperties carries.
    /// </summary>
    class DefaultAttributes
    {
        public string ContentType { get; set; }

        public string ContentEncoding { get; set; }

        public string ContentLanguage { get; set; }

        public string CacheControl { get; set; }

        public string ContentDisposition { get; set; }
    }
}
