using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// The buckets of one account, and the clients every request is sent with. The service address
    /// is the region's AWS endpoint unless the AmazonS3Endpoint app setting names another one.
    /// </summary>
    internal class S3Storage
    {
        /// <summary>
        /// The headers of each response, recorded for the HttpHeaders extension.
        /// </summary>
        private static readonly ConditionalWeakTable<AmazonWebServiceResponse, WebHeaderCollection> headers =
            new ConditionalWeakTable<AmazonWebServiceResponse, WebHeaderCollection>();

        public S3Storage(IStorageAccount account)
        {
            if (account == null) throw new ArgumentNullException("account");
            Account = account;
        }

        public IStorageAccount Account { get; private set; }

        public async Task<IEnumerable<S3Bucket>> ListBucketsAsync()
        {
            using (var client = CreateClient(Account))
            {
                var response = await client.ListBucketsAsync().ConfigureAwait(false);
                return response.Buckets.Select(x => new S3Bucket(Account, new BucketProperties(x.BucketName) { CreatedAt = x.CreationDate })).ToList();
            }
        }

        public async Task<S3Bucket> CreateBucketAsync(string name, S3Region region)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            var request = new PutBucketRequest { BucketName = name, UseClientRegion = false };
            if (region != null && !region.Equals(S3Region.USStandard))
            {
                request.BucketRegionName = region.SystemName;
            }
            using (var client = CreateClient(Account, region))
            {
                await client.PutBucketAsync(request).ConfigureAwait(false);
            }
            return new S3Bucket(Account, new BucketProperties(name) { CreatedAt = DateTime.UtcNow }) { Location = region };
        }

        /// <summary>
        /// A client without a region, for requests that find one.
        /// </summary>
        public static AmazonS3Client CreateClient(IStorageAccount account)
        {
            return CreateClient(account, (S3Region)null);
        }

        public static AmazonS3Client CreateClient(IStorageAccount account, S3Region region)
        {
            var config = new AmazonS3Config();
            var serviceUrl = S3Region.ServiceUrl;
            if (serviceUrl != null)
            {
                config.ServiceURL = serviceUrl.ToString();
                config.ForcePathStyle = true;
                config.AuthenticationRegion = (region ?? S3Region.USStandard).SystemName;
            }
            else
            {
                config.RegionEndpoint = RegionEndpoint.GetBySystemName((region ?? S3Region.USStandard).SystemName);
                config.UseHttp = !account.AccountInfo.UseHttps;
            }
            return CreateClient(account, config);
        }

        /// <summary>
        /// A client for the address a redirect named.
        /// </summary>
        public static AmazonS3Client CreateClient(IStorageAccount account, string redirectUri)
        {
            return CreateClient(account, new AmazonS3Config { ServiceURL = redirectUri, ForcePathStyle = S3Region.ServiceUrl != null });
        }

        private static AmazonS3Client CreateClient(IStorageAccount account, AmazonS3Config config)
        {
            var client = new AmazonS3Client(account.AccountInfo.AccountName, account.AccountInfo.AccountKey, config);
            client.AfterResponseEvent += (sender, e) =>
            {
                var args = e as WebServiceResponseEventArgs;
                if (args != null && args.Response != null && args.ResponseHeaders != null)
                {
                    var collection = new WebHeaderCollection();
                    foreach (var pair in args.ResponseHeaders)
                    {
                        collection[pair.Key] = pair.Value;
                    }
                    headers.Remove(args.Response);
                    headers.Add(args.Response, collection);
                }
            };
            return client;
        }

        internal static WebHeaderCollection GetHeaders(AmazonWebServiceResponse response)
        {
            WebHeaderCollection result;
            return headers.TryGetValue(response, out result) ? result : null;
        }
    }

    internal static class S3ResponseExtensions
    {
        extension(AmazonWebServiceResponse response)
        {
            /// <summary>
            /// The HTTP headers of the response, or null when none were recorded.
            /// </summary>
            public WebHeaderCollection HttpHeaders
            {
                get { return S3Storage.GetHeaders(response); }
            }
        }
    }
}
