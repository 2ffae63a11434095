/*
 * Builds a CloudFileClient for an account and uses it to list and create shares, wrapping each
 * result in the app's Share type. GetClient picks one of three connection modes, and it is built
 * fresh for every operation. The modes are a shared-access URI, a key account redirected by the
 * AzureFilesEndpoint setting, or a key account on a cloud named by AdditionalInfo. Every request
 * gets a new OperationContext whose events pass requests and responses to the logger. Folder and
 * Share reuse the static helpers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.File;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    public class FileStorage
    {
        public FileStorage(IStorageAccount account)
        {
            if (account == null) { throw new ArgumentNullException("account"); }

            Account = account;
        }

        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// The AzureFilesEndpoint app setting points the default cloud at another File service, e.g.
        /// "http://127.0.0.1:10004/{0}" ({0}: the account name); read once.
        /// </summary>
        internal static readonly string EndpointSetting = ConfigurationManager.AppSettings["AzureFilesEndpoint"];

        /// <summary>
        /// A fresh context per call keeps the logging handlers from piling up on a shared object.
        /// Attach it to one request only.
        /// </summary>
        internal static OperationContext GetOperationContext()
        {
            OperationContext context = new OperationContext();

            context.SendingRequest += (sender, e) => Log.LogRequest(e.Request);
            context.ResponseReceived += (sender, e) => Log.LogResponse(e.Response);

            return context;
        }

        /// <summary>
        /// The endpoint setting serves the default cloud's hosts as it does key accounts, {0} the host's account label.
        /// </summary>
        internal static string GetAuthority(Uri uri)
        {
            if (!string.IsNullOrEmpty(EndpointSetting) && uri.Host.EndsWith(".core.windows.net", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(EndpointSetting, uri.Host.Split('.')[0]);
            }
            return uri.GetLeftPart(UriPartial.Authority);
        }

        internal static CloudFileClient GetClient(IStorageAccount account)
        {
            if (account == null) { throw new ArgumentNullException("account"); }

            CloudFileClient client;

            // The cast throws InvalidCastException if AccountInfo is any other type.
            StorageAccountInfo info = (StorageAccountInfo)account.AccountInfo;

            if (info.IsSharedAccess)
            {
                // The URI's authority becomes the client base, and its query string is passed as
                // the SAS token credential.
                Uri uri = new Uri(info.SharedAccessUri);
                string authority = GetAuthority(uri);
				//NOTE: AdditionalInfo and UseHttps not supported
                client = new CloudFileClient(new Uri(authority), new StorageCredentials(uri.Query));
            }
            else if (string.IsNullOrEmpty(info.AdditionalInfo) && !string.IsNullOrEmpty(EndpointSetting))
            {
                // This mode applies only when no AdditionalInfo is given and the setting is
                // present; the account name fills {0}.
                client = new CloudFileClient(new Uri(string.Format(EndpointSetting, info.AccountName)), new StorageCredentials(info.AccountName, info.AccountKey));
            }
            else
            {
                // This overload takes AdditionalInfo as the endpoint suffix. The account's own
                // endpoints are built from it, using HTTP or HTTPS.
                client = new CloudStorageAccount(new StorageCredentials(info.AccountName, info.AccountKey), info.AdditionalInfo, info.UseHttps).CreateCloudFileClient();
            }

            // The five-minute server timeout applies to every request made through this client.
            client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromMinutes(5);

            return client;
        }

        public async Task<IEnumerable<Share>> ListSharesAsync(string prefix = null)
        {
            List<Share> shares = new List<Share>();

            CloudFileClient client = GetClient(Account);

            FileContinuationToken token = null;

            // Listing runs in pages; the loop stops once the service returns no continuation token
            // or an empty NextMarker.
            do
            {
                ShareResultSegment segment = await client.ListSharesSegmentedAsync(prefix, ShareListingDetails.None,

                    maxResults: null, currentToken: token, options: null, operationContext: GetOperationContext());

                shares.AddRange(segment.Results.Select(x => new Share(Account, new ShareProperties(x.Name) { ETag = x.Properties.ETag,
                                                                    Quota = x.Properties.Quota, LastModifiedUtc = x.Properties.LastModified.Value.UtcDateTime })));

                token = segment.ContinuationToken;

            } while (token != null && !string.IsNullOrEmpty(token.NextMarker));

            // Shares from all pages are sorted by name with the default string comparer, not in
            // service order.
            return shares.OrderBy(x => x.Name);
        }

        public async Task<Share> CreateShareAsync(string name, int? sizeInGB = null)
        {
            // An empty name is rejected the same way as null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            CloudFileClient client = GetClient(Account);
            CloudFileShare share = client.GetShareReference(name);

            // Without a size, no quota is sent and the service picks its default.
            if (sizeInGB.HasValue) { share.Properties.Quota = sizeInGB.Value; }

            await share.CreateAsync(options: null, operationContext: GetOperationContext());

            // Only ETag and last-modified are copied from the create response; Quota is left unset
            // here.
            return new Share(Account, new ShareProperties(name) { ETag = share.Properties.ETag,
                                                                   LastModifiedUtc = share.Properties.LastModified.Value.UtcDateTime });
        }
    }
}
