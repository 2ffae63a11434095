/*
 * Wraps blob service access for one storage account: it builds a configured CloudBlobClient, lists
 * containers and creates them. GetClient picks the endpoint and credentials from the account type
 * and the endpoint setting. Each request carries a context from GetOperationContext that logs
 * requests and responses. Listing pages through continuation tokens, adds $logs for an unfiltered
 * listing when that container holds anything, and returns the result sorted by name.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    public class BlobStorage
    {
        /// <summary>
        /// Static, so it is shared by every instance. ListContainersAsync sets it when a fallback
        /// listing is requested on dev storage.
        /// </summary>
        public static string DevStorageApiVersion { get; internal set; }

        public IStorageAccount Account { get; private set; }

        public BlobStorage(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            Account = account;
        }

        /// <summary>
        /// Builds a new context on each call, so every operation gets its own logging handlers.
        /// </summary>
        internal static OperationContext GetOperationContext()
        {
            var oc = new OperationContext()
            {
            };

            oc.SendingRequest += (_, e) => Log.LogRequest(e.Request);
            oc.ResponseReceived += (_, e) => Log.LogResponse(e.Response);
            return oc;
        }

        /// <summary>
        /// App setting that points cloud key accounts at another blob endpoint; unset, the
        /// service's address is used.
        /// </summary>
        public const string BlobEndpointSetting = "AzureBlobEndpoint";

        /// <summary>
        /// Handles three cases. Shared access accounts build the client from the signature URI. Key
        /// accounts use the endpoint setting if it is present and the standard account endpoints
        /// otherwise. Dev storage uses its base URI plus a -secondary sibling. Every client gets a
        /// five-minute server timeout.
        /// </summary>
        internal static CloudBlobClient GetClient(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            CloudBlobClient client;

            if (account.Type == StorageAccountType.AzureBlobs)
            {
                var accountInfo = (StorageAccountInfo)account.AccountInfo;

                if (accountInfo.IsSharedAccess)
                {
                    // The signature's query string becomes the credentials. With no setting, only
                    // the scheme and authority are kept as the endpoint. For a host a.b.c, the
                    // label passed to the setting is a.
                    var uri = new Uri(accountInfo.SharedAccessUri);
                    // The endpoint setting serves these as it does key accounts, {0} the host's account label.
                    var endpoint = string.IsNullOrEmpty(ConfigurationManager.AppSettings[BlobEndpointSetting])
                        ? uri.GetLeftPart(UriPartial.Authority)
                        : string.Format(ConfigurationManager.AppSettings[BlobEndpointSetting], uri.Host.Split('.')[0]);
                    client = new CloudBlobClient(new Uri(endpoint), new StorageCredentials(uri.Query));
                }
                else if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[BlobEndpointSetting]))
                {
                    // The setting (e.g. "http://127.0.0.1:10000/{0}", {0} the account name) replaces
                    // the service's host-style address.
                    client = new CloudBlobClient(
                        new Uri(string.Format(ConfigurationManager.AppSettings[BlobEndpointSetting], accountInfo.AccountName)),
                        new StorageCredentials(accountInfo.AccountName, accountInfo.AccountKey));
                }
                else
                {
                    // AdditionalInfo is the endpoint suffix, and UseHttps picks the scheme.
                    client = new CloudStorageAccount(
                        new StorageCredentials(accountInfo.AccountName, accountInfo.AccountKey),
                        accountInfo.AdditionalInfo,
                        accountInfo.UseHttps).
                        CreateCloudBlobClient();

                    client.DefaultRequestOptions.LocationMode =
                        accountInfo.UseSecondaryEndpoint ?
                        LocationMode.SecondaryOnly :
                        LocationMode.PrimaryThenSecondary;
                }
            }
            else
            {
                var accountInfo = (DevStorageAccountInfo)account.AccountInfo;

                // Trailing slashes are trimmed so that appending -secondary extends the last path
                // segment, for example .../devstoreaccount1/ becomes
                // .../devstoreaccount1-secondary.
                var endpoint = accountInfo.BaseUri.ToString().TrimEnd('/');
                client = new CloudBlobClient(
                    new StorageUri(new Uri(endpoint), new Uri(endpoint + "-secondary")),
                    CloudStorageAccount.DevelopmentStorageAccount.Credentials);

                client.DefaultRequestOptions.LocationMode =
                    accountInfo.UseSecondaryEndpoint ?
                    LocationMode.SecondaryOnly :
                    LocationMode.PrimaryThenSecondary;
            }

            client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromMinutes(5);
     
            return client;
        }

        public async Task<IEnumerable<Container>> ListContainersAsync(string prefix = null, bool fallback = false)
        {
            if (fallback && Account.Type == StorageAccountType.AzureDevStorage)
            {
                DevStorageApiVersion = "2012-02-12";
            }

            var result = new List<Container>();

            var client = GetClient(Account);
            BlobContinuationToken token = null;

            // Requests segments until the service returns no token, or a token with an empty
            // NextMarker, and appends each page in order.
            do
            {
                var response = await client.ListContainersSegmentedAsync(prefix, ContainerListingDetails.None, null, token, null, GetOperationContext());
                result.AddRange(response.Results.Select(x => new Container(Account, new ContainerProperties(x.Name)
                {
                    ETag = x.Properties.ETag,
                    LastModifiedUtc = x.Properties.LastModified.Value.UtcDateTime,
                    LeaseState = x.Properties.LeaseState,
                })));
                token = response.ContinuationToken;
            }
            while (token != null && !string.IsNullOrEmpty(token.NextMarker));

            // With no prefix, $logs is probed with a one-result flat listing and added only if it
            // returns a blob or a prefix. Any exception from the probe leaves it out.
            if (string.IsNullOrEmpty(prefix))
            {
                try
                {
                    var logsContainer = new Container(Account, new ContainerProperties("$logs"));

                    var result2 = await logsContainer.ListBlobsAsync(new ListContext()
                    {
                        UseFlatListing = true,
                        MaxResults = 1,
                    });

                    if (result2 != null)
                    {
                        if (result2.BlobPrefixes.Any() || result2.Blobs.Any())
                        {
                            result.Add(logsContainer);
                        }
                    }
                }
                catch
                {
                }
            }

            // The probed $logs container is sorted into its place by name rather than left last.
            return result.OrderBy(x => x.Name);
        }

        /// <summary>
        /// Throws for a null or empty name. The container is created with public access off, and
        /// its ETag, time and lease state come from the create response.
        /// </summary>
        public async Task<Container> CreateContainerAsync(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            var container = GetClient(Account).GetContainerReference(name);

            await container.CreateAsync(BlobContainerPublicAccessType.Off, null, GetOperationContext());

            return new Container(Account, new ContainerProperties(name)
            {
                ETag = container.Properties.ETag,
                LastModifiedUtc = container.Properties.LastModified.Value.UtcDateTime,
                LeaseState = container.Properties.LeaseState,
            });
        }
    }
}
