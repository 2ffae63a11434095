/*
 * Gathers the short operation-name strings used when building requests, so that every caller
 * shares one exact spelling. Most values are lowercase, but a few keep mixed case, and the text is
 * used exactly as written.
 */
namespace TalraRo.AzureXplorer.Services
{
    internal static class CompConstants
    {
        internal const string Metadata = "metadata";
        internal const string List = "list";
        internal const string PageList = "pagelist";
        internal const string BlobList = "bloblist";
        internal const string BlockList = "blocklist";
        internal const string Block = "block";
        internal const string Acl = "acl";
        internal const string Container = "container";
        internal const string Service = "service";
        internal const string Snapshot = "snapshot";
        internal const string Snapshots = "snapshots";
        internal const string Properties = "properties";
        internal const string Page = "page";
        internal const string Status = "status";
        internal const string Config = "config";
        internal const string Upgrade = "upgrade";
        internal const string Reboot = "reboot";
        internal const string Reimage = "reimage";
        internal const string Rollback = "rollback";
        /// <summary>
        /// This value and AutoDetectClientIP are mixed case, unlike the others. Changing their case
        /// changes the literal that every reference picks up.
        /// </summary>
        internal const string ResetPassword = "ResetPassword";
        internal const string AutoDetectClientIP = "AutoDetectClientIP";
        internal const string Copy = "copy";
    }
}
