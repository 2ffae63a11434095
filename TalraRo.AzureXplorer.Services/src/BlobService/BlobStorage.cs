/*
 * Wraps one storage account's Blob service with container listing, creation and deletion, and with
 * reading and writing of service properties. Each operation builds a request through
 * ContainerRequest or StorageRequest, signs it with a Shared Key signer rebuilt from the account,
 * sends it, and maps unexpected statuses and transport failures to exceptions via ExceptionHelper
 * or AzureServerException. Every public operation except listing runs its request inside the
 * RetryPolicy chosen once by the constructor. Listing pages through ListContainersImpl until the
 * service stops returning a continuation marker, then probes the $logs container separately.
 */
namespace TalraRo.AzureXplorer.Services.BlobService {
    using System;
    using System.IO;
    using System.Net;
    using System.Linq;
    using System.Collections.Generic;

    using Properties;

    /// <summary>
    /// Provides a client for accessing the Windows Azure Blob Service.
    /// </summary>
    public class BlobStorage {
        /// <summary>
        /// Gets the credentials information from the current account.
        /// </summary>
        /// <value>The credentials.</value>
        private SharedKeyCredentials Credentials {
            // Creates a new signer on each access and decodes the base64 account key each time, so
            // a key that is not valid base64 makes Convert.FromBase64String throw FormatException
            // at the first signed request rather than at construction.
            get {
                return new SharedKeyCredentials {
                    AccountName = Account.AccountName,
                    AccountKey = Convert.FromBase64String(Account.AccountKey),
                };
            }
        }

        /// <summary>
        /// Gets the current storage account.
        /// </summary>
        /// <value>The account.</value>
        private TalraRo.AzureXplorer.Common.IStorageAccount Account {
            // Set only by the constructor, which rejects null, so every method can use it without
            // a null check.
            get;
            set;
        }

        /// <summary>
        /// Gets the current retry policy.
        /// </summary>
        /// <value>The retry policy.</value>
        private RetryPolicy RetryPolicy {
            // Picked by the constructor from the account's retry count and shared by every
            // operation that calls Invoke.
            get;
            set;
        }

        #region --Constructors--
        /// <summary>
        /// Initializes a new instance of the <see cref="BlobStorage"/> class.
        /// </summary>
        /// <param name="acc">The acc.</param>
        public BlobStorage(TalraRo.AzureXplorer.Common.IStorageAccount acc) {
            if (acc == null) {
                throw new ArgumentNullException("acc");
            }

            this.Account = acc;
            // A count of zero or less, e.g. -1, selects NoRetry; a count of 3 selects RetryN(3).
            this.RetryPolicy = acc.Retries <= 0 ?
                new RetryPolicy(RetryPolicies.NoRetry) : RetryPolicies.RetryN(acc.Retries);
        }
        #endregion

        #region --Methods (4)--
        /// <summary>
        /// Return a Uri for contianer
        /// </summary>
        /// <param name="container">The container</param>
        /// <returns>Uri</returns>
        private Uri MakeContainerUri(string container) {
            return UriHelper.ConstructBlobUri(this.Account, container);
        }

        /// <summary>
        /// Lists the containers.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns></returns>
        public IEnumerable<Container> ListContainers(string prefix = null) {
            // An empty marker asks for the first page; each response's NextMarker points at the
            // next one, and a null marker ends the loop.
            var marker = string.Empty;

            var results = new List<Container>();
            do {
                var response = this.ListContainersImpl(new ListingContext {
                    Prefix = prefix,
                    Marker = marker

                });

                // A null page ends paging early but keeps the containers already collected.
                if (response == null) {
                    break;
                }
                marker = response.NextMarker;
                results.AddRange(response.Containers.Select(x => new Container(this.Account, x)));
            } while (marker != null);

            //if logging is enabled, then there will be a $logs container by default, that is not included in ListContainers()
            //so lets check it and add it manually
            if (string.IsNullOrEmpty(prefix)) {
                // The probe runs only for an unfiltered listing; with any non-empty prefix the
                // result is the service's listing alone. Any exception from the probe is swallowed
                // and simply leaves $logs out.
                try {
                    var container = new Container(Account, new ContainerProperties("$logs"));

                    // Asks for at most one item, with "/" as delimiter so that a virtual folder
                    // counts as well as a blob; the container is added only if that one-item page
                    // holds a blob or a prefix.
                    var logResponse = container.ListBlobsImpl(
                        new ListingContext {
                            Delimiter = "/",
                            IncludeSnapshots = false,
                            MaxResults = 1,
                        });
                    if (logResponse != null) {
                        if (logResponse.BlobPrefixes.Any() || logResponse.Blobs.Any()) {
                            results.Add(container);
                        }
                    }
                } catch (Exception) {
                    //yes I know it is a naughty solution, but there is no other documented way to check if logging is enabled
                    //lets ignore any exception happening here
                }
            }

            // Sorted by name with the default string comparer; the sort is deferred, but it runs
            // over the list already filled, so enumerating the result sends no further requests.
            return results.OrderBy(x => x.Name);
        }

