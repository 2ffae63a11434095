using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.Runtime.Internal;
using Amazon.Runtime.Internal.Transform;
using TalraRo.CloudXplorer.Common.Logging;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// A HTTP web request specific to CloudXplorer.
    /// </summary>
    internal class S3HttpRequest : HttpRequest
    {
        /// <summary>
        /// Construct a new S3HttpRequest.
        /// </summary>
        /// <param name="requestUri">The request URI.</param>
        public S3HttpRequest(Uri requestUri)
            : base(requestUri)
        {
        }

        /// <summary>
        /// Get the async response for this request.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token that can be used to cancel the response.</param>
        /// <returns>The async response data for the request.</returns>
        public override async Task<IWebResponseData> GetResponseAsync(CancellationToken cancellationToken)
        {
            // The request is logged before sending, so it appears even when the call fails.
            Log.LogRequest(Request);

            try
            {
                // The cast assumes the base class returns HttpWebRequestResponseData; any other
                // type would throw InvalidCastException.
                var responseData = (HttpWebRequestResponseData) (await base.GetResponseAsync(cancellationToken));
                Log.LogResponse(responseData.Response);

                return responseData;
            }
            catch (HttpErrorResponseException caught)
            {
                // The SDK wraps HTTP error responses; the error body is reachable only through the
                // inner WebException.
                if (caught.InnerException is WebException)
                {
                   Log.LogResponse(((WebException)caught.InnerException).Response);
                }

                // Bare throw keeps the original stack trace; logging never swallows the error.
                throw;
            }
            catch (WebException err)
            {
                // Response may be null, for example on a connection failure, and is passed on as
                // it is.
                Log.LogResponse(err.Response);
                throw;
            }
        }

        /// <summary>
        /// Get the synchronous response for this request.
        /// </summary>
        /// <returns>The response data.</returns>
        public override IWebResponseData GetResponse()
        {
            // Same logging order and error handling as the async path; keep the two in step.
            Log.LogRequest(Request);

            try
            {
                HttpWebRequestResponseData response = (HttpWebRequestResponseData) base.GetResponse();
                Log.LogResponse(response.Response);

                return response;
            }
            catch (HttpErrorResponseException caught)
            {
                if (caught.InnerException is WebException)
                {
                    Log.LogResponse(((WebException)caught.InnerException).Response);
                }

                throw;
            }
            catch (WebException err)
            {
                Log.LogResponse(err.Response);
                throw;
            }
        }
    }
}
