/*
 * Classifies exceptions raised by CloudDrive operations and extracts the message shown to users.
 * Cancellation is recognised whether it is raised directly or wrapped in a
 * CloudDriveStorageException.
 */
namespace TalraRo.CloudXplorer.CloudDrive.Helpers
{
    using System;
    using TalraRo.CloudXplorer.CloudDrive.Infrastructure;

    internal static class ExceptionHelper
    {
        public static bool IsCanceled(Exception e)
        {
            // A wrapped cancellation counts only when it is the direct inner exception of a
            // CloudDriveStorageException.
            return e is OperationCanceledException || (e is CloudDriveStorageException && ((CloudDriveStorageException)e).InnerException is OperationCanceledException);
        }

        public static string GetExceptionMessage(Exception e)
        {
            if (e is AggregateException)
            {
                // Only one level is unwrapped; an AggregateException without an inner exception
                // keeps its own message.
                e = e.InnerException ?? e;
            }

            var message = e.Message;

            if (e is CloudDriveStorageException)
            {
                var cloudDriveStorageException = (CloudDriveStorageException)e;

                // Order of preference: the service's parsed error message, then the HTTP status
                // text, then Message. For example, a 404 with a JSON error body yields the body's
                // message field.
                if (cloudDriveStorageException.ErrorInfo != null)
                {
                    message = cloudDriveStorageException.ErrorInfo.ErrorMessage;
                }
                else if (!String.IsNullOrEmpty(cloudDriveStorageException.HttpErrorMessage))
                {
                    message = cloudDriveStorageException.HttpErrorMessage;
                }
            }
            else if (e.InnerException != null)
            {
                // For any other exception, the inner exception's message replaces the outer one
                // when there is one.
                message = e.InnerException.Message;
            }

            return message;
        }

        public static bool IsExceptionCritical(Exception e)
        {
            return (e is System.Threading.ThreadAbortException || e is StackOverflowException || e is OutOfMemoryException || e is AccessViolationException);
        }
    }
}
