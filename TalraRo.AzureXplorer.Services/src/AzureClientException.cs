/*
 * Defines an exception for failures raised on the client side, carrying an AzureErrorCode. The
 * code is stored as its enum name in the base class, and GetErrorCode turns that text back into
 * the enum.
 */
namespace TalraRo.AzureXplorer.Services
{
    using System;
    using System.Net;
    using System.Runtime.Serialization;

    [Serializable]
    public class AzureClientException : AzureException
    {
        /// <summary>
        /// The enum is stored as its name, for example AzureErrorCode.QueueNotFound becomes
        /// "QueueNotFound", so that GetErrorCode can parse it back.
        /// </summary>
        internal AzureClientException(AzureErrorCode errorCode, string message, HttpStatusCode statusCode = default(HttpStatusCode), ExtendedErrorInformation extendedErrorInfo = null, Exception innerException = null)
            : base(errorCode.ToString(), message, statusCode, extendedErrorInfo, innerException)
        {
        }

        /// <summary>
        /// Serializable exceptions need this constructor so that a serialized instance can be
        /// rebuilt through the base class.
        /// </summary>
        protected AzureClientException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public AzureClientException()
            : base()
        {
        }

        /// <summary>
        /// Parses the stored code without regard to case. Enum.Parse throws ArgumentException, or
        /// its subclass ArgumentNullException, when the text is null, empty or not a member name,
        /// and each of these cases yields None instead.
        /// </summary>
        public AzureErrorCode GetErrorCode()
        {
            try
            {
                return (AzureErrorCode)Enum.Parse(typeof(AzureErrorCode), this.ErrorCode, true);
            }
            catch (ArgumentException)
            {
                return AzureErrorCode.None;
            }
        }
    }
}
