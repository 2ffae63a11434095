/*
 * Server-side error type built on AzureException. Each constructor taking an AzureErrorCode turns
 * the enum into its name string and forwards to the matching string overload, which hands
 * everything to the base type. Constructors without extended error information pass null for it.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace TalraRo.AzureXplorer.Services {
    /// <summary>
    /// An error occured on the server.
    /// </summary>
    [Serializable]
    public class AzureServerException : AzureException {
        #region Constructors (6) 

        /// <summary>
        /// The default on innerException lets callers leave out the cause.
        /// </summary>
        internal AzureServerException(AzureErrorCode errorCode, string message,
            HttpStatusCode statusCode, Exception innerException = null)
            : this(errorCode.ToString(), message, statusCode, innerException) { }

        internal AzureServerException(string errorCode, string message,
            HttpStatusCode statusCode, Exception innerException)
            : base(errorCode, message, statusCode, null, innerException) { }

        internal AzureServerException(AzureErrorCode errorCode, string message,
            HttpStatusCode statusCode, ExtendedErrorInformation extendedErrorInfo,
                Exception innerException)
            : this(errorCode.ToString(), message, statusCode, extendedErrorInfo, innerException) { }

        internal AzureServerException(string errorCode, string message,
            HttpStatusCode statusCode, ExtendedErrorInformation extendedErrorInfo,
                Exception innerException)
            : base(errorCode, message, statusCode, extendedErrorInfo, innerException) { }

        /// <summary>
        /// Used when an instance is deserialized; restoring its state is left to the base
        /// constructor.
        /// </summary>
        protected AzureServerException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public AzureServerException() { }

        #endregion Constructors  
    }
}
