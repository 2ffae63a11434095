/*
 * String values for request headers: dated service versions, a byte-range template, and literal
 * flag and blob-type words. Two aliases pick which dated version counts as current for management
 * and for storage, so editing an alias moves every reference at once.
 */
namespace TalraRo.AzureXplorer.Services
{
    internal static class HeaderValues
    {
        internal const string Version20091001 = "2009-10-01";
        internal const string Version20090808 = "2009-08-08";
        internal const string Version20090919 = "2009-09-19";
        internal const string Version20100401 = "2010-04-01";
        internal const string Version20101028 = "2010-10-28";
        internal const string Version20110225 = "2011-02-25";
        internal const string Version20110601 = "2011-06-01";
        internal const string Version20110818 = "2011-08-18";
        internal const string Version20111001 = "2011-10-01";
        internal const string Version20120212 = "2012-02-12";

        // Currently used versions.
        internal const string VersionMgmtLatest = Version20111001;
        /// <summary>
        /// The storage alias points to 2011-08-18, not to the newest date declared above.
        /// </summary>
        internal const string VersionStorageLatest = Version20110818;

        /// <summary>
        /// Format the template with the start and end offsets. HTTP byte ranges include both ends,
        /// so {0}=0 and {1}=511 give "bytes=0-511", which is 512 bytes.
        /// </summary>
        internal const string RangeHeaderFormat = "bytes={0}-{1}";

        internal const string True = "true";

        internal const string Version10 = "1.0";

        internal const string Include = "include";
        internal const string Abort = "abort";
        internal const string Update = "update";
        internal const string BlockBlob = "BlockBlob";
        internal const string PageBlob = "PageBlob";
    }
}
