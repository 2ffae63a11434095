/*
 * Exception type for OneDrive storage failures that carries an HTTP status code, an HTTP message
 * and optional extended error details. Setters are internal, so these values can only be filled
 * within this assembly.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    [Serializable]
    public class OneDriveStorageException : Exception
    {
        public OneDriveStorageException()
        {
        }

        public OneDriveStorageException(string message)
            : base(message)
        {
        }

        public OneDriveStorageException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Restores only the base Exception data; the three added properties are not serialized and
        /// come back as defaults after a round trip.
        /// </summary>
        protected OneDriveStorageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public int HttpErrorCode { get; internal set; }
        public string HttpErrorMessage { get; internal set; }
        public ExtendedErrorInfo ErrorInfo { get; internal set; }
    }

    /// <summary>
    /// Holds an error code, message and details as separate strings, attached through
    /// OneDriveStorageException.ErrorInfo.
    /// </summary>
    [Serializable]
    public class ExtendedErrorInfo
    {
        public string ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public string ErrorDetails { get; internal set; }
    }
}
