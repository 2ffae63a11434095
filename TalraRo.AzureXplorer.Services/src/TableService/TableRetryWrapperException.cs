/*
 * Exception type with the usual set of constructors. It is marked serializable and has the
 * protected deserialization constructor, so instances can be serialized and restored.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.AzureXplorer.Services.TableService {
    [Serializable]
    internal class TableRetryWrapperException : Exception {
        public TableRetryWrapperException() {
        }

        /// <summary>
        /// Passes an empty message, so only the inner exception carries the detail.
        /// </summary>
        public TableRetryWrapperException(Exception innerException)
            : base(String.Empty, innerException) {
        }

        public TableRetryWrapperException(String message)
            : base(message) {
        }

        public TableRetryWrapperException(String message, Exception innerException)
            : base(message, innerException) {
        }

        protected TableRetryWrapperException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
