/*
 * Static file helpers. ReadTextLines reads trimmed lines from a file in a Data folder beside the
 * program executable, finding that folder through GetDataFilePath and GetFullDirectoryName. It
 * turns access, I/O and security failures into an empty array. Delete removes a file and ignores
 * every error, and ReplaceInvalidChars swaps chosen characters for underscores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security;

namespace TalraRo.TableXplorer.Azure.Helpers
{
    static class FileHelper
    {
        // This method uses the program executable path so that it works when running on a network.
        private static string GetFullDirectoryName(string name)
        {
            // Element 0 of the command-line arguments is the program path. If it is empty, the raw
            // command line is trimmed of whitespace, surrounding quotes and trailing backslashes
            // instead.
            var fileName = Environment.GetCommandLineArgs()[0];
            if (string.IsNullOrEmpty(fileName))
            {
                var commandLine = Environment.CommandLine;
                var args = commandLine.Trim().Trim('\"');
                fileName = args.TrimEnd('\\');
            }
            // Extract directory from filename.
            var directory = Path.GetDirectoryName(fileName);
            
            // For example, a program in C:\App with name "Data" gives C:\App\Data.
            return Path.Combine(directory, name);
        }

        private static string GetDataFilePath(string fileName)
        {
            return Path.Combine(GetFullDirectoryName("Data"), fileName);
        }
          
        public static void Delete(string fileName)
        {
            try
            {
                // Any exception is swallowed, so the caller cannot tell whether the file was
                // removed.
                File.Delete(fileName);
            }
            catch (Exception)
            {
            }
        }

        public static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            var invalidChars = new StringBuilder(value);
            foreach (var invalidChar in charsToReplace)
            {
                // StringBuilder.Replace changes every occurrence, so "a/b:c" with '/' and ':'
                // gives "a_b_c".
                invalidChars.Replace(invalidChar, '_');
            }
            return invalidChars.ToString();
        }

        public static string[] ReadTextLines(string fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The true argument enables byte-order-mark detection for the file's encoding.
                    using (var reader = new StreamReader(GetDataFilePath(fileName), true))
                    {
                        var values = new List<string>();
                        while (true)
                        {
                            var line = reader.ReadLine();
                            if (line == null)
                            {
                                break;
                            }
                            // Only spaces and tabs are trimmed from both ends, and blank lines
                            // stay in the result as empty strings.
                            values.Add(line.Trim(new[] { ' ', '\t' }));
                        }
                        return values.ToArray();
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // It is normal to not have the appropriate access to the file.            
                return new string[0];
            }
            catch (IOException)
            {
                // A missing file or folder raises an IOException subtype, so it also ends here
                // with no lines.
                return new string[0];
            }
            catch (SecurityException)
            {
                return new string[0];
            }
            // Reached for a null or empty file name.
            return new string[0];
        }
    }
}
