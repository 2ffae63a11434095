/*
 * Sends an HttpWebRequest with an optional body and returns the response, or reads the response as
 * JSON into a given type. Every overload leads to one core method. That method picks the content
 * type and buffering, runs the signing callback before the body is written, logs the exchange, and
 * maps failures. Failures become storage exceptions carrying the HTTP status and the service's
 * JSON error code and message, or OperationCanceledException for an aborted request. Callers of
 * SendRequestAsync must dispose the returned response; the typed overloads do that themselves.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json;
using TalraRo.CloudXplorer.BackBlaze.Properties;
using TalraRo.CloudXplorer.Common.Logging;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Helpers
{
    internal static class RequestHelper
    {
        public static Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, string body, Func<Task> signingCallback)
        {
            // The string is sent as UTF-8 bytes. Bodyless calls use the overloads that take no
            // body string.
            return SendRequestAsync(request, new MemoryStream(Encoding.UTF8.GetBytes(body)), signingCallback);
        }

        public static Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, Stream stream, Func<Task> signingCallback)
        {
            return SendRequestAsync(request, stream, null, signingCallback);
        }

        public static async Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, Stream stream, string contentType, Func<Task> signingCallback)
        {
            if (stream != null)
            {
                // A content type already set on the request wins over the argument, and the
                // argument wins over the JSON default.
                request.ContentType = request.ContentType ?? contentType ?? "application/json; charset=utf-8";
            }
            if (string.Equals("PUT", request.Method, StringComparison.OrdinalIgnoreCase)
                || string.Equals("POST", request.Method, StringComparison.OrdinalIgnoreCase))
            {
                // Uploads get a ten-minute read/write timeout, which is 600000 ms.
                request.ReadWriteTimeout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;
                if (request.Proxy != null)
                {
                    var proxyUri = request.Proxy.GetProxy(request.RequestUri);
                    // A null proxy URI, or one whose host and port match the target's, means the
                    // request goes out directly.
                    if (proxyUri == null || string.Equals(proxyUri.Authority, request.RequestUri.Authority, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //Don't buffer for direct connections to BackBlaze.
                        //It doesn't buffer stuff and we want to avoid timeouts
                        request.AllowWriteStreamBuffering = false;
                    }
                    else
                    {
                        // Through a real proxy, the body is buffered in memory before sending.
                        request.AllowWriteStreamBuffering = true;
                    }
                }
                else
                {
                    request.AllowWriteStreamBuffering = false;
                }
            }
            // Both are process-wide ServicePointManager settings, so they affect every later
            // request in the application, not only this one.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;
            try
            {
                if (signingCallback != null)
                {
                    // Signing runs inside the try so its failures get the same mapping. It runs
                    // before the body is written because headers can't change once the request
                    // stream is open.
                    await signingCallback();
                }
                if (stream != null)
                {
                    // ContentLength must be set before the request stream is opened. Reading
                    // stream.Length needs a stream that supports seeking.
                    request.ContentLength = stream.Length;
                    using (Stream requestStream = await request.GetRequestStreamAsync())
                    {
                        await stream.CopyToAsync(requestStream);
                    }
                }
                else if(string.Equals("POST", request.Method, StringComparison.OrdinalIgnoreCase)
                        || string.Equals("PUT", request.Method, StringComparison.OrdinalIgnoreCase))
                {
                    // A bodyless POST or PUT still declares a length of zero.
                    request.ContentLength = 0;
                }
                Log.LogRequest(request);
                var response = (HttpWebResponse)await request.GetResponseAsync();
                Log.LogResponse(response);
                return response;
            }
            catch (Exception e)
            {
                Log.Exception(e);
                // Mapping order: IO errors become connection-lost, timeouts become HTTP 408,
                // aborted web requests become cancellations, and other web errors become storage
                // exceptions. Anything else is rethrown unchanged.
                if (e is IOException)
                {
                    throw new BackBlazeStorageException(Error.ConnectionLost, e) { HttpErrorMessage = Error.ConnectionLost };
                }
                if (e is TimeoutException)
                {
                    throw new BackBlazeStorageException(Error.Timeout, e) { HttpErrorCode = 408, HttpErrorMessage = Error.Timeout };
                }

                if (e is WebException)
                {
                    if (((WebException)e).Status == WebExceptionStatus.RequestCanceled)
                    {
                        // Throwing OperationCanceledException lets ExceptionHelper.IsCanceled and
                        // callers treat an abort as a cancel, not as an error.
                        throw new OperationCanceledException();
                    }
                    var b2e = new BackBlazeStorageException(e.Message, e);
                    var errorResponse = ((WebException)e).Response as HttpWebResponse;
                    // A WebException without an HTTP response keeps only its own message and gets
                    // no status code.
                    if (errorResponse != null)
                    using (errorResponse)
                    {
                        Log.LogResponse(errorResponse);
                        b2e.HttpErrorCode = (int)errorResponse.StatusCode;
                        b2e.HttpErrorMessage = errorResponse.StatusDescription;
                        // Only JSON error bodies are parsed. Any other body leaves ErrorInfo null,
                        // so GetExceptionMessage falls back to the exception text.
                        if (errorResponse.ContentType != null
                            && errorResponse.ContentType.StartsWith("application/json",
                                                                    StringComparison.OrdinalIgnoreCase))
                        {
                            using (Stream stm = errorResponse.GetResponseStream())
                            {
                                string text = new StreamReader(stm).ReadToEnd();
                                if (!string.IsNullOrEmpty(text))
                                {
                                    try
                                    {
                                        var error = JsonConvert.DeserializeObject<ErrorResponse>(text,
                                                                                                 new
                                                                                                 JsonSerializerSettings
                                                                                                 {
                                                                                                     MissingMemberHandling
                                                                                                     =
                                                                                                     MissingMemberHandling
                                                                                                     .
                                                                                                     Ignore
                                                                                                 });
                                        if (error != null)
                                        {
                                            // The Status field of the error body isn't copied,
                                            // because the status code was already taken from the
                                            // HTTP response.
                                            b2e.ErrorInfo = new ExtendedErrorInfo()
                                                                {
                                                                    ErrorCode = error.Code, ErrorMessage = error.Message
                                                                };
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                        // A malformed error body is logged and ignored, so the
                                        // storage exception is still thrown.
                                        Log.Exception(ex);
                                    }
                                }
                            }
                        }
                    }
                    throw b2e;
                }
                // throw; keeps the original stack trace.
                throw;
            }
        }

        public static Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, Func<Task> signingCallback)
        {
            // The cast picks the Stream overload, because a bare null would be ambiguous with the
            // string overload.
            return SendRequestAsync(request, (Stream)null, signingCallback);
        }

        public static Task<T> GetResponseAsync<T>(HttpWebRequest request, string body, Func<Task> signingCallback)
        {
            return GetResponseAsync<T>(request, new MemoryStream(Encoding.UTF8.GetBytes(body)), signingCallback);
        }

        public static Task<T> GetResponseAsync<T>(HttpWebRequest request, Func<Task> signingCallback)
        {
            return GetResponseAsync<T>(request, (Stream)null, signingCallback);
        }

        public static async Task<T> GetResponseAsync<T>(HttpWebRequest request, Stream stream, Func<Task> signingCallback)
        {
            // The response and its stream are disposed here once the text has been read.
            using (HttpWebResponse response = await SendRequestAsync(request, stream, signingCallback))
            {
                using (Stream stm = response.GetResponseStream())
                {
                    string text = await new StreamReader(stm).ReadToEndAsync();
                    // An empty body returns default(T), which is null for these response classes,
                    // so callers must handle that.
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Unknown JSON members are ignored instead of failing deserialisation.
                        return JsonConvert.DeserializeObject<T>(text, new JsonSerializerSettings
                                                                          {
                                                                              MissingMemberHandling = MissingMemberHandling.Ignore
                                                                          });
                    }
                    return default(T);
                }
            }
        }
    }
}