        /// <summary>
        /// Deletes the container.
        /// </summary>
        /// <param name="container">The container.</param>
        public void DeleteContainer(string container) {
            // An empty name is rejected with ArgumentNullException, the same as a null one.
            if (String.IsNullOrEmpty(container)) {
                throw new ArgumentNullException("container");
            }

            // Building and signing happen inside the retried delegate, so each attempt gets a
            // fresh request object; an HttpWebRequest cannot be sent a second time.
            this.RetryPolicy.Invoke(() => {
                var request = ContainerRequest.Delete(this.MakeContainerUri(container));

                Credentials.SignRequest(request);

                try {
                    using (var response = (HttpWebResponse)request.GetResponse()) {
                        // Both 200 and 202 count as success; any other status that arrives as a
                        // response, rather than as a WebException, is turned into an exception by
                        // ExceptionHelper.
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted) {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (WebException ex) {
                    // A WebException may carry no response, as with a failed connection, in which
                    // case it goes straight to translation.
                    var response = (HttpWebResponse)ex.Response;
                    if (response != null) {
                        //if it is already deleted or being deleted then do nothing (nonDestructive)
                        if (response.StatusCode == HttpStatusCode.NotFound
                            || response.StatusCode == HttpStatusCode.Gone
                            || response.StatusCode == HttpStatusCode.Conflict) {
                            // NotFound, Gone and Conflict make the delete a no-op; the error
                            // response is closed before returning so that its connection is
                            // released.
                            response.Close();
                            return;
                        }
                    }
                    throw ExceptionHelper.TranslateWebException(ex);
                }
            });
        }

        /// <summary>
        /// Sets the service properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public void SetProperties(StorageServiceProperties properties) {
            if (properties == null) {
                throw new ArgumentNullException("properties");
            }


            this.RetryPolicy.Invoke(() => {
                Stream content;
                var request = StorageRequest.SetProperties(UriHelper.ConstructBlobUri(this.Account), properties, out content);
                // Content-Length is set before signing because it is part of the Shared Key
                // string-to-sign, and it must be set before the body stream is opened.
                request.ContentLength = content.Length;

                Credentials.SignRequest(request);

                // The body is written before GetResponse, the call that completes the request and
                // reads the status.
                using (var stream = request.GetRequestStream()) {
                    content.CopyTo(stream);
                }

                try {
                    using (var response = (HttpWebResponse)request.GetResponse()) {
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted) {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (IOException iex) {
                    // A dropped connection is reported as TransportError with status 0, since no
                    // HTTP status was received.
                    throw new AzureServerException(AzureErrorCode.TransportError,
                                                               Resources.Error_ConnectionLost,
                                                               (HttpStatusCode)0,
                                                               null,
                                                               iex);
                }
                catch (TimeoutException tex) {
                    // A client-side timeout is reported as ServiceTimeout with 408 Request
                    // Timeout.
                    throw new AzureServerException(AzureErrorCode.ServiceTimeout,
                                                               Resources.Error_Timeout,
                                                               HttpStatusCode.RequestTimeout,
                                                               null,
                                                               tex);
                }
                catch (WebException ex) {
                    throw ExceptionHelper.TranslateWebException(ex);
                }

            });
        }

        /// <summary>
        /// Gets the service properties.
        /// </summary>
        /// <returns></returns>
        public StorageServiceProperties GetProperties() {
            // Assigned by the delegate only on a 200 response; every other outcome throws out of
            // the delegate.
            StorageServiceProperties result = null;
            this.RetryPolicy.Invoke(() => {
                var request = StorageRequest.GetProperties(UriHelper.ConstructBlobUri(this.Account));

                Credentials.SignRequest(request);

                try {
                    using (var response = (HttpWebResponse)request.GetResponse()) {
                        if (response.StatusCode == HttpStatusCode.OK) {
                            result = StorageResponse.GetProperties(response);
                        }
                        else {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (IOException iex) {
                    throw new AzureServerException(AzureErrorCode.TransportError,
                                                               Resources.Error_ConnectionLost,
                                                               (HttpStatusCode)0,
                                                               null,
                                                               iex);
                }
                catch (TimeoutException tex) {
                    throw new AzureServerException(AzureErrorCode.ServiceTimeout,
                                                               Resources.Error_Timeout,
                                                               HttpStatusCode.RequestTimeout,
                                                               null,
                                                               tex);
                }
                catch (WebException ex) {
                    throw ExceptionHelper.TranslateWebException(ex);
                }

            });

            return result;
        }

        /// <summary>
        /// Creates the container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <returns></returns>
        public Container CreateContainer(string container) {
            if (String.IsNullOrEmpty(container)) {
                throw new ArgumentNullException("container");
            }

            // Set inside the delegate: to a Container built from the 201 response's ETag and
            // Last-Modified headers, or left null for a Conflict status that arrives as a
            // response.
            Container cnt = null;
            this.RetryPolicy.Invoke(() => {
                var request = ContainerRequest.Create(this.MakeContainerUri(container));

                this.Credentials.SignRequest(request);

                try {
                    using (var response = (HttpWebResponse)request.GetResponse()) {
                        if (response.StatusCode == HttpStatusCode.Created) {
                            cnt = new Container(this.Account, new ContainerProperties(container) {
                                ETag = response.Headers["ETag"],
                                LastModifiedUtc = response.LastModified,
                            });
                        }
                        else if (response.StatusCode == HttpStatusCode.Conflict) {
                            cnt = null;
                        }
                        else {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (WebException ex) {
                    throw ExceptionHelper.TranslateWebException(ex);
                }
            });

            return cnt;
        }

        /// <summary>
        /// Lists the containers impl.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        private ListContainersResponse ListContainersImpl(ListingContext context) {
            // Assigned only by the callback on a 200 response; ListContainers treats a null return
            // as the end of the listing. This single request goes to RequestHelper.SendRequest
            // without RetryPolicy.
            ListContainersResponse ret = null;
            var request = ContainerRequest.List(UriHelper.ConstructBlobUri(this.Account), context);
            this.Credentials.SignRequest(request);

            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode == HttpStatusCode.OK) {
                    ret = ContainerResponse.List(response);
                }
                else {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });

            return ret;
        }
        #endregion
    }
}
