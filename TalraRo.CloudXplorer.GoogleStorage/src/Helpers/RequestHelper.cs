using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.Helpers
{
    /// <summary>
    /// HTTP request helper functions.
    /// </summary>
    internal static class RequestHelper
    {
        /// <summary>
        /// Sends HTTP request asynchronously using asynchronous API.
        /// </summary>
        /// <param name="request">The HTTP request object.</param>
        /// <param name="stream">The stream to be used as request content.</param>
        /// <param name="signingCallback">Callback to be called right before sending request to the server in order to sign it.</param>
        /// <param name="callback">Callback to be called with result.</param>
        public static Task SendRequestAsync(HttpWebRequest request, Stream stream, Func<Task> signingCallback, Action<HttpWebResponse> callback)
        {
            return SendRequestAsync( request, stream, null, signingCallback, callback );
        }
        
        /// <summary>
        /// Sends HTTP request asynchronously using asynchronous API.
        /// </summary>
        /// <param name="request">The HTTP request object.</param>
        /// <param name="stream">The stream to be used as request content.</param>
        /// <param name="contentType">The request content type.</param>
        /// <param name="signingCallback">Callback to be called right before sending request to the server in order to sign it.</param>
        /// <param name="callback">Callback to be called with result.</param>
        public static async Task SendRequestAsync(HttpWebRequest request, Stream stream, string contentType,
                                                  Func<Task> signingCallback, Action<HttpWebResponse> callback)
        {
            // An existing content type is kept; otherwise the given one, then XML.
            if (stream != null)
                request.ContentType = request.ContentType ?? contentType ?? "application/xml";

            if ("PUT".Equals(request.Method, StringComparison.OrdinalIgnoreCase) ||
                "POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase))
            {
                // Uploads can take long, so reads and writes wait up to 10 minutes.
                request.ReadWriteTimeout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;

                if (request.Proxy != null)
                {
                    Uri proxyUri = request.Proxy.GetProxy(request.RequestUri);

                    // Buffering is turned off for direct connections so large uploads stream
                    // without being held in memory; through a real proxy it stays on, since the
                    // body may have to be sent again for proxy authentication.
                    if (proxyUri == null ||
                        string.Equals(proxyUri.Authority, request.RequestUri.Authority, StringComparison.InvariantCultureIgnoreCase))
                        request.AllowWriteStreamBuffering = false;
                    else
                        request.AllowWriteStreamBuffering = true;
                }
                else
                    request.AllowWriteStreamBuffering = false;
            }

            // These settings are process-wide and affect every later request: no 100-Continue
            // round trip and no Nagle delay.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;

            try
            {
                // Signing happens after headers and timeouts are set and before any byte is sent,
                // so the signature covers the final request.
                await signingCallback();

                if (stream != null)
                {
                    // ContentLength needs a seekable stream, and it must be set before the request
                    // stream is opened.
                    request.ContentLength = stream.Length;
                    using (Stream requestStream = await request.GetRequestStreamAsync())
                        await stream.CopyToAsync(requestStream);
                }

                Log.LogRequest(request);
                // The response is disposed once the callback returns, so the callback must finish
                // reading it synchronously.
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    Log.LogResponse(response);
                    if ( callback != null )
                        callback( response );
                }
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
                // Order matters: IO and timeout errors get fixed messages before WebException is
                // examined.
                if (exc is IOException)
                    throw new GoogleStorageException(Error.ConnectionLost, exc)
                              { HttpErrorMessage = Error.ConnectionLost };
                if (exc is TimeoutException)
                    throw new GoogleStorageException(Error.Timeout, exc)
                              { HttpErrorCode = (int) HttpStatusCode.RequestTimeout, HttpErrorMessage = Error.Timeout };
                if (exc is WebException)
                {
                    // An aborted request becomes OperationCanceledException, which IsCanceled
                    // detects.
                    if ( ( (WebException) exc ).Status == WebExceptionStatus.RequestCanceled )
                        throw new OperationCanceledException();
                    else
                        throw Response.ProcessErrorResponse( (WebException) exc );
                }

                // Anything else is rethrown without changing its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Sends HTTP request asynchronously using synchronous API.
        /// </summary>
        /// <param name="request">The HTTP request object.</param>
        /// <param name="signingCallback">Callback to be called right before sending request to the server in order to sign it.</param>
        /// <param name="callback">Callback to be called with result.</param>
        public static Task SendRequestAsync(HttpWebRequest request, Stream stream, Func<Task> signingCallback)
        {
            return SendRequestAsync( request, stream, null, signingCallback, null );
        }

        public static Task SendRequestAsync(HttpWebRequest request, Func<Task> signingCallback)
        {
            return SendRequestAsync( request, null, signingCallback, null );
        }

        public static Task SendRequestAsync(HttpWebRequest request, Func<Task> signingCallback, Action<HttpWebResponse> callback)
        {
            return SendRequestAsync( request, null, signingCallback, callback );
        }
    }
}
