using System;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.TableXplorer.Azure.Helpers
{
    /// <summary>
    /// Contains methods to help with exceptions.
    /// </summary>
    internal static class ExceptionHelper
    {
        /// <summary>
        /// The storage client can wrap a cancellation in a StorageException, so the inner exception
        /// is checked too.
        /// </summary>
        public static bool IsCanceled(this Exception e)
        {
            if (e is AggregateException)
            {
                e = e.InnerException ?? e;
            }

            return e is OperationCanceledException
                || (e is StorageException && e.InnerException is OperationCanceledException);
        }

        /// <summary>
        /// For a storage error, the service's detailed error message is preferred, then the HTTP
        /// status text, then the underlying exception message.
        /// </summary>
        public static string GetExceptionMessage(this Exception e)
        {
            if (e is AggregateException)
            {
                // Only the first inner exception of an aggregate is reported.
                e = e.InnerException ?? e;
            }

            string message = e.Message;
            var se = e as StorageException;
            if (se != null && se.RequestInformation != null)
            {
                if (se.RequestInformation.ExtendedErrorInformation != null && !string.IsNullOrEmpty(se.RequestInformation.ExtendedErrorInformation.ErrorMessage))
                {
                    message = se.RequestInformation.ExtendedErrorInformation.ErrorMessage;
                }
                else if (!string.IsNullOrEmpty(se.RequestInformation.HttpStatusMessage))
                {
                    message = se.RequestInformation.HttpStatusMessage;
                }
                else if (se.InnerException != null)
                {
                    message = se.InnerException.Message;
                }
            }
            else if (se != null && se.InnerException != null)
            {
                message = se.InnerException.Message;
            }

            return string.IsNullOrEmpty(message) ? string.Empty : message.Trim();
        }
    }
}
