/*
 * Runs queue operations against a storage account. Each operation builds an HttpWebRequest through
 * QueueRequest or StorageRequest, signs it with shared-key credentials, sends it, and maps the
 * HTTP status to a result or an exception. The credentials and retry policy are set once in the
 * constructor and shared by every call. Every public method except ListQueues runs inside
 * RetryPolicy.Invoke and builds a fresh request on each attempt, because an HttpWebRequest can be
 * sent only once. ListQueues pages lazily through ListQueuesImpl by following continuation
 * markers.
 */
namespace TalraRo.AzureXplorer.Services.QueueService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    using TalraRo.AzureXplorer.Common;

    using Properties;

    public class QueueStorage
    {
        private RetryPolicy RetryPolicy { get; set; }
        private IStorageAccount Account { get; set; }
        private SharedKeyCredentials Credentials { get; set; }

        /// <summary>
        /// The account key is Base64-decoded once here. A key that is not valid Base64 makes
        /// Convert.FromBase64String throw, so construction fails before any request is made.
        /// </summary>
        public QueueStorage(IStorageAccount acc)
        {
            if (acc == null)
            {
                throw new ArgumentNullException("acc");
            }

            this.Account = acc;
            this.Credentials = new SharedKeyCredentials
                                   {
                                       AccountName = acc.AccountName,
                                       AccountKey = System.Convert.FromBase64String(acc.AccountKey)
                                   };

            // A retry count of zero or less selects the NoRetry policy. For example, Retries = 3
            // gives RetryPolicies.RetryN(3).
            this.RetryPolicy = acc.Retries <= 0 ? new RetryPolicy(RetryPolicies.NoRetry) : RetryPolicies.RetryN(acc.Retries);
        }

        private Uri MakeQueueUri(string queue)
        {
            return UriHelper.ConstructQueueUri(this.Account, queue);
        }

        /// <summary>
        /// Signs first and then sends. Signing must come last among the header changes, because the
        /// shared-key signature covers the request's headers.
        /// </summary>
        private void ExecuteOperation(HttpWebRequest request, Action<HttpWebResponse> callback)
        {
            this.Credentials.SignRequest(request);
            RequestHelper.SendRequest(request, callback);
        }

        public void SetProperties(StorageServiceProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            // The request and body stream are rebuilt inside the lambda, so each retry attempt
            // sends a new request.
            this.RetryPolicy.Invoke(() =>
            {
                Stream serializedProperties;
                var request = StorageRequest.SetProperties(
                    UriHelper.ConstructQueueUri(this.Account),
                    properties,
                    out serializedProperties);
                // Content-Length is set before signing and before GetRequestStream. HttpWebRequest
                // does not allow headers to change once the request stream is open, and the
                // signature covers this header.
                request.ContentLength = serializedProperties.Length;

                this.Credentials.SignRequest(request);
                using (var stream = request.GetRequestStream())
                {
                    serializedProperties.CopyTo(stream);
                }

                try
                {
                    // A 200 or 202 status counts as success. Any other status that reaches this
                    // check is turned into an exception by ExceptionHelper.
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted)
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (System.IO.IOException ex)
                {
                    // A broken connection becomes a TransportError with status 0, because no HTTP
                    // status was received.
                    throw new AzureServerException(AzureErrorCode.TransportError, Resources.Error_ConnectionLost, 0, null, ex);
                }
                catch (System.TimeoutException ex)
                {
                    // A timeout is reported as ServiceTimeout, with 408 set as the status.
                    throw new AzureServerException(AzureErrorCode.ServiceTimeout, Resources.Error_Timeout, HttpStatusCode.RequestTimeout, null, ex);
                }
                catch (System.Net.WebException ex)
                {
                    // Error statuses that GetResponse raises as WebException are translated by
                    // ExceptionHelper rather than by the status check above.
                    throw ExceptionHelper.TranslateWebException(ex);
                }
            });
        }

        public StorageServiceProperties GetProperties()
        {
            // Filled only by a successful attempt. Any other outcome throws, so the returned value
            // is whatever StorageResponse.GetProperties produced.
            StorageServiceProperties result = null;
            this.RetryPolicy.Invoke(() =>
                                        {
            // This request goes to the account's queue endpoint with no queue name, so it reads
            // service-level properties.
            var request = StorageRequest.GetProperties(UriHelper.ConstructQueueUri(this.Account));

            this.Credentials.SignRequest(request);

                                        try
                                        {
                                            using (var response = (HttpWebResponse)request.GetResponse())
                                            {
                                                if (response.StatusCode == HttpStatusCode.OK)
                                                {
                                                    result = StorageResponse.GetProperties(response);
                                                }
                                                else
                                                {
                                                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                }
                                            }
                                        }
                                        catch (System.IO.IOException ex)
                                        {
                                            throw new AzureServerException(AzureErrorCode.TransportError, Resources.Error_ConnectionLost, 0, null, ex);
                                        }
                                        catch (System.TimeoutException ex)
                                        {
                                            throw new AzureServerException(AzureErrorCode.ServiceTimeout, Resources.Error_Timeout, HttpStatusCode.RequestTimeout, null, ex);
                                        }
                                        catch (System.Net.WebException ex)
                                        {
                                            throw ExceptionHelper.TranslateWebException(ex);
                                        }}
            );return result;
        }

        public void DeleteQueue(string queue)
        {
            // An empty name is rejected with ArgumentNullException just as a null name is.
            if (string.IsNullOrEmpty(queue))
            {
                throw new ArgumentNullException("queue");
            }

            this.RetryPolicy.Invoke(() =>
            {
                var request = QueueRequest.Delete(this.MakeQueueUri(queue));

                this.Credentials.SignRequest(request);

                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        // 204, 200 and 202 all count as a completed delete.
                        if (response.StatusCode != HttpStatusCode.NoContent
                        && response.StatusCode != HttpStatusCode.OK
                            && response.StatusCode != HttpStatusCode.Accepted)
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (WebException ex)
                {
                   // ex.Response is null when no HTTP response arrived, for example when the
                   // connection failed. In that case the error is translated rather than ignored.
                   var response = (HttpWebResponse)ex.Response;

                   // ignore "not found", "gone" and "conflict" errors
                    if (response != null)
                    {
                        // A queue that is missing, gone or in conflict ends the attempt normally.
                        // Deleting a queue that does not exist therefore returns without an
                        // exception.
                        if (response.StatusCode == HttpStatusCode.NotFound
                            || response.StatusCode == HttpStatusCode.Gone
                            || response.StatusCode == HttpStatusCode.Conflict)
                        {
                            // we did what we want anyway, no need to throw
                            return;
                        }
                    }

                    // Every other WebException is translated. Only WebException is caught in this
                    // method.
                    throw ExceptionHelper.TranslateWebException(ex);
                }
            });
        }

        public Queue CreateQueue(string queue)
        {
            if (string.IsNullOrEmpty(queue))
            {
                throw new ArgumentNullException("queue");
            }

            // Set by the callback. It stays null if the callback sees 409 Conflict.
            Queue result = null;

            this.RetryPolicy.Invoke(() =>
                                        {
                                            var request = QueueRequest.Create(this.MakeQueueUri(queue));

                                            this.ExecuteOperation(request, response =>
                                                                               {
                                                                                   // On 201 the Queue is built locally from the account
                                                                                   // and the name, not parsed from the response body.
                                                                                   if (response.StatusCode == HttpStatusCode.Created)
                                                                                   {
                                                                                       result = new Queue(this.Account, new QueueProperties(queue));
                                                                                   }
                                                                                   else if (response.StatusCode == HttpStatusCode.Conflict)
                                                                                   {
                                                                                       // A Conflict status passed to the callback gives
                                                                                       // null rather than an exception.
                                                                                       result = null;
                                                                                   }
                                                                                   else
                                                                                   {
                                                                                       throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                                   }
                                                                               });
                                        });

            return result;
        }

        /// <summary>
        /// This is an iterator, so no request is sent until enumeration begins. Each further page
        /// is fetched only when the previous page's queues have all been yielded.
        /// </summary>
        public IEnumerable<Queue> ListQueues()
        {
            // An empty marker asks for the first page.
            string continuation = string.Empty;
            do
            {
                var response = this.ListQueuesImpl(new ListingContext
                                                       {
                                                           Prefix = null,
                                                           Marker = continuation
                                                       });

                // A null page ends the sequence with no error.
                if (response == null) yield break;

                // The next marker is read before this page's queues are yielded. For example, if
                // page one returns marker "m1", the next loop sends Marker "m1", and a null marker
                // ends the loop after this page.
                continuation = response.NextMarker;

                foreach (var queue in response.Queues)
                {
                    yield return new Queue(this.Account, queue);
                }
            }
            while (continuation != null);
        }

        /// <summary>
        /// Sends one signed list request for the page described by context. This call is not
        /// wrapped in the retry policy.
        /// </summary>
        private ListQueuesResponse ListQueuesImpl(ListingContext context)
        {
            ListQueuesResponse result = null;

            var request = QueueRequest.List(UriHelper.ConstructQueueUri(this.Account), context);

            this.ExecuteOperation(request, response =>
                                               {
                                                   if (response.StatusCode == HttpStatusCode.OK)
                                                   {
                                                       // Only a 200 response is parsed. It supplies both
                                                       // the queues and the NextMarker that ListQueues
                                                       // follows.
                                                       result = QueueResponse.List(response);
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
