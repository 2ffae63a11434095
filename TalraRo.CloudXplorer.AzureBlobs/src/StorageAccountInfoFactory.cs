/*
 * Exported through MEF as the account-info factory for Azure Blobs. It builds accounts from a
 * name, key and HTTPS flag, from XML via StorageAccountInfo.Load, or from a shared access URI.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using System.Xml.Linq;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureBlobs)]
    public class StorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            if (!String.IsNullOrEmpty(sharedAccessUri))
            {
                try
                {
                    // The token is adjusted before parsing, and the adjusted string is what gets
                    // stored.
                    sharedAccessUri = AccountHelper.AdjustSharedToken(sharedAccessUri);

                    Uri uri = new Uri(sharedAccessUri);

                    if (!String.IsNullOrEmpty(uri.Host))
                    {
                        // Only blob hosts in the three listed cloud domains are accepted, compared
                        // ignoring case.
                        if (uri.Host.EndsWith(".blob.core.windows.net", StringComparison.OrdinalIgnoreCase) ||
                            uri.Host.EndsWith(".blob.core.chinacloudapi.cn", StringComparison.OrdinalIgnoreCase) || uri.Host.EndsWith(".blob.core.usgovcloudapi.net", StringComparison.OrdinalIgnoreCase))
                        {
                            string accountName =
                                uri.Host.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];

                            string[] queries = uri.Query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);

                            return new StorageAccountInfo(accountName, sharedAccessUri, queries.Any(x => x.StartsWith("ss=", StringComparison.OrdinalIgnoreCase)));
                        }
                    }
                }
                catch (UriFormatException)
                {
                }

            }

            // Null for empty input, malformed URIs, and hosts outside the accepted blob domains.
            return null;
        }

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            return new StorageAccountInfo(accountName) { AccountKey = accountKey, UseHttps = useHttps };
        }

        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            return StorageAccountInfo.Load(element, decrypt, userScope);
        }
    }
}
