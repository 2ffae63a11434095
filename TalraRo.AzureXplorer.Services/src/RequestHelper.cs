/*
 * Shared HTTP plumbing for the service classes. The version helpers pick the version string for
 * each endpoint. SendRequest writes an optional body, runs a caller callback on the response and
 * maps transport failures to AzureServerException. Callers build an HttpWebRequest, sometimes with
 * a body stream made alongside it, and pass both to SendRequest. The callback checks the status
 * code and reads the result.
 */
using System;
using System.IO;
using System.Net;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services
{
    internal static class RequestHelper
    {
        #region Methods (11) 

        public static string GetTableStorageRequestVersion(this Uri uri) {
            return IsDevStorageRequest(uri) ? "2009-09-19"
                : "2011-08-18";
        }

        public static string GetTableStorageRequestVersion(this Uri uri, string version) {
            return IsDevStorageRequest(uri) ? "2009-09-19" : version;
        }

        public static string GetBlobStorageRequestVersion(this Uri uri) {
            return GetBlobStorageRequestVersion(uri, "2011-08-18");
        }

        public static string GetBlobStorageRequestVersion(this Uri uri, string version) {
            return IsDevStorageRequest(uri) ? "2009-09-19" : version;
        }

        public static string GetQueueStorageRequestVersion(Uri uri) {
            return IsDevStorageRequest(uri) ? "2009-09-19"
                : "2011-08-18";
        }

        public static string GetQueueStorageRequestVersion(Uri uri, string version) {
            return IsDevStorageRequest(uri) ? "2009-09-19" : version;
        }

        /// <summary>
        /// A URI counts as local development storage when it is loopback or its host matches this
        /// machine's name, ignoring case. For such URIs every version helper returns the fixed dev
        /// version rather than the requested one.
        /// </summary>
        public static bool IsDevStorageRequest(Uri uri) {
            return uri.IsLoopback || string.Equals(uri.Host, Environment.MachineName,
                StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Must run before GetResponse. The content length comes from stream.Length, so the body
        /// stream has to report its length.
        /// </summary>
        private static void SetRequestStream(HttpWebRequest request, Stream stream) {
            if ("POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase)
                || stream != null) {
                request.ContentType = "application/xml";
            }
            if (stream == null && request.ContentLength < 0 && "POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase)) {
                // A POST without a body still says so: Mono sends no length of its own.
                request.ContentLength = 0;
            }
            if (stream != null) {
                request.ContentLength = stream.Length;
                using (Stream requestStream = request.GetRequestStream()) {
                    StreamHelper.CopyStream(stream, requestStream);
                }
            }
        }

        /// <summary>
        /// Only 202 Accepted counts as success. The result is the x-ms-request-id header, or null
        /// when the response lacks it.
        /// </summary>
        internal static string SendDeploymentRequest(HttpWebRequest request, Stream stream) {
            string msRequestId = null;
            SendRequest(request, stream, response => {
                if (response.StatusCode != HttpStatusCode.Accepted) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }

                msRequestId = response.Headers["x-ms-request-id"];
            });

            return msRequestId;
        }

        /// <summary>
        /// The response is disposed once the callback returns, so the callback must read all it
        /// needs inside it. Exceptions the callback throws pass through unless they are IO, timeout
        /// or web exceptions.
        /// </summary>
        internal static void SendRequest(HttpWebRequest request, Stream stream,
            Action<HttpWebResponse> callback) {

            try {
                SetRequestStream(request, stream);

                using (var response = (HttpWebResponse)request.GetResponse()) {
                    callback(response);
                }
            }
            catch (IOException e) {
                throw new AzureServerException(AzureErrorCode.TransportError,
                    Resources.Error_ConnectionLost, 0, e);
            }
            catch (TimeoutException e) {
                throw new AzureServerException(AzureErrorCode.ServiceTimeout,
                    Resources.Error_Timeout, HttpStatusCode.RequestTimeout, e);
            }
            catch (WebException e) {
                // HttpWebRequest raises WebException for error status codes, so server error
                // replies are translated here and never reach the callback.
                throw ExceptionHelper.TranslateWebException(e);
            }
        }

        internal static void SendRequest(HttpWebRequest request, Action<HttpWebResponse> callback) {
            SendRequest(request, null, callback);
        }

        #endregion Methods 
    }
}
