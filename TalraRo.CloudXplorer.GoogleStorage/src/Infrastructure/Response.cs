/*
 * Turns HTTP error replies into GoogleStorageException objects and parses response bodies as XML.
 * ProcessErrorResponse reads the failed response's body, takes Code, Message and Details from its
 * Error element when present, and attaches the HTTP status. If the body cannot be parsed, it falls
 * back to the WebException's own message. GetXmlFromResponseStream turns XML parse failures into
 * GoogleStorageException, which is the signal ProcessErrorResponse relies on to fall back.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using TalraRo.CloudXplorer.Common.Helpers;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    /// <summary>
    /// HTTP response parsing helpers.
    /// </summary>
    internal static class Response
    {
        /// <summary>
        /// Process error response.
        /// </summary>
        /// <param name="exc">The web exception.</param>
        /// <returns>Processed GoogleStorageException.</returns>
        public static Exception ProcessErrorResponse(WebException exc)
        {
            // Response is null when no reply was received, for example on a connection failure;
            // then only the WebException message is used.
            HttpWebResponse errorResponse = (HttpWebResponse) exc.Response;

            if (errorResponse != null)
            {
                using (Stream stream = errorResponse.GetResponseStream())
                {
                    // A body that is not well-formed XML surfaces as a GoogleStorageException from
                    // the parser and is swallowed, so the generic exception below is built
                    // instead; other exceptions propagate.
                    try
                    {
                        XmlDocument error = GetXmlFromResponseStream( stream );

                        ExtendedErrorInfo errorInfo = null;
                        XmlNode errorNode = error.SelectSingleNode("//Error");
                        if (errorNode != null)
                        {
                            errorInfo = new ExtendedErrorInfo
                            {
                                ErrorCode = XmlHelper.GetNodeStringValue(errorNode, "Code"),
                                ErrorMessage = XmlHelper.GetNodeStringValue(errorNode, "Message"),
                                ErrorDetails = XmlHelper.GetNodeStringValue(errorNode, "Details"),
                            };
                        }

                        // Without an Error element the exception message is the HTTP status
                        // description; with one, it is the server's Message text.
                        return new GoogleStorageException(errorInfo == null ? errorResponse.StatusDescription : errorInfo.ErrorMessage, exc)
                                   {
                                       HttpErrorCode = (int) errorResponse.StatusCode,
                                       HttpErrorMessage = errorResponse.StatusDescription,
                                       ErrorInfo = errorInfo
                                   };

                    }
                    catch (GoogleStorageException)
                    {}
                }
            }

            // Reached when there is no response or its body failed to parse.
            GoogleStorageException exception = new GoogleStorageException(exc.Message, exc);
            if (errorResponse != null)
            {
                exception.HttpErrorCode = (int) errorResponse.StatusCode;
                exception.HttpErrorMessage = errorResponse.StatusDescription;
            }
            return exception;
        }

        /// <summary>
        /// Gets XmlDocument from response stream.
        /// </summary>
        /// <param name="stream">The response stream.</param>
        /// <returns>XmlDocument contained in response.</returns>
        public static XmlDocument GetXmlFromResponseStream(Stream stream)
        {
            XmlNamespaceManager ns;
            return GetXmlFromResponseStream(stream, out ns);
        }

        /// <summary>
        /// Gets XmlDocument from response stream.
        /// </summary>
        /// <param name="stream">The response stream.</param>
        /// <param name="ns">Namespaces of the XML document.</param>
        /// <returns>XmlDocument contained in response.</returns>
        public static XmlDocument GetXmlFromResponseStream(Stream stream, out XmlNamespaceManager ns)
        {
            var xml = new XmlDocument();
            // Clearing XmlResolver stops the document from fetching external DTDs or entities
            // while loading.
            xml.XmlResolver = null;

            try
            {
                xml.Load(stream);
                ns = new XmlNamespaceManager(xml.NameTable);
                // The ns prefix is registered for callers of the out overload to use in XPath
                // queries; the Error lookup in ProcessErrorResponse uses unprefixed names.
                ns.AddNamespace("ns", "http://doc.s3.amazonaws.com/2006-03-01");
                return xml;
            }
            catch (XmlException exc)
            {
                throw new GoogleStorageException(exc.Message, exc);
            }
        }
    }
}
