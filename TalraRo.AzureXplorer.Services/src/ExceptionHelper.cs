/*
 * Turns failed HTTP calls into the program's Azure client and server exceptions.
 * TranslateWebException tries several sources in order: the service's XML error code read from the
 * response body, then the HTTP status, then the WebException status, and finally a generic
 * internal error. The body is read once into memory, up to a size cap, before it is parsed. A body
 * that cannot be read or parsed just skips the error-code step. Request-side codes become
 * AzureClientException and service-side codes become AzureServerException.
 */
using System.Collections.Specialized;
using System.Net;
using System.IO;
using System.Xml;

namespace TalraRo.AzureXplorer.Services
{
    using TalraRo.AzureXplorer.Services.Properties;

    /// <summary>
    /// Provides a set of methods for processing exeptions.
    /// </summary>
    internal static class ExceptionHelper
    {
        /// <summary>
        /// Upper bound in bytes on how much of an error response body is read, so a large or
        /// unbounded body cannot force a large buffer.
        /// </summary>
        private const int ErrorTextSizeLimit = 32768;

        /// <summary>
        /// Determines whether the specified exception is critical and should stop the program execution.
        /// </summary>
        /// <param name="e">The exception to check.</param>
        /// <returns><c>true</c> if the exception is critical; otherwise <c>false</c>.</returns>
        public static bool IsExceptionCritical(System.Exception e)
        {
            // The is checks also match subclasses of these four types; every other exception
            // counts as non-critical.
            return e is System.Threading.ThreadAbortException
                    || e is System.StackOverflowException
                    || e is System.OutOfMemoryException
                    || e is System.AccessViolationException;
        }

        /// <summary>
        /// Processes the unexpected response status.
        /// </summary>
        /// <param name="response">The HTTP web response.</param>
        /// <returns>The exception.</returns>
        public static System.Exception ProcessUnexpectedStatusCode(HttpWebResponse response)
        {
            // Wraps the status description and code without reading the response body, so no
            // service error details are attached.
            return new AzureServerException(
                AzureErrorCode.ServiceBadResponse, 
                response.StatusDescription, 
                response.StatusCode, 
                null);
        }

        /// <summary>
        /// Translates the web exception.
        /// </summary>
        /// <param name="e">The web exception.</param>
        /// <returns>The translated exception.</returns>
        public static System.Exception TranslateWebException(WebException e)
        {
            // A null argument is returned as null.
            if (e == null)
            {
                return e;
            }

            // Without a response, only the WebException status is left to decide the result.
            if (e.Response != null)
            {
                HttpWebResponse response = (HttpWebResponse)e.Response;
                // The response body is consumed here. Its result feeds the error-code translation
                // and is also passed as details to the status-based translation.
                ExtendedErrorInformation extendedErrorInfo = GetExtendedErrorDetailsFromResponse(response.GetResponseStream(), response.ContentLength);

                if (extendedErrorInfo != null)
                {
                    // A known service error code wins over the HTTP status.
                    System.Exception translatedEx = TranslateExtendedError(extendedErrorInfo, response.StatusCode, response.StatusDescription, e);
                    if (translatedEx != null)
                    {
                        return translatedEx;
                    }
                }

                // Reached when no details were parsed or the code was unknown, so details may be
                // null here.
                System.Exception translatedError = TranslateFromHttpStatus(response.StatusCode, response.StatusDescription, extendedErrorInfo, e);
                if (translatedError != null)
                {
                    return translatedError;
                }
            }

            // Responses whose status is not mapped, and failures with no response, fall through to
            // this switch.
            switch (e.Status)
            {
                case WebExceptionStatus.ConnectFailure:
                    // A connect failure is returned unchanged, not wrapped.
                    return e;
                case WebExceptionStatus.RequestCanceled:
                    // Cancellation is reported with a request-timeout status code.
                    return new AzureServerException(AzureErrorCode.Canceled, null, HttpStatusCode.RequestTimeout, null, e);
            }

            // Anything else becomes an internal error whose message is the resource text formatted
            // with the original exception's message.
            return new AzureServerException(AzureErrorCode.ServiceInternalError, string.Format(Resources.Error_UnknownFailure, e.Message), HttpStatusCode.InternalServerError, e);
        }

