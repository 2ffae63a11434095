/*
 * Classifies exceptions and picks the text to show the user. IsCanceled treats a direct
 * OperationCanceledException, or one wrapped inside a OneDriveStorageException, as a cancellation.
 * GetExceptionMessage unwraps one level of AggregateException. It then prefers the service's error
 * message, then the HTTP status text, then the inner exception's message, and falls back to the
 * exception's own Message.
 */
using System;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;

namespace TalraRo.CloudXplorer.OneDrive.Helpers
{
    internal static class ExceptionHelper
    {
        public static bool IsCanceled(Exception e)
        {
            if (e is OperationCanceledException)
                return true;

            OneDriveStorageException oneDriveStorageException = e as OneDriveStorageException;
            if (oneDriveStorageException != null && oneDriveStorageException.InnerException is OperationCanceledException)
                return true;

            return false;
        }

        public static string GetExceptionMessage(this Exception e)
        {
            if (e is AggregateException)
            {
                // Only one level is unwrapped, and an aggregate with no inner exception is kept as
                // it is.
                e = e.InnerException ?? e;
            }

            var message = e.Message;

            var oneDriveException = e as OneDriveStorageException;
            if (oneDriveException != null)
            {
                if (oneDriveException.ErrorInfo != null)
                {
                    message = oneDriveException.ErrorInfo.ErrorMessage;
                }
                else if (!String.IsNullOrEmpty(oneDriveException.HttpErrorMessage))
                {
                    message = oneDriveException.HttpErrorMessage;
                }
            }
            else if (e.InnerException != null)
            {
                // For non-OneDrive exceptions, the inner exception's message replaces the outer
                // one.
                message = e.InnerException.Message;
            }

            return message;
        }

        public static bool IsExceptionCritical(Exception e)
        {
            return e is System.Threading.ThreadAbortException
                   || e is StackOverflowException
                   || e is OutOfMemoryException
                   || e is System.AccessViolationException;
        }
    }
}
