/*
 * Sends synchronous HTTP requests to the storage service and picks the API version string for
 * them. SendRequest writes an optional XML body through SetRequestStream, hands the open response
 * to the caller's callback, and turns IO, timeout and web failures into AzureServerException.
 * Requests to the local machine get an older fixed version string instead of the requested one.
 */
using System;
using System.IO;
using System.Net;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    internal static class RequestHelper
    {
        public static string GetBlobStorageRequestVersion(Uri uri)
        {
            return GetBlobStorageRequestVersion(uri, "2011-08-18");
        }

        public static string GetBlobStorageRequestVersion(Uri uri, string version)
        {
            // Local requests, as judged by IsDevStorageRequest, get the older version whatever
            // version the caller passes.
            return IsDevStorageRequest(uri) ? "2009-09-19" : version;
        }

        public static bool IsDevStorageRequest(Uri uri)
        {
            // Besides a loopback address, a host equal to the machine name, compared ignoring
            // case, also counts as local.
            return uri.IsLoopback || string.Equals(uri.Host, Environment.MachineName,
                StringComparison.CurrentCultureIgnoreCase);
        }

        private static void SetRequestStream(HttpWebRequest request, Stream stream)
        {
            if ("POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase) || stream != null)
            {
                request.ContentType = "application/xml";
            }

            if (stream != null)
            {
                // ContentLength has to be set before GetRequestStream is called, and reading
                // Length needs a stream that supports seeking.
                request.ContentLength = stream.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    StreamHelper.CopyStream(stream, requestStream);
                }
            }
        }

        internal static void SendRequest(HttpWebRequest request, Stream stream,
            Action<HttpWebResponse> callback)
        {
            try
            {
                SetRequestStream(request, stream);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // The response is disposed as soon as the callback returns, so the callback
                    // must read what it needs before then; exceptions thrown inside the callback
                    // are caught and mapped below as well.
                    callback(response);
                }

            }
            catch (IOException ex)
            {
                // Status code 0 marks a lost connection that has no HTTP status.
                throw new AzureServerException(AzureErrorCode.TransportError,
                    Error.ConnectionLost, 0, ex);
            }
            catch (TimeoutException ex)
            {
                throw new AzureServerException(AzureErrorCode.ServiceTimeout,
                    Error.Timeout, HttpStatusCode.RequestTimeout, ex);
            }
            catch (WebException ex)
            {
                throw ExceptionHelper.TranslateWebException(ex);
            }
        }

        internal static void SendRequest(HttpWebRequest request, Action<HttpWebResponse> callback)
        {
            RequestHelper.SendRequest(request, null, callback);
        }
    }
}
