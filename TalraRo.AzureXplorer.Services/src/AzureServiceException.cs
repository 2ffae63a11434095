using System;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
// ReSharper disable RedundantNameQualifier

namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// Contains additional details about an expection that happened while accessing Windows Azure.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Feature = "properties renaming", Exclude = true)]
    public class ExtendedErrorInformation
    {
        /// <summary>
        /// Gets or internally sets the error code.
        /// </summary>
        public string ErrorCode { get; internal set; }

        /// <summary>
        /// Gets or internally sets the error message.
        /// </summary>
        public string ErrorMessage { get; internal set; }

        /// <summary>
        /// Gets or internally sets the additional details.
        /// </summary>
        public NameValueCollection AdditionalDetails { get; internal set; }
    }

    /// <summary>
    /// Represents an exception that is specific to the Windows Azure platform.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Feature = "properties renaming", Exclude = true)]
    public abstract class AzureException : Exception
    {
        /// <summary>
        /// Gets the error code returned from the service.
        /// </summary>
        public string ErrorCode { get; private set; }

        /// <summary>
        /// Gets the http status code returned from the service.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// Gets the extended error information returned from the service.
        /// </summary>
        public ExtendedErrorInformation ExtendedErrorInformation { get; private set; }

        /// <summary>
        /// Initializes a new instance of the AzureException class.
        /// </summary>
        protected AzureException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AzureException class with the specified error message.
        /// </summary>
        /// <param name="errorCode">Azure error code.</param>
        /// <param name="message">The error message that explains the reason for this exception.</param>
        /// <param name="statusCode"></param>
        /// <param name="extendedErrorInfo"></param>
        /// <param name="innerException"></param>
        protected AzureException(string errorCode, string message, HttpStatusCode statusCode, ExtendedErrorInformation extendedErrorInfo, Exception innerException)
            : base(message, innerException)
        {
            // Extended error information may be null when the service sent no details.
            this.ErrorCode = errorCode;
            this.StatusCode = statusCode;
            this.ExtendedErrorInformation = extendedErrorInfo;
        }

        /// <summary>
        /// Initializes a new instance of the AzureException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected AzureException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Keys and types must match GetObjectData. ExtendedErrorInformation, including its
            // NameValueCollection, is marked serializable so it can round-trip.
            this.StatusCode = (HttpStatusCode)info.GetValue("StatusCode", typeof(HttpStatusCode));
            this.ErrorCode = (string)info.GetValue("ErrorCode", typeof(string));
            this.ExtendedErrorInformation = (ExtendedErrorInformation)info.GetValue("ExtendedErrorInformation", typeof(ExtendedErrorInformation));
        }

        /// <summary>
        /// Sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> object with the file name, line number, column number, and detailed exception information. 
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param><param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is a null reference (Nothing in Visual Basic).</exception><filterpriority>1</filterpriority>
        /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/></PermissionSet>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The attribute above lets only callers holding SerializationFormatter permission
            // extract this data.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("StatusCode", this.StatusCode);
            info.AddValue("ErrorCode", this.ErrorCode);
            info.AddValue("ExtendedErrorInformation", this.ExtendedErrorInformation);
            // The base call adds the message, inner exception and stack trace alongside these
            // fields.
            base.GetObjectData(info, context);
        }
    }
}
