namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// One editable row of the cache-control or content-type list: an extension and its value.
    /// </summary>
    class CacheControlKeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
