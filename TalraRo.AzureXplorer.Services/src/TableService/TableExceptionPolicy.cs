namespace TalraRo.AzureXplorer.Services.TableService
{
    using System;
    using System.Data.Services.Client;
    using System.Net;
    using System.Xml;

    /// <summary>
    /// Handles exceptions from table storage.
    /// </summary>
    internal static class TableExceptionPolicy
    {
        /// <summary>
        /// Evaluates and interprets the specified exception.
        /// </summary>
        /// <param name="exception">The exception to evaluate.</param>
        /// <param name="status">When the method returns, the <see cref="HttpStatusCode"/> associated with the exception.</param>
        /// <param name="extendedErrorInfo">When this method returns, the <see cref="ExtendedErrorInformation"/> associated with the exception.</param>
        /// <returns><c>true</c> if the method determined the exception to be remote exception; otherwise <c>false</c>.</returns>
        public static bool EvaluateException(
           Exception exception,
           out HttpStatusCode status,
           out ExtendedErrorInformation extendedErrorInfo)
        {
            return EvaluateExceptionImpl(exception, out status, out extendedErrorInfo, true);
        }

        /// <summary>
        /// Evaluates and interprets the specified exception.
        /// </summary>
        /// <param name="exception">The exception to evaluate.</param>
        /// <param name="status">When the method returns, the <see cref="HttpStatusCode"/> associated with the exception.</param>
        /// <returns><c>true</c> if the method determined the exception to be remote exception; otherwise <c>false</c>.</returns>
        public static bool EvaluateException(
           Exception exception,
           out HttpStatusCode status)
        {
            ExtendedErrorInformation extendedErrorInfo;
            // The two-argument overload still parses the extended error and then discards it.
            return EvaluateExceptionImpl(exception, out status, out extendedErrorInfo, true);
        }

        /// <summary>
        /// Evaluates and interprets the specified exception.
        /// </summary>
        /// <param name="e">The exception to evaluate.</param>
        /// <param name="status">When the method returns, the <see cref="HttpStatusCode"/> associated with the exception.</param>
        /// <param name="extendedErrorInfo">When this method returns, the <see cref="ExtendedErrorInformation"/> associated with the exception.</param>
        /// <param name="getExtendedErrors"><c>true</c> to parse extended error info from exception, otherwise <c>false</c>.</param>
        /// <returns><c>true</c> if the method determined the exception to be remote exception; otherwise <c>false</c>.</returns>
        private static bool EvaluateExceptionImpl(
           Exception e,
           out HttpStatusCode status,
           out ExtendedErrorInformation extendedErrorInfo,
           bool getExtendedErrors)
        {
            // Defaults returned when no data service exception is found: Unused and null.
            status = HttpStatusCode.Unused;
            extendedErrorInfo = null;

            // Traverse the exception tree and look for a DataServiceClientException
            while (e.InnerException != null)
            {
                e = e.InnerException;

                DataServiceClientException dsce = e as DataServiceClientException;
                if (dsce != null)
                {
                    // The client's integer status code is cast directly onto HttpStatusCode.
                    status = (HttpStatusCode)dsce.StatusCode;
                    if (getExtendedErrors)
                    {
                        // The exception message holds the raw XML error body from table storage.
                        extendedErrorInfo = GetExtendedErrorFromXmlMessage(dsce.Message);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the extended error information from XML message.
        /// </summary>
        /// <remarks>
        /// Partial string is stripped before the XML message is parsed since table storage returns extended
        /// error inforamtion without elemnt xmlns directive.
        /// </remarks>
        /// <param name="xmlErrorMessage">The partial XML error message to parse.</param>
        /// <returns>
        /// An instance of <see cref="ExtendedErrorInformation"/> with extended error message and/or code;
        /// if parsing failes <c>null</c> is returned.
        /// </returns>
        private static ExtendedErrorInformation GetExtendedErrorFromXmlMessage(string xmlErrorMessage)
        {
            string msg = null;
            string code = null;

            XmlDocument doc = new XmlDocument();
            // No resolver means no external entities or DTDs are fetched while loading the
            // message.
            doc.XmlResolver = null;
            try
            {
                // Text that is not XML gives null instead of an exception.
                doc.LoadXml(xmlErrorMessage);
            }
            catch (XmlException)
            {
                // Parsing error message failed. Return null.
                return null;
            }

            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            // Table errors use the data services metadata namespace; without this mapping the code
            // and message queries below would match nothing.
            ns.AddNamespace("ns", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata");

            XmlNode codeNode = doc.SelectSingleNode("//ns:code", ns);
            // The error code is required; with no code the whole result is null even if a message
            // exists.
            if (codeNode == null)
            {
                return null;
            }

            code = codeNode.InnerText;

            // The message is optional and may be left null.
            XmlNode mgsNode = doc.SelectSingleNode("//ns:message", ns);
            if (mgsNode != null)
            {
                msg = mgsNode.InnerText;
            }

            return new ExtendedErrorInformation
            {
                ErrorMessage = msg,
                ErrorCode = code
            };
        }

        #region Retry support for tables

        /// <summary>
        /// Determines whether the specified exception can be retried.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <param name="statusCode">When the method returns, the <see cref="HttpStatusCode"/> associated with the exception.</param>
        /// <returns><c>true</c> if the specified exception can be retried; otherwise false.</returns>
        public static bool CanBeRetried(InvalidOperationException e, out HttpStatusCode statusCode)
        {
            statusCode = HttpStatusCode.Unused;

            HttpStatusCode status;
            // Only exceptions carrying a data service status can be retried; others return false
            // with statusCode left at Unused.
            if (EvaluateException(e, out status))
            {
                statusCode = status;

                // Always retry request timeouts or server errors
                switch (status)
                {
                    // Timeouts and 5xx gateway or server errors count as transient; 501, 505 and
                    // every 4xx except 408 are not retried.
                    case HttpStatusCode.RequestTimeout:
                    case HttpStatusCode.ServiceUnavailable:
                    case HttpStatusCode.InternalServerError:
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.GatewayTimeout:
                        return true;

                    default:
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified exception can be retried.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <returns><c>true</c> if the specified exception can be retried; otherwise false.</returns>
        public static bool CanBeRetried(InvalidOperationException e)
        {
            HttpStatusCode statusCode;
            return CanBeRetried(e, out statusCode);
        }

        #endregion
    }
}
