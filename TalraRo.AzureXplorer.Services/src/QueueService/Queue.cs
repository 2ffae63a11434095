/*
 * Wraps one named queue in a storage account and exposes its operations as synchronous calls. Each
 * operation runs inside the retry policy chosen at construction. On every attempt it builds a
 * fresh request for the queue URI, signs it with shared-key credentials derived from the account,
 * writes any body, sends it, and checks for the status codes that count as success. Any other
 * status is turned into an exception, and results leave the response callback through captured
 * locals.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.QueueService {
    public class Queue {
        /// <summary>
        /// Supplies the queue name used in every request URI.
        /// </summary>
        private QueueProperties Properties { get; set; }
        public IStorageAccount Account { get; private set; }

        internal Queue(IStorageAccount account, QueueProperties properties) {
            Account = account;
            Properties = properties;
            // A retry count of zero or less selects a policy that does not retry; any positive
            // count is passed to RetryN.
            RetryPolicy = account.Retries <= 0
                              ? new RetryPolicy(RetryPolicies.NoRetry)
                              : RetryPolicies.RetryN(account.Retries);
        }

        private RetryPolicy RetryPolicy { get; set; }

        private SharedKeyCredentials Credentials {
            get {
                // Built anew on each access, so the Base64 account key is decoded for every signed
                // request. An invalid key therefore surfaces as a FormatException at the first
                // operation, not in the constructor.
                return new SharedKeyCredentials {
                                                    AccountName = Account.AccountName,
                                                    AccountKey = Convert.FromBase64String(Account.AccountKey)
                                                };
            }
        }

        private Uri MakeRequestUri() {
            return UriHelper.ConstructQueueUri(Account, Name);
        }

        public Uri Uri {
            get {
                // Computed from the account and the name on each read rather than stored.
                return MakeRequestUri();
            }
        }

        public string Name {
            get {
                return Properties.Name;
            }
        }

        public void PutMessage(string message, TimeSpan timeToLive) {
            // Null and empty messages are both rejected with ArgumentNullException.
            if (String.IsNullOrEmpty(message)) {
                throw new ArgumentNullException("message");
            }

            RetryPolicy.Invoke(() => {
                                   Stream stream;
                                   // The request and its body stream are created inside the
                                   // lambda, so every attempt starts from a new request and a new
                                   // stream.
                                   HttpWebRequest request = QueueRequest.PutMessage(MakeRequestUri(), message, timeToLive, out stream);
                                   // Content length is set before signing because the
                                   // canonicalized string includes Content-Length. Signing comes
                                   // before the request stream is opened because headers cannot
                                   // change once it is open.
                                   request.ContentLength = stream.Length;
                                   Credentials.SignRequest(request);
                                   // Disposing the request stream completes the body before the
                                   // response is read.
                                   using (Stream requestStream = request.GetRequestStream()) {
                                       StreamHelper.CopyStream(stream, requestStream);
                                   }
                                   RequestHelper.SendRequest(request, response => {
                                                                          // Only 201 Created counts as success; any other
                                                                          // status throws from within the retried action.
                                                                          if (response.StatusCode != HttpStatusCode.Created) {
                                                                              throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                          }
                                                                      });
                               });
        }

        public void Clear() {
            RetryPolicy.Invoke(() => {
                                   HttpWebRequest request = QueueRequest.Clear(MakeRequestUri());
                                   Credentials.SignRequest(request);
                                   RequestHelper.SendRequest(request, response => {
                                       // Only 204 No Content counts as success.
                                       if (response.StatusCode != HttpStatusCode.NoContent) {
                                           throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                       }
                                   });
                               });
        }

        public QueuePermissions GetAcl() {
            // Set only in the OK branch of the callback, so any returned value comes from a
            // successful response.
            QueuePermissions permissions = null;

            RetryPolicy.Invoke(() => {
                                   HttpWebRequest request = QueueRequest.GetAcl(MakeRequestUri());
                                   Credentials.SignRequest(request);
                                   RequestHelper.SendRequest(request, response => {
                                       if (response.StatusCode == HttpStatusCode.OK) {
                                           permissions = QueueResponse.GetAcl(response);
                                       } else {
                                           throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                       }
                                   });
                               });

            return permissions;
        }

        public void SetAcl(QueuePermissions permissions) {
            if (permissions == null) {
                throw new ArgumentNullException("permissions");
            }

            RetryPolicy.Invoke(() => {
                                   Stream stream;
                                   HttpWebRequest request = QueueRequest.SetAcl(MakeRequestUri(), permissions, out stream);
                                   // A null stream means there is no body, so neither a content
                                   // length nor a request stream is used.
                                   if (stream != null) {
                                       request.ContentLength = stream.Length;
                                   }
                                   Credentials.SignRequest(request);
                                   if (stream != null) {
                                       using (Stream requestStream = request.GetRequestStream()) {
                                           StreamHelper.CopyStream(stream, requestStream);
                                       }
                                   }
                                   RequestHelper.SendRequest(request, response => {
                                       // Both 200 and 204 are accepted as success.
                                       if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent) {
                                           throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                       }
                                   });
                               });
        }

        public NameValueCollection GetMetadata(out int? approxMessageCount) {
            // These locals stand in for the out parameter, which a lambda cannot capture; the out
            // parameter is assigned after the retry call returns.
            int? messageCount = null;
            NameValueCollection metadata = null;

            RetryPolicy.Invoke(() => {
                                   HttpWebRequest request = QueueRequest.GetMetadata(MakeRequestUri());
                                   Credentials.SignRequest(request);
                                   RequestHelper.SendRequest(request, response => {
                                       if (response.StatusCode == HttpStatusCode.OK) {
                                           int count;
                                           // A missing or non-numeric count header leaves the
                                           // count null rather than failing the call.
                                           if (Int32.TryParse(response.Headers["x-ms-approximate-messages-count"], out count)) {
                                               messageCount = count;
                                           }
                                           // Only headers with the x-ms-meta- prefix are collected
                                           // as metadata.
                                           metadata = Response.GetMetadata(response, "x-ms-meta-");
                                       } else {
                                           throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                       }
                                   });
                               });

            approxMessageCount = messageCount;
            return metadata;
        }

        public void SetMetadata(NameValueCollection metadata) {
            if (metadata == null) {
                throw new ArgumentNullException("metadata");
            }

            RetryPolicy.Invoke(() => {
                                   HttpWebRequest request = QueueRequest.SetMetadata(MakeRequestUri(), metadata);
                                   Credentials.SignRequest(request);
                                   RequestHelper.SendRequest(request, response => {
                                       // Only 204 No Content counts as success.
                                       if (response.StatusCode != HttpStatusCode.NoContent) {
                                           throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                       }
                                   });
                               });
        }


        /// <summary>
        /// Peeks at up to 32 messages of the queue.
        /// </summary>
        public IEnumerable<Message> PeekMessages() {

            // Stays null until the callback sees 200 OK; any other status throws.
            IEnumerable<Message> result=null;
            RetryPolicy.Invoke(() => {
                                   HttpWebRequest request = QueueRequest.Peek(MakeRequestUri(), 32);
                                   
                                   Credentials.SignRequest(request);

                                   RequestHelper.SendRequest(
                                       request, response => {
                                                    if (response.StatusCode == HttpStatusCode.OK) {
                                                        result = QueueResponse.PeekMessages(response);
                                                    }
                                                    else {
                                                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                    }
                                       });
                               });
            return result; 
        }
       
    }
}
