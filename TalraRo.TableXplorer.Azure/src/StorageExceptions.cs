using System;
using System.Collections.Specialized;
using System.Net;
using System.Runtime.Serialization;

namespace TalraRo.TableXplorer.Azure
{
	/// <summary>
	/// The extended error information as specified for Windows Azure Storage.
	/// </summary>
	[Serializable()]
	public class StorageExtendedErrorInformation
	{
		/// <summary>
		/// Gets the error code.
		/// </summary>
		public string ErrorCode { get; private set; }

		/// <summary>
		/// Gets the error message.
		/// </summary>
		public string ErrorMessage { get; private set; }

		/// <summary>
		/// Gets the name/value pairs of addition details.
		/// </summary>
		public NameValueCollection AdditionalDetails { get; private set; }

		/// <summary>
		/// The setters are internal, so only code in this assembly fills in parsed error details;
		/// outside callers see read-only properties.
		/// </summary>
		internal void SetCode(string code)
		{
			ErrorCode = code;
		}

		internal void SetMessageText(string message)
		{
			ErrorMessage = message;
		}

		internal void SetDetailPairs(NameValueCollection details)
		{
			AdditionalDetails = details;
		}
	}

	/// <summary>
	/// The exception that is thrown when the server returns an error status code.
	/// </summary>
	[Serializable()]
	public abstract class StorageException : Exception
	{
		/// <summary>
		/// Gets the Http Status Code returned from the server.
		/// </summary>
		public HttpStatusCode StatusCode { get; private set; }

		/// <summary>
		/// Gets the error code. 
		/// </summary>
		/// <value>The error code as defined for Windows Azure Storage or <see langword="null"/>.</value>
		public string ErrorCode { get; private set;}

		/// <summary>
		/// Gets the extended error information returned from the server.
		/// </summary>
		public StorageExtendedErrorInformation ExtendedErrorInformation { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="StorageException"/> class.
		/// </summary>
		protected StorageException()
			: base()
		{ 
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StorageException"/> class.
		/// </summary>
        /// <param name="errorCode">The error code from the server side being passed up.</param>
		/// <param name="message">The message of what went wrong.</param>
		/// <param name="statusCode">The status code from the storage operation.</param>
        /// <param name="extendedErrorInfo">The extended error info.</param>
		/// <param name="innerException">The inner exception higher up the callstack.</param>
        protected StorageException(string errorCode, string message, HttpStatusCode statusCode, StorageExtendedErrorInformation extendedErrorInfo, Exception innerException)
			: base(message, innerException)
		{
            // ErrorCode and StatusCode live on the exception itself, so callers can branch on them
            // even when ExtendedErrorInformation is null, as it is for the four-argument
            // StorageServerException constructor.
            ErrorCode = errorCode;
			StatusCode = statusCode;
            ExtendedErrorInformation = extendedErrorInfo;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StorageException"/> class.
		/// </summary>
		/// <param name="info">The serialization info object storing the serialized state.</param>
		/// <param name="context">The context including the source and destination of the serialized stream.</param>
		protected StorageException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
            {
                throw new ArgumentNullException("info");
            }
			else
			{
				// The key names and types read here must match those written in GetObjectData, or
				// deserialization fails to find the value.
				this.StatusCode = (HttpStatusCode)info.GetValue("StatusCode", typeof(HttpStatusCode));
				this.ErrorCode = (string)info.GetValue("ErrorCode", typeof(string));
				// The extended details travel as a nested object, which is why
				// StorageExtendedErrorInformation is marked Serializable; a null value round-trips
				// as null.
				this.ExtendedErrorInformation = (StorageExtendedErrorInformation)info.GetValue("ExtendedErrorInformation", typeof(StorageExtendedErrorInformation));
			}
		}

		/// <summary>
		/// When overridden in a derived class, sets the SerializationInfo with information about the exception.
		/// </summary>
		/// <param name="info">The serialization info object storing the serialized state.</param>
		/// <param name="context">The context including the source and destination of the serialized stream.</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
            {
                throw new ArgumentNullException("info");
            }
			
            // These keys must stay distinct from the names the base Exception writes in the call
            // below, since a SerializationInfo rejects duplicate names.
            info.AddValue("StatusCode", StatusCode);
            info.AddValue("ErrorCode", ErrorCode);
            info.AddValue("ExtendedErrorInformation", ExtendedErrorInformation);
			base.GetObjectData(info, context);
		}
	}

	/// <summary>
	/// The exception that is thrown when the server returns a status code indicating failure.
	/// </summary>
	[Serializable()]
	public class StorageServerException : StorageException
	{
			/// <summary>
			/// Constructs a storage server exception without extended error information.
			/// </summary>
            /// <param name="errorCode">The error code returned from the server side.</param>
			/// <param name="message">The message of what went wrong.</param>
			/// <param name="statusCode">The Http status code returned from the server.</param>
			/// <param name="innerException">The inner exception higher up the callstack.</param>
            internal StorageServerException(
					string errorCode,
					string message,
					HttpStatusCode statusCode,
					Exception innerException)
				: base(errorCode, message, statusCode, null, innerException)
			{ 
			}

			/// <summary>
			/// Constructs a storage server exception with extended error information.
			/// </summary>
			/// <param name="message">The message of what went wrong.</param>
			/// <param name="statusCode">The HTTP status code returned from the server.</param>
			/// <param name="extendedErrorInfo">The extended error information parsed from the response.</param>
            /// <param name="errorCode">The error code returned from the server side.</param>
            /// <param name="innerException">The inner exception, if one exists.</param>
            internal StorageServerException(
					string errorCode,
					string message,
					HttpStatusCode statusCode,
					StorageExtendedErrorInformation extendedErrorInfo,
					Exception innerException)
				: base(errorCode, message, statusCode, extendedErrorInfo, innerException)
			{ 
			}
			
		/// <summary>
		/// Initializes a new instance of the <see cref="StorageServerException"/> class.
		/// </summary>
		/// <param name="info">The serialization info object storing the serialized state.</param>
		/// <param name="context">The context including the source and destination of the serialized stream.</param>
		protected StorageServerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StorageServerException"/> class.
		/// </summary>
		public StorageServerException()
			: base()
		{
		}
	}
}
