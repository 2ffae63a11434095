/*
 * Builds Azure Files account info from one of three inputs: a shared-access URI, an account name
 * with a key, or a saved XML element. For a URI, AccountHelper first adjusts the token, and only
 * hosts under the public, China or US government file endpoints are accepted. The first host label
 * becomes the account name. A third argument records whether the query has an "ss=" parameter. A
 * UriFormatException or an unrecognized host gives null, not a thrown error.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles
{
    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureFiles)]
    public class StorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            // Null or empty input skips parsing and falls through to the null return.
            if (!string.IsNullOrEmpty(sharedAccessUri))
            {
                // A malformed URI raises UriFormatException, which is caught here so the caller
                // gets null.
                try
                {
                    // The adjusted string, not the caller's original, is what gets parsed and
                    // stored in the result.
                    sharedAccessUri = AccountHelper.AdjustSharedToken(sharedAccessUri);
                    var uri = new Uri(sharedAccessUri);
                    if (!string.IsNullOrEmpty(uri.Host))
                    {
                        // https://xxx.file.core.windows.net
                        // https://xxx.file.core.chinacloudapi.cn
                        // https://xxx.file.core.usgovcloudapi.net
                        if (uri.Host.EndsWith(".file.core.windows.net", StringComparison.OrdinalIgnoreCase) ||
                            uri.Host.EndsWith(".file.core.chinacloudapi.cn", StringComparison.OrdinalIgnoreCase) ||
                            uri.Host.EndsWith(".file.core.usgovcloudapi.net", StringComparison.OrdinalIgnoreCase))
                        {
                            // For example, the host "myacct.file.core.windows.net" gives "myacct"
                            // as the account name.
                            var name = uri.Host.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];

                            // A query such as "?sv=x&ss=f" splits into "sv=x" and "ss=f", so the
                            // flag below is true if any piece starts with "ss=", ignoring case.
                            var queries = uri.Query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);

                            return new StorageAccountInfo(
                                name,
                                sharedAccessUri,
                                queries.Any(x=>x.StartsWith("ss=", StringComparison.OrdinalIgnoreCase))
                                );
                        }
                    }
                }
                catch (UriFormatException)
                {
                }
            }

            // not supported
            return null;
        }

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            // No validation happens here: name and key are stored as given.
            return new StorageAccountInfo(accountName) { AccountKey = accountKey, UseHttps = useHttps };
        }

        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            return StorageAccountInfo.Load(element, decrypt, userScope);
        }
    }
}
