/*
 * Sends HttpWebRequest calls to the Data Lake service and turns failures into
 * DataLakeStorageException or OperationCanceledException. Every overload ends in the four-argument
 * SendRequestAsync. That method sets content type, timeouts and buffering, runs the signing
 * callback, writes any body, logs the request and response, and returns the raw response.
 * GetResponseAsync then reads that body and deserialises it from JSON. A response returned by
 * SendRequestAsync is owned by the caller, who must dispose it.
 */
using TalraRo.CloudXplorer.Common.Logging;

using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure.Json;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;

using Newtonsoft.Json;

using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.Azure.DataLake.Helpers
{
    static class RequestHelper
    {
        public static Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, string body, Func<Task> signingCallback)
        {
            // The string is sent as UTF-8 bytes through an in-memory stream; body must not be
            // null, since GetBytes rejects null.
            return SendRequestAsync(request, new MemoryStream(Encoding.UTF8.GetBytes(body)), null, signingCallback);
        }
        public static Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, Stream stream, Func<Task> signingCallback)
        {
            return SendRequestAsync(request, stream, null, signingCallback);
        }
        public static async Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, Stream stream, string contentType, Func<Task> signingCallback)
        {
            if (stream != null)
            {
                // An existing ContentType wins, then the contentType argument, then JSON as the
                // default; this happens only when a body stream is given.
                request.ContentType = ((request.ContentType == null) ? contentType : request.ContentType) ?? "application/json; charset=utf-8";
            }

            // PUT and POST get a 10-minute read/write timeout (600000 ms), so long uploads are not
            // cut off by the shorter default.
            if ("PUT".Equals(request.Method, StringComparison.OrdinalIgnoreCase) || "POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase))
            {
                request.ReadWriteTimeout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;

                // Write buffering is turned off when traffic goes direct (no proxy, or the proxy
                // resolves to the request's own host) and turned on only when a separate proxy
                // host is in use.
                if(request.Proxy != null)
                {
                    Uri proxyUri = request.Proxy.GetProxy(request.RequestUri);
                    if (proxyUri == null || string.Equals(proxyUri.Authority, request.RequestUri.Authority, StringComparison.InvariantCultureIgnoreCase))
                    {
                        request.AllowWriteStreamBuffering = false;
                    }
                    else
                    {
                        request.AllowWriteStreamBuffering = true;
                    }
                }
                else
                {
                    request.AllowWriteStreamBuffering = false;
                }

            }

            // These are process-wide ServicePointManager settings, so they apply to every later
            // request in the process, not just this one.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;

            try
            {
                // Signing runs after the request options are set but before the content length and
                // body are written.
                if (signingCallback != null)
                {
                    await signingCallback();
                }

                if(stream != null)
                {
                    // ContentLength comes from stream.Length, so the stream must report a length
                    // and be positioned at its start for the bytes copied to match.
                    request.ContentLength = stream.Length;

                    using (var requestStream = await request.GetRequestStreamAsync())
                    {
                        await stream.CopyToAsync(requestStream);
                    }
                }
                else if("POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase) || "PUT".Equals(request.Method, StringComparison.OrdinalIgnoreCase))
                {
                    // A POST or PUT without a body still sends an explicit Content-Length of 0.
                    request.ContentLength = 0;
                }

                Log.LogRequest(request);

                var response = await request.GetResponseAsync();

                HttpWebResponse httpResponse = (HttpWebResponse)response;
                Log.LogResponse(httpResponse);

                return httpResponse;
            }
            catch (Exception e)
            {
                // Every failure is logged before it is mapped.
                Log.Exception(e);

                // Mapping: IOException becomes a connection-lost error, TimeoutException a 408
                // timeout error, and a cancelled WebException an OperationCanceledException, which
                // ExceptionHelper.IsCanceled recognises. Other WebExceptions become a
                // DataLakeStorageException with HTTP details. Anything else is rethrown unchanged.
                if (e is IOException)
                {
                    throw new DataLakeStorageException(Error.ConnectionLost, e)
                    {
                        HttpErrorMessage = Error.ConnectionLost
                    };
                }
                else if (e is TimeoutException)
                {
                    throw new DataLakeStorageException(Error.Timeout, e)
                    {
                        HttpErrorCode = (int)HttpStatusCode.RequestTimeout,
                        HttpErrorMessage = Error.Timeout
                    };
                }
                else if (e is WebException)
                {
                    if (((WebException)e).Status == WebExceptionStatus.RequestCanceled)
                    {
                        throw new OperationCanceledException();
                    }
                    else
                    {
                        DataLakeStorageException e2 = new DataLakeStorageException(e.Message, e);

                        // The error response is disposed after reading; a WebException with no
                        // HTTP response, such as a name-resolution failure, keeps only e.Message.
                        HttpWebResponse httpResponse = ((WebException)e).Response as HttpWebResponse;
                        using (httpResponse)
                        if (httpResponse != null)
                        {
                            Log.LogResponse(httpResponse);

                            e2.HttpErrorCode = (int)httpResponse.StatusCode;
                            e2.HttpErrorMessage = httpResponse.StatusDescription;

                            // Only JSON bodies are parsed into ErrorInfo; if parsing fails, the
                            // failure is logged and the exception still carries the status code
                            // and description.
                            if (httpResponse.ContentType != null && httpResponse.ContentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
                            {
                                using (Stream stm = httpResponse.GetResponseStream())
                                {
                                    string body = new StreamReader(stm).ReadToEnd();

                                    if (!string.IsNullOrEmpty(body))
                                    {
                                        try
                                        {
                                            var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(body, new JsonSerializerSettings
                                            {
                                                MissingMemberHandling = MissingMemberHandling.Ignore
                                            });

                                            if (errorResponse != null && errorResponse.Error != null)
                                            {
                                                e2.ErrorInfo = new ExtendedErrorInfo
                                                {
                                                    ErrorCode = errorResponse.Error.Code,
                                                    ErrorMessage = errorResponse.Error.Message
                                                };
                                            }
                                        }
                                        catch (Exception parseException)
                                        {
                                            Log.Exception(parseException);
                                        }
                                    }
                                }
                            }
                        }

                        throw e2;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        public static Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, Func<Task> signingCallback)
        {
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
            // The response and its stream are disposed here, unlike SendRequestAsync, which hands
            // the response to the caller.
            using (HttpWebResponse response = await SendRequestAsync(request, stream, signingCallback))
            using (Stream stm = response.GetResponseStream())
            {
                string body = await new StreamReader(stm).ReadToEndAsync();
                // An empty body gives default(T), for example null for a reference type, rather
                // than a deserialisation error.
                if (!string.IsNullOrEmpty(body))
                {
                    return JsonConvert.DeserializeObject<T>(body, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });
                }
                else
                {
                    return default(T);
                }
            }
        }
    }
}
