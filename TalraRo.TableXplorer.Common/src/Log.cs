/*
 * Static front for the logging services. Each public method looks up its target in IoC at call
 * time and forwards to it, so messages go to whatever is registered when they are written and
 * nothing is cached. Message methods go to the registered ILog, and the overloads that take a
 * format build their text through Format first. Request and response records go to the registered
 * LoggingManager instead.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
#pragma warning disable 1591
namespace TalraRo.TableXplorer.Common.Logging
{
    public static class Log
    {
        #region Logging methods


        /// <summary>
        /// NoInlining keeps each wrapper as its own stack frame, and DebuggerStepThrough makes the
        /// debugger step over it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static void Info(string message)
        {
            ResolveLog().Info(message);
        }


        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static void Info(string format, params object[] args)
        {
            // ResolveLog runs before Format, so a bad format throws after the log is resolved but
            // before anything is written.
            ResolveLog().Info(Format(format, args));
        }


        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static void Warning(string message)
        {
            ResolveLog().Warning(message);
        }


        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static void Warning(string format, params object[] args)
        {
            ResolveLog().Warning(Format(format, args));
        }


        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static void Error(string message)
        {
            ResolveLog().Error(message);
        }


        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static void Error(string format, params object[] args)
        {
            ResolveLog().Error(Format(format, args));
        }


        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static void Exception(Exception exception)
        {
            ResolveLog().Exception(exception);
        }


        /// <summary>
        /// The request log is kept by the LoggingManager (shown by the request log form).
        /// </summary>
        public static void LogRequest(WebRequest request)
        {
            // Resolved on every call, like the ILog, so requests land in whichever LoggingManager
            // IoC returns at that moment.
            IoC.Resolve<LoggingManager>().LogRequest(request);
        }


        /// <summary>
        /// A request of a client that hands out no WebRequest (the SimpleDB client's request event).
        /// </summary>
        public static void LogRequest(string method, Uri uri, System.Collections.Generic.IDictionary<string, string> headers)
        {
            IoC.Resolve<LoggingManager>().LogRequest(method, uri, headers);
        }


        public static void LogResponse(WebResponse response)
        {
            IoC.Resolve<LoggingManager>().LogResponse(response);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ILog ResolveLog()
        {
            return IoC.Resolve<ILog>();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static String Format(String format, Object[] args)
        {
            // An empty format is rejected with ArgumentNullException, the same as a null one.
            // Otherwise String.Format fills the placeholders: "{0} of {1}" with 3 and 7 gives "3
            // of 7".
            if (string.IsNullOrEmpty(format))
                throw new ArgumentNullException("format");
            return String.Format(format, args);
        }

        #endregion
    }
}
