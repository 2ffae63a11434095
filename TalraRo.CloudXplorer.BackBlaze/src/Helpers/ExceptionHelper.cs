/*
 * Decides whether an exception means a cancelled operation, and turns any exception into one
 * message sentence. Aggregates are unwrapped to their first inner exception, and the service's own
 * error text is preferred over the raw exception message.
 */
using System;
using System.Net;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;

namespace TalraRo.CloudXplorer.BackBlaze.Helpers
{
    static class ExceptionHelper
    {
        public static bool IsCanceled(Exception e)
        {
            if (e is OperationCanceledException) return true;
            // A cancellation carried inside the storage exception still counts as a cancel.
            if(e is BackBlazeStorageException && ((BackBlazeStorageException)e).InnerException is OperationCanceledException) return true;
            if (e is BackBlazeStorageException)
            {
                var we = ((BackBlazeStorageException)e).InnerException as WebException;
                // An aborted web request inside the storage exception also counts as a cancel.
                if (we != null && we.Status == WebExceptionStatus.RequestCanceled) return true;
            }
            return false;
        }

        public static string GetExceptionMessage(Exception e)
        {
            if (e is AggregateException)
            {
                // InnerException of an aggregate is its first inner exception. If there is none,
                // the aggregate itself is used.
                e = e.InnerException ?? e;
            }
            string msg = e.Message;
            if (e is BackBlazeStorageException)
            {
                var be = (BackBlazeStorageException)e;
                if (be.ErrorInfo != null)
                {
                    msg = be.ErrorInfo.ErrorDetails;
                    // The error details come first, and the error message is the fallback when the
                    // details are null or empty.
                    if (string.IsNullOrEmpty(msg)) msg = be.ErrorInfo.ErrorMessage;
                }
            }
            else if (e.InnerException != null)
            {
                msg = e.InnerException.Message;
            }
            //Make the message end with a single period
            if (!string.IsNullOrEmpty(msg))
            {
                // Example: "Not found..." becomes "Not found." and "Done" becomes "Done.".
                msg = msg.TrimEnd('.') + ".";
            }
            return msg;
        }
    }
}