        private static ExtendedErrorInformation GetExtendedErrorDetailsFromResponse(Stream httpResponseStream, long contentLength)
        {
            try
            {
                // We need to limit how much we try to read from stream to prevent receiving huge error response (no limits on Content-Length)
                int amountToRead = contentLength >= 0 ? (int)System.Math.Min(contentLength, ErrorTextSizeLimit) : ErrorTextSizeLimit;

                // Example: a Content-Length of 500 reads 500 bytes; 100000 is capped at 32768; an
                // unknown length of -1 also uses 32768.
                byte[] buffer = new byte[amountToRead];

                // A single Read may return fewer bytes than requested; only what this call returns
                // is parsed.
                int amountRead = httpResponseStream.Read(buffer, 0, buffer.Length);

                if (amountRead == 0)
                {
                    // An empty body gives no details, so translation falls back to the HTTP
                    // status.
                    return null;
                }

                // The bytes read are wrapped in a read-only memory stream, so the XML parser sees
                // exactly that prefix of the body.
                return GetErrorDetailsFromStream(new MemoryStream(buffer, 0, amountRead, false));
            }
            catch (WebException) { }
            catch (IOException) { }
            catch (System.TimeoutException) { }

            // Reached after a swallowed web, IO or timeout failure, so the caller translates from
            // the status alone.
            return null;
        }

        /// <summary>
        /// Maps the HTTP status alone to an error code. Statuses not listed return null, so the
        /// caller falls back to the WebException status.
        /// </summary>
        private static System.Exception TranslateFromHttpStatus(HttpStatusCode statusCode, string statusDescription, ExtendedErrorInformation details, System.Exception inner)
        {
            switch (statusCode)
            {
                case HttpStatusCode.Forbidden:
                    return new AzureClientException(AzureErrorCode.AccessDenied, statusDescription, HttpStatusCode.Forbidden, details, inner);

                case HttpStatusCode.NotFound:
                case HttpStatusCode.Gone:
                    return new AzureClientException(AzureErrorCode.ResourceNotFound, statusDescription, statusCode, details, inner);

                case HttpStatusCode.BadRequest:
                    return new AzureClientException(AzureErrorCode.BadRequest, statusDescription, statusCode, details, inner);

                // Not Modified and Precondition Failed are both reported as bad requests.
                case HttpStatusCode.NotModified:
                case HttpStatusCode.PreconditionFailed:
                    return new AzureClientException(AzureErrorCode.BadRequest, statusDescription, statusCode, details, inner);

                case HttpStatusCode.Conflict:
                    return new AzureClientException(AzureErrorCode.ResourceAlreadyExists, statusDescription, statusCode, details, inner);

                // Only gateway timeouts, internal errors and bad gateways become server
                // exceptions; the other listed statuses become client exceptions.
                case HttpStatusCode.GatewayTimeout:
                    return new AzureServerException(AzureErrorCode.ServiceTimeout, statusDescription, statusCode, details, inner);

                case HttpStatusCode.RequestedRangeNotSatisfiable:
                    return new AzureClientException(AzureErrorCode.BadRequest, statusDescription, statusCode, details, inner);

                case HttpStatusCode.InternalServerError:
                    return new AzureServerException(AzureErrorCode.ServiceInternalError, statusDescription, statusCode, details, inner);

                case HttpStatusCode.BadGateway:
                    return new AzureServerException(AzureErrorCode.BadGateway, statusDescription, statusCode, details, inner);
            }

            return null;
        }

