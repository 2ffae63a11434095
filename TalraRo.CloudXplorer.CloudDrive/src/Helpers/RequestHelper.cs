/*
 * Sends HttpWebRequest calls to the CloudDrive service and turns their failures into typed
 * exceptions. The main SendRequestAsync sets the content type, upload timeouts and buffering, and
 * global connection settings. It then runs the caller's signing callback, writes the body, logs
 * the request and response, and returns the response for the caller to dispose. WebException,
 * IOException and TimeoutException are mapped to CloudDriveStorageException, with any JSON or text
 * error body parsed into ErrorInfo, or to OperationCanceledException on cancellation.
 * GetResponseAsync builds on it and deserializes the JSON response into the requested type.
 */
namespace TalraRo.CloudXplorer.CloudDrive.Helpers
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
    using TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json;
    using Logging = TalraRo.CloudXplorer.Common.Logging;

    internal static class RequestHelper
    {
        public static Task<HttpWebResponse> SendRequestAsync(HttpWebRequest request, string body, Func<Task> signingCallback)
        {
            // The body is encoded as UTF-8 into a MemoryStream so its Length can be used as
            // ContentLength.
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
                // When a body is sent, the content type comes first from the request, then from
                // the argument, then defaults to "application/json".
                request.ContentType = (request.ContentType ?? contentType) ?? "application/json"; 
            }

            if ("PUT".Equals(request.Method, StringComparison.OrdinalIgnoreCase) || "POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase))
            {
                // Uploads through PUT or POST get a ten-minute read/write timeout for long bodies.
                request.ReadWriteTimeout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;

                if (request.Proxy != null)
                {
                    var proxy = request.Proxy.GetProxy(request.RequestUri);

                    // Buffering is off for direct connections, or when the proxy is the target
                    // itself, so large bodies stream without an in-memory copy. Through a separate
                    // proxy it is on, keeping the copy HttpWebRequest needs to resend the body.
                    if (proxy == null || String.Equals(proxy.Authority, request.RequestUri.Authority, StringComparison.InvariantCultureIgnoreCase))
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

            // These are process-wide ServicePointManager settings and affect every later request,
            // not only this one.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;

            try
            {
                // Signing runs before ContentLength is set and the request stream is opened, since
                // headers can't change after writing starts.
                await signingCallback();

                if (stream != null)
                {
                    // The stream must report its Length, so it has to be seekable, as the
                    // MemoryStream overloads are.
                    request.ContentLength = stream.Length;

                    using (var requestStream = await request.GetRequestStreamAsync())
                    {
                        await stream.CopyToAsync(requestStream);
                    }
                }
                else if ("POST".Equals(request.Method, StringComparison.OrdinalIgnoreCase) || "PUT".Equals(request.Method, StringComparison.OrdinalIgnoreCase))
                {
                    // A POST or PUT without a body still sends an explicit zero length.
                    request.ContentLength = 0;
                }

                Logging.Log.LogRequest(request);

                // HttpWebRequest throws WebException for error status codes, so only success
                // responses reach the return.
                var response = (HttpWebResponse)await request.GetResponseAsync();

                Logging.Log.LogResponse(response);

                return response;
            }
            catch (Exception e)
            {
                // Every failure is logged before it is mapped or rethrown.
                Logging.Log.Exception(e);

                if (e is IOException)
                {
                    // The Properties.Error.ConnectionLost text is used as both the message and the
                    // HttpErrorMessage.
                    throw new CloudDriveStorageException(Properties.Error.ConnectionLost, e) { HttpErrorMessage = Properties.Error.ConnectionLost };
                }

                if (e is TimeoutException)
                {
                    throw new CloudDriveStorageException(Properties.Error.Timeout, e) { HttpErrorCode = (int)HttpStatusCode.RequestTimeout, HttpErrorMessage = Properties.Error.Timeout };
                }

                if (e is WebException)
                {
                    if (((WebException)e).Status == WebExceptionStatus.RequestCanceled)
                    {
                        // An aborted request surfaces as OperationCanceledException, which
                        // ExceptionHelper.IsCanceled recognises.
                        throw new OperationCanceledException();
                    }

                    var cloudDriveStorageException = new CloudDriveStorageException(e.Message, e);

                    // Response is null for failures with no HTTP reply, such as a refused
                    // connection; then only the WebException message is kept.
                    var httpWebResponse = ((WebException)e).Response as HttpWebResponse;

                    if (httpWebResponse != null)
                    using (httpWebResponse)
                    {
                        Logging.Log.LogResponse(httpWebResponse);

                        cloudDriveStorageException.HttpErrorCode = (int)httpWebResponse.StatusCode;
                        cloudDriveStorageException.HttpErrorMessage = httpWebResponse.StatusDescription;

                        // Both plain JSON and vnd.error+json bodies are parsed first as Error; if
                        // that throws, the body is parsed again as GeneralError.
                        if (httpWebResponse.ContentType != null && (httpWebResponse.ContentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase) || httpWebResponse.ContentType.StartsWith("application/vnd.error+json", StringComparison.OrdinalIgnoreCase)))
                        {
                            using (var webResponseStream = httpWebResponse.GetResponseStream())
                            {
                                var json = new StreamReader(webResponseStream).ReadToEnd();

                                if (!String.IsNullOrEmpty(json))
                                {
                                    try
                                    {
                                        var error = JsonConvert.DeserializeObject<Error>(json, new JsonSerializerSettings() { MissingMemberHandling = MissingMemberHandling.Ignore });

                                        if (error != null)
                                        {
                                            cloudDriveStorageException.ErrorInfo = new ExtendedErrorInfo()
                                            {
                                                ErrorCode = error.Code,
                                                ErrorData = error.AdditionalData,
                                                ErrorMessage = error.Message
                                            };
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        var generalError = JsonConvert.DeserializeObject<GeneralError>(json);

                                        if (generalError != null && generalError.AdditionalData != null)
                                        {
                                            object messageValue = null;

                                            // In the fallback form the message is read from the
                                            // "error" key of the additional data, if present.
                                            generalError.AdditionalData.TryGetValue("error", out messageValue);

                                            cloudDriveStorageException.ErrorInfo = new ExtendedErrorInfo()
                                            {
                                                ErrorData = generalError.AdditionalData,
                                                ErrorMessage = messageValue != null ? messageValue.ToString() : null
                                            };
                                        }
                                    }
                                }
                            }
                        }
                        else if (httpWebResponse.ContentType != null && httpWebResponse.ContentType.StartsWith("text/plain", StringComparison.OrdinalIgnoreCase))
                        {
                            using (var webResponseStream = httpWebResponse.GetResponseStream())
                            {
                                var message = new StreamReader(webResponseStream).ReadToEnd();

                                if (!String.IsNullOrEmpty(message))
                                {
                                    // A text/plain body is used verbatim as the error message.
                                    cloudDriveStorageException.ErrorInfo = new ExtendedErrorInfo() { ErrorMessage = message };
                                }
                            }
                        }
                    }

                    // The ErrorInfo set here is what ExceptionHelper.GetExceptionMessage prefers
                    // when showing the error.
                    throw cloudDriveStorageException;
                }

                // Other exception types are rethrown unchanged with their original stack.
                throw;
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
            // Both the response and its stream are disposed after the body is read.
            using (var response = await SendRequestAsync(request, stream, async () => { await signingCallback(); }))
            using (var responseStream = response.GetResponseStream())
            {
                var json = await new StreamReader(responseStream).ReadToEndAsync();

                if (!String.IsNullOrEmpty(json))
                {
                    // Unknown JSON members are ignored; an empty body returns default(T), which is
                    // null for reference types.
                    return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings() { MissingMemberHandling = MissingMemberHandling.Ignore });
                }

                return default(T);
            }
        }
    }
}
