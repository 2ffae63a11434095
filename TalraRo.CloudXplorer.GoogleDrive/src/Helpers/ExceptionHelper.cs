/*
 * Interprets exceptions from Google Drive operations: it detects cancellation, picks the most
 * useful message for error dialogs and flags the exception types treated as critical.
 */
using System;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive.Helpers
{
    internal static class ExceptionHelper
    {
        public static bool IsCanceled(Exception e)
        {
            if (e is OperationCanceledException)
            {
                return true;
            }

            // Cancellation is recognised only one level down, when a GoogleDriveStorageException
            // directly wraps it.
            if (e is GoogleDriveStorageException && e.InnerException is OperationCanceledException)
            {
                return true;
            }

            return false;
        }

        public static string GetExceptionMessage(this Exception e)
        {
            AggregateException aggregate = e as AggregateException;
            if (aggregate != null)
            {
                // Only the first inner exception of an aggregate is reported.
                e = aggregate.InnerException ?? e;
            }

            GoogleDriveStorageException exception = e as GoogleDriveStorageException;
            string message = e.Message;
            // For storage errors the order of preference is ErrorInfo.ErrorMessage, then a
            // non-empty HttpErrorMessage, then the exception's own Message. Other exceptions
            // report their inner exception's message when there is one.
            if (exception != null)
            {
                if (exception.ErrorInfo != null)
                {
                    message = exception.ErrorInfo.ErrorMessage;
                }
                else if (!String.IsNullOrEmpty(exception.HttpErrorMessage))
                {
                    message = exception.HttpErrorMessage;
                }
            }
            else if (e.InnerException != null)
            {
                message = e.InnerException.Message;
            }

            return message;
        }

        public static bool IsExceptionCritical(Exception e)
        {
            return (e is System.Threading.ThreadAbortException
                    || e is StackOverflowException
                    || e is OutOfMemoryException
                    || e is AccessViolationException);
        }
    }
}