        /// <summary>
        /// Checks the service error code in two passes. Codes caused by the request give a client
        /// exception, and codes caused by the service then give a server exception. An unknown or
        /// null code returns null.
        /// </summary>
        private static System.Exception TranslateExtendedError(ExtendedErrorInformation details, HttpStatusCode statusCode, string statusDescription, System.Exception inner)
        {
            // None marks that no code has matched yet; both later checks rely on it.
            AzureErrorCode errorCode = AzureErrorCode.None;

            switch (details.ErrorCode)
            {
                // Every malformed-request code in this group maps to the same BadRequest code.
                case "UnsupportedHttpVerb":
                case "MissingContentLengthHeader":
                case "MissingRequiredHeader":
                case "UnsupportedHeader":
                case "InvalidHeaderValue":
                case "MissingRequiredQueryParameter":
                case "UnsupportedQueryParameter":
                case "InvalidQueryParameterValue":
                case "OutOfRangeQueryParameterValue":
                case "InvalidUri":
                case "InvalidHttpVerb":
                case "EmptyMetadataKey":
                case "RequestBodyTooLarge":
                case "InvalidXmlDocument":
                case "InvalidXmlNodeValue":
                case "MissingRequiredXmlNode":
                case "InvalidMd5":
                case "OutOfRangeInput":
                case "InvalidInput":
                case "InvalidMetadata":
                case "MetadataTooLarge":
                case "InvalidRange":
                case "MissingOrIncorrectVersionHeader":
                case "InvalidXmlRequest":
                case "MissingOrInvalidRequiredQueryParameter":
                case "InvalidBlobOrBlock":
                case "InvalidBlockId":
                case "InvalidBlockList":
                case "InvalidMarker":
                case "InvalidParameter":
                    errorCode = AzureErrorCode.BadRequest;
                    break;
                case "AuthenticationFailed":
                    errorCode = AzureErrorCode.AuthenticationFailure;
                    break;
                case "ResourceNotFound":
                    errorCode = AzureErrorCode.ResourceNotFound;
                    break;
                case "ConditionNotMet":
                    errorCode = AzureErrorCode.ConditionFailed;
                    break;
                case "ContainerAlreadyExists":
                    errorCode = AzureErrorCode.ContainerAlreadyExists;
                    break;
                case "ContainerNotFound":
                    errorCode = AzureErrorCode.ContainerNotFound;
                    break;
                case "BlobNotFound":
                    errorCode = AzureErrorCode.BlobNotFound;
                    break;
                case "BlobAlreadyExists":
                    errorCode = AzureErrorCode.BlobAlreadyExists;
                    break;
                case "MessageNotFound":
                    errorCode = AzureErrorCode.MessageNotFound;
                    break;
                case "MessageTooLarge":
                    errorCode = AzureErrorCode.MessageTooLarge;
                    break;
                case "QueueAlreadyExists":
                    errorCode = AzureErrorCode.QueueAlreadyExists;
                    break;
                case "QueueBeingDeleted":
                    errorCode = AzureErrorCode.QueueBeingDeleted;
                    break;
                case "QueueDisabled":
                    errorCode = AzureErrorCode.QueueDisabled;
                    break;
                case "QueueNotEmpty":
                    errorCode = AzureErrorCode.QueueNotEmpty;
                    break;
                case "QueueNotFound":
                    errorCode = AzureErrorCode.QueueNotFound;
                    break;
                case "PopReceiptMismatch":
                    errorCode = AzureErrorCode.PopReceiptMismatch;
                    break;
                case "SubscriptionDisabled":
                    errorCode = AzureErrorCode.SubscriptionDisabled;
                    break;
            }

            // A client code is returned at once, so the server pass below runs only for codes not
            // matched here.
            if (errorCode != AzureErrorCode.None)
            {
                return new AzureClientException(errorCode, statusDescription, statusCode, details, inner);
            }

            switch (details.ErrorCode)
            {
                // Busy and internal errors share one code and are both treated as service
                // failures.
                case "InternalError":
                case "ServerBusy":
                    errorCode = AzureErrorCode.ServiceInternalError;
                    break;
                case "Md5Mismatch":
                    errorCode = AzureErrorCode.ServiceIntegrityCheckFailed;
                    break;
                case "OperationTimedOut":
                    errorCode = AzureErrorCode.ServiceTimeout;
                    break;
            }

            if (errorCode != AzureErrorCode.None)
            {
                return new AzureServerException(errorCode, statusDescription, statusCode, details, inner);
            }

            return null;
        }

        /// <summary>
        /// Expects an Error root whose first two children are Code and Message, in that order. Any
        /// other layout, or malformed XML, throws an XmlException and the method returns null.
        /// </summary>
        private static ExtendedErrorInformation GetErrorDetailsFromStream(Stream stream)
        {
            ExtendedErrorInformation error = new ExtendedErrorInformation();

            try
            {
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    reader.Read();
                    reader.ReadStartElement("Error");

                    error.ErrorCode = reader.ReadElementString("Code");
                    error.ErrorMessage = reader.ReadElementString("Message");
                    error.AdditionalDetails = new NameValueCollection();

                    // Scans the remaining elements. ExceptionDetails is split into
                    // ExceptionMessage and StackTrace entries, and every other element is stored
                    // under its local name with its text.
                    do
                    {
                        if (reader.IsStartElement())
                        {
                            // ExceptionDetails must hold ExceptionMessage then StackTrace in that
                            // order, or the XmlException path returns null.
                            if (string.CompareOrdinal(reader.LocalName, "ExceptionDetails") == 0)
                            {
                                reader.ReadStartElement("ExceptionDetails");
                                error.AdditionalDetails.Add("ExceptionMessage", reader.ReadElementString("ExceptionMessage"));
                                error.AdditionalDetails.Add("StackTrace", reader.ReadElementString("StackTrace"));
                                reader.ReadEndElement();
                            }
                            else
                            {
                                string name = reader.LocalName;
                                // A repeated element name adds a second value under the same key
                                // instead of replacing the first.
                                error.AdditionalDetails.Add(name, reader.ReadString());
                            }
                        }
                    }
                    while (reader.Read());
                }
            }
            catch (XmlException)
            {
                // Error response may have been invalid or malformed, there is nothing we can do about it
                return null;
            }

            return error;
        }
    }
}
