/*
 * Gives access to the blob service of one storage account. It lists containers page by page,
 * follows continuation markers, and adds the "$logs" container when it holds anything. It also
 * creates containers. Requests are signed with shared-key credentials built from the account info.
 * Container creation runs under a retry policy read once from application settings in the
 * constructor.
 */
namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.WindowsAzure.BlobService;

    public class BlobStorage
    {
        private const string RetryPolicyConfig = "RetryCount";

        private IStorageAccount Account
        {
            get;
            set;
        }

        /// <summary>
        /// A new credentials object is built on every read from the current account info. The key
        /// must be valid base64, because Convert.FromBase64String throws FormatException otherwise.
        /// </summary>
        private SharedKeyCredentials Credentials
        {
            get
            {
                return new SharedKeyCredentials
                {
                    AccountName = Account.AccountInfo.AccountName,
                    AccountKey = Convert.FromBase64String(Account.AccountInfo.AccountKey)
                };
            }
        }

        private RetryPolicy RetryPolicy
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the "RetryCount" app setting. Example: "3" gives RetryN(3), while a missing value,
        /// "0", "-1" or "abc" all give a policy that never retries.
        /// </summary>
        internal static RetryPolicy GetRetryPolicy()
        {
            var policyConfig = ConfigurationManager.AppSettings[RetryPolicyConfig];
            int count;
            if (!string.IsNullOrEmpty(policyConfig) && int.TryParse(policyConfig, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out count) && count > 0)
            {
                return RetryPolicies.RetryN(count);
            }

            return new RetryPolicy(RetryPolicies.NoRetry);
        }

        public BlobStorage(IStorageAccount acc)
        {
            if (acc == null)
            {
                throw new ArgumentNullException("acc");
            }

            Account = acc;
            RetryPolicy = GetRetryPolicy();
        }

        private Uri MakeContainerUri(string container)
        {
            return UriHelper.CreateRequestUri(Account, container);
        }

        /// <summary>
        /// The listing starts with an empty marker and repeats while the service returns a
        /// NextMarker, collecting containers from every page. A null response ends the loop early
        /// and keeps what was gathered so far.
        /// </summary>
        public IEnumerable<Container> ListContainers(string prefix = null)
        {
            var marker = string.Empty;
            var result = new List<Container>();

            do
            {
                var response = ListContainersImpl(
                    new ListingContext() { Prefix = prefix, Marker = marker });
                if (response == null)
                {
                    break;
                }

                marker = response.NextMarker;
                result.AddRange(response.Containers.Select(x => new Container(Account, x)));
            }
            while (marker != null);

            // "$logs" is probed only for an unfiltered listing. One result with a "/" delimiter is
            // enough to show it is non-empty. Any exception, such as the container not existing,
            // is treated as no logs and the container is left out.
            if (string.IsNullOrEmpty(prefix))
            {
                try
                {
                    var logContainer = new Container(Account, new ContainerProperties("$logs"));
                    var resp = logContainer.ListBlobsImpl(new ListingContext() { Delimiter = "/", Includes = ListingInclude.None, MaxResults = 1 });
                    if (resp != null)
                    {
                        if (resp.BlobPrefixes.Any() || resp.Blobs.Any())
                        {
                            result.Add(logContainer);
                        }
                    }
                }
                catch (Exception)
                {
                    // no logs
                }
            }

            // Sorting is applied lazily by OrderBy on the completed list, using the default string
            // comparer on Name.
            return result.OrderBy(x => x.Name);
        }

        /// <summary>
        /// Returns the new container on Created and null on Conflict, meaning the name is already
        /// taken. Other statuses and web errors become exceptions.
        /// </summary>
        public Container CreateContainer(string container)
        {
            if (string.IsNullOrEmpty(container))
            {
                throw new ArgumentNullException("container");
            }

            Container result = null;

            // The request is built and signed inside the retried delegate, so each attempt sends a
            // fresh HttpWebRequest with its own signature. A request object cannot be sent twice.
            RetryPolicy.Invoke(() =>
            {
                var req = ContainerRequest.Create(MakeContainerUri(container));
                Credentials.SignRequest(req);

                try
                {
                    using (var response = (HttpWebResponse)req.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.Created)
                        {
                            // The returned container takes its ETag and last-modified time from
                            // the creation response, with no separate properties call.
                            result = new Container(Account, new ContainerProperties(container) { ETag = response.Headers["ETag"], LastModifiedUtc = response.LastModified });
                        }
                        else if (response.StatusCode == HttpStatusCode.Conflict)
                        {
                            result = null;
                        }
                        else
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (WebException e)
                {
                    throw ExceptionHelper.TranslateWebException(e);
                }
            });

            return result;
        }

        /// <summary>
        /// Sends one signed list request for the page described by context. Only a 200 response is
        /// parsed. Any other status is turned into an exception from inside the response callback.
        /// </summary>
        private ListContainersResponse ListContainersImpl(ListingContext context)
        {
            ListContainersResponse result = null;
            var req = ContainerRequest.List(UriHelper.CreateRequestUri(Account), context);
            Credentials.SignRequest(req);

            RequestHelper.SendRequest(
                req,
                response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        result = ContainerResponse.List(response);
                    }
                    else
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });

            return result;
        }
    }
}
