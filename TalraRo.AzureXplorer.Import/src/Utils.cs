/*
 * Small helpers shared by the import code: sorting out runtime exceptions that should not be
 * swallowed, stripping brackets from names, and writing byte arrays as hex.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace TalraRo.AzureXplorer.Import
{
    internal static class Utils
    {
        /// <summary>
        /// True only for these four runtime exception types.
        /// </summary>
        public static bool IsExceptionCritical(Exception e)
        {
            return
                e is ThreadAbortException ||
                e is StackOverflowException ||
                e is OutOfMemoryException ||
                e is AccessViolationException;
        }

        public static string TrimParens(string name)
        {
            // Removes every leading and trailing '[' or ']', e.g. "[dbo].[T]" becomes "dbo].[T",
            // so only the outer brackets go.
            return name.Trim('[', ']');
        }

        public static string ByteBufferToString(byte[] buffer)
        {
            // Room for two hex digits per byte plus the "0x" prefix; an empty buffer gives just
            // "0x".
            StringBuilder sb = new StringBuilder("0x", buffer.Length * 2 + 2);
            Array.ForEach(buffer, b => sb.Append(b.ToString("x2", CultureInfo.InvariantCulture)));
            return sb.ToString();
        }
    }
}
