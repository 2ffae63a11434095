/*
 * Classifies exceptions and builds user-facing messages from them, preferring structured Data Lake
 * error details over generic exception text.
 */
using System;

using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;

namespace TalraRo.CloudXplorer.Azure.DataLake.Helpers
{
    static class ExceptionHelper
    {
        public static bool IsCanceled(Exception e)
        {
            if (e is OperationCanceledException)
            {
                return true;
            }

            // A cancellation wrapped inside a DataLakeStorageException also counts as canceled.
            if (e is DataLakeStorageException && ((DataLakeStorageException)e).InnerException is OperationCanceledException)
            {
                return true;
            }

            return false;
        }

        public static string GetExceptionMessage(Exception e)
        {
            // Only one level of an AggregateException is unwrapped, so a failed task reports its
            // first inner cause.
            if(e is AggregateException)
            {
                e = e.InnerException ?? e;
            }

            string message = e.Message;

            // For a DataLakeStorageException the message priority is the parsed service error
            // message, then the HTTP status description, then its own Message; for any other
            // exception an inner exception's message replaces the outer one.
            if (e is DataLakeStorageException)
            {
                DataLakeStorageException d = (DataLakeStorageException)e;
                if (d.ErrorInfo != null)
                {
                    message = d.ErrorInfo.ErrorMessage;
                }
                else if (!String.IsNullOrEmpty(d.HttpErrorMessage))
                {
                    message = d.HttpErrorMessage;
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
            return e is System.Threading.ThreadAbortException ||
                   e is StackOverflowException ||
                   e is OutOfMemoryException ||
                   e is AccessViolationException;
        }
    }
}
