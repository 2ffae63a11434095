/*
 * Creates storage account descriptions for Azure table storage in three ways: from saved XML
 * settings, from a shared access URI, or from an account name and key. The shared access path
 * checks that the URI's host is a table endpoint in one of three Azure clouds, takes the account
 * name from the host, and returns null on anything it cannot accept.
 */
namespace TalraRo.TableXplorer.Azure
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using Common.Storage;
    using Helpers;

    public class StorageAccountInfoFactory : IStorageAccountInfoFactory, IStorageAccountContext
    {
        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            return StorageAccountInfo.Load(element, decrypt, userScope);
        }

        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            if (!string.IsNullOrEmpty(sharedAccessUri))
            {
                try
                {
                    // Only UriFormatException is caught, so an invalid URI gives null rather than
                    // an exception.
                    sharedAccessUri = AccountHelper.AdjustSharedToken(sharedAccessUri);
                    var uri = new Uri(sharedAccessUri);
                    // Accepts public, China and US government table hosts; a blob or queue host,
                    // or any other domain, returns null.
                    if (!string.IsNullOrEmpty(uri.Host) &&
                        (uri.Host.EndsWith(".table.core.windows.net", StringComparison.OrdinalIgnoreCase) ||
                         uri.Host.EndsWith(".table.core.chinacloudapi.cn", StringComparison.OrdinalIgnoreCase) ||
                         uri.Host.EndsWith(".table.core.usgovcloudapi.net", StringComparison.OrdinalIgnoreCase)))
                    {
                        // The account name is the first host label, so
                        // "myacct.table.core.windows.net" gives "myacct".
                        var accountName = uri.Host.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        var terms = uri.Query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);
                        // The flag is true when any query term starts with "ss=", as in
                        // "?sv=x&ss=t"; query names are matched ignoring case.
                        return new StorageAccountInfo(accountName, sharedAccessUri, terms.Any(x => x.StartsWith("ss=", StringComparison.OrdinalIgnoreCase)));
                    }
                }
                catch (UriFormatException)
                {
                }
            }
            return null;
        }

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            return new StorageAccountInfo(accountName) { AccountKey = accountKey, UseHttps = useHttps };
        }

        public StorageAccountType Type
        {
            get { return StorageAccountType.WindowsAzure; }
        }
    }
}
