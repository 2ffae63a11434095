/*
 * Defines the exceptions for failed storage requests. The abstract base holds an error code
 * string, the HTTP status and extended error information. The concrete client exception builds
 * that code from an AzureErrorCode member and can parse it back. Both types support serialization:
 * GetObjectData writes the three values under fixed keys, and the serialization constructor reads
 * the same keys back.
 */
using System;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;



namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// Base class for errors raised by storage requests.
    /// </summary>
	[Serializable]
	[Obfuscation(Feature = "properties renaming", Exclude = true)]
	public abstract class AzureException : Exception
    {
		public string ErrorCode { get; private set; }

		public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// Gets extended error information.
        /// </summary>
        /// <value>The extended error information.</value>
	    public ExtendedErrorInformation ExtendedErrorInformation { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureException"/> class.
        /// </summary>
        protected AzureException()
            : base()
        {}

        /// <summary>
        /// The code is stored exactly as given; each subclass decides its form, and
        /// AzureClientException passes the name of an enum member.
        /// </summary>
        protected AzureException(string errorCode, string message, System.Net.HttpStatusCode statusCode, ExtendedErrorInformation extendedErrorInfo, Exception innerException) 
			: base(message, innerException)
		{
			this.ErrorCode = errorCode;
			this.StatusCode = statusCode;
        	this.ExtendedErrorInformation = extendedErrorInfo;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureException"/> class.
        /// </summary>
        /// <param name="info">Serialization informationl</param>
        /// <param name="context">Streaming context</param>
        protected AzureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // These keys must match the ones written in GetObjectData; if a key is absent,
            // SerializationInfo.GetValue throws a SerializationException.
            this.StatusCode = (HttpStatusCode)info.GetValue("StatusCode", typeof(HttpStatusCode));
            this.ErrorCode = (string) info.GetValue("ErrorCode", typeof (string));
            this.ExtendedErrorInformation = (ExtendedErrorInformation)info.GetValue("ExtendedErrorInformation", typeof (ExtendedErrorInformation));
        }

		/// <summary>
		/// Under code access security the Demand requires every caller to hold the serialization
		/// formatter permission.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("StatusCode", this.StatusCode);
            info.AddValue("ErrorCode", this.ErrorCode);
            info.AddValue("ExtendedErrorInformation", this.ExtendedErrorInformation);

            // The base call adds the message, the inner exception and the other Exception state
            // alongside the three custom values.
            base.GetObjectData(info, context);
        }
    }

	[Serializable]
	public class AzureClientException : AzureException
	{
		/// <summary>
		/// Being internal, this constructor can only be called inside this assembly;
		/// errorCode.ToString() stores the member's name, which GetErrorCode parses back.
		/// </summary>
		internal AzureClientException(AzureErrorCode errorCode, string message, System.Net.HttpStatusCode statusCode, ExtendedErrorInformation extendedErrorInfo, Exception innerException)
			: base(errorCode.ToString(), message, statusCode, extendedErrorInfo, innerException)
		{ }

		protected AzureClientException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{}

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureClientException"/> class.
        /// </summary>
        public AzureClientException() : base() {}

	    public AzureErrorCode GetErrorCode()
	    {
            try
            {
                // The parse ignores case. A null code throws ArgumentNullException and an unknown
                // name throws ArgumentException, and both are caught below, so either case yields
                // None.
                return (AzureErrorCode)Enum.Parse(typeof(AzureErrorCode), this.ErrorCode, true);
            }
            catch (ArgumentException)
            {
                return AzureErrorCode.None;
            }
	    }
	}
}
