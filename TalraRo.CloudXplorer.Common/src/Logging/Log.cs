/*
 * Static logging facade that sends each call to every ILog registered with IoC. The loggers are
 * resolved again on every call. Formatted overloads build the message inside the loop, so it is
 * formatted once per logger. With no logger registered, nothing is formatted and a null or empty
 * format does not throw. Exceptions from a logger or from string.Format reach the caller.
 */
namespace TalraRo.CloudXplorer.Common.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using System.Runtime.CompilerServices;

    public static class Log
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void Info(string message)
        {
            foreach (var log in GetLog())
            {
                log.Info(message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void Info(string format, params object[] args)
        {
            foreach (var log in GetLog())
            {
                log.Info(Format(format, args));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void Warning(string message)
        {
            foreach (var log in GetLog())
            {
                log.Warning(message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void Warning(string format, params object[] args)
        {
            foreach (var log in GetLog())
            {
                log.Warning(Format(format, args));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void Error(string message)
        {
            foreach (var log in GetLog())
            {
                log.Error(message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void Error(string format, params object[] args)
        {
            foreach (var log in GetLog())
            {
                log.Error(Format(format, args));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void Exception(Exception exception)
        {
            foreach (var log in GetLog())
            {
                log.Exception(exception);
            }
        }

        public static void LogRequest(WebRequest request)
        {
            foreach (var log in GetLog())
            {
                log.LogRequest(request);
            }
        }

        public static void LogResponse(WebResponse response)
        {
            foreach (var log in GetLog())
            {
                log.LogResponse(response);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<ILog> GetLog()
        {
            // Resolving on each call means loggers registered later are picked up without a
            // restart.
            return IoC.ResolveAll<ILog>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Format(string format, params object[] args)
        {
            // Even an empty format is rejected with ArgumentNullException. This runs only when at
            // least one logger exists.
            if (string.IsNullOrEmpty(format))
            {
                throw new ArgumentNullException("format");
            }

            return string.Format(format, args);
        }
    }
}
