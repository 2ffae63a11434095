/*
 * Sends HttpWebRequests to the OneDrive service and turns transport and HTTP failures into
 * OneDriveStorageException or OperationCanceledException. Every overload funnels into the
 * four-argument SendRequestAsync. It sets the content type and upload buffering, runs the signing
 * callback, writes any body, then logs and returns the response. GetResponseAsync builds on it and
 * reads the body as JSON into T. The signing callback runs after the settings are configured and
 * before the body is written, while headers can still be added.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;
using TalraRo.CloudXplorer.OneDrive.Infrastructure.Json;
using TalraRo.CloudXplorer.OneDrive.Properties;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.OneDrive.Helpers
{
    internal static class RequestHelper
    {
        public static Task<HttpWebResponse> SendRequestAsync(this HttpWebRequest request, string body, Func<Task> signingCallback)
        {
            // The string is UTF-8 encoded into a memory stream, so ContentLength is its byte count
            // rather than its character count.
            return SendRequestAsync(request, new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body)), null, signingCallback);
        }

        public static Task<HttpWebResponse> SendRequestAsync(this HttpWebRequest request, Stream stream, Func<Task> signingCallback)
        {
            return SendRequestAsync(request, stream, null, signingCallback);
        }

        public static async Task<HttpWebResponse> SendRequestAsync(this HttpWebRequest request, Stream stream, string contentType, Func<Task> signingCallback)
        {
            if (stream != null)
            {
                // An existing ContentType takes precedence over the argument, and JSON is the
                // default. Requests without a stream keep whatever was set before.
                request.ContentType = request.ContentType ?? contentType ?? "application/json";
            }

            if ("PUT".Equals(request.Method, StringComparison.OrdinalIgnoreCase)
             || "POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase))
            {
                // Uploads get a ten-minute (600000 ms) read/write timeout so that large bodies are
                // not cut off at the shorter default.
                request.ReadWriteTimeout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;

                if (request.Proxy != null)
                {
                    var proxy = request.Proxy.GetProxy(request.RequestUri);
                    // GetProxy returns the destination itself when the proxy is bypassed, so a
                    // matching authority means the request goes direct.
                    if (proxy == null || string.Equals(proxy.Authority, request.RequestUri.Authority, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // proxy is not being used so this is safe
                        request.AllowWriteStreamBuffering = false;
                    }
                    else
                    {
                        // proxy may have http errors that we want to capture so buffer the stream
                        request.AllowWriteStreamBuffering = true;
                    }
                }
                else
                {
                    // With no proxy configured, the body is streamed without buffering.
                    request.AllowWriteStreamBuffering = false;
                }
            }

            // These are process-wide ServicePointManager settings and affect later requests too:
            // no 100-continue handshake before the body and no Nagle delay on small writes.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;

            try
            {
                await signingCallback();

                if (stream != null)
                {
                    // ContentLength has to be set before the request stream is opened, and reading
                    // Length requires a seekable stream.
                    request.ContentLength = stream.Length;
                    using (var requestStream = await request.GetRequestStreamAsync())
                    {
                        await stream.CopyToAsync(requestStream);
                    }
                }
                else if ("POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase) || "PUT".Equals(request.Method, StringComparison.OrdinalIgnoreCase))
                {
                    // An empty POST or PUT still sends a Content-Length of 0.
                    request.ContentLength = 0;
                }

                Log.LogRequest(request);
                var response = await request.GetResponseAsync();
                var httpWebResponse = (HttpWebResponse)response;
                Log.LogResponse(httpWebResponse);
                
                return httpWebResponse;
            }
            catch (Exception e)
            {
                Log.Exception(e);

                // An IO failure mid-transfer becomes a connection-lost error; GetExceptionMessage
                // shows its HttpErrorMessage because ErrorInfo is null.
                if (e is IOException)
                {
                    throw new OneDriveStorageException(Error.ConnectionLost, e)
                    {
                        HttpErrorMessage = Error.ConnectionLost
                    };
                }

                if (e is TimeoutException)
                {
                    // Timeouts are reported with HTTP code 408.
                    throw new OneDriveStorageException(Error.Timeout, e)
                    {
                        HttpErrorCode = 408,
                        HttpErrorMessage = Error.Timeout
                    };
                }

                if (e is WebException)
                {
                    // An aborted request surfaces as RequestCanceled and becomes a plain
                    // cancellation, which IsCanceled recognizes.
                    if (((WebException)e).Status == WebExceptionStatus.RequestCanceled)
                    {
                        throw new OperationCanceledException();
                    }

                    var exception = new OneDriveStorageException(e.Message, e);

                    var httpResponse = ((WebException)e).Response as HttpWebResponse;
                    if (httpResponse != null)
                    {
                        Log.LogResponse(httpResponse);
                        exception.HttpErrorCode = (int)httpResponse.StatusCode;
                        exception.HttpErrorMessage = httpResponse.StatusDescription;

                        // Only JSON error bodies are parsed. Their code and message go into
                        // ErrorInfo, which GetExceptionMessage prefers over the status
                        // description.
                        if (httpResponse.ContentType != null && httpResponse.ContentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
                        {
                            using (var stm = httpResponse.GetResponseStream())
                            {
                                var json = new StreamReader(stm).ReadToEnd();
                                if (!string.IsNullOrEmpty(json))
                                {
                                    try
                                    {
                                        var error = JsonConvert.DeserializeObject<ErrorResponse>(json, new JsonSerializerSettings
                                        {
                                            MissingMemberHandling = MissingMemberHandling.Ignore
                                        });

                                        if (error != null && error.Error != null)
                                        {
                                            exception.ErrorInfo = new ExtendedErrorInfo
                                            {
                                                ErrorCode = error.Error.Code,
                                                ErrorMessage = error.Error.Message
                                            };
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Exception(ex);
                                        // don't care another exception occurred
                                    }
                                }
                            }
                        }

                        // The error response is closed here because the caller receives only the
                        // exception.
                        httpResponse.Close();
                    }

                    throw exception;
                }

                // Any other exception is rethrown unchanged, keeping its stack trace.
                throw;
            }
        }

        public static Task<HttpWebResponse> SendRequestAsync(this HttpWebRequest request, Func<Task> signingCallback)
        {
            return SendRequestAsync(request, (Stream)null, signingCallback);
        }

        public static Task<T> GetResponseAsync<T>(this HttpWebRequest request, string body, Func<Task> signingCallback)
        {
            return GetResponseAsync<T>(request, new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body)), signingCallback);
        }

        public static Task<T> GetResponseAsync<T>(this HttpWebRequest request, Func<Task> signingCallback)
        {
            return GetResponseAsync<T>(request, (Stream)null, signingCallback);
        }

        public static async Task<T> GetResponseAsync<T>(this HttpWebRequest request, Stream stream, Func<Task> signingCallback)
        {
            // The response and its stream are disposed once the body is read, so the result must
            // be fully built from the text.
            using (var response = await SendRequestAsync(request, stream, async () => await signingCallback()))
            using (var stm = response.GetResponseStream())
            {
                var json = await new StreamReader(stm).ReadToEndAsync();
                // An empty body gives default(T), for example null for a class. JSON properties
                // without a matching member are ignored.
                return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });
            }
        }
    }
}
