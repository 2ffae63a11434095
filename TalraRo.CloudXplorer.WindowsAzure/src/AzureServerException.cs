/*
 * Defines the exception for errors that the storage server reports. It carries an error code, a
 * message, an HTTP status code and optional extended error details up to AzureException. The
 * constructors that take an AzureErrorCode turn it into its name with ToString and forward to the
 * string-coded ones, which call the base constructor.
 */
using System;
using System.Net;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    [Serializable]
    public class AzureServerException : AzureException
    {

        internal AzureServerException(
            AzureErrorCode errorCode,
            string message,
            System.Net.HttpStatusCode statusCode,
            Exception innerException) : this(errorCode.ToString(), message, statusCode, innerException)
        {
        }

        /// <summary>
        /// Passes null as the extended error information, so callers without details still reach
        /// the same base constructor.
        /// </summary>
        internal AzureServerException(
            string errorCode,
            string message,
            System.Net.HttpStatusCode statusCode,
            Exception innerException) : base(errorCode, message, statusCode, null, innerException)
        {
        }

        internal AzureServerException(
           AzureErrorCode errorCode,
           string message,
           System.Net.HttpStatusCode statusCode,
           ExtendedErrorInformation extendedErrorInfo,
           Exception innerException) : this(errorCode.ToString(), message, statusCode, extendedErrorInfo, innerException)
        {
        }

        internal AzureServerException(
            string errorCode,
            string message,
            System.Net.HttpStatusCode statusCode,
            ExtendedErrorInformation extendedErrorInfo,
            Exception innerException) : base(errorCode, message, statusCode, extendedErrorInfo, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor required by [Serializable]; this class adds no fields, so
        /// the base restores all state.
        /// </summary>
        protected AzureServerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        public AzureServerException() : base()
        {
        }

    }
}
