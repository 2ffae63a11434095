/*
 * Helpers for the generator code: locating files in a Data folder beside the running executable,
 * reading them as trimmed lines, formatting bytes as hex, and naming exceptions that callers must
 * not swallow.
 */
namespace TalraRo.AzureXplorer.Gen
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Security;
    using System.Text;

    using TalraRo.AzureXplorer.Common;

    using Resources = TalraRo.AzureXplorer.Gen.Properties.Resources;

    internal static class Utils
    {
        /// <summary>
        /// Takes the first command-line argument as the executable path; if it is empty, uses the
        /// whole command line with surrounding quotes and a trailing backslash removed, then joins
        /// its directory with name.
        /// </summary>
        private static string GetFullDirectoryName(string name)
        {
            var args = Environment.GetCommandLineArgs();
            var filePath = args[0];

            if (string.IsNullOrEmpty(filePath))
            {
                var prefix = Environment.CommandLine.Trim().Trim('\"');
                filePath = prefix.TrimEnd('\\');
            }

            return Path.Combine(Path.GetDirectoryName(filePath), name);
        }

        /// <summary>
        /// Prefixes 0x and appends two lowercase hex digits per byte, so bytes 0x0A and 0xFF become
        /// "0x0aff"; the builder's capacity matches that length exactly.
        /// </summary>
        public static string ByteBufferToString(byte[] buffer)
        {
            var sb = new StringBuilder("0x", buffer.Length * 2 + 2);
            Array.ForEach(buffer, b => sb.Append(b.ToString("x2", CultureInfo.InvariantCulture)));
            return sb.ToString();
        }

        private static string GetDataFilePath(string fileName)
        {
            return Path.Combine(GetFullDirectoryName("Data"), fileName);
        }

        /// <summary>
        /// Reads the named file from the Data folder, detecting encoding from a byte order mark,
        /// and trims spaces and tabs from each line; a null or empty name, a missing file, or an
        /// access, I/O or security error yields an empty array.
        /// </summary>
        public static string[] ReadTextLines(string fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    using (var source = new StreamReader(GetDataFilePath(fileName), true))
                    {
                        var strings = new List<string>();

                        while (true)
                        {
                            var str = source.ReadLine();
                            if (str == null)
                            {
                                break;
                            }

                            strings.Add(str.Trim(' ', '\t'));
                        }

                        return strings.ToArray();
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            catch (SecurityException)
            {
            }

            return new string[0];
        }

        /// <summary>
        /// DeleteExistingData rethrows these types instead of swallowing them.
        /// </summary>
        public static bool IsExceptionCritical(Exception e)
        {
            return (e is System.Threading.ThreadAbortException || e is StackOverflowException || e is OutOfMemoryException || e is AccessViolationException);
        }
    }
}
